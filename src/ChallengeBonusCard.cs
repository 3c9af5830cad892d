/*
 * Holds a queue of inactive card objects that the deck panel fills. A click sends a payment
 * request, and the response runs the callback stored by Init. Init also shows the gold price for
 * opening the card. The animation receiver's begin and end events turn the Button component off
 * and on, so the card can't be clicked while a clip plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WStone;

public class ChallengeBonusCard : MonoBehaviour, ICardAnimator
{
	[SerializeField]
	private Button _button;

	[SerializeField]
	private Text _priceText;

	[System.NonSerialized]
	public Queue<GameObject> _hiddenCard = new Queue<GameObject>();

	private UnityAction _openSuccessCallback;

	private Animator _animator;

	private AnimationEventReceiver _aniEventReceiver;

	private Button _btn;

	private void Awake()
	{
		// Listeners added at runtime are cleared first, so calling Awake again on a reused object
		// still leaves exactly one click handler.
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnClickOpenCard);
		_animator = GetComponent<Animator>();
		_aniEventReceiver = GetComponent<AnimationEventReceiver>();
		_aniEventReceiver.OnBeginAnimationDelegate += OnBeginAnimation;
		_aniEventReceiver.OnEndAnimationDelegate += OnEndAnimation;
		// This is the Button on this object, which may differ from the serialized _button that
		// receives the click.
		_btn = GetComponent<Button>();
	}

	public void Init(UnityAction call)
	{
		_openSuccessCallback = call;
		SpecChallengePrice challengePriceData = MNUserData.instance.GetChallengePriceData(eChallengePrice.OpenBonusCard, eChallPaymentType.Gold);
		_priceText.text = Util.GetThousandCommaText(challengePriceData.Price);
	}

	private void OnClickOpenCard()
	{
		MNNetwork.instance.Protocol_challenge_make_payment_Req(eChallRefreshType.Bounus, OnRcvOpenCard);
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
	}

	/// <summary>
	/// With no callback set (Init never called), the response is ignored.
	/// </summary>
	private void OnRcvOpenCard()
	{
		if (_openSuccessCallback != null)
		{
			_openSuccessCallback();
		}
	}

	public void ClearHiddenCard()
	{
		// Destroys each queued object until the queue is empty, so any later Enqueue starts from a
		// clean queue.
		while (_hiddenCard.Count != 0)
		{
			Object.Destroy(_hiddenCard.Dequeue());
		}
	}

	public void PlayCardAnimation()
	{
		if (null != _animator)
		{
			_animator.Play("Idle");
			_animator.Play("Cell_DeckCard_Challenge");
			MGSound.instance.playEff("tws_sfx_challenge_shuffle", 1f);
		}
	}

	public void StopCardAnimation()
	{
	}

	public void OnBeginAnimation(AnimatorClipInfo willDoAnimationClip)
	{
		_btn.enabled = false;
	}

	public void OnEndAnimation(AnimatorClipInfo endAnimationClip)
	{
		_btn.enabled = true;
	}
}
