/*
 * Runs the client's whole exchange with the game server from one persistent MonoBehaviour
 * singleton, one request at a time. The Protocol_*_Req methods build a JSONObject of parameters
 * and either send it at once (the version, auth and notice requests) or reserve it in
 * protocolQueue through ReserveProtocol, with an optional completion Action in callbackFuncQueue;
 * callers then call SendFirstPacketInProtocolQueue. Protocol_Send wraps the parameters in a
 * command envelope, sets _bNetworkIng and hands the envelope to CallforByBestHTTP, which records
 * _selectNetwork and posts to the server URL. CallBack_Result strips the body, handles error
 * codes, refreshes shared currency and timer state, calls the matching *_Res handler, and for most
 * types then runs the queued callback and sends the next queued request. Startup chains the
 * platform login, the version check, authentication and a batch of spec and user-data requests
 * whose responses advance the intro progress bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;

public partial class MNNetwork : MonoBehaviour
{
    /// <summary>
    /// Stores the chosen country code in two places: _lang, which Protocol_check_auth_Res later
    /// prefers over the country the server returns, and MNUserData.instance.country, so the choice
    /// applies at once even before authentication finishes.
    /// </summary>
    public void OnClickLangEdit(string lang)
    {
        _lang = lang;

        MNUserData.instance.country = _lang;
    }

    /// <summary>
    /// Keeps a single persistent instance. A second copy destroys its own GameObject immediately
    /// and returns before any listener is wired, so the button listeners and the StringBuilder are
    /// set up only once, on the surviving object.
    /// </summary>
    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        // The reset button clears both queues and reserves a data-initialize request; see
        // OnClickCauidReset.
        _btnCauidReset.onClick.AddListener(() => OnClickCauidReset());

        // Each language button passes a fixed country code to OnClickLangEdit.
        _btnEn.onClick.AddListener(() => OnClickLangEdit("US"));
        _btnKr.onClick.AddListener(() => OnClickLangEdit("KR"));
        _btnVtn.onClick.AddListener(() => OnClickLangEdit("VN"));
        _btnTh.onClick.AddListener(() => OnClickLangEdit("TH"));

        // On the Live server pick the four language buttons are hidden. The reset button is made
        // visible here and hidden again for Live in Start, so its final state depends on both
        // methods having run.
        if (IRVManager.instance.ServerPick.Equals(eServerPick.Live))
        {
            _btnEn.gameObject.SetActive(false);
            _btnKr.gameObject.SetActive(false);
            _btnVtn.gameObject.SetActive(false);
            _btnTh.gameObject.SetActive(false);
        }
        _btnCauidReset.gameObject.SetActive(true);

        // Turns multi-touch off for the whole application, not only for this object.
        Input.multiTouchEnabled = false;
        // _sb is shared by IntroCurUpdate and Protocol_check_version_Req, which each empty it
        // before use.
        _sb = new System.Text.StringBuilder();
    }

    /// <summary>
    /// Starts the lobby music and triggers the platform login. The version check is issued from the
    /// login callback, and each step of the startup chain after it is started by the previous
    /// response.
    /// </summary>
    void Start()
    {
        if (IRVManager.instance.ServerPick.Equals(eServerPick.Live)) {
            _btnCauidReset.gameObject.SetActive(false);
        }
        // 배경음 강제 연주
        MGSound.instance.playBgm("tws_bgm_lobby", true);

        // Protocol_check_version_Req calls Protocol_Send directly instead of reserving, so nothing
        // has to be in protocolQueue for startup to begin.
        NORNEVOPlatformService.instance.GoogleLogin(delegate { Protocol_check_version_Req(); });
    }

    /// <summary>
    /// Shows the reserve-then-send pattern: the request is queued first, then
    /// SendFirstPacketInProtocolQueue sends it at once if no other request is in flight, or leaves
    /// it for CallBack_Result to send later.
    /// </summary>
    private void TestCheckEnergy() {
        Protocol_game_check_energy_Req();
        SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// Watchdog for the one request in flight: while _bNetworkIng is set, frame time accumulates in
    /// curTimeoutSecond, which Protocol_Send resets to zero on each send.
    /// </summary>
    void Update()
    {
        if(_bNetworkIng)
        {
            curTimeoutSecond += Time.deltaTime;
            // After 15 seconds without a response the request is given up: flag and timer reset,
            // the busy overlay hides, both queues are emptied so no queued request or callback
            // survives, and the server alert opens as ERROR with code 577. At 60 frames per second
            // this takes about 900 frames.
            if(curTimeoutSecond >= 15f)
            {
                curTimeoutSecond = 0.0f;
                _bNetworkIng = false;
                _goNetworkingCvs.SetActive(false);
                protocolQueue.Clear();
                callbackFuncQueue.Clear();
                PopupServerAlert.eAlertType = eServerAlertType.ERROR;
                instance._errorCode = 577;
                MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
            }
        }
    }

    // 초기 데이터 프로토콜들을 전송큐에 등록하고 첫 번째 프로토콜을 전송
    private void RequestAndSendInitProtocols()
    {
		// Reset before queueing; the real total is taken from the queue length once all startup
		// requests are reserved, and IntroCurUpdate divides by it.
		introMaxIdx = 0;

		// 다국어 지원
        Debug.LogWarning(String.Format("로컬라이징 버전 체크 : {0}/{1}", PlayerPrefEx.getInt(eLocalData.SpecLocalized_Virsion.ToString()), MNUserData.instance.localized));
		// The localized text table is downloaded only when the stored version is lower than the
		// version the server sent in the version-check response; otherwise the cached table is
		// loaded locally and no request is queued. The queue, and so the progress total, is one
		// request shorter on that path.
		if (PlayerPrefEx.getInt(eLocalData.SpecLocalized_Virsion.ToString()) < MNUserData.instance.localized)
		{
			Protocol_spec_localized_Req();
		}
		else
		{
			MNSpecData.instance.SettingLocalized();
		}

		// 기본 데이터 로드 
		Protocol_spec_stage_Req();
		// These requests go out strictly in the order they are reserved, because one queued
		// request is sent per successful response. The reward box spec is queued before user start
		// data, which matters because SetUserRewardBox looks up box specs.
		Protocol_spec_card_Req();
		Protocol_spec_option_Req();
        Protocol_spec_reward_box_Req();
		Protocol_spec_episode_Req();
        Protocol_spec_level_Req();
        Protocol_spec_card_level_Req();

        // 유저 데이터 로드
        Protocol_user_start_data_Req();
        Protocol_user_card_Req();
		Protocol_user_stage_Req();
        Protocol_user_slot_box_Req();

        // 상점 정보 로드
        Protocol_spec_shop_Req();

		// 일일보너스 보상 정보 로드
		Protocol_spec_daily_bonus_Req();

		// 아레나 정보 로드
        Protocol_arena_info_Req();
        Protocol_spec_arena_ai_Req();
		Protocol_spec_arena_counter_Req();
		// Only this last startup request carries a callback, so ActionWhenInitSendingFinished runs
		// after the arena match response has been handled, when all earlier startup data is
		// already stored.
		Protocol_spec_arena_match_Req(ActionWhenInitSendingFinished);

		// The progress denominator is the queue length. If the queue was empty beforehand, 18
		// requests are queued with the localized download and 17 without. The shop handler does
		// not call IntroCurUpdate, and ActionWhenInitSendingFinished adds one call, so the number
		// of progress ticks matches the number queued.
		introMaxIdx = protocolQueue.Count;
		// Starts the chain; CallBack_Result sends each following request after the previous one
		// succeeds.
		SendFirstPacketInProtocolQueue();
    }

    // 초기 데이터 프로토콜 전송이 모두 끝난 뒤 호출되는 액션
    private void ActionWhenInitSendingFinished()
    {
        // With the tutorial pass ON the step is forced to 7, which falls into the last branch of
        // the action below and skips both tutorial stages.
        if (IRVManager.instance.tutorialPass.Equals(eTutorialPass.ON)) {
            MNUserData.instance.tutorial_step = 7;
        }

        // The closing progress tick of the startup batch, using localized text 77.
        IntroCurUpdate(MNSpecData.instance.GetText(77));

        // The tutorial step picks the first screen: step 0 starts tutorial stage 1, step 1 goes to
        // the stage canvas in the lobby, step 2 starts tutorial stage 2, and any other value,
        // including the forced 7, reads the stored notice preference and then loads the lobby.
        Action action = delegate
        {
            if (MNUserData.instance.tutorial_step == 0)
            {
                MNUserData.instance.OnClickStage(GlobalNew.TUTORIAL_STAGE_1_IDX);
                // The stage start is queued and sent straight away; its response handler loads the
                // Stage scene.
                instance.Protocol_game_stage_start_Req(GlobalNew.TUTORIAL_STAGE_1_IDX);
                instance.SendFirstPacketInProtocolQueue();
            }
            else if (MNUserData.instance.tutorial_step == 1)
            {
                MNScene.instance.LoadScene("Lobby", "Intro");
                MNUserData.instance.InGameType = eInGameType.Adventure;
                MNUI.instance.OnActiveCanvas(eCanavs.CvsStage);
            }
            else if (MNUserData.instance.tutorial_step == 2)
            {
                MNUserData.instance.OnClickStage(GlobalNew.TUTORIAL_STAGE_2_IDX);
                instance.Protocol_game_stage_start_Req(GlobalNew.TUTORIAL_STAGE_2_IDX);
                instance.SendFirstPacketInProtocolQueue();
            }
            else
            {
                NetworkEntityData.NoticeCheckTodayShow = PlayerPrefEx.getInt("NoticeCheckTodayShow");
                MNScene.instance.LoadScene("Lobby", "Intro");
                MNUserData.instance.InGameType = eInGameType.Adventure;
                MNUI.instance.OnActiveCanvas(eCanavs.CvsStage);
            }
        };
        // The action is deferred through Util.CallFuncAfterTime with a delay argument of 1, the
        // same delay IntroCurUpdate uses before it hides the intro canvas.
        Util.CallFuncAfterTime(1, action);

        Debug.LogWarning("=============== ActionWhenInitSendingFinished");
        // isInitSendingFinished is set at once, before the deferred action has run.
        isInitSendingFinished = true;
    }

    // 응답 필요한 프로토콜 전송큐에 등록 (지금 실제 전송안함)
    private void ReserveProtocol(NetWork_Type n_Type, JSONObject param, bool cauidBase = false, Action callFunc = null)
    {
        // The flag is reset on every reservation and set only for these three types; Protocol_Send
        // reads it at send time, and when it is true the busy overlay is hidden for that send.
        _bBackgroundSend = false;
        switch (n_Type)
        {
            case NetWork_Type.game_set_daily_quest:
            case NetWork_Type.challenge_set_card_cache:
            case NetWork_Type.challenge_set_deck:
                _bBackgroundSend = true;
                break;
        }
        // The queued packet holds only the type, the parameters and cauidBase; Protocol_Send adds
        // the token and builds the envelope when the packet is finally sent.
        protocolQueue.Enqueue(new RequestPacketDataBase(n_Type, param, cauidBase));
        // Callbacks sit in their own queue and are matched by network type in
        // CallbackFuncProtocolSended; a request reserved without a callback adds no entry there.
        if (callFunc != null)
        {
            callbackFuncQueue.Enqueue(new CallbackFuncBase(n_Type, callFunc));
        }
    }

    // 전송큐에 프로토콜 있으면 그 중 첫번 째 걸 실제로 전송
    public void SendFirstPacketInProtocolQueue()
    {
        // _bNetworkIng = true; 될 때는 서버에 대기 상태로 돌입, 즉 한 번에 한 번만 요청
        // 네트워크 파츠 중 _bNetworkIng 응답 받고나서 _bNetworkIng = false; 시키는 과정을 진행하도록 되어 있음!!
        if(_bNetworkIng)
        {
            // While a request is outstanding nothing is sent; the queued packet stays and is sent
            // by CallBack_Result after the current response succeeds.
            Debug.LogWarning(">>>>>>>>>> Waiting Prev Network Protocol.......");
            return;
        }
        // An empty queue does nothing. The packet is dequeued before it is handed to
        // Protocol_Send, so it is no longer in the queue once sent.
        if (protocolQueue.Count > 0) {
            RequestPacketDataBase packet = protocolQueue.Dequeue();
            Protocol_Send(packet.networkType, packet.param, packet.cauidBase);
        }
    }

    /// <summary>
    /// Sets introCurIdx to -1, drops every queued request and callback, then reserves the
    /// data-initialize request and sends it. Its response handler quits the application.
    /// </summary>
    public void OnClickCauidReset()
    {
        introCurIdx = -1;
        protocolQueue.Clear();
        callbackFuncQueue.Clear();
        Protocol_test_data_initialize();
        instance.SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// Advances intro progress only while the intro canvas is active; after it hides, the
    /// IntroCurUpdate calls made by later responses, such as user episode or daily quest, return at
    /// once.
    /// </summary>
    public void IntroCurUpdate(string infoStr = "")
    {
        if (_goIntroCvs.activeSelf == false) return;
        // An empty info string falls back to localized text 78.
        if (infoStr.Equals(string.Empty)) infoStr = MNSpecData.instance.GetText(78);
        introCurIdx++;
        // Progress is the number of ticks over the number of startup requests queued. Example:
        // introCurIdx 9 of introMaxIdx 18 gives 0.5. Float division by an introMaxIdx of 0 gives
        // infinity or NaN, not an exception.
        _progressBarObj.Value = (float)introCurIdx / (float)introMaxIdx;
        _txtExplain.text = infoStr;
        _sb.Remove(0, _sb.Length);
        // Math.Round uses its default to-even rounding on the percent, so 0.125 shows as 12% and
        // 0.5 as 50%.
        _sb.AppendFormat("{0}%", System.Math.Round(_progressBarObj.Value * 100.0f));
        _txtPercent.text = _sb.ToString();
        // Once the tick count reaches the total, hiding the intro canvas is scheduled with a delay
        // argument of 1.
        if (introCurIdx >= introMaxIdx)
        {
			Util.CallFuncAfterTime(1.0f, delegate { _goIntroCvs.SetActive(false); });
        }
    }

    #region 1.확인, 세팅 프로토콜 Request/Response
    // #version 버전확인
    public void Protocol_check_version_Req()
    {
        // Only the status text depends on the country code; the request sent is the same for every
        // country.
        if (NetworkEntityData.ContryCode.Equals("KR"))
        {
            _txtExplain.text = "버전 체크중";
        }
        else
        {
            _txtExplain.text = "CHECKING VERSION";
        }
        JSONObject param = new JSONObject();
        param.AddField("device_os", NetworkEntityData.UserDeviceOS);
        _sb.Remove(0, _sb.Length);
        // The dots are removed from the bundle version to form an integer-like string. Example:
        // 1.2.3 becomes 123, which Protocol_check_version_Res parses and compares with the
        // server's number.
        var arrayVersion = BundleVersion.bundleversion.Split('.');
        for (int i = 0; i < arrayVersion.Length; i++)
        {
            _sb.Append(arrayVersion[i]);
        }
        NetworkEntityData.GameVersion = _sb.ToString();
        // The notice request later sends the same digits as its version.
        NetworkEntityData.NoticeVersion = NetworkEntityData.GameVersion;
        param.AddField("version", NetworkEntityData.GameVersion);

		// Sent directly with cauidBase false and tokenReq false; no token is held yet, because
		// token_key is only assigned from the auth response.
		Protocol_Send(NetWork_Type.check_version, param, false, false);
    }

    void Protocol_check_version_Res(string trimmedStr)
    {
		PacketDataCheckVersion packetDataCheckVersion = JsonUtility.FromJson<PacketDataCheckVersion>(trimmedStr);
        // Both versions are parsed with Convert.ToInt32, which throws on text that is not numeric.
        // A server number greater than the client's hides the intro and opens the UPDATE alert,
        // which ends the chain; an equal or lower one continues to authentication.
        int versionByServer = Convert.ToInt32(packetDataCheckVersion.result.version);
        int versionByClient = Convert.ToInt32(NetworkEntityData.GameVersion);
		// The server's localized version is stored before branching, so
		// RequestAndSendInitProtocols can compare it with the cached version.
		MNUserData.instance.localized = packetDataCheckVersion.localized;

        if (versionByServer > versionByClient)
        {
            _goIntroCvs.SetActive(false);
			Debug.LogWarning("=== 새로운 업데이트가 존재함");
            PopupServerAlert.eAlertType = eServerAlertType.UPDATE;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
        }
        else
        {
			Debug.LogWarning("=== 버전 일치 인증 프로세스 시작");
            Protocol_check_auth_Req();
        }
    }

    // #auth 사용자 인증
    // verify_type == "Google" || verify_id == ""
    public void Protocol_check_auth_Req()
    {
        JSONObject param = new JSONObject();

        // PlayerPrefEx returns the stored cauid; 0 is treated in this method as no stored account.
        int cauid = PlayerPrefEx.getInt("cauid");

        int type = (cauid != 0) ? 1020 : 1001;

        // With the platform login passed the request uses type 1010 and sends verify_type Google
        // and the social user id as verify_id; otherwise it uses type 1001 and sends neither
        // verify field.
        if (NORNEVOPlatformService.instance.bLoginPass)
		{
            type = 1010;
            param.AddField("verify_type", "Google");
            param.AddField("verify_id", Social.localUser.id);
        }
		else
		{
            type = 1001;
        }

        param.AddField("type", type);
        // ca_uid is sent only when it is nonzero, so a first install, or one reset by
        // Protocol_test_data_initialize, authenticates without it.
        if (cauid != 0) {
            param.AddField("ca_uid", cauid);
        }
        // The device id is copied into MNUserData before sending, so later code reads the same
        // value that was sent.
        MNUserData.instance.device_id = NetworkEntityData.UserDeviceID;

        param.AddField("device_id", MNUserData.instance.device_id);
		Debug.LogWarning(string.Format("MNUserData.instance.device_id:{0}", MNUserData.instance.device_id));
        param.AddField("device_os", NetworkEntityData.UserDeviceOS);
        param.AddField("version", NetworkEntityData.GameVersion);
        param.AddField("ad_id", NetworkEntityData.AdvertisingID);
        // 별도의 기회에서 Appsflyer 연동 준비
        param.AddField("mat_id", "");
		// 국가 코드 넣기
		if (!NetworkEntityData.ContryCode.Equals(string.Empty))
		{
			param.AddField("country", NetworkEntityData.ContryCode);
		}
		else
		{
			// An empty country code is sent as the literal unknown.
			param.AddField("country", "unknown");
		}
        // Sent directly without a token, like the version check.
        Protocol_Send(NetWork_Type.check_auth, param, false, false);
    }

    void Protocol_check_auth_Res(string trimmedStr)
    {
        // The returned cauid and auth_key are both kept in MNUserData and persisted in
        // PlayerPrefEx, so the next launch can send the cauid and requests that read the cauid
        // from PlayerPrefEx see the same account.
        PacketDataCheckAuth packetDataCheckAuth = JsonUtility.FromJson<PacketDataCheckAuth>(trimmedStr);
        MNUserData.instance.cauid = packetDataCheckAuth.result.ca_uid;
        PlayerPrefEx.setInt("cauid", MNUserData.instance.cauid);

        MNUserData.instance.auth_key = packetDataCheckAuth.result.auth_key;
        PlayerPrefEx.setString("auth_key", MNUserData.instance.auth_key);
        // token_key is kept only in memory; Protocol_Send attaches it to each later request whose
        // tokenReq is true.
        MNUserData.instance.token_key = packetDataCheckAuth.result.token_key;
        MNUserData.instance.verify_id = packetDataCheckAuth.result.verify_id;
        MNUserData.instance.exist = packetDataCheckAuth.result.exist;

        MNUserData.instance.staff = packetDataCheckAuth.result.staff;

		MNUserData.instance.tutorial_step = packetDataCheckAuth.result.tutorial_step;
        Debug.LogWarning("========= 최초 tutorial_step : " + MNUserData.instance.tutorial_step);

		// A language chosen through OnClickLangEdit before this response replaces the country the
		// server returns.
		if (_lang == string.Empty)
		{
			MNUserData.instance.country = packetDataCheckAuth.result.country;
		}
		else
		{
			MNUserData.instance.country = _lang;
		}

		// The registration event fires only for tutorial steps 1 to 3; step 0 and steps 4 and
		// above skip it.
		if (MNUserData.instance.tutorial_step != 0 && MNUserData.instance.tutorial_step < 4) MNFirebase.instance.FirstTimeUserExperiece_SendEvent("01. Player Registered");

        // The startup batch is queued only now, once cauid and token_key are set, because those
        // requests send them.
        RequestAndSendInitProtocols();

    }

    // #notice 유저 전용 공지
    public void Protocol_check_notice_Req()
    {
        // Sent directly rather than reserved: if another request is in flight, Protocol_Send logs
        // and returns, and nothing is kept for later.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("version", NetworkEntityData.NoticeVersion);
        param.AddField("language", NetworkEntityData.ContryCode);
        Protocol_Send(NetWork_Type.check_notice, param);
    }

    void Protocol_check_notice_Res(string trimmedStr)
    {
        PacketDataNotice packetDataNotice = JsonUtility.FromJson<PacketDataNotice>(trimmedStr);
        Debug.LogWarning("_noticeData : " + packetDataNotice.result.text);
        // Sets the static notice text on PopupNotice, then opens that popup's canvas.
        PopupNotice._noticeData = packetDataNotice.result.text;
		MNUI.instance.OnActiveCanvas(eCanavs.PopupNotice);
    }
    #endregion

    #region 2.유저 컨텐츠 프로토콜 Request/Response
    // #message/list 쪽지 목록
    public void Protocol_message_list_Req(Action onCallEnd = null)
    {
        // With cauidBase true, Protocol_Send ignores the null param and builds params from the
        // stored cauid and token.
        ReserveProtocol(NetWork_Type.message_list, null, true, onCallEnd);
    }
    void Protocol_message_list_Res(string trimmedStr)
    {
        // The list is cleared first, so the response replaces the messages instead of appending.
        MNSpecData.instance._specMessageInfoList.Clear();
		PacketDataMessageList data = JsonUtility.FromJson<PacketDataMessageList>(trimmedStr);
        for (int i=0; i < data.result.Count; i++) {
            PacketDataMessageListItem item = data.result[i];
            MessageInfo info = new MessageInfo();
            info.SetData(item);
            MNSpecData.instance._specMessageInfoList.Add(info);
        }
    }

    // #message/receive 쪽지 수신
    public void Protocol_message_receive_Req(int mid, int itemType, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("mid", mid);
        // Receiving a box sets bExceptBoxOpen, which makes CommonGoods skip its gain effects for
        // the next successful response; ClearGoodsPos resets the flag at the end of that
        // CommonGoods call.
        if (((eShopItmType)itemType).Equals(eShopItmType.Box)) bExceptBoxOpen = true;
        ReserveProtocol(NetWork_Type.message_receive, param, false, onCallEnd);
    }
    void Protocol_message_receive_Res(string trimmedStr)
    {
        PacketDataMessageReceive data = JsonUtility.FromJson<PacketDataMessageReceive>(trimmedStr);
        // These absolute values are written after CommonGoods has already run for this response,
        // so they overwrite whatever it set.
        MNSpecData.instance._refreshProductInfo.SetData(data.result);
        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;
        
        // Existing and new cards both go through the single-card SetUserCard, which updates or
        // inserts each card in the card dictionary.
        for (int i = 0; i < data.result.add_card.exist_card.Count; i++)
        {
            SetUserCard(data.result.add_card.exist_card[i]);
        }
        for (int i = 0; i < data.result.add_card.new_card.Count; i++)
        {
            SetUserCard(data.result.add_card.new_card[i]);
        }
    }

	// #game/start_data 유저 시작 데이터
	public void Protocol_user_start_data_Req()
	{
        ReserveProtocol(NetWork_Type.user_start_data, null, true);
	}
	void Protocol_user_start_data_Res(string trimmedStr)
	{
		PacketDataUserStartData data = JsonUtility.FromJson<PacketDataUserStartData>(trimmedStr);
		PacketDataUserStartDataResult result = data.result;

        // Spreads the start data into daily info, reward box slots, decks and episodes.
        // SetUserRewardBox looks up box specs, which the earlier spec_reward_box response supplies
        // in the startup order.
        MNUserData.instance.ReplaceDate(result);
        SetUserDailyInfo(result.daily_info);
        SetUserRewardBox(result.user_slot_box);
        SetUserDeck(result.user_deck);
		SetUserEpisode(result.episode_info);

        IntroCurUpdate();
	}

	// #game/user_card 유저 카드 데이터
	public void Protocol_user_card_Req()
	{
        ReserveProtocol(NetWork_Type.user_card, null, true);
	}
	void Protocol_user_card_Res(string trimmedStr)
	{
		PacketDataUserCardData data = JsonUtility.FromJson<PacketDataUserCardData>(trimmedStr);
		
		// The list overload of SetUserCard replaces the whole card list.
		SetUserCard(data.result);

        IntroCurUpdate();
	}

	// #game/user_stage 유저 스테이지 데이터
	public void Protocol_user_stage_Req()
	{
        ReserveProtocol(NetWork_Type.user_stage, null, true);
	}
	void Protocol_user_stage_Res(string trimmedStr)
	{
		PacketDataUserStageData data = JsonUtility.FromJson<PacketDataUserStageData>(trimmedStr);
		
		SetUserStage(data.result);

        IntroCurUpdate(MNSpecData.instance.GetText(79));
	}

	// #user/episode 유저 에피소드 상세 정보
	public void Protocol_user_episode_Req()
	{
		// Reads the cauid from PlayerPrefEx instead of MNUserData; the auth response writes both,
		// so they agree after login. The episode number comes from CvsStage's current view.
		JSONObject param = new JSONObject();
		int cauid = PlayerPrefEx.getInt("cauid");
		param.AddField("ca_uid", cauid);
		param.AddField("episode", CvsStage.currentViewEpisode);
		ReserveProtocol(NetWork_Type.user_episode, param);
	}
	void Protocol_user_episode_Res(string trimmedStr)
	{
		PacketDataUserEpisode data = JsonUtility.FromJson<PacketDataUserEpisode>(trimmedStr);
		
		// Updates or inserts the single episode entry that matches episode and mode.
		SetUserEpisodeItem(data.result);

		IntroCurUpdate();
	}

    // #game/test_data_initialize 뒤끝 초기화 
    public void Protocol_test_data_initialize()
    {
        // A stored cauid of -1 skips the request entirely, and the stored value is then left as it
        // is.
        int cauid = PlayerPrefEx.getInt("cauid");
        if (cauid == -1) return;
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", cauid);
        // After reserving, the stored cauid is set to 0, so the next auth request goes out without
        // ca_uid.
        ReserveProtocol(NetWork_Type.test_data_initialize, param);

        // 로비 진입 시 개인 캐쉬 번호 지우고 로그인한 계정 개인 캐쉬로 부여하기
        PlayerPrefEx.setInt("cauid", 0);
    }
    /// <summary>
    /// Overload of the initialize name taking the response text; CallBack_Result returns right
    /// after calling it, so no callback runs and no next request is sent before the application
    /// quits.
    /// </summary>
    void Protocol_test_data_initialize(string trimmedStr)
    {
        Application.Quit();
    }

    // #user/set_profile_img 사용자 프로필 등록
    public void Protocol_user_set_profile_img_Req(int profileIdx)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("profile_img", profileIdx);
        // CallBack_Result has no case for this type, so its response only runs the shared updates
        // and then the queue step.
        ReserveProtocol(NetWork_Type.user_set_profile_img, param);
    }

    // #user/set_nickname 유저 닉네임 첫 등록
    public void Protocol_user_set_nickname_Req(string nickname, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("nickname", nickname);
        ReserveProtocol(NetWork_Type.user_set_nickname, param, false, onCallEnd);
    }
    void Protocol_user_set_nickname_Res(string trimmedStr)
    {
        PacketDataUserNickname data = JsonUtility.FromJson<PacketDataUserNickname>(trimmedStr);
        MNUserData.instance.nickname = data.result.nickname;
        // Counts nickname changes locally after the server confirms the new name.
        MNLocalData.instance.setNicknameCount += 1;
    }
    #endregion

    #region Arena
    // #arena/match_count_log 아레나 로그
    public void Protocol_arena_match_count_log_Req(Action onCallEnd = null)
    {
        // No case exists for this type in CallBack_Result, so only the shared updates and the
        // optional callback run on its response.
        ReserveProtocol(NetWork_Type.arena_match_count_log, null, true, onCallEnd);
    }

    // #arena/info 아레나 정보(점수,순위)
    public void Protocol_arena_info_Req(Action onCallEnd = null)
    {
        ReserveProtocol(NetWork_Type.arena_info, null, true, onCallEnd);
    }
    void Protocol_arena_info_Res(string trimmedStr)
    {
        PacketDataArenaInfo data = JsonUtility.FromJson<PacketDataArenaInfo>(trimmedStr);
        // Stores the league reset and next times and the current league score from the response.
        MNUserData.instance._arenaResetTime = data.result.league_expire_time;
        MNUserData.instance._arenaNextTime = data.result.league_next_time;
		MNUserData.instance.pvpScore = data.result.my_league_score;
        IntroCurUpdate();
    }

    // #game/set_arena_enter 아레나 진형 입장
	public void Protocol_arena_enter_Req(Action onCallEnd = null, int myScore = -1, int toScore = -1)
    {
        // my_score and to_score default to -1 when the caller omits them.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("my_score", myScore);
        param.AddField("to_score", toScore);
        // ai is 1 in AI arena mode and 0 otherwise.
        param.AddField("ai", MNUserData.instance._eArenaMode == eArenaMode.AI ? 1 : 0);
		// A pending match time of zero or less is raised to 1 before sending, and the field is set
		// to -1 afterwards so the value is used once. Example: 0 sends standby_time 1, and a
		// fractional value is truncated by the int cast.
		if (MNPhoton.instance._serverSendMatchTimeTemp <= 0) MNPhoton.instance._serverSendMatchTimeTemp = 1;
		param.AddField("standby_time", (int)MNPhoton.instance._serverSendMatchTimeTemp);
		MNPhoton.instance._serverSendMatchTimeTemp = -1;
        ReserveProtocol(NetWork_Type.arena_enter, param, false, onCallEnd);
    }
    void Protocol_arena_enter_Res(string trimmedStr)
    {
        PacketDataArenaEnter data = JsonUtility.FromJson<PacketDataArenaEnter>(trimmedStr);
		// The previous score is saved in pvpScoreTemp before the new one replaces it;
		// Protocol_arena_set_score_Req sends that saved value as my_score.
		MNUserData.instance.pvpScoreTemp = MNUserData.instance.pvpScore;
        MNUserData.instance.pvpScore = data.result.my_league_score;
    }

    // #game/arena_set_score 아레나 점수 갱신
    public void Protocol_arena_set_score_Req(int toCauid, int arena_result, bool draws, bool disconnect_id, Action onCallEnd = null)
	{
		// An opponent id of 0 is replaced with _aiEnemyIdx.
		if (toCauid == 0) toCauid = MNUserData.instance._aiEnemyIdx;
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("to_ca_uid", toCauid);
        param.AddField("to_score", MNUserData.instance._enemyScore);
        param.AddField("my_score", MNUserData.instance.pvpScoreTemp);
        param.AddField("disconnect_id", disconnect_id ? 1 : 0);

        // A draw sends 0 for both results. Otherwise to_result is 0 only when arena_result is 1:
        // arena_result 1 sends 1 and 0, arena_result 0 sends 0 and 1, and any other value such as
        // 2 sends 2 and 1.
        if (draws)
        {
            param.AddField("my_result", 0);
            param.AddField("to_result", 0);
        }
        else
        { 
            param.AddField("my_result", arena_result);
            param.AddField("to_result", (arena_result == 1 ? 0 : 1));
        }

        ReserveProtocol(NetWork_Type.arena_set_score, param, false, onCallEnd);
    }
    void Protocol_arena_set_score_Res(string trimmedStr)
    {
        PacketDataArenaSetScore data = JsonUtility.FromJson<PacketDataArenaSetScore>(trimmedStr);
        MNUserData.instance.pvpScore = data.result.my_league_score;

        // The score values from the response are handed to MNPhoton.instance.CallBackResult after
        // the league score is stored.
        MNPhoton.instance.CallBackResult(
          data.result.my_score
        , data.result.to_score
        , data.result.to_league_score
        );
    }

    // #arena/get_rank_hof_arena 아레나 순위 정보
    public void Protocol_arena_get_rank_hof_Req(Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        ReserveProtocol(NetWork_Type.arena_get_rank_hof, param, false, onCallEnd);
    }
    void Protocol_arena_get_rank_hof_Res(string trimmedStr)
    {
        PacketDataArenaGetRank data = JsonUtility.FromJson<PacketDataArenaGetRank>(trimmedStr);
        // The whole parsed packet is passed to MNSpecData, which stores the rank data.
        MNSpecData.instance.PushArenaRankInfo(data);
    }
    #endregion

    #region 튜토리얼

    // #game/set_tutorial 유저의 튜토리얼 스탭 정보
	public void Protocol_game_set_tutorial_Req(Action onCallEnd = null)
	{
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        // Sends the current local step and the tutorial play time truncated to an int.
        param.AddField("tutorial_step", MNUserData.instance.tutorial_step);
        param.AddField("play_time", (int)MNTutorial.instance.playTime);
        ReserveProtocol(NetWork_Type.game_set_tutorial, param, false, onCallEnd);
	}
    void Protocol_game_set_tutorial_Res(string trimmedStr)
    {
        PacketDataGameSetTutorial data = JsonUtility.FromJson<PacketDataGameSetTutorial>(trimmedStr);
        // The step the server returns replaces the local one, which IncreaseTutorialStep had
        // raised before the request.
        MNUserData.instance.tutorial_step = data.result.tutorial_step;
    }

	void Protocol_game_set_tutorial_arena_Res(string trimmedStr)
	{
		PacketDataGameSetTutorial data = JsonUtility.FromJson<PacketDataGameSetTutorial>(trimmedStr);
		// Only the arena tutorial step is taken from the shared tutorial packet type.
		MNUserData.instance.tutorial_step_arena = data.result.tutorial_step_arena;
	}

    public void Protocol_game_set_tutorial_arena_Req(Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        // Sends the locally held arena tutorial step; the response writes back the server's value.
        param.AddField("tutorial_step_arena", MNUserData.instance.tutorial_step_arena);
        ReserveProtocol(NetWork_Type.game_set_tutorial_arena, param, false, onCallEnd);
    }
    #endregion

    #region 4.게임 컨텐츠 프로토콜 Request/Response
    // #game/stage_start 게임스타지 시작
    public void Protocol_game_stage_start_Req(int stageIndex)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        // Sends the stage index under the key Index, together with the currently selected
        // deck_idx.
        param.AddField("Index", stageIndex);
        param.AddField("deck_idx", MNUserData.instance.deck_idx);

        ReserveProtocol(NetWork_Type.game_stage_start, param);
    }
    void Protocol_game_stage_start_Res(string trimmedStr)
    {
        PacketDataGameStageStart data = JsonUtility.FromJson<PacketDataGameStageStart>(trimmedStr);
        
        // SetEnergy also restarts the energy timer from the returned process time.
        SetEnergy(data.result.energy);
        // lastStageResult is cleared on start and set again from the first star result at stage
        // end.
        MNUserData.instance.lastStageResult = 0;
        MNUserData.instance.energyStartTime = data.result.startTime;

        // Closes the popups, shows the battle canvas and loads the Stage scene.
        MNUI.instance.AllPopLayer();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle);
        MNScene.instance.LoadScene("Stage");
    }

    // #game/stage_end 스테이지 종료
    public void Protocol_game_stage_end_Req(int stageResult, int baseHpHalf, int time)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        // stage_result is a JSON array of three strings in the order result, base HP half, time;
        // the continue and challenge round-end requests use the same layout.
        JSONObject arr = new JSONObject();
        arr.Add(stageResult.ToString());
        arr.Add(baseHpHalf.ToString());
        arr.Add(time.ToString());
        param.AddField("stage_result", arr);

        // The country code is also sent as the language.
        param.AddField("language", NetworkEntityData.ContryCode);

        ReserveProtocol(NetWork_Type.game_stage_end, param);
    }
    
    void Protocol_game_stage_end_Res(string trimmedStr)
    {
        // Marks the stage canvas for after-stage handling and zeros the reward deltas before the
        // response values are applied.
        CvsStage.isAfterStageEnd = true;
        MNUserData.instance.add_jewel = 0;
        MNUserData.instance.add_exp = 0;
        MNUserData.instance.add_energy = 0;

        PacketDataGameStageEnd data = JsonUtility.FromJson<PacketDataGameStageEnd>(trimmedStr);
        MNUserData.instance.add_slot = data.result.add_slot;
        MNUserData.instance.first_allclear = data.result.first_allclear;

        // Reward box slots and their timers are refreshed from the response.
        SetUserRewardBox(data.result.user_slot_box);
        
        // A first reward is written only when positive, and only for a stage already in the user
        // stage dictionary.
        if (data.result.first_reward > 0)
        {
            SetFirstRewardInUserStage(data.result.Index, data.result.first_reward);
        }

        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.energy.add_energy;
        MNUserData.instance.gold = data.result.gold;

        // last_stage changes only when the response value is positive, so 0 keeps the stored
        // value.
        if (data.result.last_stage > 0)
        {
            MNUserData.instance.last_stage = data.result.last_stage;
        }

        // The stored record for the stage just played is read before the response changes it, so
        // the old clear flag can be compared with the new one.
        UserStage todayUserStage = MNUserData.instance.GetUserStageInfo(MNUserData.instance.GetStageData().index);

        MNUserData.instance.lastPlayedLevel = data.result.Index;

		// The top-bar effect index is zero-based: add_slot 3 sets effectShowingIndex 2, and
		// add_slot 0 leaves it unchanged.
		if(data.result.add_slot > 0)
			{CvsTopBar.effectShowingIndex = data.result.add_slot - 1;}
		
        // newClearedLevel is set only when the stage goes from not cleared to cleared; any other
        // outcome, including replaying a cleared stage, sets it to 0.
        if (todayUserStage.clear == 0 && data.result.clear == 1)
        {
            CvsStage.newClearedLevel = data.result.Index;
        }
        else
        {
            CvsStage.newClearedLevel = 0;
        }
			
		// Once the flag is 1 it is not lowered by a later failed run.
		if (todayUserStage.clear != 1) {
            todayUserStage.clear = data.result.clear;
		}

		// Stars are merged by position and only fill a star still at 0, so an earned star stays.
		// Example: stored 1,0,0 with response 0,1,1 becomes 1,1,1; entries past the third are
		// ignored.
		for(int i = 0; i < data.result.star_result.Count; i++)
		{
			if(i == 0 && todayUserStage != null && todayUserStage.star_1 == 0) {
                todayUserStage.star_1 = int.Parse(data.result.star_result[i]);
            }
			if(i == 1 && todayUserStage != null && todayUserStage.star_2 == 0) {
                todayUserStage.star_2 = int.Parse(data.result.star_result[i]);
            }
			if(i == 2 && todayUserStage != null && todayUserStage.star_3 == 0) {
                todayUserStage.star_3 = int.Parse(data.result.star_result[i]);
            }
		}

		// The first star entry becomes lastStageResult; this indexing needs star_result to hold at
		// least one element.
		MNUserData.instance.lastStageResult = int.Parse(data.result.star_result[0]);

        // Writes the merged record back through MNUserData.
        MNUserData.instance.SetUserStageInfo(todayUserStage);

        // Level, experience and the level-up flag come from check_level, and energy and its timer
        // from energy.
        SetLevel(data.result.check_level);
        SetEnergy(data.result.energy);

        // Cards gained from the stage are updated or inserted one at a time.
        for (int i = 0; i < data.result.add_card.exist_card.Count; i++)
        {
            SetUserCard(data.result.add_card.exist_card[i]);
        }
        for (int i = 0; i < data.result.add_card.new_card.Count; i++)
        {
            SetUserCard(data.result.add_card.new_card[i]);
        }

        // 이앱에피소드 
        if (data.result.episode_info != null)
        {
            // episode_info is optional and applied only when present.
            SetUserEpisodeItem(data.result.episode_info);
        }

        // Finishing tutorial stage 1 at step 0, or tutorial stage 2 at step 2, stops the tutorial
        // timer, raises the step and reports it, and the return to the stage canvas waits for that
        // report's callback. Any other case sets bDQAllReport and returns at once.
        if (MNUserData.instance.GetStageData().index == GlobalNew.TUTORIAL_STAGE_1_IDX && MNUserData.instance.tutorial_step == 0)
        {
            MNTutorial.instance.timerOn = false;
            MNUserData.instance.IncreaseTutorialStep();

            instance.Protocol_game_set_tutorial_Req(MoveToCvsStage);
            // Sending from inside a handler works because CallBack_Result clears _bNetworkIng
            // before dispatching; its own SendFirstPacketInProtocolQueue afterwards finds this
            // request in flight and waits.
            instance.SendFirstPacketInProtocolQueue();
            Debug.Log("111111111111스테이지 튜토리얼 완료");
        }
        else if (MNUserData.instance.GetStageData().index == GlobalNew.TUTORIAL_STAGE_2_IDX && MNUserData.instance.tutorial_step == 2)
        {
            MNTutorial.instance.timerOn = false;
            MNUserData.instance.IncreaseTutorialStep();

            instance.Protocol_game_set_tutorial_Req(MoveToCvsStage);
            instance.SendFirstPacketInProtocolQueue();
            Debug.Log("22222222222222222스테이지 튜토리얼 완료");
        }
        else
        {
                // Any other stage end sets bDQAllReport before returning to the stage canvas.
                MNUserData.instance.bDQAllReport = true;
            MoveToCvsStage();
        }
    }

	/// <summary>
	/// Returns from battle to the adventure stage list: hides the battle canvas, sets the Adventure
	/// game type, shows the stage canvas and loads the Lobby scene.
	/// </summary>
	private void MoveToCvsStage()
	{
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, false);
		MNUserData.instance.InGameType = eInGameType.Adventure;
		MNUI.instance.OnActiveCanvas(eCanavs.CvsStage);
		MNScene.instance.LoadScene("Lobby");
	}

    /// <summary>
    /// Same return as MoveToCvsStage but for challenge mode: Challenge game type and the challenge
    /// canvas.
    /// </summary>
    private void MoveToCvsChallenge()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, false);
        MNUserData.instance.InGameType = eInGameType.Challenge;
        MNUI.instance.OnActiveCanvas(eCanavs.CvsChallenge);
        MNScene.instance.LoadScene("Lobby");
    }

	// #game/check_enegy 유저 에너지 체크
	public void Protocol_game_check_energy_Req()
	{
        // With cauidBase true and a null param, only ca_uid and the token are sent.
        ReserveProtocol(NetWork_Type.game_check_energy, null, true);
	}
	void Protocol_game_check_energy_Res(string trimmedStr)
	{
		PacketDataGameCheckEnergy data = JsonUtility.FromJson<PacketDataGameCheckEnergy>(trimmedStr);

		// Updates energy and restarts the energy timer.
		SetEnergy(data.result.energy);
	}

    // #game/set_deck 덱구성저장
    public void Protocol_user_set_deck_Req(List<int> deckList, int deckIdx, int generalIdx, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
		// deck_idx and the slot values are sent as strings while general_idx is sent as a number.
		param.AddField("deck_idx", deckIdx.ToString());
        param.AddField("general_idx", generalIdx);
		param.AddField("skill_idx", "34");
        // Slots without a card are padded with "0". Example: a list of three cards fills slot_1 to
        // slot_3 and sends "0" for slot_4 and slot_5; entries past the fifth are not sent.
        param.AddField("slot_1", deckList.Count < 1 ? "0" : deckList[0].ToString());
        param.AddField("slot_2", deckList.Count < 2 ? "0" : deckList[1].ToString());
        param.AddField("slot_3", deckList.Count < 3 ? "0" : deckList[2].ToString());
        param.AddField("slot_4", deckList.Count < 4 ? "0" : deckList[3].ToString());
        param.AddField("slot_5", deckList.Count < 5 ? "0" : deckList[4].ToString());
        ReserveProtocol(NetWork_Type.user_set_deck, param, false, onCallEnd);
    }
    void Protocol_user_set_deck_Res(string trimmedStr)
    {
        PacketDataUserSetDeck data = JsonUtility.FromJson<PacketDataUserSetDeck>(trimmedStr);
		// SetUserDeckItem uses the returned deck_idx as an index into the stored deck list.
		SetUserDeckItem(data.result);
    }

    // #game/card_levelUp 카드 레벨 업
    public void Protocol_game_card_levelUp_Req(UserCardData userCardData, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        // Only the card index goes to the server; the new level comes back in the response.
        param.AddField("Index", userCardData.card_idx);
        ReserveProtocol(NetWork_Type.game_card_levelUp, param, false, onCallEnd);
    }
    void Protocol_game_card_levelUp_Res(string trimmedStr)
    {
        PacketDataGameCardLevelUp data = JsonUtility.FromJson<PacketDataGameCardLevelUp>(trimmedStr);

        // SetUserCard returns the card it updated or inserted, and that card is passed straight to
        // the card info popup.
        PopupCardInfo.instance.RefreshCardInfo(SetUserCard(data.result.card_info));
    }
    #endregion

    #region 5.게이지수집 프로토콜 Request/Response
    // #spec/stage 게임 스테이지 정보
    public void Protocol_spec_stage_Req()
    {
        ReserveProtocol(NetWork_Type.spec_stage, null, true);
    }
    void Protocol_spec_stage_Res(string trimmedStr)
    {
        // The list is cleared but entries already in _stageDataDic are not added again, so the
        // dictionary check below decides what the list receives.
        MNSpecData.instance._stageDataList.Clear();
        PacketDataSpecStage data = JsonUtility.FromJson<PacketDataSpecStage>(trimmedStr);
        for (int i = 0; i < data.result.Count; i++)
        {
            Stage stageData = new Stage();
            PacketDataSpecStageItem item = data.result[i];
            stageData.ReplaceData(item);
            // Stage entries with index 0 are dropped, and an index already in the dictionary is
            // skipped for both collections, so the first occurrence wins.
            if (!stageData.index.Equals(0))
            {
                if (!MNSpecData.instance._stageDataDic.ContainsKey(stageData.index))
                {
                    MNSpecData.instance._stageDataDic.Add(stageData.index, stageData);
                    MNSpecData.instance._stageDataList.Add(stageData);
                }
            }
        }
        // Advances intro progress with localized text 80.
        IntroCurUpdate(MNSpecData.instance.GetText(80));
    }

    // #spec/arena_counter 아레나 사용 개수
    public void Protocol_spec_arena_counter_Req(Action onCallEnd = null)
    {
        ReserveProtocol(NetWork_Type.spec_arena_counter, null, true, onCallEnd);
    }
    void Protocol_spec_arena_counter_Res(string trimmedStr)
    {
        PacketDataSpecArenaCounter data = JsonUtility.FromJson<PacketDataSpecArenaCounter>(trimmedStr);
        MNSpecData.instance._specArenaCounterList = data.result;
        // The new counter list is stored first, then ReplaceArenaCounterData works from it.
        MNSpecData.instance.ReplaceArenaCounterData();

        IntroCurUpdate();
    }

    // #spec/arena_ai 아레나 AI 정보
    public void Protocol_spec_arena_ai_Req(Action onCallEnd = null)
    {
        ReserveProtocol(NetWork_Type.spec_arena_ai, null, true, onCallEnd);
    }
    void Protocol_spec_arena_ai_Res(string trimmedStr)
    {
        PacketDataSpecArenaAI data = JsonUtility.FromJson<PacketDataSpecArenaAI>(trimmedStr);
        // The AI list from the response replaces the stored one as a whole.
        MNSpecData.instance._specArenaAIList = data.result;

        IntroCurUpdate();
    }

    // #spec/arena_match 아레나 AI 매치 정보
    public void Protocol_spec_arena_match_Req(Action onCallEnd = null)
    {
        ReserveProtocol(NetWork_Type.spec_arena_match, null, true, onCallEnd);
    }
    void Protocol_spec_arena_match_Res(string trimmedStr)
    {
        PacketDataSpecArenaMatch data = JsonUtility.FromJson<PacketDataSpecArenaMatch>(trimmedStr);
        // Replaces the stored arena match list; in the startup batch this is the response whose
        // callback finishes startup.
        MNSpecData.instance._specArenaMatchList = data.result;

        IntroCurUpdate();
    }

    // #spec/card 게임 카드 정보
    public void Protocol_spec_card_Req()
    {
        ReserveProtocol(NetWork_Type.spec_card, null, true);
    }
    void Protocol_spec_card_Res(string trimmedStr)
    {
        // Clears the card spec list, fills it from the response, then PushCardDataDic builds the
        // lookup from it.
        MNSpecData.instance._cardDataList.Clear();
        PacketDataSpecCard data = JsonUtility.FromJson<PacketDataSpecCard>(trimmedStr);
        for (int i = 0; i < data.result.Count; i++)
        {
            CardBasic cardData = new CardBasic();
            PacketDataSpecCardItem item = data.result[i];
            cardData.ReplaceData(item);
            MNSpecData.instance._cardDataList.Add(cardData);
        }
        
		// The dictionary is built only after the whole list is filled.
		MNSpecData.instance.PushCardDataDic();

        IntroCurUpdate();
    }

    // #spec/shop 게임 상점 정보
    public void Protocol_spec_shop_Req(Action onCallEnd = null)
    {
        ReserveProtocol(NetWork_Type.spec_shop, null, true, onCallEnd);
    }
    void Protocol_spec_shop_Res(string trimmedStr)
    {
        // Rebuilds the shop from three groups in order: default, card, box. All three go into the
        // same _shopInfoList, and this handler does not advance the intro progress.
        PacketDataShop data = JsonUtility.FromJson<PacketDataShop>(trimmedStr);
        MNSpecData.instance._shopInfoList.Clear();
        MNSpecData.instance._adsPdtCntDic.Clear();
        for (int i = 0; i < data.result.shop_default.Count; i++)
        {
            ShopInfo info = new ShopInfo();
            PacketDataShopItem item = data.result.shop_default[i];
            // A product with a positive MaxCnt records its limit by Idx; Dictionary.Add throws
            // ArgumentException if the same Idx appears twice, including across the three groups.
            if (item.MaxCnt > 0) {
                MNSpecData.instance._adsPdtCntDic.Add(item.Idx, item.MaxCnt);
            }

            // Jewel products from the default group also record their Name in the in-app product
            // name list.
            if(((eShopItmType)item.ItemType).Equals(eShopItmType.Jewel))
            { 
                MNSpecData.instance._inappPdtNameList.Add(item.Name);
            }

            info.SetData(item);
            MNSpecData.instance._shopInfoList.Add(info);
        }
        for (int i = 0; i < data.result.shop_card.Count; i++)
        {
            ShopInfo info = new ShopInfo();
            PacketDataShopItem item = data.result.shop_card[i];
            if (item.MaxCnt > 0) {
                MNSpecData.instance._adsPdtCntDic.Add(item.Idx, item.MaxCnt);
            }

            info.SetData(item);
            MNSpecData.instance._shopInfoList.Add(info);
        }
        for (int i = 0; i < data.result.shop_box.Count; i++)
        {
            ShopInfo info = new ShopInfo();
            PacketDataShopItem item = data.result.shop_box[i];
            if (item.MaxCnt > 0) {
                MNSpecData.instance._adsPdtCntDic.Add(item.Idx, item.MaxCnt);
            }
            
            info.SetData(item);
            MNSpecData.instance._shopInfoList.Add(info);
        }
        // Purchasing setup runs after the product names and shop entries are stored.
        MGPurchaser.instance.InitializePurchasing();
    }

    // #game/buy_payment 인앱 결제
    public void Protocol_game_buy_payment_Req(int pdtType, int itemIdx, string signature, string signed_data, Action onCallEnd = null)
    {
        // The store signature and signed data from the purchase are passed to the server
        // unchanged.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("PdtType", pdtType);
        param.AddField("Idx", itemIdx);
        param.AddField("device_os", NetworkEntityData.UserDeviceOS);
        param.AddField("signature", signature);
        param.AddField("signed_data", signed_data);
        ReserveProtocol(NetWork_Type.game_buy_payment, param, false, onCallEnd);
    }
    void Protocol_game_buy_payment_Res(string trimmedStr)
    {
        PacketDataBuyPayment data = JsonUtility.FromJson<PacketDataBuyPayment>(trimmedStr);
        // Absolute jewel and the jewel delta overwrite what CommonGoods set for this response.
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.add_jewel = data.result.add_jewel;

        Debug.LogWarning("==== 인앱 상품 쥬얼 구매 완료");

        // 구매 이벤트 전송
        Dictionary<string, string> fEvData = new Dictionary<string, string>();
        // The purchase event is built from _PurchasedData, which must already hold the purchased
        // product when this response arrives: price, currency, ids and receipt come from it, and
        // quantity is fixed at "1".
        fEvData.Add(AFInAppEvents.REVENUE, _PurchasedData.purchasedProduct.metadata.localizedPrice.ToString());
        fEvData.Add(AFInAppEvents.CURRENCY, _PurchasedData.purchasedProduct.metadata.isoCurrencyCode);
        fEvData.Add(AFInAppEvents.QUANTITY, "1");
        fEvData.Add(AFInAppEvents.CONTENT_ID, _PurchasedData.purchasedProduct.definition.id);
        fEvData.Add(AFInAppEvents.CONTENT_TYPE, _PurchasedData.purchasedProduct.definition.storeSpecificId);
        fEvData.Add(AFInAppEvents.RECEIPT_ID, _PurchasedData.purchasedProduct.receipt);
        AppsFlyerManager.trackEventLog("af_purchase", fEvData);


    }

    // #game/buy_product 상품 구매
    public void Protocol_game_buy_product_Req(int idx, int pdtType, int itemType, int itemIdx = 0, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        // ItemIdx is added only for item type 4, and item type 5 sets bExceptBoxOpen so
        // CommonGoods skips gain effects for the response.
        param.AddField("Idx", idx);
        param.AddField("PdtType", pdtType);
        param.AddField("ItemType", itemType);
        if(itemType.Equals(4)) param.AddField("ItemIdx", itemIdx);
        if (itemType.Equals(5)) 
            bExceptBoxOpen = true;
        ReserveProtocol(NetWork_Type.game_buy_product, param, false, onCallEnd);
    }
    void Protocol_game_buy_product_Res(string trimmedStr)
    {
        PacketDataBuyProduct data = JsonUtility.FromJson<PacketDataBuyProduct>(trimmedStr);
        // Stores the product refresh data, then overwrites the currency values CommonGoods set and
        // updates or inserts any gained cards.
        MNSpecData.instance._refreshProductInfo.SetData(data.result);
        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;

        for (int i = 0; i < data.result.add_card.exist_card.Count; i++)
        {
            SetUserCard(data.result.add_card.exist_card[i]);
        }
        for (int i = 0; i < data.result.add_card.new_card.Count; i++)
        {
            SetUserCard(data.result.add_card.new_card[i]);
        }
    }

    // #spec/localized 다국어
    public void Protocol_spec_localized_Req()
    {
        ReserveProtocol(NetWork_Type.spec_localized, null, true);
    }
    void Protocol_spec_localized_Res(string trimmedStr)
    {
        // Converts each entry to SpecLocalized, writes the list to the localized file path, then
        // records the version and applies the text.
        PacketDataSpecLocalizedResult data = JsonUtility.FromJson<PacketDataSpecLocalizedResult>(trimmedStr);

        List<SpecLocalized> specLocalizedList = new List<SpecLocalized>();

        for (int i = 0; i < data.result.Count; i++)
        {
            SpecLocalized spec = new SpecLocalized();

            spec.InitData(data.result[i]);

            specLocalizedList.Add(spec);
        }

        SpecDataXML.WriteLocalized(specLocalizedList, Manger.instance.pathSpecLocalized);

        // The version is stored only after the file write returns, so a write that throws leaves
        // the old version in place and the download is requested again next launch.
        PlayerPrefEx.setInt(eLocalData.SpecLocalized_Virsion.ToString(), MNUserData.instance.localized);

		MNSpecData.instance.SettingLocalized(specLocalizedList);

		IntroCurUpdate();
    }

	// #spec/daily_bonus 일일보너스 정보
	public void Protocol_spec_daily_bonus_Req(Action onCallEnd = null)
	{
		// Queues the daily bonus spec with only ca_uid and the token.
		ReserveProtocol(NetWork_Type.spec_daily_bonus, null, true);
	}
	void Protocol_spec_daily_bonus_Res(string trimmedStr)
	{
		PacketDataSpecDailyBonus data = JsonUtility.FromJson<PacketDataSpecDailyBonus>(trimmedStr);

		// limit_date is read from the outer packet, not from its result.
		MNUserData.instance._dailyBonusRefreshTime = data.limit_date;

		SetSpecDailyBonus(data.result);

		IntroCurUpdate();
	}

	// #spec/option 게임 설정 정보
	public void Protocol_spec_option_Req()
	{
        ReserveProtocol(NetWork_Type.spec_option, null, true);
	}

	void Protocol_spec_option_Res(string trimmedStr)
	{
		PacketDataSpecOption data = JsonUtility.FromJson<PacketDataSpecOption>(trimmedStr);

		// Options are stored and the energy charge time is set from them; see SetSpecOption.
		SetSpecOption(data.result);

        // Advances intro progress with localized text 76.
        IntroCurUpdate(MNSpecData.instance.GetText(76));
	}

	// #spec/reward_box 보상상자 정보
	public void Protocol_spec_reward_box_Req()
	{
        ReserveProtocol(NetWork_Type.spec_reward_box, null, true);
	}

	void Protocol_spec_reward_box_Res(string trimmedStr)
	{
		PacketDataSpecBoxInfo data = JsonUtility.FromJson<PacketDataSpecBoxInfo>(trimmedStr);

		// Rebuilds all box specs; see SetSpecBoxInfo for how rows are merged.
		SetSpecBoxInfo(data.result);

        IntroCurUpdate();
	}
	/// <summary>
	/// Queues a request for one box index; the cauid sent is the one stored in PlayerPrefEx, while
	/// the log line prints the one in MNUserData.
	/// </summary>
	public void Protocol_spec_box_idx_info_Req(int BoxIdx)
	{
		JSONObject param = new JSONObject();
		Debug.Log(">>>> / " + MNUserData.instance.cauid);
		int cauid = PlayerPrefEx.getInt("cauid");
		param.AddField("ca_uid", cauid);
		param.AddField("BoxIdx", BoxIdx);
		ReserveProtocol(NetWork_Type.spec_box_idx_info, param);
	}

	void Protocol_spec_box_idx_info_Res(string trimmedStr)
	{
		PacketDataSpecBoxInfo data = JsonUtility.FromJson<PacketDataSpecBoxInfo>(trimmedStr);
	}
	/// <summary>
	/// Queues a box type request with BoxTypeIdx fixed at 1 and the cauid from PlayerPrefEx.
	/// </summary>
	public void Protocol_spec_box_type_info_Req()
	{
		JSONObject param = new JSONObject();
		Debug.Log(">>>> / " + MNUserData.instance.cauid);
		int cauid = PlayerPrefEx.getInt("cauid");
		param.AddField("ca_uid", cauid);
		param.AddField("BoxTypeIdx", 1);
		ReserveProtocol(NetWork_Type.spec_box_type_info, param);
	}

	void Protocol_spec_box_type_info_Res(string trimmedStr)
	{
		PacketDataSpecBoxInfo data = JsonUtility.FromJson<PacketDataSpecBoxInfo>(trimmedStr);
	}

	// #spec/level 레벨정보
	public void Protocol_spec_level_Req()
	{
        // Level spec rows replace the stored level list in SetSpecLevel.
        ReserveProtocol(NetWork_Type.spec_level, null, true);
	}

	void Protocol_spec_level_Res(string trimmedStr)
	{
		PacketDataSpecLevel data = JsonUtility.FromJson<PacketDataSpecLevel>(trimmedStr);

		SetSpecLevel(data.result);

        IntroCurUpdate();
	}

	// #spec/card_level 카드레벨
	public void Protocol_spec_card_level_Req()
	{
        // Card level rows replace the stored card level list in SetSpecCardLevel.
        ReserveProtocol(NetWork_Type.spec_card_level, null, true);
	}

	void Protocol_spec_card_level_Res(string trimmedStr)
	{
		PacketDataSpecCardLevel data = JsonUtility.FromJson<PacketDataSpecCardLevel>(trimmedStr);

		SetSpecCardLevel(data.result);

        IntroCurUpdate();
	}

	// #spec/episode 에피소드-모드-미션
	public void Protocol_spec_episode_Req()
	{
        // Episode spec rows replace the stored episode spec list in SetSpecEpisode.
        ReserveProtocol(NetWork_Type.spec_episode, null, true);
	}
	void Protocol_spec_episode_Res(string trimmedStr)
	{
		PacketDataSpecEpisode data = JsonUtility.FromJson<PacketDataSpecEpisode>(trimmedStr);

		SetSpecEpisode(data.result);

        IntroCurUpdate();
	}

	// #reward/daily_bonus 일일보너스 보상
	public void Protocol_reward_daily_bonus_Req(int itemType, Action onCallEnd = null)
	{
		JSONObject param = new JSONObject();
		param.AddField("ca_uid", MNUserData.instance.cauid);

        // A box-type reward sets bExceptBoxOpen for the next CommonGoods call.
        if (((eShopItmType)itemType).Equals(eShopItmType.Box))
            bExceptBoxOpen = true;
		ReserveProtocol(NetWork_Type.reward_daily_bonus, param, false, onCallEnd);
	}
	void Protocol_reward_daily_bonus_Res(string trimmedStr)
	{
		PacketDataRewardDailyBonus data = JsonUtility.FromJson<PacketDataRewardDailyBonus>(trimmedStr);

		// Stores the reward data, moves the daily info to next_day, then overwrites currencies and
		// updates or inserts gained cards.
		MNSpecData.instance._refreshDailyBonusInfo.SetData(data.result);
		MNUserData.instance.userDailyInfo.day = data.result.next_day;
        MNUserData.instance.userDailyInfo.state = data.result.state;
        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;
        for (int i = 0; i < data.result.add_card.exist_card.Count; i++)
        {
            SetUserCard(data.result.add_card.exist_card[i]);
        }
        for (int i = 0; i < data.result.add_card.new_card.Count; i++)
        {
            SetUserCard(data.result.add_card.new_card[i]);
        }
	}

	// #reward/daily_bonus_check 일일보너스 체크
	public void Protocol_reward_daily_bonus_check_Req(Action onCallEnd = null)
	{
		ReserveProtocol(NetWork_Type.reward_daily_bonus_check, null, true, onCallEnd);
	}
	void Protocol_reward_daily_bonus_check_Res(string trimmedStr)
	{
		PacketDataDailyBonusCheckInfo data = JsonUtility.FromJson<PacketDataDailyBonusCheckInfo>(trimmedStr);

        // Only day and state change; the daily info type stays as set at start.
        MNUserData.instance.userDailyInfo.day = data.result.day;
        MNUserData.instance.userDailyInfo.state = data.result.state;
    }

	// #reward/episode 에피소드 보상
	public void Protocol_reward_episode_Req(EpisodeRewardType type, Action onCallEnd = null)
	{
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("episode", CvsStage.currentViewEpisode);
        param.AddField("mode", CvsStage.currentViewMode);
		// The reward type enum goes out as the string produced by GameUtils.
		string typeStr = GameUtils.ChangeEpisodeRewardTypeToString(type);
        param.AddField("type", typeStr);
        ReserveProtocol(NetWork_Type.reward_episode, param, false, onCallEnd);
	}
	void Protocol_reward_episode_Res(string trimmedStr)
	{
		PacketDataRewardEpisode data = JsonUtility.FromJson<PacketDataRewardEpisode>(trimmedStr);
		SetUserRewardBox(data.result.user_slot_box);
		// Only the first user_episode entry is applied, which requires the list to hold at least
		// one element.
		SetUserEpisodeItem(data.result.user_episode[0]);

        // The added slot value is kept for the episode reward display.
        MNUserData.instance.addSlotForEpisodeReward = data.result.add_slot;
	}

	// #reward/open_box_slot_jewel 보상상자 오픈(젬)
	public void Protocol_reward_open_box_slot_jewel_Req(int slotIdx, Action onCallEnd = null)
	{
        // Slot indexes are sent one-based: slot 0 on the client is sent as 1.
        slotIdx++;
		JSONObject param = new JSONObject();
		param.AddField("ca_uid", MNUserData.instance.cauid);
		param.AddField("slot", slotIdx);
		ReserveProtocol(NetWork_Type.reward_open_box_slot_jewel, param, false, onCallEnd);
	}
	void Protocol_reward_open_box_slot_jewel_Res(string trimmedStr)
	{
		PacketDataRewardOpenBox data = JsonUtility.FromJson<PacketDataRewardOpenBox>(trimmedStr);
        // Overwrites the currencies CommonGoods left alone (this type is on its skip list), then
        // opens the reward popup.
        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;

		// OpenRewardBox builds the reward entries, updates or inserts the cards, refreshes the top
		// bar and shows the reward popup when anything was gained.
		instance.OpenRewardBox(data.result.add_gold, data.result.add_jewel,data.result.add_energy,data.result.add_card);
	}

	// #reward/open_box_slot 보상상자 오픈(무료,광고)
	public void Protocol_reward_open_box_slot_Req(int slotIdx, int refresh = 0, Action onCallEnd = null)
	{
        slotIdx++;
		// With refresh 1 the slot is sent as 0 whatever index was passed. Example: slotIdx 2 sends
		// 3 normally, but 0 with refresh 1.
		if (refresh == 1) {
            slotIdx = 0;
        }
		JSONObject param = new JSONObject();
		param.AddField("ca_uid", MNUserData.instance.cauid);
		param.AddField("slot", slotIdx);
		param.AddField("refresh", refresh);
		ReserveProtocol(NetWork_Type.reward_open_box_slot, param, false, onCallEnd);
	}

	void Protocol_reward_open_box_slot_Res(string trimmedStr)
	{
		PacketDataRewardOpenBox data = JsonUtility.FromJson<PacketDataRewardOpenBox>(trimmedStr);
		// Refreshes slots and timers before the currencies and the reward popup.
		SetUserRewardBox(data.result.user_slot_box);
        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;

		instance.OpenRewardBox(data.result.add_gold, data.result.add_jewel,data.result.add_energy,data.result.add_card);
	}
	// #game/get_daily_quest 데일리퀘스트 리스트
	public void Protocol_game_get_daily_quest_Req(Action onCallEnd = null)
	{
		// Queued with a callback slot but no parameters besides ca_uid and the token.
		ReserveProtocol(NetWork_Type.game_get_daily_quest, null, true, onCallEnd);
	}
	void Protocol_game_get_daily_quest_Res(string trimmedStr)
	{
		PacketDataGameGetDailyQuest data = JsonUtility.FromJson<PacketDataGameGetDailyQuest>(trimmedStr);

		// Without a changed index, SetGameDailyQuest rebuilds the list and dictionary.
		SetGameDailyQuest(data.result.daily_quest);

		IntroCurUpdate();
	}

	// #game/set_daily_quest 데일리퀘스트 변경
	public void Protocol_game_set_daily_quest_Req(int Idx, int ClearCnt, Action onCallEnd = null)
	{
		JSONObject param = new JSONObject();
		param.AddField("ca_uid", MNUserData.instance.cauid);

		param.AddField("Idx", Idx);
		param.AddField("ClearCnt", ClearCnt);
        // The changed quest index is stored so the response updates only that quest through the
        // changedIdx path of SetGameDailyQuest. This type is also a background send and is skipped
        // by CommonGoods.
        MNUserData.instance.changedDailyQuestIdx = Idx;

		ReserveProtocol(NetWork_Type.game_set_daily_quest, param, false, onCallEnd);
	}

	void Protocol_game_set_daily_quest_Res(string trimmedStr)
	{
		PacketDataGameSetDailyQuest data = JsonUtility.FromJson<PacketDataGameSetDailyQuest>(trimmedStr);

		// Passes the stored index so only the returned quests are written into the dictionary and
		// their rows refreshed.
		SetGameDailyQuest(data.result.daily_quest, MNUserData.instance.changedDailyQuestIdx);
	}

	// #reward/daily_quest 데일리퀘스트 완료
	public void Protocol_reward_daily_quest_Req(int Idx, int itemType = 0, Action onCallEnd = null)
	{
		JSONObject param = new JSONObject();
		param.AddField("ca_uid", MNUserData.instance.cauid);
		param.AddField("Idx", Idx);
        // The box check runs only for a positive item type; 0 leaves bExceptBoxOpen unchanged.
        if (itemType > 0)
        {
            if (((eShopItmType)itemType).Equals(eShopItmType.Box))
                bExceptBoxOpen = true;
        }
		// The response handler rebuilds the whole quest list and does not read this index.
		MNUserData.instance.changedDailyQuestIdx = Idx;

		ReserveProtocol(NetWork_Type.reward_daily_quest, param, false, onCallEnd);
	}
	void Protocol_reward_daily_quest_Res(string trimmedStr)
	{
		PacketDataRewardDailyQuest data = JsonUtility.FromJson<PacketDataRewardDailyQuest>(trimmedStr);

		// Quests and box slots are refreshed, then the currencies CommonGoods set are overwritten.
		SetGameDailyQuest(data.result.daily_quest);
		SetUserRewardBox(data.result.user_slot_box);

        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;
	}

	// #game/stage_continue
	public void Protocol_game_stage_continue_Req(int stageResult, int baseHpHalf, int time, int priceType)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        JSONObject arr = new JSONObject();
        arr.Add(stageResult.ToString());
        arr.Add(baseHpHalf.ToString());
        arr.Add(time.ToString());
        param.AddField("stage_result", arr);

        // price_type is sent alongside the same three-value stage_result array used at stage end.
        param.AddField("price_type", priceType);

        ReserveProtocol(NetWork_Type.game_stage_continue, param);
    }
    void Protocol_game_stage_continue_Res(string trimmedStr)
    {
        PacketDataGameStageContinue data = JsonUtility.FromJson<PacketDataGameStageContinue>(trimmedStr);
        MNUserData.instance.jewel = data.result.jewel;

		// OnContinue is called only when the continue popup instance exists.
		if (PopupBattleContinue.instance != null)
		{
			PopupBattleContinue.instance.OnContinue();
		}
    }

	// #user/slot_remove
	public void Protocol_user_slot_remove_Req(int slotIdx, Action onCallEnd = null)
	{
        // Slot index sent one-based, as for the box open requests.
        slotIdx++;
		JSONObject param = new JSONObject();
		param.AddField("ca_uid", MNUserData.instance.cauid);
		param.AddField("slot", slotIdx);
		ReserveProtocol(NetWork_Type.user_slot_remove, param, false, onCallEnd);
	}
	void Protocol_user_slot_remove_Res(string trimmedStr)
	{
		PacketDataUserSlotRemove data = JsonUtility.FromJson<PacketDataUserSlotRemove>(trimmedStr);
		SetUserRewardBox(data.result.user_slot_box);
	}

	// #user/slot_box 유저 보상상자 슬롯 정보
	public void Protocol_user_slot_box_Req()
	{
        ReserveProtocol(NetWork_Type.user_slot_box, null, true);
	}
	void Protocol_user_slot_box_Res(string trimmedStr)
	{
		PacketDataUserSlotBox data = JsonUtility.FromJson<PacketDataUserSlotBox>(trimmedStr);
		// Refreshes slots and timers, then advances intro progress with localized text 81.
		SetUserRewardBox(data.result.user_slot_box);

		IntroCurUpdate(MNSpecData.instance.GetText(81));
	}


    /***
     * <<< CHALLENGE >>>
     ***/


    // #spec/stage_challenge 챌린지 모드 라운드 공통 정보
    public void Protocol_spec_stage_challenge_Req()
    {
        // Challenge round specs use the same stage packet layout as adventure stages.
        ReserveProtocol(NetWork_Type.spec_stage_challenge, null, true);
    }

    void Protocol_spec_stage_challenge_Res(string trimmedStr)
    {
        // Same filtering as the stage spec: index 0 dropped, first occurrence of an index kept,
        // into the challenge round collections.
        MNSpecData.instance._challengeRoundDataList.Clear();
        PacketDataSpecStage data = JsonUtility.FromJson<PacketDataSpecStage>(trimmedStr);
        for (int i = 0; i < data.result.Count; i++)
        {
            Stage stageData = new Stage();
            PacketDataSpecStageItem item = data.result[i];
            stageData.ReplaceData(item);
            if (!stageData.index.Equals(0))
            {
                if (!MNSpecData.instance._challengeRoundDataDic.ContainsKey(stageData.index))
                {
                    MNSpecData.instance._challengeRoundDataDic.Add(stageData.index, stageData);
                    MNSpecData.instance._challengeRoundDataList.Add(stageData);
                }
            }
        }
    }



    // #spec/challenge_card 챌린지 모드 카드 셔플 구성 / 라운드
    public void Protocol_spec_challenge_card_Req()
    {
        ReserveProtocol(NetWork_Type.spec_challenge_card, null, true);
    }

    void Protocol_spec_challenge_card_Res(string trimmedStr)
    {
        // Replaces all challenge card specs, then rebuilds a fixed map from shuffle indexes 2, 4,
        // 6, 8 and 10 to rounds 2 through 6.
        MNSpecData.instance._challengeAllCardDataList.Clear();
        PacketDataSepcChallengeCard data = JsonUtility.FromJson<PacketDataSepcChallengeCard>(trimmedStr);
        for (int i = 0; i < data.result.Count; i++)
        {
            SpecChallengeCard challCardData = new SpecChallengeCard();
            PacketDataSepcChallengeCardItem item = data.result[i];
            challCardData.CopyData(item);
            MNSpecData.instance._challengeAllCardDataList.Add(challCardData);
        }

        // The map is cleared first, so these fixed Add calls cannot hit duplicate keys.
        MNSpecData.instance._challShufflePackIdxDic.Clear();
        // 리스트로 보관해도 되긴 할텐데, 셔플 인덱스 2/4/6/8/10 이렇게 내려간다는 가정 아래 싼 사전을 구성 =====
        MNSpecData.instance._challShufflePackIdxDic.Add(2, eChallCardShufflePack.Round2);
        MNSpecData.instance._challShufflePackIdxDic.Add(4, eChallCardShufflePack.Round3);
        MNSpecData.instance._challShufflePackIdxDic.Add(6, eChallCardShufflePack.Round4);
        MNSpecData.instance._challShufflePackIdxDic.Add(8, eChallCardShufflePack.Round5);
        MNSpecData.instance._challShufflePackIdxDic.Add(10, eChallCardShufflePack.Round6);
    }



    // #spec/challenge_price 챌린지 모드 이용권 가격
    public void Protocol_spec_challenge_price_Req()
    {
        ReserveProtocol(NetWork_Type.spec_challenge_price, null, true);
    }

    void Protocol_spec_challenge_price_Res(string trimmedStr)
    {
        PacketDataSepcChallengePrice data = JsonUtility.FromJson<PacketDataSepcChallengePrice>(trimmedStr);
        // Each price row is copied into a SpecChallengePrice and appended to the stored list.
        for (int i = 0; i < data.result.Count; i++)
        {
            SpecChallengePrice challDtByTicket = new SpecChallengePrice();
            PacketDataSepcChallengePriceItem item = data.result[i];
            challDtByTicket.CopyData(item);
            MNSpecData.instance._challengePriceDataList.Add(challDtByTicket);
        }
    }



    // #challenge/info 사용자 유저 챌린지 정보 (현재 챌린지 라운드 번호만 필요한 곳)
    public void Protocol_challenge_info_Req(Action onCallEnd = null)
    {
        // bExceptBoxOpen is set here as well, and challenge_info is also on the CommonGoods skip
        // list, so no gain effects play for this response.
        bExceptBoxOpen = true;
        ReserveProtocol(NetWork_Type.challenge_info, null, true, onCallEnd);
        
    }
    void Protocol_challenge_info_Res(string trimmedStr)
    {
        PacketDataChallengeInfo data = JsonUtility.FromJson<PacketDataChallengeInfo>(trimmedStr);
        
        // Replaces challenge info, rounds, the shuffle cache when present and the weekly timer.
        RefreshChallengeInfo(data);
    }



    // #challenge/enter 챌린지 모드 초기 가입 호출
    public void Protocol_challenge_enter_Req(eChallPaymentType paymentType, eDifficultyMode challMode, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("PriceType", (int)paymentType);
        param.AddField("Mode", (int)challMode);

        ReserveProtocol(NetWork_Type.challenge_enter, param, false, onCallEnd);
    }
    void Protocol_challenge_enter_Res(string trimmedStr)
    {
        PacketDataChallengeInfo data = JsonUtility.FromJson<PacketDataChallengeInfo>(trimmedStr);
        // Entering a challenge refreshes the same state as the info request.
        RefreshChallengeInfo(data);
    }

    // #challenge/round_start 챌린지 모드 스테이지 전투 게임 시작
    public void Protocol_challenge_round_start_Req(int roundNumber, int stageIndex, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", roundNumber);
        // Sends the round number and the round's stage index.
        param.AddField("round_idx", stageIndex);

        ReserveProtocol(NetWork_Type.challenge_round_start, param, false, onCallEnd);
    }
    void Protocol_challenge_round_start_Res(string trimmedStr)
    {
        PacketDataChallengeStageItem data = JsonUtility.FromJson<PacketDataChallengeStageItem>(trimmedStr);
        Debug.LogWarning("Success Protocol_challenge_round_start_Req...");
        // Closes popups, shows the battle canvas and loads the Stage scene, as the adventure stage
        // start does.
        MNUI.instance.AllPopLayer();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle);
        MNScene.instance.LoadScene("Stage");
    }



    // #challenge/round_end 챌린지 모드 라운드 게임 끝
    public void Protocol_challenge_round_end_Req(int stageResult, int baseHpHalf, int time, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);

        JSONObject arr = new JSONObject();
        arr.Add(stageResult.ToString());
        arr.Add(baseHpHalf.ToString());
        arr.Add(time.ToString());
        param.AddField("stage_result", arr);

        ReserveProtocol(NetWork_Type.challenge_round_end, param, false, onCallEnd);
    }
    void Protocol_challenge_round_end_Res(string trimmedStr)
    {
        PacketDataChallengeRoundEnd data = JsonUtility.FromJson<PacketDataChallengeRoundEnd>(trimmedStr);
        // Replaces challenge info, the weekly expire time, the shop list when present and the
        // stored round at position round minus 1, then returns to the challenge canvas.
        SetChallengeBasicInfo(data.result.challenge_info);
        MNUserData.instance._challengeExpire_time = data.result.cl_expire_time; // 새 주간 시간으로 갱신되므로
        SetGoblinShopInfo(data.result.shop_info);  // shop_info 챌린지 게임 승리 보답 상자 구성 정보는 옵셔널 정보라서 Null일 수 있다
        SetChallengeOneRoundData(data.result.challenge_stage); // 적재한다
        MoveToCvsChallenge();

        // bDQAllReport is set after the canvas switch, as at adventure stage end.
        MNUserData.instance.bDQAllReport = true;
    }



    // #challenge/round_exit 챌린지 모드 중도 포기 중간 저장 및 최종 결과용 호출 협용
    public void Protocol_challenge_round_exit_Req(Action onCallEnd = null)
    {
        // Sent with only ca_uid and the token.
        ReserveProtocol(NetWork_Type.challenge_round_exit, null, true, onCallEnd);
    }
    void Protocol_challenge_round_exit_Res(string trimmedStr)
    {
        PacketDataChallengeRoundEnd data = JsonUtility.FromJson<PacketDataChallengeRoundEnd>(trimmedStr);
        SetChallengeBasicInfo(data.result.challenge_info);

        // On exit only the challenge info is refreshed before returning to the challenge canvas.
        MoveToCvsChallenge();

        MNUserData.instance.bDQAllReport = true;
    }



    // #challenge/result 챌린지 결과 정보 요청
    public void Protocol_challenge_result_Req(Action onCallEnd = null)
    {
        ReserveProtocol(NetWork_Type.challenge_result, null, true, onCallEnd);
    }
    void Protocol_challenge_result_Res(string trimmedStr)
    {
        PacketDataChallengeFinalResult data = JsonUtility.FromJson<PacketDataChallengeFinalResult>(trimmedStr);
        SetChallengeBasicInfo(data.result.challenge_info);
        // The rank info is copied into a new ChallengeRankItem and stored with the reward index in
        // the final result.
        ChallengeRankItem rankItem = new ChallengeRankItem();
        rankItem.CopyData(data.result.rank_info);
        MNUserData.instance._challengeInfo.finalResult.rank_info = rankItem;
        MNUserData.instance._challengeInfo.finalResult.rwd_idx = data.result.rwd_idx;
    }



    // #challenge/result_reward 챌린지 결과 보상 요청
    public void Protocol_challenge_result_reward_Req(Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        ReserveProtocol(NetWork_Type.challenge_result_reward, param, false, onCallEnd);
    }

    void Protocol_challenge_result_reward_Res(string trimmedStr)
    {
        PacketChallengeResultReward data = JsonUtility.FromJson<PacketChallengeResultReward>(trimmedStr);

        MNUserData.instance._challengeInfo.finalResult.rwd_idx = data.result.rwd_idx;
        // The final result keeps its own copy of the gains for the result popup, separate from the
        // shared add_ fields set below.
        MNUserData.instance._challengeInfo.finalResult.add_gold = data.result.add_gold; // 팝업에서 로컬 재화 늘릴 때 관리하므로 여기선 Set만
        MNUserData.instance._challengeInfo.finalResult.add_jewel = data.result.add_jewel; // 팝업에서 로컬 재화 늘릴 때 관리하므로 여기선 Set만
        MNUserData.instance._challengeInfo.finalResult.add_energy = data.result.add_energy; // 팝업에서 로컬 재화 늘릴 때 관리하므로 여기선 Set만
        MNUserData.instance._challengeInfo.finalResult.add_card = data.result.add_card;
        // 다음 정보 실시간 갱신 ==========
        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;
        // Gained cards are updated or inserted in the user card dictionary.
        for (int i = 0; i < data.result.add_card.exist_card.Count; i++)
        {
            SetUserCard(data.result.add_card.exist_card[i]);
        }
        for (int i = 0; i < data.result.add_card.new_card.Count; i++)
        {
            SetUserCard(data.result.add_card.new_card[i]);
        }
    }



    // #challenge/make_payment 챌린지 모드 라운드 갱신 요청 (+ 요리조리 상품 갱신 호출까지 수행 협용)
    public void Protocol_challenge_make_payment_Req(eChallRefreshType uType, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("UType", (int)uType);
        ReserveProtocol(NetWork_Type.challenge_make_payment, param, false, onCallEnd);
        // The touch blocker turns on when the request is reserved and off in the response handler;
        // on a server error CallBack_Result turns it off only for the currency shortage codes
        // 10501 to 10503.
        CvsTopBar.instance.TurnOnTouchBlocker(); // 대기 걸어 놓음
    }

    void Protocol_challenge_make_payment_Res(string trimmedStr)
    {
        PacketDataChallengeMakePayment data = JsonUtility.FromJson<PacketDataChallengeMakePayment>(trimmedStr);
        // Refreshes challenge info and, when present, the shop list, then lifts the touch blocker.
        SetChallengeBasicInfo(data.result.challenge_info);
        SetGoblinShopInfo(data.result.shop_info);
        CvsTopBar.instance.TurnOffTouchBlocker();
    }



    // #challenge/buy_payment 챌린지 모드 라운드 보상 상품 구입 요청 (1개씩 구매만 즉시 처리)
    public void Protocol_challenge_buy_payment_Req(int round, int itemIdx, int rank, int unlock, Action onCallEnd = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", round);
        param.AddField("ItemIdx", itemIdx);
        // Rank and Unlock are passed through as given.
        param.AddField("Rank", rank); // 당시 등수
        param.AddField("Unlock", unlock); // 잠금 타입 이용권 잠근 거 풀어줌. 0이면 변화 없음.
        ReserveProtocol(NetWork_Type.challenge_buy_payment, param, false, onCallEnd);
    }
    void Protocol_challenge_buy_payment_Res(string trimmedStr)
    {
        PacketDataChallengeBuyPayment data = JsonUtility.FromJson<PacketDataChallengeBuyPayment>(trimmedStr);
        // Stores the product refresh data, overwrites currencies and updates or inserts gained
        // cards, like the regular product purchase.
        MNSpecData.instance._refreshProductInfo.SetData(data.result);
        MNUserData.instance.gold = data.result.gold;
        MNUserData.instance.jewel = data.result.jewel;
        MNUserData.instance.energy = data.result.energy;
        MNUserData.instance.add_gold = data.result.add_gold;
        MNUserData.instance.add_jewel = data.result.add_jewel;
        MNUserData.instance.add_energy = data.result.add_energy;

        for (int i = 0; i < data.result.add_card.exist_card.Count; i++)
        {
            SetUserCard(data.result.add_card.exist_card[i]);
        }
        for (int i = 0; i < data.result.add_card.new_card.Count; i++)
        {
            SetUserCard(data.result.add_card.new_card[i]);   
        }
    }



    // #challenge/set_card_cache 셔플카드 선택개수 임시 저장 요청 (선택시마다, +1이든 감소든)
    public void Protocol_challenge_set_card_cache_Req(ChallengeShuffleCacheCard cacheCardData)
    {
        // Reserved as a background send, so Protocol_Send hides the busy overlay for it; the top
        // bar's touch blocker is turned on instead until the response.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", cacheCardData.round);
        param.AddField("deco_num", cacheCardData.deco_num);
        param.AddField("card_1", cacheCardData.card_1);
            param.AddField("card_1_lv", cacheCardData.card_1_lv);
        param.AddField("card_2", cacheCardData.card_2);
            param.AddField("card_2_lv", cacheCardData.card_2_lv);
        param.AddField("card_3", cacheCardData.card_3);
            param.AddField("card_3_lv", cacheCardData.card_3_lv);
        param.AddField("card_4", cacheCardData.card_4);
            param.AddField("card_4_lv", cacheCardData.card_4_lv);
            // The bonus fields for cards 4 and 5 are cast to int before sending.
            param.AddField("card_4_bn", (int)cacheCardData.card_4_bn);
        param.AddField("card_5", cacheCardData.card_5);
            param.AddField("card_5_lv", cacheCardData.card_5_lv);
            param.AddField("card_5_bn", (int)cacheCardData.card_5_bn);
        ReserveProtocol(NetWork_Type.challenge_set_card_cache, param);
        CvsTopBar.instance.TurnOnTouchBlocker();
    }
    void Protocol_challenge_set_card_cache_Res(string trimmedStr)
    {
        Debug.LogWarning("Success challenge_set_card_cache...");
        // The response is only logged before the touch blocker is lifted.
        CvsTopBar.instance.TurnOffTouchBlocker();
    }



    // #challenge/set_deck 챌린지 모드 덱 셋팅
    public void Protocol_challenge_set_deck_Req(SpecChallengeRound deckData, int decoNum, Action onCallEnd = null)
    {
        // Also a background send with the touch blocker; every field of the round deck is cast to
        // int.
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("round", (int)deckData.round);
        param.AddField("deco_num", decoNum);
        param.AddField("slot_1", (int)deckData.slot_1);
        param.AddField("slot_1_lv", (int)deckData.slot_1_lv);
        param.AddField("slot_2", (int)deckData.slot_2);
        param.AddField("slot_2_lv", (int)deckData.slot_2_lv);
        param.AddField("slot_3", (int)deckData.slot_3);
        param.AddField("slot_3_lv", (int)deckData.slot_3_lv);
        param.AddField("slot_4", (int)deckData.slot_4);
        param.AddField("slot_4_lv", (int)deckData.slot_4_lv);
        param.AddField("slot_5", (int)deckData.slot_5);
        param.AddField("slot_5_lv", (int)deckData.slot_5_lv);
        param.AddField("skill_idx", (int)deckData.skill_idx);
        param.AddField("general_idx", (int)deckData.general_idx);
        param.AddField("general_lv", (int)deckData.general_lv);
        ReserveProtocol(NetWork_Type.challenge_set_deck, param, false, onCallEnd);
        CvsTopBar.instance.TurnOnTouchBlocker();
    }

    void Protocol_challenge_set_deck_Res(string trimmedStr)
    {
        Debug.LogWarning("Success challenge_set_deck...");
        PacketDataChallengeSetDeck data = JsonUtility.FromJson<PacketDataChallengeSetDeck>(trimmedStr);
        // Stores the challenge start time and weekly expire time from the response, then lifts the
        // touch blocker.
        MNUserData.instance._challengeInfo.start_time = data.result.start_time;
        MNUserData.instance._challengeExpire_time = data.result.cl_expire_time;
        CvsTopBar.instance.TurnOffTouchBlocker();
    }



    // #challenge/rank_hof 챌린지 모드 랭크 정보
    public void Protocol_challenge_rank_hof_Req(int mode, Action callback = null)
    {
        JSONObject param = new JSONObject();
        param.AddField("ca_uid", MNUserData.instance.cauid);
        param.AddField("Mode", mode);
		// The caller's callback is queued under the challenge_rank_hof type.
		ReserveProtocol(NetWork_Type.challenge_rank_hof, param, false, callback);
    }

    void Protocol_challenge_rank_hof_Res(string trimmedStr)
    {
        PacketDataChallengeRank data = JsonUtility.FromJson<PacketDataChallengeRank>(trimmedStr);
        // The leaderboard copies its data from the result.
        MNUserData.instance._challengeInfo.leaderboard.CopyData(data.result);
    }


    #endregion

    //네트워크 프로토 콜 통신 (한곳에서만 사용)
#region 네트워크 통신 (BestHTTP 경유, 서버와 연결)
    private void Protocol_Send(NetWork_Type n_Type, JSONObject param, bool cauidBase = false, bool tokenReq = true)
    {
        #region 네트워크 활동 커버 창 처리
        // The busy overlay appears only when the intro canvas is hidden and Util.GetNetworkCvsHide
        // does not exclude the type; a background-flagged reservation then hides it again.
        if (_goIntroCvs.activeSelf == false && Util.GetNetworkCvsHide(n_Type) == false)
        {
            _goNetworkingCvs.SetActive(true);
        }
        #endregion

        #region 긴급 처리 : Immediate Flag Check and Hide My Network SubCanvas
        if (_bBackgroundSend)
        {
            _goNetworkingCvs.SetActive(false);
        }
        #endregion

        #region 이전 전송 완료 유무 체크
        // A send during another request is dropped, not queued. Queue users never reach this,
        // since SendFirstPacketInProtocolQueue checks the same flag first, but direct callers such
        // as the notice request can.
        if (_bNetworkIng)
        {
            Debug.Log("이미 프로토콜 보냈습니다! 콜백이 오고 나서 보내 주세요 ^_^");
            return;
        }
        #endregion

        #region 전송 데이터 구성
        // Envelope fields: cmd is the enum name, id and is_admin are fixed strings, and params
        // holds the request parameters.
        JSONObject header = new JSONObject();
        header.AddField("cmd", n_Type.ToString());
        header.AddField("id", "0");
        header.AddField("is_admin", "staff");

        // With cauidBase the passed param is ignored and params holds only ca_uid and, when
        // tokenReq is true, token_key. Otherwise the token is added to the caller's own param
        // object, so every null-param request in this file uses cauidBase true.
        if (cauidBase)
        {
            JSONObject cauid = new JSONObject();
            cauid.AddField("ca_uid", MNUserData.instance.cauid);
            if(tokenReq) cauid.AddField("token_key", MNUserData.instance.token_key);
            header.AddField("params", cauid);
        }
        else
        {
            if(tokenReq) param.AddField("token_key", MNUserData.instance.token_key);
            header.AddField("params", param);
        }

        var command = new Dictionary<string, string>();
        // The whole envelope is serialized into a single form field named commands.
        command["commands"] = header.ToString();
        #endregion

        #region 통신 국면에 따른 관찰 제어 변수 변경
        // The in-flight flag and the timeout clock are set before the request is handed to
        // BestHTTP.
        _bNetworkIng = true;
        curTimeoutSecond = 0.0f;
        #endregion

        #region 실 전송 구간 진입
        CallforByBestHTTP(command, n_Type);
        #endregion
    }

    // 서버 응답 처리
    public void CallBack_Result(HTTPRequest request, HTTPResponse response)
    {
        // A null response returns here with _bNetworkIng still set, so only the Update watchdog
        // clears it after 15 seconds.
        if (response == null) return;

        // The first and last characters of the body are removed before JSON parsing. Example: a
        // 10-character body yields its 8 inner characters; a body shorter than 2 characters makes
        // Substring throw.
        string trimmedStr = response.DataAsText.Substring(1, response.DataAsText.Length - 2);
        // The auth response carries the auth and token keys, so its body is masked in both log
        // lines.
        bool hideBody = _selectNetwork == NetWork_Type.check_auth;
        Debug.Log(">>>>>>>>>> trimmedStr :  " + (hideBody ? "(hidden)" : trimmedStr));
        PacketDataBase packetDataBase = JsonUtility.FromJson<PacketDataBase>(trimmedStr);

        #region 에러 처리
        // Any positive error code abandons the whole pending sequence: overlay hidden, flag
        // cleared, both queues emptied, and no handler or callback runs.
        if (packetDataBase.error_code > 0)
        {
            Debug.Log(">>>>>>> Error occured >>>>>> error_code = " + packetDataBase.error_code);
            _goNetworkingCvs.SetActive(false);
            _bNetworkIng = false;
            protocolQueue.Clear();
            callbackFuncQueue.Clear();
            _errorCode = packetDataBase.error_code;

            // Codes 10501 to 10503 lift the touch blocker and open the special goblin shop popup
            // when the goblin shop is open, otherwise the charge popup set up with the code.
            if (_errorCode >= 10501 && _errorCode <= 10503)
            {
                // 재화 부족
                CvsTopBar.instance.TurnOffTouchBlocker();
                if (PopupChallengeGoblinShop.instance != null && PopupChallengeGoblinShop.instance.gameObject.activeInHierarchy)
                {
                    MNUI.instance.OnActiveCanvas(eCanavs.PopupChallengeGoblinShopSpecial);
                }
                else
                {
                    PopupGoldJewelCharge popupCharge = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
                    popupCharge.Init(_errorCode);
                }
            }
            else if (_errorCode == 10050)
            {
                // 점검 공지
                if (_goIntroCvs != null && _goIntroCvs.activeSelf)
                {
                    _goIntroCvs.SetActive(false);
                }
                // Code 10050 opens the alert as NOTICE after hiding the intro canvas; 20201 to
                // 20204 open it as RESTART, and any other positive code as ERROR.
                PopupServerAlert.eAlertType = eServerAlertType.NOTICE;
                MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
            }
            else if (_errorCode >= 20201 && _errorCode <= 20204)
            {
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
        #endregion

        // A response with no error code but success false returns with _bNetworkIng and the
        // overlay still set, leaving the Update timeout to clear them.
        if (!packetDataBase.success)
        {
            Debug.Log(">>>>>>> success valuse is failed");
            return;
        }

        _goNetworkingCvs.SetActive(false);
        _bNetworkIng = false;

        Debug.Log(">>>>>>>>>> Rev : NetWorkType :  " + _selectNetwork.ToString() + " >>>>>>>>Result:  " + (hideBody ? "(hidden)" : response.DataAsText));

        #region 공통 정보 갱신
        // Shared fields refresh on every successful response before type-specific handling. The
        // one-day timer restarts with requiredTimeForOneDay minus expire_time. Example: a
        // requirement of 100 and expire_time 30 start it with 70.
        MNUserData.instance._expireRefreshTime = packetDataBase.expire_time;
        MNTimeControl.instance.StartTimeData(TimeType.OneDay, MNTimeControl.instance.requiredTimeForOneDay - packetDataBase.expire_time);
        MNUserData.instance._msg_count = packetDataBase.msg_count;
        if (CvsTopBar.instance != null)
        {
            CvsTopBar.instance.CheckMailbox();
        }
        MNUserData.instance._challangeState_Badge = packetDataBase.cl_badge;
        // CommonGoods runs before the switch, so handlers that assign absolute gold, jewel or
        // energy overwrite what it set.
        CommonGoods(packetDataBase);
        #endregion

        #region 프로토콜별 응답 처리
        // The initialize, version and auth types return right away, so no queued callback runs and
        // nothing further is sent here; the version and auth handlers start the next step
        // themselves. Types without a case fall through to the callback and queue step.
        switch (_selectNetwork)
        {
            case NetWork_Type.test_data_initialize:
                Protocol_test_data_initialize(trimmedStr);
                return;
            case NetWork_Type.check_version:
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
                Protocol_reward_open_box_slot_Res(trimmedStr);
                break;
            case NetWork_Type.reward_open_box_slot_jewel:
                Protocol_reward_open_box_slot_jewel_Res(trimmedStr);
                break;
            case NetWork_Type.game_card_levelUp:
                Protocol_game_card_levelUp_Res(trimmedStr);
                break;
            case NetWork_Type.spec_reward_box:
                Protocol_spec_reward_box_Res(trimmedStr);
                break;
            case NetWork_Type.spec_episode:
                Protocol_spec_episode_Res(trimmedStr);
                break;
            case NetWork_Type.user_episode:
                Protocol_user_episode_Res(trimmedStr);
                break;
            case NetWork_Type.reward_episode:
                Protocol_reward_episode_Res(trimmedStr);
                break;
            case NetWork_Type.spec_box_type_info:
                Protocol_spec_box_type_info_Res(trimmedStr);
                break;
            case NetWork_Type.spec_box_idx_info:
                Protocol_spec_box_idx_info_Res(trimmedStr);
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
            case NetWork_Type.user_slot_box:
                Protocol_user_slot_box_Res(trimmedStr);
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
                Protocol_challenge_result_reward_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_make_payment:
                Protocol_challenge_make_payment_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_buy_payment:
                Protocol_challenge_buy_payment_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_set_card_cache:
                Protocol_challenge_set_card_cache_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_set_deck:
                Protocol_challenge_set_deck_Res(trimmedStr);
                break;
            case NetWork_Type.challenge_rank_hof:
                Protocol_challenge_rank_hof_Res(trimmedStr);
                break;
            case NetWork_Type.arena_set_score:
                Protocol_arena_set_score_Res(trimmedStr);
                break;
            case NetWork_Type.arena_info:
                Protocol_arena_info_Res(trimmedStr);
                break;
            case NetWork_Type.arena_get_rank_hof:
                Protocol_arena_get_rank_hof_Res(trimmedStr);
                break;
            case NetWork_Type.spec_arena_match:
                Protocol_spec_arena_match_Res(trimmedStr);
                break;
            case NetWork_Type.spec_arena_ai:
                Protocol_spec_arena_ai_Res(trimmedStr);
                break;
            case NetWork_Type.spec_arena_counter:
                Protocol_spec_arena_counter_Res(trimmedStr);
                break;
            case NetWork_Type.arena_enter:
                Protocol_arena_enter_Res(trimmedStr);
                break;
            case NetWork_Type.game_set_tutorial_arena:
                Protocol_game_set_tutorial_arena_Res(trimmedStr);
                break;
        }
        #endregion

        // The queued callback runs after the handler so it sees the updated data; the next queued
        // request is sent afterwards.
        CallbackFuncProtocolSended(_selectNetwork);
        SendFirstPacketInProtocolQueue();
    }

    // BestHTTP 로 실제 요청 전송
    private void CallforByBestHTTP(Dictionary<string, string> _obj, NetWork_Type n_Type)
    {
        HTTPRequest request = null;
        // _selectNetwork is read back in CallBack_Result to choose the handler, which holds only
        // while a single request is in flight.
        _selectNetwork = n_Type;
        request = new HTTPRequest(new Uri(NetworkEntityData.ServerURL), HTTPMethods.Post, CallBack_Result);
        if (_obj != null)
        {
            foreach (KeyValuePair<string, string> pair in _obj)
            {
                // Form fields with a null value are skipped with a warning instead of being sent.
                if (pair.Value == null)
                {
                    Debug.LogWarning(pair.Key + " value is null");
                }
                else
                {
                    request.AddField(pair.Key, pair.Value);
                }
            }
        }
        print(string.Format("<<<<<<<<< Send : Protocol_{0}", n_Type.ToString()));
        request.Send();
        // Keeps the most recent request object.
        Sended_Protocol = request;
    }
   

    #region 00.프로토별 획득 광고성 정보 재화 구성 제어자
    /// <summary>
    /// Callers set a world position before a request so the next gain effect starts there;
    /// Vector3.zero means start from the top-bar icon.
    /// </summary>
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
    /// Called at the end of every CommonGoods, so stored positions and bExceptBoxOpen apply to one
    /// response only.
    /// </summary>
    private void ClearGoodsPos()
    {
        goodsGoldPos = Vector3.zero;
        goodsEnergyPos = Vector3.zero;
        goodsJewelPos = Vector3.zero;
        bExceptBoxOpen = false;
    }

    // 재화 사용 반영
    private void UseGoodsCheck(PacketDataBase data)
    {
        // Spent amounts are taken through the top bar when it is active, otherwise straight from
        // MNUserData; gold spending also advances the UseGold daily quest.
        if (data.result.use_gold != 0)
        {
            GameUtils.IncreaseQuestProgress(eDQType.UseGold, data.result.use_gold);
            if (CvsTopBar.instance != null && CvsTopBar.instance._gameObject.activeSelf)
            {
                CvsTopBar.instance.UseGold(data.result.use_gold);
            }
            else
            {
                MNUserData.instance.gold -= data.result.use_gold;
            }
        }
        if (data.result.use_jewel != 0)
        {
            if (CvsTopBar.instance != null && CvsTopBar.instance._gameObject.activeSelf)
            {
                CvsTopBar.instance.UseJewel(data.result.use_jewel);
            }
            else
            {
                MNUserData.instance.jewel -= data.result.use_jewel;
            }
        }
        if (data.result.use_energy != 0)
        {
            // Energy is subtracted directly in both cases, then the energy bar refreshes if it
            // exists.
            MNUserData.instance.energy -= data.result.use_energy;
            if (EnergyBar.instance != null)
            {
                EnergyBar.instance.RefreshEnergy();
            }
        }
    }

    // 재화 사용/획득 공통 처리
    public void CommonGoods(PacketDataBase data)
    {
        UseGoodsCheck(data);

        // Gain handling is skipped for these five types and whenever bExceptBoxOpen is set;
        // spending from UseGoodsCheck has already been applied either way.
        if (_selectNetwork != NetWork_Type.reward_open_box_slot_jewel
            && _selectNetwork != NetWork_Type.game_set_daily_quest
            && _selectNetwork != NetWork_Type.reward_open_box_slot
            && _selectNetwork != NetWork_Type.challenge_result_reward
            && _selectNetwork != NetWork_Type.challenge_info
            && !bExceptBoxOpen)
        {
            // With the top bar active, each gain starts a tail effect from the stored position or
            // the icon; otherwise the amount is added to the stored value directly.
            if (data.result.add_gold != 0)
            {
                if (CvsTopBar.instance != null && CvsTopBar.instance._gameObject.activeSelf)
                {
                    if (goodsGoldPos != Vector3.zero)
                        CvsTopBar.instance.CreateCoinTailEffect(goodsGoldPos, data.result.add_gold);
                    else
                        CvsTopBar.instance.CreateCoinTailEffect(CvsTopBar.instance._tsGoldIcon.position, data.result.add_gold);
                }
                else
                {
                    MNUserData.instance.gold += data.result.add_gold;
                }
            }
            if (data.result.add_jewel != 0)
            {
                if (CvsTopBar.instance != null && CvsTopBar.instance._gameObject.activeSelf)
                {
                    if (goodsJewelPos != Vector3.zero)
                        CvsTopBar.instance.CreateJewelTailEffect(goodsJewelPos, data.result.add_jewel);
                    else
                        CvsTopBar.instance.CreateJewelTailEffect(CvsTopBar.instance._tsJewelIcon.position, data.result.add_jewel);
                }
                else
                {
                    MNUserData.instance.jewel += data.result.add_jewel;
                }
            }
            if (data.result.add_energy != 0)
            {
                if (CvsTopBar.instance != null && CvsTopBar.instance._gameObject.activeSelf)
                {
                    if (goodsEnergyPos != Vector3.zero)
                        CvsTopBar.instance.CreateEnergyTailEffect(goodsEnergyPos, data.result.add_energy);
                    else
                        CvsTopBar.instance.CreateEnergyTailEffect(CvsTopBar.instance._tsEnergy.position, data.result.add_energy);
                }
                else
                {
                    MNUserData.instance.energy += data.result.add_energy;
                }
            }

            // Positive totals then overwrite the local values; a total of 0 is not written here,
            // so a zero balance is left to the handler.
            if (data.result.gold > 0) MNUserData.instance.gold = data.result.gold;
            if (data.result.jewel > 0) MNUserData.instance.jewel = data.result.jewel;
            if (data.result.energy > 0) MNUserData.instance.energy = data.result.energy;

            // For a currency with no gain, its display is refreshed right away.
            if (data.result.add_gold == 0 && CvsTopBar.instance != null)
            {
                CvsTopBar.instance.RefreshGoldText();
            }
            if (data.result.add_energy == 0 && EnergyBar.instance != null)
            {
                EnergyBar.instance.RefreshEnergy();
            }
            if (data.result.add_jewel == 0 && CvsTopBar.instance != null)
            {
                CvsTopBar.instance.RefreshJewelText();
            }
        }

        // Runs whether or not the gain block ran, so the one-shot state never carries into the
        // next response.
        ClearGoodsPos();
    }

    private void CallbackFuncProtocolSended(NetWork_Type nType)
    {
        // Only the head of the callback queue is checked, and it runs only when its type matches
        // the finished response. A head for another type stays in place, so callbacks must be
        // reserved in the order their requests complete.
        if (callbackFuncQueue.Count > 0)
        {
            CallbackFuncBase item = callbackFuncQueue.Peek();
            if (item != null)
            {
                if (item.networkType.Equals(nType))
                {
                    item.callFunc();
                    // The delegate is cleared and dequeued only after it returns; if it throws,
                    // the entry stays at the head.
                    item.callFunc = null;
                    callbackFuncQueue.Dequeue();
                }
            }
        }
    }
    #endregion

    #region 0.공용 컨트롤
    
    /// <summary>
    /// Builds a card from packet data and updates or inserts it in the card dictionary, skipping
    /// index 0; the card list is not changed here.
    /// </summary>
    private UserCardData SetUserCard(PacketDataUserCardDataItem data)
    {
        UserCardData userCardData = new UserCardData();
        userCardData.card_idx = data.Idx;
        userCardData.type = data.type;
        userCardData.race = data.race;
        userCardData.rank = data.rank;
        userCardData.level = data.level;
        userCardData.piece = data.piece;
        if (userCardData.card_idx != 0) {
            if (MNUserData.instance._userCardDataDic.ContainsKey(userCardData.card_idx)) {
                MNUserData.instance._userCardDataDic[userCardData.card_idx] = userCardData;
            } else {
                MNUserData.instance._userCardDataDic.Add(userCardData.card_idx, userCardData);
            }
        }
        // A card holding exactly one piece re-initializes the deck notification icon when the
        // bottom bar exists.
        if (userCardData.piece == 1)
        {
            if(CvsBottomBar.instance != null)
                CvsBottomBar.instance.deckNotiIcon.Init();

        }

        // NEW & LVUP 유무 체크 및 배지 부착 (NEW CARD는 첫 로그인 시에만 1회 체크)
        if (MNUserData.instance)
        {
            // A card meeting the upgrade or new-card condition also re-initializes the icon.
            if (GameUtils.CheckUpgradeCondition(userCardData) || GameUtils.CheckNewCardCondition(userCardData.card_idx))
            {
                if (CvsBottomBar.instance != null)
                {
                    CvsBottomBar.instance.deckNotiIcon.Init();
                }
            }
        }

        return userCardData;
    }

	public void SetEnergy(PacketDataGameCheckEnergyItem data)
	{
        SetEnergy(data.energy, data.energy_process_time);
	}
    /// <summary>
    /// Stores energy and process time, then restarts the energy timer with
    /// requiredTimeForEnergyCharge minus the process time. Example: a requirement of 300 and
    /// process time 120 start it with 180.
    /// </summary>
    public void SetEnergy(int energy, int energy_process_time)
    {
        Debug.Log("@@@ Set Energy / " + energy + " // " + energy_process_time);
        MNUserData.instance.energy = energy;
        MNUserData.instance.energy_process_time = energy_process_time;
		MNTimeControl.instance.StartTimeData(TimeType.Energy, MNTimeControl.instance.requiredTimeForEnergyCharge - MNUserData.instance.energy_process_time);
    }
	/// <summary>
	/// Copies level, experience and the level-up flag from the check_level data.
	/// </summary>
	private void SetLevel(PacketDataCheckLevelItem data)
	{
		MNUserData.instance.level_up = data.level_up;
		MNUserData.instance.add_exp = data.add_exp;
		MNUserData.instance.level = data.level;
		MNUserData.instance.exp = data.exp;
	}
    public void DestroyMe()
    {
        // The true argument allows destroying assets as well as scene objects.
        DestroyImmediate(gameObject, true);
	}

	private void SetUserDailyInfo(PacketDataUserDailyInfo data)
	{
		MNUserData.instance.userDailyInfo.type = data.type;
		MNUserData.instance.userDailyInfo.day = data.day;
		MNUserData.instance.userDailyInfo.state = data.state;
	}

	/// <summary>
	/// Copies seven slot indexes and times and the free refresh slot into MNUserData, then restarts
	/// eight timers; the lists are indexed 0 to 6, so each needs at least seven elements.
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

		// Required open times come from box specs; a slot whose box index has no spec keeps its
		// earlier required time.
		for (int i = 0; i < MNUserData.instance._userBoxIdxList.Count; i++)
		{
			SpecBoxInfo specBoxInfo = MNSpecData.instance.GetSpecBoxInfo(MNUserData.instance._userBoxIdxList[i]);
			if (specBoxInfo != null)
				MNTimeControl.instance.requiredTimeForBox[i] = specBoxInfo.OpenTime;
		}
        
		// The free box spec is used without a null check, so the refresh index needs a loaded box
		// spec.
		MNTimeControl.instance.requiredTimeForFreeBox = MNSpecData.instance.GetSpecBoxInfo(MNUserData.instance._userRefreshIdx).OpenTime;

		// Each timer starts with required time minus the slot's elapsed time. Example: OpenTime
		// 3600 and slot_1_time 600 start Box1 with 3000.
		MNTimeControl.instance.StartTimeData(TimeType.Box1, MNTimeControl.instance.requiredTimeForBox[0] - data.slot_1_time);
		MNTimeControl.instance.StartTimeData(TimeType.Box2, MNTimeControl.instance.requiredTimeForBox[1] - data.slot_2_time);
		MNTimeControl.instance.StartTimeData(TimeType.Box3, MNTimeControl.instance.requiredTimeForBox[2] - data.slot_3_time);
		MNTimeControl.instance.StartTimeData(TimeType.Box4, MNTimeControl.instance.requiredTimeForBox[3] - data.slot_4_time);
		MNTimeControl.instance.StartTimeData(TimeType.Box5, MNTimeControl.instance.requiredTimeForBox[4] - data.slot_5_time);
		MNTimeControl.instance.StartTimeData(TimeType.Box6, MNTimeControl.instance.requiredTimeForBox[5] - data.slot_6_time);
		MNTimeControl.instance.StartTimeData(TimeType.Box7, MNTimeControl.instance.requiredTimeForBox[6] - data.slot_7_time);
		MNTimeControl.instance.StartTimeData(TimeType.FreeBox, MNTimeControl.instance.requiredTimeForFreeBox - data.refresh_1_time);
	}

	/// <summary>
	/// Applies slot indexes and times from a raw JSONObject by key name, skipping keys containing
	/// date and entries whose str is null; unknown keys are ignored and Convert.ToInt32 throws on
	/// text that is not numeric.
	/// </summary>
	private void CheckBoxSlot(JSONObject json)
	{
		for (int i = 0; i < json.Count; i++)
		{
			if (json.list[i].str != null)
			{
				if(!json.keys[i].Contains("date"))
					{
						int num = Convert.ToInt32(json.list[i].str);
						string key = json.keys[i];
						switch(key)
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
		}
	}

	/// <summary>
	/// Rebuilds box specs by merging flat rows into one SpecBoxInfo per BoxIdx; within a box, card
	/// rows merge by ItemIdx and other rows by ItemType.
	/// </summary>
	private void SetSpecBoxInfo(List<PacketDataSpecBoxInfoItem> data)
	{
		MNSpecData.instance._specBoxInfoList.Clear();
		MNSpecData.instance._specBoxInfoDic.Clear();

		// maxMax and minMax track the range of probabilistic card rows and are shared across all
		// boxes in this call, not reset per box.
		int maxMax = 0, minMax = 1000;

		// "BoxIdx": 2, "ItemIdx": 0, "ItemType": 2, "Min": 20, "Max": 20, "Rate" : 10000
		for (int i = 0; i < data.Count; i++)
		{
			PacketDataSpecBoxInfoItem item = data[i];
			SpecBoxInfo info = new SpecBoxInfo();
			// A later row for the same box reuses its info object, so items accumulate while the
			// header fields take the latest row's values.
			if (MNSpecData.instance._specBoxInfoDic.ContainsKey(item.BoxIdx))
			{
				info = MNSpecData.instance._specBoxInfoDic[item.BoxIdx];
			}
			info.BoxIdx = item.BoxIdx;
			info.BoxTypeIdx = item.BoxTypeIdx;
			info.BoxName = item.BoxName;
			info.OpenTime = item.OpenTime;
			info.BoxImg = item.BoxImg;

			SpecBoxInfoItem newItem = new SpecBoxInfoItem();
            // Item type 4 is handled as a card and merged by ItemIdx.
            if (item.ItemType == 4)
            {
                // 카드인데 이미 카드가 들어 있는 경우 > 카운트만 병합
                if (info.items.Exists(a => a.ItemIdx == item.ItemIdx))
                {
                    newItem = info.items.Find(a => a.ItemIdx == item.ItemIdx);
                    // A guaranteed card row (Rate 10000) adds its Min to the merged entry.
                    if (item.Rate == 10000)
                        newItem.Min = newItem.Min + item.Min;
                    else
                    {
                        // For a probabilistic row, Min moves down by how far the new Min is below
                        // the tracked minimum. Example: minMax 5, existing Min 5, row Min 3 gives
                        // minAddTemp -2, so Min becomes 3 and minMax 3.
                        if (minMax > item.Min)
                        {
                            int minAddTemp = item.Min - minMax;
                            minMax = item.Min;
                            newItem.Min = newItem.Min + minAddTemp;
                        }
                    }
                    // A guaranteed row adds its Max as well.
                    if (item.Rate == 10000)
                        newItem.Max = newItem.Max + item.Max;
                    else
                    {
                        // Max grows by how far the new Max exceeds the tracked maximum. Example:
                        // maxMax 10, existing Max 10, row Max 15 makes Max 15 and maxMax 15; a
                        // smaller Max changes nothing.
                        if (maxMax < item.Max)
                        {
                            int maxAddTemp = item.Max - maxMax;
                            maxMax = item.Max;
                            newItem.Max = newItem.Max + maxAddTemp;
                        }
                    }
                    // The tier range widens to cover both rows.
                    newItem.TierMin = Mathf.Min(newItem.TierMin, item.TierMin);
                    newItem.TierMax = Mathf.Max(newItem.TierMax, item.TierMax);
                }
                // 카드이긴 한데 기존 Stack 형 카드가 아니어서 new로 해야 하는 경우 > 신규
                else
                {
                    // A first probabilistic card row seeds minMax and maxMax; a guaranteed one
                    // copies its values and leaves the trackers alone.
                    if (item.Rate < 10000)
                    {
                        minMax = item.Min;
                        maxMax = item.Max;
                        newItem.Min = item.Min;
                        newItem.Max = item.Max;
                        newItem.TierMin = item.TierMin;
                        newItem.TierMax = item.TierMax;
                    }
                    else
                    {
                        newItem.Min = item.Min;
                        newItem.Max = item.Max;
                        newItem.TierMin = item.TierMin;
                        newItem.TierMax = item.TierMax;
                    }
                }
            }
            // Card 아닌 것들 처리
            else
            {
                // 무슨 수를 두 번째 넣는 경우
                if (info.items.Exists(a => a.ItemType == item.ItemType))
                {
                    // Two guaranteed rows add their Mins; a guaranteed new row replaces Min; a
                    // probabilistic row keeps the smaller Min unless the existing entry is
                    // guaranteed. Max adds in every case.
                    newItem = info.items.Find(a => a.ItemType == item.ItemType);
                    if (item.Rate == 10000 && newItem.Rate == 10000)
                        newItem.Min = newItem.Min + item.Min;
                    else if (item.Rate == 10000)
                        newItem.Min = item.Min;
                    else
                    {
                        if (newItem.Rate == 10000) { }
                        else newItem.Min = Mathf.Min(newItem.Min, item.Min);
                    }
                    newItem.Max = newItem.Max + item.Max;
                    newItem.TierMin = Mathf.Min(newItem.TierMin, item.TierMin);
                    newItem.TierMax = Mathf.Max(newItem.TierMax, item.TierMax);
                }
                // 무슨 수를 새로 넣는 경우
                else
                {
                    // A new probabilistic non-card item starts with Min 0 and the row's Max.
                    if (item.Rate < 10000)
                    {
                        newItem.Min = 0;
                        newItem.Max = item.Max;
                        newItem.TierMin = item.TierMin;
                        newItem.TierMax = item.TierMax;
                    }
                    else
                    {
                        newItem.Min = item.Min;
                        newItem.Max = item.Max;
                        newItem.TierMin = item.TierMin;
                        newItem.TierMax = item.TierMax;
                    }
                }
                // 준 수가 Rate 확률인 경우 ***** item.ItemType.Equals((int)eShopItmType.Card) 카드 아이템 타입 하드 코딩 *****
                if (item.Rate < 10000)
                {
                    // A probabilistic non-card row sets the Min of the box's first card entry to
                    // 0, when one exists.
                    SpecBoxInfoItem itemCard = info.items.Find(a => a.ItemType == 4);
                    if (itemCard != null)
                    {
                        itemCard.Min = 0;
                    }
                }
            }


            // Type, index and rate come from the current row, so a merged entry ends with the
            // latest row's rate.
            newItem.ItemType = item.ItemType;
			newItem.ItemIdx = item.ItemIdx;
			newItem.Rate = item.Rate;

            // Only entries not yet listed are added; merged entries were changed in place through
            // the reference returned by Find.
            if (item.ItemType == 4)
            {
                if (!info.items.Exists(a => a.ItemIdx == item.ItemIdx))
                {
                    info.items.Add(newItem);
                }
            }
            else
            {
                if (!info.items.Exists(a => a.ItemType == item.ItemType))
                {
                    info.items.Add(newItem);
                }
            }
			// Stores the info back under its box index; for an existing box this is the same
			// object.
			MNSpecData.instance._specBoxInfoDic[item.BoxIdx] = info;
		}

		// The list is rebuilt from the dictionary, so its order follows dictionary enumeration;
		// ElementAt walks the dictionary on each call.
		for (int i=0; i < MNSpecData.instance._specBoxInfoDic.Count; i++) {
			MNSpecData.instance._specBoxInfoList.Add(MNSpecData.instance._specBoxInfoDic.ElementAt(i).Value);
		}
	}

	private void SetSpecCardLevel(List<PacketDataSpecCardLevelItem> data)
	{
		// The card level list is cleared and rebuilt in response order.
		MNSpecData.instance._specCardLevelList.Clear();
		for (int i = 0; i < data.Count; i++)
		{
			SpecCardLevel specCardLevel = new SpecCardLevel();
			PacketDataSpecCardLevelItem item = data[i];
			specCardLevel.Level = item.Level;
			specCardLevel.Piece = item.Piece;
			specCardLevel.Cost1 = item.Cost1;
			specCardLevel.Cost2 = item.Cost2;
			specCardLevel.Cost3 = item.Cost3;
			specCardLevel.Cost4 = item.Cost4;

			MNSpecData.instance._specCardLevelList.Add(specCardLevel);
		}
	}

	private void SetSpecLevel(List<PacketDataSpecLevelItem> data)
	{
		// The level list is cleared and rebuilt in response order.
		MNSpecData.instance._specLevelList.Clear();
		for (int i = 0; i < data.Count; i++)
		{
			SpecLevel specLevel = new SpecLevel();
			PacketDataSpecLevelItem item = data[i];
			specLevel.Level = item.Level;
			specLevel.StartExp = item.StartExp;
			specLevel.EndExp = item.EndExp;
			specLevel.JRwd = item.JRwd;

			MNSpecData.instance._specLevelList.Add(specLevel);
		}
	}

	private void SetSpecEpisode(List<PacketDataSpecEpisodeItem> data)
	{
		// The episode spec list is cleared and rebuilt with every star, all-clear and card field
		// copied.
		MNSpecData.instance._specEpisodeList.Clear();

		for (int i = 0; i < data.Count; i++) {
			SpecEpisode specEpisode = new SpecEpisode ();
			PacketDataSpecEpisodeItem item = data [i];
			specEpisode.Episode = item.Episode;
			specEpisode.Mode = item.Mode;
			specEpisode.Star1 = item.Star1;
			specEpisode.Star1Type = item.Star1Type;
			specEpisode.Star1Index = item.Star1Index;
			specEpisode.Star2Type = item.Star2Type;
			specEpisode.Star2 = item.Star2;
			specEpisode.Star2Index = item.Star2Index;
			specEpisode.Star3 = item.Star3;
			specEpisode.Star3Type = item.Star3Type;
			specEpisode.Star3Index = item.Star3Index;
			specEpisode.AllCType = item.AllCType;
			specEpisode.AllCIndex = item.AllCIndex;
			specEpisode.HSCardIdx = item.HSCardIdx;
			MNSpecData.instance._specEpisodeList.Add (specEpisode);
		}
	}
	private void SetUserEpisodeItem(PacketDataUserEpisodeItem data)
	{
		UserEpisode userEpiItem = new UserEpisode();
		PacketDataUserEpisodeItem item = data;
		userEpiItem.episode = item.episode;
		userEpiItem.mode = item.mode;
		userEpiItem.stage_total = item.stage_total;
		userEpiItem.star_total = item.star_total;
		userEpiItem.star1 = item.star1;
		userEpiItem.star2 = item.star2;
		userEpiItem.star3 = item.star3;
		userEpiItem.bonus = item.bonus;
		userEpiItem.allclear = item.allc;
		userEpiItem.reg_date = item.reg_date;

		// Replaces the entry with the same episode and mode, otherwise appends, so each pair
		// appears at most once through this path.
		if (MNUserData.instance._userEpisodeList.Exists (x=>x.episode == data.episode && x.mode == data.mode)) {
			int idx = MNUserData.instance._userEpisodeList.FindIndex (x=>x.episode == data.episode && x.mode == data.mode);
			MNUserData.instance._userEpisodeList[idx] = userEpiItem;
		}
		else
		{
			MNUserData.instance._userEpisodeList.Add(userEpiItem);
		}

	}

	private void SetUserEpisode(List<PacketDataUserEpisodeItem> data)
	{
		// Clears and rebuilds the whole episode list in response order.
		MNUserData.instance._userEpisodeList.Clear ();

		for (int i = 0; i < data.Count; i++) {
			UserEpisode userEpiItem = new UserEpisode ();
			PacketDataUserEpisodeItem item = data [i];
			userEpiItem.episode = item.episode;
			userEpiItem.mode = item.mode;
			userEpiItem.stage_total = item.stage_total;
			userEpiItem.star_total = item.star_total;
			userEpiItem.star1 = item.star1;
			userEpiItem.star2 = item.star2;
			userEpiItem.star3 = item.star3;
			userEpiItem.bonus = item.bonus;
			userEpiItem.allclear = item.allc;
			userEpiItem.reg_date = item.reg_date;
			MNUserData.instance._userEpisodeList.Add(userEpiItem);
		}
	}

	private void SetUserDeck(List<PacketDataUserDeckItem> data)
	{
		MNUserData.instance._userDeckList.Clear ();

		// Builds exactly three decks; when fewer come back, the missing ones copy deck 0. Example:
		// one returned deck fills all three entries from data[0], and an empty list throws on
		// data[0].
		for (int i = 0; i < 3; i++) {
			UserDeckData deckData = new UserDeckData ();

			int index = 0;
			if (i < data.Count) {
				index = i;
			}
			PacketDataUserDeckItem item = data [index];
			deckData.deck_idx = item.deck_idx;
			deckData.general_idx = item.general_idx;
			deckData.skill_idx = item.skill_idx;
			deckData.reg_date = item.reg_date;
			deckData.slotList.Clear ();
			// Slots with index 0 are left out, so slotList holds only filled slots in slot order.
			if (item.slot_1.Idx != 0) deckData.slotList.Add (item.slot_1.Idx);
			if (item.slot_2.Idx != 0) deckData.slotList.Add (item.slot_2.Idx);
			if (item.slot_3.Idx != 0) deckData.slotList.Add (item.slot_3.Idx);
			if (item.slot_4.Idx != 0) deckData.slotList.Add (item.slot_4.Idx);
			if (item.slot_5.Idx != 0) deckData.slotList.Add (item.slot_5.Idx);
			MNUserData.instance._userDeckList.Add (deckData);
		}
	}

    private void SetUserDeckItem(PacketDataUserSetDeckResult result)
	{
		// deck_idx is used directly as a list index, so it must be between 0 and 2 to match the
		// three entries SetUserDeck builds.
		UserDeckData selectedDeckData = MNUserData.instance._userDeckList [result.deck_idx];
        selectedDeckData.deck_idx = result.deck_idx;
        selectedDeckData.general_idx = result.general_idx;
		selectedDeckData.skill_idx = result.skill_idx;
        selectedDeckData.slotList.Clear();
        if (result.slot_1 != 0) selectedDeckData.slotList.Add(result.slot_1);
        if (result.slot_2 != 0) selectedDeckData.slotList.Add(result.slot_2);
        if (result.slot_3 != 0) selectedDeckData.slotList.Add(result.slot_3);
        if (result.slot_4 != 0) selectedDeckData.slotList.Add(result.slot_4);
        if (result.slot_5 != 0) selectedDeckData.slotList.Add(result.slot_5);
	}

	/// <summary>
	/// Clears the card list and rebuilds it, updating or inserting each card in the dictionary;
	/// unlike the single-card overload it keeps index 0 and skips the badge checks, and dictionary
	/// cards absent from the response stay.
	/// </summary>
	private void SetUserCard(List<PacketDataUserCardDataItem> data)
	{
		MNUserData.instance._userCardDataList.Clear ();

		for (int i = 0; i < data.Count; i++) {
			UserCardData userCardData = new UserCardData ();
			PacketDataUserCardDataItem item = data [i];
			userCardData.card_idx = item.Idx;
			userCardData.type = item.type;
			userCardData.race = item.race;
			userCardData.rank = item.rank;
			userCardData.level = item.level;
			userCardData.piece = item.piece;
            if (MNUserData.instance._userCardDataDic.ContainsKey(userCardData.card_idx))
            {
                MNUserData.instance._userCardDataDic[userCardData.card_idx] = userCardData;
            }
            else
            {
                MNUserData.instance._userCardDataDic.Add(userCardData.card_idx, userCardData);
            }

            MNUserData.instance._userCardDataList.Add(userCardData);
		}
	}

	private void SetFirstRewardInUserStage(int index, int firstReward)
	{
		// Changes the stored object in place; a stage index not in the dictionary is ignored.
		if (MNUserData.instance._userStageDic.ContainsKey(index))
		{
			UserStage temp = MNUserData.instance._userStageDic[index];
            temp.first_reward = firstReward;
		}
	}

	private void SetUserStage(List<PacketDataUserStageDataItem> data)
	{
		// Clears the list and rebuilds it, updating or inserting each stage in the dictionary by
		// index.
		MNUserData.instance._userStageList.Clear ();

		for (int i = 0; i < data.Count; i++) {
			UserStage userStage = new UserStage ();
			PacketDataUserStageDataItem item = data [i];
			userStage.index = item.Idx;
            if (userStage.clear != 1) {
                userStage.clear = item.clear;
            }
            userStage.star_1 = item.star_1;
			userStage.star_2 = item.star_2;
			userStage.star_3 = item.star_3;
			userStage.star_total = item.star_total;
			userStage.try_count = item.try_count;
			userStage.first_reward = item.first_reward;
			userStage.first_check = item.first_check;
			userStage.reg_date = item.reg_date;

			if (MNUserData.instance._userStageDic.ContainsKey (userStage.index)) {
				MNUserData.instance._userStageDic[userStage.index] = userStage;
			} else {
				MNUserData.instance._userStageDic.Add(userStage.index, userStage);
			}

			MNUserData.instance._userStageList.Add(userStage);
		}
	}

	private void SetSpecOption(List<PacketDataSpecOptionItem> data)
	{
		MNUserData.instance._userStageList.Clear ();
        
		for (int i = 0; i < data.Count; i++) {
			// Options whose id is not defined in eOptionType are skipped.
			if(Enum.IsDefined(typeof(eOptionType), data[i].option_id))
			{
				SpecOption specOption = new SpecOption();
				specOption.SetData(data[i]);
				MNSpecData.instance.PushSpecOptionData(specOption);
			}
		}

		// The energy charge time comes from the DefaultEnergyTerm option; int.Parse throws if that
		// value is not numeric.
		MNTimeControl.instance.requiredTimeForEnergyCharge = int.Parse(MNSpecData.instance.GetOption(eOptionType.DefaultEnergyTerm).option_value);
	}

	private void SetSpecDailyBonus(List<PacketDataSpecDailyBonusItem> data)
	{
		// The daily bonus list is cleared and rebuilt in response order.
		MNSpecData.instance._specDailyBonusList.Clear();
        
		for (int i = 0; i < data.Count; i++)
		{
			SpecDailyBonus specDailyBonus = new SpecDailyBonus();
			PacketDataSpecDailyBonusItem item = data[i];
			specDailyBonus.Day = item.Day;
			specDailyBonus.Type = item.ItemType;
			specDailyBonus.Idx = item.Idx;
			specDailyBonus.ImgIdx = item.ImgIdx;
			specDailyBonus.Cnt = item.Cnt;
			
			MNSpecData.instance._specDailyBonusList.Add(specDailyBonus);
		}
	}

	private void SetGameDailyQuest(List<PacketDataGameDailyQuestItem> data, int changedIdx = 0)
	{
		// With changedIdx above 0 each returned quest is written into the dictionary without
		// touching the list, QType 99 under AllClear and others under their Idx with a UI row
		// refresh; otherwise list and dictionary are rebuilt and the whole UI list refreshed.
		if (changedIdx > 0)
		{
			for (int i = 0; i < data.Count; i++)
			{
				GameDailyQuest gameDailyQuest = new GameDailyQuest();
				PacketDataGameDailyQuestItem item = data[i];
				gameDailyQuest.mid = item.mid;
				gameDailyQuest.Idx = item.Idx;
				gameDailyQuest.QType = item.QType;
				gameDailyQuest.CheckType = item.CheckType;
				gameDailyQuest.QName = item.QName;
				gameDailyQuest.QDesc = item.QDesc;
				gameDailyQuest.Qval1 = item.Qval1;
				gameDailyQuest.Qval2 = item.Qval2;
				gameDailyQuest.Qval3 = item.Qval3;
				gameDailyQuest.ItemType = item.ItemType;
				gameDailyQuest.ItemIdx = item.ItemIdx;
				gameDailyQuest.Cnt = item.Cnt;
				gameDailyQuest.ClearCnt = item.ClearCnt;
                // ClearTempCnt starts equal to ClearCnt.
                gameDailyQuest.ClearTempCnt = gameDailyQuest.ClearCnt;
				gameDailyQuest.ClearState = item.ClearState;

				if (item.QType == 99)
				{
					MNUserData.instance._gameDailyQuestDic[eDQType.AllClear] = gameDailyQuest;
				}
				else
				{
					MNUserData.instance._gameDailyQuestDic[((eDQType)gameDailyQuest.Idx)] = gameDailyQuest;
					if (CvsDailyQuest.instance != null)
					{
						CvsDailyQuest.instance.RefreshQuestList((eDQType)gameDailyQuest.Idx);
					}
				}
			}
		}
		else
		{
			MNUserData.instance._gameDailyQuestList.Clear();
        
			for (int i = 0; i < data.Count; i++)
			{
				GameDailyQuest gameDailyQuest = new GameDailyQuest();
				PacketDataGameDailyQuestItem item = data[i];
				gameDailyQuest.mid = item.mid;
				gameDailyQuest.Idx = item.Idx;
				gameDailyQuest.QType = item.QType;
				gameDailyQuest.CheckType = item.CheckType;
				gameDailyQuest.QName = item.QName;
				gameDailyQuest.QDesc = item.QDesc;
				gameDailyQuest.Qval1 = item.Qval1;
				gameDailyQuest.Qval2 = item.Qval2;
				gameDailyQuest.Qval3 = item.Qval3;
				gameDailyQuest.ItemType = item.ItemType;
				gameDailyQuest.ItemIdx = item.ItemIdx;
				gameDailyQuest.Cnt = item.Cnt;
				gameDailyQuest.ClearCnt = item.ClearCnt;
                gameDailyQuest.ClearTempCnt = gameDailyQuest.ClearCnt;
				gameDailyQuest.ClearState = item.ClearState;
            
				MNUserData.instance._gameDailyQuestList.Add(gameDailyQuest);
            
				if (MNUserData.instance._gameDailyQuestDic.ContainsKey((eDQType)gameDailyQuest.Idx))
				{
					MNUserData.instance._gameDailyQuestDic[(eDQType)gameDailyQuest.Idx] = gameDailyQuest;
				}
				else
				{
					MNUserData.instance._gameDailyQuestDic.Add((eDQType)gameDailyQuest.Idx, gameDailyQuest);
				}
			}
			if (CvsDailyQuest.instance != null)
			{
				CvsDailyQuest.instance.RefreshQuestList();
			}
		}
        
		// The clear reward check runs after either path.
		GameUtils.CheckDailyQuestClearReward();
	}

	/// <summary>
	/// Turns gains into display entries with type ids 1 gold, 2 jewel, 3 energy and 4 card; only
	/// positive currency amounts are included, and each card is also updated or inserted, new cards
	/// before existing ones.
	/// </summary>
	public List<RewardBoxCommon> SetRewardBoxCommonList(int add_gold, int add_jewel, int add_energy, PacketDataAddCardItem add_card)
	{
		List<RewardBoxCommon> rewardBoxCommonList = new List<RewardBoxCommon>();

		if (add_gold > 0)
		{
			RewardBoxCommon temp = new RewardBoxCommon();
			temp.ItemTypeIdx = 1;
			temp.ItemIdx = 0;
			temp.Count = add_gold;
			rewardBoxCommonList.Add(temp);
		}

		if (add_jewel > 0)
		{
			RewardBoxCommon temp = new RewardBoxCommon();
			temp.ItemTypeIdx = 2;
			temp.ItemIdx = 0;
			temp.Count = add_jewel;
			rewardBoxCommonList.Add(temp);
		}
        
		if (add_energy > 0)
		{
			RewardBoxCommon temp = new RewardBoxCommon();
			temp.ItemTypeIdx = 3;
			temp.ItemIdx = 0;
			temp.Count = add_energy;
			rewardBoxCommonList.Add(temp);
		}

		for (int i = 0; i < add_card.new_card.Count; i++)
		{
			RewardBoxCommon temp = new RewardBoxCommon();
			temp.ItemTypeIdx = 4;
			temp.ItemIdx = add_card.new_card[i].Idx;
			// A card entry's Count is the pieces added, while level and piece are the card's
			// totals.
			temp.Count = add_card.new_card[i].add_piece;
            temp.level = add_card.new_card[i].level;
            temp.piece = add_card.new_card[i].piece;
			rewardBoxCommonList.Add(temp);
            
            SetUserCard(add_card.new_card[i]);
		}
		for (int i = 0; i < add_card.exist_card.Count; i++)
		{
			RewardBoxCommon temp = new RewardBoxCommon();
			temp.ItemTypeIdx = 4;
			temp.ItemIdx = add_card.exist_card[i].Idx;
			temp.Count = add_card.exist_card[i].add_piece;
            temp.level = add_card.exist_card[i].level;
            temp.piece = add_card.exist_card[i].piece;
			rewardBoxCommonList.Add(temp);
            
            SetUserCard(add_card.exist_card[i]);
        }

		return rewardBoxCommonList;
	}

	public void OpenRewardBox(int addGold, int addJewel, int addEnergy, PacketDataAddCardItem addCard, int boxIdx = 0)
	{
		// A positive boxIdx is stored in two static popup fields; 0 leaves the earlier values.
		if (boxIdx > 0)
		{
			PopupBoxRewardCommon.boxIndex = boxIdx;
			PopupEpisodeRewardBoxInfo.boxIndex = boxIdx;
		}

		List<RewardBoxCommon> rewardBoxCommonList = instance.SetRewardBoxCommonList(addGold, addJewel, addEnergy, addCard);
		CvsTopBar.instance.RefreshUserInfo(true);

		// No popup opens when nothing was gained.
		if (rewardBoxCommonList.Count != 0)
		{
			PopupBoxRewardCommon popupComp = MNUI.instance.OnActiveCanvas(eCanavs.PopupBoxRewardCommon) as PopupBoxRewardCommon;
			if (popupComp != null)
				popupComp.SetReward(rewardBoxCommonList);
		}
	}
#endregion
    #region 5.게이지수집 컨트롤
    private void SetChallengeBasicInfo(PacketDataChallengeInfoItem challBasicInfoDt)
    {
        // The challenge info object is replaced, not updated field by field.
        UserChallengeInfo challInfo = new UserChallengeInfo();
        challInfo.CopyData(challBasicInfoDt);
        MNUserData.instance._challengeInfo = challInfo;
    }

    private void SetChallengeOneRoundData(PacketDataChallengeStageItem roundDt)
    {
        SpecChallengeRound challRound = new SpecChallengeRound();
        challRound.CopyData(roundDt);
        // round is one-based: round 3 writes index 2, so the list must already hold at least that
        // many rounds.
        MNUserData.instance._challengeRoundList[roundDt.round - 1] = challRound;
    }

    private void RefreshChallengeInfo(PacketDataChallengeInfo packetChallData)
    {
        // Replaces the info and every stored round; the shuffle cache is replaced only when the
        // response includes it, otherwise the earlier cache stays.
        SetChallengeBasicInfo(packetChallData.result.challenge_info);
        MNUserData.instance._challengeRoundList.Clear();
        for (int i = 0; i < packetChallData.result.challenge_stage.Count; i++)
        {
            SpecChallengeRound challRound = new SpecChallengeRound();
            challRound.CopyData(packetChallData.result.challenge_stage[i]);
            MNUserData.instance._challengeRoundList.Add(challRound);
        }
        
        ChallengeShuffleCacheCard cache = new ChallengeShuffleCacheCard();
        if (packetChallData.result.challenge_cache_card != null) {
            cache.CopyData(packetChallData.result.challenge_cache_card);
            MNUserData.instance._challShuffleCacheCard = cache;
        }

        // 주간 리셋타임 카운트 다운 기준값, 타이머 시작 
        MNUserData.instance._challengeExpire_time = packetChallData.result.cl_expire_time;
		// The TwoDay timer starts with requiredTimeForTwoDay minus cl_expire_time, the same
		// remaining-time pattern as the other timers.
		int requiredtime = MNTimeControl.instance.requiredTimeForTwoDay - packetChallData.result.cl_expire_time;
        MNTimeControl.instance.StartTimeData(TimeType.TwoDay, requiredtime);
    }
    private void SetGoblinShopInfo(List<PacketDataChallengeGShopInfo> packetGShopList)
    {
        // A null list keeps the earlier shop data, which covers the optional shop_info in round
        // end.
        if (packetGShopList != null)
        {
            MNSpecData.instance._challengeGShopDataList.Clear();
            for (int i = 0; i < packetGShopList.Count; i++)
            {
                SpecChallengeGShop gshopDt = new SpecChallengeGShop();
                gshopDt.CopyData(packetGShopList[i]);
                MNSpecData.instance._challengeGShopDataList.Add(gshopDt);
            }
        }
    }

    #endregion

    #endregion

    [Serializable]
    public partial class RequestPacketDataBase
    {
        /// <summary>
        /// One queued request: the type, parameters and cauidBase flag that
        /// SendFirstPacketInProtocolQueue passes to Protocol_Send.
        /// </summary>
        public RequestPacketDataBase(NetWork_Type networkType, JSONObject param = null, bool cauidBase = false)
        {
            this.networkType = networkType;
            this.param = param;
            this.cauidBase = cauidBase;
        }
    }

    [Serializable]
    public partial class CallbackFuncBase
    {
        /// <summary>
        /// Pairs a callback with the network type whose response must arrive before
        /// CallbackFuncProtocolSended runs it.
        /// </summary>
        public CallbackFuncBase(NetWork_Type networkType, Action callFunc = null)
        {
            this.networkType = networkType;
            this.callFunc = callFunc;
        }
    }

    /// <summary>
    /// A parameterless UnityEvent subclass; the Serializable attribute lets Unity serialize it as a
    /// field.
    /// </summary>
    [Serializable]
    public class evCallBackNet : UnityEngine.Events.UnityEvent
    {
    }
}
