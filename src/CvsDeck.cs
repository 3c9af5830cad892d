/*
 * Drives the deck-editing screen: a slot deck on the left (the battle deck or the dispatch deck,
 * picked by mode) and a scrolling list on the right of every released card, owned or not.
 * RefreshDeckData builds one reusable UIDeckCardParam per card in _deckCardOriginal, SortDeck
 * filters or orders those into _deckCardDic, and RefreshScroll hands _deckCardDic to the scroll
 * view after the race filter. Every slot query goes through _leftDeck, so it must be assigned in
 * OnEnable before any refresh runs. Closing, switching decks and server card-update events push
 * unsaved slots to the server and rebuild the lists.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CvsDeck : FullScreen
{
    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static CvsDeck instance;
    public GameObject _goCardSwapPn;
    public GameObject _goGeneralCardSwapPn;
    public Text _txtCardRespawnTime;
    /// <summary>
    /// Card index of the last owned card opened from the list; -1 until one is picked, so
    /// GetLastSelectedCardParam returns null.
    /// </summary>
    public int _selectedCardIndex = -1;
    public Toggle[] raceToggles;
    /// <summary>
    /// Raised in OnCanvasEnable and dropped in OnCanvasDisable.
    /// </summary>
    public bool _isCanvasActive = false;
    public Text _txtCollectionTitle;
    /// <summary>
    /// OnEnable can take this from the "mode" link parameter, and OnPopScreen puts it back to
    /// BattleDeck.
    /// </summary>
    public DeckMode _mode = DeckMode.BattleDeck;

    [SerializeField]
    public UIDeckScrollView _scrollView;
    [SerializeField]
    UICaptSkillInfo _captSkillInfo;
    [SerializeField]
    Text[] _raceNames;
    [SerializeField]
    CircleOutline[] _raceNamesOutlines;
    [SerializeField]
    private Dropdown _sortDropDown;
    [SerializeField]
    private Sprite[] _traitIcons;

    [SerializeField]
    private UIMyDeck      _uiMyDeck;
    [SerializeField]
    private UIDispatchDeck _uiDispatchDeck;
    /// <summary>
    /// Points at _uiMyDeck or _uiDispatchDeck depending on _mode, and stays null until OnEnable
    /// runs.
    /// </summary>
    ISlotDeck _leftDeck = null;

    /// <summary>
    /// Cards the scroll view shows, in display order: the same param objects held in
    /// _deckCardOriginal, minus cards sitting in the left deck's slots and minus cards a trait
    /// filter dropped.
    /// </summary>
    Dictionary<int, UIDeckCardParam> _deckCardDic = new Dictionary<int, UIDeckCardParam>();
    Dictionary<int, UIDeckCardParam> _deckCardOriginal = new Dictionary<int, UIDeckCardParam>(); // 원본을 저장하고 스크롤에는 정렬된 리스트를 보내야 하기 때문에.

    public Dictionary<int, UserCardData> _lockCardData = new Dictionary<int, UserCardData>();

    /// <summary>
    /// Tweens tagged with this id are paused when the canvas is disabled and resumed when it is
    /// enabled.
    /// </summary>
    public static readonly string ID_DECK_TWEEN = "DECK_TWEEN_DO_NOT_KILL";

    /// <summary>
    /// Loads lazily from player prefs, with -1 meaning not yet loaded; the setter writes prefs only
    /// when the value changes. SortDeck reads the backing field directly, so before this getter
    /// first runs a -1 there takes SortDeck's default level ordering.
    /// </summary>
    int DeckSortIndex
    {
        get 
        {
            if (-1 == _deck_sort_index)
            {
                _deck_sort_index = PlayerPrefEx.getInt("deck_sort_index", 0);
            }

            return _deck_sort_index;
        }
        set
        {
            if (_deck_sort_index == value)
                return;

            _deck_sort_index = value;
            PlayerPrefEx.setInt("deck_sort_index", _deck_sort_index);
        }
    }

    int _deck_sort_index = -1;

    /// <summary>
    /// Count of released General, Unit and Magic cards, used as the denominator of the collection
    /// counter.
    /// </summary>
    int _deckCnt;

    /// <summary>
    /// Lets OnEnable run its setup once per enable cycle, because both Unity's OnEnable and
    /// OnCanvasEnable call it; OnCanvasDisable clears it.
    /// </summary>
    bool _enableComponent;

    #region override func
    /// <summary>
    /// Clearing _enableComponent here is what lets the next OnCanvasEnable run the full OnEnable
    /// setup again.
    /// </summary>
    public override void OnCanvasDisable()
    {
        _captSkillInfo.SetSetEffectActive(false);
        _isCanvasActive = false;
        _enableComponent = false;
        DOTween.Pause(ID_DECK_TWEEN);
    }

    /// <summary>
    /// OnEnable does the real setup and returns at once if it has already run for this cycle.
    /// </summary>
    public override void OnCanvasEnable()
    {
        OnEnable();
    
        _isCanvasActive = true;

        DOTween.Play(ID_DECK_TWEEN);
    }

    #endregion

    /// <summary>
    /// The option value is a comma-separated list of player levels, one per lockable deck; for
    /// "5,10,15" and idx 1 the alert shows level 10. An idx past the list throws
    /// IndexOutOfRangeException, and a non-numeric entry throws FormatException.
    /// </summary>
    public void OnClickUnlockBtn(int idx)
    {
        int openLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.DeckAddLv).option_value.Split(',')[idx]);

        string message = string.Format(MNSpecData.instance.GetText("deck_unlock_desc"), openLv);
        MNRes.instance.ShowSimpleAlert(message, 1180.0f);    
    }

    /// <summary>
    /// When true, cards whose spec oepnLv is 0 are kept out of both lists, and owning one is logged
    /// as an error.
    /// </summary>
    public bool _bCanadaLaunch = true;

    /// <summary>
    /// Each race toggle handler ignores its bool argument and returns early when the filter already
    /// matches, so a repeated event does not redraw the scroll.
    /// </summary>
    public void OnToggleRaceAll(bool value)
    {
        if (DeckFilterType.None == _filterType)
            return;

        _filterType = DeckFilterType.None;
        RereshRaceToggleTextColor();
        RefreshScroll();
    }

    public void OnToggleRaceHuman(bool value)
    {
        if (DeckFilterType.Human == _filterType)
            return;

        _filterType = DeckFilterType.Human;
        RereshRaceToggleTextColor();
        RefreshScroll();
    }

    public void OnToggleRaceOrc(bool value)
    {
        if (DeckFilterType.Orc == _filterType)
            return;

        _filterType = DeckFilterType.Orc;
        RereshRaceToggleTextColor();
        RefreshScroll();
    }

    public void OnToggleRaceUndead(bool value)
    {
        if (DeckFilterType.Undead == _filterType)
            return;

        _filterType = DeckFilterType.Undead;
        RereshRaceToggleTextColor();
        RefreshScroll();
    }

    public void OnToggleRaceCommon(bool value)
    {
        if (DeckFilterType.Common == _filterType)
            return;

        _filterType = DeckFilterType.Common;
        RereshRaceToggleTextColor();
        RefreshScroll();
    }

    public void OnToggleRaceElf(bool value)
    {
        if (DeckFilterType.Elf == _filterType)
            return;

        _filterType = DeckFilterType.Elf;
        RereshRaceToggleTextColor();
        RefreshScroll();
    }

    /// <summary>
    /// Indexes raceToggles by the enum's integer value, so the array must follow the DeckFilterType
    /// order. Clearing the others before setting the target keeps two toggles from being on at
    /// once.
    /// </summary>
    public void ForceRaceToggle(DeckFilterType filterType)
    {
        foreach(DeckFilterType type in System.Enum.GetValues(typeof(DeckFilterType)))
        {
            if (filterType == type) continue;

            raceToggles[(int)type].isOn = false;
        }
        raceToggles[(int)filterType].isOn = true;
    }

    /// <summary>
    /// _deckCnt counts spec cards that are released (oepnLv not 0) and of type General, Unit or
    /// Magic, the same cards RefreshDeckData lists as unowned entries when _bCanadaLaunch is set.
    /// </summary>
    public override void Awake()
    {
        CvsDeck.instance = this;
        base.Awake();

        _deckCnt = 0;
        for(int i = 0; i < MNSpecData.instance._cardDataList.Count; i++)
        {
            if (MNSpecData.instance._cardDataList[i].oepnLv != 0)
            {
                if(
                    MNSpecData.instance._cardDataList[i].type == eUnitType.General ||
                    MNSpecData.instance._cardDataList[i].type == eUnitType.Unit ||
                    MNSpecData.instance._cardDataList[i].type == eUnitType.Magic
                )
                    _deckCnt++;
            }
        }

        Button _btnCaptainSkillInfo = _captSkillInfo.GetComponent<Button>();
        if (_btnCaptainSkillInfo != null)
        {
            _btnCaptainSkillInfo.onClick.AddListener(OnClickCaptainSkillInfo);
        }

        // Server card updates rebuild the deck lists through UpdateCardInfoFromEvent; OnDestroy
        // removes the handler again.
        MNNetwork.instance.CardDataUpdateCallback += UpdateCardInfoFromEvent;
    }

    void OnDestroy()
    {
        MNNetwork.instance.CardDataUpdateCallback -= UpdateCardInfoFromEvent;
    }
    
    /// <summary>
    /// Reads any link parameters, chooses the left deck, rebuilds every list and builds the sort
    /// dropdown once. _leftDeck must be set before RefreshAll, since every refresh goes through it.
    /// </summary>
    public void OnEnable()
    {
        if (_enableComponent) return;

        int dispatchIndex = -1;

        // "mode" is removed after it is read, so a later enable without a new link keeps the
        // current _mode; "dispatch_index" stays, and it stays -1 when missing or not a number.
        LinkParams lParams = MNUI.instance.GetLinkParams(_eCanvasType);
        if (lParams != null)
        {
            if (lParams.HasKey("mode"))
            {
                DeckMode mode;
                if (System.Enum.TryParse(lParams["mode"], out mode))
                {
                    _mode = mode;
                }
                lParams.Remove("mode");
            }

            if (lParams.HasKey("dispatch_index"))
            {
                int.TryParse(lParams["dispatch_index"], out dispatchIndex);
            }
        }

        if (DeckMode.BattleDeck == _mode)
        {
            _leftDeck = _uiMyDeck;

            _uiMyDeck.gameObject.SetActive(true);
            _uiDispatchDeck.gameObject.SetActive(false);
        }
        else
        {
            _uiDispatchDeck.SetDispatchIndex(dispatchIndex);
            _leftDeck = _uiDispatchDeck;

            _uiMyDeck.gameObject.SetActive(false);
            _uiDispatchDeck.gameObject.SetActive(true);
        }

        _enableComponent = true;

        UISetDragHold.instance.SetDragThreshold(0.3f);

        CvsTopBar.instance.GetComponent<Canvas>().sortingOrder = 40;

        RefreshAll();
        RefreshCardRespawnTimeText();

        RereshRaceToggleTextColor();

        DeckTutorialOn();

        // The options are built only while the dropdown is empty, so the listener is added once
        // across enables.
        if (_sortDropDown.options.Count == 0)
        {
            Dropdown.OptionData option0 = new Dropdown.OptionData(MNSpecData.instance.GetText(66));     // 레벨
            Dropdown.OptionData option1 = new Dropdown.OptionData(MNSpecData.instance.GetText(68));     // 등급
            Dropdown.OptionData option2 = new Dropdown.OptionData(MNSpecData.instance.GetText(1676), _traitIcons[6]);     // 속성 정렬 : 전체
            Dropdown.OptionData option3 = new Dropdown.OptionData(MNSpecData.instance.GetText(1670), _traitIcons[5]);     // 속성 정렬 : 냉기
            Dropdown.OptionData option4 = new Dropdown.OptionData(MNSpecData.instance.GetText(1671), _traitIcons[3]);     // 속성 정렬 : 전기
            Dropdown.OptionData option5 = new Dropdown.OptionData(MNSpecData.instance.GetText(1672), _traitIcons[4]);     // 속성 정렬 : 연금
            Dropdown.OptionData option6 = new Dropdown.OptionData(MNSpecData.instance.GetText(1673), _traitIcons[1]);     // 속성 정렬 : 방사능
            Dropdown.OptionData option7 = new Dropdown.OptionData(MNSpecData.instance.GetText(1674), _traitIcons[0]);     // 속성 정렬 : 화염
            Dropdown.OptionData option8 = new Dropdown.OptionData(MNSpecData.instance.GetText(1675), _traitIcons[2]);     // 속성 정렬 : 광학
            _sortDropDown.options.Add(option0);
            _sortDropDown.options.Add(option1);
            _sortDropDown.options.Add(option2);
            _sortDropDown.options.Add(option3);
            _sortDropDown.options.Add(option4);
            // The add order is not the order the options are declared in, and SortDeck's switch
            // follows the resulting dropdown index, not the optionN names.
            _sortDropDown.options.Add(option7);
            _sortDropDown.options.Add(option5);
            _sortDropDown.options.Add(option6);
            _sortDropDown.options.Add(option8);

            _sortDropDown.onValueChanged.AddListener(SortDropDownValueChanged);
            // Assigning the stored index makes the Dropdown raise onValueChanged when it differs
            // from the current value, which re-sorts through SortDropDownValueChanged.
            _sortDropDown.value = DeckSortIndex;
        }
    }

    /// <summary>
    /// IsSearchUpgradeCard runs before the step check and may already scroll the list to an
    /// upgradable card as a side effect.
    /// </summary>
    void DeckTutorialOn()
    {
        // 튜토리얼 체크
        if (
            TutorialManager.instance != null &&
            IsSearchUpgradeCard() &&
            MNUserData.instance.tutorial_step == 6
        )
        {
            TutorialManager.instance.FirstDeckInfo();
        }
    }

    /// <summary>
    /// Writing the property saves the choice to player prefs before the list is re-sorted and
    /// redrawn.
    /// </summary>
    void SortDropDownValueChanged(int index)
    {
        DeckSortIndex = index;
        SortDeck();
        RefreshScroll();
    }

    /// <summary>
    /// Resetting _mode means the next open shows the battle deck unless a link parameter asks for
    /// something else.
    /// </summary>
    public override void OnPopScreen()
    {
        base.OnPopScreen();

        _captSkillInfo.SetSetEffectActive(false);
        _mode = DeckMode.BattleDeck;

        MNUserData.instance.newCardList.Clear();
    }

    IEnumerator Start()
    {
        while (!_scrollView._initialized)
            yield return null;
    }

    /// <summary>
    /// Order matters: the left slots are refreshed first, so RefreshDeckData can take slotted cards
    /// out of the list, and SortDeck must follow RefreshDeckData because it reads
    /// _deckCardOriginal.
    /// </summary>
    public void RefreshAll()
    {
        _leftDeck.RefreSlotList();

        RefreshDeckData();
        SortDeck();
        _leftDeck.RefreshDeckBtn();

        RefreshScroll();

        RefreshTextCollectionText();
    }

    /// <summary>
    /// Shows owned cards over releasable cards, e.g. "12/40".
    /// </summary>
    void RefreshTextCollectionText()
    {
        _txtCollectionTitle.text = MNUserData.instance._userCardDataDic.Count + "/" + _deckCnt.ToString();
    }

    DeckFilterType _filterType = DeckFilterType.None;

    /// <summary>
    /// Cards are taken in _deckCardDic's enumeration order, so the on-screen order depends on the
    /// dictionary yielding entries in the order SortDeck added them.
    /// </summary>
    public void RefreshScroll()
    {
        List<UIDeckCardParam> list =
            _deckCardDic.Values.Where(x => false == IsFilteredByRaceToggle((eUnitType)x._userCardData.type, (DeckFilterType)x._userCardData.race)).ToList();
        _scrollView.SetDataSource(list);
    }
    
    void CreateOrUpdateLockCardData()
    {
        bool isUpdate = false;
        foreach (KeyValuePair<eCard, CardBasic> pair in MNSpecData.instance._cardDataDic)
        {
            if ((int)pair.Key > 1000)
                continue;

            if (MNUserData.instance._userCardDataDic.ContainsKey((int)pair.Key))
            {
                if (_lockCardData.ContainsKey((int)pair.Key))
                {
                    _lockCardData.Remove((int)pair.Key);
                    isUpdate = true;
                }
            }
            else
            {
                if (!_lockCardData.ContainsKey((int)pair.Key))
                {
                    UserCardData ucd = new UserCardData();
                    ucd.card_idx = pair.Value.index;
                    ucd.rank = pair.Value.rank;
                    ucd.piece = -1;
                    _lockCardData.Add(pair.Value.index, ucd);
                    isUpdate = true;
                }
            }
        }

        if (isUpdate)
        {
            _lockCardData = _lockCardData.OrderBy(i => MNSpecData.instance.GetCardData(i.Key).oepnLv).ToDictionary(i => i.Key, i => i.Value);
        }
    }

    /// <summary>
    /// Fills or updates _deckCardOriginal: owned cards first, then released, unowned General, Unit
    /// and Magic cards not already present, then takes the left deck's slotted cards out of both
    /// dictionaries. Param objects are reused per card index, so views built from the same param
    /// see later updates.
    /// </summary>
    public void RefreshDeckData()
    {
        // 보유중인 카드를 덱에 추가
        foreach (KeyValuePair<int, UserCardData> pair in MNUserData.instance._userCardDataDic)
        {
            UIDeckCardParam uiDeckCardParam = null;
            CardBasic cardBasic = MNSpecData.instance.GetCardData(pair.Value.card_idx);

            // GetCardData's result is used with no null check, so every owned card index must
            // exist in the spec data.
            if (_bCanadaLaunch && 0 == cardBasic.oepnLv)
            {
                MNAppEvent.LogError("출시되지 않은 카드를 갖고 있음");
                continue;
            }

            // Looking up by pair.Key and adding by card_idx in the second loop both assume the
            // user dictionary is keyed by card index.
            if (!_deckCardOriginal.ContainsKey(pair.Key))
            {
                uiDeckCardParam = new UIDeckCardParam();
                _deckCardOriginal.Add(pair.Key, uiDeckCardParam);
            }
            else
            {
                uiDeckCardParam = _deckCardOriginal[pair.Key];
            }

            uiDeckCardParam._userCardData = pair.Value;
            // The lambda captures the per-iteration param and reads _userCardData when clicked, so
            // it picks up later updates to the card.
            uiDeckCardParam._call = () => { OnClickDeckCell(uiDeckCardParam._userCardData); };
            uiDeckCardParam._isGaugeActive = true;
            uiDeckCardParam._isPossess = true;

            // 신규카드 아이콘 출력 여부
            uiDeckCardParam._isNotiIcon = GameUtils.CheckNewCardCondition(uiDeckCardParam._userCardData.card_idx);

            uiDeckCardParam._trait = (int)cardBasic.trait;
            uiDeckCardParam._unlockLv = cardBasic.oepnLv;

            // The state is cleared each rebuild, so the battle, dispatch and equip checks below
            // always start from None.
            uiDeckCardParam._cardStateParam.Reset();
            // In dispatch mode a card in any battle deck is marked with a 1-based deck number,
            // e.g. a card in the third deck gets 3; the first matching deck wins.
            if (DeckMode.DsipatchDeck == _mode)
            {
                int userDeckCnt = MNUserData.instance.GetUserDeckCount();
                for (int i = 0; i < userDeckCnt; ++i)
                {
                    UserDeckData userDeckData = MNUserData.instance.GetUserDeckData(i);
                    if (userDeckData.general_idx == uiDeckCardParam._userCardData.card_idx ||
                        userDeckData.slotList.Contains(uiDeckCardParam._userCardData.card_idx))
                    {
                        uiDeckCardParam._cardStateParam._cardState = CardState.InBattleDeck;
                        uiDeckCardParam._cardStateParam._conditionValue = i + 1;
                        break;
                    }
                }
            }

            if (CardState.None == uiDeckCardParam._cardStateParam._cardState)
            {
                if (MNUserData.instance._userDispatchDeck.Contains(pair.Key))
                {
                    uiDeckCardParam._cardStateParam._cardState = CardState.InDispatchDeck;
                    // Cards in the dispatch deck skip the equip check below, so they keep the
                    // InDispatchDeck state.
                    continue;
                }
            }

            // The condition type and value come from the left deck so the cell can show why the
            // card cannot be equipped.
            if (CardState.None == uiDeckCardParam._cardStateParam._cardState && !_leftDeck.IsAbleToEquip(uiDeckCardParam._userCardData))
            {
                uiDeckCardParam._cardStateParam._cardState = CardState.NoAbleToUse;
                uiDeckCardParam._cardStateParam._conditionType = _leftDeck.GetEquipmentConditionType();
                uiDeckCardParam._cardStateParam._conditionValue = _leftDeck.GetEquipmentConditionValue();
            }
        }

        // 보유하지 않은 카드를 덱에 추가
        foreach (KeyValuePair<int, CardBasic> pair in MNSpecData.instance._cardDataDicByIndex)
        {
            if (_bCanadaLaunch)
            {
                if (0 == pair.Value.oepnLv)
                    continue;
            }

            // Owned cards were added by the first loop, so this only creates entries for cards the
            // user does not have; existing unowned entries are left as they are.
            if (!_deckCardOriginal.ContainsKey(pair.Key))
            {
                if (pair.Value.type != eUnitType.Unit && pair.Value.type != eUnitType.Magic && pair.Value.type != eUnitType.General)
                    continue;

                UserCardData cardData = new UserCardData();
                cardData.card_idx = pair.Value.index;
                cardData.rank = pair.Value.rank;
                cardData.piece = -1;

                // 필터링에 사용됨
                cardData.race = (int)pair.Value.race;
                cardData.type = (int)pair.Value.type;

                UIDeckCardParam uiDeckCardParam = new UIDeckCardParam();
                uiDeckCardParam._userCardData = cardData;
                uiDeckCardParam._isPossess = false;
                uiDeckCardParam._call = () => { OnClickDeckCell(cardData); };
                uiDeckCardParam._isGaugeActive = false;

                uiDeckCardParam._isNotiIcon = GameUtils.CheckNewCardCondition(cardData.card_idx);

                uiDeckCardParam._trait = (int)pair.Value.trait;
                uiDeckCardParam._unlockLv = pair.Value.oepnLv;

                uiDeckCardParam._cardStateParam.Reset();

                _deckCardOriginal.Add(cardData.card_idx, uiDeckCardParam);
            }
        }

        // 현재 선택된 덱에 등록된 카드를 제거.
        if (_deckCardOriginal.ContainsKey(_leftDeck.GetSlotGeneral()))
        {
            // The general and every slot card are removed from both dictionaries so equipped cards
            // are not shown in the list twice; they come back on the next rebuild once they leave
            // a slot.
            _deckCardOriginal.Remove(_leftDeck.GetSlotGeneral()); // general
        }

        for (int i = 0; i < _leftDeck.GetSlotCount(); i++)
        {
            if (_deckCardOriginal.ContainsKey(_leftDeck.GetSlotCard(i)))
            {
                _deckCardOriginal.Remove(_leftDeck.GetSlotCard(i));
            }
        }

        if (_deckCardDic.ContainsKey(_leftDeck.GetSlotGeneral()))
        {
            _deckCardDic.Remove(_leftDeck.GetSlotGeneral()); // general
        }

        for (int i = 0; i < _leftDeck.GetSlotCount(); i++)
        {
            if (_deckCardDic.ContainsKey(_leftDeck.GetSlotCard(i)))
            {
                _deckCardDic.Remove(_leftDeck.GetSlotCard(i));
            }
        }

        // 최종적으로 출력할 카드인 _deckCardDic 변수에 카드의 리스트가 들어간다.
        // SortDeck을 호출해서 _deckCardOriginal 에 있는 변수를 정렬한 변수를 넣어야한다.
        RefreshCardRespawnTimeText();
        RefreshCaptSkillState();
    }

    void RefreshCardRespawnTimeText()
    {
        int equipedCnt = _leftDeck.GetEquipedUnitCount();
        // Shows "- " when nothing is equipped; otherwise the draw delay for the equipped count
        // minus the cooldown attribute.
        _txtCardRespawnTime.text = string.Format(MNSpecData.instance.GetText(371), equipedCnt <= 0 ? "- " : (Util.GetDrawDelay(equipedCnt) - StatsAttribute.Card_CoolDown_AttributeLoad()).ToString());
    }

    /// <summary>
    /// Sort indexes 2 to 8 keep only cards of one trait and do not order them; 0, 1 and any other
    /// index order the cards in three groups.
    /// </summary>
    public void SortDeck()
    {
        if (2 <= _deck_sort_index)
        {
            Dictionary<int, UIDeckCardParam> sortDic = null;
            switch (_deck_sort_index)
            {
                // Dropdown index to trait value: 2→7, 3→1, 4→2, 5→5, 6→3, 7→4, 8→6.
                case 2: sortDic = _deckCardOriginal.Where(card => card.Value._trait == 7).ToDictionary(pair => pair.Key, pair => pair.Value); break;
                case 3: sortDic = _deckCardOriginal.Where(card => card.Value._trait == 1).ToDictionary(pair => pair.Key, pair => pair.Value); break;
                case 4: sortDic = _deckCardOriginal.Where(card => card.Value._trait == 2).ToDictionary(pair => pair.Key, pair => pair.Value); break;
                case 5: sortDic = _deckCardOriginal.Where(card => card.Value._trait == 5).ToDictionary(pair => pair.Key, pair => pair.Value); break;
                case 6: sortDic = _deckCardOriginal.Where(card => card.Value._trait == 3).ToDictionary(pair => pair.Key, pair => pair.Value); break;
                case 7: sortDic = _deckCardOriginal.Where(card => card.Value._trait == 4).ToDictionary(pair => pair.Key, pair => pair.Value); break;
                case 8: sortDic = _deckCardOriginal.Where(card => card.Value._trait == 6).ToDictionary(pair => pair.Key, pair => pair.Value); break;
            }

            // An index above 8 leaves sortDic null, so the previous list is kept unchanged.
            if (sortDic != null)
                _deckCardDic = sortDic;

            // Returning here skips the grouping below, so within a trait the cards keep
            // _deckCardOriginal's order.
            return;
        }

        // 최종적으로 출력할 카드인 _deckCardDic 변수에 카드의 리스트가 들어간다.
        // _deckCardOriginal 에 있는 변수를 정렬한 변수를 넣어야한다.

        Dictionary<int, UIDeckCardParam> diccUnlockCard_over;
        // Despite the names, _over holds owned cards whose unlock level is at most the user level,
        // _under holds owned cards whose unlock level is above it, and the lock group holds
        // unowned cards ordered by unlock level.
        Dictionary<int, UIDeckCardParam> diccUnlockCard_under;
        Dictionary<int, UIDeckCardParam> diccLockCard_over;

        {
            int userLv = MNUserData.instance.level;

            diccUnlockCard_over = _deckCardOriginal.Where(k => k.Value._isPossess && !(k.Value._unlockLv > userLv)).ToDictionary(i => i.Key, i => i.Value);
            diccUnlockCard_under = _deckCardOriginal.Where(k => (k.Value._isPossess && k.Value._unlockLv > userLv)).ToDictionary(i => i.Key, i => i.Value);
            diccLockCard_over = _deckCardOriginal.Where(k => (!k.Value._isPossess)).OrderBy(num => num.Value._unlockLv).ToDictionary(i => i.Key, i => i.Value);
        }

        // The groups are appended in order below, so owned usable cards come first, then owned
        // cards above the user level, then unowned cards.
        _deckCardDic.Clear();

        // Owned usable cards go from highest to lowest level, or from highest to lowest rank for
        // index 1; e.g. levels 3, 9, 5 come out as 9, 5, 3. The -1 "not loaded" index takes the
        // default branch.
        switch (_deck_sort_index)
        {
            case 0: // 레벨
                diccUnlockCard_over = diccUnlockCard_over.OrderByDescending(num => num.Value._userCardData.level).ToDictionary(pair => pair.Key, pair => pair.Value);
                break;
            case 1: // 등급
                diccUnlockCard_over = diccUnlockCard_over.OrderByDescending(num => num.Value._userCardData.rank).ToDictionary(pair => pair.Key, pair => pair.Value);
                break;
            default://전체가 레벨
                diccUnlockCard_over = diccUnlockCard_over.OrderByDescending(num => num.Value._userCardData.level).ToDictionary(pair => pair.Key, pair => pair.Value);
                break;
        }

        // Owned cards the user is not yet high enough for are ordered by ascending unlock level.
        diccUnlockCard_under = diccUnlockCard_under.OrderBy(num => num.Value._unlockLv).ToDictionary(pair => pair.Key, pair => pair.Value);

        foreach (var param in diccUnlockCard_over)
        {
            _deckCardDic.Add(param.Key, param.Value);
        }

        foreach (var param in diccUnlockCard_under)
        {
            _deckCardDic.Add(param.Key, param.Value);
        }

        foreach (var param in diccLockCard_over)
        {
            _deckCardDic.Add(param.Key, param.Value);
        }
    }

    /// <summary>
    /// Patches the changed card in place first so a visible cell updates immediately, then
    /// rebuilds, sorts and redraws everything.
    /// </summary>
    void UpdateCardInfoFromEvent(UserCardData userCardData)
    {
        UpdateCardInfo(userCardData);
        RefreshDeckData();
        SortDeck();
        RefreshScroll();
    }

    /// <summary>
    /// Updates one card without a rebuild; if the left deck reports the card as its own, the list
    /// dictionaries are left untouched.
    /// </summary>
    public void UpdateCardInfo(UserCardData userCardData)
    {
        if (_leftDeck.UpdateCardInfo(userCardData))
        {
            return;
        }

        int cardIndex = userCardData.card_idx;

        // The param objects in _deckCardDic and _deckCardOriginal are shared, so the second block
        // usually writes the same object again.
        if (_deckCardDic.ContainsKey(cardIndex))
        {
            _deckCardDic[cardIndex]._userCardData = userCardData;
            _deckCardDic[cardIndex]._isPossess = true;
            _deckCardDic[cardIndex]._isGaugeActive = true;
            _deckCardDic[cardIndex]._isNotiIcon = GameUtils.CheckNewCardCondition(userCardData.card_idx);

            // Only a cell the scroll view currently has for this card is re-initialised; other
            // cells read the updated param when they are next bound.
            if (_scrollView.IsActive())
            {
                UIDeckCard uiDeckCard = _scrollView.FindItem(userCardData.card_idx);
                if (null != uiDeckCard)
                {
                    uiDeckCard.Init(_deckCardDic[cardIndex]._userCardData, _deckCardDic[cardIndex]._call, _deckCardDic[cardIndex]._isPossess, _deckCardDic[cardIndex]._isGaugeActive,
                        _deckCardDic[cardIndex]._isDifferentGauge, _deckCardDic[cardIndex]._isNotiIcon, _deckCardDic[cardIndex]._showOpenEffect, false, _deckCardDic[cardIndex]._cardStateParam);
                }
            }
        }

        if (_deckCardOriginal.ContainsKey(cardIndex))
        {
            _deckCardOriginal[cardIndex]._userCardData = userCardData;
            _deckCardOriginal[cardIndex]._isPossess = true;
            _deckCardOriginal[cardIndex]._isGaugeActive = true;
            _deckCardOriginal[cardIndex]._isNotiIcon = GameUtils.CheckNewCardCondition(userCardData.card_idx);
        }

    }

    public void FocusCard(int cardIndex)
    {
        StartCoroutine(FocusCardWaitFrame(cardIndex));
    }

    /// <summary>
    /// Clears the race filter, then waits to the end of the frame so the scroll view has the
    /// unfiltered list before it scrolls to the card.
    /// </summary>
    IEnumerator FocusCardWaitFrame(int cardIndex)
    {
        ForceRaceToggle(DeckFilterType.None);
        yield return new WaitForEndOfFrame();
        _scrollView.FoucusItem(cardIndex);
    }

    /// <summary>
    /// Checks the scroll list first, where 0 means no upgradable card, and focuses the list on a
    /// hit; otherwise it asks the left deck.
    /// </summary>
    public bool IsSearchUpgradeCard()
    {
        int idx = _scrollView.SearchUpgradeIdx();
        if (0 != idx)
        {
            FocusCard(idx);
            return true;
        }

        return _leftDeck.IsSearchUpgradeCard();
    }

    /// <summary>
    /// Same search order as IsSearchUpgradeCard, but runs the scroll view's own upgrade coroutine
    /// instead of only focusing.
    /// </summary>
    public void GetUpgradeCard()
    {
        int idx = _scrollView.SearchUpgradeIdx();
        if (0 != idx)
        {
            StartCoroutine(_scrollView.SearchUpgradeTs(idx));
        }
        else
        {
            _leftDeck.GetUpgradeCard();
        }
    }

    /// <summary>
    /// Returns true when a card should be hidden. The Common filter shows only Magic cards of the
    /// Common race; e.g. a Common Unit is hidden while a Common Magic card is shown.
    /// </summary>
    bool IsFilteredByRaceToggle(eUnitType unitType, DeckFilterType racType)
    {
        if (DeckFilterType.None == _filterType)
            return false;

        if (DeckFilterType.Human == racType && DeckFilterType.Human == _filterType)
        {
            return false;
        }
        else if (DeckFilterType.Orc == racType && DeckFilterType.Orc == _filterType)
        {
            return false;
        }
        else if (DeckFilterType.Undead == racType && DeckFilterType.Undead == _filterType)
        {
            return false;
        }
        else if (DeckFilterType.Elf == racType && DeckFilterType.Elf == _filterType)
        {
            return false;
        }
        else if (DeckFilterType.Common == racType && DeckFilterType.Common == _filterType && eUnitType.Magic == unitType)
        {
            return false;
        }

        return true;
    }

    //toggle이 on 인 상태에서는 글씨가 하얗게, off는 파랗게 표시되게
    void RereshRaceToggleTextColor()
    {
        // Like ForceRaceToggle, _raceNames and _raceNamesOutlines are indexed by the enum value
        // and must follow the DeckFilterType order.
        foreach (DeckFilterType type in System.Enum.GetValues(typeof(DeckFilterType)))
        {
            if (_filterType == type) continue;

            _raceNames[(int)type].color = MNColor.instance.GetColor(ColorType.UntoggledText);
            _raceNamesOutlines[(int)type].m_EffectColor = MNColor.instance.GetColor(ColorType.UntoggledTextOutLine);
        }

        _raceNames[(int)_filterType].color = MNColor.instance.GetColor(ColorType.ToggledText);
        _raceNamesOutlines[(int)_filterType].m_EffectColor = MNColor.instance.GetColor(ColorType.ToggledTextOutLine);
    }

    /// <summary>
    /// The deck index asked for by OnClickDeck, applied once the current deck has been handled.
    /// </summary>
    int _temp_deck_index = 0;
    /// <summary>
    /// Set when an empty deck was filled from deck 0, so the next close or deck switch sends the
    /// slots to the server even when DeckSaveCheck reports no changes.
    /// </summary>
    bool _didCopyDeck = false;

    /// <summary>
    /// Switches to the chosen deck; a deck with no general or no slot cards takes them from deck 0,
    /// so the screen never shows an empty new deck.
    /// </summary>
    public void OnCallBackNetDeckMove()
    {
        MNUserData.instance.deck_idx = _temp_deck_index;

        if (MNUserData.instance.GetUserDeckData().general_idx == 0)
        {
            MNUserData.instance.GetUserDeckData().general_idx = MNUserData.instance.GetUserDeckData(0).general_idx;
            _didCopyDeck = true;
        }

        if (MNUserData.instance.GetUserDeckData().slotList.Count == 0)
        {
            MNUserData.instance.GetUserDeckData().slotList.AddRange(MNUserData.instance.GetUserDeckData(0).slotList);
            _didCopyDeck = true;
        }

        RefreshAll();
    }

    /// <summary>
    /// An empty battle deck blocks closing. If nothing needs saving, callFunc runs at once;
    /// otherwise in battle mode the slots are sent and callFunc runs as the request callback, and
    /// in dispatch mode nothing happens.
    /// </summary>
    public void OnClickClose(System.Action callFunc = null)
    {
        _goCardSwapPn.SetActive(false);

        // 덱에 카드가 0개일때 백버튼 방지.
        if (DeckMode.BattleDeck == _mode && 0 >= _leftDeck.GetEquipedUnitCount())
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(393), 1180.0f);
            return;
        }

        // When nothing needs saving, callFunc runs straight away; otherwise it only runs as the
        // network callback below.
        if (!_didCopyDeck && _leftDeck.DeckSaveCheck())
        {
            if (callFunc != null) callFunc();
        }
        else
        {
            if (DeckMode.BattleDeck == _mode)
            {
                _didCopyDeck = false;
                List<int> sendData = _leftDeck.GetSlotCards();
                MNNetwork.instance.Protocol_user_set_deck_Req(sendData, MNUserData.instance.deck_idx, _leftDeck.GetSlotGeneral(), callFunc);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }
    }

    /// <summary>
    /// Same rules as OnClickClose, but as a yes/no answer: false while a save request is in flight,
    /// and the screen relies on onNetworkCommEnd to finish closing.
    /// </summary>
    public override bool IsAbleToClose(System.Action onNetworkCommEnd)
    {
        // 덱에 카드가 0개일때 백버튼 방지.
        if (DeckMode.BattleDeck == _mode && 0 >= _leftDeck.GetEquipedUnitCount())
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(393), 1180.0f);
            return false;
        }

        if (!_didCopyDeck && _leftDeck.DeckSaveCheck())
        {
            return true;
        }
        else
        {
            if (DeckMode.BattleDeck == _mode)
            {
                _didCopyDeck = false;
                List<int> sendData = _leftDeck.GetSlotCards();
                MNNetwork.instance.Protocol_user_set_deck_Req(sendData, MNUserData.instance.deck_idx, _leftDeck.GetSlotGeneral(), onNetworkCommEnd);

                MNNetwork.instance.SendFirstPacketInProtocolQueue();
                // Closing is held back until the server replies and onNetworkCommEnd runs.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The card must be in _deckCardDic or the lookup throws KeyNotFoundException. Unowned cards
    /// open a read-only info popup and do not change the selection.
    /// </summary>
    public void OnClickDeckCell(UserCardData cardData)
    {
        if (!_deckCardDic[cardData.card_idx]._isPossess)
        {
            OnClickInfoForNotPossessedDeck(_deckCardDic[cardData.card_idx]._userCardData);
            return;
        }

        _selectedCardIndex = cardData.card_idx;

        OnClickInfo(_deckCardDic[cardData.card_idx]._userCardData);
    }

    public void OnClickCaptainSkillInfo()
    {
        _leftDeck.OnClickCaptainSkillInfo();
    }

    /// <summary>
    /// Rejects a card already in a slot, then moves it in and rebuilds the data, which removes it
    /// from _deckCardDic; no re-sort is needed because the other entries keep their order.
    /// </summary>
    public void OnClickDeckUse(UserCardData cardData)
    {
        if(_leftDeck.HasAnySlotCard(cardData.card_idx))
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(394), 1180.0f);
            return;
        }

        _leftDeck.DeckToSlotCell(_deckCardDic[cardData.card_idx]._userCardData);

        RefreshDeckData();
        RefreshScroll();
    }

    /// <summary>
    /// Opens the info canvas first when the popup is missing or hidden, so PopupCardInfo.instance
    /// exists before Init.
    /// </summary>
    public void OnClickInfoForNotPossessedDeck(UserCardData cardData)
    {
        if (PopupCardInfo.instance == null || false == PopupCardInfo.instance.isActiveAndEnabled || false == PopupCardInfo.instance.GetCanvasActive())
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        }
        PopupCardInfo.instance.Init(cardData, eInGameType.Adventure, false);
    }

    public void OnClickInfo(UserCardData cardData)
    {
        if (PopupCardInfo.instance == null || false == PopupCardInfo.instance.isActiveAndEnabled || false == PopupCardInfo.instance.GetCanvasActive())
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        }
        
        // The use callback is passed only while the left deck allows equipping; a locked deck gets
        // the popup without it.
        if (!_leftDeck.IsLockEquipment())
        {
            PopupCardInfo.instance.Init(cardData, eInGameType.Adventure, true, () => { OnClickDeckUse(cardData); });
        }
        else
        {
            PopupCardInfo.instance.Init(cardData, eInGameType.Adventure, true);
        }
        ChcekDeckTuto();
    }

    /// <summary>
    /// The tutorial needs the level-up button and card slider positions in the popup's local space,
    /// so this runs after the popup is set up.
    /// </summary>
    public void ChcekDeckTuto()
    {
        if (TutorialManager.instance != null)
        {
            // 튜토리얼 화살표는 포지션 변경하고 on/off만 시키는거라 active 상태의 위치를 넘겨줌( MNUserData.instance.tutorial_step == (int)eTutorialState.DECK2 )
            Vector3 uiBtnLv = PopupCardInfo.instance._btnLevelUp.transform.localPosition;
            Vector3 uiSortCard = PopupCardInfo.instance._sliderCardCnt.transform.localPosition;
            TutorialManager.instance.DeckEditTuto(uiSortCard, uiBtnLv);
        }
    }

    /// <summary>
    /// Saves the current deck under its own index before switching, because the request is built
    /// while deck_idx still holds the old index.
    /// </summary>
    public void OnClickDeck(int deckIdx)
    {
        if (MNUserData.instance.deck_idx == deckIdx)
        {
            return;
        }

        _leftDeck.RefreshToggleTxtColor(deckIdx);

        _temp_deck_index = deckIdx;

        // Nothing to save, so the switch happens immediately; otherwise it happens in the
        // request's callback.
        if (!_didCopyDeck && _leftDeck.DeckSaveCheck())
        {
            OnCallBackNetDeckMove();
        }
        else
        {
            _didCopyDeck = false;
            List<int> sendData = _leftDeck.GetSlotCards();
            MNNetwork.instance.Protocol_user_set_deck_Req(sendData, MNUserData.instance.deck_idx, _leftDeck.GetSlotGeneral(), OnCallBackNetDeckMove);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }

        // deck_idx is updated and stored locally right away, before any network callback, so the
        // choice survives even if the save is still pending.
        MNUserData.instance.deck_idx = _temp_deck_index;
        MNUserData.instance.SaveLocalSelectDeckIndex();
    }

    /// <summary>
    /// Only the battle deck shows captain skill info; the panel is refreshed only while the canvas
    /// is active, and a general index missing from the spec data is logged and skipped.
    /// </summary>
    public void RefreshCaptSkillState()
    {
        if (DeckMode.BattleDeck != _mode)
            return;

        CardBasic cardBasic = MNSpecData.instance.GetCardData(_leftDeck.GetSlotGeneral());
        if (cardBasic == null)
        {
            MNAppEvent.LogError("Have not General card. index : " + _leftDeck.GetSlotGeneral());
            return;
        }

        if (GetCanvasActive())
        {
            _captSkillInfo.RefreshSkillInfo(cardBasic);
        }
    }

    public List<int> GetEquipedUnitIntList()
    {
        return _leftDeck.GetSlotCards();
    }

    public List<UIDeckCard> GetEquipedUnitList()
    {
        return _leftDeck.GetSlotCardData();
    }

    public int GetCurrentGeneralIndex()
    {
        return _leftDeck.GetSlotGeneral();
    }

    /// <summary>
    /// Uses the same race filter as RefreshScroll, so callers get the cards currently on screen.
    /// </summary>
    public List<UIDeckCardParam> GetDeckCardList()
    {
        return _deckCardDic.Values.Where(x => false == IsFilteredByRaceToggle((eUnitType)x._userCardData.type, (DeckFilterType)x._userCardData.race)).ToList();
    }

    /// <summary>
    /// Returns null for cards not in the list, including equipped cards and cards dropped by a
    /// trait filter.
    /// </summary>
    public UIDeckCardParam GetDeckCardParam(int cardIndex)
    {
        if (false == _deckCardDic.ContainsKey(cardIndex))
            return null;

        return _deckCardDic[cardIndex];
    }

    /// <summary>
    /// Returns null when no card has been picked yet (-1) or the picked card has since left the
    /// list, for example by being equipped.
    /// </summary>
    public UIDeckCardParam GetLastSelectedCardParam()
    {
        if (false == _deckCardDic.ContainsKey(_selectedCardIndex))
            return null;

        return _deckCardDic[_selectedCardIndex];
    }
}
