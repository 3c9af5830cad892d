/*
 * Drives the battle screen's UI. It holds the player's card hand and, in the arena, the enemy's
 * hand, turns presses, drags and drops into summons and merges, and keeps the wonder-card,
 * hero-skill, tower and elite gauges in step with MNBattle. OnEnable binds the mode-specific hand,
 * slot and next-card objects into the shared fields. StartGame then calls ResetUI, which empties
 * the hand, sizes the map and sets the camera zoom. Cards enter through OnDrawCard and CreateCard
 * and leave through OnUseCard, which summons via CreateChar, or through Merge. RefreshSlot keeps
 * each card in the slot whose index matches its place in the hand list.
 */
using DG.Tweening;
using MoreMountains.NiceVibrations;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CvsBattle : FullScreen, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerDownHandler
{
    /// <summary>
    /// When true, the auto-merge button image is shown; OnClickAuto flips it and runs
    /// UpdateAutoMerge straight away. OnClickHeroSkill turns it off only for the length of the
    /// hero-skill call.
    /// </summary>
    public bool autoMerge;

    public bool autoSummon;

    /// <summary>
    /// Set in Awake before base.Awake runs; RefreshHeroSkillPoint and the bottom-area hit tests
    /// read it instead of this.
    /// </summary>
    public static CvsBattle instance;

    /// <summary>
    /// World-space area built in MapSizeSetting from the two base positions; IsContainedInMap tests
    /// points against it.
    /// </summary>
    private Rect _battlegroundRect;

    public DOTweenAnimation _myHpAni;

    public DOTweenAnimation _enemyHpAni;
    
    /// <summary>
    /// _cardListRT holds the player's current hand in slot order. IngameUISetting replaces it with
    /// either the adventure list or the arena list, so any code using _cardListRT works on
    /// whichever list is bound.
    /// </summary>
    [HeaderAttribute("-------Data 관련-------")]
    
    public List<RectTransform> _cardListRT = new List<RectTransform>();

    public List<RectTransform> _cardListEnemyRT = new List<RectTransform>();

    public List<RectTransform> _cardListArenaMyRT = new List<RectTransform>();

    public List<RectTransform> _cardListAdventureRT = new List<RectTransform>();

    public CardData _selectCardData;

    public RectTransform _rtSelectCard;

    /// <summary>
    /// World position under the pointer during a drag of a card with a summon range, refreshed
    /// again at the drop point in OnEndDrag.
    /// </summary>
    public Vector2 _rangeSummonPos = new Vector2();

    /// <summary>
    /// Preview units spawned while a ranged card is dragged over the field; ClearSelectDraging
    /// returns them to the pool by card name.
    /// </summary>
    public List<CharCharacter> _dragSelectChar = new List<CharCharacter>();
    
    /// <summary>
    /// _slotList is rebound like _cardListRT. Slot i holds hand card i, and CreateCard needs at
    /// least eight entries because it reads slotList[count] for counts up to 7 and slotList[7].
    /// </summary>
    [HeaderAttribute("-------카드, 슬롯 관련-------")]
    
    public List<UICardSlot> _slotList = new List<UICardSlot>();

    public List<UICardSlot> _slotListEnemy = new List<UICardSlot>();

    public List<UICardSlot> _slotListArenaMy = new List<UICardSlot>();

    public List<UICardSlot> _slotListAdventureMy = new List<UICardSlot>();

    /// <summary>
    /// The player's wonder-card point pool. WildPointUp caps it at WILD_MAX_POINT, and a wild merge
    /// spends WILD_MAX_POINT / MAX_WILD_CARD from it.
    /// </summary>
    public float _wildPoint = 0;

    public float _wildPointEnemy = 0;

    /// <summary>
    /// Compared against MNSpecData.instance._heroSkillCool; the hero skill can fire once this
    /// reaches that value.
    /// </summary>
    public float _heroSkillPoint = 0;

    private UICard _rangeSummonCard = null;

    /// <summary>
    /// 0 means normal speed and 1 means fast; saved to PlayerPrefs by RefreshGameSpeedUI and read
    /// back in OnEnable.
    /// </summary>
    public int _gameSpeed = 0;
    
    [Header("-------스킬 버튼 관련-------")]
    
    public GameObject _goHeroEffect;

    public Image _imgHeroSkillGauge;

    public Image _imgHeroSkillWhite;

    public Button _btnHeroSkill;

    public Transform _heroSkillEffecLine;

    public Sprite[] _sprHeroSkill;

    public Sprite[] _sprEnemyHeroSkill;

    public GameObject _goPlayHeroSkill;

    /// <summary>원더카드 스톤이미지</summary>
    public Image _imgWonderStone;

    public Image _imgWildEffGauge;

    public Image _imgWildCardEnemy;

    /// <summary>원더카드 아레나용 </summary>
    public Image _imgWildArenaMy;

    public Transform _tsWonderStonLineEffect;

    public Text _wildcardtxt;

    public RectTransform _rtBottomArea;

    public Image _imgCoolTime;

    public Image _imgArenaCoolTime;

    public Image _imgAdventureCoolTime;

    public Transform _tsWildZone;

    public Transform _tsCardSlot;

    public Transform _tsCardSlotEnemy;

    public Transform _tsCardSlotArena;

    public Transform _tsCardSlotAdventure;
    
    public UICard _nextCard;

    public UICard _nextCardEnemy;

    public UICard _nextCardArenaMy;

    public UICard _nextCardAdventure;

    public GameObject _goFxWildMax;

    public UICard _wildCard;

    public UICard _wildCardEnemy;

    /// <summary>
    /// Sorting order of this screen's Canvas, taken in Awake when one exists; the wild card's
    /// canvas is placed one above it.
    /// </summary>
    protected int _orderInLayer = 19;

    public Canvas _wildCardCanvas;
    
    public GameObject[] _goTutoWilCardImg;

    public GameObject[] _goTutoSkillImg;
    
    [HeaderAttribute("-------기타 UI 관련------")]
    
    public Button _btnClose;
    [HeaderAttribute("-------기타 UI 관련------")]
    public Button _btnGameSpeed;
    [HeaderAttribute("-------기타 UI 관련------")]
    public Button _btnZoom;
    [HeaderAttribute("-------기타 UI 관련------")]
    public Button _btnAuto;

    public Text _txtTime;

    public Text _txtMyHp;

    public Text _txtEnemyHp;

    public Text _txtGameSpeed;

    public GameObject _goTouchLock;

    public GameObject _zoomIn;

    public GameObject _zoomOut;

    public GameObject[] _goFinishList;

    public GameObject _goFinishCam;

    [Header("-------배경 스크롤 관련-------")]
    public Camera _camInGame;

    public RectTransform[] _rtScrollContent;

    public ScrollRect _mapScrollRect;

    public Text _txtWaveCnt;

    public Text _txtEnemyGauge;

    public GameObject _goEnemyGauge;

    public UISimpleAlert _warningAlert;

    public Slider _sldMyTower;

    public Slider _sldEnemyTower;

    public Slider _sldEnemyGauge;

    public Slider _sldMiddleGauge;

    public Slider _sldMyTowerFx;

    public Slider _sldEnemyTowerFx;

    public Image _imgBtnAuto;

    public Image _imgBtnSpeed;

    public Image _imgBtnZoom;

    public Image _imgMyGenaral;

    public Image _imgEnemyGenaral;

    public Image _imgMyGenaralBg;

    public Image _imgEnemyGenaralBg;

    public Image _imgEnemySkillIcon;

    public GameObject _imgBtnPause;

    public GameObject[] _goElteList;

    public GameObject[] _goNomalList;

    public GameObject _goEnemyGenaral;

    public GameObject _goMyGenaralBg;

    public Transform _tsElteIcon;

    public Transform _tsElteStarIcon;

    public GameObject _goElteStarIcon;

    public GameObject _goElteStarEff;

    public RectTransform _rtMiddleGauge;

    public GameObject _goWildMaxEff;

    public GameObject _goMaptool;

    [SerializeField]
    private GameObject[] _arenaUiList;

    public Image _imgArenaEnemyHeroSkill;

    public Image _imgArenaMyHeroSkill;

    public Image _imgArenaEnemyHeroBg;

    public Image _imgArenaMyHeroBg;

    public GameObject _goArenaUI;

    public GameObject[] _goAdventureUiList;

    public Transform _tsArenaZoom;

    public Transform _tsArenaSpeed;

    public Transform _tsAdvenureZoom;

    public Transform _tsAdventureSpeed;

    public Text _txtMyHpPercent;

    public Text _txtEnemyHpPercent;

    /// <summary>
    /// Set by OnDrag and cleared on pointer down and end drag; OnPointerClick uses it to tell a tap
    /// from a drag.
    /// </summary>
    private bool _drag;

    /// <summary>
    /// Latches MergeGuide(true) so the highlight runs once per drag instead of on every drag event,
    /// until MergeGuide(false) clears it.
    /// </summary>
    private bool checkMergeGuide;

    /// <summary>
    /// The zoom pref holds 0 when zoomed in and 1 when zoomed out. The second check reads the pref
    /// before the zoom tween's OnComplete writes the new value, so it still sees the old state. For
    /// example, zooming in from 1 leaves _zoomOut shown, which is the same pairing
    /// InitCameraZoomSetting uses for the zoomed-in state.
    /// </summary>
    public void OnClickZoom()
    {
        if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString()) == 1)
        {
            ZoomIn();
        }
        else
        {
            ZoomOut();
        }
        if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString()) == 0)
        {
            this._zoomOut.SetActive(false);
            this._zoomIn.SetActive(true);
        }
        else
        {
            this._zoomOut.SetActive(true);
            this._zoomIn.SetActive(false);
        }
    }

    /// <summary>
    /// Tweens the orthographic size to the small-map view, running on unscaled time because of
    /// SetUpdate(true). It only records zoom state 0 once the 0.4 s tween completes. It also
    /// re-enables map scrolling, since ZoomOut disables it.
    /// </summary>
    public void ZoomIn()
    {
        // On tablets the camera is raised to y 170 for the zoomed-in view; IngameUISetting uses
        // the same value when it places the camera at start.
        if (Util.IsTablet())
        {
            this._camInGame.transform.DOLocalMoveY(170f, 0.4f, false);
        }
        DOTween.To(() => this._camInGame.orthographicSize, delegate(float x)
        {
            this._camInGame.orthographicSize = x;
        }, Util.GetCameraSize(GlobalNew.SMALL_MAP_SIZE + GlobalNew.BASE_BACK_AREA), 0.4f).SetUpdate(true).OnComplete(delegate
        {
            PlayerPrefEx.setInt(eLocalData.InGameZoom.ToString(), 0);
        });
        this._camInGame.transform.localPosition = new Vector2(0f, this._camInGame.transform.localPosition.y);
        this._mapScrollRect.enabled = true;
        this._imgBtnZoom.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fits the whole map into view: the stage map size, or the fixed arena size in PvP, plus the
    /// back area and 400 extra units. The scroll contents and the camera are slid back to x 0, and
    /// scrolling is disabled so the view stays framed.
    /// </summary>
    public void ZoomOut()
    {
        if (Util.IsTablet())
        {
            this._camInGame.transform.DOLocalMoveY(300f, 0.4f, false);
        }
        float mapSize = 0f;
        mapSize = MNBattle.instance._stageData.specStageData.mapSize;
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            mapSize = GameUtils.PVP_MAP_SIZE;
        }
        for (int i = 0; i < this._rtScrollContent.Length; i++)
        {
            this._rtScrollContent[i].DOLocalMoveX(0f, 0.3f, false).SetUpdate(true);
        }
        DOTween.To(() => this._camInGame.orthographicSize, delegate(float x)
        {
            this._camInGame.orthographicSize = x;
        }, Util.GetCameraSize(mapSize + GlobalNew.BASE_BACK_AREA + 400f), 0.4f).SetUpdate(true).OnComplete(delegate
        {
            PlayerPrefEx.setInt(eLocalData.InGameZoom.ToString(), 1);
        });
        // The parallax layers are refreshed on every tween step so they follow the camera while it
        // slides back to the centre.
        this._camInGame.transform.DOMoveX(0f, 0.3f, false).SetUpdate(true).OnUpdate(delegate
        {
            OrthoParallax.instance.MapUpdate();
        });
        this._mapScrollRect.enabled = false;
        this._imgBtnZoom.gameObject.SetActive(true);
    }

    /// <summary>
    /// IngameUISetting must run first because it rebinds _nextCard, _cardListRT, _slotList and the
    /// cooldown image that the rest of setup and play use.
    /// </summary>
    private void OnEnable()
    {
        this.IngameUISetting();
        this.ModeUiSetting();
        this._enemyHpAni.autoKill = false;
        this._myHpAni.autoKill = false;
        this._myHpAni.DORestart(false);
        this._enemyHpAni.DORestart(false);
        this._gameSpeed = PlayerPrefEx.getInt(eLocalData.InGameSpeed.ToString(), 0);
        this.RefreshGameSpeedUI();
        this._wildCard.OnActiveWildCard(false);
        this._sldMiddleGauge.value = 0f;
        this._sldEnemyGauge.value = 0f;
        this._sldMyTowerFx.value = 1f;
        this._sldEnemyTowerFx.value = 1f;
        this._sldEnemyTower.value = 1f;
        this._sldMyTower.value = 1f;
        this._wildPoint = 0f;
        this._wildPointEnemy = 0f;
        this._imgBtnAuto.gameObject.SetActive(this.autoMerge);
        this._goEnemyGenaral.SetActive(false);
        this._goEnemyGauge.SetActive(false);
        this._wildCard._transform.position = this._tsWildZone.position;
        this.current_Wild_card = 0f;
        this.current_Wild_cardEnemy = 0f;
        // Wonder-card capacity is 1 plus the attribute bonus. Worked example: option value 100,
        // point reduction 10 and bonus 1 give MAX_WILD_CARD 2 and WILD_MAX_POINT (100 − 10) × 2 =
        // 180, so each stored card costs 90 points. The reduction is computed while WILD_MAX_POINT
        // still holds the raw option value. int.Parse throws if the option text is not an integer.
        this.MAX_WILD_CARD = 1f + StatsAttribute.WonderCard_Add();
        UnityEngine.Debug.Log("Wild Card :" + this.MAX_WILD_CARD);
        this.WILD_MAX_POINT = (float)int.Parse(MNSpecData.instance.GetOption(eOptionType.WCard).option_value);
        this.WILD_MAX_POINT = (this.WILD_MAX_POINT - StatsAttribute.WonderCard_Need_PointDown_AttributeLoad(this.WILD_MAX_POINT)) * this.MAX_WILD_CARD;
        this._wildcardtxt.text = string.Format("{0}/{1}", this.current_Wild_card, (int)this.MAX_WILD_CARD);
    }

    /// <summary>어드벤쳐, 아레나 모드에 따른 ui 셋팅</summary>
    public void ModeUiSetting()
    {
        // Arena-only objects are shown only when the game type is PvP.
        for (int i = 0; i < this._arenaUiList.Length; i++)
        {
            this._arenaUiList[i].SetActive(MNUserData.instance.InGameType == eInGameType.PvP);
        }
    }

    /// <summary>
    /// The finish-effect camera is set to the zoomed-in size once here. If this object has no
    /// Canvas, _orderInLayer keeps its default of 19.
    /// </summary>
    public override void Awake()
    {
        instance = this;
        base.Awake();
        this._btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickBackKey));
        this._btnZoom.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickZoom));
        this._btnGameSpeed.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickGameSpeed));
        this._btnHeroSkill.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickHeroSkill));
        float cameraSize = Util.GetCameraSize(GlobalNew.SMALL_MAP_SIZE + GlobalNew.BASE_BACK_AREA);

        this._goFinishCam.GetComponent<Camera>().orthographicSize = cameraSize;
        Canvas canvas = base.gameObject.GetComponent<Canvas>();
        if (null != canvas)
        {
            this._orderInLayer = canvas.sortingOrder;
        }
        Canvas wildCardCanvas = this._wildCard.GetComponent<Canvas>();
        if (null != wildCardCanvas)
        {
            this._wildCardCanvas = wildCardCanvas;
        }
    }

    /// <summary>
    /// Finds the hero-skill sprite by the name pattern "Skill_" plus the general's card enum and
    /// uses it for both the gauge and its white overlay. In modeIdx 2 the enemy icon comes from the
    /// first enemyInfoList entry with an "_s" suffix. If no sprite name matches, the images keep
    /// their current sprites.
    /// </summary>
    public void SetHeroSkillImage()
    {
        for (int i = 0; i < this._sprHeroSkill.Length; i++)
        {
            int cardIdx = MNUserData.instance.GetUserDeckData().general_idx;
            if (this._sprHeroSkill[i].name == "Skill_" + MNSpecData.instance.GetCardData(cardIdx).eCard.ToString())
            {
                this._imgHeroSkillGauge.sprite = this._sprHeroSkill[i];
                this._imgHeroSkillWhite.sprite = this._sprHeroSkill[i];
                break;
            }
        }
        if (MNBattle.instance._stageData.specStageData.modeIdx == 2)
        {
            for (int i = 0; i < this._sprEnemyHeroSkill.Length; i++)
            {
                eCard heroType = MNBattle.instance._stageData.specStageData.enemyInfoList[0].cardType;
                if (this._sprEnemyHeroSkill[i].name == "Skill_" + heroType.ToString() + "_s")
                {
                    this._imgEnemySkillIcon.sprite = this._sprEnemyHeroSkill[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 셋팅이 다 끝나면 실행
    /// </summary>
    public bool StartGame(bool gameContinue = false)
    {
        // Unlocks touch and shows the hero-skill button. The timer starts from the battle's own
        // stage time in PvP or test mode, and from the stage's StarTime otherwise.
        this._warningAlert.gameObject.SetActive(false);
        this._btnHeroSkill.gameObject.SetActive(true);
        this._goTouchLock.SetActive(false);
        MNBattle.instance.SetTutorial();
        if (MNUserData.instance.InGameType == eInGameType.PvP || MNBattle.instance.TEST_MODE)
        {
            this._txtTime.text = Util.GetReplaceTime3(MNBattle.instance._stageTime);
        }
        else
        {
            this._txtTime.text = Util.GetReplaceTime3(MNSpecData.instance._stageData.StarTime);
        }
        //GameStart
        if (!gameContinue)
        {
            this.ResetUI();
            this.ShowSkillFinish(eCard.None);
        }
        else
        {
            // A continued game keeps its hand, so only the elite star marker is re-placed and
            // every hand card's cooldown cover is cleared.
            this.RefreshElteStarIcon();
            // 쿨타임 해제
            for (int i = 0; i < this._cardListRT.Count; i++)
            {
                this._cardListRT[i].GetComponent<UICard>()._imgCoolTime.fillAmount = 0;
            }
        }

        // 아레나 vs AI모드에서 선택시 속도 조절
        if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
        {
            // This runs after OnEnable has applied the saved speed, so in AI test mode the chosen
            // time scale replaces it.
            Time.timeScale = (float)MNUserData.instance._aiTimeScale;
        }

        // Keeps the wild card drawn one sorting order above this canvas; ClearSelectCard restores
        // the same value after a drag.
        if (null != _wildCardCanvas)
        {
            this._wildCardCanvas.sortingOrder = this._orderInLayer + 1;
        }
        return true;
    }

    public void OnTimeUiUpdate(float time)
    {
        this._txtTime.text = Util.GetReplaceTime3((int)time);
    }

    /// <summary>
    /// Reads the hero's SkPer3 value, truncated to an int, as the cooldown. It returns 0 when there
    /// is no hero data for the card.
    /// </summary>
    private int GetHeroSkillCool(eCard eCard)
    {
        if (Util.GetStrongToHeroData(eCard) != null)
        {
            return (int)Util.GetStrongToHeroData(eCard).SkPer3;
        }
        return 0;
    }

    /// <summary>
    /// UI 전부 리셋
    /// </summary>
    public void ResetUI()
    {
        this.RefreshElteStarIcon();
        this._nextCard._cardData = null;
        this._nextCardEnemy._cardData = null;
        this._goFxWildMax.SetActive(false);
        this._goHeroEffect.SetActive(false);
        this._mapScrollRect.enabled = true;
        // The hero-skill cost is the hero's base value minus the attribute reduction. For example,
        // 30 − 5 gives 25 points needed before the button lights up.
        MNSpecData.instance._heroSkillCool = this.GetHeroSkillCool(MNBattle.instance._myBaseChar._myStats.eCard) - (int)StatsAttribute.Boss_CoolDown_AttributeLoad();
        // The last battle's hand went back to the pool with MNBattle.End's AllPushObject. A
        // deferred Destroy left those cards alive, and pooled, for the rest of the frame, so the
        // first draw (in this same frame) took one of them and the hand kept a destroyed card.
        for (int i = 0; i < this._cardListRT.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(this._cardListRT[i].gameObject);
        }
        this._cardListRT.Clear();
        for (int i = 0; i < this._cardListEnemyRT.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(this._cardListEnemyRT[i].gameObject);
        }
        this._cardListEnemyRT.Clear();
        // Slots are marked empty here because their cards were destroyed above; RefreshSlot and
        // CreateCard refill them in hand order.
        for (int i = 0; i < this._slotList.Count; i++)
        {
            this._slotList[i]._have = false;
            this._slotList[i]._uiCard = null;
        }
        this._heroSkillPoint = 0;
        this.RefreshHeroSkillPoint();
        this._rtSelectCard = null;
        this._goHeroEffect.SetActive(false);
        this._goPlayHeroSkill.SetActive(false);
        this.SetHeroSkillImage();
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            this.MapSizeSetting(GameUtils.PVP_MAP_SIZE);
        }
        else
        {
            this.MapSizeSetting(MNBattle.instance._stageData.specStageData.mapSize);
        }
        // The camera is first snapped to the zoomed-in size and then InitCameraZoomSetting tweens
        // it to the saved zoom state, so the saved preference always starts from a known size.
        this.CameraSizeUpdate();
        this.InitCameraZoomSetting();
        this.RefreshWildPoint(false, eTeamType.My);
        this.RefreshWildPoint(false, eTeamType.Enemy);
    }

    /// <summary>
    /// Applies the saved zoom state with the same button pairing OnClickZoom produces: zoomed in
    /// (0) shows _zoomOut, and zoomed out (1) shows _zoomIn.
    /// </summary>
    private void InitCameraZoomSetting()
    {
        if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString()) == 0)
        {
            this._zoomOut.SetActive(true);
            this._zoomIn.SetActive(false);
            this.ZoomIn();
        }
        else
        {
            this._zoomOut.SetActive(false);
            this._zoomIn.SetActive(true);
            this.ZoomOut();
        }
    }

    public void CameraSizeUpdate()
    {
        float cameraSize = 0f;
        cameraSize = Util.GetCameraSize(GlobalNew.SMALL_MAP_SIZE + GlobalNew.BASE_BACK_AREA);
        this._camInGame.orthographicSize = cameraSize;
    }

    /// <summary>
    /// 웨이브 알람 메세지
    /// </summary>
    public void OnWaveAleart()
    {
        this._warningAlert._txtDesc.text = MNSpecData.instance.GetText(132);
        this._warningAlert.Init(1180f);
        MGSound.instance.PlaySingleEff("tws_sfx_ingame_wave_notice", 1f, false);
    }

    /// <summary>
    /// Every scroll content is widened to the raw map size. scrollOffset is half of the part wider
    /// than this canvas. For example, a 2000-wide map on a 1080-wide canvas gives an offset of 460,
    /// so content 1 starts at x −460.
    /// </summary>
    public void MapSizeSetting(float mapSize)
    {
        float baseMapSize = mapSize;
        mapSize = Util.GetScrollMapSize(mapSize);
        for (int i = 0; i < this._rtScrollContent.Length; i++)
        {
            this._rtScrollContent[i].sizeDelta = new Vector2(baseMapSize + 0f, this._rtScrollContent[i].sizeDelta.y);
        }
        float scrollOffset = (this._rtScrollContent[0].sizeDelta.x - base.GetComponent<RectTransform>().sizeDelta.x) / 2f;
        this._rtScrollContent[1].localPosition = new Vector2(-scrollOffset, this._rtScrollContent[1].localPosition.y);
        this._btnZoom.gameObject.SetActive(true);
        this._camInGame.transform.localPosition = new Vector2(0f, this._camInGame.transform.localPosition.y);
        OrthoParallax.instance.Init();
        // The battleground runs from 10 units behind the player's base to 10 units past the
        // enemy's base on x, and from −3 to 12 on y.
        this._battlegroundRect = default(Rect);
        this._battlegroundRect.xMin = MNBattle.instance._myBaseChar.transform.position.x - 10;
        this._battlegroundRect.xMax = MNBattle.instance._enemyBaseChar.transform.position.x + 10;
        this._battlegroundRect.yMin = -3;
        this._battlegroundRect.yMax = 12;
        // Outside the arena and only when zoomed in, touch is locked while content 1 pans from
        // −offset to +offset. The pan takes 0.8 s after a 0.4 s delay, and the lock is released
        // when it completes.
        if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString()) == 0 && MNUserData.instance.InGameType != eInGameType.PvP)
        {
            this._goTouchLock.SetActive(true);
            this._rtScrollContent[1].DOLocalMoveX(scrollOffset, 0.8f, false).SetDelay(0.4f).OnComplete(delegate
            {
                this._goTouchLock.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Total wonder-card points that can be stored for all cards; set in OnEnable as the per-card
    /// cost times MAX_WILD_CARD.
    /// </summary>
    public float WILD_MAX_POINT;

    /// <summary>
    /// Number of wonder cards that can be stored, at least 1; WILD_MAX_POINT / MAX_WILD_CARD is the
    /// cost of one card.
    /// </summary>
    public float MAX_WILD_CARD;

    /// <summary>
    /// Count of wonder cards the player has ready. WildPointUp raises it, Merge lowers it, and it
    /// is shown as "ready/max".
    /// </summary>
    public float current_Wild_card;

    public float current_Wild_cardEnemy;

    /// <summary>
    /// 인게임 타입 별 ui 셋팅
    /// </summary>
    public void IngameUISetting()
    {
        // A challenge round plays as an adventure stage does: every mode but the arena takes the
        // adventure hand and UI.
        for (int i = 0; i < this._goAdventureUiList.Length; i++)
        {
            this._goAdventureUiList[i].SetActive(MNUserData.instance.InGameType != eInGameType.PvP);
        }
        this._goArenaUI.SetActive(MNUserData.instance.InGameType == eInGameType.PvP);
        if (MNUserData.instance.InGameType != eInGameType.PvP)
        {
            this._nextCard = this._nextCardAdventure;
            this._cardListRT = this._cardListAdventureRT;
            this._slotList = this._slotListAdventureMy;
            this._tsCardSlot = this._tsCardSlotAdventure;
            // The cooldown image is rebound per mode along with the hand, like the other shared
            // fields.
            this._imgCoolTime = this._imgAdventureCoolTime;
            this._btnGameSpeed.transform.position = this._tsAdventureSpeed.position;
            this._btnZoom.transform.position = this._tsAdvenureZoom.position;
        }
        else if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            this._nextCard = this._nextCardArenaMy;
            this._cardListRT = this._cardListArenaMyRT;
            this._slotList = this._slotListArenaMy;
            this._tsCardSlot = this._tsCardSlotArena;
            this._imgCoolTime = this._imgArenaCoolTime;
            this._btnGameSpeed.transform.position = this._tsArenaSpeed.position;
            this._btnZoom.transform.position = this._tsArenaZoom.position;
            this._imgArenaMyHeroSkill.fillAmount = 0f;
            this._imgArenaEnemyHeroSkill.fillAmount = 0f;
            this._imgWildArenaMy.fillAmount = 0f;
            this._imgWildCardEnemy.fillAmount = 0f;
            // Both generals' icons come from the same sprite array, matched by the name "Skill_"
            // plus the card enum. Unlike SetHeroSkillImage, the loop does not stop at the first
            // match, so both lookups can succeed in one pass.
            for (int i = 0; i < this._sprHeroSkill.Length; i++)
            {
                int myIdx = MNUserData.instance.GetUserDeckData().general_idx;
                int enemyIdx = MNUserData.instance._arenaUserData.generalIdx;
                if (this._sprHeroSkill[i].name == "Skill_" + MNSpecData.instance.GetCardData(myIdx).eCard.ToString())
                {
                    this._imgArenaMyHeroSkill.sprite = this._sprHeroSkill[i];
                    this._imgArenaMyHeroBg.sprite = this._sprHeroSkill[i];
                }
                if (this._sprHeroSkill[i].name == "Skill_" + MNSpecData.instance.GetCardData(enemyIdx).eCard.ToString())
                {
                    this._imgArenaEnemyHeroSkill.sprite = this._sprHeroSkill[i];
                    this._imgArenaEnemyHeroBg.sprite = this._sprHeroSkill[i];
                }
            }
        }
        // The camera height matches the zoom tweens: y 170 when zoomed in (0) and y 300 when
        // zoomed out.
        if (Util.IsTablet())
        {
            if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString()) == 0)
            {
                Vector3 localPosition = this._camInGame.transform.localPosition;
                localPosition.y = 170f;
                this._camInGame.transform.localPosition = localPosition;
            }
            else
            {
                Vector3 localPosition = this._camInGame.transform.localPosition;
                localPosition.y = 300f;
                this._camInGame.transform.localPosition = localPosition;
            }
        }
    }

    /// <summary>
    /// Once the player's front plus StarValue reaches past the enemy base x, the star marker is
    /// swapped for its effect. The activeSelf check skips the swap when it has already happened.
    /// </summary>
    private void UpdateElteStarCheck()
    {
        if (MNBattle.instance._myBaseChar._centerPos.position.x + MNBattle.instance._stageData.StarValue > MNBattle.instance._enemyBaseChar._transform.position.x)
        {
            if (this._goElteStarIcon.activeSelf || !this._goElteStarEff.activeSelf)
            {
                this._goElteStarIcon.SetActive(false);
                this._goElteStarEff.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Only runs for modeIdx 4. It maps a world x onto the middle gauge. Worked example: mapSize
    /// 1000 gives 10, player centre −8 and StarValue 4 give starPos −14, offset 6 and ratio 1 −
    /// 6/20 = 0.7. On a 400-wide gauge the star sits at x −280.
    /// </summary>
    public void RefreshElteStarIcon()
    {
        if (MNBattle.instance != null && MNBattle.instance._stageData.specStageData.modeIdx != 4)
        {
            return;
        }
        this._goElteStarIcon.SetActive(true);
        this._goElteStarEff.SetActive(false);
        float halfMapSize = MNBattle.instance._stageData.specStageData.mapSize * 0.01f;
        float gaugeWidth = this._rtMiddleGauge.sizeDelta.x;
        float starPos = MNBattle.instance._myBaseChar._centerPos.position.x + MNBattle.instance._stageData.StarValue - halfMapSize;
        float offset = halfMapSize * 2f + starPos;
        float ratio = 1f - offset / (halfMapSize * 2f);
        this._tsElteStarIcon.localPosition = new Vector2(-(gaugeWidth * ratio), this._tsElteStarIcon.localPosition.y);
    }
    
    /// <summary>
    /// Uses the same mapping as RefreshElteStarIcon but with the enemy base's x, then checks
    /// whether the star threshold has been passed.
    /// </summary>
    public void UpdateElteIconMove()
    {
        if (MNBattle.instance._stageData.specStageData.modeIdx != 4)
        {
            return;
        }
        float halfMapSize = MNBattle.instance._stageData.specStageData.mapSize * 0.01f;
        float gaugeWidth = this._rtMiddleGauge.sizeDelta.x;
        float eltePos = MNBattle.instance._enemyBaseChar._transform.position.x - halfMapSize;
        float offset = halfMapSize * 2f + eltePos;
        float ratio = 1f - offset / (halfMapSize * 2f);
        this._tsElteIcon.localPosition = new Vector2(-(gaugeWidth * ratio), this._tsElteIcon.localPosition.y);
        this.UpdateElteStarCheck();
    }

    /// <summary>
    /// Picks the enemy portrait by mode: the arena opponent's general in PvP, the first enemy in
    /// modeIdx 2, or the elite in modeIdx 4. Any other mode hides the portrait and widens both
    /// enemy tower bars to 380; when a portrait is shown they are 280 wide.
    /// </summary>
    public void GenaralUISetting()
    {
        CardBasic cardData = MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().general_idx);
        this._imgMyGenaral.sprite = MNRes.instance.GetThumSprite(cardData.eCard.ToString());
        this._imgMyGenaralBg.sprite = MNRes.instance.GetRateBgSprite(cardData.rank - 1);
        this._goEnemyGenaral.SetActive(true);
        CardBasic cardBasic = null;
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            cardBasic = MNSpecData.instance.GetCardData(MNUserData.instance._arenaUserData.generalIdx);
            this._imgEnemyGenaral.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString());
        }
        else if (MNBattle.instance._stageData.specStageData.modeIdx == 2)
        {
            cardBasic = MNSpecData.instance.GetCardData(MNBattle.instance._stageData.specStageData.enemyInfoList[0].cardType);
            this._imgEnemyGenaral.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString());
        }
        else if (MNBattle.instance._stageData.specStageData.modeIdx == 4)
        {
            // An elite idx of 0 is replaced with 3 and written back into the stage data, so later
            // reads see 3 too.
            if (MNBattle.instance._stageData.specStageData.eliteData.idx == 0)
            {
                MNBattle.instance._stageData.specStageData.eliteData.idx = 3;
            }
            cardBasic = MNSpecData.instance.GetCardData(MNBattle.instance._stageData.specStageData.eliteData.idx);
            // The elite thumbnail name gets "_0" plus star − 1, so a 2-star elite uses the suffix
            // "_01".
            this._imgEnemyGenaral.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString() + "_0" + (MNBattle.instance._stageData.specStageData.eliteData.star - 1));
        }
        else
        {
            this._goEnemyGenaral.SetActive(false);
            this._sldEnemyTower.GetComponent<RectTransform>().sizeDelta = new Vector2(380, this._sldEnemyTower.GetComponent<RectTransform>().sizeDelta.y);
            this._sldEnemyTowerFx.GetComponent<RectTransform>().sizeDelta = new Vector2(380, this._sldEnemyTowerFx.GetComponent<RectTransform>().sizeDelta.y);
        }
        if (cardBasic != null)
        {
            this._sldEnemyTower.GetComponent<RectTransform>().sizeDelta = new Vector2(280, this._sldEnemyTower.GetComponent<RectTransform>().sizeDelta.y);
            this._sldEnemyTowerFx.GetComponent<RectTransform>().sizeDelta = new Vector2(280, this._sldEnemyTowerFx.GetComponent<RectTransform>().sizeDelta.y);
            this._imgEnemyGenaralBg.sprite = MNRes.instance.GetRateBgSprite(cardBasic.rank - 1);
        }
    }

    public void OnClickAuto()
    {
        this.autoMerge = !this.autoMerge;
        this.UpdateAutoMerge();
        this._imgBtnAuto.gameObject.SetActive(this.autoMerge);
    }

    /// <summary>
    /// Fills the middle gauge with elapsed elite time over the elite's time limit, clamped to 1,
    /// and only in modeIdx 4. For example, 10 of 40 seconds gives 0.25. A limit of 0 is replaced
    /// with 1 to avoid dividing by zero, and _elteTime −1 shows a full gauge.
    /// </summary>
    public void RefreshElteGauge()
    {
        if (MNBattle.instance._stageData.specStageData.modeIdx == 4)
        {
            if (MNBattle.instance._stageData.specStageData.eliteData.time == 0f)
            {
                MNBattle.instance._stageData.specStageData.eliteData.time = 1f;
            }
            float gaugeValue = MNBattle.instance._elteTime / MNBattle.instance._stageData.specStageData.eliteData.time;
            if (MNBattle.instance._elteTime == -1f)
            {
                gaugeValue = 1f;
            }
            if (gaugeValue > 1f)
            {
                gaugeValue = 1f;
            }
            this._sldMiddleGauge.value = gaugeValue;
        }
    }

    /// <summary>
    /// Every finish effect and the finish camera are hidden first, so passing eCard.None, as
    /// StartGame does, just clears them. Each pair of cards maps to one of the four effects, which
    /// is shown for 1.6 s and then hidden along with the camera by a sequence callback.
    /// </summary>
    public void ShowSkillFinish(eCard card)
    {
        for (int i = 0; i < this._goFinishList.Length; i++)
        {
            this._goFinishList[i].SetActive(false);
        }
        this._goFinishCam.SetActive(false);
        if (card == eCard.Garon || card == eCard.OrcWatchtower)
        {
            this._goFinishCam.SetActive(true);
            this._goFinishList[0].SetActive(true);
            DOTween.Sequence().InsertCallback(1.6f, delegate
            {
                this._goFinishList[0].SetActive(false);
                this._goFinishCam.SetActive(false);
            });
        }
        if (card == eCard.Randolf || card == eCard.CannonTower)
        {
            this._goFinishList[1].SetActive(true);
            this._goFinishCam.SetActive(true);
            DOTween.Sequence().InsertCallback(1.6f, delegate
            {
                this._goFinishList[1].SetActive(false);
                this._goFinishCam.SetActive(false);
            });
        }
        if (card == eCard.Vayne || card == eCard.DarkPortal)
        {
            this._goFinishList[2].SetActive(true);
            this._goFinishCam.SetActive(true);
            DOTween.Sequence().InsertCallback(1.6f, delegate
            {
                this._goFinishList[2].SetActive(false);
                this._goFinishCam.SetActive(false);
            });
        }
        if (card == eCard.Deina || card == eCard.ElvenBallistar)
        {
            this._goFinishList[3].SetActive(true);
            this._goFinishCam.SetActive(true);
            DOTween.Sequence().InsertCallback(1.6f, delegate
            {
                this._goFinishList[3].SetActive(false);
                this._goFinishCam.SetActive(false);
            });
        }
    }

    public void OffFinishSkill()
    {
        for (int i = 0; i < this._goFinishList.Length; i++)
        {
            this._goFinishList[i].SetActive(false);
            this._goFinishCam.SetActive(false);
        }
    }

    /// <summary>
    /// Outside the arena, enemy points are ignored and a pooled burst effect is played at the wild
    /// zone.
    /// </summary>
    public void WildPointUp(float point, eTeamType teamType = eTeamType.My)
    {
        if (MNUserData.instance.InGameType != eInGameType.PvP && teamType == eTeamType.Enemy)
        {
            return;
        }
        if (MNUserData.instance.InGameType != eInGameType.PvP)
        {
            Transform fxTransform = MNObjectPool.Instance.PopFromPool("FX_SoulBoomYellow", null).transform;
            fxTransform.SetParent(this._tsWildZone);
            fxTransform.localPosition = new Vector3(0f, 0f, 0f);
            fxTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (teamType == eTeamType.My)
        {
            this._wildPoint += point;
            // With more than one card, the count rises when points pass the next per-card
            // threshold. For example, with 180 max over 2 cards, reaching 95 passes 90 × 1, so the
            // count becomes 1. Each call adds at most one card even if it passes two thresholds.
            // Points are capped at WILD_MAX_POINT.
            if (MAX_WILD_CARD > 1)
            {
                if (this._wildPoint >= (WILD_MAX_POINT / MAX_WILD_CARD) * (current_Wild_card + 1))
                {
                   current_Wild_card++;
                }
                if (current_Wild_card >= 1f)
                {
                    this._goFxWildMax.SetActive(true);
                }
                if (this._wildPoint >= WILD_MAX_POINT)
                {
                    this._wildPoint = WILD_MAX_POINT;
                }
            }
            else if (WILD_MAX_POINT <= this._wildPoint)
            {
                this._goFxWildMax.SetActive(true);
                this._wildPoint = WILD_MAX_POINT;
                this.current_Wild_card = 1f;
            }
            else
            {
                this._goFxWildMax.SetActive(false);
            }
            this.WildCardTutorialOn();
            this._wildcardtxt.text = string.Format("{0}/{1}", this.current_Wild_card, (int)this.MAX_WILD_CARD);
        }
        else if (teamType == eTeamType.Enemy)
        {
            // Mirrors the player's rules for the enemy pool, which is reached only in the arena,
            // but without effects or the count text.
            this._wildPointEnemy += point;
            if (MAX_WILD_CARD > 1)
            {
                if (this._wildPointEnemy >= (WILD_MAX_POINT / MAX_WILD_CARD) * (current_Wild_cardEnemy + 1))
                {
                    current_Wild_cardEnemy++;
                }
                if (this._wildPointEnemy >= WILD_MAX_POINT)
                {
                    this._wildPointEnemy = WILD_MAX_POINT;
                }
            }
            else if (WILD_MAX_POINT <= this._wildPointEnemy)
            {
                this._wildPointEnemy = WILD_MAX_POINT;
                this.current_Wild_cardEnemy = 1f;
            }
        }
        this.RefreshWildPoint(true, teamType);
    }

    /// <summary>
    /// Tells the tutorial that the first wild card is ready, except in the arena.
    /// </summary>
    private void WildCardTutorialOn()
    {
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            return;	
        }
        if (TutorialManager.instance != null && this.current_Wild_card >= 1)
        {
            TutorialManager.instance.FirstWildCardOn();
        }
    }

    /// <summary>
    /// needPoint is the option cost minus the truncated attribute reduction; fill is the pool
    /// divided by it. For example, 45 points over 90 gives 0.5. With two cards stored the fill can
    /// pass 1. Outside the arena it is clamped to 1 for the stone images, after the max effect has
    /// been turned on for any fill of 1 or more. The arena images receive the value as it is.
    /// </summary>
    public void RefreshWildPoint(bool ani = true, eTeamType teamType = eTeamType.My)
    {
        int needPoint = int.Parse(MNSpecData.instance.GetOption(eOptionType.WCard).option_value) - (int)StatsAttribute.WonderCard_Need_PointDown_AttributeLoad(this.WILD_MAX_POINT);
        if (teamType == eTeamType.My)
        {
            float fill = (float)this._wildPoint / needPoint;
            if (MNUserData.instance.InGameType == eInGameType.PvP)
            {
                this._imgWildArenaMy.DOFillAmount(fill, 0.15f);
            }
            else
            {
                this._goWildMaxEff.SetActive(fill >= 1);
                if (fill > 1)
                {
                    fill = 1;
                }
                // Without ani the images are set at once, as ResetUI does when it zeroes both
                // gauges.
                if (ani)
                {
                    DOTween.To(() => this._imgWonderStone.fillAmount, delegate(float x)
                    {
                        this._imgWonderStone.fillAmount = x;
                    }, fill, 0.15f);
                    DOTween.To(() => this._imgWildEffGauge.fillAmount, delegate(float x)
                    {
                         this._imgWildEffGauge.fillAmount = x;
                    }, fill, 0.15f);
                }
                else
                {
                    this._imgWonderStone.fillAmount = fill;
                    this._imgWildEffGauge.fillAmount = fill;
                }
            }
        }
        else if (teamType == eTeamType.Enemy)
        {
            float enemyFill = (float)this._wildPointEnemy / needPoint;
            this._imgWildCardEnemy.DOFillAmount(enemyFill, 0.15f);
        }
    }

    /// <summary>
    /// Adds points and redraws the gauge, then plays a pooled burst effect on the hero-skill
    /// button.
    /// </summary>
    public void HeroSkillPointUp(int point)
    {
        this._heroSkillPoint += (float)point;
        this.RefreshHeroSkillPoint();
        Transform fxTransform = MNObjectPool.Instance.PopFromPool("FX_SoulBoomYellow", null).transform;
        fxTransform.SetParent(this._btnHeroSkill.transform);
        fxTransform.localPosition = new Vector3(0f, 0f, 0f);
        fxTransform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Does nothing for a missing card, an empty card, a card still cooling down or a wild card; a
    /// wild card can only be merged.
    /// </summary>
    public void OnUseCard(UICard uiCard, bool draging = false, eTeamType teamType = eTeamType.My)
    {
        if (uiCard == null)
        {
            return;
        }
        if (uiCard._cardData == null)
        {
            return;
        }
        if (uiCard._imgCoolTime.fillAmount > 0)
        {
            return;
        }
        if (uiCard._cardData._eCard == eCard.WildCard)
        {
            return;
        }
        // The player's summons count for the daily quests (the arena's enemy hand plays here too).
        if (teamType == eTeamType.My)
        {
            if (uiCard._cardData._star == 1)
                GameUtils.IncreaseQuestProgress(eDQType.SummonTier1);
            else if (uiCard._cardData._star == 2)
                GameUtils.IncreaseQuestProgress(eDQType.SummonTier2);
            else if (uiCard._cardData._star == 3)
                GameUtils.IncreaseQuestProgress(eDQType.SummonTier3);
        }
        // The data is copied before RemoveCard so CreateChar works on its own object. RefreshSlot
        // then moves the remaining cards down one slot each.
        CardData cardData = new CardData();
        cardData.CopyData(uiCard._cardData);
        uiCard.RemoveCard(teamType);
        this.RefreshSlot(true, teamType);
        this.CreateChar(cardData, false, teamType);
        this.ResetUICardAlpha();
    }

    /// <summary>
    /// Undoes the 0.5 alpha that MergeGuide sets on cards that don't match.
    /// </summary>
    public void ResetUICardAlpha()
    {
        for (int i = 0; i < this._slotList.Count; i++)
        {
            if (this._slotList[i]._uiCard != null)
            {
                this._slotList[i]._uiCard._cg.alpha = 1f;
            }
        }
    }

    /// <summary>
    /// Returns false once three copies of the card are already in MNBattle._myCardList. Two copies
    /// still pass, three do not.
    /// </summary>
    private bool CheckCardPercent(eCard eCard)
    {
        int sameCardCount = 0;
        for (int i = 0; i < MNBattle.instance._myCardList.Count; i++)
        {
            if (MNBattle.instance._myCardList[i]._eCard == eCard)
            {
                sameCardCount++;
            }
            if (sameCardCount >= 3)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// CreateCard first moves the card already waiting in the next-card preview into the hand, and
    /// then a new preview is drawn. Draws are retried while CheckCardPercent rejects them. After 11
    /// draws the loop stops and keeps the last card drawn. An empty deck returns after the first
    /// CreateCard, so no new preview is set.
    /// </summary>
    public void OnDrawCard(bool init = false, bool ani = false, bool wildCard = false, eCard selectCard = eCard.None, int star = 1, eTeamType teamType = eTeamType.My)
    {
        this.CreateCard(teamType);
        int index = 0;
        CardBasic cardBasic = null;
        int tryCount = 0;
        while (true)
        {
            if (tryCount > 10)
            {
                break;
            }
            if (teamType == eTeamType.Enemy)
            {
                if (MNUserData.instance._arenaUserData._userDeckList.Count == 0)
                {
                    return;
                }
                index = UnityEngine.Random.Range(0, MNUserData.instance._arenaUserData._userDeckList.Count);
                cardBasic = MNSpecData.instance.GetCardData(MNUserData.instance._arenaUserData._userDeckList[index].cardIdx);
            }
            else
            {
                if (MNUserData.instance.GetUserDeckData().slotList.Count == 0)
                {
                    return;
                }
                index = UnityEngine.Random.Range(0, MNUserData.instance.GetUserDeckData().slotList.Count);
                cardBasic = MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().slotList[index]);
            }
            tryCount++;

            if (this.CheckCardPercent(cardBasic.eCard))
            {
                break;
            }
        }
        CardData cardData = new CardData();
        cardData._eCard = cardBasic.eCard;
        cardData._star = star;
        cardData._type = cardBasic.type;
        cardData._wildCard = false;
        // A wild draw keeps the deck card's type and star but takes the WildCard enum; selectCard,
        // when given, replaces both the enum and the type.
        if (wildCard)
        {
            cardData._wildCard = true;
            cardData._eCard = eCard.WildCard;
            GameUtils.IncreaseQuestProgress(eDQType.WSCreate);
        }
        if (selectCard != eCard.None)
        {
            cardData._eCard = selectCard;
            cardData._type = MNSpecData.instance.GetCardData(selectCard).type;
        }
        if (teamType == eTeamType.Enemy)
        {
            this._nextCardEnemy.Init(cardData, null);
        }
        else
        {
            this._nextCard.Init(cardData, null);
        }
        // On init the freshly drawn preview is sent straight into the hand too, which leaves the
        // preview empty.
        if (init)
        {
            this.CreateCard(teamType);
        }
    }

    /// <summary>
    /// The player's fields are the defaults, and the enemy's lists and slots replace them for
    /// eTeamType.Enemy. Nothing happens when the preview is empty or None, or when the hand already
    /// holds eight cards.
    /// </summary>
    public void CreateCard(eTeamType teamType)
    {
        UICard nextCard = this._nextCard;
        Transform tsCardSlot = this._tsCardSlot;
        List<UICardSlot> slotList = this._slotList;
        List<RectTransform> list = this._cardListRT;
        if (teamType == eTeamType.Enemy)
        {
            list = this._cardListEnemyRT;
            nextCard = this._nextCardEnemy;
            slotList = this._slotListEnemy;
            tsCardSlot = this._tsCardSlotEnemy;
        }
        if (nextCard._cardData == null || (nextCard._cardData != null && nextCard._cardData._eCard == eCard.None))
        {
            return;
        }
        int count = list.Count;
        if (count >= 8)
        {
            return;
        }
        GameObject goCard= MNObjectPool.Instance.PopFromPool("UICard");
        UICard uiCard = goCard.GetComponent<UICard>();
        Transform cardTransform = goCard.transform;
        cardTransform.SetParent(tsCardSlot);
        cardTransform.localScale = new Vector3((float)MNSpecData.instance._uiDirection, 1f, 1f);
        // The new card starts at slot 7's position and slides to its own slot's x over 0.35 s. It
        // then snaps to the slot and plays a shake-scale, restoring its x scale factor from
        // _uiDirection when the shake ends.
        uiCard.Init(nextCard._cardData, slotList[count]);
        uiCard._imgCoolTime.fillAmount = 0;
        cardTransform.localPosition = slotList[7].transform.localPosition;
        cardTransform.DOLocalMoveX(slotList[count]._transform.localPosition.x, 0.35f, false).SetEase(Ease.InCubic).OnComplete(delegate
        {
            goCard.transform.localScale = new Vector3(MNSpecData.instance._uiDirection, 1f, 1f);
            goCard.transform.localPosition = uiCard._slot._transform.localPosition;
            goCard.transform.DOShakeScale(0.7f, 0.35f, 10, 90, true).SetEase(Ease.InCubic).OnComplete(delegate
            {
                goCard.transform.localScale = new Vector3(MNSpecData.instance._uiDirection, 1f, 1f);
            });
        }).SetId(cardTransform.GetInstanceID() + "CardMove");
        cardTransform.localPosition = cardTransform.localPosition;
        // Drawing the card first among its siblings keeps it behind cards already in the hand
        // while it slides in.
        cardTransform.SetAsFirstSibling();
        if (teamType == eTeamType.Enemy)
        {
            MNBattle.instance._enemyCardList.Add(nextCard._cardData);
        }
        else
        {
            // The card data is registered with MNBattle and the preview is cleared, so a second
            // CreateCard call without a new draw does nothing.
            MNBattle.instance._myCardList.Add(nextCard._cardData);
        }
        list.Add(uiCard.GetComponent<RectTransform>());
        nextCard._cardData = null;
    }

    /// <summary>
    /// Moves every preview unit to the pointer's x. Magic units are fixed at y −3 and others keep
    /// their y. A unit that isn't idle has its state set to Move and its animation to Idle.
    /// </summary>
    private void OnDragSelectChar(Vector2 pos)
    {
        for (int i = 0; i < this._dragSelectChar.Count; i++)
        {
            if (this._dragSelectChar[i]._myAnimation != null)
            {
                this._dragSelectChar[i]._myAnimation.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                if (this._dragSelectChar[i]._myState != eState.Idle)
                {
                    this._dragSelectChar[i]._myState = eState.Move;
                    this._dragSelectChar[i].SetAnimation(eState.Idle, null);
                }
            }
            if (this._dragSelectChar[i]._myStats.type == eUnitType.Magic)
            {
                this._dragSelectChar[i]._transform.position = new Vector2(pos.x, -3f);
            }
            else
            {
                this._dragSelectChar[i]._transform.position = new Vector2(pos.x, this._dragSelectChar[i]._transform.position.y);
            }
        }
    }

    /// <summary>
    /// 유닛 생성
    /// </summary>
    public void CreateChar(CardData cardData, bool draging = false, eTeamType teamType = eTeamType.My)
    {
        // The merge highlight is cleared before summoning. The player's unit level is read from
        // the adventure card data whatever the mode, and the enemy's from the arena deck entry for
        // the card.
        this.MergeGuide(false);
        if (teamType == eTeamType.My)
        {
            cardData._lv = MNUserData.instance.GetUserCardData(eInGameType.Adventure, (int)cardData._eCard).level;
        }
        else
        {
            cardData._lv = MNUserData.instance._arenaUserData._userDeckList.Find((ArenaUserCardInfo x) => x.cardIdx == (int)cardData._eCard).lv;
        }
        MNBattle.instance.CreateCharMy(teamType, cardData, default(Vector3), draging);
    }

    /// <summary>
    /// Puts the selected card back on its slot and shows it again in case a drag hid it, then
    /// clears the summon area and any preview units.
    /// </summary>
    public void GameEndReset()
    {
        if (this._rtSelectCard != null)
        {
            UICard selectCard = this._rtSelectCard.GetComponent<UICard>();
            if (selectCard != null && selectCard._slot != null)
            {
                this._rtSelectCard.localPosition = selectCard._slot._transform.localPosition;
            }
            this._rtSelectCard.gameObject.SetActive(true);
        }
        this.RefreshSummonRange();
        this.ClearSelectDraging();
    }

    /// <summary>
    /// Returns the wild card to its zone, pushes every preview unit back to the pool under its card
    /// name, and shows the dragged card again.
    /// </summary>
    public void ClearSelectDraging()
    {
        this._wildCard._transform.position = this._tsWildZone.position;
        this._wildCard.OnActiveWildCard(false);
        for (int i = 0; i < this._dragSelectChar.Count; i++)
        {
            MNObjectPool.Instance.PushToPool(this._dragSelectChar[i]._eCard.ToString(), this._dragSelectChar[i].gameObject, null);
        }
        this._dragSelectChar.Clear();
        if (this._rtSelectCard != null)
        {
            this._rtSelectCard.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Slots are refreshed without animation so cards snap home. The selection and its data are
    /// cleared last.
    /// </summary>
    public void ClearSelectCard(UICard selectUICard, bool posReset = false)
    {
        this._wildCard._transform.position = this._tsWildZone.position;
        if (null != _wildCardCanvas)
        {
            this._wildCardCanvas.sortingOrder = this._orderInLayer + 1;
        }
        this.MergeGuide(false);
        this.RefreshSlot(false, eTeamType.My);
        this._rtSelectCard = null;
        this._selectCardData = null;
        if (Util.bHapticOnOff)
        {
            MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }
    }

    /// <summary>
    /// Hand card i is sent to slot i, so the list order decides each card's slot.
    /// </summary>
    public void RefreshSlot(bool ani, eTeamType teamType = eTeamType.My)
    {
        if (teamType == eTeamType.My)
        {
            for (int i = 0; i < this._cardListRT.Count; i++)
            {
                this._cardListRT[i].GetComponent<UICard>().SlotSwap(this._slotList[i], true, ani);
            }
        }
        else
        {
            for (int i = 0; i < this._cardListEnemyRT.Count; i++)
            {
                this._cardListEnemyRT[i].GetComponent<UICard>().SlotSwap(this._slotListEnemy[i], true, ani);
            }
        }
    }

    /// <summary>
    /// The button uses its normal material and shows the ready effect only when the points reach
    /// the cooldown cost; otherwise the gray material is applied.
    /// </summary>
    public void RefreshHeroPoint()
    {
        if (this._heroSkillPoint >= (float)MNSpecData.instance._heroSkillCool)
        {
            this._btnHeroSkill.image.material = null;
            this._goHeroEffect.SetActive(true);
        }
        else
        {
            this._btnHeroSkill.image.material = MNRes.instance._grayMaterial;
            this._goHeroEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Outside the arena the gauge is a cover that shrinks as points build. With a cost of 20 and 5
    /// points it is 0.75, and the edge line is shown only between 0 and 1, rotated 360° times the
    /// gauge. The arena image instead fills as points over cost, 0.25 here.
    /// </summary>
    public void RefreshHeroSkillPoint()
    {
        float gauge = (float)(1f - (this._heroSkillPoint / MNSpecData.instance._heroSkillCool));
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            gauge = (this._heroSkillPoint / MNSpecData.instance._heroSkillCool);
            this._imgArenaMyHeroSkill.fillAmount = gauge;
        }
        else
        {
            instance._imgHeroSkillGauge.fillAmount = gauge;
            if (gauge >= 1f || gauge <= 0f)
            {
                this._heroSkillEffecLine.gameObject.SetActive(false);
            }
            else
            {
                this._heroSkillEffecLine.gameObject.SetActive(true);
            }
            this._heroSkillEffecLine.rotation = Quaternion.Euler(0f, 0f, 360f * gauge);
            if (this._heroSkillPoint >= (float)MNSpecData.instance._heroSkillCool)
            {
                instance.RefreshHeroPoint();
            }
        }
    }
    
    /// <summary>
    /// Forgets the pending range card and hides the player's summon area marker.
    /// </summary>
    public void RefreshSummonRange()
    {
        this._rangeSummonCard = null;
        MNBattle.instance._myArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only used in the arena. Each base's hp is shown as a percent of _beforeHp, rounded to two
    /// places; for example, 750 of 1000 reads 75%. Only the given team's text is rewritten, but
    /// both colours are set: the lower side is red, and a tie leaves both white.
    /// </summary>
    public void RefreshArenaHpPercent(eTeamType team)
    {
        if (MNUserData.instance.InGameType != eInGameType.PvP)
        {
            return;
        }
        float myHpPercent = Util.Round((float)MNBattle.instance._myBaseChar._myStats.hp / (float)MNBattle.instance._myBaseChar._beforeHp * 100f, 2);
        float enemyHpPercent = Util.Round((float)MNBattle.instance._enemyBaseChar._myStats.hp / (float)MNBattle.instance._enemyBaseChar._beforeHp * 100f, 2);
        if (team == eTeamType.Enemy)
        {
            this._txtEnemyHpPercent.text = string.Format("{0}%", enemyHpPercent);
        }
        else if (team == eTeamType.My)
        {
            this._txtMyHpPercent.text = string.Format("{0}%", myHpPercent);
        }
        if (enemyHpPercent > myHpPercent)
        {
            this._txtEnemyHpPercent.color = Color.white;
            this._txtMyHpPercent.color = Color.red;
        }
        else if (enemyHpPercent < myHpPercent)
        {
            this._txtEnemyHpPercent.color = Color.red;
            this._txtMyHpPercent.color = Color.white;
        }
        else
        {
            this._txtEnemyHpPercent.color = Color.white;
            this._txtMyHpPercent.color = Color.white;
        }
    }

    /// <summary>
    /// Rect.Contains with a Vector3 ignores z, so only x and y are tested against the area from
    /// MapSizeSetting.
    /// </summary>
    public bool IsContainedInMap(Vector3 pos)
    {
        return _battlegroundRect.Contains(pos);
    }

    private void Update()
    {
    }

    /// <summary>
    /// In the arena the player's hand is not selected by touch. Any tween on the card is killed
    /// with completion so it lands at its target before the drag begins.
    /// </summary>
    private void OnSelectCard(RectTransform selectRt)
    {
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            return;
        }
        if (Util.bHapticOnOff)
        {
            MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }
        this._rtSelectCard = selectRt;
        this._selectCardData = this._rtSelectCard.GetComponent<UICard>()._cardData;
        CardBasic cardData = MNSpecData.instance.GetCardData(this._selectCardData._eCard);
        float summonRange = Util.GetSummonRange(eTeamType.My, this._selectCardData);
        // The summon area marker is shown, stretched on x to the card's summon range, only when
        // the range is non-zero.
        if (cardData != null && summonRange != 0f)
        {
            MNBattle.instance._myArea.gameObject.SetActive(true);
            MNBattle.instance._myArea.localScale = new Vector2(summonRange, MNBattle.instance._myArea.localScale.y);
        }
        this._rtSelectCard.SetAsLastSibling();
        DOTween.Kill(this._rtSelectCard, true);
        this._rtSelectCard.localScale = new Vector3((float)MNSpecData.instance._uiDirection, 1f, 1f);
        MGSound.instance.playEff("tws_sfx_ingame_card_move", 1f, false, -1f);
    }

    /// <summary>
    /// A press in the bottom area while a range card is pending only cancels that range. The wild
    /// card can be picked only when at least one card's worth of points is stored. Otherwise the
    /// first hand card under the pointer with no cooldown is selected.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        this._drag = false;
        if (this._goTouchLock.activeSelf)
        {
            return;
        }
        if (this._rangeSummonCard != null && RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(Input.mousePosition)))
        {
            this.RefreshSummonRange();
            return;
        }
        if (RectTransformUtility.RectangleContainsScreenPoint(this._wildCard._rectTransform, Camera.main.ScreenToWorldPoint(data.position)))
        {
            if (this.WILD_MAX_POINT / this.MAX_WILD_CARD <= this._wildPoint)
            {
                this.OnSelectCard(this._wildCard._rectTransform);
                this._wildCard.OnActiveWildCard(true);
            }
        }
        else
        {
            for (int i = 0; i < this._cardListRT.Count; i++)
            {
                if (this._cardListRT[i].GetComponent<UICard>()._imgCoolTime.fillAmount == 0f && RectTransformUtility.RectangleContainsScreenPoint(this._cardListRT[i], Camera.main.ScreenToWorldPoint(data.position)))
                {
                    this.OnSelectCard(this._cardListRT[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A tap without a drag cancels the selection. The wild card is always sent back to its zone.
    /// </summary>
    public void OnPointerClick(PointerEventData data)
    {
        MNBattle.instance._myArea.gameObject.SetActive(false);
        if (this._rtSelectCard != null && !this._drag)
        {
            UICard selectCard = this._rtSelectCard.GetComponent<UICard>();
            this.ClearSelectCard(selectCard, false);
        }
        this._wildCard._transform.position = this._tsWildZone.position;
        this._wildCard.OnActiveWildCard(false);
    }

    /// <summary>
    /// Turns on the merge highlight when the drag step is accepted; MergeGuide's latch keeps it to
    /// once per drag.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        this._drag = true;
        if (this.OnDrag(data.position))
        {
            this.MergeGuide(true);
        }
    }

    /// <summary>
    /// Moves the selected card to the pointer at z −20. For a non-wild card with a summon range,
    /// moving off the bottom area spawns one preview unit, follows the pointer with it and hides
    /// the card. Moving back over the bottom area clears the preview. It returns false while touch
    /// is locked, during a merge cooldown, or when the card has no data.
    /// </summary>
    public bool OnDrag(Vector3 dragPosition)
    {
        if (this._goTouchLock.activeSelf)
        {
            return false;
        }
        if (this._rtSelectCard != null)
        {
            UICard select = this._rtSelectCard.GetComponent<UICard>();
            if (select.RunningMegedCoolTime())
            {
                return false;
            }
            this._rtSelectCard.position = new Vector3(Camera.main.ScreenToWorldPoint(dragPosition).x, Camera.main.ScreenToWorldPoint(dragPosition).y, -20f);
            this._rtSelectCard.SetAsLastSibling();
            if (select._cardData == null)
            {
                return false;
            }
            float summonRange = Util.GetSummonRange(eTeamType.My, this._selectCardData);
            if (this._selectCardData._eCard != eCard.WildCard && summonRange != 0f)
            {
                this._rangeSummonPos = this._camInGame.ScreenToWorldPoint(dragPosition);
                if (!RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(Input.mousePosition)))
                {
                    if (this._dragSelectChar.Count == 0)
                    {
                        this.CreateChar(this._selectCardData, true, eTeamType.My);
                    }
                    this.OnDragSelectChar(this._rangeSummonPos);
                    this._rtSelectCard.gameObject.SetActive(false);
                }
                else
                {
                    this.ClearSelectDraging();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Tries at most one merge per call, in this order: the player's wild card, the enemy's wild
    /// card, then the player's hand slots and then the enemy's, stopping at the first merge.
    /// </summary>
    public void UpdateAutoMerge()
    {
        if (this.current_Wild_card >= 1f && this.CheckAutoMerge(this._wildCard, eTeamType.My))
        {
            return;
        }
        if (this.current_Wild_cardEnemy >= 1f && this.CheckAutoMerge(this._wildCard, eTeamType.Enemy))
        {
            return;
        }
        for (int i = 0; i < this._cardListRT.Count; i++)
        {
            if (this.CheckAutoMerge(this._slotList[i]._uiCard, eTeamType.My))
            {
                return;
            }
        }
        for (int i = 0; i < this._cardListEnemyRT.Count; i++)
        {
            if (this.CheckAutoMerge(this._slotListEnemy[i]._uiCard, eTeamType.Enemy))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Returns true once Merge has been called, even if Merge then exits early. Targets that are
    /// empty, 3-star or cooling down are skipped.
    /// </summary>
    private bool CheckAutoMerge(UICard uiCard, eTeamType teamType = eTeamType.My)
    {
        if (uiCard == null)
        {
            return false;
        }
        if (uiCard.RunningMegedCoolTime())
        {
            return false;
        }
        List<RectTransform> cardList = this._cardListRT;
        List<UICardSlot> slotList = this._slotList;
        if (teamType == eTeamType.Enemy)
        {
            cardList = this._cardListEnemyRT;
            slotList = this._slotListEnemy;
        }
        // A wild card first looks for a 2-star target, so it lifts a card to 3 stars when it can.
        if (uiCard._cardData._wildCard)
        {
            for (int i = 0; i < cardList.Count; i++)
            {
                UICard target = slotList[i]._uiCard;
                if (target == null || target._cardData._star == 3 || target.RunningMegedCoolTime() || target._imgCoolTime.fillAmount > 0f)
                {
                    continue;
                }
                if (!uiCard._cardData._wildCard && uiCard._imgCoolTime.fillAmount > 0f)
                {
                    continue;
                }
                if (target._cardData._eCard == eCard.WildCard && uiCard._cardData._eCard == eCard.WildCard)
                {
                    continue;
                }
                if (target != uiCard && target._cardData._star == 2)
                {
                    this.Merge(uiCard, target, teamType);
                    return true;
                }
            }
        }
        for (int i = 0; i < cardList.Count; i++)
        {
            UICard target = slotList[i]._uiCard;
            if (target == null || target._cardData._star == 3 || target.RunningMegedCoolTime() || target._imgCoolTime.fillAmount > 0f)
            {
                continue;
            }
            if (!uiCard._cardData._wildCard && uiCard._imgCoolTime.fillAmount > 0f)
            {
                continue;
            }
            if (target._cardData._eCard == eCard.WildCard && uiCard._cardData._eCard == eCard.WildCard)
            {
                continue;
            }
            if (target == uiCard)
            {
                continue;
            }
            // A normal card merges with the first other card of the same kind and star; a wild
            // card falls back to the first eligible target of any star.
            if (uiCard._cardData._star == target._cardData._star && target._cardData._eCard == uiCard._cardData._eCard)
            {
                this.Merge(uiCard, target, teamType);
                return true;
            }
            if (uiCard._cardData._eCard == eCard.WildCard)
            {
                this.Merge(uiCard, target, teamType);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// card1 is the card being merged in and card2 gains a star. Merging is blocked in the earliest
    /// tutorial steps, during either card's merge cooldown, and for any non-wild 3-star card. Same
    /// kind and star merge plainly. A wild card1 merges into anything. A wild card2 first copies
    /// card1's kind, type and star.
    /// </summary>
    public void Merge(UICard card1, UICard card2, eTeamType teamType = eTeamType.My)
    {
        if (TutorialManager.instance != null && TutorialManager.instance.count <= 1 && MNUserData.instance.tutorial_step == 1 && MNUserData.instance.last_stage == 0)
        {
            return;
        }
        if (card1.RunningMegedCoolTime() || card2.RunningMegedCoolTime())
        {
            return;
        }
        if (card1._cardData._eCard != eCard.WildCard && card1._cardData._star >= 3)
        {
            return;
        }
        if (card2._cardData._eCard != eCard.WildCard && card2._cardData._star >= 3)
        {
            return;
        }
        bool canMerge = false;
        bool wildMerge = false;
        if (card1._cardData._eCard == card2._cardData._eCard && card1._cardData._star == card2._cardData._star)
        {
            canMerge = true;
        }
        if (!canMerge && card1._cardData._eCard == eCard.WildCard)
        {
            canMerge = true;
            wildMerge = true;
        }
        else if (!canMerge && card2._cardData._eCard == eCard.WildCard && card1._cardData._star < 3)
        {
            canMerge = true;
            wildMerge = true;
            card2._cardData._eCard = card1._cardData._eCard;
            card2._cardData._type = card1._cardData._type;
            card2._cardData._star = card1._cardData._star;
        }
        // The player's wild card merges count for the daily quests, a merge into a 3-star card also
        // for WSMergeTier3 (card2 holds the star the merge starts from).
        if (wildMerge && teamType == eTeamType.My)
        {
            GameUtils.IncreaseQuestProgress(eDQType.WSMerge);
            if (card2._cardData._star == 2)
                GameUtils.IncreaseQuestProgress(eDQType.WSMergeTier3);
        }
        if (!canMerge)
        {
            return;
        }
        // A wild card1 is not removed: one card's worth of points is spent and the ready count
        // drops. For example, 180 points over 2 cards leaves 90 and a count of 1. For the player,
        // the wild card is also sent back to its zone.
        if (card1._cardData._eCard == eCard.WildCard)
        {
            if (teamType == eTeamType.My)
            {
                this._wildPoint -= this.WILD_MAX_POINT / this.MAX_WILD_CARD;
                if (TutorialManager.instance != null)
                {
                    TutorialManager.instance.EndGuide();
                }
                this.current_Wild_card--;
                this.RefreshWildPoint(true, eTeamType.My);
                this._goFxWildMax.SetActive(this.current_Wild_card >= 1f);
                this._wildcardtxt.text = string.Format("{0}/{1}", this.current_Wild_card, (int)this.MAX_WILD_CARD);
                this._wildCard._transform.position = this._tsWildZone.position;
            }
            else if (teamType == eTeamType.Enemy)
            {
                this._wildPointEnemy -= this.WILD_MAX_POINT / this.MAX_WILD_CARD;
                this.current_Wild_cardEnemy--;
                this.RefreshWildPoint(true, teamType);
            }
        }
        else
        {
            card1.RemoveCard(teamType);
        }
        // Two 1-star cards of one kind end as one 2-star card in card2's slot, after RefreshSlot
        // closes the gap left by card1.
        card2._cardData._star++;
        card2.RefreshUI();
        this.RefreshSlot(true, teamType);
        card2.OnMergeEffect();
        card2.StartMergedCoolTime(wildMerge);
    }

    /// <summary>
    /// Calls Merge for every slot under the drop point that holds another card that is below 3
    /// stars and not cooling down. It returns false in every case.
    /// </summary>
    public bool CheckMerge(PointerEventData data, UICard selectUiCard)
    {
        if (selectUiCard == null)
        {
            return false;
        }
        for (int i = 0; i < this._slotList.Count; i++)
        {
            UICard slotCard = this._slotList[i]._uiCard;
            if (RectTransformUtility.RectangleContainsScreenPoint(this._slotList[i]._rectTransform, Camera.main.ScreenToWorldPoint(data.position))
                && slotCard != null
                && slotCard._cardData._star != 3
                && slotCard != selectUiCard
                && slotCard._imgCoolTime.fillAmount <= 0f)
            {
                this.Merge(selectUiCard, slotCard, eTeamType.My);
            }
        }
        return false;
    }

    /// <summary>
    /// Skipped for a wild card selection and when nothing is selected. Turned on, it enlarges wild
    /// cards and cards matching the selection's kind and star to 1.1 and shrinks and dims the rest
    /// to 0.9 and half alpha; a 3-star selection dims every other card. Turned off, it restores
    /// scale 1 and full alpha.
    /// </summary>
    public void MergeGuide(bool active)
    {
        if (this.checkMergeGuide && active)
        {
            return;
        }
        if (this._rtSelectCard == null)
        {
            return;
        }
        UICard selectCard = this._rtSelectCard.GetComponent<UICard>();
        if (selectCard != null && selectCard._cardData != null && selectCard._cardData._eCard == eCard.WildCard)
        {
            return;
        }
        if (active)
        {
            this.checkMergeGuide = true;
            for (int i = 0; i < this._slotList.Count; i++)
            {
                UICard slotCard = this._slotList[i]._uiCard;
                if (slotCard == null)
                {
                    continue;
                }
                if (slotCard._cardData._eCard == eCard.WildCard)
                {
                    slotCard._transform.DOScale(new Vector3(MNSpecData.instance._uiDirection * 1.1f, 1.1f, 1.1f), 0.2f);
                }
                else if (slotCard != selectCard)
                {
                    if (selectCard._cardData._star == 3 || slotCard._cardData._eCard != selectCard._cardData._eCard || slotCard._cardData._star != selectCard._cardData._star)
                    {
                        if (DOTween.IsTweening(slotCard._transform))
                        {
                            DOTween.Kill(slotCard._transform, true);
                        }
                        slotCard._cg.alpha = 0.5f;
                        slotCard._transform.DOScale(new Vector3(MNSpecData.instance._uiDirection * 0.9f, 0.9f, 0.9f), 0.2f);
                    }
                    else
                    {
                        slotCard._transform.DOScale(new Vector3(MNSpecData.instance._uiDirection * 1.1f, 1.1f, 1.1f), 0.2f);
                    }
                }
            }
            return;
        }
        this.checkMergeGuide = false;
        for (int i = 0; i < this._slotList.Count; i++)
        {
            UICard slotCard = this._slotList[i]._uiCard;
            if (slotCard != null)
            {
                if (DOTween.IsTweening(slotCard._transform))
                {
                    DOTween.Kill(slotCard._transform, true);
                }
                slotCard._transform.DOScale(new Vector3((float)MNSpecData.instance._uiDirection, 1f, 1f), 0.2f);
                slotCard._cg.alpha = 1f;
            }
        }
    }

    /// <summary>
    /// A card with a summon range is used when dropped outside the bottom area, at the drop point.
    /// Any other card dropped outside the bottom area is used too, unless the tutorial is on its
    /// drag step (count 3, step 1, stage 1) before IsDragOn. Then merges under the pointer are
    /// tried, and the selection, range and previews are cleared.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        this._drag = false;
        if (this._goTouchLock.activeSelf)
        {
            return;
        }
        if (this._rtSelectCard != null)
        {
            UICard selectCard = this._rtSelectCard.GetComponent<UICard>();
            if (selectCard.RunningMegedCoolTime())
            {
                return;
            }
            if (Util.GetSummonRange(eTeamType.My, this._selectCardData) > 0f)
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(data.position)))
                {
                    this._rangeSummonPos = this._camInGame.ScreenToWorldPoint(data.position);
                    this.OnUseCard(selectCard, false, eTeamType.My);
                    MNBattle.instance._myArea.gameObject.SetActive(false);
                }
            }
            else if (!RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(data.position)))
            {
                if (TutorialManager.instance != null)
                {
                    if (TutorialManager.instance.count != 3 || MNUserData.instance.tutorial_step != 1 || MNBattle.instance._stageData.specStageData.idx != 1 || TutorialManager.instance.IsDragOn)
                    {
                        this.OnUseCard(selectCard, false, eTeamType.My);
                    }
                }
                else
                {
                    this.OnUseCard(selectCard, false, eTeamType.My);
                }
            }
            this.ClearSelectCard(selectCard, this.CheckMerge(data, selectCard));
        }
        this.RefreshSummonRange();
        this.ClearSelectDraging();
    }

    /// <summary>
    /// Auto-merge is off only while the hero skill is tried, then restored. Points are spent, the
    /// finish effect is shown and the quest is counted only when the cost is met and OnHeroSkill
    /// succeeds.
    /// </summary>
    public void OnClickHeroSkill()
    {
        bool prevAutoMerge = this.autoMerge;
        this.autoMerge = false;
        if (this._heroSkillPoint >= MNSpecData.instance._heroSkillCool && MNBattle.instance._myBaseChar.OnHeroSkill())
        {
            if (TutorialManager.instance != null)
            {
                TutorialManager.instance.EndGuide();
            }
            this.ShowSkillFinish(MNBattle.instance._myBaseChar._eCard);
            this._heroSkillPoint = 0f;
            this.RefreshHeroPoint();
            GameUtils.IncreaseQuestProgress(eDQType.UseHeroSkill);
        }
        this.autoMerge = prevAutoMerge;
    }

    /// <summary>
    /// Ignored once either base has no hp left. In test mode it stops the battle, destroys both
    /// bases, clears the unit lists and goes back to the map tool's edit mode. Otherwise it shows
    /// the pause icon and the exit popup.
    /// </summary>
    public override void OnClickBackKey()
    {
        if (MNBattle.instance != null)
        {
            if (MNBattle.instance._myBaseChar._myStats.hp <= 0 || MNBattle.instance._enemyBaseChar._myStats.hp <= 0)
            {
                return;
            }
        }
        if (MNBattle.instance != null && MNBattle.instance.TEST_MODE)
        {
            MNBattle.instance.StopUpdate();
            CvsBattleMapTool.instance.CvsSetActive(true);
            UnityEngine.Object.Destroy(MNBattle.instance._myBaseChar.gameObject);
            UnityEngine.Object.Destroy(MNBattle.instance._enemyBaseChar.gameObject);
            MNBattle.instance.TestModeEnd();
            MNBattle.instance._myList.Clear();
            MNBattle.instance._enemyList.Clear();
            MNMapTool.instance._eTestMode = eTestMode.EditMode;
            return;
        }
        this._imgBtnPause.SetActive(true);
        MNUI.instance.OnActiveCanvas(eCanavs.PopupGameExit, true, null);
    }

    /// <summary>
    /// Toggles the speed setting between 0 and 1; RefreshGameSpeedUI saves it and applies the time
    /// scale.
    /// </summary>
    public void OnClickGameSpeed()
    {
        if (this._gameSpeed == 0)
        {
            this._gameSpeed = 1;
        }
        else
        {
            this._gameSpeed = 0;
        }
        this.RefreshGameSpeedUI();
    }

    /// <summary>
    /// Speed 1 runs at 2× in the arena and 1.5× elsewhere, while the label reads "x2" in both
    /// cases. Speed 0 restores 1×. The pause icon is hidden either way.
    /// </summary>
    public void RefreshGameSpeedUI()
    {
        PlayerPrefEx.setInt(eLocalData.InGameSpeed.ToString(), this._gameSpeed);
        this._imgBtnPause.SetActive(false);
        this._imgBtnSpeed.gameObject.SetActive(this._gameSpeed != 0);
        if (this._gameSpeed == 0)
        {
            Time.timeScale = 1f;
            this._txtGameSpeed.text = "x1";
            return;
        }
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            Time.timeScale = 2f;
        }
        else
        {
            Time.timeScale = 1.5f;
        }
        this._txtGameSpeed.text = "x2";
    }
}
