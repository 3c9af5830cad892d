/*
 * Sets or tweens a uniform scale on every listed particle transform, either at once with Init or
 * over time with DoScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class ParticleScaleEdit : MonoBehaviour
{
    // The particle transforms scaled together.
    public Transform[] _tsParticleList;

    public void Init(float scale)
    {
        for (int i = 0; i < _tsParticleList.Length; i++)
        {
            _tsParticleList[i].localScale = new Vector3(scale, scale, scale);
        }
    }

    public void DoScale(float scale, float time, TweenCallback callBack = null)
    {
        for (int i = 0; i < _tsParticleList.Length; i++)
        {
            // The callback is attached to each tween, so it runs once per transform.
            _tsParticleList[i].DOScale(new Vector3(scale,scale,scale), time).OnComplete(callBack);
        }
    }
}
