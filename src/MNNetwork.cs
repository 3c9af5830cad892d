/*
 * Runs every exchange between the game client and its server as one persistent singleton, and only
 * one request is ever in flight. Request methods build JSON parameters and queue them.
 * SendFirstPacketInProtocolQueue takes the head, Protocol_Send wraps it into a command packet, and
 * CallforByBestHTTP posts it. CallBack_Result parses the reply, applies the shared goods fields
 * and dispatches on _selectNetwork to the matching _Res handler; it then fires the queued callback
 * for that type and sends the next queued request. Startup runs check_version, then check_auth,
 * then a batch of spec and user requests whose count drives the intro progress bar; many spec
 * tables come from a local JSON cache when its version matches the server's. Any server error
 * code, or a timeout counted in Update, clears both queues and shows a server alert.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Text;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using static MNAppEvent;
using Spine;
using BestHTTP;

/**
 * @brief 네트워크 컨트롤러
 * @details 이 스크립트는 모든 씬에 DontDestroy로 붙어있음. 
 */
public class MNNetwork : MonoBehaviour
{
	/// <summary>
	/// When set, Awake skips the button wiring and StringBuilder setup, Start only queues a few
	/// spec tables, and Update skips the timeout. Several handlers also skip caching, progress
	/// steps and analytics in this mode.
	/// </summary>
	public bool TEST_MODE = false;
	/// <summary>
	/// Set by the first Awake; any later copy destroys itself there, so every other class reaches
	/// the network through this one object.
	/// </summary>
	public static MNNetwork instance;
    private HTTPRequest Sended_Protocol;
    [Serializable]
    public class evCallBackNet : UnityEvent { }
	/// <summary>
	/// One queued request: the command type, its parameters, and whether Protocol_Send should
	/// ignore the parameters and build a ca_uid/token object instead.
	/// </summary>
	[Serializable]
    public class RequestPacketDataBase
    {
        public NetWork_Type networkType; 
        public JSONObject param;
        /// <summary>
        /// When true the param object is not used and Protocol_Send builds params from the stored
        /// ca_uid and token_key, which is why those requests pass null for param.
        /// </summary>
        public bool cauidBase;
        public RequestPacketDataBase(NetWork_Type networkType, JSONObject param = null, bool cauidBase = false) 
        { this.networkType = networkType; this.param = param; this.cauidBase = cauidBase; }
    }
    /// <summary>
    /// A completion action paired with the command type it waits for; CallbackFuncProtocolSended
    /// runs it only when a reply of that type arrives while this entry heads callbackFuncQueue.
    /// </summary>
    [Serializable]
    public class CallbackFuncBase
    {
        public NetWork_Type networkType;
        public Action callFunc;
        public CallbackFuncBase(NetWork_Type networkType, Action callFunc= null) 
        { this.networkType = networkType; this.callFunc = callFunc; }
    }
    /// <summary>
    /// Written by CallforByBestHTTP just before each send and read by CallBack_Result and
    /// CommonGoods, so it names the single request currently in flight.
    /// </summary>
    public NetWork_Type _selectNetwork;             /*!< 어떤 프로토콜을 보냈는지 memory to packet.*/
    /// <summary>
    /// Sent as the numeric "type" field of check_auth; Protocol_check_auth_Req shows how the value
    /// is chosen.
    /// </summary>
    public enum Auth_Type 
    { 
        FirstGuest = 1001,      /*!< 첫진입(KIS:Guest계정) When starting for the first time使用 Signal when entry is the first time (KIS : Guest account) */
        FirstAPI = 1010,        /*!< 첫 API계정로그인 When starting for the first time型登录使用 First API account Login*/
        CaUid_Login = 1020,     /*!< CaUid값을 가지고 있으며 재설치 혹은 일반 재접속 When starting for the second time and later, 使用 It have CaUid value reset or access the general again*/
    }
    /// <summary>
    /// The member name, not its number, is what Protocol_Send sends as "cmd" and what the spec
    /// loaders match against the table names in spec_version, so renaming a member changes the wire
    /// command and the cache key. The explicit numbers below only mark ranges.
    /// </summary>
    public enum NetWork_Type
    {
        check_version,                      /*!< 버전 체크 Version check */
        check_notice,                       /*!< 공지사항 체크 Notice check*/
        check_auth,                         /*!< 유저 인증 User certification*/
        spec_stage,                         /*!< 스테이지 정보 Specification Stage*/                       
        spec_card,                          /*!< 카드정보 Specification Card*/
        spec_shop,                          /*!< Shop Specification Shop*/
        game_buy_product,                   /*!< 상점 상품 구매 Game buy product*/
        game_buy_payment,                   /*!< jewel 혹은 광고 50개쪽 opcode가 젬상품 구매랑 다름으로 추가 Game buy product*/
        user_start_data,                    /*!< 유저 시작 정보(스테이지,카드) User start data(Stage,Card)*/
        user_set_deck,                      /*!< 유저 사용하는 덱정보 User deck*/
        user_card,                          /*!< 유저 카드 정보 User card*/
        user_stage,                         /*!< 유저 스테이지 정보 User stage*/
        game_stage_start,                   /*!< 스테이지 시작 Game stage start*/
        game_stage_end,                     /*!< 스테이지 종료 Game stage end*/
        spec_setting,                       /*!< Deleted*/	
        game_stage_check,                   /*!< Deleted game_stage_end와 합침*/
        game_check_energy,                  /*!< 에너지 차감 Game check energy*/
        reward_get_box,                     /*!< ㅡ Reward get box*/
        reward_open_box_slot,               /*!< ㅡ Reward open slot*/
        game_card_levelUp,                  /*!< 유저 카드레벨업 Game card levelUp*/
        spec_reward_box,                    /*!< 상자 스펙 Specification Reward box*/
        spec_episode,                       /*!< Specification Episode*/
        user_episode,                       /*!< Userdata Not being used*/
        reward_episode,                     /*!< Reward Not being used*/
        reward_open_box_slot_jewel,         /*!< 유료 슬롯 오픈 Reward open jewel slot*/
        spec_box_idx_info,                  /*!< Deleted*/
        spec_box_type_info,                 /*!< Deleted*/
        spec_daily_bonus,                   /*!< Specification daily bonus*/
        reward_daily_bonus,                 /*!< 데일리 보상 Daily bonus reward*/
        reward_daily_bonus_check,           /*!< 데일리 보상 체크 Daily bonus reward*/
        game_get_daily_quest,               /*!< 데일리 퀘스트정보 Get daily quest*/
        game_set_daily_quest,               /*!< 데일리 퀘스트 변경 Set daily quest*/
        reward_daily_quest,                 /*!< 데일리 보상 용사의 문 Daily quest reward*/
        game_stage_continue,                /*!< 스테이지 이어하기 Game stage continue*/
        spec_option,                        /*!< 스펙 옵션 Specification Option*/
        game_set_tutorial,                  /*!< 튜토리얼 업데이트 Game set tutorial*/
        user_set_nickname,                  /*!< 유저 닉네임 변경 User setting nickname*/
        user_slot_remove,                   /*!< 유저 박스 에러발생시 해제 User slot remove*/
        user_slot_box,                      /*!< 유저 보상상자 슬롯 정보 User slot box*/
        spec_localized,                     /*!< 로컬라이징 Specification Localized*/
        test_data_initialize,               /*!< 테스트용도로 가지고 있는 Ca_uid 데이터 초기화 시키기, Testing Data Initialization*/
        spec_level,                         /*!< 레벨 스펙 Specification Level*/
        message_list,                       /*!< Mail list*/
        message_receive,                    /*!< Mail receive*/
        user_set_profile_img,               /*!< Reset User Profile Image*/
        spec_card_level,                    /*!< Specification Card Level*/
        spec_reward_access,                 /*!< Specification Access Reward*/
        reward_access_bonus,                /*!< Access reward Bonus*/
        spec_box_info,                      /*!< Specificication Box Infortmation */
        spec_stage_map,                     /*!< Specification StageMap*/
        spec_currency,                      /*!< Specification Currency*/
        spec_stage_challenge,               /*!< Specification Challenge Stage*/
        spec_challenge_card,                /*!< Specification Challenge Card*/
        spec_challenge_price,               /*!< Specification Challenge price*/
        challenge_info,                     /*!< Challenge Mode information*/
        challenge_enter,                    /*!< Enter to Challenge Mode*/
        challenge_round_start,              /*!< Start to Round Mode*/
        challenge_round_end,                /*!< End to Round Mode*/
        challenge_round_exit,               /*!< Exit to Round Mode*/
        challenge_result,                   /*!< Challenge result*/
        challenge_result_reward,            /*!< Challenge Claim Gift*/
        challenge_make_payment,             /*!< Purchase Power-up Cards*/
        challenge_buy_payment,              /*!< Purchase Reward Goblin Shop*/
        challenge_set_card_cache,           /*!< saving before shuffles*/
        challenge_set_deck,                 /*!< settings on deck in Challenge*/
        challenge_rank_hof,                 /*!< Check Hall of fame Ranking*/
        challenge_END = 5000,

        /// <summary>
        /// The pve members are offsets from this base, so pve_user_info is 6001 and
        /// pve_season_reward is 6004.
        /// </summary>
        ARENA_START = 6000,                 /*!< 아레나 시작 */
        pve_user_info = ARENA_START + 1,    /*!< get my pve info*/
        pve_start = ARENA_START + 2,        /*!< pve start*/
        pve_end = ARENA_START + 3,          /*!< pve end*/
        pve_season_reward =  ARENA_START + 4, /*!< pve season end reward.*/
        ARENA_END = 7000,    /*!< 아레나 종료 */
        reward_open_box = 9000,                 /*!< Reward open*/
        /// <summary>
        /// Members after an explicit value count up from it, so game_card_abilityInit is 10001 and
        /// user_set_attribute is 10006.
        /// </summary>
        game_card_abilityUp = 10000,        /*!< Ability up*/
        game_card_abilityInit,              /*!< Ability initialization*/
        user_get_attribute,                 /*!< Get personality*/
        user_init_attribute,                /*!< Initialization personality*/
        spec_attribute,                     /*!< Specification personality*/
        user_buy_attribute_page,            /*!< Personality page purchase*/
        user_set_attribute,                 /*!< Setting personality*/
        /// <summary>
        /// NewStage starts another numbered run; the members that follow, through spec_deck_ap,
        /// continue from 11000.
        /// </summary>
        NewStage = 11000,                   /*!< 새로운 스테이지*/
        game_stage_push_bonus,              /*!< 스테이지 스페셜 상자 클릭 시에 이벤트 결과*/
        spec_dispatch_airship,              /*!< 원정 스펙*/
        dispatch_user_info,                 /*!< 유저 기본 정보 요청*/
        dispatch_refresh_list,              /*!< 원정 리스트 요청*/
        dispatch_airship_upgrade,           /*!< 원정 장비 업그레이드 체크*/
        dispatch_airship_complete,          /*!< 원정 보상 받기*/
        dispatch_advertising,               /*!< 원정 광고 보상 배수*/
        dispatch_start,                     /*!< 원정 시작*/
        dispatch_cancel,                    /*!< 원정 도중 회수*/
        dispatch_complete,                  /*!< 보상 완료 처리 및 받기*/

        spec_pve_tier,                      /*!< 아레나 계급 테이블  ready */
        spec_pve_reward,                    /*!< 아레나 시즌 보상 테이블 */
        pve_rank_master,                    /*!< 아레나 마스터 랭커 */
        pve_rank_hof,                       /*!< 아레나 명예의 전당 랭커 */
        spec_card_ap,                       /*!< 카드별 아레나 전투력 스펙 */
        spec_deck_ap,                       /*!< 아레나 전투 보정 스텍 스펙 */
    }
    public evCallBackNet onCallBack;
    [HideInInspector]
    private bool _bBackgroundSend = false;

    [Header("[인트로 캔버스]")]
    public int introCurIdx = 0;
    /// <summary>
    /// Set to the queue length once the startup batch is reserved, so it counts only requests that
    /// really go over the network.
    /// </summary>
    public int introMaxIdx = 0;
    public Text _txtExplain;
    public Text _txtPercent;
    public Slider _sliderLoading;
    public ProgressBarPro _progressBarObj;
    public GameObject _goIntroCvs;
    /// <summary>
    /// Overlay shown while a request is in flight; IsNetWorking reports its active state rather
    /// than the busy flag.
    /// </summary>
    public GameObject _goNetworkingCvs;
    public Button _btnCauidReset;
    public Button _btnEn;
    public Button _btnKr;
    public Button _btnVtn;
    public Button _btnTh;

    /// <summary>
    /// Last server error code, or 577 after a timeout; it is stored before the alert canvas opens,
    /// so the alert reads the current value.
    /// </summary>
    public int _errorCode;
    /// <summary>
    /// True from Protocol_Send until a reply succeeds, carries an error code, or Update's timeout
    /// fires. While it is true, new sends are refused and Update keeps counting the timeout.
    /// </summary>
    public bool _bNetworkIng;
    /// <summary>
    /// Seconds spent on the request in flight; Protocol_Send resets it to zero and Update adds each
    /// frame's delta time.
    /// </summary>
    public float curTimeoutSecond;
    /// <summary>
    /// Flag of 0 or 1, mirrored in the "bTodayConnectTimer" preference; 0 means the connect timer
    /// has not yet been started today.
    /// </summary>
    private int bTodayConnectTimer;
    /// <summary>
    /// Reused buffer for the joined version string and the percent label; it is created in Awake
    /// after the test-mode return, so it stays null in TEST_MODE.
    /// </summary>
    private StringBuilder _sb;
    /// <summary>
    /// Set by requests that open the reward popup in its waiting state. While it is true,
    /// CommonGoods does not overwrite gold, jewel and energy with the reply's totals. ClearGoodsPos
    /// resets it at the end of the next successful reply's CommonGoods call.
    /// </summary>
    private bool bExceptBoxOpen;
    /// <summary>
    /// Purchase record from the store; when it is non-null, a game_buy_payment reply logs it as a
    /// purchase event.
    /// </summary>
    public PurchaseEventArgs _PurchasedData;
    /// <summary>
    /// Invoked by the single-card SetUserCard with each card it stores; OnDestroy clears it.
    /// </summary>
    public Action<UserCardData> CardDataUpdateCallback;
    public Action NicknameChangedCallback;
    /// <summary>
    /// Static, so it survives scene loads; ActionWhenInitSendingFinished sets it once the startup
    /// batch has been handled.
    /// </summary>
    public static bool isInitSendingFinished;
    private const int DEFAULT_GENERAL_INDEX = 32;
    

    /// <summary>
    /// Pending requests in FIFO order; SendFirstPacketInProtocolQueue removes one item per send,
    /// and the error, timeout and reset paths clear it.
    /// </summary>
    private Queue<RequestPacketDataBase> protocolQueue = new Queue<RequestPacketDataBase>();
    /// <summary>
    /// Completion actions in reservation order, only for requests that supplied one; requests
    /// without an action add nothing here, so this queue can be shorter than protocolQueue.
    /// </summary>
    private Queue<CallbackFuncBase> callbackFuncQueue = new Queue<CallbackFuncBase>();

    /// <summary>
    /// Positions set through the SetGoods*Pos methods and zeroed again by ClearGoodsPos after every
    /// successful reply.
    /// </summary>
    private Vector3 goodsGoldPos = new Vector3(0, 0, 0);
    private Vector3 goodsEnergyPos = new Vector3(0, 0, 0);
    private Vector3 goodsJewelPos = new Vector3(0, 0, 0);

    /// <summary>
    /// Stores server time minus local time in the units Util.GetLocalUnixTime returns; e.g. a
    /// server value of 1000 against a local 990 stores 10.
    /// </summary>
    private void RefreshUtToLocalDistanceTime(int utc)
    {
        _utcLocalDistanceTime = utc - Util.GetLocalUnixTime();
    }

    /// <summary>
    /// Reads the overlay, not _bNetworkIng, so a background send, which hides the overlay, reports
    /// false while it is still in flight.
    /// </summary>
    public bool IsNetWorking()
    {
        return _goNetworkingCvs.activeSelf;
    }

    /// <summary>
    /// Language picked with the intro buttons; while it is empty, the country from the check_auth
    /// reply is used instead.
    /// </summary>
    private string _lang = "";
    /// <summary>
    /// Writes the code into MNUserData at once; Protocol_check_auth_Res later keeps this choice
    /// over the server's country when it is non-empty.
    /// </summary>
    public void OnClickLangEdit(string lang)
    {
        _lang = lang;
        MNUserData.instance.country = _lang;
    }

    #region Awake, Start, Update, OnClick,
    void Awake()
    {
        // A second copy, e.g. one created by reloading the first scene, destroys itself before
        // wiring anything, so instance keeps pointing at the original object.
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        // Test mode leaves every intro button unwired and _sb unallocated.
        if (TEST_MODE) return;
        _btnCauidReset.onClick.AddListener(() =>
        {
            OnClickCauidReset();
        });
        // Each button stores its country code through OnClickLangEdit.
        _btnEn.onClick.AddListener(() => { OnClickLangEdit("US"); });
        _btnKr.onClick.AddListener(() => { OnClickLangEdit("KR"); });
        _btnVtn.onClick.AddListener(() => { OnClickLangEdit("VN"); });
        _btnTh.onClick.AddListener(() => { OnClickLangEdit("TH"); });

        //라이브 모드일경우 언어 버튼 숨기기
        if (IRVManager.instance.ServerPick.Equals(eServerPick.Live))
        {
            _btnEn.gameObject.SetActive(false);
            _btnKr.gameObject.SetActive(false);
            _btnVtn.gameObject.SetActive(false);
            _btnTh.gameObject.SetActive(false);
        }
        // Shown for every server here; Start hides it again when the Live server is picked.
        _btnCauidReset.gameObject.SetActive(true);

        // Input is limited to a single touch for the whole game.
        Input.multiTouchEnabled = false;
        _sb = new StringBuilder();
    }

    void Start()
    {
        MNAppEvent.instance.LoadingPerformance_SendEvent("04. Load Complete Manager", false);

        if (TEST_MODE)
        {
            // Test mode only queues the spec tables and never checks the version or authenticates.
            TestModeSpecDataProtocols();
            return;
        }

        //라이브 모드일경우 리셋버튼 숨기기
        if (IRVManager.instance.ServerPick.Equals(eServerPick.Live))
            _btnCauidReset.gameObject.SetActive(false);


        MGSound.instance.playBgm("tws_bgm_lobby", true);

        //패키지 유효성 검사 실패. -> 통신 차단
        if (!Util.IsValidPacakge())
        {
            // An invalid package stops here: no version check is sent, so nothing in the request
            // chain ever starts.
            PopupServerAlert.eAlertType = eServerAlertType.INVALIDPACKAGE;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
            return;
        }

        // The version check is the first request of the whole chain. When login has not already
        // passed, it waits for the Google sign-in callback before being sent.
        if (NORNEVOPlatformService.instance.bLoginPass)
        {
            Protocol_check_version_Req();
        }
        else
        {
            NORNEVOPlatformService.instance.GoogleLogin(() => {
                Protocol_check_version_Req();
                MNAppEvent.instance.LoadingPerformance_SendEvent("05. Google Log-in Complete", false);
            });
        }
        
    }

    /// <summary>
    /// Waits for the end of the frame, then until the reachability verifier reports a verified
    /// network, then asks the verifier to check again.
    /// </summary>
    IEnumerator waitForNetwork()
    {
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(IRVManager.instance._internetReachabilityVerifier.waitForNetVerifiedStatus());
        UnityEngine.Debug.LogWarning("waitForNetwork coroutine succeeded and stopped.");
        IRVManager.instance._internetReachabilityVerifier.forceReverification();
    }

    void Update()
    {
        if (TEST_MODE) return;
        if (_bNetworkIng)
        {
            curTimeoutSecond = curTimeoutSecond + Time.deltaTime;
            // Times out the single request in flight; e.g. with a limit of 10, the branch fires on
            // the first frame whose accumulated delta time reaches 10.
            if (curTimeoutSecond >= NetworkEntityData.NETWORK_TIMEOUT_SECOND)    //TIME OUT
            {
                curTimeoutSecond = 0f;
                _bNetworkIng = false;
                _goNetworkingCvs.SetActive(false);

                // Both queues are dropped, so no request or callback queued behind the abandoned
                // one runs later. Because _bNetworkIng is already false, the next explicit send
                // starts cleanly.
                protocolQueue.Clear();
                callbackFuncQueue.Clear();

                PopupServerAlert.eAlertType = eServerAlertType.ERROR;
                // The fixed code 577 is what the alert reads for a timeout.
                MNNetwork.instance._errorCode = 577;
                MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
            }
        }
    }

    private void OnDestroy()
    {
        // Releases the card-update subscriber when this object goes away, including a duplicate
        // destroyed in Awake.
        CardDataUpdateCallback = null;
    }

    #endregion //Awake, Start, Update, OnClick,

    #region 테스트모드
    /// <summary>
    /// Reserves an energy check and starts sending at once.
    /// </summary>
    private void TestCheckEnergy()
    {
        this.Protocol_game_check_energy_Req();
        SendFirstPacketInProtocolQueue();
    }
    /// <summary>
    /// With TEST_MODE set, each of these loaders skips the local cache and reserves a server
    /// request, so all five tables are fetched.
    /// </summary>
    private void TestModeSpecDataProtocols()
    {
        this.Protocol_spec_stage_map_Req();
        this.Protocol_spec_localized_Req();
        this.Protocol_spec_stage_Req();
        this.Protocol_spec_card_Req();
        this.Protocol_spec_option_Req();
        SendFirstPacketInProtocolQueue();
    }
	#endregion

	#region Proctocol Request
	/// <summary>
	/// Reserves the full startup batch in a fixed order once authentication has succeeded. Spec
	/// loaders whose cached JSON matches the server version apply it synchronously and reserve
	/// nothing, so the queue holds only what must really be fetched. That is why introMaxIdx is
	/// taken from the queue length after all reservations.
	/// </summary>
	private void RequestAndSendInitProtocols()
    {
        //스펙 요청
        this.introMaxIdx = 0;
        this.Protocol_spec_localized_Req();
        // These spec loaders read _checkVersion.spec_version, so this batch can only run after the
        // check_version reply has been stored; spec_version must hold an entry for each table name
        // they look up.
        this.Protocol_spec_stage_map_Req();
        this.Protocol_spec_dispatch_airship_Req();
        this.Protocol_spec_card_Req();
        this.Protocol_spec_stage_Req();
        this.Protocol_spec_reward_box_Req();
        this.Protocol_spec_level_Req();
        this.Protocol_spec_card_level_Req();
        this.Protocol_spec_currency_Req();
        this.Protocol_spec_shop_Req();
        this.Protocol_spec_option_Req();
        this.Protocol_spec_daily_bonus_Req();
        this.Protocol_spec_box_info_Req();
        this.Protocol_spec_reward_access_Req();
        // user_start_data is reserved before spec_attribute, so AttributeDataGet has filled the
        // stored attribute pages before Protocol_spec_attribute_Res runs Datainit on them.
        this.Protocol_user_start_data_Req();
        this.Protocol_user_slot_box_Req();
        this.Protocol_user_card_Req();
        this.Protocol_dispatch_user_info_Req();
        this.Protocol_pve_user_info_Req();
        this.Protocol_pve_rank_hof_Req();
        this.Protocol_pve_rank_master_Req();
        // spec_attribute is always fetched from the server; its reply rebuilds _attribute_info
        // from the pages stored earlier in this batch.
        this.Protocol_spec_attribute();
        this.Protocol_spec_pve_tier_Req();
        this.Protocol_spec_pve_reward_Req();
        this.Protocol_spec_card_ap_Req();
        this.Protocol_spec_deck_ap_Req();
        this.Protocol_game_get_daily_quest_Req();
        
        // user_stage is reserved last and carries the batch's only callback, so
        // ActionWhenInitSendingFinished runs after every other startup reply has been handled.
        this.Protocol_user_stage_Req(() =>
        {
            ActionWhenInitSendingFinished();
        });

        //맨 처음 유저를 인트로에서 퍼센테이지에 쓰기 위해 사용했던 MaxIdx를 SendFirstPacket()에서 또 사용함.
        //잘못 건드릴 경우 퍼센테이지가 100%이상으로 올라갈때가 있으니 건드리지 말것
        this.introMaxIdx = this.protocolQueue.Count;    

        //프로토콜 요청 시작
        SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// Finishes startup: stage reward data is pushed, load events are sent, and after a one-second
    /// delay the player is routed by tutorial progress.
    /// </summary>
    private void ActionWhenInitSendingFinished()
    {
        // Runs as the user_stage callback, so both the stage specs and the user's stage records
        // are loaded at this point.
        MNSpecData.instance.PushRewardStageData();

        MNAppEvent.instance.LoadingPerformance_SendEvent("18. Load Complete User Data", false);
        MNAppEvent.instance.DailyPlayerStatus_SendEvent();

        IntroCurUpdate(MNSpecData.instance.GetText(77));    //Loading user's data
		TutorialManager.instance.CheckToturialUser();
		// Routing waits one second; the branches below read tutorial_step from check_auth and
		// last_stage from the start-data reply.
		Util.CallFuncAfterTime(1, () => 
        {
            //Tutorial을 처음 시작하는 유저는 강제로 튜토리얼 씬으로 이동
           
            if(MNUserData.instance.tutorial_step == 0 && MNUserData.instance.last_stage == 0)
            {
                // A brand-new player (tutorial_step 0 and last_stage 0) goes straight into stage
                // 1: the step is set to 1 locally, the stage start is queued and sent, and the
                // stage scene loads without waiting for that reply.
                MNSpecData.instance.SetStage(1);
                MNUserData.instance.tutorial_step = 1;
                this.Protocol_game_stage_start_Req(1);
                SendFirstPacketInProtocolQueue();
                MNUI.instance.CreateCanvas(eCanavs.CvsStageInfo, false);
                MoveToStageScene();
                return;
            }
            else if (MNUserData.instance.tutorial_step <= 6 && MNUserData.instance.last_stage <= 3)
            {
                // Players still early in the tutorial, e.g. tutorial_step 4 with last_stage 2, go
                // home and resume the tutorial. A step of 7 or a last_stage of 4 falls through to
                // the lobby.
                MNScene.instance.MoveHomeScene();
                MNUI.instance.PopFullScreen();
                MNUI.instance.CreateCanvas(eCanavs.CvsStageInfo);
                MNUI.instance.TutorialTest();
                return;
            }

            //튜토리얼을 다 끝낸 유저라면 로비씬으로 이동
            NetworkEntityData.NoticeCheckTodayShow = PlayerPrefEx.getInt("NoticeCheckTodayShow" + MNUserData.instance.cauid, 0);
            // Everyone else lands in the lobby in adventure mode, after the per-account notice
            // preference has been read.
            MNScene.instance.MoveHomeScene("CvsLobby");
            MNUserData.instance.InGameType = eInGameType.Adventure;
        });

        UnityEngine.Debug.LogWarning("=============== ActionWhenInitSendingFinished");
        // Set immediately, one second before the delayed routing above runs.
        isInitSendingFinished = true;

        MNAppEvent.instance.LoadingPerformance_SendEvent("19. Load Complete Data", false);

		// Links the push-notification SDK's external user id to this account's cauid.
		OneSignal.SetExternalUserId(MNUserData.instance.cauid.ToString());
		UnityEngine.Debug.LogWarning("========= SetExternalUserId : " + MNUserData.instance.cauid.ToString());
	}

	/// <summary>
	/// Queues one request without sending it. Callers then call SendFirstPacketInProtocolQueue, or
	/// rely on the running chain, because CallBack_Result sends the next queued request after each
	/// successful reply.
	/// </summary>
	private void ReserveProtocol(NetWork_Type n_Type, JSONObject param, bool cauidBase = false, Action callFunc = null, bool bBackgroundSend = false)
    {
        this._bBackgroundSend = bBackgroundSend;
        // These three commands always go out in the background, whatever the caller passed, so
        // their overlay never shows.
        if (n_Type == NetWork_Type.game_set_daily_quest 
            || n_Type == NetWork_Type.challenge_set_card_cache 
            || n_Type == NetWork_Type.challenge_set_deck)
        {
            this._bBackgroundSend = true;
        }
        // Every reservation enqueues exactly one request; the callback, when given, goes to the
        // parallel queue tagged with the same type so it can be matched to the reply.
        protocolQueue.Enqueue(new RequestPacketDataBase(n_Type, param, cauidBase));
        if (callFunc != null)
            callbackFuncQueue.Enqueue(new CallbackFuncBase(n_Type, callFunc)); 

    }

    /// <summary>
    /// Sends at most one request. If one is already in flight this does nothing, and the pending
    /// item is sent later by CallBack_Result. An empty queue is a no-op.
    /// </summary>
    public void SendFirstPacketInProtocolQueue()
    {
        if (_bNetworkIng)
        {
            UnityEngine.Debug.LogWarning(">>>>>>>>>> Waiting Prev Network Protocol.......");
            return;
        }

        if (protocolQueue.Count > 0)
        {
            // The busy check above means Protocol_Send's own busy guard cannot reject this
            // dequeued item.
            RequestPacketDataBase data = protocolQueue.Dequeue();
            Protocol_Send(data.networkType, data.param, data.cauidBase);
        }
    }


    #region 테스트 코드용
    /// <summary>
    /// Drops all pending work and asks the server to wipe this account's data; the reply to that
    /// request quits the application.
    /// </summary>
    public void OnClickCauidReset()
    {
        // Set to -1, so the next IntroCurUpdate call brings it back to 0.
        introCurIdx = -1;
        protocolQueue.Clear();
        callbackFuncQueue.Clear();
        // Reserves nothing when the stored cauid is -1, in which case the send below finds an
        // empty queue.
        this.Protocol_test_data_initialize();
        instance.SendFirstPacketInProtocolQueue();
    }
	#endregion
	#endregion

	/// <summary>
	/// Advances the intro loading bar by one reply. E.g. with introMaxIdx 20, the 5th call gives
	/// 5/20 = 0.25, shown as "25%"; the 20th call shows 100% and hides the intro canvas one second
	/// later. Once the intro canvas is inactive it returns at once, so later replies that call it
	/// change nothing.
	/// </summary>
	public void IntroCurUpdate(string infoStr = "")
    {
        if (_goIntroCvs.activeSelf == false) return;
        if (string.IsNullOrEmpty(infoStr)) 
            infoStr = MNSpecData.instance.GetText(78);  //Loading
        introCurIdx++;
        this._progressBarObj.Value = (float)introCurIdx / (float)introMaxIdx;
        this._txtExplain.text = infoStr;
        // The shared builder is emptied before reuse because the version check also writes into
        // it.
        _sb.Remove(0, _sb.Length);
        _sb.AppendFormat("{0}%", Math.Round(this._progressBarObj.Value * 100));
        this._txtPercent.text = _sb.ToString();
        // Uses >= rather than ==, so a call past the queued count still schedules the canvas to
        // close.
        if (introCurIdx >= introMaxIdx)
        {
            Util.CallFuncAfterTime(1, () =>
            {
                this._goIntroCvs.SetActive(false);
            });
        }
    }

    #region Auth Section
    #region [0] 버전체크
    /// <summary>
    /// Sent directly instead of through the queue, and without a token, because token_key is only
    /// filled in by the check_auth reply.
    /// </summary>
    public void Protocol_check_version_Req()
    {
        if (NetworkEntityData.ContryCode.Equals("KR"))
            _txtExplain.text = "버전 체크중";
        else
            _txtExplain.text = "CHECKING VERSION";

        JSONObject param = new JSONObject();
        // The device id is copied into MNUserData here; check_auth later reads it from there.
        MNUserData.instance.device_id = NetworkEntityData.UserDeviceID;
        param.AddField("device_id", MNUserData.instance.device_id);     
        param.AddField("device_os", NetworkEntityData.UserDeviceOS);
        _sb.Remove(0, _sb.Length);
        string[] versionArr = new string[0];
        // Joins the dotted bundle version into one digit string, e.g. "1.2.3" becomes "123". The
        // reply handler passes both this and the server's version through Convert.ToInt32, so
        // every part must be numeric.
        versionArr = BundleVersion.bundleversion.Split('.');
        for (int i = 0; i < versionArr.Length; ++i)
        { 
            _sb.Append(versionArr[i]); 
        }
        NetworkEntityData.GameVersion = this._sb.ToString();    //@@@@@APK UPDATE개편 WIZCLASSIC 1.0.008 -> 008

        // Notice requests send this same joined version string.
        NetworkEntityData.NoticeVersion = NetworkEntityData.GameVersion;
        param.AddField("version",NetworkEntityData.GameVersion);
        // Goes out immediately with tokenReq false, bypassing the queue.
        Protocol_Send(NetWork_Type.check_version, param, false, false);
    }

    private PacketDataCheckVersion _checkVersion;
    /// <summary>
    /// Keeps the parsed reply in _checkVersion, which every spec loader reads later for table
    /// versions, and decides whether the startup chain continues.
    /// </summary>
    void Protocol_check_version_Res(string trimmedStr)
    {
        _checkVersion = JsonUtility.FromJson<PacketDataCheckVersion>(trimmedStr);

        // clientVersion holds the server's version; e.g. a server value of 124 against a local 123
        // takes the update branch, while an equal or lower value continues to authentication.
        int clientVersion = Convert.ToInt32(_checkVersion.result.version);
        int gameVersion = Convert.ToInt32(NetworkEntityData.GameVersion);
        MNUserData.instance.localized = _checkVersion.localized;     //로컬라이징 버전을 선판독해서 이제버전과 일치하면 해당 프로토콜을 생략하고 저장되어있는 로컬값을 가져올 수 있게 한다.
        // Maintenance (state 1) is tested before the version; both that branch and the update
        // branch stop the chain, since no auth request is sent.
        if (_checkVersion.result.state == 1)
        {
            _goIntroCvs.SetActive(false);
            UnityEngine.Debug.LogWarning("=== 서버 점검 중");

            PopupServerAlert.eAlertType = eServerAlertType.MAINTENANCE;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
        }
        else if(clientVersion > gameVersion)
        {
            _goIntroCvs.SetActive(false);
            UnityEngine.Debug.LogWarning("=== 새로운 업데이트가 존재함");

            PopupServerAlert.eAlertType = eServerAlertType.UPDATE;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
        }
        else
        {
            UnityEngine.Debug.LogWarning("=== 버전 일치 인증 프로세스 시작");
            
            // Only this branch continues the startup chain.
            this.Protocol_check_auth_Req();
        }
        MNAppEvent.instance.LoadingPerformance_SendEvent("06. Version Check Complete", false);

    }


    public void Protocol_check_auth_Req()
    {
        JSONObject param = new JSONObject();
        // A missing preference reads as 0, which means no account is known yet.
        int cauid = PlayerPrefEx.getInt("cauid");
        // This first choice is replaced just below: FirstAPI with the platform user id when login
        // passed and the social user is authenticated, otherwise FirstGuest. The stored cauid is
        // still sent as ca_uid whenever it is non-zero.
        int authType = cauid == 0 ? (int)Auth_Type.FirstGuest : (int)Auth_Type.CaUid_Login;

        if (NORNEVOPlatformService.instance.bLoginPass && Social.localUser.authenticated)
        {
            authType = (int)Auth_Type.FirstAPI;
            param.AddField("verify_type", "Google");
            param.AddField("verify_id", Social.localUser.id);
        }
        else
        {
            authType = (int)Auth_Type.FirstGuest;
        }


        // The authentication state and local user id are cached on MNUserData as they are at send
        // time.
        MNUserData.instance._authenticated = Social.localUser.authenticated;
        MNUserData.instance._localUserId = Social.localUser.id;
        

        param.AddField("type", authType);
        if (cauid != 0) param.AddField("ca_uid", cauid);
        param.AddField("device_id", MNUserData.instance.device_id);
        UnityEngine.Debug.LogWarning(string.Format("MNUserData.instance.device_id:{0}", MNUserData.instance.device_id));
        param.AddField("device_os", NetworkEntityData.UserDeviceOS);
        param.AddField("version", NetworkEntityData.GameVersion);
        param.AddField("ad_id", NetworkEntityData.AdvertisingID);
        // mat_id is always sent empty.
        param.AddField("mat_id", "");
        // An empty country code goes out as "unknown".
        if (!NetworkEntityData.ContryCode.Equals(""))
            param.AddField("country", NetworkEntityData.ContryCode);
        else
            param.AddField("country", "unknown");
        // Sent directly without a token, like check_version.
        Protocol_Send(NetWork_Type.check_auth, param, false, false);
    }

    /// <summary>
    /// Persists cauid and auth_key, keeps the session token in memory only, records the tutorial
    /// step and language, and then starts the startup batch.
    /// </summary>
    void Protocol_check_auth_Res(string trimmedStr)
    {
        PacketDataCheckAuth _checkAuth = JsonUtility.FromJson<PacketDataCheckAuth>(trimmedStr);
        MNUserData.instance.cauid = _checkAuth.result.ca_uid;
        PlayerPrefEx.setInt("cauid", MNUserData.instance.cauid);

        MNUserData.instance.auth_key = _checkAuth.result.auth_key;
        PlayerPrefEx.setString("auth_key", MNUserData.instance.auth_key);

        // token_key is not written to preferences; every later request reads it from MNUserData.
        MNUserData.instance.token_key = _checkAuth.result.token_key;
        MNUserData.instance.verify_id = _checkAuth.result.verify_id;
        MNUserData.instance.exist = _checkAuth.result.exist;
        MNUserData.instance.staff = _checkAuth.result.staff;
        MNUserData.instance.today_first_login = _checkAuth.result.today_first_login;

        MNUserData.instance.tutorial_step = _checkAuth.result.tutorial_step;
        UnityEngine.Debug.LogWarning("========= 최초 tutorial_step : " + MNUserData.instance.tutorial_step);

        // A language chosen on the intro buttons wins over the server's country.
        if(string.IsNullOrEmpty(_lang))
            MNUserData.instance.country = _checkAuth.result.country;
        else
            MNUserData.instance.country = _lang;

		// Registration is logged only when no first-time step is recorded yet and the tutorial has
		// not started; a per-cauid "_registered" preference is set at the same time.
		if (MNAppEvent.instance.GetFirstTimeStep() == -1 && MNUserData.instance.tutorial_step == 0)
		{
			PlayerPrefEx.setBool(MNUserData.instance.cauid + "_registered", true);
			MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("01. Player Registered", 0);
		}

        MNAppEvent.instance.LoadingPerformance_SendEvent("07. UID Check Complete", false);

        // On the first login of the day, both the connect-timer flag and the accumulated connect
        // time restart at 0 and are saved; otherwise the flag becomes 1 to mark a repeat login
        // today.
        if (_checkAuth.result.today_first_login.Equals("Y", StringComparison.Ordinal))
        {
            bTodayConnectTimer = 0;
            PlayerPrefEx.setInt("bTodayConnectTimer", bTodayConnectTimer);

            MNUserData.instance._connectAccumulateTime = 0;
            PlayerPrefEx.setInt("_connectAccumulateTime", MNUserData.instance._connectAccumulateTime);
        }
        else
        {
            bTodayConnectTimer = 1; //오늘 로그인을 두번째 이상했을 경우
        }


        // CallBack_Result returns right after this handler without its next-send step, so this
        // call both queues the batch and starts sending it.
        this.RequestAndSendInitProtocols();
    }
    #endregion //[0] 버전체크, 유저 인증과 

    #region Notice
    /// <summary>
    /// Only queued; it goes out when the caller or the running chain sends the queue.
    /// </summary>
    public void Protocol_check_notice_Req(Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("version", NetworkEntityData.NoticeVersion);
        param.AddField("language", NetworkEntityData.ContryCode);
        this.ReserveProtocol(NetWork_Type.check_notice, param, false, onCallEnd);
    }

    /// <summary>
    /// Stores the notice text in a static on PopupNotice for that popup to show.
    /// </summary>
    void Protocol_check_notice_Res(string trimmedStr)
    {
        PacketDataNotice _packetDataNotice = JsonUtility.FromJson<PacketDataNotice>(trimmedStr);
        UnityEngine.Debug.LogWarning("_noticeData : " + _packetDataNotice.result.text);
		PopupNotice._noticeData = _packetDataNotice.result.text;
	}
    #endregion //Notice

    #region User's Mail
    /// <summary>
    /// Uses the ca_uid/token params that Protocol_Send builds when cauidBase is true.
    /// </summary>
    public void Protocol_message_list_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.message_list, null, true, onCallEnd);
    }
    /// <summary>
    /// Rebuilds the mail list from scratch, so it always mirrors the latest reply; an empty result
    /// leaves the list empty.
    /// </summary>
    private void Protocol_message_list_Res(string trimmedStr)
    {
        MNSpecData.instance._specMessageInfoList.Clear();

        PacketDataMessageList MessageList = JsonUtility.FromJson<PacketDataMessageList>(trimmedStr);
        for (int i = 0; i < MessageList.result.Count; i++)
        {
            PacketDataMessageListItem MessageA = MessageList.result[i];
            MessageInfo mesInfo = new MessageInfo();

            mesInfo.SetData(MessageA);
            MNSpecData.instance._specMessageInfoList.Add(mesInfo);
        }
    }

    public void Protocol_message_receive_Req(int mid, int itemType, int itemIndex, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        param.AddField("mid", mid);

        // A box reward opens the reward popup in its waiting state and sets bExceptBoxOpen, so
        // CommonGoods does not apply the reply's totals for it.
        if ((eGoodsType)itemType == eGoodsType.Box)
        {
            bExceptBoxOpen = true;
            PopupRewardCommon.boxIndex = itemIndex;
            PopupRewardCommon cvsRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
            if (cvsRewardCommon != null) cvsRewardCommon.ShowBoxWaitEffect();
        }
        this.ReserveProtocol(NetWork_Type.message_receive, param,false, onCallEnd);
    }
    /// <summary>
    /// Applies the product info and goods, then stores every existing and new card through the
    /// single-card SetUserCard, which also fires CardDataUpdateCallback once per card.
    /// </summary>
    private void Protocol_message_receive_Res(string trimmedStr)
    {
        PacketDataMessageReceive MessageResponse = JsonUtility.FromJson<PacketDataMessageReceive>(trimmedStr);
        MNSpecData.instance._refreshProductInfo.SetData(MessageResponse);
        MNUserData.instance.SetUserCommonGoodsData(MessageResponse.common_goods);

        for(int i=0; i<MessageResponse.result.add_card.exist_card.Count; i++)
        {
            this.SetUserCard(MessageResponse.result.add_card.exist_card[i]);
        }

        for (int i = 0; i < MessageResponse.result.add_card.new_card.Count; i++)
        {
            this.SetUserCard(MessageResponse.result.add_card.new_card[i]);
        }
    }
    #endregion // User's Mail
    #region 유저 시작
    public void Protocol_user_start_data_Req()
    {
        this.ReserveProtocol(NetWork_Type.user_start_data, null, true, null);
    }

    /// <summary>
    /// Spreads the start-data reply across the user data; it runs inside the startup batch and adds
    /// one progress step.
    /// </summary>
    void Protocol_user_start_data_Res(string trimmedStr)
    {
		PacketDataUserStartDataResult userStart = JsonUtility.FromJson<PacketDataUserStartData>(trimmedStr).result;
        MNUserData.instance.SetUserStartData(userStart);    //1. 유저 초기 스타트 데이터 유저 정보에 Set
        SetUserDailyInfo(userStart.daily_info);             //2. 유저 데일리 보상 정보 Set
        SetUserDeck(userStart.user_deck);                   //4. 유저 덱 정보 Set
        SetUserEpisode(userStart.episode_info);             //5. 유저 에피소드 정보 Set~
        // Runs before the spec_attribute reply, whose Datainit merges these stored pages with the
        // spec list.
        AttributeDataGet(userStart.attribute_info, userStart.attribute_page_cnt, userStart.attribute_page);  //6. get personality
        // The access info must be stored before CheckConnectStartTimer, which reads its state.
        SetUserAccessRewardInfo(userStart.access_info);     //8. 접속 시간 Set

        //@@@@@APK UPDATE 12/9 메인 로비로 돌아왔을 경우 곧바로 프로토콜 요청,1분 카운트잡힘
        CheckConnectStartTimer();

        IntroCurUpdate("");
        
    }

    /// <summary>
    /// Splits the flat attribute list into one list per page and appends them to
    /// _attribute_local_data in page order. E.g. pagecount 2 with entries on pages 1, 2 and 1 gives
    /// page 1 two entries and page 2 one; entries on pages above pagecount are dropped. Pages
    /// already stored are not cleared first.
    /// </summary>
    private void AttributeDataGet(List<characteristicData> _attribute_info, int pagecount, int curentpage)
    {
        MNUserData.instance.attribute_page = curentpage; //init current page number
        MNUserData.instance.attribute_page_cnt = pagecount;//init max page number

        for (int i = 0; i < pagecount; i++)
        {
            List<characteristicData> chdata = new List<characteristicData>();
            for (int j = 0; j < _attribute_info.Count; j++)
            {
                if (_attribute_info[j].page == i + 1)
                {
                    // Each entry is copied into a new object rather than reusing the parsed one.
                    characteristicData chdt = new characteristicData();
                    chdt.ca_uid = _attribute_info[j].ca_uid;
                    chdt.idx = _attribute_info[j].idx;
                    chdt.page = _attribute_info[j].page;
                    chdt.point = _attribute_info[j].point;
                    chdata.Add(chdt);
                }
            }
            MNUserData.instance._attribute_local_data.Add(chdata);
        }
    }
    #endregion

    #region Arena -------------------------------------------------
    /// <summary>
    /// 마스터 급 랭커 정보
    /// </summary>
    public void Protocol_pve_rank_master_Req(Action onCallEnd = null)
    {
        // Sends the account id explicitly in param, so cauidBase stays false.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        this.ReserveProtocol(NetWork_Type.pve_rank_master, param, false, onCallEnd);
    }

    /// <summary>
    /// Keeps both the raw reply text and the parsed master-rank list.
    /// </summary>
    void Protocol_pve_rank_master_Res(string trimmedStr)
    {
        ArenaPveRankMasterInfo response = JsonUtility.FromJson<ArenaPveRankMasterInfo>(trimmedStr);
        MNUserData.instance._pve_rank_master.Clear();
        MNUserData.instance._pve_rank_master_json = "";
        MNUserData.instance._pve_rank_master_json = trimmedStr;
        MNUserData.instance._pve_rank_master = response.result.master_rank;

        IntroCurUpdate("");
    }

    /// <summary>
    /// 명예의 전당 랭커 list
    /// </summary>
    public void Protocol_pve_rank_hof_Req()
    {
        // Same explicit ca_uid param as the master-rank request.
        JSONObject param = new JSONObject();

        param.AddField("ca_uid", MNUserData.instance.cauid);
        this.ReserveProtocol(NetWork_Type.pve_rank_hof, param);
    }

    /// <summary>
    /// Parses with the master-rank type and takes only its hof_rank list, alongside the raw text.
    /// </summary>
    void Protocol_pve_rank_hof_Res(string trimmedStr)
    {
        ArenaPveRankMasterInfo response = JsonUtility.FromJson<ArenaPveRankMasterInfo>(trimmedStr);
        MNUserData.instance._pve_rank_hof_json = "";
        MNUserData.instance._pve_rank_hof_json = trimmedStr;
        MNUserData.instance._pve_rank_hof = response.result.hof_rank;

        IntroCurUpdate("");
    }




    /// <summary>
    /// my info (aram)
    /// </summary>
    public void Protocol_pve_user_info_Req(Action onCallEnd = null)
    {
        // Part of the startup batch; the reply replaces the whole stored arena info.
        JSONObject param = new JSONObject();

        param.AddField("ca_uid", MNUserData.instance.cauid);
        this.ReserveProtocol(NetWork_Type.pve_user_info, param, false, onCallEnd);
    }

    /// <summary>
    /// Replaces the whole arena info object; the pve_start and pve_end replies do the same.
    /// </summary>
    void Protocol_pve_user_info_Res(string trimmedStr)
    {
        ArenaUserInfo response = JsonUtility.FromJson<ArenaUserInfo>(trimmedStr);
        MNUserData.instance._arenaMyInfo = response;

        IntroCurUpdate("");
    }

    /// <summary>
    /// arena start (enemy find)
    /// </summary>
    public void Protocol_pve_start_Req(int toScore, int toCauid = 0, Action onCallEnd = null)
    {
        //변경하기 전 내 점수 저장 및 결과요청
        MNUserData.instance._arenaMyScoreTemp = MNUserData.instance._arenaMyInfo.result.pve_info.season_score;

        JSONObject param = new JSONObject();

        param.AddField("ca_uid", MNUserData.instance.cauid);

        // my_score comes from the arena info loaded at startup, so a pve_user_info reply must have
        // been handled before this is called.
        param.AddField("my_score", MNUserData.instance._arenaMyInfo.result.pve_info.season_score);

        param.AddField("to_score", toScore);
        // toCauid defaults to 0 when no specific opponent is given.
        param.AddField("to_ca_uid", toCauid);
        this.ReserveProtocol(NetWork_Type.pve_start, param, false, onCallEnd);
    }

    void Protocol_pve_start_Res(string trimmedStr)
    {
        ArenaUserInfo response = JsonUtility.FromJson<ArenaUserInfo>(trimmedStr);
        MNUserData.instance._arenaMyInfo = response;
    }

    /// <summary>
    /// arena end (result)
    /// </summary>
    public void Protocol_pve_end_Req(int myResult, int toResult, int myScore, int toScore, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();

        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("my_result", myResult);
        param.AddField("to_result", toResult);
        param.AddField("my_score", myScore);
        param.AddField("to_score", toScore);
        // Results and scores go out exactly as given; the reply replaces the stored arena info.
        this.ReserveProtocol(NetWork_Type.pve_end, param, false, onCallEnd);
    }

    void Protocol_pve_end_Res(string trimmedStr)
    {
        ArenaUserInfo response = JsonUtility.FromJson<ArenaUserInfo>(trimmedStr);
        MNUserData.instance._arenaMyInfo = response;
    }

    /// <summary>
    /// reward receive season no update
    /// </summary>
    public void Protocol_pve_season_reward_Req(Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();

        param.AddField("ca_uid", MNUserData.instance.cauid);
        this.ReserveProtocol(NetWork_Type.pve_season_reward, param, false, onCallEnd);
    }

    /// <summary>
    /// Copies only the five season-reward fields into the stored arena info, leaving the rest
    /// untouched, and then applies the goods totals.
    /// </summary>
    void Protocol_pve_season_reward_Res(string trimmedStr)
    {
        ArenaSeaonReward response = JsonUtility.FromJson<ArenaSeaonReward>(trimmedStr);
        MNUserData.instance._arenaMyInfo.result.pve_info.season_rwd_state = response.result.season_rwd_state;
        MNUserData.instance._arenaMyInfo.result.pve_info.season_rwd_tier = response.result.season_rwd_tier;
        MNUserData.instance._arenaMyInfo.result.pve_info.season_rwd_rank = response.result.season_rwd_rank;
        MNUserData.instance._arenaMyInfo.result.pve_info.season_rwd_type = response.result.season_rwd_type;
        MNUserData.instance._arenaMyInfo.result.pve_info.season_rwd_count = response.result.season_rwd_count;

        MNUserData.instance.SetUserCommonGoodsData(response.common_goods);  //국보하고 진주 보상에 대해서 유저 데이터에서 강제 갱신
    }
    #endregion //Arena
    #region 원정
    /// <summary>
    /// Type and Idx use capitalised keys, as every dispatch command here does.
    /// </summary>
    public void Protocol_dispatch_complete_Req(int type, int idx, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Type", type);
        param.AddField("Idx", idx);
        this.ReserveProtocol(NetWork_Type.dispatch_complete, param, false, onCallEnd);
    }
    /// <summary>
    /// Stores the dispatch state and goods, then refreshes both stone counters on the bottom chest
    /// when that UI exists.
    /// </summary>
    private void Protocol_dispatch_complete_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        SetUserDispatchData(dispatchResponse);  //저장 유무조차 확인하지 말고
        MNUserData.instance.SetUserCommonGoodsData(dispatchResponse.common_goods); 

        //이미 모험씬에 들어와 있을경우에는 재화를 이미 재설정해서 넣어두었으니 열었었을경우 강제로 인그게임 재화로 바꿔줌
		if (CvsBottomChest.instance != null)
		{
            CvsBottomChest.instance.RefreshWstone(eWstoneType.StarWstone);
            CvsBottomChest.instance.RefreshWstone(eWstoneType.Wstone);
        }
		
	}

    public void Protocol_dispatch_advertising_Req(int type, int idx, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Type", type);
        param.AddField("Idx", idx);
        this.ReserveProtocol(NetWork_Type.dispatch_advertising, param, false, onCallEnd);
    }
    private void Protocol_dispatch_advertising_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        SetUserDispatchData(dispatchResponse);  //저장 유무조차 확인하지 말고
    }

    public void Protocol_dispatch_airship_complete_Req(int type, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Type", type);
        this.ReserveProtocol(NetWork_Type.dispatch_airship_complete, param, false, onCallEnd);
    }
    private void Protocol_dispatch_airship_complete_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        SetUserDispatchData(dispatchResponse);  //저장 유무조차 확인하지 말고
    }

    public void Protocol_dispatch_airship_upgrade_Req(Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        this.ReserveProtocol(NetWork_Type.dispatch_airship_upgrade, param, false, onCallEnd);
    }
    /// <summary>
    /// Only user_airship is replaced; the stored dispatch list, dispatch deck and level stay as
    /// they were, since SetUserDispatchData is not called.
    /// </summary>
    private void Protocol_dispatch_airship_upgrade_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        
        MNUserData.instance.userDispatchData.result.user_airship = dispatchResponse.result.user_airship;
    }


    public void Protocol_dispatch_refresh_list_Req(int type = 0, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Type", type);
        this.ReserveProtocol(NetWork_Type.dispatch_refresh_list, param, false, onCallEnd);
    }
    private void Protocol_dispatch_refresh_list_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        SetUserDispatchData(dispatchResponse);  //저장 유무조차 확인하지 말고
    }

    /// <summary>
    /// Uses the ca_uid/token params and is part of the startup batch, hence the progress step in
    /// its reply.
    /// </summary>
    public void Protocol_dispatch_user_info_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.dispatch_user_info, null, true, onCallEnd);
    }
    private void Protocol_dispatch_user_info_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        SetUserDispatchData(dispatchResponse);
        IntroCurUpdate("");
    }

    /// <summary>
    /// Always sends CardIdx1 to CardIdx3: missing slots become 0 and indices past the third are
    /// ignored; e.g. {5, 9} sends 5, 9, 0.
    /// </summary>
    public void Protocol_dispatch_start_Req(int dispatchIdx, int[] cardIndices, Action callback)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Idx", dispatchIdx);
        for (int i = 0; i < 3; ++i)
        {
            if (i < cardIndices.Length)
                param.AddField("CardIdx" + (i + 1), cardIndices[i]);
            else
                param.AddField("CardIdx" + (i + 1), 0);

        }
        this.ReserveProtocol(NetWork_Type.dispatch_start, param, false, callback);
    }
    private void Protocol_dispatch_start_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        SetUserDispatchData(dispatchResponse);
    }
    public void Protocol_dispatch_cancel_Req(int dispatchIdx, Action callback)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Idx", dispatchIdx);
        this.ReserveProtocol(NetWork_Type.dispatch_cancel, param, false, callback);
    }
    private void Protocol_dispatch_cancel_Res(string trimmedStr)
    {
        PacketDataUserAirShipData dispatchResponse = JsonUtility.FromJson<PacketDataUserAirShipData>(trimmedStr);
        SetUserDispatchData(dispatchResponse);
    }
    #endregion // ---- 원정 영역
    #region 유저 카드 
    public void Protocol_user_card_Req()
    {
        this.ReserveProtocol(NetWork_Type.user_card, null, true);
    }

    /// <summary>
    /// The list overload of SetUserCard rebuilds _userCardDataList and updates or adds each card in
    /// the dictionary.
    /// </summary>
    void Protocol_user_card_Res(string trimmedStr)
    {
        PacketDataUserCardData packetDataUserCard = JsonUtility.FromJson<PacketDataUserCardData>(trimmedStr);
        SetUserCard(packetDataUserCard.result);
        IntroCurUpdate("");
    }
    #endregion 
    #region 유저 스테이지 
    public void Protocol_user_stage_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.user_stage, null, true, onCallEnd);
    }

    /// <summary>
    /// Handles the last reply of the startup batch; its callback runs right after this handler.
    /// </summary>
    void Protocol_user_stage_Res(string trimmedStr)
    {
        PacketDataUserStageData packetDataUserStageData = JsonUtility.FromJson<PacketDataUserStageData>(trimmedStr);
        SetUserStage(packetDataUserStageData.result);
        IntroCurUpdate(MNSpecData.instance.GetText(79));    //Loading Story
	}
    #endregion

    #region 테스트용 프로토콜
    /// <summary>
    /// Reads the stored cauid from preferences rather than MNUserData, so it also works before
    /// authentication; -1 skips the request. The stored cauid is set to 0 at reservation time, so
    /// the next check_auth sends no ca_uid.
    /// </summary>
    public void Protocol_test_data_initialize()
    {
        int cauid = PlayerPrefEx.getInt("cauid",0);
        if (cauid == -1) return;
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", cauid);
        this.ReserveProtocol(NetWork_Type.test_data_initialize, param);
        PlayerPrefEx.setInt("cauid", 0);
    }
    /// <summary>
    /// Reply handler, an overload taking the reply text: it quits the application, and
    /// CallBack_Result returns right after it.
    /// </summary>
    void Protocol_test_data_initialize(string trimmedStr)
    {
        Application.Quit();
    }
    #endregion

    #region 프로필 이미지 설정
    /// <summary>
    /// No case in CallBack_Result handles this command's reply, so only the shared goods, stone and
    /// callback steps run.
    /// </summary>
    public void Protocol_user_set_profile_img_Req(int profileIdx)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("profile_img", profileIdx);
        this.ReserveProtocol(NetWork_Type.user_set_profile_img, param);
    }
    #endregion

    #region 유저 닉네임 설정
    public void Protocol_user_set_nickname_Req(string nickname, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("nickname", nickname);
        this.ReserveProtocol(NetWork_Type.user_set_nickname, param, false, onCallEnd);
    }
    /// <summary>
    /// Stores the new nickname, counts successful changes locally and then notifies the single
    /// NicknameChangedCallback subscriber.
    /// </summary>
    void Protocol_user_set_nickname_Res(string trimmedStr)
    {
        PacketDataUserNickname _packetDataNickname  = JsonUtility.FromJson<PacketDataUserNickname>(trimmedStr);
        MNUserData.instance.nickname = _packetDataNickname.result.nickname;
        MNLocalData.instance.setNicknameCount++;

        if (NicknameChangedCallback != null) NicknameChangedCallback();
    }
    #endregion

    #region 특성 데이터 초기화
    /// <summary>
    /// Expands the stored page for attribute_page into one entry per spec attribute, filling gaps
    /// with zero-point entries, and sums the stored points. The stored page must be sorted by idx,
    /// since j only advances on a match. E.g. 4 spec entries and a stored page {idx 2: 3 points,
    /// idx 4: 1 point} give idx 1:0, 2:3, 3:0, 4:1 and Index 4. attribute_page must be at least 1
    /// and that page must exist.
    /// </summary>
    public void Datainit()
    {
        int Index = 0;
        int curPage = MNUserData.instance.attribute_page;

        //i는 idx, j는 _localuserdata
        int j = 0, i = 0;
        for (; i < MNUserData.instance._spec_attribute.Count;i++)
        {
          
            // Once every stored entry has been used, the else branch below pads the remaining
            // attributes.
            if (j < MNUserData.instance._attribute_local_data[curPage - 1].Count)
            {
                // Stored idx values are 1-based while i is 0-based, hence the - 1.
                if (MNUserData.instance._attribute_local_data[curPage - 1][j].idx - 1 == i)
                {           
                    Index += MNUserData.instance._attribute_local_data[curPage - 1][j].point;
                    MNUserData.instance._attribute_info.Add(MNUserData.instance._attribute_local_data[curPage - 1][j]);
                    j++;
                }
                else
                {
                    MNUserData.instance._attribute_info.Add(new characteristicData { ca_uid = MNUserData.instance.cauid, page = curPage, idx = i + 1, point = 0 });
                }
            }
            else
            {
                MNUserData.instance._attribute_info.Add(new characteristicData { ca_uid = MNUserData.instance.cauid, page = curPage, idx = i + 1, point = 0 });
            }
        }

        // The manager's static list becomes the same list object as _attribute_info, not a copy.
        CharacteristicManager.characteristicList = MNUserData.instance._attribute_info;
        // The summed points are passed on every rebuild, including when the player comes back.
        CharacteristicManager.CheckMasterOn(Index);//재들어왔을때도 체크
    }
    #endregion



    #region 스펙 요청
    /// <summary>
    /// Cache-first loader: LoadSpecDataJson gets the server's version for this table from
    /// _checkVersion. A non-null result is applied at once with localJsonData true, which skips the
    /// progress step because nothing was queued; otherwise the table is reserved.
    /// </summary>
    public void Protocol_spec_deck_ap_Req(Action onCallEnd = null)
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_deck_ap, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_deck_ap.ToString()).version);
        if (data != null)
        {
            Protocol_spec_deck_ap_Res(data, true);
        }
        else
            this.ReserveProtocol(NetWork_Type.spec_deck_ap, null, true, onCallEnd);
    }
    void Protocol_spec_deck_ap_Res(string trimmedStr, bool localJsonData = false)
    {
        PacketDataSpecPveDeckAp _packetDataSpecPveDeckAp = JsonUtility.FromJson<PacketDataSpecPveDeckAp>(trimmedStr);
        MNUserData.instance._spec_deck_ap = _packetDataSpecPveDeckAp;
        // Only a network reply adds a progress step, which keeps the count equal to what was
        // queued.
        if (!localJsonData)
            IntroCurUpdate("");
    }
    public void Protocol_spec_card_ap_Req(Action onCallEnd = null)
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_card_ap, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_card_ap.ToString()).version);
        if (data != null)
        {
            Protocol_spec_card_ap_Res(data, true);
        }
        else
            this.ReserveProtocol(NetWork_Type.spec_card_ap, null, true, onCallEnd);
    }
    void Protocol_spec_card_ap_Res(string trimmedStr, bool localJsonData = false)
    {
        PacketDataSpecPveCardAp _packetDataSpecPveCardAp = JsonUtility.FromJson<PacketDataSpecPveCardAp>(trimmedStr);
        MNUserData.instance._spec_card_ap = _packetDataSpecPveCardAp;
        if(!localJsonData)
            IntroCurUpdate("");
    }

    /// <summary>
    /// Test mode always fetches with an explicit ca_uid param; otherwise the cache is tried first.
    /// </summary>
    public void Protocol_spec_pve_tier_Req()
    {
        if(TEST_MODE)
        {
            JSONObject param = new JSONObject();
            param.AddField("ca_uid", MNUserData.instance.cauid);
            this.ReserveProtocol(NetWork_Type.spec_pve_tier, param);
        }
        else
        {
            string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_pve_tier, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_pve_tier.ToString()).version);
            if (data != null)
            {
                Protocol_spec_pve_tier_Res(data, true);
            }
            else 
            {
                JSONObject param = new JSONObject();
                param.AddField("ca_uid", MNUserData.instance.cauid);
                this.ReserveProtocol(NetWork_Type.spec_pve_tier, param);
            } 
        }
    }
    /// <summary>
    /// Saves fetched JSON under the current table version so a later launch can load it locally;
    /// cached input and test mode are not saved again.
    /// </summary>
    void Protocol_spec_pve_tier_Res(string trimmedStr, bool localJsonData = false)
    {
        if(!TEST_MODE && !localJsonData)
            SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_pve_tier, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_pve_tier.ToString()).version, trimmedStr);

        PacketDataSpecPveTier _packetDataSpecPveTier = JsonUtility.FromJson<PacketDataSpecPveTier>(trimmedStr);
        MNUserData.instance._spec_pve_tier = _packetDataSpecPveTier.result;
        if(!localJsonData)
            IntroCurUpdate("");
    }

    public void Protocol_spec_pve_reward_Req()
    {
        if(TEST_MODE)
        {
            JSONObject param = new JSONObject();
            param.AddField("ca_uid", MNUserData.instance.cauid);
            this.ReserveProtocol(NetWork_Type.spec_pve_reward, param);
        }
        else
        { 
            string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_pve_reward, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_pve_reward.ToString()).version);
            if (data != null)
            {
                Protocol_spec_pve_reward_Res(data, true);
            }
            else
            {
                JSONObject param = new JSONObject();
                param.AddField("ca_uid", MNUserData.instance.cauid);
                this.ReserveProtocol(NetWork_Type.spec_pve_reward, param);
            }
        }
    }
    void Protocol_spec_pve_reward_Res(string trimmedStr, bool localJsonData = false)
    {
        if (!TEST_MODE && !localJsonData)
            SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_pve_reward, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_pve_reward.ToString()).version, trimmedStr);

        PacketDataSpecPveReward _packetDataSpecPveReward = JsonUtility.FromJson<PacketDataSpecPveReward>(trimmedStr);
        MNUserData.instance._spec_pve_reward = _packetDataSpecPveReward.result;
        if(!localJsonData)
            IntroCurUpdate("");
    }

    /// <summary>
    /// new 특성 시스템 추가
    /// </summary>
    public void Protocol_spec_attribute(Action onCallEnd = null)
    {
        // Always fetched; this table has no cache step.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        this.ReserveProtocol(NetWork_Type.spec_attribute, param, false, onCallEnd);
    }

    /// <summary>
    /// Clears _attribute_info, stores the spec list, and then Datainit rebuilds _attribute_info
    /// from the stored pages, so this reply must come after the start-data reply.
    /// </summary>
    void Protocol_spec_attribute_Res(string trimmedStr)
    {
        MNUserData.instance._attribute_info.Clear();//특성초기화
        characteristicAttribute attribute_spec = JsonUtility.FromJson<characteristicAttribute>(trimmedStr);

        MNUserData.instance._spec_attribute = attribute_spec.result;

        IntroCurUpdate("");
        //모두 받아왔으면 이제 유저의특성 데이터를 로컬데이터에 넣어준다.
        //인트로에서 데이터를 모두받아온후 특성 페이지에 들어갔을때 데이터를 넣기에 너무 느림
        Datainit();
    }

    private void Add_Local_Attribute_Data()
    {

    }
  

    #region 유저의 특성 데이터를받아옴
    /// <summary>
    /// 특성 페이지에서 열릴 때 에만 요청하여 유저의 포인트를 받아옴
    /// </summary>
    public void Protocol_user_get_attribute(int page, Action onCallEnd = null)
    {
        // Asks for one page's points.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("attribute_page", page);
        this.ReserveProtocol(NetWork_Type.user_get_attribute, param, false, onCallEnd);
    }

    /// <summary>
    /// With the attribute UI open, _attribute_info is replaced by the reply's list; without it, the
    /// reply only adds an intro progress step. In both cases the page number is updated and the
    /// energy attribute is recomputed.
    /// </summary>
    void Protocol_user_get_attribute_Res(string trimmedStr)
    {
        MNUserData.instance._attribute_info.Clear();//특성초기화
        characteristicChangeResult posSet = JsonUtility.FromJson<characteristicChangeResult>(trimmedStr);
        MNUserData.instance.attribute_page = posSet.result.attribute_page;

        if (CharacteristicManager.instance != null)  //페이지를 바꾸면 해당 들어온 데이터를 그대로 넣어줌
        {
            MNUserData.instance._attribute_info = posSet.result.attribute_info;
        }
        else
        {
            IntroCurUpdate("");
        }
        MNTimeControl.instance.Get_Energy_Attribute();//에너지는 이곳에서
    }
    #endregion

    #region 특성 초기화 데이터
    public void Protocol_user_init_attribute(int page, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("attribute_page", page);
        this.ReserveProtocol(NetWork_Type.user_init_attribute, param, false, onCallEnd);
    }

    /// <summary>
    /// Empties the stored list for the returned page (1-based, hence - 1) and then notifies the
    /// attribute UI, which must exist at this point.
    /// </summary>
    void Protocol_user_init_attribute_Res(string trimmedStr)
    {
        MNUserData.instance._attribute_info.Clear();//특성초기화
        characteristicChangeResult attribute_spec = JsonUtility.FromJson<characteristicChangeResult>(trimmedStr);

        //저장데이터에서 삭제해줌
        MNUserData.instance._attribute_local_data[attribute_spec.result.attribute_page-1].Clear();
        UnityEngine.Debug.Log(MNUserData.instance._attribute_local_data);
        CharacteristicManager.instance.EndInitProtocol();
    }

    #endregion


    #region 특성페이지 구매
    public void Protocol_user_buy_attribute_page(int page, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("attribute_page", page);
        this.ReserveProtocol(NetWork_Type.user_buy_attribute_page, param, false, onCallEnd);
    }

    /// <summary>
    /// Adds a page by appending the just-cleared _attribute_info list object itself, so the new
    /// page and _attribute_info are one list until either is reassigned; the attribute UI must
    /// exist.
    /// </summary>
    void Protocol_user_buy_attribute_page_Res(string trimmedStr)
    {
        MNUserData.instance._attribute_info.Clear();

        //페이지가 늘어나 locla 데이터 어레이를 늘려줌
        MNUserData.instance._attribute_local_data.Add(MNUserData.instance._attribute_info);
        UnityEngine.Debug.Log(MNUserData.instance._attribute_local_data);

        CharacteristicManager.instance.EndPluseProtocol();
    }
    #endregion


    #region 특성 Change
    /// <summary>
    /// Sends the page plus an array of {idx, point} objects, one per entry of the save data; no
    /// other fields of the entries are sent.
    /// </summary>
    public void Protocol_user_set_attribute(int page, characteristicSaveAttribute _chsaveAttribute, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("attribute_page", page);

        JSONObject list = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < _chsaveAttribute.attribute_info.Count; i++)
        {

            JSONObject moneyData = new JSONObject(JSONObject.Type.OBJECT);
            moneyData.AddField("idx", _chsaveAttribute.attribute_info[i].idx);
            moneyData.AddField("point", _chsaveAttribute.attribute_info[i].point);
            list.Add(moneyData);

        }
        param.AddField("attribute_info", list);
        this.ReserveProtocol(NetWork_Type.user_set_attribute, param, false, onCallEnd);
    }

    /// <summary>
    /// Replaces the stored page with the reply's list through SaveArrayData, using the page number
    /// from the reply.
    /// </summary>
    void Protocol_user_set_attribute_Res(string trimmedStr)
    {
        MNUserData.instance._attribute_info.Clear();//특성초기화
        characteristicChangeResult attributeResult = JsonUtility.FromJson<characteristicChangeResult>(trimmedStr);

        MNUserData.instance.attribute_page = attributeResult.result.attribute_page;

        SaveArrayData(attributeResult.result.attribute_info, MNUserData.instance.attribute_page);
        CharacteristicManager.instance.SaveEnd();
    }
    /// <summary>
    /// currentpage is 1-based, and that page slot must already exist in _attribute_local_data.
    /// </summary>
    private void SaveArrayData(List<characteristicData> data, int currentpage)
    {
        //저장되어 있는 데이터를 삭제하여준후 저장을한다.
        MNUserData.instance._attribute_local_data[currentpage - 1].Clear();
        MNUserData.instance._attribute_local_data[currentpage - 1] = data;

    }
    #endregion

  
    #endregion

    #region 튜토리얼
    /// <summary>
    /// play_time is always sent as 0.
    /// </summary>
    public void Protocol_New_game_set_tutorial_Req(int tutoroal_step, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("tutorial_step", tutoroal_step);
        param.AddField("play_time", 0);
        this.ReserveProtocol(NetWork_Type.game_set_tutorial, param, false, onCallEnd);
    }

    public void Protocol_game_set_tutorial_Req(Action onCallEnd = null)
    {
    }
    /// <summary>
    /// The server's tutorial step replaces the local one.
    /// </summary>
    void Protocol_game_set_tutorial_Res(string trimmedStr)
    {
        PacketDataGameSetTutorial _packetDataGameSetTutorial = JsonUtility.FromJson<PacketDataGameSetTutorial>(trimmedStr);
        MNUserData.instance.tutorial_step = _packetDataGameSetTutorial.result.tutorial_step;
    }
    #endregion // User Tutorial ----    

    #region 스테이지 시작 게임
    /// <summary>
    /// deck_idx is the currently selected deck stored on MNUserData.
    /// </summary>
    public void Protocol_game_stage_start_Req(int stageIndex, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Index", stageIndex);
        param.AddField("deck_idx", MNUserData.instance.deck_idx);
        this.ReserveProtocol(NetWork_Type.game_stage_start, param, false, onCallEnd);
    }

    /// <summary>
    /// Sets energy and its recharge timer from the reply, resets the last stage result to 0 and
    /// stores the start time.
    /// </summary>
    void Protocol_game_stage_start_Res(string trimmedStr)
    {
        PacketDataGameStageStart _packetDataGameStageStart = JsonUtility.FromJson<PacketDataGameStageStart>(trimmedStr);
        SetEnergy(_packetDataGameStageStart.common_goods);
        MNUserData.instance.lastStageResult = 0;
        MNUserData.instance.energyStartTime = _packetDataGameStageStart.result.startTime;

        MNAppEvent.instance.LevelPlay_Start_SendEvent(_packetDataGameStageStart.result);
    }
    #endregion // Proc Stage Start
    #region 스테이지 보너스 특수 맵에서 
    public void Protocol_game_stage_push_bonus_Req(int type,int clickCount, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("type", type);
        param.AddField("click", clickCount);
        this.ReserveProtocol(NetWork_Type.game_stage_push_bonus, param, false, onCallEnd);
    }

    void Protocol_game_stage_push_bonus_Res(string trimmedStr)
    {
    }
    #endregion // Proc Stage Start


    #region 스테이지 종료 게임
    //0930 별 -->0.앞에처럼 1,2,3 그대로 하나씩 2.별1,별2,별3으로 배열
    public void Protocol_game_stage_end_Req(int star1,int star2, int star3, int time, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        // stage_result is a three-element array holding the three star results in order.
        JSONObject list = new JSONObject();
        list.Add(star1);
        list.Add(star2);
        list.Add(star3);

        param.AddField("stage_result", list);
        param.AddField("clear_time", time);

        //@@@@@APK UPDATE개편 3/4 : 스테이지 종료시에 CurrentLanguage를 보냄
        param.AddField("language", NetworkEntityData.ContryCode);
        this.ReserveProtocol(NetWork_Type.game_stage_end, param, false, onCallEnd);
    }

    /// <summary>
    /// Merges a finished stage into the locally stored stage record and the user's totals.
    /// </summary>
    void Protocol_game_stage_end_Res(string trimmedStr)
    {
        PacketDataGameStageEnd _packetDataGameStageEnd = JsonUtility.FromJson<PacketDataGameStageEnd>(trimmedStr);
        // The per-stage gain counters restart at zero for this result.
        MNUserData.instance.add_jewel = 0;
        MNUserData.instance.add_exp = 0;
        MNUserData.instance.add_energy = 0;
        MNUserData.instance.first_allclear = _packetDataGameStageEnd.result.first_allclear;
        MNUserData.instance.final_stage = _packetDataGameStageEnd.result.final_stage;

        // first_reward is only written when positive, and only for a stage index already known
        // locally.
        if (_packetDataGameStageEnd.result.first_reward > 0) 
        {
            SetFirstRewardInUserStage(_packetDataGameStageEnd.result.Index, _packetDataGameStageEnd.result.first_reward);
        }

        MNUserData.instance.SetUserCommonGoodsData(_packetDataGameStageEnd.common_goods);

        // last_stage only changes when the reply gives a positive value.
        if (_packetDataGameStageEnd.result.last_stage > 0) MNUserData.instance.last_stage = _packetDataGameStageEnd.result.last_stage;

        // The stage is looked up from the battle's current stage, not from result.Index, so
        // MNBattle must exist here.
        UserStage stage = MNUserData.instance.GetUserStageInfo(MNBattle.instance._stageData.Idx);

        //걷 재들어온 스테이지 정보를 localdata에 넣어준다.
        MNUserData.instance.lastPlayedLevel = _packetDataGameStageEnd.result.Index;

        // A first clear is flagged only when the stored clear was 0, the reply's is 1 and the
        // stage info UI exists. If the stage idx is a multiple of LEVELBALL_CNT, e.g. exactly
        // twice it, the next episode is flagged too.
        if (stage.clear == 0 && _packetDataGameStageEnd.result.clear == 1 && CvsStageInfo.instance != null)
        {
            CvsStageInfo.instance._isNewClear = true;
            if (MNBattle.instance._stageData.Idx % GameUtils.LEVELBALL_CNT == 0) CvsStageInfo.instance._isNextEpisode = true;
        }

        stage.clear = _packetDataGameStageEnd.result.clear;
        // Counts stars newly earned by this run, for the user's star total.
        int bonusStar = 0;

        //별 갯수 체크 보상용
        for (int i = 0; i < _packetDataGameStageEnd.result.star_result.Count; i++)
        {
            // Only stars still at 0 are overwritten, so an earned star is kept, and bonusStar
            // counts only new 1s. E.g. stored 1,0,0 with result "1","1","0": star_1 is kept,
            // star_2 becomes 1 and counts one, star_3 stays 0, and the user's star total rises by
            // 1.
            if(i==0 && stage != null && stage.star_1 == 0)
            {
                stage.star_1 = Int32.Parse(_packetDataGameStageEnd.result.star_result[i]);
                bonusStar += (stage.star_1 == 1) ? 1 : 0;
            }
            if (i == 1 && stage != null && stage.star_2 == 0)
            {
                stage.star_2 = Int32.Parse(_packetDataGameStageEnd.result.star_result[i]);
                bonusStar += (stage.star_2 == 1) ? 1 : 0;
            }
            if (i == 2 && stage != null && stage.star_3 == 0)
            {
                stage.star_3 = Int32.Parse(_packetDataGameStageEnd.result.star_result[i]);
                bonusStar += (stage.star_3 == 1) ? 1 : 0;
            }
        }

        // The first star result is also stored as lastStageResult.
        MNUserData.instance.lastStageResult = (int.Parse(_packetDataGameStageEnd.result.star_result[0]));

        MNUserData.instance.SetUserStageInfo(stage);
        // Level, experience and max energy come from the reply's check_level block.
        instance.SetLevel(_packetDataGameStageEnd.result.check_level);
        instance.SetEnergy(_packetDataGameStageEnd.common_goods);

        MNUserData.instance.star += bonusStar;    //query문에서 중복으로 1,2,3을줬을 경우에 판단, result.star 를 받아오면 수정 필요함

        if (_packetDataGameStageEnd.result.episode_info != null) instance.SetUserEpisodeItem(_packetDataGameStageEnd.result.episode_info);

        MNBattle bt = MNBattle.instance;
        // Battle analytics are sent only when a battle exists with a non-zero elapsed time. HP
        // values are percentages of the HP before battle; e.g. 30 left of 120 gives 25.
        if (bt != null && bt._uiTime != 0f)
        {
            int p1_hp = Util.RoundToInt(((float)bt._myBaseChar._myStats.hp / (float)bt._myBaseChar._beforeHp) * 100f);
            int p2_hp = Util.RoundToInt(((float)bt._enemyBaseChar._myStats.hp / (float)bt._enemyBaseChar._beforeHp) * 100f);
            MNAppEvent.instance.SetStageEndData(Util.Ceiling(bt._uiTime, -1), Util.ToInt(bt._ffModeTime), Util.ToInt(bt._autoModeTime), bt._continueCnt, p1_hp, p2_hp);
        }
        MNAppEvent.instance.LevelPlay_END_SendEvent(_packetDataGameStageEnd.result);
    }
    #endregion // Proc Stage End //

    /// <summary>
    /// Stacks the battle canvas before loading the Stage scene.
    /// </summary>
    public void MoveToStageScene(string sceneName = null)
    {
        MNUI.instance.StackFullScreen(eCanavs.CvsBattle);
        MNScene.instance.LoadScene("Stage");
    }

    //@@@@@APK UPDATE 12/9 --> 파라미터에 Bool 값을넣어 튜토리얼로 넘어왔을경우 다름으로 인해서 조건을 검사해서 보냄
    public void MoveFromStageScene(bool IsFirstTutorial = false)
    {
        // After the first tutorial stage, the top view is popped and the battle canvas hidden by
        // hand before going home, and the tutorial resumes; otherwise the usual full-screen pop
        // follows the move home.
        if(IsFirstTutorial)
        {
            MNUI.instance._viewStack.Pop();
            CvsBattle.instance.SetActive(false);
            MNScene.instance.MoveHomeScene();
            MNUI.instance.TutorialTest();
        }
        else
        {
            MNScene.instance.MoveHomeScene();
            MNUI.instance.PopFullScreen();
        }
    }

    /// <summary>
    /// Switches the in-game type to Challenge and shows the challenge canvas over the home scene.
    /// </summary>
    public void MoveToCvsChallenge()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, false);
        MNUserData.instance.InGameType = eInGameType.Challenge;
        MNUI.instance.OnActiveCanvas(eCanavs.CvsChallenge);
        MNScene.instance.MoveHomeScene();
    }

    #region 에너지 차감 게임
    /// <summary>
    /// Background variant: this reservation hides the overlay for the next send.
    /// </summary>
    public void Protocol_get_game_check_energy_Req()
    {
        this.ReserveProtocol(NetWork_Type.game_check_energy, null, true, null, true);
    }

    /// <summary>
    /// Foreground variant; it also resets _bBackgroundSend to false for whatever is sent next.
    /// </summary>
    public void Protocol_game_check_energy_Req()
    {
        this.ReserveProtocol(NetWork_Type.game_check_energy, null, true);
    }

    /// <summary>
    /// Before SetEnergy, the reply's energy field is replaced by local energy minus add_energy,
    /// e.g. 20 and 5 give 15, so the stored value follows the local count rather than the reply's
    /// total.
    /// </summary>
    void Protocol_game_check_energy_Res(string trimmedStr)
    {
        PacketDataGameCheckEnergy _packetDataGameCheckEnergy = JsonUtility.FromJson<PacketDataGameCheckEnergy>(trimmedStr);
        _packetDataGameCheckEnergy.common_goods.energy = (MNUserData.instance.energy - _packetDataGameCheckEnergy.common_goods.add_energy);
        SetEnergy(_packetDataGameCheckEnergy.common_goods);

        if (EnergyBar.instance != null) EnergyBar.instance.RefreshEnergy();
    }
    #endregion // Proc Game Check Energy

    #region 유저 덱 셋업
    /// <summary>
    /// Slots beyond the list's length go out as "0", e.g. [11, 12] sends 11, 12, 0, 0, 0. deck_idx
    /// is sent as text and skill_idx is a fixed value.
    /// </summary>
    public void Protocol_user_set_deck_Req(List<int> deckList, int deckIdx, int generalIdx, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("deck_idx", deckIdx.ToString());
        param.AddField("general_idx", generalIdx);
        param.AddField("skill_idx", "34");

        param.AddField("slot_1", deckList.Count >= 1 ? deckList[0].ToString() : "0");
        param.AddField("slot_2", deckList.Count >= 2 ? deckList[1].ToString() : "0");
        param.AddField("slot_3", deckList.Count >= 3 ? deckList[2].ToString() : "0");
        param.AddField("slot_4", deckList.Count >= 4 ? deckList[3].ToString() : "0");
        param.AddField("slot_5", deckList.Count >= 5 ? deckList[4].ToString() : "0");
        this.ReserveProtocol(NetWork_Type.user_set_deck, param, false, onCallEnd);
    }

    /// <summary>
    /// Writes into the existing deck at the reply's deck_idx, so that index must be 0 to 2, the
    /// three decks SetUserDeck creates.
    /// </summary>
    void Protocol_user_set_deck_Res(string trimmedStr)
    {
        PacketDataUserSetDeck packetDataUserSetDeck = JsonUtility.FromJson<PacketDataUserSetDeck>(trimmedStr);
        SetUserDeckItem(packetDataUserSetDeck.result);
    }
    #endregion //Protocol User Set Deck
    #region 레벨업 카드
    /// <summary>
    /// Only card_idx is taken from the card data.
    /// </summary>
    public void Protocol_game_card_levelUp_Req(UserCardData userCardData, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Index", userCardData.card_idx);
        this.ReserveProtocol(NetWork_Type.game_card_levelUp, param, false, onCallEnd);
    }
    /// <summary>
    /// Stores the updated card first, then shows it through PopupCardInfo, which must be open.
    /// </summary>
    void Protocol_game_card_levelUp_Res(string trimmedStr)
    {
        PacketDataGameCardLevelUp _packetDataGameCardLevelUp = JsonUtility.FromJson<PacketDataGameCardLevelUp>(trimmedStr);
        PopupCardInfo.instance.UpdateCardInfo(SetUserCard(_packetDataGameCardLevelUp.result.card_info), true);
    }
    #endregion  //Protocol Card Level Up
    #region 어빌리티 업그레이드
    /// <summary>
    /// abType picks which ability gains one level: 1 or 2, while any other value sends 0 for both
    /// counts.
    /// </summary>
    public void Protocol_game_card_abilityUp_Req(int cardIdx, int abType = 0, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Index", cardIdx);
        param.AddField("ab1_cnt", abType == 1 ? 1 : 0);
        param.AddField("ab2_cnt", abType == 2 ? 1 : 0);
        this.ReserveProtocol(NetWork_Type.game_card_abilityUp, param, false, onCallEnd);
    }
    
    //테스트 빌드용
    public void Protocol_game_card_abilityUp_Req(int cardIdx, int ab1Cnt , int ab2Cnt, Action onCallEnd = null)
    {
        // Lets callers set both ability counts directly.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Index", cardIdx);
        param.AddField("ab1_cnt", ab1Cnt);
        param.AddField("ab2_cnt", ab2Cnt);
        this.ReserveProtocol(NetWork_Type.game_card_abilityUp, param, false, onCallEnd);
    }

    void Protocol_game_card_abilityUp_Res(string trimmedStr)
    {
        PacketDataGameCardAbilityUp _packetDataGameCardAbilityUp = JsonUtility.FromJson<PacketDataGameCardAbilityUp>(trimmedStr);
        PopupCardInfo.instance.UpdateCardInfo(SetUserCard(_packetDataGameCardAbilityUp.result), true);
    }
    #endregion //Protocol Card Ability Up
    #region 어빌리티 초기화
    public void Protocol_game_card_abilityInit_Req(int cardIdx, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Index", cardIdx);
        this.ReserveProtocol(NetWork_Type.game_card_abilityInit, param, false, onCallEnd);
    }

    /// <summary>
    /// 소비형 카드 어빌리티 초기화 반환
    /// </summary>
    /// <param name="trimmedStr"></param>
    void Protocol_game_card_abilityInit_Res(string trimmedStr)
    {
        // Same reply type as ability up, but UpdateCardInfo is passed false.
        PacketDataGameCardAbilityUp _packetDataGameCardAbilityUp = JsonUtility.FromJson<PacketDataGameCardAbilityUp>(trimmedStr);
        PopupCardInfo.instance.UpdateCardInfo(SetUserCard(_packetDataGameCardAbilityUp.result), false);
    }
    #endregion //Protocol Card Ability Init

    #region 로컬라이징 정보
    /// <summary>
    /// Fetches localized text only when the stored version is lower than the one from
    /// check_version. Otherwise the stored localized file is applied at once and nothing is queued,
    /// so no progress step is owed.
    /// </summary>
    public void Protocol_spec_localized_Req()
    {
        UnityEngine.Debug.LogWarning(string.Format("로컬라이징 버전 체크 : {0}/{1}", PlayerPrefEx.getInt(eLocalData.SpecLocalized_Virsion.ToString(), 0), MNUserData.instance.localized));
        if(TEST_MODE)
        {
            this.ReserveProtocol(NetWork_Type.spec_localized, null, true);
        }
        else
        {
            //플레이어프랩에 있는 버전과 서버의 버전이 다를때
            if (PlayerPrefEx.getInt(eLocalData.SpecLocalized_Virsion.ToString(), 0) < MNUserData.instance.localized)
            {
                this.ReserveProtocol(NetWork_Type.spec_localized, null, true);
            }
            else
            {
                MNSpecData.instance.SettingLocalized(null, true);
            }
        }



    }

    /// <summary>
    /// Writes the text to the local file, then records the version, then hands the list to
    /// MNSpecData; the version is saved only after the file write returns.
    /// </summary>
    void Protocol_spec_localized_Res(string trimmedStr)
    {
        PacketDataSpecLocalizedResult _packetDataSpecLocalized = JsonUtility.FromJson<PacketDataSpecLocalizedResult>(trimmedStr);
        List<SpecLocalized> localizedFileList = new List<SpecLocalized>();
        for (int i = 0; i < _packetDataSpecLocalized.result.Count; i++)
        {
            SpecLocalized local = new SpecLocalized();
            local.InitData(_packetDataSpecLocalized.result[i]);
            localizedFileList.Add(local);
        }

        SpecDataXML.WriteLocalized(localizedFileList, Manger.instance.pathSpecLocalized);
        PlayerPrefEx.setInt(eLocalData.SpecLocalized_Virsion.ToString(), MNUserData.instance.localized)  ;//로컬라이징 버전 설정해줌
        MNSpecData.instance.SettingLocalized(localizedFileList);     //최초 한번 받았을때 스펙 데이터를 로컬라이징해줘야 튜토리얼씬에도 보여지므로 이줄 추가
        IntroCurUpdate("");
    }
    #endregion
    #region 데일리 보상
    /// <summary>
    /// onCallEnd is not passed on, so this request queues no callback.
    /// </summary>
    public void Protocol_spec_daily_bonus_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.spec_daily_bonus, null, true);
    }

    /// <summary>
    /// limit_date is kept as the daily bonus refresh time.
    /// </summary>
    void Protocol_spec_daily_bonus_Res(string trimmedStr)
    {
        PacketDataSpecDailyBonus _packetDataSpecDailyBonus = JsonUtility.FromJson<PacketDataSpecDailyBonus>(trimmedStr);
        MNUserData.instance._dailyBonusRefreshTime = _packetDataSpecDailyBonus.limit_date;
        SetSpecDailyBonus(_packetDataSpecDailyBonus.result);
        IntroCurUpdate("");
    }
    #endregion
    #region 옵션 보기
    public void Protocol_spec_option_Req()
    {
        this.ReserveProtocol(NetWork_Type.spec_option, null, true);
    }

    /// <summary>
    /// Always fetched; in test mode with the map tool present, it also rebuilds that tool's deck
    /// list.
    /// </summary>
    void Protocol_spec_option_Res(string trimmedStr, bool localJsonData = false)
    {
        PacketDataSpecOption packetDataSpecOption = JsonUtility.FromJson<PacketDataSpecOption>(trimmedStr);
        SetSpecOption(packetDataSpecOption.result);

        IntroCurUpdate(MNSpecData.instance.GetText(76));    //Getting Ready for your adventure

        if(this.TEST_MODE && CvsBattleMapTool.instance != null)
        {
            CvsBattleMapTool.instance.CreateDeckCardList();
        }
    }
    #endregion
    #region 상자 보기
    /// <summary>
    /// Cache-first, like the other versioned spec loaders.
    /// </summary>
    public void Protocol_spec_reward_box_Req()
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_reward_box, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_reward_box.ToString()).version);
        if (data != null)
            Protocol_spec_reward_box_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_reward_box, null, true);
    }

    /// <summary>
    /// The rows are merged into per-box reward ranges by SetSpecRewardBoxInfo.
    /// </summary>
    void Protocol_spec_reward_box_Res(string trimmedStr, bool localJsonData = false)
    {
        //저장
        SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_reward_box, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_reward_box.ToString()).version, trimmedStr);

        PacketDataSpecRewardBoxInfo _packetDataSpecRewardBoxInfo = JsonUtility.FromJson<PacketDataSpecRewardBoxInfo>(trimmedStr);

        SetSpecRewardBoxInfo(_packetDataSpecRewardBoxInfo.result);
        if(!localJsonData)
             IntroCurUpdate("");
        MNAppEvent.instance.LoadingPerformance_SendEvent("12. Load Complete Spec Reward Box", localJsonData);
    }
    #endregion
    #region 스테이지 보기
    /// <summary>
    /// Test mode always fetches; otherwise the cache is tried first.
    /// </summary>
    public void Protocol_spec_stage_Req()
    {
        if(TEST_MODE)
        {
            this.ReserveProtocol(NetWork_Type.spec_stage, null, true);
        }
        else
        {
            string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_stage, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_stage.ToString()).version);
            if (data != null)
                Protocol_spec_stage_Res(data, true);
            else
                this.ReserveProtocol(NetWork_Type.spec_stage, null, true);
        }
    }

    /// <summary>
    /// The stage reward list is replaced by the reply's list object.
    /// </summary>
    void Protocol_spec_stage_Res(string trimmedStr, bool localJsonData = false)
    {
        if(!TEST_MODE)
        {
            //저장
            SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_stage, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_stage.ToString()).version, trimmedStr);
        }

        PacketDataSpecStageReward _packetDataSpecStageReward = JsonUtility.FromJson<PacketDataSpecStageReward>(trimmedStr);
        MNSpecData.instance._stageRewardList = _packetDataSpecStageReward.result;
        if(!localJsonData && !TEST_MODE) 
            IntroCurUpdate(MNSpecData.instance.GetText(80));    //Information gathering

        if (!TEST_MODE)
            MNAppEvent.instance.LoadingPerformance_SendEvent("10. Load Complete Spec Stage", localJsonData);
    }
    #endregion
    #region 스테이지 맵 보기
    public void Protocol_spec_stage_map_Req(Action onCallEnd = null)
    {
        if (TEST_MODE)
        {
            ReserveProtocol(NetWork_Type.spec_stage_map, null, true, onCallEnd);
        }
        else
        {
            string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_stage_map, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_stage_map.ToString()).version);
            if (data != null)
                Protocol_spec_stage_map_Res(data, true);
            else
                this.ReserveProtocol(NetWork_Type.spec_stage_map, null, true, onCallEnd);
        }
    }

    /// <summary>
    /// The map list is only stored here, in _stageDataListTemp.
    /// </summary>
    void Protocol_spec_stage_map_Res(string trimmedStr, bool localJsonData = false)
    {
        if(!TEST_MODE)
        {
            //저장
            SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_stage_map, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_stage_map.ToString()).version, trimmedStr);
        }

        PacketDataSpecStageMap _packetDataSpecStageMap = JsonUtility.FromJson<PacketDataSpecStageMap>(trimmedStr);
        MNSpecData.instance._stageDataListTemp = _packetDataSpecStageMap.result;
        if(!localJsonData)
            IntroCurUpdate("");
    }
    #endregion
    #region 원정 보기
    public void Protocol_spec_dispatch_airship_Req(Action onCallEnd = null)
    {
        if(TEST_MODE)
        {
            ReserveProtocol(NetWork_Type.spec_dispatch_airship, null, true, onCallEnd);
        }
        else
        {
            string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_dispatch_airship, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_dispatch_airship.ToString()).version);
            if (data != null)
                Protocol_spec_dispatch_airship_Res(data, true);
            else
                this.ReserveProtocol(NetWork_Type.spec_dispatch_airship, null, true, onCallEnd);
        }
    }

    void Protocol_spec_dispatch_airship_Res(string trimmedStr, bool localJsonData = false)
    {
        if(!TEST_MODE)
        {
            //저장
            SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_dispatch_airship, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_dispatch_airship.ToString()).version, trimmedStr);
        }

        PacketDataSpecAirShip _packetDataSpecAirShip = JsonUtility.FromJson<PacketDataSpecAirShip>(trimmedStr);
        MNSpecData.instance._specAirShipDataList = _packetDataSpecAirShip.result;
        if(!localJsonData)
            IntroCurUpdate("");
    }
    #endregion
    #region 카드 보기
    public void Protocol_spec_card_Req()
    {
        if(TEST_MODE)
        {
            this.ReserveProtocol(NetWork_Type.spec_card, null, true);
        }
        else
        {
            string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_card, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_card.ToString()).version);
            if (data != null)
                Protocol_spec_card_Res(data, true);
            else
                this.ReserveProtocol(NetWork_Type.spec_card, null, true);
        }
    }

    /// <summary>
    /// Rebuilds the card list from the rows and then calls PushCardDataDic on the fresh list.
    /// </summary>
    void Protocol_spec_card_Res(string trimmedStr, bool localJsonData = false)
    {
        if(!TEST_MODE)
        {
            SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_card, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_card.ToString()).version, trimmedStr);
        }

        MNSpecData.instance._cardDataList.Clear();
        PacketDataSpecCard _packetDataSpecCard = JsonUtility.FromJson<PacketDataSpecCard>(trimmedStr);
        for (int i = 0; i < _packetDataSpecCard.result.Count; i++)
        {
            CardBasic cardInfo = new CardBasic();
            PacketDataSpecCardItem item = _packetDataSpecCard.result[i];
            cardInfo.ReplaceData(item);
            MNSpecData.instance._cardDataList.Add(cardInfo);
        }
        MNSpecData.instance.PushCardDataDic();
        if(!localJsonData && !TEST_MODE) 
            IntroCurUpdate("");
        if (!TEST_MODE)
            MNAppEvent.instance.LoadingPerformance_SendEvent("11. Load Complete Spec Card", localJsonData);
    }
    #endregion
    #region 레벨 레벨 가져오기
    /// <summary>
    /// Cache-first; the reply or cached text is applied by SetSpecLevel.
    /// </summary>
    public void Protocol_spec_level_Req()
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_level, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_level.ToString()).version);
        if (data != null)
            Protocol_spec_level_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_level, null, true);
    }

    void Protocol_spec_level_Res(string trimmedStr, bool localJsonData = false)
    {
        SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_level, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_level.ToString()).version, trimmedStr);

        PacketDataSpecLevel specLevel = JsonUtility.FromJson<PacketDataSpecLevel>(trimmedStr);
        SetSpecLevel(specLevel.result);
        if(!localJsonData)
            IntroCurUpdate("");
        MNAppEvent.instance.LoadingPerformance_SendEvent("14. Load Complete Spec Level", localJsonData);
    }
    #endregion
    #region 카드 레벨 가져오기
    public void Protocol_spec_card_level_Req()
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_card_level, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_card_level.ToString()).version);
        if (data != null)
            Protocol_spec_card_level_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_card_level, null, true);
    }

    void Protocol_spec_card_level_Res(string trimmedStr, bool localJsonData = false)
    {
        SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_card_level, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_card_level.ToString()).version, trimmedStr);

        PacketDataSpecCardLevel card_level = JsonUtility.FromJson<PacketDataSpecCardLevel>(trimmedStr);
        SetSpecCardLevel(card_level.result);
        if(!localJsonData)
            IntroCurUpdate("");
        MNAppEvent.instance.LoadingPerformance_SendEvent("15. Load Complete Spec Card Level", localJsonData);
    }
    #endregion

    #region 에피소드 보기
    public void Protocol_spec_episode_Req()
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_episode, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_episode.ToString()).version);
        if (data != null)
            Protocol_spec_episode_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_episode, null, true);
    }

    void Protocol_spec_episode_Res(string trimmedStr, bool localJsonData = false)
    {
        SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_episode, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_episode.ToString()).version, trimmedStr);

        PacketDataSpecEpisode packetSpecEpisode = JsonUtility.FromJson<PacketDataSpecEpisode>(trimmedStr);
        SetSpecEpisode(packetSpecEpisode.result);
        if(!localJsonData)
            IntroCurUpdate("");
        MNAppEvent.instance.LoadingPerformance_SendEvent("13. Load Complete Spec Episode", localJsonData);
    }
    #endregion
    #region 샵 보기
    /// <summary>
    /// Always fetched; the shop table has no cache step.
    /// </summary>
    public void Protocol_spec_shop_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.spec_shop, null, true, onCallEnd);
    }

    void Protocol_spec_shop_Res(string trimmedStr, bool localJsonData = false)
    {
        PacketDataShop packetDataShop = JsonUtility.FromJson<PacketDataShop>(trimmedStr);
        // Each section is stored with Dictionary.Add, so the dictionaries must be cleared first or
        // a second reply would throw on a duplicate key.
        MNSpecData.instance._shopInfoDic.Clear();

        MNSpecData.instance._adsPdtCntDic.Clear();
        MNSpecData.instance._inappPdtNameList.Clear();

        // Sections 1 to 9 map to fixed shop types in order, and disabled products get their own
        // key.
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_SPECIAL, packetDataShop.result.section_1);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_HOT, packetDataShop.result.section_2);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_DAILY, packetDataShop.result.section_3);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_STNDOUBLE, packetDataShop.result.section_4);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_BOX, packetDataShop.result.section_5);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_JEWEL, packetDataShop.result.section_6);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_GOLD, packetDataShop.result.section_7);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_ENERGY, packetDataShop.result.section_8);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_ARENATICKET, packetDataShop.result.section_9);
        SetShopInfoBySection<PacketDataShopItem>(eShopType.SEC_DISABLE, packetDataShop.result.section_disable);
        // The flat product list the challenge's special shop reads (PopupChallengeGoblinShopSpecial:
        // two jewel-priced gold packs at 2 and 3, two store jewel packs at 6 and 7): the gold
        // packs, then the jewel packs.
        MNSpecData.instance._shopInfoList.Clear();
        MNSpecData.instance._shopInfoList.AddRange(MNSpecData.instance._shopInfoDic[eShopType.SEC_GOLD]);
        MNSpecData.instance._shopInfoList.AddRange(MNSpecData.instance._shopInfoDic[eShopType.SEC_JEWEL]);
        // Purchasing is initialised only after the sections above have rebuilt _inappPdtNameList.
        MGPurchaser.instance.InitializePurchasing();

        //스펙리셋보다 시간리셋을 늦게시킨이유는 스펙리셋date에 시간 연산이 하나 붙기 때문
        MNUserData.instance._expire_time_special = packetDataShop.result.expire_time_special;
        MNUserData.instance._expire_time_hot = packetDataShop.result.expire_time_hot;
        MNUserData.instance._expire_time_daily = packetDataShop.result.expire_time_daily; 

        //@@@@@APK UPDATE 12/9 스폐샬데이는 시간이 0 일경우에 소숫점으로 0.071대가 나와 시간을 1로 초기화 시켜준다.(축제 날에도 반복하는경우가 필요함으로 추가)
        if (packetDataShop.result.section_1.Count == 0)
            MNTimeControl.instance.requiredTimeForSpecialShop = MNTimeControl.instance.requiredTimeForOneDay;
        else
            MNTimeControl.instance.requiredTimeForSpecialShop = MNTimeControl.instance.requiredTimeForOneDay * packetDataShop.result.section_1[0].Repeat;

        // Each shop countdown starts at its period minus the server's expire value; e.g. a special
        // section whose first item has Repeat 3 runs three days, and an empty special section
        // falls back to one day.
        MNTimeControl.instance.StartTimeData(TimeType.ShopSpecial, MNTimeControl.instance.requiredTimeForSpecialShop - packetDataShop.result.expire_time_special);
        MNTimeControl.instance.StartTimeData(TimeType.ShopHotDeal, MNTimeControl.instance.requiredTimeForOneDay - packetDataShop.result.expire_time_hot);
        MNTimeControl.instance.StartTimeData(TimeType.ShopDailyDeal, MNTimeControl.instance.requiredTimeForOneDay - packetDataShop.result.expire_time_daily);
    }
    #endregion

    #region 챌린지 맵 보기
    /// <summary>
    /// Cache-first loader for challenge stages.
    /// </summary>
    public void Protocol_spec_stage_challenge_Req()
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_stage_challenge, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_stage_challenge.ToString()).version);
        if (data != null)
            Protocol_spec_stage_challenge_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_stage_challenge, null, true);
    }

    /// <summary>
    /// Skips rows with index 0 and any index already in the dictionary, so only the first row per
    /// index is kept.
    /// </summary>
    void Protocol_spec_stage_challenge_Res(string trimmedStr, bool localJsonData = false)
    {
        SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_stage_challenge, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_stage_challenge.ToString()).version, trimmedStr);

        MNSpecData.instance._challengeRoundDataList.Clear();
        PacketDataSpecStage _packetDataSpecStage = JsonUtility.FromJson<PacketDataSpecStage>(trimmedStr);
        for (int i = 0; i < _packetDataSpecStage.result.Count; i++)
        {
            Stage stageInfo = new Stage();
            PacketDataSpecStageItem item = _packetDataSpecStage.result[i];
            stageInfo.ReplaceData(item);
            if (stageInfo.index != 0 && !MNSpecData.instance._challengeRoundDataDic.ContainsKey(stageInfo.index))
            {
                MNSpecData.instance._challengeRoundDataDic.Add(stageInfo.index, stageInfo);
                MNSpecData.instance._challengeRoundDataList.Add(stageInfo);
            }
        }
        if(!localJsonData)
            IntroCurUpdate("");
    }

    #endregion

    #region 챌린지 카드 보기
    public void Protocol_spec_challenge_card_Req()
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_challenge_card, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_challenge_card.ToString()).version);
        if (data != null)
            Protocol_spec_challenge_card_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_challenge_card, null, true);
    }
    /// <summary>
    /// Rebuilds the challenge card list, then the fixed shuffle-pack table.
    /// </summary>
    void Protocol_spec_challenge_card_Res(string trimmedStr, bool localJsonData = false)
    {
        SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_challenge_card, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_challenge_card.ToString()).version, trimmedStr);

        MNSpecData.instance._challengeAllCardDataList.Clear();
        PacketDataSepcChallengeCard _packetDataSpecChallengeCard = JsonUtility.FromJson<PacketDataSepcChallengeCard>(trimmedStr);
        for (int i = 0; i < _packetDataSpecChallengeCard.result.Count; i++)
        {
            SpecChallengeCard challengeCard = new SpecChallengeCard();
            var item = _packetDataSpecChallengeCard.result[i];
            challengeCard.CopyData(item);
            MNSpecData.instance._challengeAllCardDataList.Add(challengeCard);
        }

        // 챌린지 카드 뽑기 이벤트에서 개편된 코드에 따라 뽑아야되는 카드를 판별하기 위해서 2단계부터 적용할 셔플 패키지 목록 입력
        MNSpecData.instance._challShufflePackIdxDic.Clear();
        // Keys are rounds 2, 4, 6, 8 and 10, each mapped to a shuffle pack; Add throws on
        // duplicates, which is why the dictionary is cleared first.
        MNSpecData.instance._challShufflePackIdxDic.Add(2, eChallCardShufflePack.Round2);
        MNSpecData.instance._challShufflePackIdxDic.Add(4, eChallCardShufflePack.Round3);
        MNSpecData.instance._challShufflePackIdxDic.Add(6, eChallCardShufflePack.Round4);
        MNSpecData.instance._challShufflePackIdxDic.Add(8, eChallCardShufflePack.Round5);
        MNSpecData.instance._challShufflePackIdxDic.Add(10, eChallCardShufflePack.Round6);


      


        if (!localJsonData)
            IntroCurUpdate("");
    }

    #endregion

    #region 챌린지 가격 보기
    public void Protocol_spec_challenge_price_Req()
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_challenge_price, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_challenge_price.ToString()).version);
        if (data != null)
            Protocol_spec_challenge_price_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_challenge_price, null, true);
    }

    /// <summary>
    /// Appends one price entry per row.
    /// </summary>
    void Protocol_spec_challenge_price_Res(string trimmedStr, bool localJsonData = false)
    {
        SpecDataXML.SaveSpecDataJson(NetWork_Type.spec_challenge_price, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_challenge_price.ToString()).version, trimmedStr);

        PacketDataSepcChallengePrice _packetDataSpecChallengePrice = JsonUtility.FromJson<PacketDataSepcChallengePrice>(trimmedStr);
        for (int i = 0; i < _packetDataSpecChallengePrice.result.Count; i++)
        {
            SpecChallengePrice chPriceData = new SpecChallengePrice();
            var item = _packetDataSpecChallengePrice.result[i];
            chPriceData.CopyData(item);
            MNSpecData.instance._challengePriceDataList.Add(chPriceData);
        }

        if (!localJsonData)
            IntroCurUpdate("");

        MNAppEvent.instance.LoadingPerformance_SendEvent("17. Load Complete Spec Challenge", localJsonData);
    }
    #endregion

    #region 인앱 구입
    /// <summary>
    /// Request the in-app purchase payment from the server.
    /// </summary>
    public void Protocol_game_buy_payment_Req(int pdtType, int itemIdx, string signature, string signed_data, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("PdtType", pdtType);
        param.AddField("Idx", itemIdx);
        param.AddField("device_os", NetworkEntityData.UserDeviceOS);
        // The store's signature and signed data go to the server exactly as received.
        param.AddField("signature", signature);
        param.AddField("signed_data", signed_data);
        this.ReserveProtocol(NetWork_Type.game_buy_payment, param, false, onCallEnd);
    }
    /// <summary>
    /// Updates the refreshed product's MaxCnt and the goods totals.
    /// </summary>
    void Protocol_game_buy_payment_Res(string trimmedStr)
    {
        PacketDataBuyPayment _packetDataBuyPayment = JsonUtility.FromJson<PacketDataBuyPayment>(trimmedStr);
        MNSpecData.instance._refreshProductInfo.MaxCnt = _packetDataBuyPayment.result.MaxCnt;
        MNUserData.instance.SetUserCommonGoodsData(_packetDataBuyPayment.common_goods);


        UnityEngine.Debug.LogWarning("==== 인앱 상품 쥬얼 구매 완료");
        //AF에서 인앱 쥬얼 구매 로그 등록 요청
        if (_PurchasedData is null == false)
        {
            // Logs the purchase only when a store purchase record is present; quantity is always
            // 1.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("af_revenue", _PurchasedData.purchasedProduct.metadata.localizedPrice.ToString());
            dic.Add("af_currency", _PurchasedData.purchasedProduct.metadata.isoCurrencyCode);
            dic.Add("af_quantity", "1");
            dic.Add("af_content_id", _PurchasedData.purchasedProduct.definition.id);
            dic.Add("af_content_type", _PurchasedData.purchasedProduct.definition.storeSpecificId);
            dic.Add("af_receipt_id", _PurchasedData.purchasedProduct.receipt);
            AppsFlyerManager.trackEventLog("af_purchase", dic);
        }
    }
    #endregion

    #region 상점 구매

    /// <summary>
    /// 
    /// </summary>
    /// <param name="idx">상품의 고유번호,스펙의 idx</param>
    /// <param name="pdtType">재화타입</param>
    /// <param name="itemType">재화타입</param>
    /// <param name="itemIdx">박스 구매 시에 박스타입 인덱스</param>
    /// <param name="onCallEnd">리턴 받았을 때</param>
    public void Protocol_game_buy_product_Req(int idx, int pdtType, int itemType, int itemIdx = 0, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Idx", idx);
        param.AddField("PdtType", pdtType);
        param.AddField("ItemType", itemType);

        // ItemType 4 adds ItemIdx to the request; ItemType 5 instead opens the reward popup in its
        // waiting state and marks the next goods update as a box open.
        if (itemType.Equals(4))
        {
            param.AddField("ItemIdx", itemIdx);
        }
        else if(itemType.Equals(5))
        {
            bExceptBoxOpen = true;
            PopupRewardCommon.boxIndex = itemIdx;
            PopupRewardCommon cvsRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
            if (cvsRewardCommon != null) cvsRewardCommon.ShowBoxWaitEffect();
        }
        this.ReserveProtocol(NetWork_Type.game_buy_product, param, false, onCallEnd);
    }
    /// <summary>
    /// Applies product info, MaxCnt, goods and then each card; the stone canvas refreshes only when
    /// it is active.
    /// </summary>
    void Protocol_game_buy_product_Res(string trimmedStr)
    {
        PacketDataBuyProduct _packetDataBuyProduct = JsonUtility.FromJson<PacketDataBuyProduct>(trimmedStr);
        MNSpecData.instance._refreshProductInfo.SetData(_packetDataBuyProduct);
        MNSpecData.instance._refreshProductInfo.MaxCnt = _packetDataBuyProduct.result.MaxCnt;
        MNUserData.instance.SetUserCommonGoodsData(_packetDataBuyProduct.common_goods);

        for (int i = 0; i < _packetDataBuyProduct.result.add_card.exist_card.Count; ++i)
            this.SetUserCard(_packetDataBuyProduct.result.add_card.exist_card[i]);
        for (int i = 0; i < _packetDataBuyProduct.result.add_card.new_card.Count; ++i)
            this.SetUserCard(_packetDataBuyProduct.result.add_card.new_card[i]);

        if(CvsWstone.instance != null && CvsWstone.instance._gameObject.activeSelf)
        {
            CvsWstone.instance.RefreshWstone(0);
        }
    }
    #endregion

    #region 데일리 보상 받기
    /// <summary>
    /// Reward of the daily-login from the server.
    /// </summary>
    /// <param name="itemType">Item type</param>
    /// <param name="itemIndex">Item index</param>
    /// <param name="onCallEnd">Return function</param>
    public void Protocol_reward_daily_bonus_Req(int itemType, int itemIndex, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        // Box rewards prepare the popup the same way as mail and access rewards.
        if ((eGoodsType)itemType == eGoodsType.Box)
        {
            bExceptBoxOpen = true;
            PopupRewardCommon.boxIndex = itemIndex;
            PopupRewardCommon cvsRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
            if (cvsRewardCommon != null) cvsRewardCommon.ShowBoxWaitEffect();
        }
        this.ReserveProtocol(NetWork_Type.reward_daily_bonus, param, false, onCallEnd);
    }
    /// <summary>
    /// _refreshGoodsCardInfo is filled from the reply before the goods and cards are applied;
    /// next_day becomes the current daily day.
    /// </summary>
    void Protocol_reward_daily_bonus_Res(string trimmedStr)
    {
        PacketDataRewardDailyBonus _packetDataRewardDailyBonus = JsonUtility.FromJson<PacketDataRewardDailyBonus>(trimmedStr);

        MNSpecData.instance._refreshGoodsCardInfo.SetData(_packetDataRewardDailyBonus.common_goods, _packetDataRewardDailyBonus.result.add_card);
        MNUserData.instance.SetUserCommonGoodsData(_packetDataRewardDailyBonus.common_goods);
        MNUserData.instance.userDailyInfo.day = _packetDataRewardDailyBonus.result.next_day;
        MNUserData.instance.userDailyInfo.state = _packetDataRewardDailyBonus.result.state;

        for (int i = 0; i < _packetDataRewardDailyBonus.result.add_card.exist_card.Count; ++i)
            this.SetUserCard(_packetDataRewardDailyBonus.result.add_card.exist_card[i]);
        for (int i = 0; i < _packetDataRewardDailyBonus.result.add_card.new_card.Count; ++i)
            this.SetUserCard(_packetDataRewardDailyBonus.result.add_card.new_card[i]);

    }
    #endregion

    #region 데일리 보상 받기 체크
    public void Protocol_reward_daily_bonus_check_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.reward_daily_bonus_check, null, true, onCallEnd);
    }

    void Protocol_reward_daily_bonus_check_Res(string trimmedStr)
    {
        PacketDataDailyBonusCheckInfo _packetDataDailyBonusCheckInfo = JsonUtility.FromJson<PacketDataDailyBonusCheckInfo>(trimmedStr);
        MNUserData.instance.userDailyInfo.day = _packetDataDailyBonusCheckInfo.result.day;
        MNUserData.instance.userDailyInfo.state = _packetDataDailyBonusCheckInfo.result.state;
    }
    #endregion

	// #reward/episode 에피소드 보상
	public void Protocol_reward_episode_Req(EpisodeRewardType type, Action onCallEnd = null)
	{
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        // Episode and mode come from the stage screen's current view.
        param.AddField("episode", CvsStage.currentViewEpisode);
        param.AddField("mode", CvsStage.currentViewMode);
		// The reward type is sent as text.
		string typeStr = GameUtils.ChangeEpisodeRewardTypeToString(type);
        param.AddField("type", typeStr);
        ReserveProtocol(NetWork_Type.reward_episode, param, false, onCallEnd);
	}
	/// <summary>
	/// Only the first user_episode entry of the reply is applied.
	/// </summary>
	void Protocol_reward_episode_Res(string trimmedStr)
	{
		PacketDataRewardEpisode data = JsonUtility.FromJson<PacketDataRewardEpisode>(trimmedStr);
		SetUserRewardBox(data.result.user_slot_box);
		SetUserEpisodeItem(data.result.user_episode[0]);

        MNUserData.instance.addSlotForEpisodeReward = data.result.add_slot;
	}

    #region 젬 박스 오픈
    /// <summary>
    /// Request the slot open of the reward box with jewel from the server.
    /// </summary>
    /// <param name="slotIdx">Item type</param>
    /// <param name="onCallEnd">Return function</param>
    public void Protocol_reward_open_box_slot_jewel_Req(int slotIdx, Action onCallEnd = null)
    {
        // UI slots are 0-based and the server's are 1-based, so slot 0 goes out as 1.
        ++slotIdx;
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("slot", slotIdx);
        this.ReserveProtocol(NetWork_Type.reward_open_box_slot_jewel, param, false, onCallEnd);
    }
    /// <summary>
    /// Applies the totals, then builds and shows the reward list through OpenRewardBox.
    /// </summary>
    void Protocol_reward_open_box_slot_jewel_Res(string trimmedStr)
    {
        PacketDataRewardOpenBox _packetDataRefreshInfo = JsonUtility.FromJson<PacketDataRewardOpenBox>(trimmedStr);
        MNUserData.instance.SetUserCommonGoodsData(_packetDataRefreshInfo.common_goods);
        instance.OpenRewardBox(_packetDataRefreshInfo.common_goods, _packetDataRefreshInfo.result.add_card);
    }
    #endregion

    #region 보물고 열기
    /// <summary>
    /// Unlike the other box requests, this one opens the popup without setting boxIndex.
    /// </summary>
    public void Protocol_reward_open_box_Req(int type = 0,Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("type", type);
        bExceptBoxOpen = true;
        PopupRewardCommon cvsRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
        if (cvsRewardCommon != null) cvsRewardCommon.ShowBoxWaitEffect();
        this.ReserveProtocol(NetWork_Type.reward_open_box, param, false, onCallEnd);
    }
    void Protocol_reward_open_box_Res(string trimmedStr)
    {
        PacketDataRewardOpenBox _packetDataRefreshInfo = JsonUtility.FromJson<PacketDataRewardOpenBox>(trimmedStr);
        MNUserData.instance.SetUserCommonGoodsData(_packetDataRefreshInfo.common_goods);
        instance.OpenRewardBox(_packetDataRefreshInfo.common_goods, _packetDataRefreshInfo.result.add_card);
    }
    #endregion

    #region 슬롯 박스 오픈
    /// <summary>
    /// refresh 1 ignores the slot and sends slot 0; otherwise slot n goes out as n + 1.
    /// </summary>
    public void Protocol_reward_open_box_slot_Req(int slotIdx, int refresh = 0, Action onCallEnd = null)
    {
        ++slotIdx;
        if (refresh == 1) slotIdx = 0;
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("slot", slotIdx);
        param.AddField("refresh", refresh);
        this.ReserveProtocol(NetWork_Type.reward_open_box_slot, param, false, onCallEnd);
    }
    void Protocol_reward_open_box_slot_Res(string trimmedStr)
    {
        PacketDataRewardOpenBox _packetDataRefreshInfo = JsonUtility.FromJson<PacketDataRewardOpenBox>(trimmedStr);
        MNUserData.instance.SetUserCommonGoodsData(_packetDataRefreshInfo.common_goods);
        instance.OpenRewardBox(_packetDataRefreshInfo.common_goods, _packetDataRefreshInfo.result.add_card);
    }
    #endregion
    #region 나의 데일리 퀘스트 정보 
    public void Protocol_game_get_daily_quest_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.game_get_daily_quest, null, true, onCallEnd);
    }

    void Protocol_game_get_daily_quest_Res(string trimmedStr)
    {
        PacketDataGameGetDailyQuest _packetDataGameGetDailyQuest = JsonUtility.FromJson<PacketDataGameGetDailyQuest>(trimmedStr);
        SetGameDailyQuest(_packetDataGameGetDailyQuest.result.daily_quest);
        IntroCurUpdate("");
    }
    #endregion
    #region 나의 데일리 퀘스트 변경 
    /// <summary>
    /// The changed Idx is stored before sending so the reply handler knows which quest changed;
    /// this command always runs in the background.
    /// </summary>
    public void Protocol_game_set_daily_quest_Req(int Idx, int ClearCnt, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Idx", Idx);
        param.AddField("ClearCnt", ClearCnt);
        MNUserData.instance.changedDailyQuestIdx = Idx;
        this.ReserveProtocol(NetWork_Type.game_set_daily_quest, param, false, onCallEnd);
    }

    void Protocol_game_set_daily_quest_Res(string trimmedStr)
    {
        PacketDataGameSetDailyQuest _packetDataGameSetDailyQuest = JsonUtility.FromJson<PacketDataGameSetDailyQuest>(trimmedStr);
        SetGameDailyQuest(_packetDataGameSetDailyQuest.result.daily_quest, MNUserData.instance.changedDailyQuestIdx);
    }
    #endregion
    #region 나의 데일리 퀘스트 정보 받기
    /// <summary>
    /// itemType 0, the default, skips all box handling.
    /// </summary>
    public void Protocol_reward_daily_quest_Req(int Idx, int itemType = 0, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Idx", Idx);
        if (itemType > 0)
        {
            if ((eGoodsType)itemType == eGoodsType.Box)
            {
                bExceptBoxOpen = true;
                PopupRewardCommon cvsRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
                if (cvsRewardCommon != null) cvsRewardCommon.ShowBoxWaitEffect();
            }
        }
        MNUserData.instance.changedDailyQuestIdx = Idx;
        this.ReserveProtocol(NetWork_Type.reward_daily_quest, param, false, onCallEnd);
    }

    /// <summary>
    /// Rebuilds the quest list, the slot boxes and the goods from the reply.
    /// </summary>
    void Protocol_reward_daily_quest_Res(string trimmedStr)
    {
        PacketDataRewardDailyQuest _packetDataRewardDailyQuest = JsonUtility.FromJson<PacketDataRewardDailyQuest>(trimmedStr);
        SetGameDailyQuest(_packetDataRewardDailyQuest.result.daily_quest);
        SetUserRewardBox(_packetDataRewardDailyQuest.result.user_slot_box);
        MNUserData.instance.SetUserCommonGoodsData(_packetDataRewardDailyQuest.common_goods);
    }
    #endregion


    #region 다시하기 광고
    /// <summary>
    /// 다시하기 광고 요청 어떤 버튼을 눌렀는지 priceType으로 판별
    /// </summary>
    /// <param name="stageResult">별갯수 합산</param>
    /// <param name="baseHpHalf">기지 hp 반피</param>
    /// <param name="time">시간</param>
    /// <param name="priceType">찬물 이미지를 누르면 3 밥 이미지를 누르면 2</param>
    public void Protocol_game_stage_continue_Req(int stageResult, int baseHpHalf, int time, int priceType)
    {
        // stage_result goes out as three strings: star sum, half base HP and time.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        JSONObject list = new JSONObject();
        list.Add(stageResult.ToString());
        list.Add(baseHpHalf.ToString());
        list.Add(time.ToString());

        param.AddField("stage_result", list);
        param.AddField("price_type", priceType);
        this.ReserveProtocol(NetWork_Type.game_stage_continue, param);
    }

    /// <summary>
    /// Resumes through PopupBattleContinue when that popup exists.
    /// </summary>
    void Protocol_game_stage_continue_Res(string trimmedStr)
    {
        PacketDataGameStageContinue _packetDataGameStageContinue = JsonUtility.FromJson<PacketDataGameStageContinue>(trimmedStr);

        if (PopupBattleContinue.instance != null) PopupBattleContinue.instance.OnContinue();
    }
    #endregion

    #region 유저 슬롯 해제
    public void Protocol_user_slot_remove_Req(int slotIdx, Action onCallEnd = null)
    {
        // Converts the 0-based UI slot to the server's 1-based slot.
        ++slotIdx;
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("slot", slotIdx);
        this.ReserveProtocol(NetWork_Type.user_slot_remove, param, false, onCallEnd);
    }

    void Protocol_user_slot_remove_Res(string trimmedStr)
    {
        PacketDataUserSlotRemove _packetDataUserSlotRemove = JsonUtility.FromJson<PacketDataUserSlotRemove>(trimmedStr);
        SetUserRewardBox(_packetDataUserSlotRemove.result.user_slot_box);
    }
    #endregion
    #region 유저 보상상자 슬롯 정보
    public void Protocol_user_slot_box_Req()
    {
        this.ReserveProtocol(NetWork_Type.user_slot_box, null, true);
    }

    void Protocol_user_slot_box_Res(string trimmedStr)
    {
        PacketDataUserSlotBox _packetDataUserSlotBox = JsonUtility.FromJson<PacketDataUserSlotBox>(trimmedStr);
        SetUserRewardBox(_packetDataUserSlotBox.result.user_slot_box);
        IntroCurUpdate("");
    }
    #endregion
    #region 챌린지 데이터 받아오기
    /// <summary>
    /// Opens the reward popup in its waiting state and sets bExceptBoxOpen; challenge_info is also
    /// in CommonGoods' exclusion list.
    /// </summary>
    public void Protocol_challenge_info_Req(Action onCallEnd = null)
    {
        this.bExceptBoxOpen = true;
        PopupRewardCommon cvsRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
        if (cvsRewardCommon != null) cvsRewardCommon.ShowBoxWaitEffect();
        this.ReserveProtocol(NetWork_Type.challenge_info, null, true, onCallEnd);

    }

    void Protocol_challenge_info_Res(string trimmedStr)
    {
        PacketDataChallengeInfo _packetDataChallengeInfo = JsonUtility.FromJson<PacketDataChallengeInfo>(trimmedStr);
        this.RefreshChallengeInfo(_packetDataChallengeInfo);
        IntroCurUpdate("");
    }
    #endregion

    #region 챌린지 입장
    public void Protocol_challenge_enter_Req(eChallPaymentType paymentType, eDifficultyMode challMode, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        // Both enum values go out as ints.
        param.AddField("PriceType", (int)paymentType);
        param.AddField("Mode", (int)challMode);
        this.ReserveProtocol(NetWork_Type.challenge_enter, param, false, onCallEnd);
    }

    void Protocol_challenge_enter_Res(string trimmedStr)
    {
        PacketDataChallengeInfo _packetDataChallengeInfo = JsonUtility.FromJson<PacketDataChallengeInfo>(trimmedStr);
        this.RefreshChallengeInfo(_packetDataChallengeInfo);
    }
    #endregion

    #region 챌린지 라운드별 게임 시작
    public void Protocol_challenge_round_start_Req(int roundNumber, int stageIndex, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", roundNumber);
        param.AddField("round_idx", stageIndex);
        this.ReserveProtocol(NetWork_Type.challenge_round_start, param, false, onCallEnd);
    }

    /// <summary>
    /// Clears every popup layer, shows the battle canvas and loads the Stage scene.
    /// </summary>
    void Protocol_challenge_round_start_Res(string trimmedStr)
    {
        PacketDataChallengeStageItem packetChallRoundItem = JsonUtility.FromJson<PacketDataChallengeStageItem>(trimmedStr);

        UnityEngine.Debug.LogWarning("Success Protocol_challenge_round_start_Req...");
        MNUI.instance.AllPopLayer();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle);
        MNScene.instance.LoadScene("Stage");
    }

    #endregion

    #region 챌린지 라운드 종료
    public void Protocol_challenge_round_end_Req(int stageResult, int baseHpHalf, int time, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        JSONObject list = new JSONObject();
        list.Add(stageResult.ToString());
        list.Add(baseHpHalf.ToString());
        list.Add(time.ToString());
        param.AddField("stage_result", list);
        this.ReserveProtocol(NetWork_Type.challenge_round_end, param, false, onCallEnd);
    }

    /// <summary>
    /// round is 1-based in SetChallengeOneRoundData; the goblin shop list is replaced only when the
    /// reply carries one.
    /// </summary>
    void Protocol_challenge_round_end_Res(string trimmedStr)
    {
        var _packetDataChallengeRoundEnd = JsonUtility.FromJson<PacketDataChallengeRoundEnd>(trimmedStr);
        SetChallengeBasicInfo(_packetDataChallengeRoundEnd.result.challenge_info);
        MNUserData.instance._challengeExpire_time = _packetDataChallengeRoundEnd.result.cl_expire_time;

        if (_packetDataChallengeRoundEnd.result.shop_info != null)
        {
            SetGoblinShopInfo(_packetDataChallengeRoundEnd.result.shop_info);
        }
        // update 1 stage data
        SetChallengeOneRoundData(_packetDataChallengeRoundEnd.result.challenge_stage);

        //라운드가 끝났을 경우 전체 보고서를 갱신 요청한다.
        MNUserData.instance.bDQAllReport = true;
    }
    #endregion

    #region 챌린지 라운드 나가기
    public void Protocol_challenge_round_exit_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.challenge_round_exit, null, true, onCallEnd);
    }

    void Protocol_challenge_round_exit_Res(string trimmedStr)
    {
        // Reuses the round-end reply type, then returns to the challenge canvas.
        var _packetDataChallengeRoundExit = JsonUtility.FromJson<PacketDataChallengeRoundEnd>(trimmedStr);
        SetChallengeBasicInfo(_packetDataChallengeRoundExit.result.challenge_info);

        MoveToCvsChallenge();

        //라운드가 끝났을 경우 전체 보고서를 갱신 요청한다.
        MNUserData.instance.bDQAllReport = true;
    }
    #endregion

    #region 챌린지 결과
    public void Protocol_challenge_result_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.challenge_result, null, true, onCallEnd);
    }

    /// <summary>
    /// Rank info is copied into a new object and stored with the reward index on finalResult.
    /// </summary>
    void Protocol_challenge_result_Res(string trimmedStr)
    {
        var _packetChallengeFinalResult = JsonUtility.FromJson<PacketDataChallengeFinalResult>(trimmedStr);
        SetChallengeBasicInfo(_packetChallengeFinalResult.result.challenge_info);
        ChallengeRankItem challRankObj = new ChallengeRankItem();
        challRankObj.CopyData(_packetChallengeFinalResult.result.rank_info);
        MNUserData.instance._challengeInfo.finalResult.rank_info = challRankObj;
        MNUserData.instance._challengeInfo.finalResult.rwd_idx = _packetChallengeFinalResult.result.rwd_idx;
    }
    #endregion

    #region 챌린지 보상 받기
    public void Protocol_challenge_result_reward_Req(Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        this.ReserveProtocol(NetWork_Type.challenge_result_reward, param, false, onCallEnd);
    }

    /// <summary>
    /// CommonGoods does not apply totals for this command, so the goods are applied here through
    /// SetUserCommonGoodsData before the cards.
    /// </summary>
    void Protocol_challenge_result_reward_Res(string trimmedStr)
    {
        var packetRewardData = JsonUtility.FromJson<PacketChallengeResultReward>(trimmedStr);
        MNUserData.instance.SetUserCommonGoodsData(packetRewardData.common_goods);
        MNUserData.instance._challengeInfo.finalResult.rwd_idx = packetRewardData.result.rwd_idx;
        MNUserData.instance._challengeInfo.finalResult.common_goods = packetRewardData.common_goods;
        MNUserData.instance._challengeInfo.finalResult.add_card = packetRewardData.result.add_card;

        for (int i = 0; i < packetRewardData.result.add_card.exist_card.Count; ++i)
            this.SetUserCard(packetRewardData.result.add_card.exist_card[i]);
        for (int i = 0; i < packetRewardData.result.add_card.new_card.Count; ++i)
            this.SetUserCard(packetRewardData.result.add_card.new_card[i]);
    }
    #endregion

    #region 챌린지 유료 상품 구매
    public void Protocol_challenge_make_payment_Req(eChallRefreshType uType, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("UType", (int)uType);

        this.ReserveProtocol(NetWork_Type.challenge_make_payment, param, false, onCallEnd);
        // The touch blocker stays on until the reply handler runs; the 10501 to 10503 error branch
        // also turns it off.
        CvsTopBar.instance.TurnOnTouchBlocker();
    }

    void Protocol_challenge_make_payment_Res(string trimmedStr)
    {
        var packetPayment = JsonUtility.FromJson<PacketDataChallengeMakePayment>(trimmedStr);
        this.SetChallengeBasicInfo(packetPayment.result.challenge_info);
        this.SetGoblinShopInfo(packetPayment.result.shop_info);
        CvsTopBar.instance.TurnOffTouchBlocker();
    }
    #endregion

    #region 챌린지 보상상점 구매
    public void Protocol_challenge_buy_payment_Req(int round, int itemIdx, int rank, int unlock, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", round);
        param.AddField("ItemIdx", itemIdx);
        param.AddField("Rank", rank);
        param.AddField("Unlock", unlock);

        this.ReserveProtocol(NetWork_Type.challenge_buy_payment, param, false, onCallEnd);
    }

    void Protocol_challenge_buy_payment_Res(string trimmedStr)
    {
        var packetBuyPayment = JsonUtility.FromJson<PacketDataChallengeBuyPayment>(trimmedStr);
        MNSpecData.instance._refreshProductInfo.SetData(packetBuyPayment);
        MNUserData.instance.SetUserCommonGoodsData(packetBuyPayment.common_goods);

        for (int i = 0; i < packetBuyPayment.result.add_card.exist_card.Count; ++i)
            this.SetUserCard(packetBuyPayment.result.add_card.exist_card[i]);
        for (int i = 0; i < packetBuyPayment.result.add_card.new_card.Count; ++i)
            this.SetUserCard(packetBuyPayment.result.add_card.new_card[i]);
    }
    #endregion

    #region 챌린지 셔플 카드 저장
    public void Protocol_challenge_set_card_cache_Req(ChallengeShuffleCacheCard cacheCardData)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", cacheCardData.round); //@@@@@APK UPDATE12/9 값을 따로 가지고 있어서 제어해주는거보다 현재 라운드를 서버에서 보내줄경우 바로 적용
        param.AddField("deco_num", cacheCardData.deco_num);
        param.AddField("card_1", cacheCardData.card_1);
        param.AddField("card_1_lv", cacheCardData.card_1_lv);
        param.AddField("card_2", cacheCardData.card_2);
        param.AddField("card_2_lv", cacheCardData.card_2_lv);
        param.AddField("card_3", cacheCardData.card_3);
        param.AddField("card_3_lv", cacheCardData.card_3_lv);
        param.AddField("card_4", cacheCardData.card_4);
        param.AddField("card_4_lv", cacheCardData.card_4_lv);
        // card_4_bn and card_5_bn are cast to int; this command always runs in the background.
        param.AddField("card_4_bn", (int)cacheCardData.card_4_bn);
        param.AddField("card_5", cacheCardData.card_5);
        param.AddField("card_5_lv", cacheCardData.card_5_lv);
        param.AddField("card_5_bn", (int)cacheCardData.card_5_bn);

        this.ReserveProtocol(NetWork_Type.challenge_set_card_cache, param);
        CvsTopBar.instance.TurnOnTouchBlocker();
    }

    void Protocol_challenge_set_card_cache_Res(string trimmedStr)
    {
        UnityEngine.Debug.LogWarning("Success challenge_set_card_cache...");
        CvsTopBar.instance.TurnOffTouchBlocker();
    }
    #endregion

    #region 챌린지 덱 설정
    public void Protocol_challenge_set_deck_Req(SpecChallengeRound deckData, int decoNum, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", (int)deckData.round);
        param.AddField("deco_num", decoNum);
        param.AddField("slot_1", (int)deckData.slot_1);     // 슬롯1 카드
        param.AddField("slot_1_lv", (int)deckData.slot_1_lv);
        param.AddField("slot_2", (int)deckData.slot_2);     // 슬롯2 카드
        param.AddField("slot_2_lv", (int)deckData.slot_2_lv);
        param.AddField("slot_3", (int)deckData.slot_3);     // 슬롯3 카드
        param.AddField("slot_3_lv", (int)deckData.slot_3_lv);
        param.AddField("slot_4", (int)deckData.slot_4);     // 슬롯4 카드
        param.AddField("slot_4_lv", (int)deckData.slot_4_lv);
        param.AddField("slot_5", (int)deckData.slot_5);     // 슬롯5 카드
        param.AddField("slot_5_lv", (int)deckData.slot_5_lv);
        param.AddField("skill_idx", (int)deckData.skill_idx);
        param.AddField("general_idx", (int)deckData.general_idx);  // 장군 카드
        param.AddField("general_lv", (int)deckData.general_lv);

        this.ReserveProtocol(NetWork_Type.challenge_set_deck, param, false, onCallEnd);
        // Background command; the touch blocker stays on until the reply arrives.
        CvsTopBar.instance.TurnOnTouchBlocker();
    }

    void Protocol_challenge_set_deck_Res(string trimmedStr)
    {
        UnityEngine.Debug.LogWarning("Success challenge_set_deck...");
        var _packetDataChallengeSetDeck = JsonUtility.FromJson<PacketDataChallengeSetDeck>(trimmedStr);

        MNUserData.instance._challengeInfo.start_time = _packetDataChallengeSetDeck.result.start_time;
        MNUserData.instance._challengeExpire_time = _packetDataChallengeSetDeck.result.cl_expire_time;
        CvsTopBar.instance.TurnOffTouchBlocker();
    }
    #endregion

    #region 챌린지 명예의 전당
    public void Protocol_challenge_rank_hof_Req(int mode, Action callback = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Mode", mode);
        this.ReserveProtocol(NetWork_Type.challenge_rank_hof, param, false, callback);
    }

    void Protocol_challenge_rank_hof_Res(string trimmedStr)
    {
        var packetRankObj = JsonUtility.FromJson<PacketDataChallengeRank>(trimmedStr);
        MNUserData.instance._challengeInfo.leaderboard.CopyData(packetRankObj.result);
    }
    #endregion



    #region 특별 지목 보상 수령
    /// <summary>
    /// onCallEnd is not passed on, so no callback is queued.
    /// </summary>
    public void Protocol_spec_reward_access_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.spec_reward_access, null, true);
    }

    void Protocol_spec_reward_access_Res(string trimmedStr)
    {
        PacketDataSpecRewardAccess _packetDataSpecRewardAccess = JsonUtility.FromJson<PacketDataSpecRewardAccess>(trimmedStr);
        SetSpecRewardAcess(_packetDataSpecRewardAccess.result);
        IntroCurUpdate("");
        MNAppEvent.instance.LoadingPerformance_SendEvent("09. Load Complete Spec Non-local Data", false);
    }
    #endregion

    #region 특별 보상 받기
    /// <summary>
    /// Reward of the daily-login from the server.
    /// </summary>
    /// <param name="itemType">Item type</param>
    /// <param name="itemIndex">Item index</param>
    /// <param name="onCallEnd">Return function</param>
    public void Protocol_reward_access_bonus_Req(int itemType, int itemIndex, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        // Box rewards prepare the popup the same way as the daily bonus.
        if ((eGoodsType)itemType == eGoodsType.Box)
        {
            bExceptBoxOpen = true;
            PopupRewardCommon.boxIndex = itemIndex;
            PopupRewardCommon cvsRewardCommon = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
            if (cvsRewardCommon != null) cvsRewardCommon.ShowBoxWaitEffect();
        }
        this.ReserveProtocol(NetWork_Type.reward_access_bonus, param,false,  onCallEnd);
    }

    /// <summary>
    /// Access info is updated before the goods and cards.
    /// </summary>
    void Protocol_reward_access_bonus_Res(string trimmedStr)
    {
        PacketDataRewardAccessBonus _packetDataRewardAccessBonus = JsonUtility.FromJson<PacketDataRewardAccessBonus>(trimmedStr);
        SetUserAccessRewardInfo(_packetDataRewardAccessBonus.result.access_info);
        MNUserData.instance.SetUserCommonGoodsData(_packetDataRewardAccessBonus.common_goods);
        MNSpecData.instance._refreshGoodsCardInfo.SetData(_packetDataRewardAccessBonus.common_goods, _packetDataRewardAccessBonus.result.add_card);

        for (int i = 0; i < _packetDataRewardAccessBonus.result.add_card.exist_card.Count; ++i)
            this.SetUserCard(_packetDataRewardAccessBonus.result.add_card.exist_card[i]);
        for (int i = 0; i < _packetDataRewardAccessBonus.result.add_card.new_card.Count; ++i)
            this.SetUserCard(_packetDataRewardAccessBonus.result.add_card.new_card[i]);
    }
    #endregion

    #region 현재 상자 보기
    /// <summary>
    /// Always fetched; no cache step.
    /// </summary>
    private void Protocol_spec_box_info_Req(Action onCallEnd = null)
    {
        this.ReserveProtocol(NetWork_Type.spec_box_info, null, true);
    }

    void Protocol_spec_box_info_Res(string trimmedStr)
    {
        PacketDataSpecBoxInfo packet = JsonUtility.FromJson<PacketDataSpecBoxInfo>(trimmedStr);
        SetSpecBoxInfo(packet.result);
        IntroCurUpdate("");
    }
    #endregion

    #region 재화 종류 보기
    /// <summary>
    /// Cache-first loader for the currency table.
    /// </summary>
    private void Protocol_spec_currency_Req(Action onCallEnd = null)
    {
        string data = SpecDataXML.LoadSpecDataJson(NetWork_Type.spec_currency, _checkVersion.spec_version.Find(item => item.table == NetWork_Type.spec_currency.ToString()).version);
        if (data != null)
            Protocol_spec_currency_Res(data, true);
        else
            this.ReserveProtocol(NetWork_Type.spec_currency, null, true);
    }

    void Protocol_spec_currency_Res(string trimmedStr, bool localJsonData = false)
    {
        PacketDataSpecCurrency packet = JsonUtility.FromJson<PacketDataSpecCurrency>(trimmedStr);
        SetSpecCurrency(packet.result);
        if(!localJsonData)
            IntroCurUpdate("");
    }
    #endregion
	#endregion //Procotol Manage

	#region Network Section
	/// <summary>
	/// Builds the command packet and hands it to the HTTP layer. The packet is {cmd: type name, id,
	/// is_admin, params}. With cauidBase the params hold only ca_uid and, when tokenReq is set,
	/// token_key; otherwise token_key is added to the caller's own param object. The JSON text goes
	/// out as the single form field "commands".
	/// </summary>
	private void Protocol_Send(NetWork_Type n_Type, JSONObject param, bool cauidBase = false, bool tokenReq = true)
    {
        // The overlay is shown only after the intro has closed, and only when
        // Util.GetNetworkCvsHide does not exempt this command.
        if(!_goIntroCvs.activeSelf && !Util.GetNetworkCvsHide(n_Type))
            _goNetworkingCvs.SetActive(true);

        // A background send hides it again, even if an earlier request showed it.
        if(_bBackgroundSend == true)
            _goNetworkingCvs.SetActive(false);

        // A refused send is not re-queued; queued items never reach this path while busy, because
        // SendFirstPacketInProtocolQueue checks first.
        if (_bNetworkIng)
        {
            UnityEngine.Debug.Log("이미 프로토콜 보냈습니다! 콜백이 오고 나서 보내 주세요 ^_^");
            return;
        }

        JSONObject Packet = new JSONObject();
        // The enum member's name is the command.
        Packet.AddField("cmd", n_Type.ToString());
        Packet.AddField("id", "0");
        Packet.AddField("is_admin", "staff"); 

        if (cauidBase)
        {
            JSONObject Packet_json = new JSONObject();
            Packet_json.AddField("ca_uid", MNUserData.instance.cauid);
            if(tokenReq) Packet_json.AddField("token_key", MNUserData.instance.token_key);
            Packet.AddField("params", Packet_json);
        }
        else
        {
            // With tokenReq false nothing is added here, as for check_version and check_auth.
            if (tokenReq)param.AddField("token_key", MNUserData.instance.token_key);
            Packet.AddField("params", param);
        }
        Dictionary<string, string> _packetDic = new Dictionary<string, string>();
        _packetDic.Add("commands", Packet.ToString());


        // The busy flag and the timeout clock start before the request goes out.
        _bNetworkIng = true;
        curTimeoutSecond = 0.0f;
        CallforByBestHTTP(_packetDic, n_Type);
    }

    public void SetGoodsEnergyPos(Vector3 energyPos)
    {
        goodsEnergyPos = energyPos;
    }
    public void SetGoodsJewelPos(Vector3 jewelPos)
    {
        goodsJewelPos = jewelPos;
    }
    public void SetGoodsGoldPos(Vector3 goldPos)
    {
        goodsGoldPos = goldPos;
    }
    /// <summary>
    /// Also ends the bExceptBoxOpen window; it runs at the end of every CommonGoods call.
    /// </summary>
    private void ClearGoodsPos()
    {
        goodsGoldPos = new Vector3(0, 0, 0);
        goodsEnergyPos = new Vector3(0, 0, 0);
        goodsJewelPos = new Vector3(0, 0, 0);
        bExceptBoxOpen = false;
    }

    /// <summary>
    /// Applies a reply's "use" amounts, for every successful reply, including the commands whose
    /// totals CommonGoods skips. Gold and jewel go through the top bar when it is active, otherwise
    /// straight into MNUserData; gold spending also advances the gold quest.
    /// </summary>
    private void UseGoodsCheck(PacketDataBase _data)
    {
		if (_data.common_goods.use_gold != 0)
		{
			GameUtils.IncreaseQuestProgress(eDQType.UseGold, _data.common_goods.use_gold);
			if (CvsTopBar.instance != null && CvsTopBar.instance._gameObject.activeSelf)
			{
				CvsTopBar.instance.UseGold(_data.common_goods.use_gold);
			}
			else
			{
				MNUserData.instance.gold -= _data.common_goods.use_gold;
			}
		}

		if (_data.common_goods.use_jewel != 0)
		{
			if (CvsTopBar.instance != null && CvsTopBar.instance._gameObject.activeSelf)
			{
				CvsTopBar.instance.UseJewel(_data.common_goods.use_jewel);
			}
			else
			{
				MNUserData.instance.jewel -= _data.common_goods.use_jewel;
			}
		}

		if (_data.common_goods.use_energy != 0)
		{
			// Energy is always subtracted directly, then the bar is refreshed if present.
			MNUserData.instance.energy -= _data.common_goods.use_energy;
			if (EnergyBar.instance != null) EnergyBar.instance.RefreshEnergy();
		}

        // Arena tickets are subtracted directly; the top bar label refreshes whenever the bar
        // exists.
        if(_data.common_goods.use_arena_ticket != 0)
        {
            MNUserData.instance.arena_ticket -= _data.common_goods.use_arena_ticket;
            if(CvsTopBar.instance != null)
            {
                CvsTopBar.instance.RefreshArenaTicketText();
            }
        }
	}

    /// <summary>
    /// -1 means the reply carries no value for that stone; any other value, including 0, replaces
    /// the stored count. The stone canvas refreshes once if any stone changed and the canvas is
    /// active.
    /// </summary>
    public void CommonStone(PacketDataBase _data)
    {
        bool isUseStoneData = false;
        if (_data.common_goods.sw_stone != -1) { MNUserData.instance.sw_stone = _data.common_goods.sw_stone; isUseStoneData = true; }
        if (_data.common_goods.w_stone_double != -1) { MNUserData.instance.w_stone_double = _data.common_goods.w_stone_double; isUseStoneData = true; }
        if (_data.common_goods.w_stone != -1) { MNUserData.instance.w_stone = _data.common_goods.w_stone; isUseStoneData = true; }
        if (isUseStoneData)    //stone 값이 한개라도 변화된게 있다면 갱신한다.
        {
            if(CvsWstone.instance != null && CvsWstone.instance.gameObject.activeSelf)
            {
                CvsWstone.instance.RefreshWstone(0);
            }
        }
    }

    /// <summary>
    /// Runs for every successful reply, before the type handler.
    /// </summary>
    public void CommonGoods(PacketDataBase _data)
    {
		UseGoodsCheck(_data);
		// Absolute totals are not applied for these five commands, or while bExceptBoxOpen is set.
		if (_selectNetwork != NetWork_Type.reward_open_box_slot_jewel && _selectNetwork != NetWork_Type.game_set_daily_quest && _selectNetwork != NetWork_Type.reward_open_box_slot && _selectNetwork != NetWork_Type.challenge_result_reward && _selectNetwork != NetWork_Type.challenge_info && bExceptBoxOpen != true)
		{
			//getGoods 체크
			if (_data.common_goods.gold > 0)
				MNUserData.instance.gold = _data.common_goods.gold;

			// Each total is applied only when positive, so a 0 in the reply leaves the stored
			// value.
			if (_data.common_goods.jewel > 0)
				MNUserData.instance.jewel = _data.common_goods.jewel;

			if (_data.common_goods.energy > 0)
				MNUserData.instance.energy = _data.common_goods.energy;

			//add 체크
			if (_data.common_goods.add_gold == 0)
			{
				if (CvsTopBar.instance != null) CvsTopBar.instance.RefreshGoldText();
			}

            // A label is refreshed here only when nothing was added; a non-zero add_ amount leaves
            // the label untouched at this point.
            if (_data.common_goods.add_energy == 0)
            {
                if (EnergyBar.instance != null) EnergyBar.instance.RefreshEnergy();
            }

            if (_data.common_goods.add_jewel == 0)
			{
				if (CvsTopBar.instance != null) CvsTopBar.instance.RefreshJewelText();
			}

            if (_data.common_goods.arena_ticket > 0)
            {
                MNUserData.instance.arena_ticket = _data.common_goods.arena_ticket;
            }

            if (_data.common_goods.add_arena_ticket == 0)
            {
                if (CvsTopBar.instance != null) CvsTopBar.instance.RefreshArenaTicketText();
            }
        }
        ClearGoodsPos();        //API 응답, reward_open_box 이후 좌표값 초기화 시켜줌
    }

    /// <summary>
    /// Handles every reply in this order: error check, success check, shared bookkeeping, goods,
    /// type handler, stones, callback, next send, analytics and maintenance check.
    /// </summary>
    public void CallBack_Result(HTTPRequest request, HTTPResponse response)
    {
		// Unity's destroyed-object test: a reply arriving after this object is destroyed is
		// ignored.
		if (this == null) return;

        // Drops the first and last characters of the body before parsing; e.g. a 10-character body
        // yields the 8 characters starting at index 1.
        string trimmedStr = response.DataAsText.Substring(1, response.DataAsText.Length - 2);
        // The check_auth reply, which holds the keys, is not written to the log.
        string logStr = _selectNetwork == NetWork_Type.check_auth ? "(hidden)" : trimmedStr;
		UnityEngine.Debug.Log(">> networkType : " + _selectNetwork + ">> trimmedStr : " + logStr);
        PacketDataBase packet = JsonUtility.FromJson<PacketDataBase>(trimmedStr);

        // A utc_time of 0 leaves the stored offset as it was.
        if (packet.utc_time != 0) RefreshUtToLocalDistanceTime(packet.utc_time);

        // Any positive error code ends the request and drops every queued request and callback, so
        // nothing queued behind it will run.
        if (packet.error_code > 0)
        {
            UnityEngine.Debug.Log(">>>>>>> Error occured >>>>>> error_code = " + packet.error_code);

            _goNetworkingCvs.SetActive(false);
            _bNetworkIng = false;

            protocolQueue.Clear();
            callbackFuncQueue.Clear();

            _errorCode = packet.error_code;
            // For 10501 to 10503 the touch blocker goes off; with the goblin shop open, its
            // special shop opens instead of the charge popup, which otherwise receives the code.
            if (_errorCode >= 10501 && _errorCode <= 10503)
            {
                CvsTopBar.instance.TurnOffTouchBlocker();
                if (PopupChallengeGoblinShop.instance != null && PopupChallengeGoblinShop.instance.gameObject.activeInHierarchy)
                {
                    MNUI.instance.OnActiveCanvas(eCanavs.PopupChallengeGoblinShopSpecial, true);
                    return;
                }
                PopupGoldJewelCharge cvsGoldJewelCharge = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
                cvsGoldJewelCharge.Init(_errorCode); 

                return;
            }
            else if(_errorCode == 10050)
            {
                // 10050 also hides the intro before showing the notice alert.
                if (_goIntroCvs != null && _goIntroCvs.gameObject.activeSelf)
                {
                    _goIntroCvs.SetActive(false);
                }
                PopupServerAlert.eAlertType = eServerAlertType.NOTICE;
                MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
            }
            //20201 : 재시작 필요 등.
            else if (_errorCode >= 20201 && _errorCode <= 20204)
            {
                // 20201 to 20204 show the restart alert; every other code shows the generic error
                // alert.
                PopupServerAlert.eAlertType = eServerAlertType.RESTART;
                MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
            }
            else
            {
                PopupServerAlert.eAlertType = eServerAlertType.ERROR;
                MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
            }
            return;
        }

        // A reply with success false and no error code returns without clearing _bNetworkIng or
        // the overlay, so the queue stays stalled until Update's timeout clears it.
        if (!packet.success)
        {
            UnityEngine.Debug.Log(">>>>>>> success valuse is failed");
            return;
        }

        _goNetworkingCvs.SetActive(false);
        _bNetworkIng = false;

        UnityEngine.Debug.Log(">>>>>>>>>> Rev : NetWorkType :  " + _selectNetwork.ToString() + " >>>>>>>>Result:  " + logStr);

        // expire_time is stored before the type handler runs, so handlers such as
        // CheckConnectStartTimer see this reply's value.
        MNUserData.instance._expireRefreshTime = packet.expire_time;

        // The common day timer restarts from one day minus expire_time.
        if (!TEST_MODE)
            MNTimeControl.instance.StartTimeData(TimeType.Common, MNTimeControl.instance.requiredTimeForOneDay - packet.expire_time);

        //우편함 교체
        if (MNUserData.instance._msg_count != packet.msg_count)
        {
            // Any change in the message count, up or down, marks new mail.
            MNUserData.instance._msg_count = packet.msg_count;
            MNUserData.instance._new_msg = true;
        }
        if (CvsTopBar.instance != null)
            CvsTopBar.instance.CheckMailbox();

        //챌린지 뱃지 조건 체크
        MNUserData.instance._challangeState_Badge = packet.cl_badge;


        // Goods totals are applied before the type handler, so handlers see the updated values.
        CommonGoods(packet);
		#region Protocol Callbacks
		// Dispatches on the in-flight type; a type with no case goes straight to the shared steps
		// below.
		switch (_selectNetwork)
        {
            // These three cases return, skipping stones, callback and next send: the test reset
            // quits, the version check continues by sending auth directly, and auth starts the
            // batch itself.
            case NetWork_Type.test_data_initialize:
                Protocol_test_data_initialize(trimmedStr);
                return;
            case NetWork_Type.check_version: //버전 체크
                Protocol_check_version_Res(trimmedStr);
                return;
            case NetWork_Type.check_auth:
                Protocol_check_auth_Res(trimmedStr);
                return;
            case NetWork_Type.check_notice:
                Protocol_check_notice_Res(trimmedStr);
                break;
            case NetWork_Type.spec_stage:
                Protocol_spec_stage_Res(trimmedStr);
                break;
            case NetWork_Type.spec_card:
                Protocol_spec_card_Res(trimmedStr);
                break;
            case NetWork_Type.user_start_data:
                Protocol_user_start_data_Res(trimmedStr);
                break; 
            case NetWork_Type.user_set_deck:
                Protocol_user_set_deck_Res(trimmedStr);
                break;
            case NetWork_Type.user_card:
                Protocol_user_card_Res(trimmedStr);
                break;
            case NetWork_Type.spec_shop:
                Protocol_spec_shop_Res(trimmedStr);
                break;
            case NetWork_Type.game_buy_product:
                Protocol_game_buy_product_Res(trimmedStr);
                break;
            case NetWork_Type.game_buy_payment:
                Protocol_game_buy_payment_Res(trimmedStr);
                break;
            case NetWork_Type.user_stage:
                Protocol_user_stage_Res(trimmedStr);
                break;
            case NetWork_Type.game_stage_start:
                Protocol_game_stage_start_Res(trimmedStr);
                break;
            case NetWork_Type.game_stage_end:
                Protocol_game_stage_end_Res(trimmedStr);
                break;
            case NetWork_Type.spec_option:
                Protocol_spec_option_Res(trimmedStr);
                break;
            case NetWork_Type.game_check_energy:
                Protocol_game_check_energy_Res(trimmedStr);
                break;
            case NetWork_Type.reward_open_box_slot:
                Protocol_reward_open_box_slot_Res(trimmedStr);//getGoods체크와 자연회복 연산이 있음 CallBack_Result
                break;
            case NetWork_Type.reward_open_box_slot_jewel:
                Protocol_reward_open_box_slot_jewel_Res(trimmedStr);//getGoods체크와 자연회복 연산이 있음
                break;
			case NetWork_Type.game_card_levelUp:
				Protocol_game_card_levelUp_Res(trimmedStr);
				break;
			case NetWork_Type.spec_reward_box:
                Protocol_spec_reward_box_Res(trimmedStr);
                break;
            case NetWork_Type.reward_episode:
                Protocol_reward_episode_Res(trimmedStr);
                break;
            case NetWork_Type.spec_episode:
                Protocol_spec_episode_Res(trimmedStr);
                break;
            case NetWork_Type.spec_box_info:
                Protocol_spec_box_info_Res(trimmedStr);
                break;
            case NetWork_Type.spec_currency:
                Protocol_spec_currency_Res(trimmedStr);
                break;
            case NetWork_Type.spec_localized:
                Protocol_spec_localized_Res(trimmedStr);
                break;
            case NetWork_Type.spec_daily_bonus:
                Protocol_spec_daily_bonus_Res(trimmedStr);
                break;
            case NetWork_Type.reward_daily_bonus:
                Protocol_reward_daily_bonus_Res(trimmedStr);
                break;
            case NetWork_Type.reward_daily_bonus_check:
                Protocol_reward_daily_bonus_check_Res(trimmedStr);
                break;
            case NetWork_Type.game_get_daily_quest:
                Protocol_game_get_daily_quest_Res(trimmedStr);
                break;
            case NetWork_Type.game_set_daily_quest:
                Protocol_game_set_daily_quest_Res(trimmedStr);
                break;
            case NetWork_Type.reward_daily_quest:
                Protocol_reward_daily_quest_Res(trimmedStr);
                break;
            case NetWork_Type.game_stage_continue:
                Protocol_game_stage_continue_Res(trimmedStr);
                break;
            case NetWork_Type.game_set_tutorial:
                Protocol_game_set_tutorial_Res(trimmedStr);
                break;
            case NetWork_Type.user_set_nickname:
                Protocol_user_set_nickname_Res(trimmedStr);
                break;
            case NetWork_Type.user_slot_remove:
                Protocol_user_slot_remove_Res(trimmedStr);
                break;
            case NetWork_Type.user_slot_box:
                Protocol_user_slot_box_Res(trimmedStr);
                break;
            case NetWork_Type.message_list:
                Protocol_message_list_Res(trimmedStr);
                break;
            case NetWork_Type.message_receive:
                Protocol_message_receive_Res(trimmedStr);
                break;
            case NetWork_Type.spec_card_level:
                Protocol_spec_card_level_Res(trimmedStr);
                break;
            case NetWork_Type.spec_level:
                Protocol_spec_level_Res(trimmedStr);
                break;
            case NetWork_Type.spec_stage_challenge:
                Protocol_spec_stage_challenge_Res(trimmedStr);
                break;
            case NetWork_Type.spec_challenge_card:
                Protocol_spec_challenge_card_Res(trimmedStr);
                break;
            case NetWork_Type.spec_challenge_price:
                Protocol_spec_challenge_price_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_info:
                Protocol_challenge_info_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_enter:
                Protocol_challenge_enter_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_round_start:
                Protocol_challenge_round_start_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_round_end:
                Protocol_challenge_round_end_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_round_exit:
                Protocol_challenge_round_exit_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_result:
                Protocol_challenge_result_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_result_reward:
                this.Protocol_challenge_result_reward_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_make_payment:
                this.Protocol_challenge_make_payment_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_buy_payment:
                this.Protocol_challenge_buy_payment_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_set_card_cache:
                this.Protocol_challenge_set_card_cache_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_set_deck:
                this.Protocol_challenge_set_deck_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_rank_hof:
                this.Protocol_challenge_rank_hof_Res(trimmedStr);
                break;
            case NetWork_Type.spec_reward_access:
                Protocol_spec_reward_access_Res(trimmedStr);
                break;
            case NetWork_Type.reward_access_bonus:
                Protocol_reward_access_bonus_Res(trimmedStr);
                break;
            case NetWork_Type.reward_open_box:
                Protocol_reward_open_box_Res(trimmedStr);
                break;
            case NetWork_Type.game_card_abilityUp:
                Protocol_game_card_abilityUp_Res(trimmedStr);
                break;
            case NetWork_Type.game_card_abilityInit:
                Protocol_game_card_abilityInit_Res(trimmedStr);
                break;
            case NetWork_Type.user_get_attribute: //특성 포인트페이지를 받아온다.
                Protocol_user_get_attribute_Res(trimmedStr);
                break;
            case NetWork_Type.user_init_attribute: //특성 포인트페이지를 초기화 한다.
                Protocol_user_init_attribute_Res(trimmedStr);
                break;
            case NetWork_Type.spec_attribute: //특성 포인트 스팩
                Protocol_spec_attribute_Res(trimmedStr);
                break;
            case NetWork_Type.user_buy_attribute_page: //특성 포인트 구매
                Protocol_user_buy_attribute_page_Res(trimmedStr);
                break;
            case NetWork_Type.user_set_attribute: //특성 포인트 저장
                Protocol_user_set_attribute_Res(trimmedStr);
                break;
            case NetWork_Type.spec_stage_map:
                Protocol_spec_stage_map_Res(trimmedStr);
                break;
            case NetWork_Type.spec_dispatch_airship:
                Protocol_spec_dispatch_airship_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_user_info:
                Protocol_dispatch_user_info_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_refresh_list:
                Protocol_dispatch_refresh_list_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_airship_upgrade:
                Protocol_dispatch_airship_upgrade_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_airship_complete:
                Protocol_dispatch_airship_complete_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_advertising:
                Protocol_dispatch_advertising_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_start:
                Protocol_dispatch_start_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_cancel:
                Protocol_dispatch_cancel_Res(trimmedStr);
                break;
            case NetWork_Type.dispatch_complete:
                Protocol_dispatch_complete_Res(trimmedStr);
                break;
            
            case NetWork_Type.pve_user_info: //user info
                Protocol_pve_user_info_Res(trimmedStr);
                break;
            case NetWork_Type.pve_start: //arena start
                Protocol_pve_start_Res(trimmedStr);
                break;
            case NetWork_Type.pve_end: //arena end
                Protocol_pve_end_Res(trimmedStr);
                break;
            case NetWork_Type.pve_season_reward: //season reward
                Protocol_pve_season_reward_Res(trimmedStr);
                break;
            case NetWork_Type.spec_pve_tier: //pve tier rule
                Protocol_spec_pve_tier_Res(trimmedStr);
                break;
            case NetWork_Type.pve_rank_master:  //pve master rankers
                Protocol_pve_rank_master_Res(trimmedStr);
                break;
            case NetWork_Type.pve_rank_hof:     //pve hof rankers
                Protocol_pve_rank_hof_Res(trimmedStr);
                break;
            case NetWork_Type.spec_pve_reward:  //season reward spec
                Protocol_spec_pve_reward_Res(trimmedStr);
                break;
            case NetWork_Type.spec_card_ap:     //pve card spec
                Protocol_spec_card_ap_Res(trimmedStr);
                break;
            case NetWork_Type.spec_deck_ap:     //pve deck spec
                Protocol_spec_deck_ap_Res(trimmedStr);
                break;
        }
		#endregion
		// Stones are applied after the type handler.
		CommonStone(packet);
        // A callback that reserves and sends a request starts that send itself; the call below
        // then finds the chain busy and does nothing.
        CallbackFuncProtocolSended(_selectNetwork);
        this.SendFirstPacketInProtocolQueue();
        //@@@@@APK UPDATE12/10 데이터 분석용 이벤트 전송
        if (!TEST_MODE)
            MNAppEvent.instance.CurrencySink_SendEvent(trimmedStr, _selectNetwork);
        // A state of 1 on any successful reply shows the maintenance alert after all the handling
        // above.
        if (packet.state == 1)
        {
            PopupServerAlert.eAlertType = eServerAlertType.MAINTENANCE;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
        }
    }

    /// <summary>
    /// Records the type as _selectNetwork, then posts every non-null form field to the server URL
    /// with CallBack_Result as the completion handler.
    /// </summary>
    private void CallforByBestHTTP(Dictionary<string, string> _obj, NetWork_Type n_Type)
    {
        HTTPRequest request = null;
        _selectNetwork = n_Type;
        request = new HTTPRequest(new Uri(NetworkEntityData.ServerURL), HTTPMethods.Post, CallBack_Result);
        if (_obj != null)
        {
            foreach (KeyValuePair<string, string> pair in _obj)
            {
                if (pair.Value == null)
                {
                    UnityEngine.Debug.LogWarning(pair.Key + " value is null");
                    continue;
                }
                request.AddField(pair.Key, pair.Value);
            }
        }
        UnityEngine.MonoBehaviour.print(string.Format("<<<<<<<<< Send : Protocol_{0}", n_Type.ToString()));
        request.Send();
        Sended_Protocol = request;
    }

    /// <summary>
    /// Looks only at the head of callbackFuncQueue, which fires only when its type equals the
    /// reply's; otherwise it waits for a later reply. A head entry whose reply never arrives holds
    /// back the callbacks behind it until an error or timeout clears the queue.
    /// </summary>
    private void CallbackFuncProtocolSended(NetWork_Type nType)
    {
        if(callbackFuncQueue.Count > 0)
        {
            CallbackFuncBase callFuncChecker = callbackFuncQueue.Peek();
            if (callFuncChecker != null && callFuncChecker.networkType.Equals(nType))
            {
                callFuncChecker.callFunc();
                // The action is cleared before the dequeue, so the dropped entry holds no
                // reference.
                callFuncChecker.callFunc = null;
                callbackFuncQueue.Dequeue();
            }
        }
    }
    #endregion //Network Manage

    #region Action Section
    /// <summary>
    /// Stores one card by its Idx, copied into card_idx; a card with Idx 0 is not stored but still
    /// raises the card event and the callback. Cards added for the first time are also recorded in
    /// newCardList. Returns the object it was given.
    /// </summary>
    private UserCardData SetUserCard(UserCardData cardData)
    {
        cardData.card_idx = cardData.Idx;       //투수형 카드에만 여전히 RD상 유효함
        if (cardData.card_idx != 0)
        {
            if (MNUserData.instance._userCardDataDic.ContainsKey(cardData.card_idx))
            {
                MNUserData.instance._userCardDataDic[cardData.card_idx] = cardData;
            }
            else
            {
                MNUserData.instance._userCardDataDic.Add(cardData.card_idx, cardData);
                MNUserData.instance.newCardList.Add(cardData.card_idx);
            }
        }

        if(!TEST_MODE)
            MNAppEvent.instance.CardGet_SendEvent(cardData);

        if (CardDataUpdateCallback != null)
            CardDataUpdateCallback(cardData);

        return cardData;
    }


    /// <summary>
    /// Forwards the reply's energy and recharge progress to the overload below.
    /// </summary>
    public void SetEnergy(PacketCommonGoods data)
    {
        SetEnergy(data.energy, data.energy_process_time);
    }
    /// <summary>
    /// The energy timer starts from the recharge period minus the server's elapsed recharge time;
    /// e.g. 300 and 120 leave 180.
    /// </summary>
    public void SetEnergy(int energy, int energy_process_time)
    {
        UnityEngine.Debug.Log("@@@ Set Energy / " + energy + " // " + energy_process_time);
        MNUserData.instance.energy = energy;
        if (EnergyBar.instance != null) EnergyBar.instance.RefreshEnergy();
        MNUserData.instance.energy_process_time = energy_process_time;
        MNTimeControl.instance.StartTimeData(TimeType.Energy, (MNTimeControl.instance.requiredTimeForEnergyCharge - MNUserData.instance.energy_process_time));
    }


    /// <summary>
    /// Copies the reply's level block into MNUserData field by field.
    /// </summary>
    private void SetLevel(PacketDataCheckLevelItem data)
    {
        MNUserData.instance.level_up = data.level_up;
        MNUserData.instance.add_exp = data.add_exp;
        MNUserData.instance.level = data.level;
        MNUserData.instance.exp = data.exp;
        MNUserData.instance.rwd_energy = data.rwd_energy;
        MNUserData.instance.max_energy = data.max_energy;
    }
    /// <summary>
    /// My kill
    /// </summary>
    public void DestroyMe()
    {
        // Destroys the object immediately, with asset destruction allowed.
        DestroyImmediate(this.gameObject, true);
    }

    /// <summary>
    /// Copies the daily bonus type, day and state.
    /// </summary>
    private void SetUserDailyInfo(PacketDataUserDailyInfo data)
    {
        MNUserData.instance.userDailyInfo.type = data.type;
        MNUserData.instance.userDailyInfo.day = data.day;
        MNUserData.instance.userDailyInfo.state = data.state;
    }

    /// <summary>
    /// Copies seven slot indices and times into positions 0 to 6, plus the free refresh box and the
    /// states of slots 6 and 7; both lists must already hold seven entries.
    /// </summary>
    private void SetUserRewardBox(PacketDataUserSlotBoxItem data)
    {
        MNUserData.instance._userBoxIdxList[0] = data.slot_1_idx;
        MNUserData.instance._userBoxIdxList[1] = data.slot_2_idx;
        MNUserData.instance._userBoxIdxList[2] = data.slot_3_idx;
        MNUserData.instance._userBoxIdxList[3] = data.slot_4_idx;
        MNUserData.instance._userBoxIdxList[4] = data.slot_5_idx;
        MNUserData.instance._userBoxIdxList[5] = data.slot_6_idx;
        MNUserData.instance._userBoxIdxList[6] = data.slot_7_idx;
        MNUserData.instance._userRefreshIdx = data.refresh_1_idx;
        MNUserData.instance._userBoxTimeList[0] = data.slot_1_time;
        MNUserData.instance._userBoxTimeList[1] = data.slot_2_time;
        MNUserData.instance._userBoxTimeList[2] = data.slot_3_time;
        MNUserData.instance._userBoxTimeList[3] = data.slot_4_time;
        MNUserData.instance._userBoxTimeList[4] = data.slot_5_time;
        MNUserData.instance._userBoxTimeList[5] = data.slot_6_time;
        MNUserData.instance._userBoxTimeList[6] = data.slot_7_time;
        MNUserData.instance._userFreeBoxTime = data.refresh_1_time;
        MNUserData.instance._userBox6State = data.slot_6_state;
        MNUserData.instance._userBox7State = data.slot_7_state;
    }
    //[Depricated]
    private void CheckBoxSlot(JSONObject json)
    {
        // Parses slot data key by key: keys containing "date" and null strings are skipped, each
        // other value is parsed as an int, and unknown keys are ignored.
        for (int i = 0; i < json.Count; i++)
        {
            if (json.list[i].str == null) continue;
            if (json.keys[i].Contains("date")) continue;
            int num = Convert.ToInt32(json.list[i].str);
            switch (json.keys[i])
            {
                case "slot_1_idx":
                    MNUserData.instance._userBoxIdxList[0] = num;
                    break;
                case "slot_2_idx":
                    MNUserData.instance._userBoxIdxList[1] = num;
                    break;
                case "slot_3_idx":
                    MNUserData.instance._userBoxIdxList[2] = num;
                    break;
                case "slot_4_idx":
                    MNUserData.instance._userBoxIdxList[3] = num;
                    break;
                case "slot_5_idx":
                    MNUserData.instance._userBoxIdxList[4] = num;
                    break;
                case "slot_6_idx":
                    MNUserData.instance._userBoxIdxList[5] = num;
                    break;
                case "slot_7_idx":
                    MNUserData.instance._userBoxIdxList[6] = num;
                    break;
                case "slot_1_time":
                    MNUserData.instance._userBoxTimeList[0] = num;
                    break;
                case "slot_2_time":
                    MNUserData.instance._userBoxTimeList[1] = num;
                    break;
                case "slot_3_time":
                    MNUserData.instance._userBoxTimeList[2] = num;
                    break;
                case "slot_4_time":
                    MNUserData.instance._userBoxTimeList[3] = num;
                    break;
                case "slot_5_time":
                    MNUserData.instance._userBoxTimeList[4] = num;
                    break;
                case "slot_6_time":
                    MNUserData.instance._userBoxTimeList[5] = num;
                    break;
                case "slot_7_time":
                    MNUserData.instance._userBoxTimeList[6] = num;
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the currency spec list from the rows.
    /// </summary>
    private void SetSpecCurrency(List<PacketDataSpecCurrencyItem> data)
    {
        MNSpecData.instance._specCurrencyList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            SpecCurrency spec = new SpecCurrency();
            spec.SetData(data[i]);
            MNSpecData.instance._specCurrencyList.Add(spec);
        }
    }

    /// <summary>
    /// Rebuilds the box info and box probability lists from the reply.
    /// </summary>
    private void SetSpecBoxInfo(PacketDataSpecBoxResult data)
    {
        MNSpecData.instance._specBoxInfoList.Clear();
        MNSpecData.instance._specBoxProbList.Clear();
        for (int i = 0; i < data.box_info.Count; ++i)
        {
            SpecBoxInfo spec = new SpecBoxInfo();
            spec.SetData(data.box_info[i]);
            MNSpecData.instance._specBoxInfoList.Add(spec);
        }
        for (int i = 0; i < data.box_prob.Count; ++i)
        {
            SpecBoxProbability spec = new SpecBoxProbability();
            spec.SetData(data.box_prob[i]);
            MNSpecData.instance._specBoxProbList.Add(spec);
        }
    }

   /// <summary>
   /// Folds reward rows into one SpecRewardBoxInfo per BoxIdx, merging rows for the same card
   /// (ItemType 4, keyed by ItemIdx) or for the same other item type into one min/max range. Rows
   /// with a Rate of exactly 10000 add to the range; lower rates widen or set it. A box's header
   /// fields come from its last row.
   /// </summary>
   private void SetSpecRewardBoxInfo(List<PacketDataSpecRewardBoxInfoItem> data)
    {
        MNSpecData.instance._specRewardBoxInfoList.Clear();
        MNSpecData.instance._specRewardBoxInfoDic.Clear();
        // These trackers are shared across all rows and boxes, not reset per item; they hold the
        // lowest Min and the highest Max seen so far among card rows below 10000.
        int max = 0;
        int min = 1000;
        for (int i = 0; i < data.Count; i++)
        {
            PacketDataSpecRewardBoxInfoItem item = data[i];
            SpecRewardBoxInfo _box = new SpecRewardBoxInfo();
            if (MNSpecData.instance._specRewardBoxInfoDic.ContainsKey(item.BoxIdx))
            {
                _box = MNSpecData.instance._specRewardBoxInfoDic[item.BoxIdx];
            }
            _box.BoxIdx = item.BoxIdx;
            _box.BoxTypeIdx = item.BoxTypeIdx;
            _box.BoxName = item.BoxName;
            _box.OpenTime = item.OpenTime;
            _box.BoxImg = item.BoxImg;

            SpecRewardBoxInfoItem _item = new SpecRewardBoxInfoItem();
            if (item.ItemType == 4)
            {
                if (_box.items.Exists(a => a.ItemIdx == item.ItemIdx))
                {
                    _item = _box.items.Find(a => a.ItemIdx == item.ItemIdx);
                    // E.g. card 7 at Rate 5000 with 2-4 sets the trackers to 2 and 4; a second
                    // card 7 row at Rate 3000 with 1-6 moves Min down by 1 to 1 and Max up by 2 to
                    // 6.
                    if (item.Rate == 10000)
                    {
                        _item.Min += item.Min;
                    }
                    else if (min > item.Min)
                    {
                        int minTemp = (item.Min - min);
                        min = item.Min;
                        _item.Min += minTemp;
                    }

                    if (item.Rate == 10000)
                    {
                        _item.Max += item.Max;
                    }
                    else if (max < item.Max)
                    {
                        int maxTemp = (item.Max - max);
                        max = item.Max;
                        _item.Max += maxTemp;
                    }
                    _item.TierMin = Mathf.Min(_item.TierMin, item.TierMin);
                    _item.TierMax = Mathf.Max(_item.TierMax, item.TierMax);
                }
                else
                {
                    if (item.Rate < 10000)
                    {
                        min = item.Min;
                        max = item.Max;
                        _item.Min = item.Min;
                        _item.Max = item.Max;
                        _item.TierMin = item.TierMin;
                        _item.TierMax = item.TierMax;
                    }
                    else
                    {
                        _item.Min = item.Min;
                        _item.Max = item.Max;
                        _item.TierMin = item.TierMin;
                        _item.TierMax = item.TierMax;
                    }
                }
            }
            else
            {
                if (_box.items.Exists(a => a.ItemType == item.ItemType))
                {
                    _item = _box.items.Find(a => a.ItemType == item.ItemType);
                    // E.g. gold at Rate 10000 with 10-10, then gold at Rate 5000 with 5-20: Min
                    // stays 10 because the stored rate is 10000, and Max becomes 30.
                    if (item.Rate == 10000 && _item.Rate == 10000)
                    {
                        _item.Min += item.Min;
                    }
                    else if (item.Rate == 10000)
                    {
                        _item.Min = item.Min;
                    }
                    else if (_item.Rate != 10000)
                    {
                        _item.Min = Mathf.Min(_item.Min, item.Min);
                    }
                    _item.Max += item.Max;
                    _item.TierMin = Mathf.Min(_item.TierMin, item.TierMin);
                    _item.TierMax = Mathf.Max(_item.TierMax, item.TierMax);
                }
                else
                {
                    // A first row below 10000 starts the range at 0 and runs up to its Max.
                    if (item.Rate < 10000)
                    {
                        _item.Min = 0;
                        _item.Max = item.Max;
                        _item.TierMin = item.TierMin;
                        _item.TierMax = item.TierMax;
                    }
                    else
                    {
                        _item.Min = item.Min;
                        _item.Max = item.Max;
                        _item.TierMin = item.TierMin;
                        _item.TierMax = item.TierMax;
                    }
                }

                //1 count까지만 있다가 rate가 낮은 걸로 합치면 무조건 1이 남아서 강제로 0설정
                if (item.Rate < 10000)
                {
                    // Any card entry already in this box gets Min 0 whenever a non-card row below
                    // 10000 follows.
                    var itemTemp = _box.items.Find(a => a.ItemType == 4);
                    if (itemTemp != null) itemTemp.Min = 0;
                }
            }
            _item.ItemType = item.ItemType;
            _item.ItemIdx = item.ItemIdx;
            // Rate keeps the value of the last row merged into this item.
            _item.Rate = item.Rate;
            // The item is added once; later rows update the same object in place.
            if (item.ItemType == 4)
            {
                if (!_box.items.Exists(a => a.ItemIdx == item.ItemIdx)) _box.items.Add(_item);
            }
            else
            {
                if (!_box.items.Exists(a => a.ItemType == item.ItemType)) _box.items.Add(_item);
            }

            // The dictionary entry is rewritten for every row, and the list is built from the
            // dictionary once all rows are done.
            MNSpecData.instance._specRewardBoxInfoDic[item.BoxIdx] = _box;
        }
        var _enumerator = MNSpecData.instance._specRewardBoxInfoDic.GetEnumerator();
        while (_enumerator.MoveNext())
        {
            MNSpecData.instance._specRewardBoxInfoList.Add(_enumerator.Current.Value);
        }
    }

    /// <summary>
    /// Keyed by Level, so a repeated Level throws from Add.
    /// </summary>
    private void SetSpecCardLevel(List<PacketDataSpecCardLevelItem> data)
    {
        MNSpecData.instance._specCardLevelList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            SpecCardLevel _level = new SpecCardLevel();
            PacketDataSpecCardLevelItem item = data[i];
            _level.Level = item.Level;
            _level.Piece = item.Piece;
            _level.Cost1 = item.Cost1;
            _level.Cost2 = item.Cost2;
            _level.Cost3 = item.Cost3;
            _level.Cost4 = item.Cost4;
            MNSpecData.instance._specCardLevelList.Add(_level.Level, _level);
        }
    }
    /// <summary>
    /// Rebuilds the level spec list row by row.
    /// </summary>
    private void SetSpecLevel(List<PacketDataSpecLevelItem> data)
    {
        MNSpecData.instance._specLevelList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            SpecLevel _level = new SpecLevel();
            PacketDataSpecLevelItem item = data[i];
            _level.Level = item.Level;
            _level.StartExp = item.StartExp;
            _level.EndExp = item.EndExp;
            _level.JRwd = item.JRwd;
            _level.MaxEnergy = item.MaxEnergy;
            _level.TotalAP = item.TotalAP;
            _level.TowerHP = item.TowerHP;
            MNSpecData.instance._specLevelList.Add(_level);
        }
    }
    /// <summary>
    /// Rebuilds the episode spec list row by row.
    /// </summary>
    private void SetSpecEpisode(List<PacketDataSpecEpisodeItem> data)
    {
        MNSpecData.instance._specEpisodeList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            SpecEpisode _spec = new SpecEpisode();
            PacketDataSpecEpisodeItem item = data[i];
            _spec.Episode = item.Episode;
            _spec.Mode = item.Mode;
            _spec.Star1 = item.Star1;
            _spec.Star1Type = item.Star1Type;
            _spec.Star1Index = item.Star1Index;
            _spec.Star2Type = item.Star2Type;
            _spec.Star2 = item.Star2;
            _spec.Star2Index = item.Star2Index;
            _spec.Star3 = item.Star3;
            _spec.Star3Type = item.Star3Type;
            _spec.Star3Index = item.Star3Index;
            _spec.AllCType = item.AllCType;
            _spec.AllCCount = item.AllCCount;
            _spec.AllCIndex = item.AllCIndex;
            _spec.HSCardIdx = item.HSCardIdx;

            MNSpecData.instance._specEpisodeList.Add(_spec);
        }
    }

    /// <summary>
    /// Replaces the entry with the same (episode, mode) pair, or appends a new one.
    /// </summary>
    private void SetUserEpisodeItem(PacketDataUserEpisodeItem data)
    {
        UserEpisode _episode = new UserEpisode();
        PacketDataUserEpisodeItem item = data;
        _episode.episode = item.episode;
        _episode.mode = item.mode;
        _episode.stage_total = item.stage_total;
        _episode.star_total = item.star_total;
        _episode.star1 = item.star1;
        _episode.star2 = item.star2;
        _episode.star3 = item.star3;
        _episode.bonus = item.bonus;
        _episode.allclear = item.allc;
        _episode.reg_date = item.reg_date;

        if (MNUserData.instance._userEpisodeList.Exists(x => x.episode == data.episode && x.mode == data.mode))
        {
            int index = MNUserData.instance._userEpisodeList.FindIndex(x => x.episode == data.episode && x.mode == data.mode);
            MNUserData.instance._userEpisodeList[index] = _episode;
        }
        else
        {
            MNUserData.instance._userEpisodeList.Add(_episode);
        }
    }

    /// <summary>
    /// Replaces the whole episode list.
    /// </summary>
    private void SetUserEpisode(List<PacketDataUserEpisodeItem> data)
    {
        MNUserData.instance._userEpisodeList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            UserEpisode _episode = new UserEpisode();
            PacketDataUserEpisodeItem item = data[i];
            _episode.episode = item.episode;
            _episode.mode = item.mode;
            _episode.stage_total = item.stage_total;
            _episode.star_total = item.star_total;
            _episode.star1 = item.star1;
            _episode.star2 = item.star2;
            _episode.star3 = item.star3;
            _episode.bonus = item.bonus;
            _episode.allclear = item.allc;
            _episode.reg_date = item.reg_date;
            MNUserData.instance._userEpisodeList.Add(_episode);
        }
    }

    /// <summary>
    /// Always produces exactly three decks; decks missing from the reply stay default. Empty slots
    /// (Idx 0) are dropped, so slots 5, 0, 7, 0, 0 give the list 5, 7.
    /// </summary>
    private void SetUserDeck(List<PacketDataUserDeckItem> data)
    {
        MNUserData.instance._userDeckList.Clear();
        for (int i = 0; i < 3; i++)
        {
            UserDeckData _deck = new UserDeckData();
            if (i < data.Count)
            {
                PacketDataUserDeckItem item = data[i];
                _deck.deck_idx = item.deck_idx;
                _deck.general_idx = item.general_idx;
                _deck.skill_idx = item.skill_idx;
                _deck.reg_date = item.reg_date;
                _deck.slotList.Clear();
                if (item.slot_1.Idx != 0) _deck.slotList.Add(item.slot_1.Idx);
                if (item.slot_2.Idx != 0) _deck.slotList.Add(item.slot_2.Idx);
                if (item.slot_3.Idx != 0) _deck.slotList.Add(item.slot_3.Idx);
                if (item.slot_4.Idx != 0) _deck.slotList.Add(item.slot_4.Idx); 
                if (item.slot_5.Idx != 0) _deck.slotList.Add(item.slot_5.Idx);
            }
            MNUserData.instance._userDeckList.Add(_deck);
        }
    }

    /// <summary>
    /// Same slot compaction as SetUserDeck, after which the selected deck index is saved locally.
    /// </summary>
    private void SetUserDeckItem(PacketDataUserSetDeckResult result)
    {
        UserDeckData _deck = MNUserData.instance._userDeckList[result.deck_idx];
        _deck.deck_idx = result.deck_idx;
        _deck.general_idx = result.general_idx;
        _deck.skill_idx = result.skill_idx;
        _deck.slotList.Clear();
        if (result.slot_1 != 0) _deck.slotList.Add(result.slot_1);
        if (result.slot_2 != 0) _deck.slotList.Add(result.slot_2);
        if (result.slot_3 != 0) _deck.slotList.Add(result.slot_3);
        if (result.slot_4 != 0) _deck.slotList.Add(result.slot_4);
        if (result.slot_5 != 0) _deck.slotList.Add(result.slot_5);

        MNUserData.instance.SaveLocalSelectDeckIndex();
    }
    /// <summary>
    /// UserCardData data
    /// </summary>
    /// <param name="data"></param>
    private void SetUserCard(List<UserCardData> data)
    {
        // Rebuilds the card list from fresh copies and updates or adds each card in the
        // dictionary; cards found only in the dictionary from earlier stay there.
        MNUserData.instance._userCardDataList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            UserCardData _card = new UserCardData();
            UserCardData item = data[i];
            _card.card_idx = item.Idx;
            _card.type = item.type;
            _card.race = item.race;
            _card.rank = item.rank;
            _card.level = item.level;
            _card.piece = item.piece;
            _card.point = item.point;
            _card.point_use = item.point_use;
            _card.ability_lv1 = item.ability_lv1;
            _card.ability_lv2 = item.ability_lv2;

            if (MNUserData.instance._userCardDataDic.ContainsKey(_card.card_idx))  //이미 가지고 있는 카드라면 갱신
            {
                MNUserData.instance._userCardDataDic[_card.card_idx] = _card;
            }
            else                                        //처음 셋팅이거나 새로 가져온 카드라면 추가
            {
                MNUserData.instance._userCardDataDic.Add(_card.card_idx, _card);
            }

            MNUserData.instance._userCardDataList.Add(_card);
            // A card event is sent per card only when exist is "N".
            if(MNUserData.instance.exist == "N")
                MNAppEvent.instance.CardGet_SendEvent(_card);
        }
    }

    /// <summary>
    /// Unknown stage indices are ignored.
    /// </summary>
    void SetFirstRewardInUserStage(int index, int firstReward)
    {
        if (MNUserData.instance._userStageDic.ContainsKey(index))
        {
            MNUserData.instance._userStageDic[index].first_reward = firstReward;
        }
    }

    /// <summary>
    /// Replaces the stage list and updates or adds each stage in the dictionary by Idx.
    /// </summary>
    private void SetUserStage(List<PacketDataUserStageDataItem> data)
    {
        MNUserData.instance._userStageList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            UserStage _stage = new UserStage();
            PacketDataUserStageDataItem item = data[i];
            _stage.index = item.Idx;
            //udp , rid 32 clear 가 add되는 스테이지의 경우 add_episode 까지 받지 않았는데 prm_episode 정보를 업데이트 한 순서로 
            //인해 clear 정보가 덮힘 이 경우 datamanager 는 clear 1로 착각하여 이벤트 퍼즐 스테이지가 열림. 
            //해당 명령어 문제가 있다고 판단하여 prm_episode 의 맨 아래 header 쪽 if 로 처리방식을 바꿈.
            if (_stage.clear != 1)
            {
                _stage.clear = item.clear;
            }
            _stage.star_1 = item.star_1;
            _stage.star_2 = item.star_2;
            _stage.star_3 = item.star_3;
            _stage.try_count = item.try_count;
            _stage.first_reward = item.first_reward;
            _stage.first_check = item.first_check;
            _stage.reg_date = item.reg_date;

            if (MNUserData.instance._userStageDic.ContainsKey(_stage.index))
            {
                MNUserData.instance._userStageDic[_stage.index] = _stage;
            }
            else
            {
                MNUserData.instance._userStageDic.Add(_stage.index, _stage);
            }

            MNUserData.instance._userStageList.Add(_stage);
        }
    }

    /// <summary>
    /// Only option ids defined in eOptionType are kept.
    /// </summary>
    private void SetSpecOption(List<PacketDataSpecOptionItem> data)
    {
        MNUserData.instance._userStageList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            if (Enum.IsDefined(typeof(eOptionType), data[i].option_id))
            {
                SpecOption op = new SpecOption();
                op.SetData(data[i]);
                MNSpecData.instance.PushSpecOptionData(op);
            }
        }
        if (!TEST_MODE)
        {
            // The energy recharge period comes from the DefaultEnergyTerm option, parsed as an
            // int, so that option must be present and numeric.
            MNTimeControl.instance.requiredTimeForEnergyCharge = int.Parse(MNSpecData.instance.GetOption(eOptionType.DefaultEnergyTerm).option_value);
        }
    }

    private void SetSpecDailyBonus(List<PacketDataSpecDailyBonusItem> data)
    {
        MNSpecData.instance._specDailyBonusList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            SpecDailyBonus item = new SpecDailyBonus();
            PacketDataSpecDailyBonusItem packet_item = data[i];
            item.Day = packet_item.Day;
            item.Type = packet_item.ItemType;
            item.Idx = packet_item.Idx;
            item.ImgIdx = packet_item.ImgIdx;
            item.Cnt = packet_item.Cnt;
            MNSpecData.instance._specDailyBonusList.Add(item);
        }
    }

    /// <summary>
    /// With changedIdx 0, the default, the stored quest list is rebuilt from the reply, with
    /// ClearCnt copied into ClearTempCnt.
    /// </summary>
    private void SetGameDailyQuest(List<PacketDataGameDailyQuestItem> data, int changedIdx = 0)
    {
        if (changedIdx > 0)
        {
            for (int i = 0; i < data.Count; i++)
            {
                GameDailyQuest item = new GameDailyQuest();
                PacketDataGameDailyQuestItem packet_item = data[i];
                item.mid = packet_item.mid;
                item.Idx = packet_item.Idx;
                item.QType = packet_item.QType;
                item.CheckType = packet_item.CheckType;
                item.QName = packet_item.QName;
                item.QDesc = packet_item.QDesc;
                item.Qval1 = packet_item.Qval1;
                item.Qval2 = packet_item.Qval2;
                item.Qval3 = packet_item.Qval3;
                item.ItemType = packet_item.ItemType;
                item.ItemIdx = packet_item.ItemIdx;
                item.Cnt = packet_item.Cnt;
                item.ClearCnt = packet_item.ClearCnt;
                item.ClearTempCnt = item.ClearCnt;
                item.ClearState = packet_item.ClearState;
            }
        }
        else
        {
            MNUserData.instance._gameDailyQuestList.Clear();

            for (int i = 0; i < data.Count; i++)
            {
                GameDailyQuest item = new GameDailyQuest();
                PacketDataGameDailyQuestItem packet_item = data[i];
                item.mid = packet_item.mid;
                item.Idx = packet_item.Idx;
                item.QType = packet_item.QType;
                item.CheckType = packet_item.CheckType;
                item.QName = packet_item.QName;
                item.QDesc = packet_item.QDesc;
                item.Qval1 = packet_item.Qval1;
                item.Qval2 = packet_item.Qval2;
                item.Qval3 = packet_item.Qval3;
                item.ItemType = packet_item.ItemType;
                item.ItemIdx = packet_item.ItemIdx;
                item.Cnt = packet_item.Cnt;
                item.ClearCnt = packet_item.ClearCnt;
                item.ClearTempCnt = item.ClearCnt;
                item.ClearState = packet_item.ClearState;
                MNUserData.instance._gameDailyQuestList.Add(item);
            }
        }
    }

    /// <summary>
    /// Flattens a reply into display entries: positive currency gains first, with ItemTypeIdx 1
    /// gold, 2 jewel, 3 energy, 8 sw_stone, 7 w_stone and 6 w_stone_double; then new and existing
    /// cards as type 4; then currency conversions. Each card is also stored through SetUserCard, so
    /// building the list changes user data.
    /// </summary>
    public List<RewardBoxCommon> SetRewardBoxCommonList(PacketCommonGoods commonGoods, PacketDataAddCardItem add_card)
    {
        List<RewardBoxCommon> resultList = new List<RewardBoxCommon>();
		//element 1. common goods
		if (commonGoods.add_gold > 0)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 1;
			commonItem.ItemIdx = 0;
			commonItem.Count = commonGoods.add_gold;
			resultList.Add(commonItem);
		}
		if (commonGoods.add_jewel > 0)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 2;
			commonItem.ItemIdx = 0;
			commonItem.Count = commonGoods.add_jewel;
			resultList.Add(commonItem);
		}
		if (commonGoods.add_energy > 0)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 3;
			commonItem.ItemIdx = 0;
			commonItem.Count = commonGoods.add_energy;
			resultList.Add(commonItem);
		}
		if (commonGoods.add_sw_stone > 0)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 8;
			commonItem.ItemIdx = 0;
			commonItem.Count = commonGoods.add_sw_stone;
			resultList.Add(commonItem);
		}
		if (commonGoods.add_w_stone > 0)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 7;
			commonItem.ItemIdx = 0;
			commonItem.Count = commonGoods.add_w_stone;
			resultList.Add(commonItem);
		}
		if (commonGoods.add_w_stone_double > 0)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 6;
			commonItem.ItemIdx = 0;
			commonItem.Count = commonGoods.add_w_stone_double;
			resultList.Add(commonItem);
		}
		//element 2. card
		for (int i=0; i< add_card.new_card.Count; i++)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 4;
			commonItem.ItemIdx = add_card.new_card[i].Idx;
			commonItem.Count = add_card.new_card[i].add_piece;
            commonItem.level = add_card.new_card[i].level;
            commonItem.piece = add_card.new_card[i].piece;
            commonItem.isNew = true;
            commonItem.rank = add_card.new_card[i].rank;
			resultList.Add(commonItem);
            SetUserCard(add_card.new_card[i]);
		}
		for (int i = 0; i < add_card.exist_card.Count; i++)
		{
			RewardBoxCommon commonItem = new RewardBoxCommon();
			commonItem.ItemTypeIdx = 4;
			commonItem.ItemIdx = add_card.exist_card[i].Idx;
			commonItem.Count = add_card.exist_card[i].add_piece;
            commonItem.level = add_card.exist_card[i].level;
            commonItem.piece = add_card.exist_card[i].piece;
            commonItem.isNew = false;
            commonItem.rank = add_card.exist_card[i].rank;
            resultList.Add(commonItem);
            SetUserCard(add_card.exist_card[i]);
		}
		//element 3. Card Level Up
		for (int i = 0; i < add_card.currency_convert.Count; i++)
		{
			PacketDataCurrencyConvertedItem item = add_card.currency_convert[i];
			RewardBoxCommon commonItem = new RewardBoxCommon();
			// A conversion entry shows a piece count of type 4 changed into a currency amount.
			commonItem.isChanged = true;
			commonItem.ItemTypeIdx = item.currency_type;
			commonItem.Count = item.currency_cnt;
			commonItem.ChangeItemTypeIdx = 4;
			commonItem.ChangeItemCount = item.piece;
			commonItem.ItemIdx = item.idx;
			resultList.Add(commonItem);
		}
		return resultList;
    }

    /// <summary>
    /// boxIdx 0 keeps the popup's current box index. The popup opens only when the list is
    /// non-empty; the top bar is refreshed regardless and must exist.
    /// </summary>
    public void OpenRewardBox(PacketCommonGoods commonGoods, PacketDataAddCardItem addCard, int boxIdx = 0)
    {
        if (boxIdx > 0) PopupRewardCommon.boxIndex = boxIdx;
        List<RewardBoxCommon> rewardList = instance.SetRewardBoxCommonList(commonGoods, addCard);
        CvsTopBar.instance.RefreshUserInfo(true);
        if (rewardList.Count != 0)
        {
            PopupRewardCommon page = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon) as PopupRewardCommon;
            if(page != null)
                page.SetBoxReward(rewardList);
        }
    }

    /// <summary>
    /// Stores one section per shop type with Dictionary.Add. Products with PriceType 3 and a
    /// positive MaxCnt get a counter keyed by Idx (a repeated Idx throws), PriceType 4 names are
    /// collected without duplicates, and the last PdtType 5 product becomes the stone doubler.
    /// </summary>
    private void SetShopInfoBySection<T>(eShopType sType, List<T> shapDtList)
    {
        List<ShopInfo> shopDtList = new List<ShopInfo>();
        for (int i = 0; i < shapDtList.Count; i++)
        {
            ShopInfo shopInfo = new ShopInfo();
            // T is expected to be PacketDataShopItem; any other type gives null here.
            PacketDataShopItem sectionItem = shapDtList[i] as PacketDataShopItem;
            shopInfo.SetData(sectionItem);
            
            //광고로 사용하는 상품 중 MaxCnt 관리해야 하는 상품은 따로 셋팅
            if(sectionItem.PriceType == 3 && sectionItem.MaxCnt > 0)
            {
                MNSpecData.instance._adsPdtCntDic.Add(sectionItem.Idx, sectionItem.MaxCnt);
            }
            //인앱으로 사용하는 상품 이름은 인앱 listㅔ 추가
            if(sectionItem.PriceType == 4)
            {
                if(!MNSpecData.instance._inappPdtNameList.Contains(sectionItem.Name))
                {
                    MNSpecData.instance._inappPdtNameList.Add(sectionItem.Name);
                }
            }
            //스톤 갯수 더블러 변수로 따로 할당 : 상점에서 스톤 갯수를 표시해야 하는데 스펙을 사용해서 배너 광고 본 만큼 스톤 더블을 보여주고 구매횟수 0일경우 사용버튼 비활성화
            if (sectionItem.PdtType == 5)
            {
                MNSpecData.instance._stoneDoubler = shopInfo;
            }
            shopDtList.Add(shopInfo);
        }
        MNSpecData.instance._shopInfoDic.Add(sType, shopDtList);
    }

    /// <summary>
    /// Replaces the stored challenge info with a fresh copy.
    /// </summary>
    private void SetChallengeBasicInfo(PacketDataChallengeInfoItem challBasicInfoDt)
    {
        UserChallengeInfo challInfoDt = new UserChallengeInfo();
        challInfoDt.CopyData(challBasicInfoDt);
        MNUserData.instance._challengeInfo = challInfoDt;
    }

    /// <summary>
    /// round is 1-based and must already exist in the list.
    /// </summary>
    private void SetChallengeOneRoundData(PacketDataChallengeStageItem roundDt)
    {
        SpecChallengeRound specRoundInfo = new SpecChallengeRound();
        specRoundInfo.CopyData(roundDt);
        MNUserData.instance._challengeRoundList[roundDt.round - 1] = specRoundInfo;
    }

    /// <summary>
    /// Replaces the challenge info and round list, the shuffle cache when present, and the expiry,
    /// then restarts the reset timer.
    /// </summary>
    private void RefreshChallengeInfo(PacketDataChallengeInfo packetChallData)
    {
        // UserChallengeInfo
        this.SetChallengeBasicInfo(packetChallData.result.challenge_info);

        // SpecChallengeRound[]
        MNUserData.instance._challengeRoundList.Clear();
        for (int i = 0; i < packetChallData.result.challenge_stage.Count; ++i)
        {
            SpecChallengeRound specRoundInfo = new SpecChallengeRound();
            specRoundInfo.CopyData(packetChallData.result.challenge_stage[i]);
            MNUserData.instance._challengeRoundList.Add(specRoundInfo);
        }

        // 2라운드 이상 부터 저장을 시작하기 때문에 2라운드 부터는 값이 존재하는지 체크해서 설정
        // ChallengeShuffleCacheCard
        ChallengeShuffleCacheCard cacheCardData = new ChallengeShuffleCacheCard();
        // A reply without cache data keeps the cache already stored.
        if (packetChallData.result.challenge_cache_card != null)
        {
            cacheCardData.CopyData(packetChallData.result.challenge_cache_card);
            MNUserData.instance._challShuffleCacheCard = cacheCardData;
        }
        MNUserData.instance._challengeExpire_time = packetChallData.result.cl_expire_time;

        // The reset countdown starts at three days minus cl_expire_time.
        int expire_time = MNTimeControl.instance.requiredTimeForThreeDay - packetChallData.result.cl_expire_time;
        MNTimeControl.instance.StartTimeData(TimeType.ChallengeReset, expire_time);
    }

    /// <summary>
    /// A null list leaves the stored shop data as it was.
    /// </summary>
    private void SetGoblinShopInfo(List<PacketDataChallengeGShopInfo> packetGShopList)
    {
        if (packetGShopList != null)
        {
            MNSpecData.instance._challengeGShopDataList.Clear();
            for (int i = 0; i < packetGShopList.Count; ++i)
            {
                SpecChallengeGShop gshopData = new SpecChallengeGShop();
                gshopData.CopyData(packetGShopList[i]);
                MNSpecData.instance._challengeGShopDataList.Add(gshopData);
            }
        }
    }

    /// <summary>
    /// Rebuilds the access reward spec list.
    /// </summary>
    private void SetSpecRewardAcess(List<PacketDataSpecRewardAccessItem> data)
    {
        MNSpecData.instance._specAccessRewardList.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            SpecAccessReward spec = new SpecAccessReward();
            PacketDataSpecRewardAccessItem item = data[i];
            spec.SetData(item);
            MNSpecData.instance._specAccessRewardList.Add(spec);
        }
    }

    private void SetUserAccessRewardInfo(PacketDataSpecAccessInfo data)   //*- [MISS205] packetDataUserStart->access_info => packetDataSpecAccessInfo로 수정
    {
        MNUserData.instance.userAccessRewardInfo.mid = data.mid;
        MNUserData.instance.userAccessRewardInfo.ca_uid = data.ca_uid;
        MNUserData.instance.userAccessRewardInfo.type = data.type;
        MNUserData.instance.userAccessRewardInfo.acidx = data.acidx;
        MNUserData.instance.userAccessRewardInfo.state = data.state;
        MNUserData.instance.userAccessRewardInfo.rdate = data.rdate;
        MNUserData.instance.userAccessRewardInfo.reward_date = data.reward_date;
        MNUserData.instance.userAccessRewardInfo.reg_date = data.reg_date;
    }

    /// <summary>
    /// Stores the reply object itself, updates the level only when check_level.level is non-zero,
    /// and rebuilds the dispatch deck from every positive card index; e.g. dispatches holding 3, 0,
    /// 8 and 5 give 3, 8, 5.
    /// </summary>
    private void SetUserDispatchData(PacketDataUserAirShipData data)
    {
        MNUserData.instance.userDispatchData = data;
        
        //원정장비, 원정결과에서 레벨값을 내려줄경우 갱신해줌
        if (data.result.check_level.level != 0)
        {
            SetLevel(data.result.check_level);
        }

        MNUserData.instance._userDispatchDeck.Clear();
        var cardList = MNUserData.instance.userDispatchData.result.dispatch_list;
        for (int i = 0; i < cardList.Count; ++i)
        {
            for(int j = 0; j < cardList[i].CardIndices.Count; ++j)
            {
                if (0 < cardList[i].CardIndices[j])
                {
                    MNUserData.instance._userDispatchDeck.Add(cardList[i].CardIndices[j]);
                }
            }
        }
    }

    /// <summary>
    /// Chooses between starting today's connect timer from zero and resuming the saved accumulated
    /// time. An _expireRefreshTime of 0 or less resets the stored flag to 0; otherwise the saved
    /// flag is read back, replacing the value check_auth set. With access state 0 and flag 0 the
    /// timer starts from 0 and the flag is saved as 1, so a later call that day resumes instead.
    /// </summary>
    private void CheckConnectStartTimer()
    {
        var accessRewardInfo = MNUserData.instance.userAccessRewardInfo;
        
        if (MNUserData.instance._expireRefreshTime <= 0)
        {
            this.bTodayConnectTimer = 0;
            PlayerPrefEx.setInt("bTodayConnectTimer", bTodayConnectTimer);
        }
        else
        {
            this.bTodayConnectTimer = PlayerPrefEx.getInt("bTodayConnectTimer", 0);
        }

        if (accessRewardInfo.state == 0 && this.bTodayConnectTimer == 0)
        {
            MNTimeControl.instance.StartTimeData(TimeType.Connect, 0);
            //첫 진입이므로 0
            PlayerPrefEx.setInt("bTodayConnectTimer", 1);
        }
        else
        {
            MNTimeControl.instance.LoadConnectedTime();
            MNTimeControl.instance.StartTimeData(TimeType.Connect, MNUserData.instance._connectAccumulateTime);
        }
    }
    #endregion //Pregq effect all..

    #region 프로퍼티
    /// <summary>
    /// Server time minus local time, refreshed from each reply with a non-zero utc_time.
    /// </summary>
    public int _utcLocalDistanceTime = 0;
    #endregion
}
