/*
 * Sets a round marker: the current and clear markers, the clear time, the round label, and a shop
 * icon shown only while the round is uncleared. For the current round it starts an endless tween
 * that moves the arrow 8 units up and back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeRoundIcon : MonoBehaviour
{
	[SerializeField]
	private GameObject _currentMarking;

	[SerializeField]
	private GameObject _clearMarking;

	[SerializeField]
	private Text _clearTime;

	[SerializeField]
	private Text _roundNumber;

	[SerializeField]
	private GameObject _goblinShopIcon;

	[SerializeField]
	private RectTransform _arrowAnimation;

	private bool _isCurrent;

	public void SetData(bool isCurrent, bool isClear, long clearTime, int roundNumber)
	{
		_currentMarking.SetActive(isCurrent);
		_clearMarking.SetActive(isClear);
		_clearTime.text = Util.HHmmssFromNumeric(clearTime);
		_isCurrent = isCurrent;
		if (null != _goblinShopIcon)
		{
			_goblinShopIcon.SetActive(!isClear);
		}
		_roundNumber.text = string.Format(MNSpecData.instance.GetText("challenge_020"), roundNumber);
		if (_isCurrent && null != _arrowAnimation)
		{
			// Killing old tweens first stops repeated SetData calls from stacking loops, which
			// would drift the arrow further each time.
			_arrowAnimation.DOKill();
			_arrowAnimation.DOAnchorPosY(8f, 0.8f).SetRelative(isRelative: true).SetLoops(-1, LoopType.Yoyo);
		}
	}
}
