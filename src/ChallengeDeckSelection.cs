/*
 * Builds and runs the challenge card-selection panel. RefreshCard clears the hero and card roots,
 * sparing the boost and bonus template objects. It then either rebuilds the shuffle from the
 * cached cards or generates a new one from spec data and sends it to the cache. AddCard creates a
 * boost card or deck card for each entry and places it under the hero root, under the card root,
 * or hidden in the bonus card's queue. Confirmed clicks are forwarded through UseCardDelegate or
 * BoostCardDelegate. Opening the bonus card reveals the next hidden card and saves the cache
 * again.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChallengeDeckSelection : MonoBehaviour
{
	[SerializeField]
	private Text _selectedDeckCount;

	[SerializeField]
	private Button _refreshButton;

	[SerializeField]
	private Text _refreshCount;

	[SerializeField]
	private Text _refreshJewelCost;

	[SerializeField]
	private Button _enchantmentCard;

	[SerializeField]
	private GameObject _cardRoot;

	[SerializeField]
	private GameObject _heroRoot;

	[SerializeField]
	private UIDeckCard _deckCardPrefab;

	[SerializeField]
	private ChallengeBoostCard _boostCard;

	[SerializeField]
	private ChallengeBonusCard _bonusCard;

	/// <summary>
	/// Set when a card is clicked and read when the popup's confirm callback fires, so the popup
	/// acts on the card that opened it.
	/// </summary>
	private UIDeckCard _selectedDeckCard;

	private ChallengeBoostCard _selectedBoostCard;

	public Action<UIDeckCard> UseCardDelegate;

	/// <summary>
	/// Receives SkPer1 cast to int, the card's TgtCnt, and the boost card that was clicked.
	/// </summary>
	public Action<int, int, ChallengeBoostCard> BoostCardDelegate;

	private List<UIDeckCard> _generatedDeckCards = new List<UIDeckCard>();

	/// <summary>
	/// Built once in Awake and reused. OnClickBoostCard rewrites desc before each time it is shown.
	/// </summary>
	private PopupCommonData _boostCardPopupData = new PopupCommonData();

	private void Awake()
	{
		// The callback hands the bonus card itself to OnSelectBonusCard, which reads that card's
		// hidden queue.
		_bonusCard.Init(delegate
		{
			OnSelectBonusCard(_bonusCard);
		});
		_refreshButton.onClick.RemoveAllListeners();
		_refreshButton.onClick.AddListener(OnClickRefreshCardButton);
		_boostCardPopupData.title = MNSpecData.instance.GetText("challenge_065");
		_boostCardPopupData.desc = string.Format(MNSpecData.instance.GetText("challenge_064"), 3);
		_boostCardPopupData.buttonDatas = new PopupCommonButtonData[1]
		{
			new PopupCommonButtonData(MNSpecData.instance.GetText("challenge_066"), OnUseBoostCard, Color.green)
		};
	}

	private void Start()
	{
		// GetComponentsInChildren skips inactive objects, so hidden cards and an inactive bonus
		// card are not animated here. The bonus card is activated and animated separately if it
		// already holds hidden cards.
		ICardAnimator[] componentsInChildren = _cardRoot.transform.GetComponentsInChildren<ICardAnimator>();
		foreach (ICardAnimator cardAnimator in componentsInChildren)
		{
			cardAnimator.PlayCardAnimation();
		}
		if (_bonusCard._hiddenCard.Count != 0)
		{
			_bonusCard.gameObject.SetActive(value: true);
			_bonusCard.PlayCardAnimation();
		}
	}

	private void OnDestroy()
	{
		if (UseCardDelegate != null)
		{
			UseCardDelegate = null;
		}
	}

	public void SetEnableRefresh(bool enabled)
	{
		_refreshButton.gameObject.SetActive(enabled);
	}

	public void SetRefreshCost()
	{
		// The option result is dereferenced without a null check, and int.Parse throws on a
		// non-numeric value.
		int maxRefreshCount = int.Parse(MNSpecData.instance.GetOption(eOptionType.ChallCardRefreshMaxCnt).option_value);
		int card_refresh = MNUserData.instance._challengeInfo.card_refresh;
		int price = MNUserData.instance.GetChallengePriceData(eChallengePrice.RefreshCards, eChallPaymentType.Jewel).Price;
		// For example, a maximum of 3 with 1 refresh used shows "2/3" and the price. With 4 used,
		// the count clamps to 0, the button hides and the texts stay as they were.
		int refreshCount = maxRefreshCount - card_refresh;
		if (refreshCount < 0)
		{
			refreshCount = 0;
		}
		bool canRefresh = refreshCount > 0;
		SetEnableRefresh(canRefresh);
		if (canRefresh)
		{
			_refreshCount.text = $"{refreshCount}/{maxRefreshCount}";
			_refreshJewelCost.text = price.ToString();
		}
	}

	public void SetSelectedCardCount(int selectedCount = 0, int maxCount = 0, bool bFirst = false)
	{
		// Resetting the scale and killing running tweens stops repeated calls from stacking yoyo
		// loops or leaving the label enlarged.
		_selectedDeckCount.transform.localScale = new Vector3(1f, 1f, 1f);
		_selectedDeckCount.transform.DOKill();
		if (bFirst)
		{
			_selectedDeckCount.text = string.Format(MNSpecData.instance.GetText("challenge_028"), selectedCount, maxCount);
		}
		else
		{
			// Without bFirst, the numeric suffix is stripped from the template and the label
			// pulses between scale 1 and 1.25 indefinitely. The strip works only if the template
			// contains exactly " [{0}/{1}]".
			_selectedDeckCount.text = MNSpecData.instance.GetText("challenge_028").Replace(" [{0}/{1}]", "");
			_selectedDeckCount.transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		}
	}

	public void SetHeroSelectionMode()
	{
		_heroRoot.gameObject.SetActive(value: true);
		_cardRoot.gameObject.SetActive(value: false);
	}

	public void SetCardSelectionMode()
	{
		_heroRoot.gameObject.SetActive(value: false);
		_cardRoot.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// ignoreCachCard forces a new shuffle even when a saved cache exists. keepBonusCardSocket is
	/// passed on to the spec data's shuffle setup.
	/// </summary>
	public void RefreshCard(bool keepBonusCardSocket, bool ignoreCachCard = false)
	{
		SetRefreshCost();
		int round_next = MNUserData.instance._challengeInfo.round_next;
		foreach (Transform item in _heroRoot.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		// Object.Destroy takes effect at the end of the frame, so children can be destroyed while
		// enumerating. Until then, they still count in childCount.
		foreach (Transform child in _cardRoot.transform)
		{
			// The boost and bonus cards stay because AddCard clones the boost card and uses the
			// bonus card to hold hidden cards.
			if (!_boostCard.transform.Equals(child) && !_bonusCard.transform.Equals(child))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		// Hidden first, so the bonus card reappears only if AddCard queues a hidden card.
		_bonusCard.gameObject.SetActive(value: false);
		// A save flag of 1 means a stored shuffle exists. Resetting it to 0 after loading makes
		// the next RefreshCard generate a fresh shuffle.
		if (MNUserData.instance._challShuffleCacheCard.save == 1 && !ignoreCachCard)
		{
			LoadCardFromCachCard();
			MNUserData.instance._challShuffleCacheCard.save = 0;
		}
		else
		{
			CreateShuffleCard(round_next, keepBonusCardSocket);
		}
		if (MNUserData.instance._challengeInfo.start_time == 0)
		{
			// Before the challenge starts, the label shows the deck size plus one, capped at 6.
			// For example, 2 cards give "3/6" and 7 cards give "6/6". Afterwards, the pulsing
			// label without numbers is used.
			int num = MNUserData.instance._challengeMyCardDeckList.Count + 1;
			if (num > 6)
			{
				num = 6;
			}
			SetSelectedCardCount(num, 6, bFirst: true);
		}
		else
		{
			SetSelectedCardCount(1, 6);
		}
	}

	private void CreateShuffleCard(int roundNumber, bool keepBonusSocket)
	{
		_bonusCard.ClearHiddenCard();
		int count = MNUserData.instance._challengeMyCardDeckList.Count;
		eChallCardShufflePack shufflePack = eChallCardShufflePack.First;
		// Round 1 always uses the First pack. Other rounds come from the spec dictionary, which
		// throws if the round has no entry.
		shufflePack = ((roundNumber != 1) ? MNSpecData.instance._challShufflePackIdxDic[roundNumber] : eChallCardShufflePack.First);
		// On round 1 with fewer than 6 deck cards, the step is the deck count plus one; otherwise
		// it is 1. For example, 2 cards in round 1 give step 3, and any count in round 4 gives
		// step 1.
		eChallCardShuffleDecoStep decoStep = (eChallCardShuffleDecoStep)((1 == roundNumber && count < 6) ? (count + 1) : 1);
		if (shufflePack == eChallCardShufflePack.First && decoStep == eChallCardShuffleDecoStep.Step1)
		{
			// This opening case shows every spec card with pack 1 and deco 1, none hidden. It
			// disables refresh and saves nothing to the cache.
			SetEnableRefresh(enabled: false);
			List<SpecChallengeCard> list = MNSpecData.instance._challengeAllCardDataList.FindAll((SpecChallengeCard item) => item.CPakIdx == 1 && item.DecoNum == 1);
			for (int i = 0; i < list.Count; i++)
			{
				UserCardData userCardData = Util.SpecChallengeCardToUserCardData(list[i]);
				userCardData.isEnemy = true;
				AddCard(userCardData, isHiddenCard: false);
			}
		}
		else
		{
			// The order matters: set the group list, regroup it, then build the user's shuffle
			// list. The cache save and the loop below both read that list.
			MNSpecData.instance._challShuffleGroupCardList = MNSpecData.instance.GetChallengeShuffleCardData(shufflePack, decoStep);
			MNSpecData.instance.RegroupFiveCards(eChallCardShuffleMode.Normal);
			MNSpecData.instance.SetChallengeShuffleCard(keepBonusSocket);
			SaveCardToCachCard(roundNumber, (int)decoStep);
			for (int j = 0; j < MNUserData.instance._challengeShuffleCardList.Count; j++)
			{
				UserCardData userCardData2 = Util.CardBasicToUserCardData(MNUserData.instance._challengeShuffleCardList[j]._data);
				userCardData2.isEnemy = true;
				AddCard(userCardData2, MNUserData.instance._challengeShuffleCardList[j]._isHidden);
			}
		}
	}

	private void LoadCardFromCachCard()
	{
		_bonusCard.ClearHiddenCard();
		// The cache is converted back into the shuffle list so OnSelectBonusCard can later find
		// entries in it and clear their hidden flags.
		MNUserData.instance._challengeShuffleCardList = Util.ChallengeShuffleCacheCardToChallengeShuffleCard(MNUserData.instance._challShuffleCacheCard);
		for (int i = 0; i < MNUserData.instance._challengeShuffleCardList.Count; i++)
		{
			UserCardData userCardData = Util.CardBasicToUserCardData(MNUserData.instance._challengeShuffleCardList[i]._data);
			userCardData.isEnemy = true;
			AddCard(userCardData, MNUserData.instance._challengeShuffleCardList[i]._isHidden);
		}
	}

	private void SaveCardToCachCard(int round, int decoNum)
	{
		ChallengeShuffleCacheCard cache = new ChallengeShuffleCacheCard();
		cache.round = round;
		cache.deco_num = decoNum;
		Util.CardListToChallengeShuffleCacheCard(MNUserData.instance._challengeShuffleCardList, ref cache);
		// Sends the round, deco step and card list through MNNetwork, so a later RefreshCard can
		// restore this same shuffle instead of generating a new one.
		MNNetwork.instance.Protocol_challenge_set_card_cache_Req(cache);
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
	}

	public void AddCard(UserCardData userCardData, bool isHiddenCard)
	{
		CardBasic cardData = MNSpecData.instance.GetCardData(userCardData.card_idx);
		if (cardData == null)
		{
			// A card index with no spec data logs an error and adds nothing.
			Debug.LogError("Can't find card basic data. id : " + userCardData.card_idx);
			return;
		}
		bool flag = cardData.type != eUnitType.General;
		GameObject newObj = null;
		if (eUnitTrait.Booster == cardData.trait)
		{
			// Clones the scene's boost card template. The clone is activated because the template
			// itself may be inactive.
			ChallengeBoostCard challengeBoostCard = UnityEngine.Object.Instantiate(_boostCard);
			challengeBoostCard.gameObject.SetActive(value: true);
			challengeBoostCard.Init(userCardData, delegate
			{
				OnClickBoostCard(challengeBoostCard);
			});
			challengeBoostCard.SetCardImage();
			challengeBoostCard.PlayCardAnimation();
			newObj = challengeBoostCard.gameObject;
		}
		else
		{
			UIDeckCard uIDeckCard = UnityEngine.Object.Instantiate(_deckCardPrefab);
			uIDeckCard.Init(userCardData, delegate
			{
				OnClickDeckCell(uIDeckCard);
			});
			newObj = uIDeckCard.gameObject;
		}
		Transform cardRoot = _cardRoot.transform;
		int siblingIndex = 0;
		if (isHiddenCard)
		{
			// The first hidden card activates and animates the bonus card and moves it to the last
			// position under the card root. Each hidden card is then parented under the bonus
			// card, deactivated and queued.
			if (!_bonusCard.gameObject.activeInHierarchy)
			{
				_bonusCard.gameObject.SetActive(value: true);
				_bonusCard.PlayCardAnimation();
			}
			_bonusCard.transform.SetParent(_cardRoot.transform);
			_bonusCard.transform.SetSiblingIndex(_cardRoot.transform.childCount);
			cardRoot = _bonusCard.transform;
			newObj.gameObject.SetActive(value: false);
			_bonusCard._hiddenCard.Enqueue(newObj);
		}
		else
		{
			// Castle-trait cards go first under the hero root. Other cards are appended at the end
			// of the card root.
			if (eUnitTrait.Castle == cardData.trait)
			{
				cardRoot = _heroRoot.transform;
			}
			else
			{
				cardRoot = _cardRoot.transform;
				siblingIndex = _cardRoot.transform.childCount;
			}
			newObj.gameObject.SetActive(value: true);
		}
		newObj.transform.SetParent(cardRoot);
		newObj.transform.SetSiblingIndex(siblingIndex);
		// Scale is reset after reparenting so the card shows at its intended size under the new
		// parent.
		newObj.transform.localScale = Vector3.one;
	}

	public void OnClickDeckCell(UIDeckCard deckCard)
	{
		_selectedDeckCard = deckCard;
		MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);
		PopupCardInfo.instance.Init(deckCard._cardData, eInGameType.Challenge, false, OnUseDeckCard);
	}

	private void OnUseDeckCard()
	{
		if (UseCardDelegate != null)
		{
			UseCardDelegate(_selectedDeckCard);
		}
	}

	private void OnClickBoostCard(ChallengeBoostCard boostCard)
	{
		_selectedBoostCard = boostCard;
		CardBasic cardData = MNSpecData.instance.GetCardData(_selectedBoostCard.CardIndex);
		// Cards targeting 100 ask for confirmation through the popup, with SkPer1 in its text. Any
		// other target is applied immediately.
		if (cardData.TgtCnt == 100)
		{
			_boostCardPopupData.desc = string.Format(MNSpecData.instance.GetText("challenge_064"), cardData.SkPer1);
			MNUI.instance.OnActiveCommonPopup(_boostCardPopupData);
		}
		else
		{
			OnUseBoostCard();
		}
	}

	private void OnUseBoostCard()
	{
		if (BoostCardDelegate != null)
		{
			CardBasic cardData = MNSpecData.instance.GetCardData(_selectedBoostCard.CardIndex);
			BoostCardDelegate((int)cardData.SkPer1, cardData.TgtCnt, _selectedBoostCard);
		}
	}

	private void OnSelectBonusCard(ChallengeBonusCard sender)
	{
		// Dequeue throws on an empty queue. The bonus card is hidden whenever its queue empties,
		// which keeps it from being clicked in that state.
		GameObject newObject = _bonusCard._hiddenCard.Dequeue();
		if (null != newObject)
		{
			// The index stays 0 if the object has neither card component.
			int cardIndex = 0;
			UIDeckCard tempDeckCard = newObject.GetComponent<UIDeckCard>();
			if (null != tempDeckCard)
			{
				cardIndex = tempDeckCard._cardData.card_idx;
			}
			else
			{
				ChallengeBoostCard tempBoostCard = newObject.GetComponent<ChallengeBoostCard>();
				if (null != tempBoostCard)
				{
					cardIndex = tempBoostCard._cardData.card_idx;
				}
				else
				{
					Debug.LogError("Challenge bonuse card shoud has the card that UIDeckCard or ChallengeBonusCard.");
				}
			}
			newObject.gameObject.SetActive(value: true);
			newObject.transform.SetParent(_cardRoot.transform);
			// Taking the bonus card's sibling index places the revealed card where the bonus card
			// was and pushes the bonus card one slot later.
			newObject.transform.SetSiblingIndex(sender.transform.GetSiblingIndex());
			ICardAnimator animation = newObject.GetComponent<ICardAnimator>();
			animation?.PlayCardAnimation();
			// Find returns null when no entry matches, and setting the flag then throws.
			MNUserData.instance._challengeShuffleCardList.Find((ChallengeShuffleCard container) => container._data.index == cardIndex)._isHidden = false;
			int round_next = MNUserData.instance._challengeInfo.round_next;
			int count = MNUserData.instance._challengeMyCardDeckList.Count;
			// Uses the same step formula as CreateShuffleCard, so the saved cache matches the
			// current shuffle, now with this card no longer hidden.
			eChallCardShuffleDecoStep decoStep = (eChallCardShuffleDecoStep)((1 == round_next && count < 6) ? (count + 1) : 1);
			SaveCardToCachCard(round_next, (int)decoStep);
		}
		// Once every hidden card has been revealed, the bonus card hides itself.
		if (sender._hiddenCard.Count == 0)
		{
			sender.gameObject.SetActive(value: false);
		}
	}

	private void RemoveBonusCard(GameObject card)
	{
		UnityEngine.Object.Destroy(card);
	}

	private void OnClickRefreshCardButton()
	{
		MNNetwork.instance.Protocol_challenge_make_payment_Req(eChallRefreshType.Card, OnRcvRefreshCard);
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
	}

	private void OnRcvRefreshCard()
	{
		// A paid refresh always generates a new shuffle, ignoring any cache, and keeps the bonus
		// card socket.
		RefreshCard(keepBonusCardSocket: true, ignoreCachCard: true);
		SetRefreshCost();
	}
}
