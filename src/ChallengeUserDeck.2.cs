/*
 * Manages the player's challenge deck as a set of UIDeckCard objects under _cardRoot, kept in
 * _cardObjects and keyed by each card's card_idx. Adding and using a card take effect at once.
 * Swapping and single-card boosting are two-step: SwapCard or BoostLevelCard stores the pending
 * card, callback and level, shows a mask and sets _state, and the next deck-cell click in
 * OnClickDeckCell performs the action and resets _state to None. A click while _state is None
 * opens the card info popup. Callbacks report a card's position in the dictionary's enumeration
 * along with its data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

public partial class ChallengeUserDeck : MonoBehaviour {
	/// <summary>
	/// Adds the card at once and reports its index and data to the callback, which is then cleared;
	/// the index is -1 if a card with the same card_idx is already in the deck.
	/// </summary>
	public void UseCard(UIDeckCard deckCard, Action<int, UserCardData> useCardCallback = null) {
		_useCardCallback = useCardCallback;

		int retIdx = AddDeckCard(deckCard);
		if(null != _useCardCallback) {
			_useCardCallback(retIdx, deckCard._cardData);
			_useCardCallback = null;
		}
	}

	/// <summary>
	/// Only arms the swap; DoSwapCard runs when the player next clicks a deck cell, with that cell
	/// as the card being replaced.
	/// </summary>
	public void SwapCard(UIDeckCard newCard, Action<int, UserCardData, UserCardData> swapCardCallback = null) {
		_swapCardCallback = swapCardCallback;

		_cardSwapMask.SetActive(true);
		_reservedUsingCard = newCard;

		_state = State.SwapCard;
	}

	/// <summary>
	/// The callback and reserved values are stored before the check, so a target count of 100 logs
	/// and returns with them still set but with _state left unchanged. Otherwise the dummy card is
	/// placed at the boost card's position and the next deck-cell click calls DoBoostCard.
	/// </summary>
	public void BoostLevelCard(int boostLevel, int targetCount, ChallengeBoostCard boostCard, Action<int, int, UserCardData> boostLevelCallback = null) {
		_boostLevelCallback = boostLevelCallback;

		_reservedBoostlevel = boostLevel;
		_reservedBoostTargetCount = targetCount;
		_reservedBoostCard = boostCard;

		if(_reservedBoostTargetCount != 100) {
			_dummyCardToEffect.Init(boostCard._cardData);
			_dummyCardToEffect.transform.position = boostCard.transform.position;
			_cardLvupMask.SetActive(true);
		}
		else {
			Debug.LogError("To select deck card is only for 1 targeted boost card.");
			return;
		}

		_state = State.BoostCard;
	}

	/// <summary>
	/// Unlike BoostLevelCard, no deck-cell selection is needed: effects and the callback run
	/// straight away through DoBoostCardAll.
	/// </summary>
	public void BoostLevelCardAll(int boostLevel, int targetCount, ChallengeBoostCard boostCard, Action<int> boostLevelCallback = null) {
		_boostLevelAllCardCallback = boostLevelCallback;

		_reservedBoostlevel = boostLevel;
		_reservedBoostTargetCount = targetCount;
		_reservedBoostCard = boostCard;

		DoBoostCardAll();
	}

	/// <summary>
	/// Does nothing unless a single-card boost is waiting, so calling it in another state leaves
	/// that state alone.
	/// </summary>
	public void CancelBoostLevelCard() {
		if(_state == State.BoostCard) {
			_state = State.None;
			_cardLvupMask.SetActive(false);
		}
	}

	public void CancelSwapCard() {
		if(_state == State.SwapCard) {
			_state = State.None;
			_cardSwapMask.SetActive(false);
		}
	}

	/// <summary>
	/// Only cards already in the deck are re-initialised; data whose card_idx has no entry is
	/// ignored. The key is copied into a local so each click handler captures its own value and
	/// looks the card up at click time.
	/// </summary>
	public void RefreshCard(List<UserCardData> cardData) {
		for(int idx = 0; idx < cardData.Count; ++idx) {
			if(_cardObjects.ContainsKey(cardData[idx].card_idx)) {
				int cardIdx = cardData[idx].card_idx;
				_cardObjects[cardIdx].Init(cardData[idx],
					() => { OnClickDeckCell(_cardObjects[cardIdx]); });
			}
		}
	}

	public void RefreshCard() {
		foreach(KeyValuePair<int, UIDeckCard> kvp in _cardObjects) {
			kvp.Value.Refresh();
		}
	}

	/// <summary>
	/// Capacity is MAX_SLOT_CNT + 1 cards; for example, if MAX_SLOT_CNT were 4, the deck is full at
	/// 5 cards, and an error is logged only above 5.
	/// </summary>
	public bool IsFullSocket() {
		if(_cardObjects.Count > GlobalNew.MAX_SLOT_CNT + 1) {
			Debug.LogError("Invalid deck count = " + _cardObjects.Count);
		}

		return _cardObjects.Count >= GlobalNew.MAX_SLOT_CNT + 1;
	}

	/// <summary>
	/// Destroys every card object, clears the pending swap and the use, swap and single-boost
	/// callbacks, then rebuilds the deck from the saved list in MNUserData. The all-card boost
	/// callback and the reserved boost fields are not reset here.
	/// </summary>
	public void ResetDeck() {
		foreach(KeyValuePair<int, UIDeckCard> kvp in _cardObjects) {
			Destroy(kvp.Value.gameObject);
		}
		_cardObjects.Clear();

		_reservedUsingCard = null;
		_state = State.None;
		_useCardCallback = null;
		_swapCardCallback = null;
		_boostLevelCallback = null;
	
		var savedChallengeMyCardList = MNUserData.instance._challengeMyCardDeckList;
		for(int idx = 0; idx < savedChallengeMyCardList.Count; ++idx) {
			AddDeckCard(savedChallengeMyCardList[idx]);
		}
	}

	/// <summary>
	/// Reparents an existing card rather than creating one; with siblingIndex -1 it goes after the
	/// last child. The return value is the count before insertion, e.g. 0 for the first card.
	/// </summary>
	private int AddDeckCard(UIDeckCard deckCard, int siblingIndex = -1) {
		if(_cardObjects.ContainsKey(deckCard._cardData.card_idx)) {
			Debug.LogError("Already the card exsit. id = " + deckCard._cardData.card_idx);
			return -1;
		}

		if(siblingIndex == -1) {
			siblingIndex = _cardRoot.transform.childCount;
		}

		deckCard.StopCardAnimation();
		deckCard.transform.SetParent(_cardRoot.transform);
		deckCard.transform.SetSiblingIndex(siblingIndex);
		deckCard.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);
		deckCard.SetSelectCallback(() => { OnClickDeckCell(deckCard); });

		deckCard._cardData.isEnemy = false;
		_cardObjects.Add(deckCard._cardData.card_idx, deckCard);

		return _cardObjects.Count - 1;
	}

	/// <summary>
	/// Same bookkeeping as the private overload, but builds a new card from _deckCardPrefab and
	/// sets it up with Init.
	/// </summary>
	public int AddDeckCard(UserCardData cardData) {
		if(_cardObjects.ContainsKey(cardData.card_idx)) {
			Debug.LogError("Already the card exsit. id = " + cardData.card_idx);
			return -1;
		}

		int siblingIndex = _cardRoot.transform.childCount;
		UIDeckCard newCard = Instantiate(_deckCardPrefab);
		newCard.transform.SetParent(_cardRoot.transform);
		newCard.transform.SetSiblingIndex(siblingIndex);
		newCard.Init(cardData, () => { OnClickDeckCell(newCard); });
		newCard.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);
		
		newCard._cardData.isEnemy = false;
		_cardObjects.Add(newCard._cardData.card_idx, newCard);
		
		return _cardObjects.Count - 1;
	}

	/// <summary>
	/// There are three cases for the old card: it is present (the new card takes its sibling slot),
	/// it is stored as null (the last child's index is used), or it is missing (an error is logged
	/// and the index stays -1).
	/// </summary>
	private void DoSwapCard(UIDeckCard oldCard, UIDeckCard newCard) {
		int siblingIndex = -1;
		// If the old card is not in the deck, a null entry is added under its key so the
		// removal below finds it; the sibling index stays -1.
		if(!_cardObjects.ContainsKey(oldCard._cardData.card_idx)) {
			Debug.LogError(string.Format("The card not exist as id = '{0}'", oldCard._cardData.card_idx));
			_cardObjects.Add(oldCard._cardData.card_idx, null);
		}
		else if(null != _cardObjects[oldCard._cardData.card_idx]) {
			siblingIndex = _cardObjects[oldCard._cardData.card_idx].transform.GetSiblingIndex();
			// Deactivated first because Destroy only takes effect at the end of the frame, so the
			// old card vanishes at once.
			_cardObjects[oldCard._cardData.card_idx].gameObject.SetActive(false);
			Destroy(_cardObjects[oldCard._cardData.card_idx].gameObject);
		}
		else {
			siblingIndex = _cardRoot.transform.childCount - 1;
		}

		newCard.StopCardAnimation();
		newCard.transform.SetParent(_cardRoot.transform);
		newCard.transform.SetSiblingIndex(siblingIndex);
		newCard.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);
		newCard.SetSelectCallback(() => { OnClickDeckCell(newCard); });

		// The old card's key is dropped and the new card is stored under its own card_idx.
		_cardObjects.Remove(oldCard._cardData.card_idx);
		_cardObjects[newCard._cardData.card_idx] = newCard;

		#region Swap Callback
		// Counts from 0 while walking the dictionary until the new card's key is found; the key
		// was just stored, so the loop always finds it.
		int changedIndex = -1;
		foreach(KeyValuePair<int, UIDeckCard> a in _cardObjects) {
			changedIndex++;
			if(a.Key == newCard._cardData.card_idx) {
				break;
			}
		}

		if(null != _swapCardCallback) {
			_swapCardCallback(changedIndex, oldCard._cardData, newCard._cardData);
			_swapCardCallback = null;
		}
		#endregion
	}

	/// <summary>
	/// The effect slot is chosen by the card's sibling index, so cards beyond _boostEffects.Length
	/// get no effect or sound but still trigger the callback.
	/// </summary>
	private void DoBoostCard(UIDeckCard selectedCard) { //! 단일 카드 강화
		int siblingIndex = selectedCard.transform.GetSiblingIndex();

		if(0 < _boostEffects.Length && siblingIndex < _boostEffects.Length) {
			_boostEffects[siblingIndex].transform.localPosition = CalcuateCardCenter(selectedCard.transform);
			_boostEffects[siblingIndex].DestroyOnEnd = false;
			_boostEffects[siblingIndex].InactiveOnEnd = true;
			_boostEffects[siblingIndex].gameObject.SetActive(true);
			MGSound.instance.playEff("tws_sfx_lobby_card_levelup", 1.0f, false);
		}

		#region BoostCallback
		int changedIndex = -1;
		foreach(KeyValuePair<int, UIDeckCard> a in _cardObjects) {
			changedIndex++;
			if(a.Key == selectedCard._cardData.card_idx) {
				break;
			}
		}

		if(null != _boostLevelCallback) {
			_boostLevelCallback(changedIndex, _reservedBoostlevel, selectedCard._cardData);
			_boostLevelCallback = null;
		}
		#endregion

		// The boost card object that started this boost is destroyed once the boost has been
		// applied.
		if(null != _reservedBoostCard) {
			Destroy(_reservedBoostCard.gameObject);
		}
	}

	/// <summary>
	/// Plays one effect and sound per child of _cardRoot, up to the number of effects, then passes
	/// the reserved boost level to the callback.
	/// </summary>
	public void DoBoostCardAll() {  //! 모든 카드 강화
		for(int idx = 0; idx < _cardRoot.transform.childCount; ++idx) {
			if(0 < _boostEffects.Length && idx < _boostEffects.Length) {
				Transform selectedTransform = _cardRoot.transform.GetChild(idx);
				_boostEffects[idx].transform.localPosition = CalcuateCardCenter(selectedTransform);
				_boostEffects[idx].DestroyOnEnd = false;
				_boostEffects[idx].InactiveOnEnd = true;
				_boostEffects[idx].gameObject.SetActive(true);
				MGSound.instance.playEff("tws_sfx_lobby_card_levelup", 1.0f, false);
			}
		}

		if(null != _boostLevelAllCardCallback) {
			_boostLevelAllCardCallback(_reservedBoostlevel);
		}

		if(null != _reservedBoostCard) {
			Destroy(_reservedBoostCard.gameObject);
		}
	}

	/// <summary>
	/// In swap mode the clicked card is the one replaced and the reserved card takes its place;
	/// both modes hide their mask afterwards.
	/// </summary>
	public void OnClickDeckCell(UIDeckCard deckCard) {
		if(_state == State.SwapCard) {
			if(null == _reservedUsingCard) {
				Debug.LogError("Null card Can't be swaped! card id : " + deckCard._cardData.card_idx);
				return;
			}
			DoSwapCard(deckCard, _reservedUsingCard);
			_reservedUsingCard = null;

			_state = State.None;
			_cardSwapMask.SetActive(false);
		}
		else if(_state == State.BoostCard) {
			DoBoostCard(deckCard);

			_state = State.None;
			_cardLvupMask.SetActive(false);
		}
		else {
			MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
			PopupCardInfo.instance.Init(deckCard._cardData, eInGameType.Challenge);
		}
	}

	#region Utility

	/// <summary>
	/// Moves the card's local position down by half its RectTransform height; for example, a
	/// 200-unit tall card at y = 0 gives y = -100.
	/// </summary>
	Vector3 CalcuateCardCenter(Transform card) {
		Vector3 pos = card.transform.localPosition;
		RectTransform rT = card.GetComponent<RectTransform>();
		pos.y -= (rT.sizeDelta.y * 0.5f);
		return pos;
	}

	#endregion
}
