/*
 * Internal interface for card animation, with paired calls to start and stop it.
 */
using DG.Tweening;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.UI;



    /// <summary>
    ///     카드 애니메이션
    /// </summary>
    internal interface ICardAnimator
    {
        void PlayCardAnimation();
        void StopCardAnimation();
    }
