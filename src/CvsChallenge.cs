/*
 * Drives the challenge mode screen. On enable it picks the difficulty mode and, the first time
 * only, requests the challenge specs and info. When the info reply arrives it rebuilds the card
 * deck from the round data and shows the main (join) panel, the stage panel or the result popup,
 * depending on the challenge state. Button handlers for join, give up, ranking, reward list and
 * battle start are wired in Awake; joining and starting a round wait for network callbacks. State
 * is shared through MNUserData, and every place that queues requests then calls
 * SendFirstPacketInProtocolQueue to send them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class CvsChallenge : FullScreen {
    /// <summary>
    /// MAIN is the join panel and STAGE the round-setting panel; INVALID is never assigned in this
    /// class.
    /// </summary>
    public enum eChallengeMenuType {
        MAIN,
        STAGE,
        INVALID
    }

    /// <summary>
    /// Heart count shown while on the main panel; the stage panel shows the server's heart value
    /// from the challenge info instead.
    /// </summary>
    private int DEFAULT_HEART_COUNT = 2;

    /// <summary>
    /// Assigned in Awake, so the most recently awakened screen is the one other code reaches.
    /// </summary>
    public static CvsChallenge instance;

    [SerializeField] private GameObject _challengeMain;
    /// <summary>
    /// Stage panel; SwitchMenu resets and restarts its round setting each time it is shown.
    /// </summary>
    [SerializeField] private ChallengeRoundSetting _challengeStage;
    /// <summary>
    /// Only ever activated here, when switching to MAIN.
    /// </summary>
    [SerializeField] private GameObject _commonButtonGroup;
    [SerializeField] private ModeSelectionButtons _modelSelectBtns;

    [SerializeField] private Button _joinFreeButton;
    [SerializeField] private Button _joinByGoldButton;
    [SerializeField] private Button _joinByJewelButton;
    [SerializeField] private Text _priceGold;
    [SerializeField] private Text _priceJewel;

    [SerializeField] private Button _rankingButton;
    [SerializeField] private Button _rewardListButton;
    [SerializeField] private Button _startChallengeButton;
    [SerializeField] private Button _giveupButton;

    // Dev-server buttons that start a battle on one of the dummy stages.
    [SerializeField] private GameObject _dummyBattleButtonObj;
    [SerializeField] private Button _startDummy1Button;
    [SerializeField] private Button _startDummy2Button;
    [SerializeField] private Button _startDummy3Button;

    /// <summary>
    /// Starts at MAIN and survives disable/enable, so OnEnable can restore the heart bar for
    /// whichever panel was last shown.
    /// </summary>
    private eChallengeMenuType _currentMenuType = eChallengeMenuType.MAIN;
    private eDifficultyMode _currentModeType;
    /// <summary>
    /// Cleared by the callback of the round start request in OnClickEnterBattle.
    /// </summary>
    private bool _isRestarted = false;
    /// <summary>
    /// Set as soon as the spec and info requests are queued, not when their replies arrive; it
    /// stops RequestChallengeInfo from asking again and gates UpdateGamePrice.
    /// </summary>
    private bool _reveivedSpecData = false;
    /// <summary>
    /// Holds at most one callback: SetGoblinShopCallFunc replaces it and runGoblinShopCallbackFunc
    /// invokes it only when set.
    /// </summary>
    private Action goblinShopCallback = null;

    public bool IsReStarted {
        set { _isRestarted = value; }
        get { return _isRestarted; }
    }

    /// <summary>
    /// Registers the singleton, then Init hides the stage panel, mode buttons and all join buttons,
    /// which stay hidden until SetDefaultMode and the info reply show them.
    /// </summary>
    public override void Awake () {
        instance = this;
        base.Awake();

        Init();

        if (null != _rewardListButton) {
            _rewardListButton.onClick.AddListener(OnClickRewardListButton);
        }
        if (null != _rankingButton) {
            _rankingButton.onClick.AddListener(OnClickRankButton);
        }

        if (null != _joinFreeButton) {
            // All three join buttons call the same handler and differ only in the payment type
            // they pass.
            _joinFreeButton.onClick.AddListener(() => OnClickJoinChallenge(eChallPaymentType.Free));
        }
        if (null != _joinByGoldButton) {
            _joinByGoldButton.onClick.AddListener(() => OnClickJoinChallenge(eChallPaymentType.Gold));
        }
        if (null != _joinByJewelButton) {
            _joinByJewelButton.onClick.AddListener(() => OnClickJoinChallenge(eChallPaymentType.Jewel));
        }

        if (null != _giveupButton) {
            _giveupButton.onClick.AddListener(OnClickGiveupButton);
        }
        if (null != _startChallengeButton) {
            // Wrapped in a lambda so selectIdx keeps its default of -1, which skips the dev
            // dummy-stage override.
            _startChallengeButton.onClick.AddListener(() => OnClickEnterBattle());
        }
        // On the dev server the three dummy buttons pass indices 0, 1 and 2 into
        // _selectStageDummyList; on other servers their container is hidden and no listeners are
        // added.
        if (IRVManager.instance.ServerPick.Equals(eServerPick.Dev)) {
            _dummyBattleButtonObj.SetActive(true);
            _startDummy1Button.onClick.AddListener(() => OnClickEnterBattle(0));
            _startDummy2Button.onClick.AddListener(() => OnClickEnterBattle(1));
            _startDummy3Button.onClick.AddListener(() => OnClickEnterBattle(2));
        } else {
            _dummyBattleButtonObj.SetActive(false);
        }

        if (null != _modelSelectBtns) {
            // Removed again in OnDestroy so the mode buttons stop calling into a destroyed screen.
            _modelSelectBtns.SelectModeDelegate += OnSelectMode;
        }
    }

    private void OnDestroy()
    {
        if (null != _modelSelectBtns) {
            _modelSelectBtns.SelectModeDelegate -= OnSelectMode;
        }
    }

    /// <summary>
    /// Runs every time the screen is shown: shows the top bar with the heart token bar, hides the
    /// box slots, marks the in-game type as Challenge and restores the heart display for the
    /// current panel.
    /// </summary>
    public void OnEnable () {
        if (null != MNUI.instance) {
            MNUI.instance.OnActiveCanvas(eCanavs.CvsTopBar, true);
        }

        MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot, false);

        MNUserData.instance.InGameType = eInGameType.Challenge;
        CvsTopBar.instance.SwitchTokenBar(eTicketType.Heart);

        if (_currentMenuType == eChallengeMenuType.MAIN) {
            ChallengeHeartBar.instance.SetHeart(DEFAULT_HEART_COUNT);
        } else if (_currentMenuType == eChallengeMenuType.STAGE) {
            ChallengeHeartBar.instance.SetHeart(MNUserData.instance._challengeInfo.heart);
        }

        
        // A stored mode of 0 counts as unset and becomes 1 before it is cast to eDifficultyMode.
        if (MNUserData.instance._challengeInfo.mode == 0) {
            MNUserData.instance._challengeInfo.mode = 1;
        }

        SetDefaultMode((eDifficultyMode) MNUserData.instance._challengeInfo.mode);
        RequestChallengeInfo();
    }

    /// <summary>
    /// Queues the stage, card and price spec requests plus the info request, whose reply calls
    /// OnCompleteRcvChallengeInfo, then sends them. After the first call it does nothing, so later
    /// enables reuse what MNUserData already holds.
    /// </summary>
    public void RequestChallengeInfo() {
        
        if (false == _reveivedSpecData) {
            MNNetwork.instance.Protocol_spec_stage_challenge_Req();
            MNNetwork.instance.Protocol_spec_challenge_card_Req();
            MNNetwork.instance.Protocol_spec_challenge_price_Req();
            MNNetwork.instance.Protocol_challenge_info_Req(OnCompleteRcvChallengeInfo);

            MNNetwork.instance.SendFirstPacketInProtocolQueue();

            _reveivedSpecData = true;
        } 
    }

    public void OnCompleteRcvChallengeInfo() {

        if (MNUserData.instance._challengeInfo.mode == 0) {
            MNUserData.instance._challengeInfo.mode = 1;
        }
        SetDefaultMode((eDifficultyMode) MNUserData.instance._challengeInfo.mode);
        // Keeps the shared selected mode equal to the mode just set on the buttons.
        MNUserData.instance._challSelectedMode = _currentModeType;
        int roundNumber = MNUserData.instance._challengeInfo.round;        

        // round is 1-based: with 5 rounds in the list, 1 to 5 are valid. Any other value logs and
        // returns before the panel switch, price update and join button setup, so the join buttons
        // hidden by Init stay hidden.
        if (roundNumber > MNUserData.instance._challengeRoundList.Count || roundNumber <= 0) {
            Debug.LogError("Invalid round number = " + roundNumber);
            return;
        } 

        // A nonzero state means a challenge was entered, so the deck is rebuilt from the current
        // round's spec.
        if (0 != MNUserData.instance._challengeInfo.state) {
            MNUserData.instance._challengeMyCardDeckList.Clear();

            int roundIndex = roundNumber -1;
            SpecChallengeRound roundData = MNUserData.instance._challengeRoundList[roundIndex];

            // A round whose general_idx is 0 takes the previous round's data: round 3 moves from
            // index 2 to 1, while round 1 stays at index 0.
            if (roundData.general_idx == 0) {
                roundIndex = roundIndex <= 0 ? 0 : roundIndex-1;
                roundData = MNUserData.instance._challengeRoundList[roundIndex];
            }

            MNUserData.instance._challengeMyCardDeckList = Util.SpecChallengeRoundToUserCardData(roundData);
        }

        // State 0 shows the join panel and 1 the stage panel; any other value requests the result
        // and opens its popup when the reply arrives.
        if (0 == MNUserData.instance._challengeInfo.state) {
            SwitchMenu(eChallengeMenuType.MAIN);
        } else if(1 == MNUserData.instance._challengeInfo.state) {    
            SwitchMenu(eChallengeMenuType.STAGE);
        } else {
            MNNetwork.instance.Protocol_challenge_result_Req(OpenResultPopup);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        UpdateGamePrice();

        // A free_date_key of 0 shows only the free join button; any other value hides it and shows
        // the gold and jewel buttons.
        EnableFreePlay(MNUserData.instance._challengeInfo.free_date_key == 0);

        if(MNUserData.instance._challangeState_Badge == 0)
            CvsBottomBar.instance.challengeNotiIcon.Init(false);
    }

    /// <summary>
    /// Called by the mode buttons. A locked choice only shows an alert (for Hard, the text is
    /// filled with the ChallengeHardOpenLv option) and keeps the current mode. An unlocked choice
    /// becomes the current and shared mode and refreshes the price labels.
    /// </summary>
    private void OnSelectMode(eDifficultyMode modeType, bool isLock)
    {
        if (isLock) {
            if (eDifficultyMode.Hard == modeType) {
                string lockInfo = string.Format(MNSpecData.instance.GetText("challenge_067"), MNSpecData.instance.GetOption(eOptionType.ChallengeHardOpenLv).option_value);
                
                MNRes.instance.ShowSimpleAlert(lockInfo);
            } else if (eDifficultyMode.Extream == modeType) {
                
                MNRes.instance.ShowSimpleAlert(string.Empty);
            } else if (eDifficultyMode.Master == modeType) {
                
                MNRes.instance.ShowSimpleAlert(string.Empty);
            }

            return;
        }

        _currentModeType = modeType;
        MNUserData.instance._challSelectedMode = _currentModeType;

        UpdateGamePrice();
    }

    /// <summary>
    /// Folds the mode selector, then opens the reward popup preset to the current mode.
    /// </summary>
    public void OnClickRewardListButton() {
        Debug.Log ("Reward");

        _modelSelectBtns.FoldButtons();

        CanvasR canvas = MNUI.instance.OnActiveCanvas(eCanavs.PopupChallengeReward, true);
        PopupChallengeReward popup = canvas.GetComponent<PopupChallengeReward>();

        if (null != popup) {
            popup.SetDefaultModeType(_currentModeType);
        }

        if (null != MGSound.instance) {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }
    }

    /// <summary>
    /// Works like the reward list, but the rank popup also loads its data through UpdateData.
    /// </summary>
    public void OnClickRankButton() {
        Debug.Log ("Rank");

        _modelSelectBtns.FoldButtons();

        CanvasR canvas = MNUI.instance.OnActiveCanvas(eCanavs.PopupChallengeRank, true);
        PopupChallengeRank popup = canvas.GetComponent<PopupChallengeRank>();

        if (null != popup) {
            popup.SetDefaultModeType(_currentModeType);
            popup.UpdateData();
        }

        if (null != MGSound.instance) {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }
    }

    /// <summary>
    /// Sends the enter request with the payment type and current mode. The deck is cleared and the
    /// stage panel shown only inside the request callback, not here.
    /// </summary>
    public void OnClickJoinChallenge (eChallPaymentType joinType) {
        if (null != MGSound.instance) {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }

        MNNetwork.instance.Protocol_challenge_enter_Req(joinType, _currentModeType, delegate {
            MNUserData.instance._challengeMyCardDeckList.Clear();
            SwitchMenu(eChallengeMenuType.STAGE);
        });

        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }
        
    /// <summary>
    /// Only opens the give-up popup; nothing is sent to the server from this method.
    /// </summary>
    public void OnClickGiveupButton () {
        if (null != MGSound.instance) {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }

        MNUI.instance.OnActiveCanvas(eCanavs.PopupChallengeGiveup, true);
    }

    /// <summary>
    /// With selectIdx -1 the stage comes from GetChallengeStageIndex. On the dev server, a
    /// non-negative index picks a dummy stage from a non-empty _selectStageDummyList and stores it
    /// as the challenge stage.
    /// </summary>
    public void OnClickEnterBattle (int selectIdx = -1) {

        MNUserData.instance.InGameType = eInGameType.Challenge;

        Debug.Log("Start");

        if (null != MGSound.instance) {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }

        int roundNext = MNUserData.instance._challengeInfo.round_next;
        //for dev
        int stageIdx = MNUserData.instance.GetChallengeStageIndex();
        if (IRVManager.instance.ServerPick.Equals(eServerPick.Dev) && selectIdx > -1 && MNUserData.instance._selectStageDummyList.Count > 0) {
            stageIdx = MNUserData.instance._selectStageDummyList[selectIdx];
            MNUserData.instance.SetChallengeStageIdx(stageIdx);
        }

        // The battle plays the round's stage: its map, with the star time and hp of its challenge
        // spec, as CvsStageInfo sets an adventure stage before its battle.
        Stage round = MNUserData.instance.GetStageData();
        // The map is looked up by idx in _stageDataListTemp, so when the dev override applied it
        // is the dummy stage's map.
        MNSpecData.instance.SetStage(MNSpecData.instance._stageDataListTemp.Find(x => x.idx == stageIdx));
        MNSpecData.instance._stageData.Idx = stageIdx;
        MNSpecData.instance._stageData.StarTime = round.starGetTime;
        MNSpecData.instance._stageData.StarValue = round.starGetHp;

        // Starts round round_next on the chosen stage; the callback clears the restart flag.
        MNNetwork.instance.Protocol_challenge_round_start_Req(roundNext, stageIdx, delegate { IsReStarted = false; });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// Besides the main/stage toggle, hides the mode selector and all three join buttons.
    /// </summary>
    private void Init () {
        // 메인화면 on / 스테이지화면 off
        if (false == _challengeMain.activeInHierarchy) {
            _challengeMain.SetActive(true);
        }
        if (true == _challengeStage.gameObject.activeInHierarchy) {
            _challengeStage.gameObject.SetActive(false);
        }

        if (null != _modelSelectBtns) {
            _modelSelectBtns.gameObject.SetActive(false);
        }

        if (null != _joinByJewelButton) {
            _joinByJewelButton.gameObject.SetActive(false);
        }
        if (null != _joinByGoldButton) {
            _joinByGoldButton.gameObject.SetActive(false);
        }
        if (null != _joinFreeButton) {
            _joinFreeButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Free and paid join buttons are exclusive: true shows only the free one, false shows the gold
    /// and jewel ones.
    /// </summary>
    private void EnableFreePlay (bool enable) {
        if (null != _joinFreeButton) {
            _joinFreeButton.gameObject.SetActive(enable);
        }
        if (null != _joinByJewelButton) {
            _joinByJewelButton.gameObject.SetActive(!enable);
        }
        if (null != _joinByGoldButton) {
            _joinByGoldButton.gameObject.SetActive(!enable);
        }
    }

    /// <summary>
    /// Returns until the spec requests have been queued, then fills the gold and jewel labels from
    /// their EnterPayment price entries.
    /// </summary>
    void UpdateGamePrice () {
        if (!_reveivedSpecData) return;

        SpecChallengePrice priceGold = MNUserData.instance.GetChallengePriceData(eChallengePrice.EnterPayment, eChallPaymentType.Gold);
        SpecChallengePrice priceJewel = MNUserData.instance.GetChallengePriceData(eChallengePrice.EnterPayment, eChallPaymentType.Jewel);

        _priceGold.text = priceGold.Price.ToString();
        _priceJewel.text = priceJewel.Price.ToString();
    }

    /// <summary>
    /// Rebuilds the selector each call: Normal and Hard visible and unlocked, Extream and Master
    /// hidden, then Hard locked again when the level is below the parsed ChallengeHardOpenLv
    /// option. With an open level of 10, a level 9 player sees Hard locked. Finally selects the
    /// given mode.
    /// </summary>
    private void SetDefaultMode (eDifficultyMode mode) {
        _currentModeType = mode;

        if (null != _modelSelectBtns) {
            _modelSelectBtns.gameObject.SetActive(true);
            _modelSelectBtns.LockMode(eDifficultyMode.Normal, false);
            _modelSelectBtns.LockMode(eDifficultyMode.Hard, false);
            _modelSelectBtns.HideMode(eDifficultyMode.Normal, false);
            _modelSelectBtns.HideMode(eDifficultyMode.Hard, false);
            _modelSelectBtns.HideMode(eDifficultyMode.Extream, true);
            _modelSelectBtns.HideMode(eDifficultyMode.Master, true);

            bool isOpenHardMode = MNUserData.instance.level >= Int32.Parse(MNSpecData.instance.GetOption(eOptionType.ChallengeHardOpenLv).option_value);

            _modelSelectBtns.LockMode(eDifficultyMode.Hard, !isOpenHardMode);
            _modelSelectBtns.SetDefaultMode(_currentModeType);
        }
    }
    /// <summary>
    /// Switchs the menu.
    /// </summary>
    /// <param name="menueType">Menue type.</param>
    private void SwitchMenu (eChallengeMenuType menueType) {
        // MAIN resets the heart bar to the default, shows the common buttons and main panel and
        // may start the tutorial. STAGE shows the server heart count and restarts the round
        // setting. Any other value only records the menu type.
        _currentMenuType = menueType;

        if (eChallengeMenuType.MAIN == menueType) {
            ChallengeHeartBar.instance.SetHeart(DEFAULT_HEART_COUNT);
            _commonButtonGroup.SetActive(true);
            _challengeMain.gameObject.SetActive(true);
            _challengeStage.gameObject.SetActive(false);

            StartTutorial();
        } else if (eChallengeMenuType.STAGE == menueType) {
            ChallengeHeartBar.instance.SetHeart(MNUserData.instance._challengeInfo.heart);
            _challengeMain.gameObject.SetActive(false);
            _challengeStage.gameObject.SetActive(true);

            _challengeStage.ResetRoundSetting();
            _challengeStage.StartStageSetting();
        }
    }

    /// <summary>
    /// Callback of the result request sent for a challenge state other than 0 or 1.
    /// </summary>
    public void OpenResultPopup()
    { 
        CanvasR canvas = MNUI.instance.OnActiveCanvas(eCanavs.PopupChallengeResult, true);
    }

    public void runGoblinShopCallbackFunc() {
        if (null != goblinShopCallback) {
            goblinShopCallback();
        }
    }

    public void SetGoblinShopCallFunc(Action onCallFunc) {
        goblinShopCallback = onCallFunc;
    }

    /// <summary>
    /// Acts only at tutorial step 6. It calls IncreaseTutorialStep and reports it to the server,
    /// then sets descriptions for tutorial 5. Steps 3 to 5 point at the ranking, reward list and
    /// mode select buttons, and then the tutorial starts.
    /// </summary>
    private void StartTutorial()
    {
        if (MNUserData.instance.tutorial_step == 6)
        {
            MNUserData.instance.IncreaseTutorialStep();

            MNNetwork.instance.Protocol_game_set_tutorial_Req(null);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();

            MNTutorial.instance.SetDesc(5, 0, MNSpecData.instance.GetText("challenge_054"));
            MNTutorial.instance.SetDesc(5, 1, MNSpecData.instance.GetText("challenge_055"));
            CvsTopBar.instance.SetTutorialData();
            MNTutorial.instance.SetDesc(5, 3, MNSpecData.instance.GetText("challenge_057"));
            MNTutorial.instance.SetTargetObj(5, 3, _rankingButton.gameObject, _rankingButton.image.rectTransform.sizeDelta, false, TutorialTargetType.UI);
            MNTutorial.instance.SetDesc(5, 4, MNSpecData.instance.GetText("challenge_058"));
            MNTutorial.instance.SetTargetObj(5, 4, _rewardListButton.gameObject, _rewardListButton.image.rectTransform.sizeDelta, false, TutorialTargetType.UI);
            MNTutorial.instance.SetDesc(5, 5, MNSpecData.instance.GetText("challenge_059"));
            MNTutorial.instance.SetTargetObj(5, 5, _modelSelectBtns._selectButton.gameObject, _modelSelectBtns._selectButton.image.rectTransform.sizeDelta, false, TutorialTargetType.UI);
            MNTutorial.instance.SetDesc(5, 6, MNSpecData.instance.GetText("challenge_060"));

            MNTutorial.instance.StartTutorial(5);
        }
    }
}
