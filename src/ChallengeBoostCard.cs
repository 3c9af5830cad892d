/*
 * Shows a booster card. Init stores the user card, rebinds its click callback and calls Refresh,
 * which looks up the spec card by index. A TgtCnt of 100 or 1 picks one of two labels in Refresh
 * and one of two sprites in SetCardImage. SkPer1 fills the count text. As on the bonus card,
 * animation begin and end events disable and re-enable the Button component.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WStone;

public class ChallengeBoostCard : MonoBehaviour, ICardAnimator
{
	[SerializeField]
	private Text _boostCount;

	[SerializeField]
	private Text _boostType;

	[SerializeField]
	private Button _button;

	[SerializeField]
	private ParticleSystem _activeEffect;

	[SerializeField]
	private int _testIndex;

	[SerializeField]
	private Image _cardSprite;

	[NonSerialized]
	public UserCardData _cardData;

	private Animator _animator;

	private AnimationEventReceiver _aniEventReceiver;

	private Button _btn;

	private CardBasic _cardbasic;

	/// <summary>
	/// _cardData is set only by Init, so both properties fail before Init runs. TargetCount also
	/// needs Refresh to have assigned _cardbasic.
	/// </summary>
	public int CardIndex => _cardData.card_idx;

	public int TargetCount => _cardbasic.TgtCnt;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_aniEventReceiver = GetComponent<AnimationEventReceiver>();
		// The event receiver is optional here. Without it, the button is never toggled by
		// animations.
		if (null != _aniEventReceiver)
		{
			_aniEventReceiver.OnBeginAnimationDelegate += OnBeginAnimation;
			_aniEventReceiver.OnEndAnimationDelegate += OnEndAnimation;
		}
		_btn = GetComponent<Button>();
	}

	public void Init(UserCardData cardData, UnityAction call = null)
	{
		_cardData = cardData;
		SetSelectCallback(call);
		Refresh();
	}

	public void Refresh()
	{
		_cardbasic = MNSpecData.instance.GetCardData(CardIndex);
		// Spec data without the Booster trait logs an error and leaves both texts as they were.
		if (eUnitTrait.Booster != _cardbasic.trait)
		{
			Debug.LogError("Invalid CardBasic data. the data should has 'Booster' type.");
			return;
		}
		// Any TgtCnt other than 100 or 1 leaves the type label unchanged.
		if (_cardbasic.TgtCnt == 100)
		{
			_boostType.text = MNSpecData.instance.GetText("challenge_037");
		}
		else if (_cardbasic.TgtCnt == 1)
		{
			_boostType.text = MNSpecData.instance.GetText("challenge_036");
		}
		int num = (int)_cardbasic.SkPer1;
		_boostCount.text = string.Format(MNSpecData.instance.GetText("challenge_035"), num);
	}

	public void SetCardImage()
	{
		// Looks up the spec data itself instead of using _cardbasic, so it only needs Init's card
		// data.
		CardBasic cardData = MNSpecData.instance.GetCardData(CardIndex);
		if (cardData.TgtCnt == 100)
		{
			_cardSprite.sprite = ResourceLoader.LoadSprite(SpriteName.img_Ccard_upgrade_all);
		}
		else if (cardData.TgtCnt == 1)
		{
			_cardSprite.sprite = ResourceLoader.LoadSprite(SpriteName.img_Ccard_upgrade_one);
		}
	}

	public void SetSelectCallback(UnityAction call)
	{
		if (null != _button)
		{
			// Listeners are cleared before adding, so repeated Init calls replace the callback
			// rather than stacking handlers.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(call);
		}
	}

	public void ActiveEffect(bool active)
	{
		if (null != _activeEffect)
		{
			_activeEffect.gameObject.SetActive(active);
		}
	}

	public void PlayCardAnimation()
	{
		if (null != _animator)
		{
			Debug.Log("Cell_DeckCard_Challenge");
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

	/// <summary>
	/// Lets Refresh be run from the component's context menu in the Unity editor.
	/// </summary>
	[ContextMenu("Refresh")]
	public void TestFunc()
	{
		Refresh();
	}
}
