/*
 * Drives the challenge card-selection screen. RefreshCard clears the spawned cards, then either
 * restores the deck from the saved shuffle cache or builds a new shuffle from spec data and sends
 * it to the server cache. AddCard places each card under the hero root, under the card root, or
 * hidden in the bonus card's queue. Deck and booster clicks end in UseCardDelegate or
 * BoostCardDelegate. Buying the bonus card reveals one hidden card and resaves the cache.
 */
using UnityEngine;
using System;
using DG.Tweening;

public partial class ChallengeDeckSelection : MonoBehaviour
{
    private void Awake()
    {
        _bonusCard.Init(() => { OnSelectBonusCard(_bonusCard); });

        _refreshButton.onClick.RemoveAllListeners();
        _refreshButton.onClick.AddListener(OnClickRefreshCardButton);

        // The description built with 3 is rewritten in OnClickBoostCard with the selected card's
        // SkPer1 before the popup is shown. Its single button runs OnUseBoostCard.
        _boostCardPopupData = new PopupCommonData()
        {
            title = MNSpecData.instance.GetText("challenge_065"),
            desc = string.Format(MNSpecData.instance.GetText("challenge_064"), 3),
            buttonDatas = new PopupCommonButtonData[]
    		{
        		new PopupCommonButtonData(MNSpecData.instance.GetText("challenge_066"), OnUseBoostCard, true, "green")
        	}
        };
    }

    private void Start()
    {
        // Without the includeInactive flag, only active animators are returned.
        var animation = _cardRoot.transform.GetComponentsInChildren<ICardAnimator>();

        foreach (ICardAnimator item in animation)
        {
            item.PlayCardAnimation();
        }

        // The bonus card may be inactive and so missed above. It is therefore shown and animated
        // on its own when it already holds hidden cards.
        if (0 != _bonusCard._hiddenCard.Count)
        {
            _bonusCard.gameObject.SetActive(true);
            _bonusCard.PlayCardAnimation();
        }
    }

    private void OnDestroy()
    {
        if (null != UseCardDelegate)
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
        int maxRefreshCount = int.Parse(MNSpecData.instance.GetOption(eOptionType.ChallCardRefreshMaxCnt).option_value);    //셋팅된 카드 새로고침 횟수
        int currentRefreshCount = MNUserData.instance._challengeInfo.card_refresh;    //이미 한 카드 새로고침 횟수

        SpecChallengePrice priceData = MNUserData.instance.GetChallengePriceData(eChallengePrice.RefreshCards, eChallPaymentType.Jewel);
        int price = priceData.Price;
        // Remaining refreshes are the configured maximum minus those already used, clamped at
        // zero. With a maximum of 5 and 2 used, the counter shows "3/5". With 6 used the result is
        // 0, which hides the button and leaves both texts unchanged.
        int refreshCount = maxRefreshCount - currentRefreshCount;
        if (refreshCount < 0)
            refreshCount = 0;

        bool canRefresh = refreshCount > 0;

        SetEnableRefresh(canRefresh);

        if (canRefresh)
        {
            _refreshCount.text = string.Format("{0}/{1}", refreshCount, maxRefreshCount);
            _refreshJewelCost.text = price.ToString();
        }
    }

    public void SetSelectedCardCount(int selectedCount = 0, int maxCount = 0, bool bFirst = false)
    {
        // The scale is reset and running tweens are killed first, so an earlier pulse loop never
        // stacks with the new one.
        _selectedDeckCount.transform.localScale = new Vector3(1f, 1f, 1f);
        _selectedDeckCount.transform.DOKill();

        if (bFirst)
        {
            _selectedDeckCount.text = string.Format(MNSpecData.instance.GetText("challenge_028"), selectedCount, maxCount);
        }
        else
        {
            // Without counts, " [{0}/{1}]" is cut from the template and the text pulses between
            // scale 1 and 1.25 every second, forever.
            _selectedDeckCount.text = MNSpecData.instance.GetText("challenge_028").Replace(" [{0}/{1}]", string.Empty);
            _selectedDeckCount.transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }       
    }

    public void SetHeroSelectionMode()
    {
        _heroRoot.gameObject.SetActive(true);
        _cardRoot.gameObject.SetActive(false);
    }

    public void SetCardSelectionMode()
    {
        _heroRoot.gameObject.SetActive(false);
        _cardRoot.gameObject.SetActive(true);
    }

    /// <summary>
    /// 카드 리프레시 버튼을 눌렀을 때 버튼 비용 확인
    /// </summary>
    public void RefreshCard(bool keepBonusCardSocket, bool ignoreCachCard = false)
    {
        // The cost is set before spawning, because CreateShuffleCard may hide the refresh button
        // again for the opening deck, and that hide must come last.
        SetRefreshCost();

        int roundNumber = MNUserData.instance._challengeInfo.round_next;  //경기번호 확인

        // Hero cards are all destroyed. Under the card root, the boost template and the bonus card
        // are kept, because AddCard clones the first and re-parents the second.
        foreach (Transform child in _heroRoot.transform)
		{
			Destroy(child.gameObject);
		}
		foreach (Transform child in _cardRoot.transform)
		{
            if (_boostCard.transform.Equals(child) || _bonusCard.transform.Equals(child))
                continue;

            Destroy(child.gameObject);
		}

        _bonusCard.gameObject.SetActive(false);

        //캐시카드 저장상태고 해당 카드덱이 첫 셔플이라면 덱을 불러온다
        if (1 == MNUserData.instance._challShuffleCacheCard.save && false == ignoreCachCard)
        {
            // The cache is used only once. Resetting save to 0 makes the next refresh build a new
            // shuffle.
            LoadCardFromCachCard();
            MNUserData.instance._challShuffleCacheCard.save = 0;
        }
        else
        {
            CreateShuffleCard(roundNumber, keepBonusCardSocket);
        }
        var challengeInfo = MNUserData.instance._challengeInfo;
        // Before the run starts, the counter shows the deck size plus one, capped at 6: 4 chosen
        // cards show 5 of 6. After the start, the text pulses with no numbers.
        if (challengeInfo.start_time == 0)
        {
            int addCnt = MNUserData.instance._challengeMyCardDeckList.Count + 1;
            if (addCnt > 6)
                addCnt = 6;
            SetSelectedCardCount(addCnt, 6 , true);
        }
        else
        {
            SetSelectedCardCount(1, 6, false);
        }
        
    }

    private void CreateShuffleCard(int roundNumber, bool keepBonusSocket)
    {
        _bonusCard.ClearHiddenCard();          //히든카드 정리

        int selectedCnt = MNUserData.instance._challengeMyCardDeckList.Count;

        eChallCardShufflePack pack = eChallCardShufflePack.First;

        // Round 1 always uses the First pack. Other rounds come from the dictionary, which throws
        // if the round has no entry.
        if( roundNumber == 1 )
            pack = eChallCardShufflePack.First;
        else
            pack = MNSpecData.instance._challShufflePackIdxDic[roundNumber];

        // During round 1, while fewer than 6 cards are chosen, the step is the chosen count plus
        // one; otherwise it is 1. Round 1 with 2 chosen gives step value 3, and round 2 always
        // gives 1.
        eChallCardShuffleDecoStep step = (eChallCardShuffleDecoStep)((roundNumber == 1 && selectedCnt < 6) ? (selectedCnt + 1) : 1);

        // For the opening step, the refresh button is hidden and every spec card with pack 1 and
        // deco 1 is shown face up. Nothing is cached in this branch.
        if (pack == eChallCardShufflePack.First && step == eChallCardShuffleDecoStep.Step1)
        {
            SetEnableRefresh(false);
            var cardDatas = MNSpecData.instance._challengeAllCardDataList.FindAll(item => item.CPakIdx == 1 && item.DecoNum == 1);
            for (int i = 0; i < cardDatas.Count; i++)
            {
                UserCardData card = Util.SpecChallengeCardToUserCardData(cardDatas[i]);
                card.isEnemy = true;
                AddCard(card, false);
            }
        }
        else
        {
            // These three spec-data calls run in this order. The loop below then reads the shuffle
            // list that MNUserData holds.
            MNSpecData.instance._challShuffleGroupCardList = MNSpecData.instance.GetChallengeShuffleCardData(pack, step);
            MNSpecData.instance.RegroupFiveCards(eChallCardShuffleMode.Normal);
            MNSpecData.instance.SetChallengeShuffleCard(keepBonusSocket);

            // The new shuffle is sent to the server cache before any card is spawned.
            SaveCardToCachCard(roundNumber, (int)step);

            //section 셔플된 카드 정보로 카드셀 돌기 S      
            for (int i = 0; i < MNUserData.instance._challengeShuffleCardList.Count; i++)
            {
                UserCardData card = Util.CardBasicToUserCardData(MNUserData.instance._challengeShuffleCardList[i]._data);
                card.isEnemy = true;
                AddCard(card, MNUserData.instance._challengeShuffleCardList[i]._isHidden);
            }
        }
    }

    /// <summary>
    /// 로컬에 저장된 카드정보 로드
    /// </summary>
    private void LoadCardFromCachCard()
    {
        _bonusCard.ClearHiddenCard();          //히든카드 정리
        // The restored cards replace the shuffle list, so later bonus reveals and resaves work on
        // them.
        MNUserData.instance._challengeShuffleCardList = Util.ChallengeShuffleCacheCardToChallengeShuffleCard(MNUserData.instance._challShuffleCacheCard);

        for (int i = 0; i < MNUserData.instance._challengeShuffleCardList.Count; i++)
        {
            UserCardData card = Util.CardBasicToUserCardData(MNUserData.instance._challengeShuffleCardList[i]._data);
            card.isEnemy = true;
            AddCard(card, MNUserData.instance._challengeShuffleCardList[i]._isHidden);
        }
    }
    
    private void SaveCardToCachCard(int round, int decoNum)
    {
        //캐싱된 카드덱 정보 저장하기
        ChallengeShuffleCacheCard cacheCard = new ChallengeShuffleCacheCard();
        // Round and deco step are stored with the card list so the same deck can be rebuilt later.
        cacheCard.round = round;
        cacheCard.deco_num = decoNum;
        Util.CardListToChallengeShuffleCacheCard(MNUserData.instance._challengeShuffleCardList, ref cacheCard);
        MNNetwork.instance.Protocol_challenge_set_card_cache_Req(cacheCard);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void AddCard(UserCardData userCardData, bool isHiddenCard)
    {
        var cardBasic = MNSpecData.instance.GetCardData(userCardData.card_idx);
        if (cardBasic == null)
        {
            Debug.LogError("Can't find card basic data. id : " + userCardData.card_idx);
            return;
        }

        // Any unit type other than General is passed to the deck card as locked.
        bool _locked = (cardBasic.type != eUnitType.General);

        GameObject newObj = null;

        if (cardBasic.trait == eUnitTrait.Booster)
        {
            ChallengeBoostCard newCell = GameObject.Instantiate(_boostCard);
            newCell.gameObject.SetActive(true);
            newCell.Init(userCardData, () => { OnClickBoostCard(newCell); });
            newCell.SetCardImage();
            newCell.PlayCardAnimation();
            newObj = newCell.gameObject;
        }
        else
        {
            UIDeckCard newCard = GameObject.Instantiate(_deckCardPrefab);
            newCard.Init(userCardData, () => { OnClickDeckCell(newCard); }, true, false, false, false, _locked);
            newObj = newCard.gameObject;
        }

        Transform cardRoot = _cardRoot.transform;
        int cardPoolSiblingIndex = 0;
        // A hidden card is parked, inactive, under the bonus card and queued. The bonus card is
        // shown with the first such card and moved to the end of the card root.
        if(isHiddenCard)
        {
            if(!_bonusCard.gameObject.activeInHierarchy)
            {
                _bonusCard.gameObject.SetActive(true);
                _bonusCard.PlayCardAnimation();
            }
            _bonusCard.transform.SetParent(_cardRoot.transform);
            _bonusCard.transform.SetSiblingIndex(_cardRoot.transform.childCount);
            cardRoot = _bonusCard.transform;          
            newObj.gameObject.SetActive(false);
            _bonusCard._hiddenCard.Enqueue(newObj);
        }
        else
        {
            // Castle cards go first under the hero root. Other visible cards go last under the
            // card root, because the index is read before the card is parented.
            if (cardBasic.trait == eUnitTrait.Castle)
            {
                cardRoot = _heroRoot.transform;
            }
            else
            {
                cardRoot = _cardRoot.transform;
                cardPoolSiblingIndex = _cardRoot.transform.childCount;
            }
            newObj.gameObject.SetActive(true);
        }
        newObj.transform.SetParent(cardRoot);
        newObj.transform.SetSiblingIndex(cardPoolSiblingIndex);
        newObj.transform.localScale = Vector3.one;
    }

    public void OnClickDeckCell(UIDeckCard deckCard)
    {
        _selectedDeckCard = deckCard;
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);

        PopupCardInfo.instance.Init(deckCard._cardData, eInGameType.Challenge, false, OnUseDeckCard, null);
    }

    private void OnUseDeckCard()
    {
        if(null != UseCardDelegate)
        {
            UseCardDelegate(_selectedDeckCard);
        }
    }

    private void OnClickBoostCard(ChallengeBoostCard boostCard)
    {
        _selectedBoostCard = boostCard;

        var cardData = MNSpecData.instance.GetCardData(_selectedBoostCard.CardIndex);

        // Only a target count of 100 asks for confirmation. Any other count is used at once.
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
        if (null != BoostCardDelegate)
        {
            // Spec data is read again so the delegate gets SkPer1 as an int, the target count and
            // the card.
            var cardData = MNSpecData.instance.GetCardData(_selectedBoostCard.CardIndex);
            BoostCardDelegate((int)cardData.SkPer1, cardData.TgtCnt, _selectedBoostCard);
        }
    }

    /// <summary>
    /// bonus 카드 선택
    /// </summary>
    /// <param name="sender"></param>
    private void OnSelectBonusCard(ChallengeBonusCard sender)
    {
        // Hidden cards come out in the order AddCard queued them.
        GameObject newObject = _bonusCard._hiddenCard.Dequeue();

        if (null != newObject)
        {
            //참조 타입에 따라 card help 에 전달해야 하는 인덱스 정보가 다르다.
            int cardIndex = 0;
            // The index is taken from whichever card component the object carries, and it stays 0
            // if there is neither.
            UIDeckCard tempDeckCard = newObject.GetComponent<UIDeckCard>();
            ChallengeBoostCard tempBoostCard;

            if (null != tempDeckCard)
            {
                cardIndex = tempDeckCard._cardData.card_idx;
            }
            else
            {
                tempBoostCard = newObject.GetComponent<ChallengeBoostCard>();

                if (null != tempBoostCard)
                {
                    cardIndex = tempBoostCard._cardData.card_idx;
                }
                else
                {
                    Debug.LogError("Challenge bonuse card shoud has the card that UIDeckCard or ChallengeBonusCard.");
                }
            }

            newObject.gameObject.SetActive(true);
            newObject.transform.SetParent(_cardRoot.transform);
            // Taking the bonus card's sibling index puts the revealed card where the bonus card
            // was, which pushes the bonus card one slot later.
            newObject.transform.SetSiblingIndex(sender.transform.GetSiblingIndex());

            ICardAnimator animation = newObject.GetComponent<ICardAnimator>();
            if (null != animation)
                animation.PlayCardAnimation();

            // 히든카드가 아니도록 변경 처리
            ChallengeShuffleCard challengeShuffleCard = MNUserData.instance._challengeShuffleCardList.Find(container => container._data.index == cardIndex);
            // The first shuffle entry with this index is marked visible, so the resaved cache no
            // longer hides it.
            challengeShuffleCard._isHidden = false;


            // stage 카드덱 정보를 다시 저장 처리
            int roundNumber = MNUserData.instance._challengeInfo.round_next;
            int selectedCnt = MNUserData.instance._challengeMyCardDeckList.Count;
            // The step uses the same rule as CreateShuffleCard, so the resaved cache matches the
            // current deck.
            eChallCardShuffleDecoStep decoStep = (eChallCardShuffleDecoStep)((roundNumber == 1 && selectedCnt < 6) ? (selectedCnt + 1) : 1);
            SaveCardToCachCard(roundNumber, (int)decoStep);
        }

        if (sender._hiddenCard.Count == 0)
        {
            sender.gameObject.SetActive(false);
        }
    }

    private void RemoveBonusCard(GameObject card)
    {
        Destroy(card);
    }

    /// <summary>
    /// 다시 뽑기
    /// </summary>
    private void OnClickRefreshCardButton()
    {
        MNNetwork.instance.Protocol_challenge_make_payment_Req(eChallRefreshType.Card, OnRcvRefreshCard);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    private void OnRcvRefreshCard()
    {
        // The paid refresh keeps the bonus socket and skips the cache, so it always reshuffles.
        RefreshCard(true, true);
        SetRefreshCost();
    }

}
