/*
 * Drives one dispatch-mission deck panel. SetDispatchIndex must run before RefreSlotList, which
 * finds that mission in the user's dispatch list, fills the title, thumbnail, condition and
 * rewards, and sizes two index-aligned lists (card ids and slot views) to the mission's card
 * count. Cards enter through DeckToSlotCell, CardSwap or the refresh itself, and leave through
 * OnClickSlotCardRemove. The start button follows the mission state: OnClickStart either sends a
 * start request or opens a give-up popup, and both callbacks reload through RefreSlotList and then
 * refresh the shared CvsDeck. Update shows the countdown while the mission runs.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class UIDispatchDeck : MonoBehaviour, ISlotDeck
{
    /// <summary>
    /// Card id per slot, with 0 for empty, kept index-aligned with _goSlotList. The list only
    /// grows; entries past the mission's card count are zeroed, not removed.
    /// </summary>
    private List<int> _intSlotList = new List<int>();
    /// <summary>
    /// Slot views parallel to _intSlotList. They are made by CreateEmptySlot and only ever hidden
    /// here, never destroyed, so later refreshes can reuse them.
    /// </summary>
    private List<UIDeckCard> _goSlotList = new List<UIDeckCard>();

    [SerializeField] UIDeckCard _goCellClone;
    [SerializeField] Transform _tsSlotRoot;

    [SerializeField] GameObject _goCardSwapPn;
    [SerializeField] GameObject _goGeneralCardSwapPn;

    [SerializeField] Text _dispatchTitle;
    [SerializeField] Image _dispatchTitleBg;
    [SerializeField] Image _dispatchThumb;
    [SerializeField] Sprite[] _dispatchSprites;
    [SerializeField] Text _dispatchRemainTime;
    [SerializeField] DispatchCondition _dispatchCondition;

    [SerializeField] Button _startBtn;
    [SerializeField] Image _startBtnBg;
    [SerializeField] Text _startBtnText;
    [SerializeField] CellReward[] _rewardCells;
    [SerializeField] RectTransform _pnRewardCell;
    [SerializeField] RectTransform _rtStartButton;
    [SerializeField] GameObject[] _slotBgObjects;
    // Start button colours, indexed by eStartButtonState (Able, Disabled, Stop).
    [SerializeField] Color[] _stateColor = new Color[] { new Color32(66, 217, 11, 255), Color.gray, new Color32(255, 75, 50, 255) };

    private int _temp_deck_index = 0;
    /// <summary>
    /// Card id of the slot last opened in the info popup; the parameterless OnClickSlotCardRemove
    /// removes this card.
    /// </summary>
    private int _selectedCardIndex = 0;
    private bool _hasEmptySlot = false;
    /// <summary>
    /// Stays at -1 until SetDispatchIndex runs, and RefreSlotList rejects any value below 1.
    /// </summary>
    private int _dispatchIndex = -1;

    /// <summary>
    /// Mission entry matched by Idx. It is null until RefreSlotList succeeds and becomes null again
    /// if a lookup fails, so several methods log or return early on null.
    /// </summary>
    private DspchMissionData _missionData = null;

    private void Start()
    {
        // On tablets the reward panel and start button are inset by 19 units on the sides set
        // here.
        if (Util.IsTablet())
        {
            _pnRewardCell.SetRight(19f);
            _rtStartButton.SetRight(19f);
            _rtStartButton.SetLeft(19f);
        }
    }

    private void Update()
    {
        // _missionData stays null until RefreSlotList succeeds, and there is no countdown until then.
        if (_missionData != null && _missionData.State == (int)eDspchMissionType.Ing)
        {
            // Example: StartDate 1000, EndDate 4600, now 2000 gives secTime 3600 and 1000 seconds
            // elapsed, so 2600 seconds are shown.
            int secTime = (_missionData.EndDate - _missionData.StartDate);
            int remainTime = (Util.GetUnixTime() - _missionData.StartDate);
            int timer = (secTime - remainTime);

            _dispatchRemainTime.text = Util.GetReplaceTimeFullDay2(timer);
        }
    }

    /// <summary>
    /// GetSlotCards already drops ids of 0 or less, so every returned entry is counted.
    /// </summary>
    public int GetEquipedUnitCount()
    {
        int count = 0;

        foreach (int cardIndex in GetSlotCards())
        {
            if (cardIndex != 0)
                count++;
        }

        return count;
    }

    public void SetDispatchIndex(int index)
    {
        _dispatchIndex = index;
    }

    #region ISLotDeck
    /// <summary>
    /// The mission's DisCCnt is used rather than the list length, because the lists may hold extra
    /// hidden entries from an earlier, larger mission.
    /// </summary>
    public int GetSlotCount()
    {
        if (_missionData == null)
        {
            MNAppEvent.LogError("Dispatch mission data is null.");
            return 0;
        }

        return _missionData.DisCCnt;
    }

    public void RefreshToggleTxtColor(int deckIdx)
    {

    }

    public bool DeckSaveCheck()
    {
        return true;
    }

    public void RefreshDeckBtn()
    {

    }

    void SetSlotGeneral(UserCardData userCardData)
    {
    }

    /// <summary>
    /// Always -1, since SetSlotGeneral stores nothing.
    /// </summary>
    public int GetSlotGeneral()
    {
        return -1;
    }

    /// <summary>
    /// Stores the id and inits the view with a click handler that routes back to OnClickSlotCell.
    /// The sixth Init argument is true when the card meets the upgrade or new-card condition. With
    /// sfx, as DeckToSlotCell calls it, the equip effect and sound play and the button is
    /// refreshed. RefreSlotList omits sfx and refreshes the button itself afterwards.
    /// </summary>
    void SetSlotCard(int slotIndex, UserCardData userCardData, bool sfx = false)
    {
        if (Util.IsSafeRange(_intSlotList, slotIndex) == false)
            return;

        _intSlotList[slotIndex] = userCardData.card_idx;
        _goSlotList[slotIndex].Init(userCardData, () =>
        {
            OnClickSlotCell(userCardData);
        }, true, true, false, GameUtils.CheckUpgradeCondition(userCardData) || GameUtils.CheckNewCardCondition(userCardData.card_idx), false, false);

        if (sfx == true)
        {
            _goSlotList[slotIndex]._equipmentEffect.SetActive(true);
            MGSound.instance.playEff("tws_sfx_lobby_card_equip", 1f, false, -1);
            RefreshStartButton();
        }
    }

    public int GetSlotCard(int slotIndex)
    {
        // An out-of-range index reads as 0, the same value as an empty slot.
        if (Util.IsSafeRange(_intSlotList, slotIndex) == false)
            return 0;

        return _intSlotList[slotIndex];
    }

    public List<int> GetSlotCards()
    {
        // Builds a new list of filled ids in slot order.
        return _intSlotList.FindAll(x => x > 0);
    }

    public List<UIDeckCard> GetSlotCardData()
    {
        return _goSlotList;
    }

    bool HasSlotCard(int cardIndex)
    {
        // Passing 0 matches whenever any slot entry is empty.
        return _intSlotList.Contains(cardIndex);
    }

    public bool HasAnySlotCard(int cardIndex)
    {
        return HasSlotCard(cardIndex);
    }

    public bool UpdateCardInfo(UserCardData userCardData)
    {
        bool isUpdated = false;
        if (HasSlotCard(userCardData.card_idx))
        {
            // IndexOf finds the first slot holding the card. This Init overload gets no click
            // callback.
            _goSlotList[_intSlotList.IndexOf(userCardData.card_idx)].Init(userCardData, true, true, false);
            isUpdated = true;
        }

        return isUpdated;
    }

    public bool HasEmptySlot()
    {
        // Only the first DisCCnt entries count. For example, with DisCCnt 2 and ids [5,7,0],
        // indices 0 and 1 are filled and index 2 returns false. A null mission gives slotCount 0,
        // so the result is false.
        int slotCount = _missionData != null ? _missionData.DisCCnt : 0;

        for (int i = 0; i < _intSlotList.Count; i++)
        {
            if (i >= slotCount)
                return false;

            if (_intSlotList[i] == 0)
                return true;
        }

        return false;
    }
    #endregion

    UIDeckCard CreateEmptySlot()
    {
        // The clone is parented under the slot root with its local position and scale reset. It
        // stays hidden until a card is set into it.
        UIDeckCard slot = Instantiate(_goCellClone);
        slot.transform.SetParent(_tsSlotRoot);
        slot.transform.localPosition = Vector3.zero;
        slot.transform.localScale = Vector3.one;
        slot.gameObject.SetActive(false);

        return slot;
    }

    public void RefreSlotList()
    {
        if (1 > _dispatchIndex)
        {
            MNAppEvent.LogError("The dispatch index shode be not under 1. index : " + _dispatchIndex);
            return;
        }

        // If no entry matches, _missionData becomes null, which stops the Update countdown and
        // makes the button methods log and return.
        _missionData = MNUserData.instance.userDispatchData.result.dispatch_list.Find(x => x.Idx == _dispatchIndex);
        if (_missionData == null)
        {
            MNAppEvent.LogError("Dispatch mission data is null. index :" +  _dispatchIndex);
            return;
        }

        _dispatchTitle.text = MNSpecData.instance.GetText("Dispatch_Mission_Title_" + _missionData.Idx);
        // Rarity maps to colour ids starting at 4: rarity 1 gives 4 and rarity 3 gives 6. ImgIdx
        // on the next line is likewise 1-based.
        _dispatchTitleBg.color = MNColor.instance.GetColor((ColorType)(4 + (_missionData.DisRarity - 1)));
        _dispatchThumb.sprite = _dispatchSprites[_missionData.ImgIdx - 1];
        // A running mission gets its countdown from Update, so only missions that are not in progress
        // show the full duration here.
        if (_missionData.State != (int)eDspchMissionType.Ing)
            _dispatchRemainTime.text = Util.GetReplaceTimeFullDay2(_missionData.DisTime);
        _dispatchCondition.Init(_missionData.DisType, _missionData.DisIdx, _missionData.DisCCnt, _missionData.DisFuel);

        // Example: 2 existing slots with DisCCnt 4 creates 2 more. With 5 slots and DisCCnt 3, the
        // last 2 are hidden and zeroed but kept.
        if (_missionData.DisCCnt > _intSlotList.Count)
        {
            int createCount = _missionData.DisCCnt - _intSlotList.Count;
            for (int i = 0; i < createCount; ++i)
            {
                _goSlotList.Add(CreateEmptySlot());
                _intSlotList.Add(0);
            }
        }
        else if (_missionData.DisCCnt < _intSlotList.Count)
        {
            int deleteCount = _intSlotList.Count - _missionData.DisCCnt;
            for (int i = 0; i < deleteCount; ++i)
            {
                _goSlotList[_goSlotList.Count - 1 - i].gameObject.SetActive(false);
                _intSlotList[_intSlotList.Count - 1 - i] = 0;
            }
        }

        var maxActiveSlotCount = _missionData.DisCCnt;
        // Slots below DisCCnt whose CardIndices entry is positive are filled from user card data;
        // a slot whose card data is not found keeps its prior state. Every other slot is hidden
        // and zeroed. CardIndices needs at least DisCCnt entries.
        for (int i = 0; i < _goSlotList.Count; i ++)
        {
            if (i < maxActiveSlotCount && _missionData.CardIndices[i] > 0)
            {
                UserCardData userCardData = MNUserData.instance.GetUserCardData(_missionData.CardIndices[i]);
                if (userCardData != null)
                {
                    SetSlotCard(i, userCardData);
                }
            }
            else
            {
                _goSlotList[i].gameObject.SetActive(false);
                _intSlotList[i] = 0;
                _hasEmptySlot = true;
            }
        }

        for (int i = 0; i < _slotBgObjects.Length; ++i)
        {
            _slotBgObjects[i].gameObject.SetActive(i < maxActiveSlotCount);
        }

        // RewardTypes and RewardCounts are read per reward cell, so each needs at least as many
        // entries as _rewardCells. A NONE type hides the cell.
        for (int i = 0; i < _rewardCells.Length; i++)
        {
            if ((int)eGoodsType.NONE != _missionData.RewardTypes[i])
            {
                _rewardCells[i].Init((eGoodsType)_missionData.RewardTypes[i], _missionData.RewardCounts[i]);
            }
            else
            {
                _rewardCells[i].gameObject.SetActive(false);
            }
        }

        RefreshStartButton();

        // The "giveup" link parameter is removed once read, so it acts only once. When it parses
        // true and the mission is running, OnClickStart opens the give-up popup.
        var linkParams = MNUI.instance.GetLinkParams(eCanavs.CvsDeck);
        if (linkParams != null && linkParams.HasKey("giveup"))
        {
            bool isGiveUp = false;
            bool.TryParse(linkParams["giveup"], out isGiveUp);
            linkParams.Remove("giveup");

            if (isGiveUp && _missionData.State == (int)eDspchMissionType.Ing)
            {
                OnClickStart();
            }
        }
    }

    public void CardSwapForGeneral(UserCardData cardData)
    {
    }

    public void OnClickSlotCell(UserCardData slotCardData)
    {
        // With neither swap panel open a click shows card info. Otherwise the clicked slot card is
        // replaced by the card CvsDeck last selected.
        if (_goCardSwapPn.activeSelf == false && _goGeneralCardSwapPn.activeSelf == false)
        {
            OnClickInfoForSlot(slotCardData);
        }
        else
        {
            UIDeckCardParam param = CvsDeck.instance.GetLastSelectedCardParam();
            if (param != null)
                CardSwap(slotCardData, param._userCardData);
        }
    }

    public void OnClickInfoForSlot(UserCardData cardData)
    {
        _selectedCardIndex = cardData.card_idx;

        if (PopupCardInfo.instance == null || PopupCardInfo.instance.isActiveAndEnabled == false || PopupCardInfo.instance.GetCanvasActive() == false)
            MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo);

        // The remove callback is passed only while the mission waits, so removal is offered only
        // before the start.
        if (_missionData.State == (int)eDspchMissionType.Wait)
        {
            PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(cardData.card_idx), eInGameType.Adventure, true, null, OnClickSlotCardRemove);
        }
        else
        {
            PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(cardData.card_idx), eInGameType.Adventure, true, null, null);
        }
    }

    public void CardSwap(UserCardData before, UserCardData after)
    {
        // The before card must be in a slot; otherwise IndexOf gives -1 and the indexing below
        // throws.
        int beforeSlotIndex = _intSlotList.IndexOf(before.card_idx);

        _intSlotList[beforeSlotIndex] = after.card_idx;
        _goSlotList[beforeSlotIndex].Init(after, () =>
        {
            OnClickSlotCell(after);
        }, true, true, false);

        _goCardSwapPn.SetActive(false);
        _goGeneralCardSwapPn.SetActive(false);

        _goSlotList[beforeSlotIndex]._equipmentEffect.SetActive(true);
        MGSound.instance.playEff("tws_sfx_lobby_card_equip", 1f, false, -1);

        CvsDeck.instance.RefreshDeckData();
        CvsDeck.instance.SortDeck();
        CvsDeck.instance.RefreshScroll();
    }

    public void OnClickSlotCardRemove()
    {
        OnClickSlotCardRemove(_selectedCardIndex);
    }

    /// <summary>
    /// Frees the slot holding selectCard, then moves both its view and its id entry to the end so
    /// filled cards stay packed at the front. For example, ids [11,22,33] with 22 removed become
    /// [11,33,0]. When selectNull is false, _selectedCardIndex is kept. CvsDeck is refreshed even
    /// when selectCard is 0.
    /// </summary>
    public void OnClickSlotCardRemove(int selectCard, bool selectNull = true)
    {
        if (selectCard != 0)
        {
            int slotCardIndex = _goSlotList.FindIndex(x => x._cardData.card_idx == selectCard);
            if (slotCardIndex >= 0)
            {
                _goSlotList[slotCardIndex]._cardData = null;
                _goSlotList[slotCardIndex].gameObject.SetActive(false);

                UIDeckCard slot = _goSlotList[slotCardIndex];
                _goSlotList.RemoveAt(slotCardIndex);
                _goSlotList.Add(slot);
                // The view also moves last in the hierarchy, so the on-screen order matches the
                // list order.
                slot.transform.SetAsLastSibling();

                _intSlotList[slotCardIndex] = 0;
                // The entry was just zeroed, so the value moved to the end is always 0.
                int card = _intSlotList[slotCardIndex];
                _intSlotList.RemoveAt(slotCardIndex);
                _intSlotList.Add(card);
                _hasEmptySlot = true;

                RefreshStartButton();
            }

            if (selectNull == true)
                _selectedCardIndex = 0;
        }

        CvsDeck.instance.RefreshDeckData();
        CvsDeck.instance.SortDeck();
        CvsDeck.instance.RefreshScroll();
    }

    public bool IsSearchUpgradeCard()
    {
        for (int i = 0; i < _goSlotList.Count; i++)
        {
            UIDeckCard slotCard = _goSlotList[i];
            // Only visible slots with card data count, and each must hold at least as many pieces
            // as its level needs for an upgrade.
            if (_goSlotList[i].gameObject.activeSelf == true && slotCard._cardData != null &&
                slotCard._cardData.piece >= GameUtils.GetNeedCardCountForUpgrade(slotCard._cardData.level))
            {
                return true;
            }
        }

        return false;
    }

    public void GetUpgradeCard()
    {
        for (int i = 0; i < _goSlotList.Count; i++)
        {
            UIDeckCard slotCard = _goSlotList[i];
            if (slotCard._cardData.piece >= GameUtils.GetNeedCardCountForUpgrade(slotCard._cardData.level))
            {
                // Adds the local positions of the slot and its three ancestors, then shifts 79
                // units down, to give the tutorial a target point for the first upgradable slot.
                Vector3 targetVec = _goSlotList[i].gameObject.transform.localPosition + _goSlotList[i].gameObject.transform.parent.transform.localPosition
                                    + _goSlotList[i].gameObject.transform.parent.transform.parent.transform.localPosition
                                    + _goSlotList[i].gameObject.transform.parent.transform.parent.transform.parent.transform.localPosition
                                    + new Vector3(0, -79f, 0);
                TutorialManager.instance.FirstDeck(targetVec);

                return;
            }
        }
    }

    /// <summary>
    /// A full deck opens the swap panel instead of equipping, so the next slot click swaps in the
    /// selected card through OnClickSlotCell.
    /// </summary>
    public void DeckToSlotCell(UserCardData userCardData)
    {
        //1. 배치불가 카드 검증
        if (IsAbleToEquip(userCardData) == false)
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(1776));
            return;
        }

        //2. 빈 슬롯 찾기
        if (HasEmptySlot())
        {
            for (int i = 0; i < _goSlotList.Count; ++i)
            {
                // A slot whose view is inactive counts as empty, which relies on empty slots being
                // kept hidden. The card data is then refetched by id before it is set.
                if (_goSlotList[i].gameObject.activeInHierarchy == false)
                {
                    int index = i;
                    UserCardData data = MNUserData.instance.GetUserCardData(userCardData.card_idx);
                    SetSlotCard(index, data, true);

                    return;
                }
            }
        }
        else
        {
            _goCardSwapPn.SetActive(true);
        }
    }

    public void OnClickCaptainSkillInfo()
    {

    }

    /// <summary>
    /// While waiting, the button is enabled only when the filled count equals DisCCnt. While
    /// running, it shows STOP and stays enabled. Any other state shows COMPLETE and is disabled.
    /// </summary>
    public void RefreshStartButton()
    {
        if (_missionData == null)
        {
            MNAppEvent.LogError("Dispatch mission data is null.");
            return;
        }

        if (_missionData.State == (int)eDspchMissionType.Wait)
        {
            _startBtnText.text = MNSpecData.instance.GetText("START");

            if (GetSlotCards().Count == _missionData.DisCCnt)
            {
                _startBtn.interactable = true;
                _startBtnBg.color = _stateColor[(int)eStartButtonState.Able];
            }
            else
            {

                _startBtn.interactable = false;
                _startBtnBg.color = _stateColor[(int)eStartButtonState.Disabled];
            }
        }
        else if(_missionData.State == (int)eDspchMissionType.Ing)
        {
            _startBtn.interactable = true;
            _startBtnText.text = MNSpecData.instance.GetText("STOP");
            _startBtnBg.color = _stateColor[(int)eStartButtonState.Stop];
        }
        else
        {
            _startBtn.interactable = false;
            _startBtnText.text = MNSpecData.instance.GetText("COMPLETE");
            _startBtnBg.color = _stateColor[(int)eStartButtonState.Disabled];
        }
    }

    public void OnClickStart()
    {
        if (_missionData == null)
            return;

        if (_missionData.State == (int)eDspchMissionType.Wait)
        {
            if (HasEmptySlot())
                return;

            // The id array holds every list entry, including zeroed entries past DisCCnt. The
            // queued request is then sent at once.
            MNNetwork.instance.Protocol_dispatch_start_Req(_missionData.Idx, _intSlotList.ToArray(), OnCompleteStartReq);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else if (_missionData.State == (int)eDspchMissionType.Ing)
        {
            // The give-up popup's close callback reloads the deck through OnCloseGiveupPopup.
            var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupDispatchGiveup) as PopupDispatchGiveup;
            if (null != popup)
            {
                popup.Init(_missionData);
                popup.CloseCallback += OnCloseGiveupPopup;
            }
        }
    }

    public void OnCloseGiveupPopup(eCanavs canvas)
    {
        RefreSlotList();
        CvsDeck.instance.RefreshDeckData();
        CvsDeck.instance.SortDeck();
        CvsDeck.instance.RefreshScroll();
    }

    public void OnCompleteStartReq()
    {
        RefreSlotList();
        CvsDeck.instance.RefreshDeckData();
        CvsDeck.instance.SortDeck();
        CvsDeck.instance.RefreshScroll();

        // After the reload, the current full screen is closed if MNUI allows it.
        MNUI.instance.CheckAbleToDeactivateCurFullScreen( () =>
        {
            MNUI.instance.PopFullScreen();
        });
    }

    public bool IsLockEquipment()
    {
        // With no mission loaded, equipment counts as locked; otherwise it stays locked in every
        // state but Wait.
        if (_missionData == null)
            return true;

        return _missionData.State != (int)eDspchMissionType.Wait;
    }

    /// <summary>
    /// Rank and level work as minimums, race must match exactly, and any other DisType rejects
    /// every card. For example, with Level and DisIdx 10, level 12 passes and level 9 fails.
    /// </summary>
    public bool IsAbleToEquip(UserCardData userCardData)
    {
        if (_missionData == null)
            return false;

        switch (_missionData.DisType)
        {
            case (int)eDeckSlotCondition.Rank:
                if (userCardData.rank >= _missionData.DisIdx)
                    return true;
                break;
            case (int)eDeckSlotCondition.Race:
                if (userCardData.race == _missionData.DisIdx)
                    return true;
                break;
            case (int)eDeckSlotCondition.Level:
                if (userCardData.level >= _missionData.DisIdx)
                    return true;
                break;
        }
        return false;
    }

    public int GetEquipmentConditionType()
    {
        // This and the next getter read _missionData without a null check, so they need a
        // successful RefreSlotList first.
        return _missionData.DisType;
    }

    public int GetEquipmentConditionValue()
    {
        return _missionData.DisIdx;
    }
}
