/*
 * Shows one card's details in a popup: name, race or trait, description, rank frame, stats, skills
 * and a Spine preview, together with the level-up gauge, deck add and remove buttons, and previous
 * and next navigation. Init, or InitForElite for map elites, copies the spec card into
 * _curStatInfo and then applies the user's data. Init ends with a forced OnClickRankToggle, which
 * sets the star from the selected rank, recomputes the merged stats and notifies the tab
 * observers. While ability points are unsaved, cancel, add, remove, rank change and level-up are
 * routed through PopupSave, which registers the action as the save popup's close delegate.
 * Level-up takes two presses: the first enters confirm mode and previews next-level stats in
 * _upgradedStatInfo, and the second sends the request.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupCardInfo : Popup
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened popup.
    /// </summary>
    public static PopupCardInfo instance;
    public static readonly string ID_LVUP_SEQ = "level_up_sequence";
    /// <summary>
    /// Prefix joined to the trait enum name to build a text key, e.g. "Trait_" + trait.ToString().
    /// </summary>
    private static readonly string TRAIT = "Trait_";
    /// <summary>
    /// Filled in Awake with the stat, skill and grow containers. They get OnDataUpdate with the
    /// rank index from NotifyToObservers, and OnCardUpgrade from UpdateCardInfo.
    /// </summary>
    private List<ITabChangeObserver> _tabChangeObservers = new List<ITabChangeObserver>();

    /// <summary>
    /// Position of the shown card in _deckListHolder, _equipedListHolder or the current deck's slot
    /// list, depending on the navigation mode. -1 means not found, which for the slot list is the
    /// general's position before slot 0; OnDisable resets it.
    /// </summary>
    private int _currentIndexOnDeck = -1;

    /// <summary>
    /// The negative X mirrors heroRoot horizontally; CreateETCSpine multiplies it by a per-type
    /// factor.
    /// </summary>
    private Vector3 spineScaleVector = new Vector3(-1, 1, 1);
    /// <summary>
    /// True for the player's own card. It picks the My team over Enemy for merged stats and enables
    /// the gauge, level-up and slot navigation.
    /// </summary>
    public bool _bGaugeActive = true;
    /// <summary>
    /// Selected rank tab, 0 to 2. -1 means nothing shown since the last disable, which makes Init
    /// treat the next card as new and reset to tab 0.
    /// </summary>
    public int _rankToggleIndex = -1;
    eInGameType _disyplayDataType = eInGameType.Adventure;
    /// <summary>
    /// Parsed from the MaxCardLevel spec option in Awake, falling back to 30 when parsing fails.
    /// </summary>
    int MAX_LEVEL;

    [SerializeField] private GameObject _levelUpNotiIcon;
    [SerializeField] private GameObject _commonSkillPanel;
    [SerializeField] private GameObject _captainSkillPanel;
    [SerializeField] private GameObject _eliteEff;
    [SerializeField] private Text _txtCharName = null;
    [SerializeField] private Text _txtCharRace = null;
    [SerializeField] private Text _txtCharDescription = null;
    [SerializeField] private Text _txtLevel = null;
    [SerializeField] private Text _txtBtnDesc = null;
    [SerializeField] private Text _txtTopBarTitle = null;
    [SerializeField] private Text[] _txtToggleLabel = null;
    [SerializeField] private CircleOutline[] _txtToggleLabelOutline = null;
    [SerializeField] private Shadow[] _txtToggleLabelShadow = null;
    [SerializeField] private Image _topBarBG;
    [SerializeField] private Image _rateBG;
    [SerializeField] private Image _traitIcon;
    [SerializeField] private Image _bgImage;
    [SerializeField] private Image[] _toggleTapIcon;
    [SerializeField] private Sprite _gaugeBeforeFill;
    [SerializeField] private Sprite _gaugeAfterFill;
    [SerializeField] private Sprite _mgSkillIcons;
    /// <summary>
    /// Index 0 is used for Magic cards; other cards use race value minus 1.
    /// </summary>
    [SerializeField] private Sprite[] _bgSprites;
    [SerializeField] private GameObject[] _toggleTapGo;
    [SerializeField] private GameObject[] _toggleTapGo2;
    /// <summary>
    /// Hidden for enemy cards and for elites.
    /// </summary>
    [SerializeField] private GameObject[] _lvAbilHideGo;
    [SerializeField] private Button _btnNext = null;
    [SerializeField] private Button _btnPrev = null;
    [SerializeField] public Slider _sliderCardCnt = null;
    private Text _txtCardCnt;
    private Image _imgSliderFill;
    [SerializeField] UIStatInfoContainer _statInfoContainer;
    [SerializeField] UISkillInfoContainer _skillInfoContainer;
    [SerializeField] UISkillInfoContainer _captSkillInfoContainer;
    [SerializeField] UICardGrowContainer _skillGrowContainer;
    [SerializeField] UICaptSkillInfo _captSetSkillInfo;
    /// <summary>
    /// While true, cancel, add, remove, rank change and level-up first open the save popup instead
    /// of acting.
    /// </summary>
    [NonSerialized]
    public bool _bAbilityPointChanged;
    [NonSerialized]
    public bool _bIsConfirmMode = false;
    /// <summary>
    /// Cached from CvsDeck on the first InitPrevNextBtn and cleared in OnDisable, so the next open
    /// fetches a fresh list.
    /// </summary>
    List<UIDeckCardParam> _deckListHolder;
    /// <summary>
    /// Used only in BattleDeck mode when the card is not in the deck list; while it is set, next
    /// and prev walk equipped slots instead.
    /// </summary>
    List<UIDeckCard> _equipedListHolder;
    private RectTransform _rtBtnLvUp;
    private ButtonLevelup _btnLvUpComponent;

    //Card Info
    private UserCardData _userCardData;
    private CardBasic _cardData;

    /// <summary>
    /// Spec data plus user data, with star set from the rank tab; it is the base for descriptions
    /// and skills.
    /// </summary>
    private CardBasic _curStatInfo;
    /// <summary>
    /// For General cards, holds the spec card at index eCard + 1 with user data applied;
    /// GetProperStatInfo returns it so the stat tab shows it.
    /// </summary>
    private CardBasic _curStatTowerInfo;

    /// <summary>
    /// Preview copy: either next-level stats during confirm mode or stats with pending ability
    /// points added.
    /// </summary>
    public CardBasic _upgradedStatInfo
    {
        get;
        private set;
    }


    public GameObject lvUpEffect;
    public Button _btnLevelUp = null;

    public Image _imgSkillIcon;

    public Toggle[] rankToggles;

    public Button _btnAdd = null;
    public Button _btnRemove = null;

    private Transform _trmUnitSpine;

    public Button _btnUnitAttackSpine;
    Spine.Unity.SkeletonGraphic[] unitSpineGraphic;

    public GameObject heroRoot;
    public GameObject spineRoot;

    /// <summary>
    /// Stored by Init and passed back in by UpdateCardInfo, so a refresh after level-up keeps the
    /// add and remove buttons working.
    /// </summary>
    System.Action _useCardCallback = null;
    System.Action _removeCardCallback = null;

    /// <summary>
    /// Rank index clamped to 0..2; skin names are "0" + (index + 1), so index 1 gives "02".
    /// </summary>
    public int _skinIndex = 0;
    /// <summary>
    /// Brings back the preview root that OnDisable hid.
    /// </summary>
    public override void OnCanvasEnable()
    {
        if(spineRoot != null)
        {
            spineRoot.gameObject.SetActive(true);
        }
        
    }

    /// <summary>
    /// Canvas disable goes through the same cleanup as Unity's OnDisable.
    /// </summary>
    public override void OnCanvasDisable()
    {
        OnDisable();
    }

    /// <summary>
    /// Clearing the holders and indexes makes the next open recompute the deck position. Setting
    /// _rankToggleIndex to -1 makes the next Init treat any card as new.
    /// </summary>
    void OnDisable()
    {
        if(spineRoot != null)
        {
            spineRoot.gameObject.SetActive(false);
        }
        _deckListHolder = null;
        _equipedListHolder = null;
        _currentIndexOnDeck = -1;
        _rankToggleIndex = -1;
        _captSetSkillInfo.SetSetEffectActive(false);
        lvUpEffect.SetActive(false);
        _eliteEff.SetActive(false);
        
    }

    void OnDestroy()
    {
        if (_useCardCallback != null)
            _useCardCallback = null;

        if (_removeCardCallback != null)
            _removeCardCallback = null;
    }

    /// <summary>
    /// Turning the effect off before on forces a fresh activation, even if it is still showing;
    /// nothing plays while the canvas is hidden.
    /// </summary>
    public void CreateLvUpEffect()
    {
        if( GetCanvasActive())
        {
            lvUpEffect.SetActive(false);
            lvUpEffect.SetActive(true);
        }
    }
    /// <summary>
    /// Wires every button and listener once. The three rank toggles map to indexes 0, 1 and 2, and
    /// MAX_LEVEL is read from spec options.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        instance = this;

        // Created once and refilled with CopyDataCompletely or CopyData on each Init, so observers
        // can hold the same objects.
        _curStatInfo = new CardBasic();
        _curStatTowerInfo = new CardBasic();
        _upgradedStatInfo = new CardBasic();
        _btnLevelUp.onClick.AddListener(OnClickLevelUp);

        // The count text and fill image live under the slider; the slider only displays progress,
        // so it is made non-interactable.
        _txtCardCnt = _sliderCardCnt.GetComponentInChildren<Text>();
        _imgSliderFill = _sliderCardCnt.fillRect.GetComponent<Image>();
        _sliderCardCnt.interactable = false;

        _eliteEff.SetActive(false);

        rankToggles[0].onValueChanged.AddListener(OnValueChangedRankToggle1);
        rankToggles[1].onValueChanged.AddListener(OnValueChangedRankToggle2);
        rankToggles[2].onValueChanged.AddListener(OnValueChangedRankToggle3);

        _btnAdd.onClick.AddListener(OnClickAdd);
        _btnRemove.onClick.AddListener(OnClickRemove);
        _btnNext.onClick.AddListener(OnClickNextCard);
        _btnPrev.onClick.AddListener(OnClickPrevCard);

        _btnUnitAttackSpine.onClick.AddListener(this.OnClickUnitAttackSpine);

        _rtBtnLvUp = _btnLevelUp.GetComponent<UnityEngine.RectTransform>();
        _btnLvUpComponent = _btnLevelUp.gameObject.GetComponent<ButtonLevelup>();

        // Cancelling confirm mode removes the next-level preview text.
        _btnLvUpComponent._onConfirmCancel += OnEndConfirmMode;

        _tabChangeObservers.Add(_statInfoContainer);
        _tabChangeObservers.Add(_skillInfoContainer);
        _tabChangeObservers.Add(_skillGrowContainer);
        _skillGrowContainer.EventOnClickAbilPoint += OnAbilUpBtnClick;
        _skillGrowContainer.EventOnClickUndo += OnAbilResetClick;

        _commonSkillPanel.SetActive(true);
        _captainSkillPanel.SetActive(true);

        if(!int.TryParse(MNSpecData.instance.GetOption(eOptionType.MaxCardLevel).option_value, out MAX_LEVEL))
        {
            MNAppEvent.LogError("Max card level option value parsing error");
            MAX_LEVEL = 30;
        }
    }

    /// <summary>
    /// With unsaved ability points, the save popup opens and OnCancel is registered to run again
    /// from its close delegate.
    /// </summary>
    public override void OnCancel()
    {
        if(_bAbilityPointChanged)
        {
            PopupSave(OnCancel);
            return;
        }
        base.OnCancel();
    }
    /// <summary>
    /// Runs the caller's use callback, ends the equip tutorial step if it is showing, then closes.
    /// </summary>
    public void OnClickAdd()
    {
        if (_bAbilityPointChanged)
        {
            PopupSave(OnClickAdd);
            return;
        }

        if (_useCardCallback != null)
        {
            _useCardCallback();
            Debug.LogWarning("_useCardCallback.Method.Name : " + _useCardCallback.Method.Name);
        }
        EquipTutorial();

        OnClose();
    }
    /// <summary>
    /// Ends the equip tutorial only while its touch prompt is active.
    /// </summary>
    public void EquipTutorial()
    {
        if (TutorialManager.instance != null)
            Debug.Log(TutorialManager.instance + ":" + TutorialManager.instance._touchPrefab.activeSelf.ToString());
        if(TutorialManager.instance != null && TutorialManager.instance._touchPrefab.activeSelf)
            TutorialManager.instance.EndEquipTutorial();
    }

    public void OnClickRemove()
    {
        if (_bAbilityPointChanged)
        {
            PopupSave(OnClickRemove);
            return;
        }
        if (_removeCardCallback != null)
            _removeCardCallback();
        OnClose();
    }

    /// <summary>
    /// Applies rank tab index. The same index returns early unless forceToggle is set; Init and
    /// RefreshInfo force it so new data is recomputed even when the tab is unchanged.
    /// </summary>
    public void OnClickRankToggle(int index, bool forceToggle = false)
    {
        if (_rankToggleIndex == index && false == forceToggle)
            return;

        if (_bAbilityPointChanged)
        {
            // The retry is unforced; it still proceeds because _rankToggleIndex has not been
            // updated yet.
            PopupSave(() => { OnClickRankToggle(index); });
            return;
        }

        _rankToggleIndex = index;
        RefreshCharacterSkin();

        // Stars are 1-based, so tab 2 gives star 3.
        _curStatInfo.star = index + 1;
        // The gauge view (the player's own card) shows the player's side's stats, talents included;
        // every other view (an enemy or elite card) shows the enemy's.
        _curStatInfo.RefreshMergeStatsUI(_bGaugeActive?eTeamType.My:eTeamType.Enemy);
        // Generals show tower stats (see GetProperStatInfo), so those are refreshed as well.
        if (_curStatInfo.type == eUnitType.General)
        {
            _curStatTowerInfo.RefreshMergeStatsUI(_bGaugeActive ? eTeamType.My : eTeamType.Enemy);
        }

        // Styles each tab: the selected one gets the toggled colors, a shadow and full icon scale,
        // the rest 0.7 scale. This assumes the label, outline, shadow and icon arrays are at least
        // as long as rankToggles.
        for (int i = 0; i < rankToggles.Length; i++)
        {
            _txtToggleLabel[i].color = i == index ? MNColor.instance.GetColor(ColorType.ToggledText) : MNColor.instance.GetColor(ColorType.UntoggledText);
            _txtToggleLabelOutline[i].m_EffectColor = i == index ? MNColor.instance.GetColor(ColorType.ToggledTextOutLine) : MNColor.instance.GetColor(ColorType.UntoggledTextOutLine);
            _txtToggleLabelShadow[i].enabled = index == i;
            _toggleTapIcon[i].transform.localScale = i == index ? Vector3.one * 1.0f : Vector3.one * .7f;
            _toggleTapIcon[i].color = i == index ? MNColor.instance.GetColor(ColorType.ToggledIcon) : MNColor.instance.GetColor(ColorType.UntoggledIcon);
        }
        NotifyToObservers();
        // Magic-trait descriptions are built from _curStatInfo, whose star just changed, so the
        // text is rebuilt.
        if(_curStatInfo.trait == eUnitTrait.Magic)
        {
            _txtCharDescription.text = Util.GetCardDesc(_curStatInfo);
        }
    }

    /// <summary>
    /// Main entry for showing a card. It fills stat objects, texts and sprites, decides which
    /// buttons show and how full the gauge is, sets navigation and preview, then applies the rank
    /// tab. Leaving the callbacks null hides add and remove.
    /// </summary>
    public void Init(UserCardData userCardData, eInGameType displayDataType, bool isGaugeActive = true, System.Action useCardCallback = null,System.Action removeCardCallback = null)
    {
        bool _isSameCard = false;
        
        MGSound.instance.playEff("tws_sfx_lobby_click");
            _disyplayDataType = displayDataType;
        _useCardCallback = useCardCallback;
        _removeCardCallback = removeCardCallback;

        // Reopening the same card while a tab is selected keeps that tab, e.g. the refresh after a
        // level-up.
        if (_userCardData != null && _rankToggleIndex != -1 && _userCardData.card_idx == userCardData.card_idx)
        {
            _isSameCard = true;
        }
        _userCardData = userCardData;
        _bGaugeActive = isGaugeActive;
        CardBasic cardData = MNSpecData.instance.GetCardData(userCardData.card_idx);
        this._cardData = cardData;

        // Spec values first, then user data on top of them.
        _curStatInfo.CopyDataCompletely(cardData);
        _curStatInfo.ApplyUserData(_userCardData);
        if (cardData.type == eUnitType.General)
        {
            // Tower stats come from the spec card whose index is the general's eCard value plus
            // one.
            _curStatTowerInfo.CopyData(MNSpecData.instance.GetCardData((int)_cardData.eCard + 1));
            _curStatTowerInfo.ApplyUserData(_userCardData);
        }

        // Generals show the captain skill panel and no per-rank tabs.
        bool isGeneral = _cardData.type == eUnitType.General;
        _commonSkillPanel.SetActive(!isGeneral);
        _captainSkillPanel.SetActive(isGeneral);
        for (int i = 0; i < rankToggles.Length; i++)
        {
            _toggleTapGo[i].SetActive(!isGeneral);
            _toggleTapGo2[i].SetActive(!isGeneral);
        }

        foreach(GameObject _g in _lvAbilHideGo)
        {
            _g.SetActive(!_userCardData.isEnemy);
        }

        string _raceName = string.Empty;

        // Common-race cards show their trait name in place of a race name.
        _raceName = _curStatInfo.race == DeckFilterType.Common ? MNSpecData.instance.GetText(TRAIT + _cardData.trait.ToString()) : MNSpecData.instance.GetText(_cardData.race.ToString());
        _txtCharRace.text = _raceName;
        _txtCharName.text = MNSpecData.instance.GetText(_cardData.eCard.ToString());
        _txtCharDescription.text = Util.GetCardDesc(_curStatInfo);

        _txtTopBarTitle.text = GetColoredRateString(_cardData.rank) + " " + MNSpecData.instance.GetText(TRAIT + _cardData.trait.ToString());
        _txtLevel.text = _userCardData.level.ToString();

        // Rank and trait are 1-based, while the sprite lists are 0-based.
        _topBarBG.sprite = MNRes.instance.GetRateBgSprite(_cardData.rank -1);
        _rateBG.sprite = GameUtils.GetCardFrameSprite(_cardData.rank, CardType.Unit);
        _traitIcon.sprite = MNRes.instance.GetTraitIcon((int)_cardData.trait - 1);

        _statInfoContainer.SetData(_userCardData, GetProperStatInfo());
        _skillInfoContainer.SetData(_userCardData, _curStatInfo);
        _skillGrowContainer.SetData(_userCardData, _curStatInfo);
        _captSkillInfoContainer.SetData(_userCardData, _curStatInfo);
        _captSetSkillInfo.RefreshSkillInfo(_userCardData);

        
        // A different card starts on the first tab.
        if(false == _isSameCard)
        {
            _rankToggleIndex = 0;
        }

        // Despite its name, this stays true only while the card is found in none of the checked
        // decks, and the add button shows only then.
        bool _isInDeck = true;


        // In Deck mode only the dispatch deck is checked, in the challenge the challenge deck.
        // Otherwise every saved deck is checked, both its slots and its general.
        if (CvsDeck.instance != null && CvsDeck.instance._mode == DeckMode.BattleDeck)
        {
            //출전 유닛 리스트
            _isInDeck &= !MNUserData.instance._userDispatchDeck.Contains(_userCardData.card_idx);
        }
        else if (displayDataType == eInGameType.Challenge)
        {
            _isInDeck &= MNUserData.instance.GetChallengeCardData(_userCardData.card_idx) == null;
        }
        else
        {
            // Checks every saved deck, both its slots and its general.
            foreach (UserDeckData _data in MNUserData.instance._userDeckList)
            {
                //이전 덱 정보 조회
                _isInDeck &= !_data.slotList.Contains(_userCardData.card_idx);
                _isInDeck &= !(_data.general_idx == _userCardData.card_idx);
            }
        }
        _btnAdd.gameObject.SetActive(_useCardCallback != null && _isInDeck);
        _btnRemove.gameObject.SetActive(_removeCardCallback != null);

        if (_bGaugeActive)
        {
            // Locked while the player's level is below the card's open level; level-up, add and
            // remove are hidden.
            bool isLock = (MNUserData.instance.level < _cardData.oepnLv);
            isLevelUpButtonActive = true;
            _notEnoughGold = false;

            _sliderCardCnt.gameObject.SetActive(true);
            if (isLock)
            {
                isLevelUpButtonActive = false;
                _btnLevelUp.gameObject.SetActive(false);
                _btnAdd.gameObject.SetActive(false);
                _btnRemove.gameObject.SetActive(false);
            }
            else
            {
                _btnLevelUp.gameObject.SetActive(true);
            }

            // Float division of pieces by the pieces needed for this level, e.g. 12 of 10 gives
            // 1.2 and the slider shows 1; integer division would give 0 for 5 of 10. At 1 or more
            // on an unlocked card, the gauge is full and the gold cost is shown.
            float _opneStep = (float)_userCardData.piece / (float)GameUtils.GetNeedCardCountForUpgrade(_userCardData.level);
            _sliderCardCnt.value = _opneStep > 1f ? 1f : _opneStep;
            if (_opneStep >= 1f && !isLock)
            {
                _imgSliderFill.sprite = _gaugeAfterFill;
                _levelUpNotiIcon.SetActive(true);
                _btnLevelUp.image.material = null;
                int _needGold = GameUtils.GetGoldCostForUpgrade(_userCardData.level, _userCardData.rank);

                _txtBtnDesc.text = Util.GetThousandCommaText(_needGold);
                // Too little gold grays the button and sets _notEnoughGold, so a press opens the
                // gold charge popup.
                if (_needGold > MNUserData.instance.gold)
                {
                    _btnLevelUp.image.material = MNRes.instance._grayMaterial;

                    isLevelUpButtonActive = false;
                    _notEnoughGold = true;
                }
            }
            else
            {
                _imgSliderFill.sprite = _gaugeBeforeFill;
                _levelUpNotiIcon.SetActive(false);
                _btnLevelUp.gameObject.SetActive(false);
                isLevelUpButtonActive = false;

            }

            // {0} is pieces, {1} pieces needed and {2} the color: orange when the gauge is full
            // and unlocked, otherwise white.
            _txtCardCnt.text = string.Format("<color={2}>{0}</color> / {1}", _userCardData.piece, GameUtils.GetNeedCardCountForUpgrade(_userCardData.level), !isLock && _sliderCardCnt.value == 1f ? MNColor.instance.GetColorHexCode(ColorType.BrightOrangeText) : "white");

            // At max level this overrides everything above: no level-up and a fixed text in place
            // of the count.
            if (_userCardData.level >= MAX_LEVEL)
            {
                isLevelUpButtonActive = false;
                _btnLevelUp.gameObject.SetActive(false);
                _levelUpNotiIcon.SetActive(false);
                _imgSliderFill.sprite = _gaugeBeforeFill;
                _txtCardCnt.text = MNSpecData.instance.GetText(1003);
            }
        }
        else
        {
            isLevelUpButtonActive = false;
            _sliderCardCnt.gameObject.SetActive(false);
            _btnLevelUp.gameObject.SetActive(false);
        }

        if(_cardData.type == eUnitType.Magic)
        {
            _bgImage.sprite = _bgSprites[0];
        }
        else
        {
            _bgImage.sprite = _bgSprites[(int)_cardData.race - 1];
        }

        InitPrevNextBtn();
        CreateETCSpine(false);

        // The tab index is already set here, so the onValueChanged calls from isOn return early;
        // the forced call below does the refresh.
        for (int i=0; i< rankToggles.Length; i++)
        {
            rankToggles[i].isOn = (_rankToggleIndex == i);
        }

        OnClickRankToggle(_rankToggleIndex, true);
    }


    /// <summary>
    /// Shows a map elite as an enemy card: it builds a UserCardData from the elite data, shows no
    /// gauge or buttons, and fixes the rank to the card's own star.
    /// </summary>
    public void InitForElite(MapToolEliteData eliteInfo)
    {
        UserCardData userCardData = new UserCardData();
        userCardData.Idx = eliteInfo.idx;
        userCardData.card_idx = eliteInfo.idx;
        userCardData.ability_lv1 = eliteInfo.abill1;
        userCardData.ability_lv2 = eliteInfo.abill2;
        userCardData.level = eliteInfo.level;

        this._userCardData = userCardData;
        this._bGaugeActive = false;

        CardBasic cardData = MNSpecData.instance.GetCardData(userCardData.card_idx);

        this._cardData = cardData;
        _txtCharRace.text = MNSpecData.instance.GetText(_cardData.race.ToString());
        _txtCharName.text = MNSpecData.instance.GetText(_cardData.eCard.ToString());

        // Rank text followed by a fixed text in red.
        _txtTopBarTitle.text = string.Format("{0} <color=red>{1}</color>", GetColoredRateString(_cardData.rank), MNSpecData.instance.GetText(1586));
        _txtLevel.text = _userCardData.level.ToString();

        _topBarBG.sprite = MNRes.instance.GetRateBgSprite(_cardData.rank - 1);
        _rateBG.sprite = GameUtils.GetCardFrameSprite(_cardData.rank, CardType.Unit);
        _traitIcon.sprite = MNRes.instance.GetTraitIcon((int)_cardData.trait - 1);

        _curStatInfo.CopyDataCompletely(cardData);
        _curStatInfo.ApplyUserData(_userCardData);

        // Set after ApplyUserData so the elite's hp, damage and move speed replace the computed
        // values.
        _curStatInfo.hp = eliteInfo.hp;
        _curStatInfo.attack = eliteInfo.damage;
        _curStatInfo.moveSpeed = eliteInfo.moveSpeed;
        _txtCharDescription.text = Util.GetCardDesc(_curStatInfo);

        bool isGeneral = _cardData.type == eUnitType.General;
        _commonSkillPanel.SetActive(!isGeneral);
        _captainSkillPanel.SetActive(isGeneral);
        for (int i = 0; i < rankToggles.Length; i++)
        {
            // Only the tab matching the card's own star is shown.
            _toggleTapGo[i].SetActive(_cardData.star -1 == i);
            _toggleTapGo2[i].SetActive(_cardData.star - 1 == i);
        }
        _rankToggleIndex = _cardData.star - 1;

        _btnAdd.gameObject.SetActive(false);
        _btnRemove.gameObject.SetActive(false);
        _btnLevelUp.gameObject.SetActive(false);
        _sliderCardCnt.gameObject.SetActive(false);

        foreach (GameObject _g in _lvAbilHideGo)
        {
            _g.SetActive(false);
        }

        if (_cardData.type == eUnitType.Magic)
        {
            _bgImage.sprite = _bgSprites[0];
        }
        else
        {
            _bgImage.sprite = _bgSprites[(int)_cardData.race - 1];
        }

        _statInfoContainer.SetData(_userCardData, GetProperStatInfo());
        _skillInfoContainer.SetData(_userCardData, _curStatInfo);
        _skillGrowContainer.SetData(_userCardData, _curStatInfo);
        NotifyToObservers();

        InitPrevNextBtn();
        CreateETCSpine(true);
        RefreshCharacterSkin();
    }

    /// <summary>
    /// Rebuilds the preview and skin, then forces a recompute for the current tab.
    /// </summary>
    public void RefreshInfo()
    {
        CreateETCSpine();
        RefreshCharacterSkin();
        OnClickRankToggle(_rankToggleIndex, true);
    }

    /// <summary>
    /// Sets prev and next. With the deck canvas open, it walks the deck card list and falls back to
    /// the equipped list in BattleDeck mode, where the general sits before slot 0. Otherwise it
    /// uses the current deck's slot list, where the general's index is -1.
    /// </summary>
    void InitPrevNextBtn()
    {
        if (CvsDeck.instance != null && CvsDeck.instance.isActiveAndEnabled && CvsDeck.instance.GetCanvasActive())
        {
            _btnPrev.gameObject.SetActive(true);
            _btnNext.gameObject.SetActive(true);

            if (_deckListHolder == null)
            {
                _deckListHolder = CvsDeck.instance.GetDeckCardList();

                for (int i = 0; i < _deckListHolder.Count; i++)
                {
                    if (_deckListHolder[i]._userCardData.card_idx == _userCardData.card_idx)
                    {
                        _currentIndexOnDeck = i;
                        break;
                    }
                }
            }

            bool hasDeckCard = _currentIndexOnDeck != -1 && _equipedListHolder == null;
            if(hasDeckCard)
            {
                bool _interACT = hasDeckCard;
                if(hasDeckCard)
                {
                    // Next is off on the last entry or when the next card is not owned; e.g. with
                    // 5 entries, index 4 disables it.
                    _interACT = _currentIndexOnDeck == _deckListHolder.Count - 1 || !_deckListHolder[_currentIndexOnDeck + 1]._isPossess ? false : true;
                }
                
                _btnPrev.interactable = hasDeckCard && _currentIndexOnDeck != 0;
                _btnNext.interactable = hasDeckCard && _interACT;
            }
            else
            {
                // Outside BattleDeck a card missing from the deck list has no neighbors, so
                // navigation is hidden.
                if(CvsDeck.instance._mode != DeckMode.BattleDeck)
                {
                    _btnNext.gameObject.SetActive(false);
                    _btnPrev.gameObject.SetActive(false);
                    return;
                }
                if (_equipedListHolder == null)
                {
                    _equipedListHolder = CvsDeck.instance.GetEquipedUnitList();
                }

                // The general comes before the first equipped slot: prev is off, and next works
                // only if slot 0 is active.
                if (_curStatInfo.type == eUnitType.General)
                {
                    _btnPrev.interactable = false;
                    _btnNext.interactable = _equipedListHolder.Count == 0 ? false : (_equipedListHolder[0].gameObject.activeInHierarchy ? true : false);
                    return;
                }

                // Equipped slots past the first inactive one count as empty, so next stops there.
                _currentIndexOnDeck = _equipedListHolder.FindIndex(x => x._cardData.card_idx == _userCardData.card_idx);
                if (_currentIndexOnDeck + 1 == _equipedListHolder.Count)
                {
                    _btnNext.interactable = false;
                    _btnPrev.interactable = true;
                }
                else
                {
                    UIDeckCard _nextCard = _equipedListHolder[_currentIndexOnDeck + 1];

                    if (false == _nextCard.gameObject.activeInHierarchy)
                    {
                        _btnNext.interactable = false;
                        _btnPrev.interactable = true;
                    }
                    else
                    {
                        _btnPrev.interactable = true;
                        _btnNext.interactable = true;
                    }
                }
            }
        }
        else
        {
            if (_bGaugeActive)
            {
                _btnPrev.gameObject.SetActive(true);
                _btnNext.gameObject.SetActive(true);
                // The general is not in slotList, so FindIndex gives -1 and prev is disabled; slot
                // 0 keeps prev enabled, which leads back to the general.
                List<int> currentSlotCardList = MNUserData.instance.GetUserDeckData(MNUserData.instance.deck_idx).slotList;
                _currentIndexOnDeck = currentSlotCardList.FindIndex(x => x == _userCardData.card_idx);
                bool isFirstSlot = _currentIndexOnDeck == -1;
                bool isLastSlot = _currentIndexOnDeck + 1 == currentSlotCardList.Count;
                _btnPrev.interactable = isFirstSlot ? false : true;
                _btnNext.interactable = isLastSlot ? false : true;
            }
            else
            {
                _btnPrev.gameObject.SetActive(false);
                _btnNext.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Applies the clamped rank as a skin. For non-general cards it re-initializes every
    /// SkeletonGraphic under heroRoot on a looping idle; Magic cards pass the 0-based index to
    /// UIMagic. It needs _trmUnitSpine set by CreateETCSpine first.
    /// </summary>
    void RefreshCharacterSkin()
    {
        _skinIndex= Mathf.Clamp(_rankToggleIndex, 0, 2);

        if (_cardData.type != eUnitType.General)
        {
            Spine.Unity.SkeletonGraphic[] _spines = heroRoot.GetComponentsInChildren<Spine.Unity.SkeletonGraphic>();
            for (int i = 0; i < _spines.Length; ++i)
            {
                _spines[i].enabled = true;
                _spines[i].startingAnimation = eState.Idle.ToString();
                _spines[i].startingLoop = true;
                // Tab 0 gives skin "01".
                _spines[i].initialSkinName = "0" + (_skinIndex + 1);
                _spines[i].Initialize(true);
                _spines[i].timeScale = 1.0f;
                if (_cardData.eCard == eCard.Transmuter)
                {
                    spineRoot.GetComponent<UI_Transmuter>().Init(_skinIndex + 1);
                }

            }
        }
        if (_cardData.type == eUnitType.Magic)
        {
            _trmUnitSpine.GetComponent<UIMagic>().Init(_skinIndex);
        }

    }

    /// <summary>
    /// Unit cards only: plays a one-shot attack on the last SkeletonGraphic of the preview.
    /// OrcDefender uses "Attack_start" and Sniper "Attack_end"; EndAttackSpine then returns it to
    /// idle.
    /// </summary>
    void OnClickUnitAttackSpine()
    {
        if (_cardData.type == eUnitType.Unit)
        {
            unitSpineGraphic = _trmUnitSpine.GetComponentsInChildren<Spine.Unity.SkeletonGraphic>();
            string _spineName = "Attack";
            if (_cardData.eCard == eCard.OrcDefender)
            {
                _spineName = "Attack_start";
            }
            else if (_cardData.eCard == eCard.Sniper)
            {
                _spineName = "Attack_end";
            }
            for (int i = 0; i < unitSpineGraphic.Length; ++i)
            {

                //무기 먼저 애니메이션
                unitSpineGraphic[unitSpineGraphic.Length - 1].AnimationState.SetAnimation(0, _spineName, false);
                unitSpineGraphic[unitSpineGraphic.Length - 1].AnimationState.Complete += EndAttackSpine;

            }
        }
    }

    void NotifyToObservers()
    {
        _tabChangeObservers.ForEach((item) => { item.OnDataUpdate(_rankToggleIndex); });
    }

    /// <summary>
    /// Next-level preview: copies the shown stats, adds one level, recomputes them and shows the
    /// difference text.
    /// </summary>
    public void SetUpgradeStatInfo()
    {
        _upgradedStatInfo.CopyDataCompletely(GetProperStatInfo());
        _upgradedStatInfo.lv++;
        _upgradedStatInfo.RefreshMergeStatsUI(_bGaugeActive ? eTeamType.My : eTeamType.Enemy);

        _statInfoContainer.ShowAdditStatText();
    }

    /// <summary>
    /// Preview with pending points added to the current ability levels, e.g. level 3 plus 2 points
    /// gives 5.
    /// </summary>
    public void OnAbilUpBtnClick(int abil1Point, int abil2Point)
    {
        _upgradedStatInfo.CopyDataCompletely(GetProperStatInfo());
        _upgradedStatInfo.UserAbilLv1 = _curStatInfo.UserAbilLv1 + abil1Point;
        _upgradedStatInfo.UserAbilLv2 = _curStatInfo.UserAbilLv2 + abil2Point;
        _upgradedStatInfo.RefreshMergeStatsUI(_bGaugeActive ? eTeamType.My : eTeamType.Enemy);
    }

    public void OnAbilResetClick()
    {
        _statInfoContainer.HideAllAdditStatText();
    }


    /// <summary>
    /// In the deck canvas it advances the index and triggers that entry's callback or slot button
    /// to switch cards. Otherwise it re-inits with the next slot card, so from the general at -1 it
    /// moves to slot 0.
    /// </summary>
    public void OnClickNextCard()
    {
        if (CvsDeck.instance != null && CvsDeck.instance.GetCanvasActive())
        {
            if (_deckListHolder != null && (_equipedListHolder != null || _currentIndexOnDeck + 1 < _deckListHolder.Count))
            {
                if(_equipedListHolder == null)
                {
                    _deckListHolder[++_currentIndexOnDeck]._call();
                }
                else
                {
                    // An inactive next slot is empty, so nothing happens.
                    if (_equipedListHolder[_currentIndexOnDeck + 1].gameObject.activeInHierarchy)
                    {
                        _equipedListHolder[++_currentIndexOnDeck]._btn.onClick.Invoke();
                    }
                }
            }
        }
        else
        {
            List<int> _slotLists = MNUserData.instance.GetUserDeckData(MNUserData.instance.deck_idx).slotList;
            Init(MNUserData.instance.GetUserCardData(_slotLists[++_currentIndexOnDeck]), _disyplayDataType, _bGaugeActive);
        }
    }

    /// <summary>
    /// Mirror of OnClickNextCard. In equipped mode, stepping back from slot 0 opens the captain
    /// skill info and leaves the index at -1. Outside the deck, slot 0 goes back to the general.
    /// </summary>
    public void OnClickPrevCard()
    {
        if (CvsDeck.instance != null && CvsDeck.instance.GetCanvasActive())
        {
            if (_deckListHolder != null && (_equipedListHolder != null || _currentIndexOnDeck - 1 >= 0))
            {
                if(_equipedListHolder == null)
                {
                    _deckListHolder[--_currentIndexOnDeck]._call();
                }
                else
                {
                    if (_currentIndexOnDeck != 0)
                    {
                        _equipedListHolder[--_currentIndexOnDeck]._btn.onClick.Invoke();
                    }
                    else
                    {
                        CvsDeck.instance.OnClickCaptainSkillInfo();
                        _currentIndexOnDeck--;
                    }
                }
            }
        }
        else
        {
            UserDeckData _data = MNUserData.instance.GetUserDeckData(MNUserData.instance.deck_idx);
            if(_currentIndexOnDeck == 0)
            {
                Init(MNUserData.instance.GetUserCardData(_data.general_idx), _disyplayDataType, _bGaugeActive);
                return;
            }
            List<int> _slotLists = _data.slotList;
            Init(MNUserData.instance.GetUserCardData(_slotLists[--_currentIndexOnDeck]), _disyplayDataType, _bGaugeActive);
        }
        
    }

    /// <summary>
    /// Toggles act only when switched on; switch-off events from the group are ignored.
    /// </summary>
    public void OnValueChangedRankToggle1(bool value)
    {
        if (value == true)
        {
            OnClickRankToggle(0);
        }
    }
    public void OnValueChangedRankToggle2(bool value)
    {
        if (value == true)
        {
            OnClickRankToggle(1);
        }
    }
    public void OnValueChangedRankToggle3(bool value)
    {
        if (value == true)
        {
            OnClickRankToggle(2);
        }
    }

    public void OnValueChangedRankToggle4(bool value)
    {
        if (value == true)
        {
            OnClickRankToggle(3);
        }

    }

    /// <summary>
    /// Returns the attack animation to a looping Idle when it completes.
    /// </summary>
    void EndAttackSpine(Spine.TrackEntry trackEntry)
    {
        unitSpineGraphic[unitSpineGraphic.Length - 1].AnimationState.SetAnimation(0, "Idle", true);
    }

    private void RefreshStatText()
    {
    }

    /// <summary>
    /// Replaces the preview under heroRoot. The old child goes back to the pool under its name, and
    /// a new one is taken by "UI_" + ("Lobby_" for Magic) + card name. Scale and position are then
    /// set per type: heroRoot is mirrored at 0.75 for Generals, 1.15 for Magic, and 0.85 or, for
    /// elites, 1.25 for units.
    /// </summary>
    void CreateETCSpine(bool isElite = false)
    {
        Transform _trmHeroRoot = heroRoot.transform;

        if (_cardData != null)
        {
            string _skinpath = _cardData.type == eUnitType.Magic ? "Lobby_" : "";
            string _spineName = "UI_" + _skinpath;
            string _cardName = _cardData.eCard.ToString();
            if (_trmHeroRoot.childCount != 0)
            {
                MNObjectPool.Instance.PushToPool(_trmHeroRoot.GetChild(0).name, _trmHeroRoot.GetChild(0).gameObject, MNObjectPool.Instance.transform);
            }

            // A new preview is taken only when the root is empty after the push.
            if (_trmHeroRoot.childCount == 0)
            {
                GameObject _objSpine = MNObjectPool.Instance.PopFromPool(_spineName + _cardName);
                this.spineRoot = _objSpine;
                if (_cardData.eCard == eCard.Transmuter)
                {
                    _objSpine.GetComponent<UI_Transmuter>().Init(_rankToggleIndex + 1);
                }
                if (_objSpine != null)
                {
                    Transform _trmSpine = _objSpine.transform;
                    _trmSpine.name = _spineName + _cardName;
                    _trmSpine.SetParent(_trmHeroRoot);
                    if (_cardData.type == eUnitType.General)
                    {
                        _trmSpine.localScale = new Vector3(1, 1, 1);
                        _trmSpine.localPosition = new Vector3(150, -120, 0);
                        // E.g. this gives heroRoot a scale of (-0.75, 0.75, 0.75).
                        heroRoot.transform.localScale = spineScaleVector * 0.75f;
                    }
                    else if (_cardData.type == eUnitType.Magic)
                    {
                        _trmSpine.localScale = Vector3.one * 1.3f;
                        _trmSpine.localPosition = new Vector3(0, -10, 0);
                        heroRoot.transform.localScale = spineScaleVector * 1.15f;
                    }
                    else
                    {
                        _trmSpine.localScale = new Vector3(1, 1, 1);
                        _trmSpine.localPosition = new Vector3(0, 0, 0);
                        heroRoot.transform.localScale = spineScaleVector * (isElite? 1.25f : 0.85f);

                        // Unit previews start on a looping idle at normal speed.
                        Spine.Unity.SkeletonGraphic[] _spines = _trmSpine.GetComponentsInChildren<Spine.Unity.SkeletonGraphic>();
                        for (int i = 0; i < _spines.Length; ++i)
                        {
                            _spines[i].enabled = true;
                            _spines[i].startingAnimation = eState.Idle.ToString();
                            _spines[i].startingLoop = true;
                            _spines[i].Initialize(true);
                            _spines[i].timeScale = 1.0f;
                        }
                    }
                    _trmUnitSpine = _trmSpine;
                }
            }
        }
        else
        {
            // With no card, the old preview is only returned to the pool.
            if (_trmHeroRoot.childCount != 0)
            {
                MNObjectPool.Instance.PushToPool(_trmHeroRoot.GetChild(0).name, _trmHeroRoot.GetChild(0).gameObject, MNObjectPool.Instance.transform);
            }
        }
    }

    #region Level Up

    /// <summary>
    /// Recomputed on every Init from lock, gauge, gold and max level.
    /// </summary>
    private bool isLevelUpButtonActive;

    private bool _notEnoughGold = false;

    /// <summary>
    /// Handles the level-up press. Unsaved points come first, then a press while the button is
    /// inactive only helps with gold, then two presses confirm.
    /// </summary>
    public void OnClickLevelUp()
    {
        if (_bAbilityPointChanged)
        {
            // The grow container is reset before the retry so pending points do not carry into the
            // level-up.
            PopupSave(() => {
                _skillGrowContainer.ResetContainer();
                OnClickLevelUp();
            });
            return;
        }

        if (isLevelUpButtonActive == false)
        {
            // Inactive only for lack of gold opens the charge popup; other reasons do nothing.
            if(_notEnoughGold)
            {
                var _popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
                _popup.Init(10502);
            }
            return;
        }

        if(false == _btnLvUpComponent._bIsConfirmMode)
        {
            // The first press only previews next-level stats.
            _btnLvUpComponent.StartConfirmMode();
            SetUpgradeStatInfo();
            return;
        }
        else
        {
            _btnLvUpComponent.StopConfirmMode(true);
            // The callback advances the tutorial and refreshes the stage deck list when that
            // canvas is active; the request is queued and then sent by
            // SendFirstPacketInProtocolQueue.
            MNNetwork.instance.Protocol_game_card_levelUp_Req(_userCardData, () => {
                LevelUpTuto();

                if (CvsStageInfo.instance != null && CvsStageInfo.instance.gameObject.activeSelf)
                {
                    CvsStageInfo.instance.RefreshMyDeckList();
                }
            });
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    #endregion
    /// <summary>
    /// Color and text come from offsets on rank, e.g. rank 2 uses ColorType value 5 and text key
    /// 210.
    /// </summary>
    public string GetColoredRateString(int rank)
    {
        return string.Format("<color={0}>{1}</color>", MNColor.instance.GetColorHexCode((ColorType)rank + 3), MNSpecData.instance.GetText(209 + rank - 1));
    }

    /// <summary>
    /// Refresh after a card changes: effect and sound, observer upgrade hooks, then Init with the
    /// stored mode and callbacks, which keeps the current tab for the same card. It also plays the
    /// attack and updates the deck canvas.
    /// </summary>
    public void UpdateCardInfo(UserCardData userCardData, bool showLvUpEff = true)
    {
        if(showLvUpEff)
        {
            CreateLvUpEffect();
            MGSound.instance.PlaySingleEff("tws_sfx_lobby_card_levelup");
        }
        
        _tabChangeObservers.ForEach((item) => { item.OnCardUpgrade(); });
        Init(userCardData, _disyplayDataType, _bGaugeActive, _useCardCallback, _removeCardCallback);
        OnClickUnitAttackSpine();
        if(CvsDeck.instance)
        {
            CvsDeck.instance.UpdateCardInfo(userCardData);
        }
    }

    public void LevelUpTuto()
    {
        // Acts only at tutorial step 6: it moves to step 7, sends it, shows the level-up effect
        // and logs the tutorial event.
        if (MNUserData.instance.tutorial_step == 6)
        {
            MNUserData.instance.tutorial_step = 7;
            MNNetwork.instance.Protocol_New_game_set_tutorial_Req(MNUserData.instance.tutorial_step);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
            TutorialManager.instance.SetLevelUpEffect(_btnAdd.transform.localPosition);
                MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("07-2. Tutorial: 5-2 Levelup", 16);
        }
    }

    /// <summary>
    /// Opens the save popup. The callback is added only when none is registered, so a second
    /// request while one is pending is dropped; logs an error if the canvas is another type.
    /// </summary>
    private void PopupSave(Action popupCloseCB)
    {
        var cvs = MNUI.instance.OnActiveCanvas(eCanavs.PopupCardAbilitySave);
        PopupCardAbilitySave _popupSave = cvs as PopupCardAbilitySave;
        if (_popupSave == null)
        {
            MNAppEvent.LogError("Popup Error: " + cvs.name);
            return;
        }
        if(_popupSave.onCloseDelegate == null)
        {
            _popupSave.onCloseDelegate += popupCloseCB;
        }
    }

    /// <summary>
    /// Saves the pending points through the grow container, then closes the save popup if one
    /// exists.
    /// </summary>
    public void SaveAbility()
    {
        _skillGrowContainer.OnClickSave();
        if(PopupCardAbilitySave.instance != null)
        {
            PopupCardAbilitySave.instance.OnClose();
        }
    }

    void OnEndConfirmMode()
    {
        _statInfoContainer.HideAllAdditStatText();
    }

    /// <summary>
    /// Generals show their tower stats; every other type shows _curStatInfo.
    /// </summary>
    CardBasic GetProperStatInfo()
    {
        if(_cardData.type == eUnitType.General)
        {
            return _curStatTowerInfo;
        }

        return _curStatInfo;
    }
}
