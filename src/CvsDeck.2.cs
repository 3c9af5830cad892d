/*
 * Drives a deck-editing screen: a scrollable grid shows one cell per owned General, Unit or Magic
 * card, followed by locked placeholder cells for unowned cards, and a slot row shows one general
 * cell plus the equipped cards. The card ids in _intSlotList and _intSlotGeneral mirror the slot
 * GameObjects in _goSlotList and _goSlotGeneral, and grid cells whose id is in the slot are
 * hidden. Edits change only these local lists. Switching decks or closing compares them with the
 * stored deck through DeckSaveCheck and sends a set-deck request only when they differ, passing a
 * callback that refreshes the screen or continues. RefreshDeck rebuilds only the grid; RefreshAll
 * also rebuilds the slot row from the stored deck data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class CvsDeck : FullScreen
{
    /// <summary>
    /// The collections are created here so that the clear and refresh methods can run before any
    /// cell exists.
    /// </summary>
    public CvsDeck()
    {
        _rtCellList = new List<RectTransform>();
        _intSlotList = new List<int>();
        _goSlotList = new List<GameObject>();
        _deckCardDic = new Dictionary<int, UIDeckCard>();
        _lockCardDataList = new List<UserCardData>();
    }

    /// <summary>
    /// Called once from Awake. The slot info and slot upgrade buttons both open the slot popup, and
    /// the deck info and deck upgrade buttons both open OnClickInfo; only the popup content
    /// differs.
    /// </summary>
    void AddListenerSetting()
    {
        _btnAutoScroll.onCloseBtnGroup.AddListener(OnCloseBtnGroup);

        _btnSlotInfo.onClick.AddListener(OnClickInfoForSlot);
        _btnSlotUpgrade.onClick.AddListener(OnClickInfoForSlot);

        _btnDeckUse.onClick.AddListener(OnClickDeckUse);
        _btnDeckInfo.onClick.AddListener(OnClickInfo);
        _btnDeckUpgrade.onClick.AddListener(OnClickInfo);

        _btnSort.onClick.AddListener(OnClickSort);

        deckToggles[0].onValueChanged.AddListener(OnValueChangedDeckToggle1);
        deckToggles[1].onValueChanged.AddListener(OnValueChangedDeckToggle2);
        deckToggles[2].onValueChanged.AddListener(OnValueChangedDeckToggle3);

        raceToggles[0].onValueChanged.AddListener(OnValueChangedToggle1);
        raceToggles[1].onValueChanged.AddListener(OnValueChangedToggle2);
    }

    /// <summary>
    /// Only a toggle turning on acts. The matching off event arrives with false and is ignored, so
    /// a deck switch calls OnClickDeck once.
    /// </summary>
    public void OnValueChangedDeckToggle1(bool value)
    {
        if (value)
            OnClickDeck(0);
    }

    public void OnValueChangedDeckToggle2(bool value)
    {
        if (value)
            OnClickDeck(1);
    }

    public void OnValueChangedDeckToggle3(bool value)
    {
        if (value)
            OnClickDeck(2);
    }

    /// <summary>
    /// Stores the race tab in user data and rebuilds the grid. HideSlotCardsInDeck must follow
    /// RefreshDeck because rebuilt cells start active, and equipped cards would otherwise show in
    /// the grid again.
    /// </summary>
    public void OnValueChangedToggle1(bool value)
    {
        if (value)
        {
            MNUserData.instance.deck_toggle_index = 0;
            RefreshDeck();
            HideSlotCardsInDeck();
            RefreshScrollSize();
        }
    }

    public void OnValueChangedToggle2(bool value)
    {
        if (value)
        {
            MNUserData.instance.deck_toggle_index = 1;
            RefreshDeck();
            HideSlotCardsInDeck();
            RefreshScrollSize();
        }
    }

    public override void Awake()
    {
        base.Awake();

        // The static instance is read elsewhere in this class, for example instance._intSlotList.
        instance = this;

        AddListenerSetting();

        _btnSlotRemove.gameObject.SetActive(false);

        // _deckCnt counts the spec cards of the three deck types and is the denominator of the
        // collection counter.
        _deckCnt = 0;
        for (int i = 0; i < MNSpecData.instance._cardDataList.Count; i++)
        {
            if (MNSpecData.instance._cardDataList[i].type == eUnitType.General ||
                MNSpecData.instance._cardDataList[i].type == eUnitType.Unit ||
                MNSpecData.instance._cardDataList[i].type == eUnitType.Magic)
            {
                _deckCnt++;
            }
        }
    }

    public void OnEnable()
    {
        MNUserData.instance.InGameType = eInGameType.Adventure; //pvp에서 왔더라도 나갈때는 어드벤처로 되돌려준다

        MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot, false);
        CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40; //상위에 있던 topbar를 아래로 내려서 카드프리뷰가 보이지 않게

        // The locked list must be rebuilt before RefreshAll, because RefreshDeck appends one
        // locked cell per entry.
        CreateLockCardDataList();

        // There are always three deck tabs. Tabs at or beyond GetMaxDeckCount are disabled and
        // show the lock icon; if the maximum is 2, only index 2 is locked.
        for (int i = 0; i < 3; i++)
        {
            if (i >= GameUtils.GetMaxDeckCount())
            {
                deckToggles[i].interactable = false;
                deckToggles[i].transform.Find("Label").gameObject.SetActive(false);
                deckToggles[i].transform.Find("icon_lock").gameObject.SetActive(true);
            }
            else
            {
                deckToggles[i].interactable = true;
                deckToggles[i].transform.Find("Label").gameObject.SetActive(true);
                deckToggles[i].transform.Find("icon_lock").gameObject.SetActive(false);
            }
        }

        RefreshAll();

        // When the tutorial is at layer 3 step 5, step 6 is pointed at a grid cell. The dictionary
        // indexer needs that card's cell to exist after RefreshAll, or it throws
        // KeyNotFoundException.
        if (MNTutorial.instance.CheckTutorialCondition((int)eTutorailLayer.LAYER_3_GENERAL, (int)eTutorial_Layer3.step_5))
        {
            MNTutorial.instance.SetDesc((int)eTutorailLayer.LAYER_3_GENERAL, (int)eTutorial_Layer3.step_6, MNSpecData.instance.GetText(359));
            MNTutorial.instance.SetTargetObj((int)eTutorailLayer.LAYER_3_GENERAL, (int)eTutorial_Layer3.step_6, _deckCardDic[(int)eCard.deck_general_name6].gameObject, Vector2.zero, false, TutorialTargetType.UI);
            MNTutorial.instance.SetMaskSizeAndAdjustVec((int)eTutorailLayer.LAYER_3_GENERAL, (int)eTutorial_Layer3.step_6, MNTutorial.SIZE_CARD_WITH_GAUGE, new Vector2(0, -80));
            MNTutorial.instance.SetArrowTargetObj((int)eTutorailLayer.LAYER_3_GENERAL, (int)eTutorial_Layer3.step_6, _deckCardDic[(int)eCard.deck_general_name6].gameObject, new Vector2(40, -80), MNTutorial.ARROW_SMALL_MOVE_FROM_TOP, ArrowDirection.Down, ArrowOrientation.ToTop);
            CvsTutorial.instance.ForceGoNext();
        }

        RefreshCardRespawnTimeText();

        if (CvsBottomBar.instance != null)
        {
            CvsBottomBar.instance.deckNotiIcon.Init(false);
        }
    }

    /// <summary>
    /// The grid is rebuilt first so that CreateSlotList can gray the cells it finds. The slot row
    /// is then rebuilt from stored deck data, which drops any unsaved local edits. The button group
    /// is moved under this canvas before the rebuild.
    /// </summary>
    public void RefreshAll()
    {
        _btnAutoScroll._gridLayout.enabled = true;
        _btnAutoScroll._btnGroup.SetParent(this.transform);

        RefreshDeck();

        SlotClear();
        CreateSlotList();
        DeckGrayThumCheck();
        HideSlotCardsInDeck();

        _btnAutoScroll._btnGroup.gameObject.SetActive(false);
        frameSelected.transform.SetParent(frameSelectedRootForDeckGroup);
        frameSelected.gameObject.SetActive(false);
        RefreshDeckBtn();
        RefreshDeckSortText();

        RefreshScrollSize();

        RefreshTextCollectionText();
    }

    void RefreshTextCollectionText()
    {
        _txtCollectionTitle.text = MNSpecData.instance.GetText(370) + "\n(" + MNUserData.instance._userCardDataDic.Count + "/" + _deckCnt + ")";
    }

    /// <summary>
    /// Counts owned cards of the three deck types. The row count is then the ceiling of (count -
    /// (slots + 1) + (locked - 1)) / CELL_COLUMN_CNT, with slots + 1 covering the hidden equipped
    /// cards and the general. Example: 20 owned, 8 slots and 6 locked give 20 - 9 + 5 = 16; 16 / 5
    /// = 3 with remainder 1, so 4 rows.
    /// </summary>
    void RefreshScrollSize()
    {
        int cnt = 0;
        foreach (var userCardData in MNUserData.instance._userCardDataDic)
        {
            CardBasic cardBasic = MNSpecData.instance.GetCardData(userCardData.Value.card_idx);
            if (cardBasic.type == eUnitType.Unit || cardBasic.type == eUnitType.General || cardBasic.type == eUnitType.Magic)
            {
                cnt++;
            }
        }

        //딱글자수만큼 몫에 +1 해주는 개념
        int scrollCount = (cnt - (_intSlotList.Count + 1) + (_lockCardDataList.Count - 1)) / (CELL_COLUMN_CNT);
        // C# division truncates toward zero and % keeps the sign of the dividend. A negative
        // numerator such as -3 gives 0 with remainder -3, so this still adds one row.
        if ((cnt - (_intSlotList.Count + 1) + (_lockCardDataList.Count - 1)) % (CELL_COLUMN_CNT) != 0)
        {
            scrollCount += 1;
        }

        _btnAutoScroll.Init(scrollCount);
    }

    /// <summary>
    /// Columns per grid row, used only in the row-count math. As a public MonoBehaviour field,
    /// Unity serializes it, so an Inspector value replaces the 5.
    /// </summary>
    public int CELL_COLUMN_CNT = 5;
    /// <summary>
    /// Makes one placeholder UserCardData for each spec card with key up to 1000 that the user does
    /// not own. Its piece is set to -1, which keeps the upgrade button hidden in
    /// RefreshSlotCellButtons. OnClickDeckCell recognises locked cells by finding their card data
    /// in this list.
    /// </summary>
    void CreateLockCardDataList()
    {
        _lockCardDataList.Clear();

        for (int i = 0; i < MNSpecData.instance._cardDataDic.Count; i++)
        {
            var cardData = MNSpecData.instance._cardDataDic.ElementAt(i);
            if (cardData.Key > (eCard)1000)
            {
                //코스튬 카드 제외
                continue;
            }
            else
            {
                if (MNUserData.instance._userCardDataDic.ContainsKey((int)cardData.Key) == false)
                {
                    //잠금카드 생성
                    UserCardData userCardData = new UserCardData();
                    userCardData.card_idx = cardData.Value.index;
                    userCardData.rank = cardData.Value.rank;
                    userCardData.piece = -1;
                    _lockCardDataList.Add(userCardData);
                }
            }
        }

        // Sorts by ascending oepnLv. OrderBy is stable, so cards with equal levels keep the
        // dictionary's enumeration order.
        _lockCardDataList = _lockCardDataList.OrderBy(i => MNSpecData.instance.GetCardData(i.card_idx).oepnLv).ToList();
    }

    /// <summary>
    /// Destroys and recreates every grid cell. Owned cards are created and sorted first. Locked
    /// cells are added after the sort, so they are parented last and stay at the end of the grid.
    /// The new cells are active, so callers run HideSlotCardsInDeck afterwards.
    /// </summary>
    void RefreshDeck()
    {
        _btnAutoScroll._gridLayout.enabled = true;
        _btnAutoScroll.MoveBTNGroupDeckToRoot();
        frameSelected.transform.SetParent(frameSelectedRootForDeckGroup);
        frameSelected.gameObject.SetActive(false);

        DeckClear();
        CreateDeckList();
        SortDeck();

        CreateDeckListForLockCards();

        RefreshCardRespawnTimeText();
    }

    void RefreshCardRespawnTimeText()
    {
        // The draw delay is derived from the number of equipped slot cards.
        _txtCardRespawnTime.text = string.Format(MNSpecData.instance.GetText(371), Util.GetDrawDelay(instance._intSlotList.Count));
    }

    /// <summary>
    /// Sort index 0 orders by race, 1 by rank, and 2 or any other value by level, all descending.
    /// </summary>
    public void SortDeck()
    {
        int deckSortIdx = MNUserData.instance.deck_sort_index;
        switch (deckSortIdx)
        {
            case 0:
                _deckCardDic = _deckCardDic.OrderByDescending(num => num.Value._cardData.race).ToDictionary(pair => pair.Key, pair => pair.Value);
                break;
            case 1:
                _deckCardDic = _deckCardDic.OrderByDescending(num => num.Value._cardData.rank).ToDictionary(pair => pair.Key, pair => pair.Value);
                break;
            case 2:
            default:
                _deckCardDic = _deckCardDic.OrderByDescending(num => num.Value._cardData.level).ToDictionary(pair => pair.Key, pair => pair.Value);
                break;
        }

        // Every cell is detached first. The second loop then reattaches each one as the last
        // child, so the sibling order, and with it the grid order, follows the sorted enumeration.
        foreach (KeyValuePair<int, UIDeckCard> pair in _deckCardDic)
        {
            pair.Value.transform.SetParent(this.transform);
        }

        foreach (KeyValuePair<int, UIDeckCard> pair in _deckCardDic)
        {
            pair.Value.transform.SetParent(_btnAutoScroll._scrollRect.content);
        }
    }

    /// <summary>
    /// Returns true when the local slot already matches the stored deck, meaning no request is
    /// needed. A deck index at or beyond the maximum always counts as unsaved.
    /// </summary>
    public bool DeckSaveCheck()
    {
        if (MNUserData.instance.deck_idx >= GameUtils.GetMaxDeckCount())
            return false;

        if (_intSlotList.Count != MNUserData.instance.GetUserDeckData().slotList.Count)
            return false;


        // With equal counts, a full intersection means the same ids in any order. For example,
        // local [3,5] against stored [5,3] with the same general returns true.
        if (_intSlotList.Intersect(MNUserData.instance.GetUserDeckData().slotList).Count() == _intSlotList.Count &&
            MNUserData.instance.GetUserDeckData().general_idx == _intSlotGeneral)
            return true;

        return false;
    }

    /// <summary>
    /// Re-initialises whichever cell shows this card: its slot cell, the general cell, or its grid
    /// cell when the card is not equipped. Then it updates the button group and the slot buttons. A
    /// general slot cell must exist, because _goSlotGeneral is read unconditionally.
    /// </summary>
    public void RefreshCardInfo(UserCardData userCardData)
    {
        int card_idx = userCardData.card_idx;

        if (_intSlotList.Contains(card_idx))
        {
            _goSlotList[_intSlotList.IndexOf(card_idx)].GetComponent<UIDeckCard>().Init(userCardData);
        }

        if (MNSpecData.instance.GetCardData(card_idx).type == eUnitType.General &&
            _goSlotGeneral.GetComponent<UIDeckCard>()._cardData.card_idx == card_idx)
        {
            _goSlotGeneral.GetComponent<UIDeckCard>().Init(userCardData);
        }

        if (_goSlotGeneral.GetComponent<UIDeckCard>()._cardData.card_idx != card_idx &&
            _intSlotList.Contains(userCardData.card_idx) == false &&
            _deckCardDic.ContainsKey(card_idx))
            _deckCardDic[card_idx].Init(userCardData);

        _btnAutoScroll.RefreshButtonGroup(userCardData);
        RefreshSlotCellButtons(userCardData);
    }

    public void RefreshUserSlot()
    {
        // Copies only the equipped card list into the stored deck; the general id is not written
        // here.
        MNUserData.instance.GetUserDeckData().slotList.Clear();
        MNUserData.instance.GetUserDeckData().slotList.AddRange(_intSlotList);
    }

    /// <summary>
    /// before is the general slot cell and after is the grid selection. The slot cell is
    /// re-initialised in place with the new card data and a fresh click callback, and
    /// _intSlotGeneral takes the new id. The grid is then rebuilt and slot cards hidden, so the
    /// replaced card reappears in the grid and the new one disappears.
    /// </summary>
    void CardSwapForGeneral(UIDeckCard before, UIDeckCard after)
    {
        _deckCardDic[before._cardData.card_idx].SetGrayThum(false);
        _deckCardDic[after._cardData.card_idx].SetGrayThum(true);

        _intSlotGeneral = after._cardData.card_idx;
        before.Init(after._cardData, () => { OnClickSlotCell(before); });

        _goCardSwapPn.SetActive(false);
        _goGeneralCardSwapPn.SetActive(false);
        _btnAutoScroll._btnGroup.gameObject.SetActive(false);
        frameSelected.transform.SetParent(frameSelectedRootForDeckGroup);
        frameSelected.gameObject.SetActive(false);

        MGSound.instance.playEff("tws_sfx_lobby_card_equip");

        RefreshDeck();
        HideSlotCardsInDeck();
    }

    void CardSwap(UIDeckCard before, UIDeckCard after)
    {
        _deckCardDic[before._cardData.card_idx].SetGrayThum(false);
        _deckCardDic[after._cardData.card_idx].SetGrayThum(true);

        // Writing into the same index keeps the slot order and reuses the existing GameObject in
        // _goSlotList. The before card must be in _intSlotList, since an index of -1 would throw
        // ArgumentOutOfRangeException.
        int idx = _intSlotList.IndexOf(before._cardData.card_idx);
        _intSlotList[idx] = after._cardData.card_idx;
        before.Init(after._cardData, () => { OnClickSlotCell(before); });

        _goCardSwapPn.SetActive(false);
        _goGeneralCardSwapPn.SetActive(false);
        _btnAutoScroll._btnGroup.gameObject.SetActive(false);
        frameSelected.transform.SetParent(frameSelectedRootForDeckGroup);
        frameSelected.gameObject.SetActive(false);

        MGSound.instance.playEff("tws_sfx_lobby_card_equip");

        RefreshDeck();
        HideSlotCardsInDeck();
    }

    /// <summary>
    /// Destroys every slot cell, the general cell included, and empties both slot lists.
    /// CreateSlotList appends to these lists, so they must be empty before it runs.
    /// </summary>
    void SlotClear()
    {
        for (int i = 0; i < _goSlotList.Count; i++)
        {
            Destroy(_goSlotList[i]);
        }
        Destroy(_goSlotGeneral);
        _goSlotList.Clear();
        _intSlotList.Clear();
    }

    void DeckClear()
    {
        foreach (KeyValuePair<int, UIDeckCard> pair in _deckCardDic)
        {
            Destroy(pair.Value.gameObject);
        }
        _deckCardDic.Clear();
    }

    /// <summary>
    /// Deactivates the grid cells of the general and of each equipped id. Ids with no grid cell are
    /// skipped.
    /// </summary>
    void HideSlotCardsInDeck()
    {
        if (_deckCardDic.ContainsKey(_intSlotGeneral))
        {
            _deckCardDic[_intSlotGeneral].gameObject.SetActive(false);
        }

        for (int i = 0; i < _intSlotList.Count; i++)
        {
            if (_deckCardDic.ContainsKey(_intSlotList[i]))
            {
                _deckCardDic[_intSlotList[i]].gameObject.SetActive(false);
            }
        }
    }

    void DeckGrayThumCheck()
    {
        foreach (KeyValuePair<int, UIDeckCard> pair in _deckCardDic)
        {
            // A cell is grayed when its card sits in the equipped list or is the general.
            pair.Value.SetGrayThum(_intSlotList.Contains(pair.Value._cardData.card_idx) || _intSlotGeneral == pair.Value._cardData.card_idx);
        }
    }

    void CreateDeckList()
    {
        // CreateDeckCell filters out id 0, other card types and ids that already have a cell.
        foreach (var userCardData in MNUserData.instance._userCardDataDic)
        {
            CreateDeckCell(userCardData.Value);
        }
    }

    void CreateDeckListForLockCards()
    {
        foreach (var userCardData in _lockCardDataList)
        {
            // Locked cells are created as not possessed and with the gauge hidden.
            CreateDeckCell(userCardData, false, false);
        }
    }

    /// <summary>
    /// The general cell comes first, and a general_idx of 0 means no general cell is made. Slot
    /// cells follow in stored order, each appended to _intSlotList and _goSlotList.
    /// </summary>
    public void CreateSlotList()
    {
        if (MNUserData.instance.GetUserDeckData().general_idx != 0)
        {
            CreateGeneralSlotCell(MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().general_idx));
        }

        for (int i = 0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++)
        {
            CreateSlotCell(MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().slotList[i]));
        }
    }

    void CreateDeckCell(UserCardData userCardData, bool isPossess = true, bool isGaugeActive = true)
    {
        // Id 0 is treated as no card.
        if (userCardData.card_idx == 0)
            return;

        CardBasic cardBasic = MNSpecData.instance.GetCardData(userCardData.card_idx);
        if (cardBasic.type == eUnitType.Unit ||
            cardBasic.type == eUnitType.Magic ||
            cardBasic.type == eUnitType.General)
        {
            if (_deckCardDic.ContainsKey(userCardData.card_idx) == false)
            {
                GameObject goCell = Instantiate(_goCellClone);
                Transform tsCell = goCell.transform;
                UIDeckCard deckCs = goCell.GetComponent<UIDeckCard>();

                tsCell.SetParent(_btnAutoScroll._scrollRect.content);
                tsCell.localPosition = new Vector3(0, 0, 0);
                // Grid cells are scaled to 0.9, while slot cells use 1.
                tsCell.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                goCell.SetActive(true);

                // The last argument shows a badge when GameUtils reports the card as new.
                deckCs.Init(userCardData,
                            () => { OnClickDeckCell(deckCs); },
                            isPossess, isGaugeActive, false,
                            GameUtils.CheckNewCardCondition(userCardData.card_idx));

                _deckCardDic.Add(deckCs._cardData.card_idx, deckCs);
            }
        }
    }

    /// <summary>
    /// Appends one equipped cell to the slot row and records its id. There is no capacity or
    /// duplicate check here; OnClickDeckUse checks both before calling.
    /// </summary>
    public void CreateSlotCell(UserCardData userCardData)
    {
        GameObject goCell = Instantiate(_goCellClone);
        Transform tsCell = goCell.transform;
        UIDeckCard deckCs = goCell.GetComponent<UIDeckCard>();

        tsCell.SetParent(_tsSlot);
        tsCell.localPosition = new Vector3(0, 0, 0);
        tsCell.localScale = new Vector3(1, 1, 1);
        goCell.SetActive(true);

        // The slot badge shows when the card can be upgraded or is new.
        deckCs.Init(userCardData,
                    () => { OnClickSlotCell(deckCs); },
                    true, true, false,
                    GameUtils.CheckUpgradeCondition(userCardData) || GameUtils.CheckNewCardCondition(userCardData.card_idx));

        _intSlotList.Add(userCardData.card_idx);
        _goSlotList.Add(goCell);

        if (_deckCardDic.ContainsKey(deckCs._cardData.card_idx))
            _deckCardDic[deckCs._cardData.card_idx].SetGrayThum(true);
    }

    /// <summary>
    /// A null card, as from a failed lookup, returns before anything changes, so the general fields
    /// keep their previous values.
    /// </summary>
    public void CreateGeneralSlotCell(UserCardData userCardData)
    {
        if (userCardData == null)
            return;

        GameObject goCell = Instantiate(_goCellClone);
        Transform tsCell = goCell.transform;
        UIDeckCard deckCs = goCell.GetComponent<UIDeckCard>();

        tsCell.SetParent(_tsSlot);
        tsCell.localPosition = new Vector3(0, 0, 0);
        tsCell.localScale = new Vector3(1, 1, 1);
        goCell.SetActive(true);

        deckCs.Init(userCardData,
                    () => { OnClickSlotCell(deckCs); },
                    true, true, false,
                    GameUtils.CheckUpgradeCondition(userCardData) || GameUtils.CheckNewCardCondition(userCardData.card_idx));

        _intSlotGeneral = userCardData.card_idx;
        _goSlotGeneral = goCell;

        if (_deckCardDic.ContainsKey(deckCs._cardData.card_idx))
            _deckCardDic[deckCs._cardData.card_idx].SetGrayThum(true);
    }

    public void OnCallBackNetClose()
    {
        RefreshUserSlot();
    }

    /// <summary>
    /// Runs once the old deck is saved, or directly when nothing changed. It commits the index
    /// chosen in OnClickDeck, then RefreshAll rebuilds the slot row from the new deck's stored
    /// data.
    /// </summary>
    public void OnCallBackNetDeckMove()
    {
        MNUserData.instance.deck_idx = _deckIdxTemp;
        RefreshDeckBtn();
        RefreshAll();
    }

    /// <summary>
    /// An empty slot shows an alert and blocks closing. An unchanged deck runs callFunc at once,
    /// and callFunc may be null. Otherwise the request is queued with callFunc as its callback and
    /// the first queued packet is sent.
    /// </summary>
    public void OnClickClose(Action callFunc = null)
    {
        _goCardSwapPn.SetActive(false);

        //덱카드 슬롯 장착갯수 0개 일 때,
        if (instance._intSlotList.Count <= 0)
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(393)); //장착이 필요합니다.
            return;
        }

        if (DeckSaveCheck())
        {
            callFunc?.Invoke();
        }
        else
        {
            MNNetwork.instance.Protocol_user_set_deck_Req(_intSlotList, MNUserData.instance.deck_idx, _intSlotGeneral, callFunc);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    public void OnClickDeckCell(UIDeckCard deckCs)
    {
        // Locked cells open a read-only info popup; owned cells become the selection and open the
        // full info popup.
        if (_lockCardDataList.Contains(deckCs._cardData)) //보유하지 않은 덱 클릭시 카드정보 보여주고 리턴
        {
            OnClickInfoForNotPossessedDeck(deckCs);
        }
        else
        {
            _selectUIDeckCard = deckCs;
            OnClickInfo();
        }
    }

    /// <summary>
    /// With no swap panel open, the click selects the slot card and opens its info. With a panel
    /// open, the click picks the slot to replace with the grid card selected earlier. A type 4 slot
    /// with a type 4 selection swaps the general, any other slot does a normal swap, and a type 4
    /// slot with a non-type-4 selection does nothing.
    /// </summary>
    public void OnClickSlotCell(UIDeckCard deckCs)
    {
        if (_goCardSwapPn.activeSelf == false && _goGeneralCardSwapPn.activeSelf == false)
        {
            _selectUIDeckCard = deckCs;
            _btnAutoScroll._btnGroup.gameObject.SetActive(false);
            OnClickInfoForSlot();
        }
        else
        {
            if (deckCs._cardData.type == 4 && _selectUIDeckCard._cardData.type == 4)
                CardSwapForGeneral(deckCs, _selectUIDeckCard);
            else if (deckCs._cardData.type != 4)
                CardSwap(deckCs, _selectUIDeckCard);
        }
    }

    //어드벤처 슬롯쪽 "카드조작" 버튼이 나오는 프레임
    public void SetFrameSelected(Vector3 pos)
    {
        // The frame is placed at the world position first. SetParent keeps world position by
        // default, so the -94.5 shift is applied in the new root's local space, and z is zeroed.
        frameSelected.gameObject.SetActive(true);
        Transform root = frameSelectedRootForSlotGroup;
        Vector2 frameSelectedSize = new Vector2(160, 220);
        float slotFrameYVal = -94.5f;

        frameSelected.transform.position = pos;
        frameSelected.transform.SetParent(root);

        Vector3 tempPos = frameSelected.transform.localPosition;
        tempPos.y += slotFrameYVal;
        frameSelected.transform.localPosition = new Vector3(tempPos.x, tempPos.y, 0);

        frameSelected.GetComponent<RectTransform>().sizeDelta = frameSelectedSize;
    }

    /// <summary>
    /// Shows the upgrade button when pieces reach the count needed for the card's current level,
    /// and the info button otherwise.
    /// </summary>
    public void RefreshSlotCellButtons(UserCardData userCardData)
    {
        if (userCardData.piece >= GameUtils.GetNeedCardCountForUpgrade(userCardData.level))
        {
            _btnSlotUpgrade.gameObject.SetActive(true);
            _btnSlotInfo.gameObject.SetActive(false);
        }
        else
        {
            _btnSlotUpgrade.gameObject.SetActive(false);
            _btnSlotInfo.gameObject.SetActive(true);
        }
    }

    void OnCloseBtnGroup()
    {
    }

    public void OnClickSlotCardRemove()
    {
        OnClickSlotCardRemove(_selectUIDeckCard);
    }

    /// <summary>
    /// Removes the card from both slot lists and destroys its cell. The card must have a grid cell,
    /// because the indexer throws otherwise. With selectNull false the selection is kept. A null
    /// card only refreshes the grid.
    /// </summary>
    public void OnClickSlotCardRemove(UIDeckCard selectCard, bool selectNull = true)
    {
        if (selectCard != null)
        {
            _deckCardDic[selectCard._cardData.card_idx].SetGrayThum(false);

            _goSlotList.Remove(selectCard.gameObject);
            _intSlotList.Remove(selectCard._cardData.card_idx);
            Destroy(selectCard.gameObject);
            if (selectNull)
            {
                _selectUIDeckCard = null;
            }
        }

        RefreshDeck();
        HideSlotCardsInDeck();
        RefreshScrollSize();
    }

    /// <summary>
    /// Cards already equipped, including the current general, are rejected with an alert.
    /// </summary>
    public void OnClickDeckUse()
    {
        //덱슬롯과 중복 검사
        if (_selectUIDeckCard != null)
        {
            if (_intSlotList.Contains(_selectUIDeckCard._cardData.card_idx) || _intSlotGeneral == _selectUIDeckCard._cardData.card_idx)
            {
                MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(394));
                return;
            }
        }

        // Type 4 cards replace the current general through CardSwapForGeneral, which needs an
        // existing general slot cell.
        if (_selectUIDeckCard != null && _selectUIDeckCard._cardData.type == 4)
        {
            UIDeckCard deckCs = _goSlotGeneral.GetComponent<UIDeckCard>();
            CardSwapForGeneral(deckCs, _selectUIDeckCard);
        }
        else
        {
            // When the row has room, the card is appended and the selection cleared. When the row
            // is full, the selection is kept and the swap panel opens, so the next slot click in
            // OnClickSlotCell swaps that card in. With no selection, the grid is only refreshed.
            if (_selectUIDeckCard != null && _goSlotList.Count < GlobalNew.MAX_SLOT_CNT)
            {
                CreateSlotCell(_selectUIDeckCard._cardData);
                _btnAutoScroll._btnGroup.gameObject.SetActive(false);
                frameSelected.transform.SetParent(frameSelectedRootForDeckGroup);
                frameSelected.gameObject.SetActive(false);
                _selectUIDeckCard = null;
            }
            else if (_selectUIDeckCard != null && _goSlotList.Count >= GlobalNew.MAX_SLOT_CNT)
            {
                _goCardSwapPn.SetActive(true);
            }
            RefreshDeck();
            HideSlotCardsInDeck();
            RefreshScrollSize();
        }
    }

    public void OnClickSort()
    {
        IncreateDeckSortIndex();
        Debug.Log("OnClickSort " + MNUserData.instance.deck_sort_index);
        RefreshDeckSortText();
        RefreshDeck();
        HideSlotCardsInDeck();
    }

    /// <summary>
    /// Cycles the sort index 0 → 1 → 2 → 0.
    /// </summary>
    void IncreateDeckSortIndex()
    {
        MNUserData.instance.deck_sort_index++;
        if (MNUserData.instance.deck_sort_index >= 3)
        {
            MNUserData.instance.deck_sort_index = 0;
        }
    }

    void RefreshDeckSortText()
    {
        _txtDeckSortText.text = GameUtils.GetDeckSortText();
    }

    /// <summary>
    /// Locked cards open the popup with the false flag and no callbacks.
    /// </summary>
    public void OnClickInfoForNotPossessedDeck(UIDeckCard deckCs)
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        PopupCardInfo.instance.Init(deckCs._cardData, eInGameType.Adventure, false);
    }

    public void OnClickInfo()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        // Reads the current user data by id and passes OnClickDeckUse, so equipping from the popup
        // uses the same path as the deck-use button.
        PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(_selectUIDeckCard._cardData.card_idx), eInGameType.Adventure, true, OnClickDeckUse);
    }

    public void OnClickInfoForSlot()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        // Type 4 slot cards get no remove callback. Other cards get OnClickSlotCardRemove, which
        // removes _selectUIDeckCard.
        if (_selectUIDeckCard._cardData.type == 4)
        {
            PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(_selectUIDeckCard._cardData.card_idx), eInGameType.Adventure, true);
        }
        else
        {
            PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(_selectUIDeckCard._cardData.card_idx), eInGameType.Adventure, true, null, OnClickSlotCardRemove);
        }
    }

    void RefreshToggleTxtColor(int deckIdx)
    {
        for (int i = 0; i < _txtToggleIdx.Length; i++)
        {
            if (i == deckIdx)
                _txtToggleIdx[i].color = Color.white;
            else
                _txtToggleIdx[i].color = _disableColor;
        }
    }

    /// <summary>
    /// Selecting the current deck does nothing. Otherwise the target is kept in _deckIdxTemp, and
    /// the current edits are saved under the still-unchanged deck_idx before OnCallBackNetDeckMove
    /// switches decks.
    /// </summary>
    public void OnClickDeck(int deckIdx)
    {
        if (MNUserData.instance.deck_idx == deckIdx) return;

        RefreshToggleTxtColor(deckIdx);

        _deckIdxTemp = deckIdx;

        if (DeckSaveCheck())
        {
            OnCallBackNetDeckMove();
        }
        else
        {
            MNNetwork.instance.Protocol_user_set_deck_Req(_intSlotList, MNUserData.instance.deck_idx, _intSlotGeneral, OnCallBackNetDeckMove);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    /// <summary>
    /// Setting isOn fires onValueChanged. The false events are ignored, and the true event on the
    /// current tab reaches OnClickDeck, which returns early because deck_idx already matches.
    /// </summary>
    public void RefreshDeckBtn()
    {
        for (int i = 0; i < deckToggles.Length; i++)
        {
            deckToggles[i].isOn = false;
        }

        deckToggles[MNUserData.instance.deck_idx].isOn = true;
        RefreshToggleTxtColor(MNUserData.instance.deck_idx);
    }
}
