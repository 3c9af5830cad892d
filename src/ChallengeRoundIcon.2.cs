/*
 * Fills in one round marker: current and clear flags, clear time, shop icon, round label, and a
 * bobbing arrow when the round is current.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ChallengeRoundIcon : MonoBehaviour
{
    public void SetData(bool isCurrent, bool isClear, long clearTime, int roundNumber)
    {
        _currentMarking.SetActive(isCurrent);
        _clearMarking.SetActive(isClear);
        _clearTime.text = Util.HHmmssFromNumeric(clearTime);
        _isCurrent = isCurrent;

        if( null != _goblinShopIcon )
            _goblinShopIcon.SetActive(!isClear);

        _roundNumber.text = string.Format(MNSpecData.instance.GetText("challenge_020"), roundNumber);

        if( _isCurrent && null != _arrowAnimation )
        {
            // Earlier tweens are killed first so the relative 8-unit moves do not stack across
            // calls.
            _arrowAnimation.DOKill();
            _arrowAnimation.DOAnchorPosY(8.0f, 0.8f).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
