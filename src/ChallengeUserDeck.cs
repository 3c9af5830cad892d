/*
 * Manages the player's challenge deck of UIDeckCard objects under one root transform, stored in a
 * dictionary keyed by card_idx. Cards enter through UseCard, ResetDeck or AddDeckCard. A swap or
 * single-card boost takes two steps: SwapCard or BoostLevelCard stores the pending card, callback
 * and level, shows a mask and sets _state. The next deck-card click in OnClickDeckCell then
 * completes it, or the matching Cancel method aborts it, while BoostLevelCardAll applies at once.
 * Callbacks get a card's position in the dictionary's enumeration, while effects are placed by
 * sibling index under the root.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeUserDeck : MonoBehaviour
{
    [SerializeField]
    private GameObject _cardRoot = null;

    [SerializeField]
    private UIDeckCard _deckCardPrefab = null;

    [SerializeField]
    private GameObject _cardSwapMask = null;

    [SerializeField]
    private GameObject _cardLvupMask = null;

    [SerializeField]
    private ChallengeBoostCard _dummyCardToEffect = null;

    [SerializeField]
    private ParticleObserver[] _boostEffects = null;

    /// <summary>
    /// Card that will replace whichever deck card is clicked next while _state is SwapCard; cleared
    /// after the swap.
    /// </summary>
    private UIDeckCard _reservedUsingCard = null;

    private ChallengeBoostCard _reservedBoostCard = null;

    private int _reservedBoostlevel = 0;  // boosted level
    private int _reservedBoostTargetCount = 0;    // boost target count

    private Dictionary<int, UIDeckCard> _cardObjects = new Dictionary<int, UIDeckCard>();  // card_idx, object

    /// <summary>
    /// Pending action mode; OnClickDeckCell reads it to decide whether a click swaps, boosts or
    /// opens the info popup.
    /// </summary>
    private enum State
    {
        None = 0,
        SwapCard,
        BoostCard,
        BoostCardAll,
    }

    private State _state = State.None;

    private System.Action<int, UserCardData> _useCardCallback = null;

    private System.Action<int, UserCardData, UserCardData> _swapCardCallback = null;

    private System.Action<int, int, UserCardData> _boostLevelCallback = null;
    private System.Action<int> _boostLevelAllCardCallback = null;

    /// <summary>
    /// Moves an existing card to the end of the deck. If a callback is given, it is called once
    /// with the value AddDeckCard returned (-1 when the card_idx is already present) and then
    /// dropped.
    /// </summary>
    public void UseCard(UIDeckCard deckCard, System.Action<int, UserCardData> useCardCallback = null)
    {
        _useCardCallback = useCardCallback;

        int siblingIndex = AddDeckCard(deckCard);

        if (null != _useCardCallback)
        {
            _useCardCallback(siblingIndex, deckCard._cardData);
            _useCardCallback = null;
        }
    }

    /// <summary>
    /// Only arms the swap; the exchange happens in OnClickDeckCell when the player taps the deck
    /// card to replace.
    /// </summary>
    public void SwapCard(UIDeckCard newCard, System.Action<int, UserCardData, UserCardData> swapCardCallback = null)
    {
        _swapCardCallback = swapCardCallback;
        _cardSwapMask.SetActive(true);

        _reservedUsingCard = newCard;
        _state = State.SwapCard;
    }

    /// <summary>
    /// A targetCount of 100 marks an all-deck boost, which this path refuses with an error; the
    /// callback, level and boost card are still stored but _state keeps its previous value.
    /// Otherwise a dummy copy of the boost card is placed over it and the level-up mask is shown.
    /// </summary>
    public void BoostLevelCard(int boostLevel, int targetCount, ChallengeBoostCard boostCard, System.Action<int, int, UserCardData> boostLevelCallback = null)
    {
        _boostLevelCallback = boostLevelCallback;
        _reservedBoostlevel = boostLevel;
        _reservedBoostTargetCount = targetCount;
        _reservedBoostCard = boostCard;

        if (100 != _reservedBoostTargetCount)    // targetCount가 100이 아니면 단일 카드에만 사용할 수 있다.
        {
            _dummyCardToEffect.Init(boostCard._cardData);
            _dummyCardToEffect.transform.position = boostCard.transform.position;    // 선택된 부스트 카드와 동일한 위치의 부스트 더미 카드
            _cardLvupMask.SetActive(true);
            _state = State.BoostCard;
        }
        else
        {
            Debug.LogError("To select deck card is only for 1 targeted boost card.");
        }
    }

    /// <summary>
    /// Applies the boost to the whole deck at once without waiting for a click.
    /// </summary>
    public void BoostLevelCardAll(int boostLevel, int targetCount, ChallengeBoostCard boostCard, System.Action<int> boostLevelCallback = null)
    {
        _boostLevelAllCardCallback = boostLevelCallback;
        _reservedBoostlevel = boostLevel;
        _reservedBoostTargetCount = targetCount;
        _reservedBoostCard = boostCard;

        DoBoostCardAll();
    }

    /// <summary>
    /// Only undoes an armed single boost; the stored callback and boost card are left as they are.
    /// </summary>
    public void CancelBoostLevelCard()
    {
        if (State.BoostCard == _state)
        {
            _state = State.None;
            _cardLvupMask.SetActive(false);
        }
    }

    public void CancelSwapCard()
    {
        if (State.SwapCard == _state)
        {
            _state = State.None;
            _cardSwapMask.SetActive(false);
        }
    }

    /// <summary>
    /// Re-initializes only cards already in the deck; entries whose card_idx is absent are ignored.
    /// The new click handler looks up the captured cardIdx at click time, so it follows whatever
    /// object that key holds then.
    /// </summary>
    public void RefreshCard(List<UserCardData> cardData)
    {
        for (int i = 0; i < cardData.Count; i++)
        {
            if (_cardObjects.ContainsKey(cardData[i].card_idx))
            {
                int cardIdx = cardData[i].card_idx;
                _cardObjects[cardData[i].card_idx].Init(cardData[i],
                    () => { OnClickDeckCell(_cardObjects[cardIdx]); });
            }
        }
    }

    public void RefreshCard()
    {
        foreach (KeyValuePair<int, UIDeckCard> pair in _cardObjects)
        {
            pair.Value.Refresh();
        }
    }

    /// <summary>
    /// The deck counts as full at MAX_SLOT_CNT + 1 cards; e.g. with MAX_SLOT_CNT 4, five cards is
    /// full, and six also logs an error but still returns true.
    /// </summary>
    public bool IsFullSocket()
    {
        if(_cardObjects.Count > GlobalNew.MAX_SLOT_CNT + 1)
        {
            Debug.LogError("Invalid deck count = " + _cardObjects.Count);
        }

        return _cardObjects.Count >= GlobalNew.MAX_SLOT_CNT + 1;
    }

    /// <summary>
    /// Destroys every card object and rebuilds the deck from MNUserData's challenge deck list,
    /// after clearing the pending swap state and the use, swap and single-boost callbacks.
    /// </summary>
    public void ResetDeck()
    {
        foreach (KeyValuePair<int, UIDeckCard> cardObject in _cardObjects)
        {
            GameObject.Destroy(cardObject.Value.gameObject);
        }
        _cardObjects.Clear();

        _reservedUsingCard = null;
        _state = State.None;

        _useCardCallback = null;
        _swapCardCallback = null;
        _boostLevelCallback = null;

        List<UserCardData> challengeTeamData = MNUserData.instance._challengeMyCardDeckList;
        for (int i = 0; i < challengeTeamData.Count; i++)
        {
            AddDeckCard(challengeTeamData[i]);
        }
    }

    /// <summary>
    /// Returns the dictionary count minus one after insertion, not siblingIndex; with -1 the card
    /// goes after all current children of the root. A duplicate card_idx logs an error and returns
    /// -1 without moving the card.
    /// </summary>
    private int AddDeckCard(UIDeckCard deckCard, int siblingIndex = -1)
    {
        if (_cardObjects.ContainsKey(deckCard._cardData.card_idx))
        {
            Debug.LogError($"Already the card exsit. id = {deckCard._cardData.card_idx}");
            return -1;
        }

        if (-1 == siblingIndex)
        {
            siblingIndex = _cardRoot.transform.childCount;
        }

        deckCard.StopCardAnimation();

        deckCard.transform.SetParent(_cardRoot.transform);
        deckCard.transform.SetSiblingIndex(siblingIndex);
        // Same 0.94 scale as every other path that places a card in the deck.
        deckCard.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);

        // Cards in this deck are the player's, so the enemy flag is cleared whenever a card
        // enters.
        deckCard._cardData.isEnemy = false;
        _cardObjects.Add(deckCard._cardData.card_idx, deckCard);

        return _cardObjects.Count - 1;
    }

    /// <summary>
    /// Instantiates a fresh card from the prefab for data not yet in the deck; its click handler
    /// routes back to OnClickDeckCell with this instance.
    /// </summary>
    public int AddDeckCard(UserCardData cardData)
    {
        if (_cardObjects.ContainsKey(cardData.card_idx))
        {
            Debug.LogError($"Already the card exsit. id = {cardData.card_idx}");
            return -1;
        }
        
        int siblingIndex = _cardRoot.transform.childCount;

        UIDeckCard newCard = GameObject.Instantiate(_deckCardPrefab);

        newCard.transform.SetParent(_cardRoot.transform);
        newCard.transform.SetSiblingIndex(siblingIndex);

        newCard.Init(cardData, () => { OnClickDeckCell(newCard); });

        newCard.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);

        newCard._cardData.isEnemy = false;
        _cardObjects.Add(newCard._cardData.card_idx, newCard);

        return _cardObjects.Count - 1;
    }

    /// <summary>
    /// Puts newCard at the old card's sibling position and destroys the old object. It then passes
    /// the new card's dictionary position to the one-shot swap callback.
    /// </summary>
    private void DoSwapCard(UIDeckCard oldCard, UIDeckCard newCard)
    {
        int siblingidx = -1;

        // For an unknown old card, a null entry is added so the removal below finds it.
        if (!_cardObjects.ContainsKey(oldCard._cardData.card_idx))
        {
            Debug.LogError(string.Format("The card not exist as id = '{0}'", oldCard._cardData.card_idx));

            _cardObjects.Add(oldCard._cardData.card_idx, null);
        }
        else if (null != _cardObjects[oldCard._cardData.card_idx])
        {
            siblingidx = _cardObjects[oldCard._cardData.card_idx].transform.GetSiblingIndex();

            _cardObjects[oldCard._cardData.card_idx].gameObject.SetActive(false);
            GameObject.Destroy(_cardObjects[oldCard._cardData.card_idx].gameObject);
        }
        else
        {
            // A null entry has no object to read a position from, so the last child slot is used.
            siblingidx = _cardRoot.transform.childCount - 1;
        }

        newCard.StopCardAnimation();

        newCard.transform.SetParent(_cardRoot.transform);
        newCard.transform.SetSiblingIndex(siblingidx);
        newCard.transform.localScale = new Vector3(0.94f, 0.94f, 0.94f);

        // The old card's entry is removed and the new card is stored under its own card_idx.
        _cardObjects.Remove(oldCard._cardData.card_idx);
        // Indexer assignment rather than Add, so a newCard whose card_idx is already present
        // overwrites that entry instead of throwing.
        _cardObjects[newCard._cardData.card_idx] = newCard;

        int newIdx = -1;

        // Counts entries in enumeration order up to the new key; e.g. if it is the third entry
        // visited, newIdx is 2.
        foreach (KeyValuePair<int, UIDeckCard> pair in _cardObjects)
        {
            newIdx = newIdx + 1;

            if (pair.Key == newCard._cardData.card_idx)
            {
                break;
            }
        }

        if (null != _swapCardCallback)
        {
            _swapCardCallback(newIdx, oldCard._cardData, newCard._cardData);
            _swapCardCallback = null;
        }
    }

    /// <summary>
    /// Plays the level-up effect over the chosen card and reports its dictionary position and the
    /// reserved level to the one-shot callback. It then destroys the spent boost card.
    /// </summary>
    private void DoBoostCard(UIDeckCard selectedCard)
    {
        // card root에서의 sibleing index 검색
        int targetIndex = selectedCard.transform.GetSiblingIndex();

        // 이펙트 처리
        if (0 < _boostEffects.Length && targetIndex < _boostEffects.Length)
        {
            _boostEffects[targetIndex].transform.localPosition = CalcuateCardCenter(selectedCard.transform);

            _boostEffects[targetIndex].DestroyOnEnd = false;
            _boostEffects[targetIndex].InactiveOnEnd = true;

            _boostEffects[targetIndex].gameObject.SetActive(true);
            MGSound.instance.playEff("tws_sfx_lobby_card_levelup");
        }

        // _cardObject에서의 index 검색
        int newIdx = -1;

        foreach (KeyValuePair<int, UIDeckCard> pair in _cardObjects)
        {
            newIdx = newIdx + 1;

            if (pair.Key == selectedCard._cardData.card_idx)
            {
                break;
            }
        }

        if (null != _boostLevelCallback)
        {
            _boostLevelCallback(newIdx, _reservedBoostlevel, selectedCard._cardData);
            _boostLevelCallback = null;
        }

        // 부스트 카드 삭제
        if (null != _reservedBoostCard)
        {
            Destroy(_reservedBoostCard.gameObject);
        }
    }

    /// <summary>
    /// Each child under the root whose index has a matching effect object gets one; e.g. 5 cards
    /// and 3 effects light only children 0 to 2. The callback receives only the level.
    /// </summary>
    public void DoBoostCardAll()
    {
        for (int i = 0; i < _cardRoot.transform.childCount; i++)
        {
            // 이펙트 처리
            if (0 < _boostEffects.Length && i < _boostEffects.Length)
            {
                Transform cardTransform = _cardRoot.transform.GetChild(i);
                _boostEffects[i].transform.localPosition = CalcuateCardCenter(cardTransform);

                _boostEffects[i].DestroyOnEnd = false;
                _boostEffects[i].InactiveOnEnd = true;

                _boostEffects[i].gameObject.SetActive(true);
                MGSound.instance.playEff("tws_sfx_lobby_card_levelup");
            }
        }

        if (null != _boostLevelAllCardCallback)
        {
            _boostLevelAllCardCallback(_reservedBoostlevel);
        }

        // 부스트 카드 삭제
        if (null != _reservedBoostCard)
        {
            Destroy(_reservedBoostCard.gameObject);
        }
    }

    // When click card cell(ChallengeCard)
    public void OnClickDeckCell(UIDeckCard deckCard)
    {
        if (State.SwapCard == _state)
        {
            // A swap armed with no card logs and returns, leaving the swap state and mask active.
            if (null == _reservedUsingCard)
            {
                Debug.LogError("Null card Can't be swaped! card id : " + deckCard._cardData.card_idx);
                return;
            }

            DoSwapCard(deckCard, _reservedUsingCard);

            _reservedUsingCard = null;
            _state = State.None;
            _cardSwapMask.SetActive(false);
        }
        else if (State.BoostCard == _state)  // 레벨업
        {
            DoBoostCard(deckCard);

            _state = State.None;
            _cardLvupMask.SetActive(false);
        }
        else     // When tab hand card, card info popup show up.
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);

            PopupCardInfo.instance.Init(deckCard._cardData, eInGameType.Challenge);
        }
    }

    /// <summary>
    /// Calcuate the center of card to display the effects
    /// </summary>
    private Vector3 CalcuateCardCenter(Transform card)
    {
        Vector3 center = card.transform.localPosition;
        RectTransform rect = card.GetComponent<RectTransform>();

        // Moves the point down by half the rect's height; e.g. a card at local y 0 with
        // sizeDelta.y 200 yields y -100.
        center.y -= rect.sizeDelta.y * 0.5f;

        return center;
    }
}
