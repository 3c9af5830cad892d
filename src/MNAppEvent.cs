/*
 * Builds analytics events for the game and hands each one to both MNFacebook.instance.LogEvent and
 * MNFirebase.instance.LogEvent; a few error paths send to only one of them. A lazily created
 * singleton owns one shared paramDic. Each send method fills it, passes it on and clears it after
 * the send, so two events must never be filled at the same time. Currency events compare each
 * reported change with a prevCcy snapshot that SetPrevCcies seeds and that is refreshed one frame
 * after each event. Stage events read stageEndData, filled by SetStageEndData and
 * LevelPlay_Start_SendEvent, and day counts use _lastEventTime from SetLastEventTime. Loading
 * times are buffered in PerformanceMeasure until the SDKs and user data are ready, then flushed.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using System.Globalization;
using Debug = UnityEngine.Debug;

/// <summary>
/// Holds state between calls, so the order in which callers use it matters: snapshot balances
/// before currency events, start a stage before ending it, and set the event time before day counts
/// are taken.
/// </summary>
public class MNAppEvent
{
    /// <summary>
    /// Backing field for the instance property; stays null until the first access.
    /// </summary>
    private static MNAppEvent _instance;
    /// <summary>
    /// Only checked for energy in CurrencySink_SendEvent: an energy change exactly equal to this
    /// value is logged as 0 instead of its own size.
    /// </summary>
    const int ENERGY_MAX = 123456789;
    // Tutorial funnel step sent when the reward popup of tutorial 4 closes.
    public const string ftueEvent_06_2Tutorial4_2 = "06-2. Tutorial: 4-2 Reward Closed";
    /// <summary>
    /// One scratch parameter set reused by every event. Each sender adds keys, sends, then clears
    /// it, so a key from one event can never ride along on the next. Because LogEvent usually
    /// receives this same object and clears it, callers must not read it after sending.
    /// </summary>
    private Dictionary<string, object> paramDic;
    /// <summary>
    /// Creates the singleton and runs Init on first access. Later calls return the same object, so
    /// the log handler is attached only once.
    /// </summary>
    public static MNAppEvent instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MNAppEvent();
                _instance.Init();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Must run before any send method, because they all write into paramDic and the currency
    /// methods read prevCcy.
    /// </summary>
    private void Init()
    {
        paramDic = new Dictionary<string, object>();
        // From here on every Unity log message passes through the instance LogError handler, which
        // forwards errors and exceptions as "Error" events.
        Application.logMessageReceived += LogError;

        // SetPrevCcies may already have created the snapshot; otherwise it starts at all zero
        // balances.
        if (prevCcy == null)
        {
            prevCcy = new PrevCurrencies();
        }
    }

    /// <summary>
    /// Log callback. Returns quietly while MNFirebase.instance is null, so errors logged before
    /// that object exists are not forwarded.
    /// </summary>
    private void LogError(string logString, string stackTrace, LogType type)
    {
        if (MNFirebase.instance == null)
        {
            return;
        }

        // Warnings, asserts and plain logs are ignored; only Error and Exception become events,
        // with the Unity-supplied message and stack text.
        if (type == LogType.Error || type == LogType.Exception)
        {
            paramDic["LogString"] = logString;
            paramDic["StackTrace"] = stackTrace;

            MNFirebase.instance.LogEvent("Error", paramDic);
            // Cleared after the send so the next event starts empty; this handler shares paramDic
            // with all other senders.
            paramDic.Clear();
        }
    }

    /// <summary>
    /// Static entry point for reporting an error with context. It builds a full managed stack trace
    /// with file and line per frame, adds the Unity stack trace and the user's cauid when user data
    /// exists, and sends the result only to Firebase.
    /// </summary>
    public static void LogError(string logMessage)
    {
        // The singleton's shared StringBuilder is reused, so it is emptied first to drop text left
        // by an earlier call.
        instance.stringBuilder.Clear();
        StackTrace trace = new StackTrace(true);
        // One block of method, file and line per frame, starting with this method itself. File and
        // line come from debug symbols and can be empty or zero without them.
        for (int i = 0; i < trace.FrameCount; ++i)
        {
            StackFrame frame = trace.GetFrame(i);
            instance.stringBuilder.AppendFormat("Method: {0} \nFile: {1} \nLine Number: {2} \n", frame.GetMethod(), frame.GetFileName(), frame.GetFileLineNumber());
        }
        // cauid is added only when user data exists, so early errors are sent without it.
        if (MNUserData.instance != null)
        {
            instance.paramDic["cauid"] = MNUserData.instance.cauid;
        }
        instance.paramDic["StackTraceC#"] = instance.stringBuilder.ToString();
        instance.paramDic["StackTraceUnity"] = StackTraceUtility.ExtractStackTrace();
        // An empty or null message adds no LogString key rather than an empty value.
        if (!string.IsNullOrEmpty(logMessage))
        {
            instance.paramDic["LogString"] = logMessage;
        }

        // The collected parameters go only to Firebase; unlike LogEvent, Facebook is not called.
        MNFirebase.instance.LogEvent("Error", instance.paramDic);
        instance.paramDic.Clear();
    }

    /// <summary>
    /// Returns false and sends nothing when checkingObj is not null. Otherwise it reports an
    /// "Error" with both stack traces and returns true, so callers can write `if (LogIsNull(x))
    /// return;`. The appeventSDK argument picks one SDK.
    /// </summary>
    public bool LogIsNull(object checkingObj, string logMessage = null, eAppEventSDK appeventSDK = eAppEventSDK.Firebase)
    {
        if (checkingObj != null)
        {
            return false;
        }

        StackTrace trace = new StackTrace(true);
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < trace.FrameCount; ++i)
        {
            StackFrame frame = trace.GetFrame(i);
            // Unlike the static LogError, each frame line is built with string.Format and newline
            // appended separately into a local builder, so the shared stringBuilder is left
            // untouched.
            stringBuilder.Append(string.Format("Method: {0} \nFile: {1} \nLine Number: {2}", frame.GetMethod(), frame.GetFileName(), frame.GetFileLineNumber()));
            stringBuilder.Append("\n");
        }

        paramDic["StackTraceC#"] = stringBuilder.ToString();
        paramDic["StackTraceUnity"] = StackTraceUtility.ExtractStackTrace();

        if (logMessage != null)
        {
            paramDic["LogString"] = logMessage;
        }

        // Any eAppEventSDK value other than Facebook or Firebase sends nothing, but the dictionary
        // is still cleared and true is returned.
        if (appeventSDK == eAppEventSDK.Facebook)
        {
            MNFacebook.instance.LogEvent("Error", paramDic);
        }
        else if (appeventSDK == eAppEventSDK.Firebase)
        {
            MNFirebase.instance.LogEvent("Error", paramDic);
        }

        paramDic.Clear();

        return true;
    }

    /// <summary>
    /// SDK별 로그
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="parameters"></param>
    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        // Facebook is called before Firebase with the same dictionary, which is usually paramDic
        // itself.
        MNFacebook.instance.LogEvent(eventName, parameters);
        MNFirebase.instance.LogEvent(eventName, parameters);

        // When parameters is paramDic, this clear empties the caller's dictionary as well, after
        // both SDKs have been called.
        paramDic.Clear();
    }
    /// <summary>
    /// Single-parameter variant used by the tutorial funnel. It does not touch paramDic but still
    /// clears it, so any partly filled parameters are dropped.
    /// </summary>
    void LogEvent(string eventName, string parameterName, object parameterValue)
    {
        MNFacebook.instance.LogEvent(eventName, parameterName, parameterValue);
        MNFirebase.instance.LogEvent(eventName, parameterName, parameterValue);

        paramDic.Clear();
    }

    /// <summary>
    /// 튜토리얼 단계별 로그 보냄
    /// </summary>
    public void FirstTimeUserExperiece_SendEvent(string value, int tutorialStep)
    {
        // Steps are only sent in rising order and each step at most once per account. The last
        // sent step is stored per cauid, so a repeated or lower step number returns at once.
        // Example: stored 3, call with 3 → skipped; call with 4 → sent and 4 stored.
        if (GetFirstTimeStep() >= tutorialStep)
            return;

        if (MNUserData.instance != null)
        {
            string devStr = "";
            // Staff accounts get "_DEV" appended to the event name, giving them separate event
            // names. The same check appears in every sender below.
            if (MNUserData.instance.staff == "Y")
                devStr = "_DEV";

            // exist decides the event name: "Y" sends only LAUNCH_FUNNEL, "N" sends both names.
            // Any other value sends nothing, yet the step below is still stored.
            if (MNUserData.instance.exist == "Y")
            {
                LogEvent("LAUNCH_FUNNEL" + devStr, "STEP", value);
            }
            else if (MNUserData.instance.exist == "N")
            {
                LogEvent("INITIAL_LAUNCH_FUNNEL" + devStr, "STEP", value);
                LogEvent("LAUNCH_FUNNEL" + devStr, "STEP", value); //최초 튜토리얼 로그를 보지 않는 쪽에서 누락되지 않도록 함께 보낸다.
            }

            // The step is saved only when user data exists, so without it the same step will be
            // sent again on a later call.
            PlayerPrefEx.setInt(MNUserData.instance.cauid + "_tutorialStep", tutorialStep);
        }
        Debug.Log("------------------------------- " + value);
    }

    /// <summary>
    /// 마지막 튜토리얼 단계 확인
    /// </summary>
    /// <returns></returns>
    public int GetFirstTimeStep()
    {
        // Reads the step stored under the current cauid, or -1 when none is stored, so the first
        // real step (0 or above) always passes the check in FirstTimeUserExperiece_SendEvent.
        return PlayerPrefEx.getInt(MNUserData.instance.cauid + "_tutorialStep", -1);
    }

    /////////CURRENCY SINK/////////
    private readonly string[] CURRENCY_FLOW_TYPE = new string[] { "Earned", "Free", "Buy", "Consumed", "AD" };

    /// <summary>
    /// Numeric values for CURRENCY_FLOW_PN: 1 for a change of zero or more, 2 for a negative
    /// change.
    /// </summary>
    private readonly int EARNED = 1;
    private readonly int CONSUMED = 2;

    /// <summary>
    /// Used only as indexes into CURRENCY_FLOW_TYPE via casts, e.g. (int)eCcyFlow.Buy is 2, which
    /// selects "Buy". The member order must stay the same as the array order.
    /// </summary>
    private enum eCcyFlow
    {
        Earned,  //획득
        Free,  // 무료
        Buy,  //유료
        Consumed,  // 소모
        AD  // 광고
    }

    /// <summary>
    /// Each member's name, upper-cased, becomes part of the event name (Gold →
    /// "CURRENCY_SINK_GOLD"), so renaming a member renames its event. Exp has no balance field
    /// anywhere in this file.
    /// </summary>
    public enum eCcyType
    {
        Gold = 1,
        Jewel = 2,
        Energy = 3,
        SDoubler = 6,
        Stone = 7,
        WStone = 8,
        Exp = 9,
        TICKET = 10,
    }

    /// <summary>
    /// Snapshot of the balances as of the last currency event, used to report each balance before
    /// an event and to check that changes add up. Exp is not tracked.
    /// </summary>
    class PrevCurrencies
    {
        public int gold;
        public int jewel;
        public int energy;
        public int wStone;
        public int swStone;
        public int wStoneDbler;
        public int arenaTicket;

        /// <summary>
        /// Reads the current balance for one currency into its field and returns it. Gold and jewel
        /// are cast to int. Exp and any other unlisted type return -1 and change nothing.
        /// </summary>
        public int UpdateCcy(eCcyType ccyType)
        {
            MNUserData userdata = MNUserData.instance;
            switch (ccyType)
            {
                case eCcyType.Gold:
                    return gold = (int)userdata.gold;

                case eCcyType.Jewel:
                    return jewel = (int)userdata.jewel;

                case eCcyType.Energy:
                    return energy = userdata.energy;

                case eCcyType.SDoubler:
                    return wStoneDbler = userdata.w_stone_double;

                case eCcyType.Stone:
                    return wStone = userdata.w_stone;

                case eCcyType.WStone:
                    return swStone = userdata.sw_stone;

                case eCcyType.TICKET:
                    return arenaTicket = userdata.arena_ticket;
            }

            return -1;
        }

        /// <summary>
        /// Defers the refresh by one frame using the MovementEffects Timing coroutine runner. All
        /// events for the same currency sent within one frame therefore compare against the same
        /// older snapshot.
        /// </summary>
        public void UpdateCcyAfterFrame(eCcyType ccyType)
        {
            Timing.RunCoroutine(UpdateCcyCoroutine(ccyType));
        }

        /// <summary>
        /// Same per-currency reads as UpdateCcy, run after waiting one frame; the return value is
        /// not needed here.
        /// </summary>
        IEnumerator<float> UpdateCcyCoroutine(eCcyType ccyType)
        {
            yield return Timing.WaitForOneFrame;

            switch (ccyType)
            {
                case eCcyType.Gold:
                    gold = (int)MNUserData.instance.gold;
                    break;
                case eCcyType.Jewel:
                    jewel = (int)MNUserData.instance.jewel;
                    break;
                case eCcyType.Energy:
                    energy = MNUserData.instance.energy;
                    break;
                case eCcyType.SDoubler:
                    wStoneDbler = MNUserData.instance.w_stone_double;
                    break;
                case eCcyType.Stone:
                    wStone = MNUserData.instance.w_stone;
                    break;
                case eCcyType.WStone:
                    swStone = MNUserData.instance.sw_stone;
                    break;
                case eCcyType.TICKET:
                    arenaTicket = MNUserData.instance.arena_ticket;
                    break;
            }
        }

        /// <summary>
        /// Returns the stored balance without reading user data, or -1 for Exp and other unlisted
        /// types.
        /// </summary>
        public int GetCCy(eCcyType ccyType)
        {
            switch (ccyType)
            {
                case eCcyType.Gold: return gold;
                case eCcyType.Jewel: return jewel;
                case eCcyType.Energy: return energy;
                case eCcyType.SDoubler: return wStoneDbler;
                case eCcyType.Stone: return wStone;
                case eCcyType.WStone: return swStone;
                case eCcyType.TICKET: return arenaTicket;
            }

            return -1;
        }
    }

    /// <summary>
    /// Created in Init or SetPrevCcies. It holds zeros until SetPrevCcies copies real balances, so
    /// balances before that call are logged as 0.
    /// </summary>
    PrevCurrencies prevCcy;


    /// <summary>
    /// 재화 변동시 보냄
    /// </summary>
    public void CurrencySink_SendEvent(string flowSpecific, int changeAmount, eCcyType currencyType, string flowType = null)
    {
        // Zero changes send nothing. This lets callers pass every currency from a server reply
        // without checking which ones actually changed.
        if (changeAmount == 0)
        {
            return;
        }

        if (MNUserData.instance == null)
        {
            return;
        }

        MNUserData userdata = MNUserData.instance;
        string devStr = "";
        if (userdata.staff == "Y")
            devStr = "_DEV";

        // This runs after the zero check, so such an event is still sent, with amount 0, flow
        // "Earned" and CURRENCY_FLOW_PN 1.
        if (ENERGY_MAX == changeAmount && currencyType == eCcyType.Energy)
        {
            changeAmount = 0;
        }

        // Callers that pass no flow type get "Earned" for zero or positive amounts and "Consumed"
        // for negative ones (indexes 0 and 3 of CURRENCY_FLOW_TYPE).
        if (null == flowType)
            flowType = (changeAmount >= 0) ? CURRENCY_FLOW_TYPE[0] : CURRENCY_FLOW_TYPE[3];

        // Adds the balance-before key for the event's currency. Gold uses the gold key with the
        // gold snapshot, but jewel also writes the gold key, using the gold snapshot. SDoubler
        // shares the WSTONE key name with WStone, using its own snapshot.
        if (eCcyType.Gold == currencyType || eCcyType.Jewel == currencyType)
        {
            paramDic["PLAYER_GOLD_BALANCE_BEFORE_EVENT"] = prevCcy.gold;
        }
        else if (eCcyType.Energy == currencyType)
        {
            paramDic["PLAYER_ENERGY_BALANCE_BEFORE_EVENT"] = prevCcy.energy;
        }
        else if (eCcyType.Stone == currencyType)
        {
            paramDic["PLAYER_STONE_BALANCE_BEFORE_EVENT"] = prevCcy.wStone;
        }
        else if (eCcyType.WStone == currencyType)
        {
            paramDic["PLAYER_WSTONE_BALANCE_BEFORE_EVENT"] = prevCcy.swStone;
        }
        else if (eCcyType.SDoubler == currencyType)
        {
            paramDic["PLAYER_WSTONE_BALANCE_BEFORE_EVENT"] = prevCcy.wStoneDbler;
        }
        else if (eCcyType.TICKET == currencyType)
        {
            paramDic["PLAYER_TICKET_BALANCE_BEFORE_EVENT"] = prevCcy.arenaTicket;
        }

        // Exp, or any type not listed above, adds no key, so the dictionary stays empty (it is
        // empty on entry because every send clears it) and the method returns without sending.
        if (paramDic.Count == 0)
        {
            Debug.Log("_______________________________________CurrencySink_SendEvent Fail");
            return;
        }

        paramDic["valueToSum"] = changeAmount;
        paramDic["PLAYER_CLEARED_STAGES"] = userdata.GetClearedStageCount();
        paramDic["COUNT_STARS_EARNED_IN_TOTAL"] = userdata.star;
        // This is the total stars divided by the cleared stage count, or 0 when no stage is cleared.
        paramDic["AVERAGE_STARS_EARNED"] = userdata.GetClearedStageCount() == 0 ? 0f : (float)userdata.star / (float)userdata.GetClearedStageCount();
        paramDic["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"] = prevCcy.jewel;
        // pay_total is divided by 100, e.g. 1999 becomes 19.99.
        paramDic["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = userdata.pay_total / 100f;
        paramDic["PLAYER_TOTAL_PURCHASE_COUNT"] = userdata.pay_cnt;
        paramDic["CURRENCY_FLOW_PN"] = (changeAmount >= 0) ? EARNED : CONSUMED;
        paramDic["CURRENCY_FLOW_TYPE_SPECIFIC"] = flowSpecific;
        paramDic["CURRENCY_FLOW_TYPE"] = flowType;
        // The place label comes from the network request currently selected in MNNetwork, not from
        // a caller argument, so it reflects whatever request triggered this event.
        paramDic["WHERE"] = CanvasTypeToFlowPlace(MNNetwork.instance._selectNetwork, currencyType);

        LogEvent("CURRENCY_SINK_" + currencyType.ToString().ToUpper() + devStr, paramDic);

        // Reads the live balance after the change, for the consistency check below; stays -1 for
        // Exp, which is unreachable here after the empty-dictionary return.
        int serverHas = -1;
        switch (currencyType)
        {
            case eCcyType.Gold:
                serverHas = (int)userdata.gold;
                break;
            case eCcyType.Jewel:
                serverHas = (int)userdata.jewel;
                break;
            case eCcyType.Energy:
                serverHas = userdata.energy;
                break;
            case eCcyType.SDoubler:
                serverHas = userdata.w_stone_double;
                break;
            case eCcyType.Stone:
                serverHas = userdata.w_stone;
                break;
            case eCcyType.WStone:
                serverHas = userdata.sw_stone;
                break;
            case eCcyType.TICKET:
                serverHas = userdata.arena_ticket;
                break;
        }

        // Expects the old snapshot plus the change to equal the live balance. Example: snapshot
        // gold 500, change -200, live gold 300 → no warning; a live gold of 250 would log the
        // warning. The event has already been sent either way.
        if (changeAmount + prevCcy.GetCCy(currencyType) != serverHas)
        {
            Debug.LogWarning("Currency Tracking Failed - some missing of tracking detected");
        }

        // The snapshot for this currency is refreshed one frame later.
        prevCcy.UpdateCcyAfterFrame(currencyType);

        Debug.Log("_______________________________________CurrencySink_SendEvent");
    }
    /////////CURRENCY SINK/////////

    ///// 레벨 시작////////
    /// <summary>
    /// 스테이지 들어가기전에 보냄
    /// </summary>
    public void LevelPlay_Start_SendEvent(PacketDataGameStageStartResult stageInfo)
    {
        if (MNUserData.instance == null)
        {
            return;
        }

        MNUserData userdata = MNUserData.instance;
        string devStr = "";
        if (userdata.staff == "Y")
            devStr = "_DEV";

        // The start time from the stage-start packet becomes _lastEventTime, which this and later
        // senders use for PLAYER_SINCE_REGISTERED.
        SetLastEventTime(stageInfo.startTime);
        // Total stars divided by last_stage, or 0 when the player has no stars. Example: 45 stars
        // over 15 stages gives 3.0.
        double averageStar = userdata.star == 0 ? 0 : (double)userdata.star / (double)userdata.last_stage;

        int daysAfterLogin = -1;
        // Days from the registration date to _lastEventTime, truncated; -2 when reg_date is null
        // or unparsable.
        daysAfterLogin = GetDayDiff(userdata.reg_date, _lastEventTime);

        UserStage stageData = MNUserData.instance.GetUserStageInfo(stageInfo.Index);
        // Stores the packet's try count into the UserStage returned by GetUserStageInfo, so the
        // counts below, and any other reader of that object, see the count that includes this
        // attempt.
        stageData.try_count = stageInfo.try_count;

        // Turns a 1-based index into "group-position". With a LEVELBALL_CNT of 10, index 23 gives
        // (22/10)+1 = 3 and (22%10)+1 = 3, i.e. "03-3". Indexes of 0 or less are replaced with
        // "N/A" just below.
        string stageName = string.Format("{0:00}-{1}", (stageInfo.Index - 1) / GameUtils.LEVELBALL_CNT + 1, ((stageInfo.Index - 1) % GameUtils.LEVELBALL_CNT) + 1);
        if (stageInfo.Index <= 0)
            stageName = "N/A";

        // modeIdx 1 to 4 map to labels; any other value leaves STAGE_MODE as an empty string.
        int stgeMode = MNSpecData.instance.GetStageReward(stageInfo.Index).specStageData.modeIdx;
        string stgeModeStr = string.Empty;
        switch (stgeMode)
        {
            case 1: stgeModeStr = "Attack-Normal"; break;
            case 2: stgeModeStr = "Attack-Boss"; break;
            case 3: stgeModeStr = "Defence"; break;
            case 4: stgeModeStr = "Elite"; break;
        }

        // The stage's star record before this attempt is kept for LevelPlay_END_SendEvent, which
        // reports it when the stage is cleared.
        stageEndData.prevStarCount = stageData.star_total;

        paramDic["valueToSum"] = stageInfo.Index;
        paramDic["STAGE_NUMBER"] = stageInfo.Index;
        paramDic["STAGE_NAME"] = stageName;
        paramDic["STAGE_MODE"] = stgeModeStr;
        paramDic["STONE_DOUBLER"] = userdata.w_stone_double > 0 ? "DOUBLER ON" : "DOUBLER OFF";
        // try_count already includes this attempt, hence the minus one. Example: try 3, clear 1
        // gives played 2 and failed 3-1-1 = 1.
        paramDic["PREVIOUSLY_PLAYED_COUNT"] = stageData.try_count - 1; //이번에
        paramDic["PREVIOUSLY_CLEARED_COUNT"] = stageData.clear;
        paramDic["PREVIOUSLY_FAIL_COUNT"] = stageData.try_count - stageData.clear - 1; //이번 때문에
        paramDic["PREVIOUS_RECORD_NUMBER_OF_STARS"] = stageData.star_total;
        paramDic["PLAYER_CID"] = userdata.cauid;
        paramDic["PLAYER_NAME"] = userdata.nickname;
        paramDic["PLAYER_LEVEL"] = userdata.level;
        // Progress is shown as the next stage after the last cleared one, e.g. last_stage 14 → 15.
        paramDic["PLAYER_PROGRESS"] = userdata.last_stage + 1;
        paramDic["PLAYER_CLEARED_STAGES"] = userdata.last_stage;
        paramDic["COUNT_STARS_EARNED_IN_TOTAL"] = userdata.star;
        paramDic["AVERAGE_STARS_EARNED"] = averageStar;
        paramDic["PLAYER_UNLOCKED_CARDS"] = GameUtils.GetUnlockedCardCount();
        paramDic["PLAYER_OBTAINED_CARDS"] = userdata._userCardDataList.Count;
        paramDic["PLAYER_CARD_GET_SUM"] = GameUtils.GetAllCardCount();
        paramDic["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = userdata.pay_total / 100f;
        paramDic["PLAYER_TOTAL_PURCHASE_COUNT"] = userdata.pay_cnt;
        paramDic["PLAYER_GOLD_BALANCE_BEFORE_EVENT"] = prevCcy.gold;
        paramDic["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"] = prevCcy.jewel;
        paramDic["PLAYER_SINCE_REGISTERED"] = daysAfterLogin;

        LogEvent("LEVEL_STARTED" + devStr, paramDic);
    }

    /// <summary>
    /// 스테이지 완료 끝났을때 보냄
    /// </summary>
    public void LevelPlay_END_SendEvent(PacketDataGameStageEndResult stageInfo, int quitType = 0)
    {
        if (MNUserData.instance == null)
        {
            return;
        }

        MNUserData userdata = MNUserData.instance;
        string devStr = "";
        if (userdata.staff == "Y")
            devStr = "_DEV";

        // Same average as in LevelPlay_Start_SendEvent. The day count uses _lastEventTime as set
        // at stage start, unless something changed it since.
        double averageStar = userdata.star == 0 ? 0 : (double)userdata.star / (double)userdata.last_stage;

        int daysAfterLogin = -1;
        daysAfterLogin = GetDayDiff(userdata.reg_date, _lastEventTime);

        UserStage userStage = MNUserData.instance.GetUserStageInfo(stageInfo.Index);

        string stageName = string.Format("{0:00}-{1}", (stageInfo.Index - 1) / GameUtils.LEVELBALL_CNT + 1, ((stageInfo.Index - 1) % GameUtils.LEVELBALL_CNT) + 1);
        if (stageInfo.Index <= 0)
            stageName = "N/A";

        int stgeMode = MNSpecData.instance.GetStageReward(stageInfo.Index).specStageData.modeIdx;
        string stgeModeStr = string.Empty;
        switch (stgeMode)
        {
            case 1: stgeModeStr = "Attack-Normal"; break;
            case 2: stgeModeStr = "Attack-Boss"; break;
            case 3: stgeModeStr = "Defence"; break;
            case 4: stgeModeStr = "Elite"; break;
        }

        int starCount = 0;
        // Counts "1" entries in star_result, but only when quitType is 0. Any quit leaves
        // starCount at 0, so a quit always logs as a failure.
        for (int i = 0; quitType == 0 && i < stageInfo.star_result.Count; ++i)
        {
            if (stageInfo.star_result[i].Equals("1"))
            {
                ++starCount;
            }

        }

        // A run counts as cleared when it earned at least one star.
        int clear = (starCount == 0) ? 0 : 1;
        bool isClear = (clear == 0) ? false : true;
        // The stored clear count is treated as already including this clear, so one is taken off
        // to get the clears before this run. Example: try 5, clear 2 on a cleared run gives
        // stageClear 1, PREVIOUSLY_PLAYED 4 and PREVIOUSLY_FAIL 5-1-1 = 3.
        int stageClear = userStage.clear - (isClear ? 1 : 0);

        paramDic["valueToSum"] = stageInfo.Index;
        paramDic["STAGE_NUMBER"] = stageInfo.Index;
        paramDic["STAGE_NAME"] = stageName;
        paramDic["STAGE_MODE"] = stgeModeStr;
        // YES only when this run cleared and the stored clear count is 1, meaning this is the
        // first clear.
        paramDic["IS_FIRST_CLEAR"] = (isClear && userStage.clear == 1) ? "YES" : "NO";
        paramDic["GAME_RESULT_NUMBER_OF_STARS"] = starCount;
        paramDic["PLAYTIME_IN_SECONDS"] = stageEndData.playTime;
        paramDic["CONTINUE"] = stageEndData.continueCnt;
        paramDic["STONE_DOUBLER"] = userdata.w_stone_double > 0 ? "DOUBLER ON" : "DOUBLER OFF";
        paramDic["PREVIOUSLY_PLAYED_COUNT"] = userStage.try_count - 1; //이번에
        paramDic["PREVIOUSLY_FAIL_COUNT"] = userStage.try_count - stageClear - 1; //이번 때문에
        // Failed runs report the enemy's remaining HP and how the run ended. Cleared runs report
        // the player's HP, earlier clears and the earlier star record taken at stage start.
        if (!isClear)
        {
            paramDic["ENEMY_HP_LEFT"] = stageEndData.enemyHPLeftPercent;
            // quitType 1 → "YES", 0 → "NO", any other value → "YES_RETRY".
            paramDic["DID_PLAYER_QUIT"] = (quitType == 1) ? "YES" : (quitType == 0 ? "NO" : "YES_RETRY");
        }
        else
        {
            paramDic["PLAYER_HP_LEFT"] = stageEndData.playerHPLeftPercent;
            paramDic["PREVIOUSLY_CLEARED_COUNT"] = stageClear;
            paramDic["PREVIOUS_RECORD_NUMBER_OF_STARS"] = stageEndData.prevStarCount;
        }
        paramDic["PLAYER_CID"] = userdata.cauid;
        paramDic["PLAYER_NAME"] = userdata.nickname;
        paramDic["PLAYER_LEVEL"] = userdata.level;
        paramDic["PLAYER_PROGRESS"] = userdata.last_stage + 1;
        paramDic["PLAYER_2X_USEVALUE"] = stageEndData.ffUseRatio;
        paramDic["PLAYER_AUTO_USEVALUE"] = stageEndData.autoUseRatio;
        paramDic["PLAYER_2X_USE_OVER50"] = stageEndData.ffUseOver50;
        paramDic["PLAYER_AUTO_USE_OVER50"] = stageEndData.autoUseOver50;
        paramDic["PLAYER_2X_IS_USED"] = stageEndData.ffUsed;
        paramDic["PLAYER_AUTO_IS_USED"] = stageEndData.autoUsed;
        paramDic["PLAYER_SINCE_REGISTERED"] = daysAfterLogin;

        // The same parameters go under one of two event names, chosen by whether any star was
        // earned.
        if (isClear)
            LogEvent("LEVEL_CLEARED" + devStr, paramDic);
        else
            LogEvent("LEVEL_FAILED" + devStr, paramDic);
    }

    /// <summary>
    /// Per-run play statistics, set by SetStageEndData before the end event and read by
    /// LevelPlay_END_SendEvent. prevStarCount is written separately by LevelPlay_Start_SendEvent.
    /// </summary>
    class StageEndData
    {
        public int prevStarCount;
        public int continueCnt { get; private set; }
        public int playerHPLeftPercent { get; private set; }
        public int enemyHPLeftPercent { get; private set; }
        public int playTime { get; private set; }
        public int ffUseTime { get; private set; }
        public int autoUseTime { get; private set; }
        public int ffUseRatio { get; private set; }
        public int autoUseRatio { get; private set; }
        public string ffUsed { get; private set; }
        public string autoUsed { get; private set; }
        public string ffUseOver50 { get; private set; }
        public string autoUseOver50 { get; private set; }

        /// <summary>
        /// Stores the raw inputs and derives percentage usage of the two speed modes (the ff and
        /// auto times) plus YES/NO flags for any use (at least 1) and heavy use (at least 50).
        /// </summary>
        public void SetData(int playTime, int ffTime, int autoTime, int continueCnt, int playerLeftHPPercent, int enemyLeftHPPercent)
        {
            playerHPLeftPercent = playerLeftHPPercent;
            enemyHPLeftPercent = enemyLeftHPPercent;

            this.continueCnt = continueCnt;
            this.playTime = playTime;
            ffUseTime = ffTime;
            autoUseTime = autoTime;
            // The parameter, not the property, is replaced, so playTime stays 0 in the event while
            // the ratios divide by 10 to avoid dividing by zero.
            if (playTime == 0)
            {
                playTime = 10;
            }
            // Share of play time in percent, rounded by Util.RoundToInt. Example: ffTime 60 of
            // playTime 120 gives 50, so ffUsed and ffUseOver50 are both "YES".
            ffUseRatio = Util.RoundToInt((float)ffTime / (float)playTime * 100);
            autoUseRatio = Util.RoundToInt((float)autoTime / (float)playTime * 100);
            ffUsed = ffUseRatio >= 1 ? "YES" : "NO";
            autoUsed = autoUseRatio >= 1 ? "YES" : "NO";
            ffUseOver50 = ffUseRatio >= 50 ? "YES" : "NO";
            autoUseOver50 = autoUseRatio >= 50 ? "YES" : "NO";
        }
    }

    /// <summary>
    /// Reused for every stage; values stay from the previous run until SetStageEndData is called
    /// again.
    /// </summary>
    StageEndData stageEndData = new StageEndData();

    /// <summary>
    /// Shared buffer used by the static LogError.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder();

    ///// 레벨 시작////////

    public void CardGet_SendEvent(UserCardData gottenCard)
    {
        // No card event is sent while the card info popup is open or while the selected request is
        // a card level-up.
        if (eCanavs.PopupCardInfo == MNUI.instance.currentCanvas._eCanvasType ||
            MNNetwork.instance._selectNetwork == MNNetwork.NetWork_Type.game_card_levelUp)
        {
            return;
        }

        if (MNUserData.instance == null)
        {
            return;
        }

        MNUserData userdata = MNUserData.instance;
        string devStr = "";
        if (MNUserData.instance.staff == "Y")
            devStr = "_DEV";

        double averageStar = userdata.star == 0 ? 0 : (double)userdata.star / (double)userdata.last_stage;

        int daysAfterLogin = -1;
        daysAfterLogin = GetDayDiff(userdata.reg_date, _lastEventTime);

        int daysAfterPurchase = -1;
        double averageSpentAfterPurchase = 0;
        // With no purchases the purchase fields report -1 days and a 0 average. Otherwise they
        // report the days from pay_date to now_date and pay_price per purchase rounded to one
        // decimal, e.g. 2999 over 3 purchases gives 999.7.
        if (userdata.pay_cnt == 0)
        {
            daysAfterPurchase = -1;
        }
        else
        {
            daysAfterPurchase = GetDayDiff(userdata.pay_date, userdata.now_date);
            averageSpentAfterPurchase = (double)userdata.pay_price / (double)userdata.pay_cnt;
            averageSpentAfterPurchase = System.Math.Round(averageSpentAfterPurchase, 1);
        }

        paramDic["valueToSum"] = gottenCard.add_piece;
        paramDic["CARD_VALUE"] = gottenCard.rank;
        paramDic["CARD_NAME"] = MNSpecData.instance.GetCardData(gottenCard.card_idx).eCard.ToString();
        paramDic["CARD_RARITY"] = GetRankString(gottenCard.rank);
        paramDic["PLAYER_CID"] = userdata.cauid;
        paramDic["PLAYER_NAME"] = userdata.nickname;
        paramDic["PLAYER_LEVEL"] = userdata.level;
        paramDic["PLAYER_PROGRESS"] = userdata.last_stage + 1;
        paramDic["PLAYER_CLEARED_STAGES"] = userdata.last_stage;
        paramDic["COUNT_STARS_EARNED_IN_TOTAL"] = userdata.star;
        paramDic["AVERAGE_STARS_EARNED"] = averageStar;
        paramDic["PLAYER_UNLOCKED_CARDS"] = GameUtils.GetUnlockedCardCount();
        paramDic["PLAYER_OBTAINED_CARDS"] = userdata._userCardDataList.Count;
        paramDic["PLAYER_CARD_GET_SUM"] = GameUtils.GetAllCardCount();
        paramDic["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = userdata.pay_total / 100f;
        paramDic["PLAYER_TOTAL_PURCHASE_COUNT"] = userdata.pay_cnt;
        paramDic["PLAYER_AVERAGE_PRICE_PER_PURCHASE"] = averageSpentAfterPurchase;
        paramDic["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = daysAfterPurchase;


        // WHERE is chosen from the selected network request and shop or mailbox state. Paths with
        // no matching case add no WHERE key at all.
        if (MNNetwork.NetWork_Type.game_buy_product == MNNetwork.instance._selectNetwork) //상점 구매
        {
            // Shop product type 11 maps to the fixed-purchase label; type 4 picks a box label by
            // item index 101 to 105. Any other type or index leaves WHERE unset.
            if (11 == CvsShop.instance._PurchasedInfo.PdtType)//일일무료
            {
                paramDic["WHERE"] = "12. Fixed Purchase";
            }

            else if (4 == CvsShop.instance._PurchasedInfo.PdtType) // 패키지, 즉구매
            {
                switch (CvsShop.instance._PurchasedInfo.ItemIdx)
                {
                    case 101: paramDic["WHERE"] = "5. Iron Box_AD"; break;
                    case 102: paramDic["WHERE"] = "6. Advanced Box_Shop"; break;
                    case 103: paramDic["WHERE"] = "7. Heroic Box_Shop"; break;
                    case 104: paramDic["WHERE"] = "8. Legendary Box_Shop"; break;
                    case 105: paramDic["WHERE"] = "9. Wonderstone Box_Shop"; break;
                }
            }
        }
        else if (MNNetwork.NetWork_Type.message_receive == MNNetwork.instance._selectNetwork) // 메일박스
        {
            Debug.Log(PopupRewardCommon.boxIndex);

            // Mail types "0" and "3" to "6" are labelled CS Free. Type "8" picks a box label from
            // PopupRewardCommon.boxIndex. Other mail with boxIndex 101 to 105 is labelled Mail
            // Box, and the rest Fixed Purchase.
            if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("0")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("3")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("4")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("5")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("6"))
            {
                paramDic["WHERE"] = "10. CS Free";
            }
            else if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("8"))
            {
                switch (PopupRewardCommon.boxIndex)
                {
                    case 101: paramDic["WHERE"] = "5. Iron Box_AD"; break;
                    case 102: paramDic["WHERE"] = "6. Advanced Box_Shop"; break;
                    case 103: paramDic["WHERE"] = "7. Heroic Box_Shop"; break;
                    case 104: paramDic["WHERE"] = "8. Legendary Box_Shop"; break;
                    case 105: paramDic["WHERE"] = "9. Wonderstone Box_Shop"; break;
                }
            }
            else if (PopupRewardCommon.boxIndex == 101 || PopupRewardCommon.boxIndex == 102 || PopupRewardCommon.boxIndex == 103
                || PopupRewardCommon.boxIndex == 104 || PopupRewardCommon.boxIndex == 105)
            {
                paramDic["WHERE"] = "11. Mail Box";
            }
            else
            {
                paramDic["WHERE"] = "12. Fixed Purchase";
            }
        }
        else if (MNNetwork.NetWork_Type.reward_open_box == MNNetwork.instance._selectNetwork) // 토큰상자
        {
            // Only box indexes 101 and 102 get a token-box label; any other index leaves WHERE
            // unset.
            if (101 == PopupRewardCommon.boxIndex)
            {
                paramDic["WHERE"] = "3. Iron Box_token";
            }
            else if (102 == PopupRewardCommon.boxIndex)
            {
                paramDic["WHERE"] = "4. Advenced Box_token";
            }
        }
        else if (MNNetwork.NetWork_Type.reward_daily_bonus == MNNetwork.instance._selectNetwork) // 데일리 보너스
        {
            paramDic["WHERE"] = "13. Daily Bonus";
        }
        else if (MNNetwork.NetWork_Type.user_card == MNNetwork.instance._selectNetwork && MNUserData.instance.exist == "N")  //최초 진입
        {
            // Only a new account (exist "N") on the user_card request counts as the initial grant.
            paramDic["WHERE"] = "1. Init";
        }

        paramDic["PLAYER_SINCE_REGISTERED"] = daysAfterLogin;

        LogEvent("CARD_GET" + devStr, paramDic);

        Debug.Log("_______________________________________CardGet_SendEvent" + MNSpecData.instance.GetCardData(gottenCard.card_idx).eCard.ToString() + gottenCard.piece);
    }

    /// <summary>
    /// Sends CARD_POWER with per-slot name, rarity, power and level for the arena deck, then
    /// DECK_POWER for the regular deck. Slot -1 stands for the general card, so it is labelled
    /// SLOT0 and deck entries follow as SLOT1 and up.
    /// </summary>
    public void AppEventCheck()
    {
        if (MNUserData.instance == null)
        {
            return;
        }

        MNUserData userdata = MNUserData.instance;
        string devStr = "";
        if (userdata.staff == "Y")
            devStr = "_DEV";

        int totalPower = 0;
        // Starting at -1 adds one pass before the deck list: that pass reads the general card,
        // later passes read _userDeckList[i].
        for (int i = -1; i < MNUserData.instance._arenaUserData._userDeckList.Count; i++)
        {
            int lv = 0;
            int rank = 0;
            int power = 0;
            string tempCardName;
            string rarity = "";

            PacketDataSpecPveCardApResult getTable = null;

            if (i == -1)
            {
                CardBasic card = MNSpecData.instance.GetCardData(MNUserData.instance._arenaUserData.generalIdx);

                lv = MNUserData.instance._arenaUserData.generalLv;
                // Power comes from the _spec_card_ap row whose Level equals the card's level,
                // picking the column for the card's rank.
                getTable = MNUserData.instance._spec_card_ap.result.Find(x => x.Level == lv);
                rank = card.rank;
                tempCardName = card.eCard.ToString();
            }
            else
            {
                CardBasic temp_card = MNSpecData.instance.GetCardData(MNUserData.instance._arenaUserData._userDeckList[i].cardIdx);

                lv = MNUserData.instance._arenaUserData._userDeckList[i].lv;
                getTable = MNUserData.instance._spec_card_ap.result.Find(x => x.Level == lv);
                rank = temp_card.rank;
                tempCardName = temp_card.eCard.ToString();
            }

            // Ranks 1 to 4 choose the column and label. Any other rank leaves power 0 and an empty
            // rarity, which still adds 0 to the total.
            switch (rank)
            {
                case 1:
                    power = getTable.Normal;
                    rarity = "NORMAL";
                    break;
                case 2:
                    power = getTable.Rare;
                    rarity = "RARE";
                    break;
                case 3:
                    power = getTable.Epic;
                    rarity = "HERO";
                    break;
                case 4:
                    power = getTable.Legend;
                    rarity = "LEGEND";
                    break;
            }
            totalPower = totalPower + power;

            // Keys use i + 1, e.g. the first deck card (i = 0) writes SLOT1_CARD_NAME.
            int temp = i + 1;

            paramDic["SLOT" + temp + "_CARD_NAME"] = tempCardName;
            paramDic["SLOT" + temp + "_CARD_RARITY"] = rarity;
            paramDic["SLOT" + temp + "_CARD_POWER"] = power;
            paramDic["SLOT" + temp + "_CARD_LEVEL"] = lv;
        }

        int totalHP = 0;
        // A second pass over the regular deck, again with -1 for its general card. It sums table
        // power by level and rank into totalHP, which is what gets sent, while totalPower from the
        // arena loop is not sent.
        for (int i = -1; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++)
        {
            UserCardData temp_userCardData = null;

            if (i == -1)
            {
                temp_userCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().general_idx);
            }
            else
            {
                temp_userCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().slotList[i]);
            }

            PacketDataSpecPveCardApResult tableSpec = MNUserData.instance._spec_card_ap.result.Find(x => x.Level == temp_userCardData.level);

            switch (temp_userCardData.rank)
            {

                case 1:
                    totalHP = totalHP + tableSpec.Normal;
                    break;
                case 2:
                    totalHP = totalHP + tableSpec.Rare;
                    break;
                case 3:
                    totalHP = totalHP + tableSpec.Epic;
                    break;
                case 4:
                    totalHP = totalHP + tableSpec.Legend;
                    break;
            }
        }

        // valueToSum carries the regular-deck total, while the SLOT keys describe the arena deck.
        paramDic["valueToSum"] = totalHP;

        LogEvent("CARD_POWER" + devStr, paramDic);

        // Starts a coroutine that only waits one frame. The next line runs immediately and does
        // not wait for it.
        Timing.RunCoroutine(fram());

        // Runs after CARD_POWER was sent and paramDic cleared, so DECK_POWER starts from an empty
        // dictionary.
        Deck_Power_AppEvent(totalHP);
    }

    IEnumerator<float> fram()
    {
        yield return Timing.WaitForOneFrame;
    }

    /// <summary>
    /// Sends the given deck total together with arena standing and purchase history. Purchase and
    /// day fields follow the same rules as in CardGet_SendEvent.
    /// </summary>
    public void Deck_Power_AppEvent(int totalPower)
    {
        if (MNUserData.instance == null)
        {
            return;
        }

        MNUserData userdata = MNUserData.instance;
        string devStr = "";
        if (userdata.staff == "Y")
            devStr = "_DEV";

        int daysAfterPurchase = -1;
        double averageSpentAfterPurchase = 0;
        if (userdata.pay_cnt == 0)
        {
            daysAfterPurchase = -1;
        }
        else
        {
            daysAfterPurchase = GetDayDiff(userdata.pay_date, userdata.now_date);
            averageSpentAfterPurchase = (double)userdata.pay_price / (double)userdata.pay_cnt;
            averageSpentAfterPurchase = System.Math.Round(averageSpentAfterPurchase, 1);
        }

        int daysAfterLogin = -1;
        daysAfterLogin = GetDayDiff(userdata.reg_date, _lastEventTime);

        paramDic["valueToSum"] = totalPower;
        paramDic["PLAYER_CID"] = userdata.cauid;
        paramDic["PLAYER_NAME"] = userdata.nickname;
        paramDic["PLAYER_LEVEL"] = userdata.level;
        // Score is season_score minus last_score, e.g. 1200 and 50 give 1150.
        paramDic["PLAYER_SCORE"] = userdata._arenaMyInfo.result.pve_info.season_score + MNUserData.instance._arenaMyInfo.result.pve_info.last_score * -1;
        paramDic["PLAYER_ARENA_TIER"] = GetTierName(MNUserData.instance._arenaMyInfo.result.pve_info.tier);
        paramDic["SLOT_POWER_SUM"] = totalPower;
        paramDic["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = userdata.pay_total / 100f;
        paramDic["PLAYER_TOTAL_PURCHASE_COUNT"] = userdata.pay_cnt;
        paramDic["PLAYER_AVERAGE_PRICE_PER_PURCHASE"] = averageSpentAfterPurchase;
        paramDic["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = daysAfterPurchase;
        paramDic["PLAYER_SINCE_REGISTERED"] = daysAfterLogin;

        LogEvent("DECK_POWER" + devStr, paramDic);

    }

    /// <summary>
    /// Maps tiers 1 to 13 to names, three steps per metal from Bronze III up, and 13 to Master. Any
    /// other tier gives an empty string.
    /// </summary>
    public string GetTierName(int tier)
    {
        switch (tier)
        {
            case 1: return "Bronze III";
            case 2: return "Bronze II";
            case 3: return "Bronze I";
            case 4: return "Silver III";
            case 5: return "Silver II";
            case 6: return "Silver I";
            case 7: return "Gold III";
            case 8: return "Gold II";
            case 9: return "Gold I";
            case 10: return "Platinum III";
            case 11: return "Platinum II";
            case 12: return "Platinum I";
            case 13: return "Master";
        }

        return string.Empty;
    }

    /// <summary>
    /// Sends once per day at most, at the first login of the day, and never for a new account
    /// (exist "N").
    /// </summary>
    public void DailyPlayerStatus_SendEvent()
    {
        if (MNUserData.instance == null)
        {
            return;
        }

        if (MNUserData.instance.exist == "N")
        {
            return;
        }

        if (MNUserData.instance.today_first_login == "N")
        {
            return;
        }

        MNUserData userdata = MNUserData.instance;
        string devStr = "";
        if (MNUserData.instance.staff == "Y")
        {
            devStr = "_DEV";
        }

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        // The larger screen side is written first, so 1080 by 1920 in either orientation gives
        // "1920 x 1080"; a square screen repeats the same value.
        string screenP = (screenWidth > screenHeight) ? screenWidth.ToString() : screenHeight.ToString();
        string screenL = (screenWidth < screenHeight) ? screenWidth.ToString() : screenHeight.ToString();

        string screenResolution = screenP + " x " + screenL;

        double averageStar = userdata.star == 0 ? 0 : (double)userdata.star / (double)userdata.last_stage;

        int daysAfterPurchase = -1;
        double averageSpentAfterPurchase = 0;
        if (userdata.pay_cnt == 0)
        {
            daysAfterPurchase = -1;
        }
        else
        {
            daysAfterPurchase = GetDayDiff(userdata.pay_date, userdata.now_date);
            averageSpentAfterPurchase = (double)userdata.pay_price / (double)userdata.pay_cnt;
            averageSpentAfterPurchase = System.Math.Round(averageSpentAfterPurchase, 1);
        }

        paramDic["valueToSum"] = userdata.level;
        paramDic["PLAYER_CID"] = userdata.cauid;
        paramDic["PLAYER_NAME"] = userdata.nickname;
        paramDic["PLAYER_LEVEL"] = userdata.level;
        paramDic["PLAYER_PROGRESS"] = userdata.last_stage + 1;
        paramDic["PLAYER_CLEARED_STAGES"] = userdata.last_stage;
        paramDic["COUNT_STARS_EARNED_IN_TOTAL"] = userdata.star;
        paramDic["AVERAGE_STARS_EARNED"] = averageStar;
        paramDic["PLAYER_UNLOCKED_CARDS"] = GameUtils.GetUnlockedCardCount();
        paramDic["PLAYER_OBTAINED_CARDS"] = userdata._userCardDataList.Count;
        paramDic["PLAYER_CARD_GET_SUM"] = GameUtils.GetAllCardCount();
        paramDic["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = userdata.pay_total / 100f;
        paramDic["PLAYER_TOTAL_PURCHASE_COUNT"] = userdata.pay_cnt;
        paramDic["PLAYER_AVERAGE_PRICE_PER_PURCHASE"] = averageSpentAfterPurchase;
        paramDic["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = daysAfterPurchase;
        paramDic["SCREEN_RESOLUTION"] = screenResolution;
        // Unlike the currency events, the balances here are read live from user data, not from the
        // prevCcy snapshot.
        paramDic["PLAYER_GOLD_BALANCE_BEFORE_EVENT"] = (int)userdata.gold;
        paramDic["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"] = (int)userdata.jewel;

        LogEvent("DAILY_PLAYER_STATUS" + devStr, paramDic);
        Debug.Log("_______________________________________DailyPlayerStatus_SendEvent");
    }

    /// <summary>
    /// <para>로딩 단계별 시간 체크해서 로그 남김</para>
    /// <para>Firebase 서버 상태에 따라 로그가 보내지지 않을 수 있으니 오류 검출과 함께 체크해야 함</para>
    /// </summary>
    /// <param name="stepName">로딩 단계 이름</param>
    /// <returns>로그를 보냈다면 true</returns>
    public bool LoadingPerformance_SendEvent(string stepName, bool isSpecFromLocal = false)
    {
        // Stopwatch 0 times the main loading steps; stopwatch 1 times steps that load spec data
        // locally, once that timing has started.
        int stopwatchIndex = 0;

        if (isSpecFromLocal)
        {
            stopwatchIndex = 1;
            // Inserts "-1" after the first two characters, e.g. "05. Spec" becomes "05-1. Spec",
            // which needs a step name of at least two characters.
            stepName = stepName.Insert(2, "-1");

            // Until local data has been measured once, the local step is timed on stopwatch 0.
            if (!PerformanceMeasure.instance.hasMeasuredLocalData)
                stopwatchIndex = 0;
        }

        // If Firebase is not ready, Facebook is not initialized, or user data or exist is missing,
        // the step time is buffered and the stopwatch restarted. The later flush can then still
        // report it.
        if (!MNFirebase.ready || !Facebook.Unity.FB.IsInitialized || null == MNUserData.instance || string.IsNullOrEmpty(MNUserData.instance.exist))
        {//특정 SDK 초기화 지연 등의 문제로 로딩 단계별 시간이 통째로 사라지는 것을 방지함
            PerformanceMeasure.instance.RecordAndRestart(stopwatchIndex, stepName);
            return false;
        }

        // On the first call with everything ready, buffered steps from both stopwatches are sent
        // first and their buffers cleared, so each buffered step is sent only once.
        if (0 != PerformanceMeasure.instance.GetRecordCount(0))
        {
            LoadingPerformance_SendOverdueEvent(0);
            PerformanceMeasure.instance.ClearRecord(0);
        }
        if (0 != PerformanceMeasure.instance.GetRecordCount(1))
        {
            LoadingPerformance_SendOverdueEvent(1);
            PerformanceMeasure.instance.ClearRecord(1);
        }

        string devStr = "";
        if (MNUserData.instance.staff == "Y")
        {
            devStr = "_DEV";
        }


        // Elapsed time since that stopwatch was last restarted, in seconds.
        double elapsedTime = PerformanceMeasure.instance.GetElapsedSec(stopwatchIndex);

        paramDic["STEP"] = stepName;
        paramDic["valueToSum"] = elapsedTime;
        // exist is non-empty after the guard above; "Y" and "N" choose the event name, and any
        // other value sends nothing but still returns true.
        if (MNUserData.instance.exist == "Y")
        {
            LogEvent("LOADING" + devStr, paramDic);
        }
        else if (MNUserData.instance.exist == "N")
        {// Facebook SDK 에서 유저 식별자 기반으로 로그 대상을 제한하므로 별도로 처리할 필요 없음.
            LogEvent("INITIAL_LOADING" + devStr, paramDic); }

        Debug.LogWarning("#### " + stepName + ": " + elapsedTime);

        // The lobby-complete step ends measuring and destroys PerformanceMeasure; every other step
        // restarts its stopwatch for the next step.
        if (stepName.Equals("20. Load Complete Lobby Scene"))
        {
            PerformanceMeasure.instance.Destroy();
            Debug.LogWarning("로딩 끝");
        }
        else
        {
            // The first local step was timed on stopwatch 0. This marks local measuring as started
            // and restarts stopwatch 1, so later local steps use index 1.
            if (isSpecFromLocal && !PerformanceMeasure.instance.hasMeasuredLocalData)
            {
                stopwatchIndex = 1;
                PerformanceMeasure.instance.hasMeasuredLocalData = true;
            }

            PerformanceMeasure.instance.Restart(stopwatchIndex);
        }

        return true;
    }

    /// <summary>
    /// Sends the buffered step times for one stopwatch. The caller clears that buffer right
    /// afterwards.
    /// </summary>
    private void LoadingPerformance_SendOverdueEvent(int stopwatchIndex)
    {
        string devStr = "";
        if (MNUserData.instance.staff == "Y")
        {
            devStr = "_DEV";
        }


        Dictionary<string, double> stepTimes = PerformanceMeasure.instance.GetRecord(stopwatchIndex);

        // A fixed "Before Loading" step of 0.1 seconds is always sent first. Its buffered entry is
        // then removed from the dictionary returned by GetRecord so the loop does not send it
        // again.
        paramDic["STEP"] = "01. Before Loading";
        paramDic["valueToSum"] = 0.1f;
        if (MNUserData.instance.exist == "Y")
        {
            LogEvent("LOADING" + devStr, paramDic);
        }
        else if (MNUserData.instance.exist == "N")
        {// Facebook SDK 에서 유저 식별자 기반으로 로그 대상을 제한하므로 별도로 처리할 필요 없음.
            LogEvent("INITIAL_LOADING" + devStr, paramDic); }
        stepTimes.Remove("01. Before Loading");

        // Dictionary enumeration order is not guaranteed, so buffered steps may be sent in any
        // order; each carries its own STEP name.
        foreach (KeyValuePair<string, double> stepTime in stepTimes)
        {
            paramDic["STEP"] = stepTime.Key;
            paramDic["valueToSum"] = stepTime.Value;
            if (MNUserData.instance.exist == "Y")
            {
                LogEvent("LOADING" + devStr, paramDic);
            }
            else if (MNUserData.instance.exist == "N")
            {// Facebook SDK 에서 유저 식별자 기반으로 로그 대상을 제한하므로 별도로 처리할 필요 없음.
                LogEvent("INITIAL_LOADING" + devStr, paramDic);
            }

            Debug.LogWarning("#### " + stepTime.Key + ": " + stepTime.Value);
        }
    }

    /// <summary>
    /// Copies all seven tracked balances from user data into the snapshot. This should run before
    /// the first currency event, or those events report zero balances before the event and warn on
    /// the consistency check.
    /// </summary>
    public void SetPrevCcies()
    {
        if (prevCcy == null)
        {
            prevCcy = new PrevCurrencies();
        }

        prevCcy.gold = (int)MNUserData.instance.gold;
        prevCcy.jewel = (int)MNUserData.instance.jewel;
        prevCcy.energy = MNUserData.instance.energy;
        prevCcy.wStone = MNUserData.instance.w_stone;
        prevCcy.swStone = MNUserData.instance.sw_stone;
        prevCcy.wStoneDbler = MNUserData.instance.w_stone_double;
        prevCcy.arenaTicket = MNUserData.instance.arena_ticket;
    }

    /// <summary>
    /// Must be called before LevelPlay_END_SendEvent for that run; otherwise the previous run's
    /// values are sent.
    /// </summary>
    public void SetStageEndData(int playTime, int ffTime, int autoTime, int continueCnt, int playerLeftHPPercent, int enemyLeftHPPercent)
    {
        stageEndData.SetData(playTime, ffTime, autoTime, continueCnt, playerLeftHPPercent, enemyLeftHPPercent);
    }

    /// <summary>
    /// Converts a Unix timestamp through GameUtils.UnixTimeStampToDateTime.
    /// </summary>
    public void SetLastEventTime(int UTCTime)
    {
        _lastEventTime = GameUtils.UnixTimeStampToDateTime(UTCTime);
    }
    /// <summary>
    /// Parses with the invariant culture. On failure TryParse sets _lastEventTime to
    /// DateTime.MinValue, which makes later day counts large negative numbers.
    /// </summary>
    public void SetLastEventTime(string UTCTime)
    {
        DateTime.TryParse(UTCTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out _lastEventTime);
    }
    public void SetLastEventTime(DateTime UTCTime)
    {
        _lastEventTime = UTCTime;
    }
    /// <summary>
    /// Default DateTime until one of the setters runs; read by every GetDayDiff call for
    /// PLAYER_SINCE_REGISTERED.
    /// </summary>
    DateTime _lastEventTime;

    /// <summary>
    /// Returns whole days between two date strings, or -2 when either is null or fails to parse, so
    /// -2 marks bad input apart from the -1 that callers use for "no purchase".
    /// </summary>
    int GetDayDiff(string startDate, string endDate)
    {
        if (startDate == null || endDate == null)
        {
            return -2;
        }

        bool isDDD = true;
        DateTime start;
        DateTime end;
        if (isDDD && DateTime.TryParse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out start) && DateTime.TryParse(endDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
        {
            // The cast truncates toward zero: 1.9 days gives 1, and -0.5 gives 0.
            return (int)(end - start).TotalDays;
        }
        else
        {
            return -2;
        }
    }

    /// <summary>
    /// Same as the string overload but with an already parsed end date; only the start can cause
    /// the -2 result.
    /// </summary>
    int GetDayDiff(string startDate, DateTime endDate)
    {
        if (startDate == null)
        {
            return -2;
        }

        bool isDDD = true;
        DateTime start;
        DateTime end = endDate;
        if (isDDD && DateTime.TryParse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
        {
            return (int)(end - start).TotalDays;
        }
        else
        {
            return -2;
        }
    }


    /// <summary>
    /// Maps the selected network request, and for some requests the mailbox or shop state, to the
    /// WHERE label of currency events. Unlisted requests fall to "01. SINGLE".
    /// </summary>
    private string CanvasTypeToFlowPlace(MNNetwork.NetWork_Type networkType, eCcyType currencyType)
    {
        switch (networkType)
        {
            case MNNetwork.NetWork_Type.game_stage_start:
            case MNNetwork.NetWork_Type.game_stage_end:
                // Stage start and end share "02. IN GAME", except jewel changes there, which are
                // labelled as level-up rewards.
                if (currencyType == eCcyType.Jewel)
                {
                    return "09. LEVELUP";
                }
                return "02. IN GAME";

            case MNNetwork.NetWork_Type.game_stage_continue:
                return "02. IN GAME";

            case MNNetwork.NetWork_Type.game_stage_push_bonus:
                return "10. GOBLIN";

            case MNNetwork.NetWork_Type.game_card_levelUp:
            case MNNetwork.NetWork_Type.game_card_abilityInit:
                return "03. DECK EDIT"; 

            case MNNetwork.NetWork_Type.game_buy_payment:
            case MNNetwork.NetWork_Type.user_init_attribute:
            case MNNetwork.NetWork_Type.user_buy_attribute_page:
                return "01. SINGLE";

            case MNNetwork.NetWork_Type.reward_daily_bonus:
                return "06. DAILY BONUS POP";

            case MNNetwork.NetWork_Type.reward_access_bonus:
                return "12. ACCESS";

            // Mail types "7" and "8" count as box openings, "14" as arena, and every other type as
            // mailbox.
            case MNNetwork.NetWork_Type.message_receive:
                if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("7") || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("8"))
                {
                    return "05. BOX OPEN POP";
                }
                else if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("14"))
                {
                    return "11. ARENA";
                }
                else
                {
                    return "07. MAIL BOX POP";
                }
                

            case MNNetwork.NetWork_Type.game_buy_product:
                // Shop product type 4 counts as a box opening; every other shop product counts as
                // shop.
                if (4 == CvsShop.instance._PurchasedInfo.PdtType)
                {
                    return "05. BOX OPEN POP";      //Search, Hot, TOP, Package
                }
                else
                {
                    return "04. SHOP";
                }
                
            case MNNetwork.NetWork_Type.reward_open_box:
                return "05. BOX OPEN POP";
                

            case MNNetwork.NetWork_Type.dispatch_refresh_list:
            case MNNetwork.NetWork_Type.dispatch_airship_upgrade:
            case MNNetwork.NetWork_Type.dispatch_airship_complete:
            case MNNetwork.NetWork_Type.dispatch_complete:
                return "08. DISPATCH";

            case MNNetwork.NetWork_Type.pve_start:
            case MNNetwork.NetWork_Type.pve_end:
                return "11. ARENA";

            default:
                return "01. SINGLE";                
        }
    }

    /// <summary>
    /// Ranks 1 to 4 map to labels. Any other rank returns the number with an error marker, so bad
    /// data shows up in the event rather than being dropped.
    /// </summary>
    private string GetRankString(int rank)
    {
        switch (rank)
        {
            case 1: return "NORMAL";
            case 2: return "RARE";
            case 3: return "HERO";
            case 4: return "LEGEND";
        }

        return string.Format("{0} ==> !!RANK INDEX ERROR!!", rank);
    }

    /// <summary>
    /// Reads the common_goods block from a server reply and sends one currency event per currency
    /// and reason, choosing labels and flow types by the request type. Zero amounts are dropped
    /// inside CurrencySink_SendEvent, so each branch may list currencies that did not change.
    /// </summary>
    public void CurrencySink_SendEvent(string dataString, MNNetwork.NetWork_Type networkType)
    {
        // Parsed as PacketDataBase only to reach common_goods; request-specific fields such as the
        // push-bonus type are parsed again further down.
        PacketCommonGoods cg = JsonUtility.FromJson<PacketDataBase>(dataString).common_goods;

        //If network failed, add uses is zero. otherwise ussage is negative value.
        int goldValue = (cg.add_gold == 0) ? ((cg.use_gold == 0) ? 0 : -cg.use_gold) : cg.add_gold;
        // Same rule as goldValue. Example: add_jewel 0 and use_jewel 30 give -30; add_jewel 50
        // with use_jewel 30 gives 50, and the use is not reported.
        int jewelValue = (cg.add_jewel == 0) ? ((cg.use_jewel == 0) ? 0 : -cg.use_jewel) : cg.add_jewel;
        int energyValue = (cg.add_energy == 0) ? ((cg.use_energy == 0) ? 0 : -cg.use_energy) : cg.add_energy;
        int stoneValue = (cg.add_w_stone == 0) ? ((cg.use_w_stone == 0) ? 0 : -cg.use_w_stone) : cg.add_w_stone;
        int wstoneValue = (cg.add_sw_stone == 0) ? ((cg.use_sw_stone == 0) ? 0 : -cg.use_sw_stone) : cg.add_sw_stone;
        int doublerValue = (cg.add_w_stone_double == 0) ? ((cg.use_w_stone_double == 0) ? 0 : -cg.use_w_stone_double) : cg.add_w_stone_double;
        int ticketValue = (cg.add_arena_ticket == 0) ? ((cg.use_arena_ticket == 0) ? 0 : -cg.use_arena_ticket) : cg.add_arena_ticket;

        if (networkType == MNNetwork.NetWork_Type.game_stage_start)
        {
            CurrencySink_SendEvent("2-1. Normal Stage Enter", energyValue, eCcyType.Energy);
        }

        if (networkType == MNNetwork.NetWork_Type.game_stage_end)
        {
            // The stone event adds the doubler value, and the next event reports its negation as a
            // bought stone change. Example: stoneValue 30 and doublerValue -1 give events of 29
            // and 1.
            CurrencySink_SendEvent("1-1. Normal Stage Clear", (stoneValue + doublerValue), eCcyType.Stone);
            CurrencySink_SendEvent("1-2. Normal Stage Clear_Doubler", -doublerValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
            CurrencySink_SendEvent("1-1. Normal Stage Clear", wstoneValue, eCcyType.WStone);
            CurrencySink_SendEvent("2-1. Normal Stage Clear", doublerValue, eCcyType.SDoubler);
            CurrencySink_SendEvent("0-1. Stage Clear", goldValue, eCcyType.Gold);
            CurrencySink_SendEvent("1-1. Level Up", jewelValue, eCcyType.Jewel);
            CurrencySink_SendEvent("1-6. Level up", energyValue, eCcyType.Energy);
        }

        if (networkType == MNNetwork.NetWork_Type.pve_end)
        {
            CurrencySink_SendEvent("1-7. Arena Win Reward", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            // last_result 1 picks the win labels; any other value uses the lose labels. The stone
            // and doubler amounts are the same either way.
            if (1 == MNUserData.instance._arenaMyInfo.result.pve_info.last_result) // 승리
            {
                CurrencySink_SendEvent("1-9. Arena Win", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
                CurrencySink_SendEvent("2-3. Arena Win", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Consumed]);
            }
            else //패배
            {
                CurrencySink_SendEvent("1-10. Arena Lose", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
                CurrencySink_SendEvent("2-4. Arena Lose", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Consumed]);
            }

        }

        if (networkType == MNNetwork.NetWork_Type.game_stage_push_bonus)
        {
            // Type 0 reports all gold as a normal reward. Any other type splits it into equal
            // normal and ad halves by integer division, so an odd amount such as 101 reports 50 +
            // 50.
            if (JsonUtility.FromJson<PacketDataStagePushBonus>(dataString).result.type == 0)
            {
                CurrencySink_SendEvent("0-2. Stage Clear Goblin", goldValue, eCcyType.Gold);
            }
            else
            {
                CurrencySink_SendEvent("0-2. Stage Clear Goblin", goldValue / 2, eCcyType.Gold);
                CurrencySink_SendEvent("0-3. Stage Clear Goblin AD", goldValue / 2, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
            }
        }


        if (networkType == MNNetwork.NetWork_Type.game_stage_continue)
        {
            CurrencySink_SendEvent("2-4. Continue", jewelValue, eCcyType.Jewel);
        }

        if (networkType == MNNetwork.NetWork_Type.game_card_levelUp)
        {
            CurrencySink_SendEvent("2-1. Card Level Up", goldValue, eCcyType.Gold);
        }

        if (networkType == MNNetwork.NetWork_Type.game_card_abilityInit)
        {
            CurrencySink_SendEvent("2-6. Card Attribute Reset", goldValue, eCcyType.Gold);
        }

        if (networkType == MNNetwork.NetWork_Type.reward_daily_bonus)
        {
            CurrencySink_SendEvent("1-12. Daily Bonus", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-7. Daily Bonus", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-4. Daily Bonus", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-7. Daily Bonus", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-5. Daily Bonus", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-3. Daily Bonus", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-3. Daily Bonus", ticketValue, eCcyType.TICKET, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
        }

        if (networkType == MNNetwork.NetWork_Type.reward_access_bonus)
        {
            CurrencySink_SendEvent("1-13. Access Bonus", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-3. Access Bonus", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-5. Access Bonus", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-8. Access Bonus", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-6. Access Bonus", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-4. Access Bonus", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            CurrencySink_SendEvent("1-4. Access Bonus", ticketValue, eCcyType.TICKET, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
        }

        if (networkType == MNNetwork.NetWork_Type.message_receive)
        {
            if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("0")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("3")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("4")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("5")
                || PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("6"))
            {
                CurrencySink_SendEvent("1-10. CS Free", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-5. CS Free", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-2. CS Free", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-5. CS Free", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-3. CS Free", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-1. CS Free", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-1. CS Free", ticketValue, eCcyType.TICKET, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            }
            else if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("7"))
            {
                CurrencySink_SendEvent("1-16. Package Purchase", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-9. Package Purchase", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-9. Package Purchase", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-12. Package Purchase", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-9. Package Purchase", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-7. Package Purchase", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
            }
            else if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("8"))
            {
                CurrencySink_SendEvent("1-15. Hot Deal Purchase", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-8. Hot Deal Purchase", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-11. Hot Deal Purchase", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-8. Hot Deal Purchase", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                CurrencySink_SendEvent("1-6. Hot Deal Purchase", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
            }
            else if (PopupMailbox.instance._msgCellInfo._msg.message_type.Equals("14"))
            {
                CurrencySink_SendEvent("1-11. Arena Season Reward", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            }
            else
            {
                CurrencySink_SendEvent("1-11. Mail Box", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-6. Mail Box", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-3. Mail Box", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-6. Mail Box", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-4. Mail Box", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
                CurrencySink_SendEvent("1-2. Mail Box", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Free]);
            }
        }

        if (networkType == MNNetwork.NetWork_Type.challenge_enter)
        {
            CurrencySink_SendEvent("2-3. Challenge Enter", goldValue, eCcyType.Gold);
            CurrencySink_SendEvent("2-6. Challenge Enter", jewelValue, eCcyType.Jewel);
        }

        if (networkType == MNNetwork.NetWork_Type.challenge_result_reward)
        {
            CurrencySink_SendEvent("1-14. Challenge Reward Box", goldValue, eCcyType.Gold);
            CurrencySink_SendEvent("1-2. Challenge Reward Box", jewelValue, eCcyType.Jewel);
        }

        if (networkType == MNNetwork.NetWork_Type.challenge_make_payment)
        {
            // The same request type is labelled by the open canvas: goblin shop refresh in that
            // popup, otherwise bonus card and deck refresh costs.
            if (eCanavs.PopupChallengeGoblinShop == MNUI.instance.currentCanvas._eCanvasType)
            {
                CurrencySink_SendEvent("2-8. Goblin Shop Refresh", jewelValue, eCcyType.Jewel);
            }
            else
            {
                CurrencySink_SendEvent("2-4. Challenge Bonus Card Open", goldValue, eCcyType.Gold);
                CurrencySink_SendEvent("2-7. Challenge Deck Edit Refresh", jewelValue, eCcyType.Jewel);
            }
        }

        if (networkType == MNNetwork.NetWork_Type.challenge_buy_payment)
        {
            CurrencySink_SendEvent("2-2. Shop Card Purchase", goldValue, eCcyType.Gold);
            CurrencySink_SendEvent("2-5. Shop Card Purchase", jewelValue, eCcyType.Jewel);
        }

        if (networkType == MNNetwork.NetWork_Type.game_buy_product)
        {
            // The special goblin shop and any lobby layer are checked before the shop, so a
            // purchase made while the lobby layer exists is logged as a stone doubler buy.
            if (eCanavs.PopupChallengeGoblinShopSpecial == MNUI.instance.currentCanvas._eCanvasType) // 이벤트 상점
            {
                CurrencySink_SendEvent("2-1. Shop Gold Purchase", jewelValue, eCcyType.Jewel);

            }
            else if (MNUI.instance.ExistLayer(eCanavs.CvsLobby)) //스톤 더블러
            {
                CurrencySink_SendEvent("2-9. Stone Doubler Purchase", jewelValue, eCcyType.Jewel);
                CurrencySink_SendEvent("1.5. Shop Purchase", doublerValue, eCcyType.SDoubler);
            }
            else
            {
				// With no shop object there is nothing to classify, so the rest of this method is
				// skipped.
				if (CvsShop.instance == null)
					return;

                // These product checks are separate ifs, not a chain; each matches on PdtType and,
                // for some, ItemType. PriceType 3 marks the ad-based variants.
                if (1 == CvsShop.instance._PurchasedInfo.PdtType) // 골드
                {
                    if (CvsShop.instance._PurchasedInfo.PriceType == 3)
                    {
                        CurrencySink_SendEvent("1-3. AD Reward", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
                        CurrencySink_SendEvent("1-7. Reward AD", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
                    }
                    else
                    {
                        CurrencySink_SendEvent("1-9. Shop Gold Purchase", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                        CurrencySink_SendEvent("2-1. Shop Gold Purchase", jewelValue, eCcyType.Jewel);
                    }
                }

                if (4 == CvsShop.instance._PurchasedInfo.PdtType) // 패키지
                {
                    CurrencySink_SendEvent("2-2. Shop Box Purchase", jewelValue, eCcyType.Jewel);
                    // Box index 101 to 105 selects the gold label and flow type; any other index
                    // falls to a generic label with the default flow.
                    if (PopupRewardCommon.boxIndex == 101) //아이언박스
                    {
                        CurrencySink_SendEvent("1-4. Iron Box_AD", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
                    }
                    else if (PopupRewardCommon.boxIndex == 102) //아드박스
                    {
                        CurrencySink_SendEvent("1-5. Advanced Box_Shop", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                    }
                    else if (PopupRewardCommon.boxIndex == 103) //히로익
                    {
                        CurrencySink_SendEvent("1-6. Heroic Box_Shop", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                    }
                    else if (PopupRewardCommon.boxIndex == 104) //레전드
                    {
                        CurrencySink_SendEvent("1-7. Legendary Box_Shop", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                    }
                    else if (PopupRewardCommon.boxIndex == 105) //원더
                    {
                        CurrencySink_SendEvent("1-8. Wonderstone Box_Shop", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                    }
                    else
                    {
                        CurrencySink_SendEvent("1-?. Box_Shop", goldValue, eCcyType.Gold);
                    }
                }

                if (3 == CvsShop.instance._PurchasedInfo.PdtType) // 에너지
                {
                    if (CvsShop.instance._PurchasedInfo.PriceType == 3)
                    {
                        CurrencySink_SendEvent("1-7. Reward AD", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
                    }
                    else
                    {
                        CurrencySink_SendEvent("2-3. Shop Energy Purchase", jewelValue, eCcyType.Jewel);
                        CurrencySink_SendEvent("1-1. Shop Energy Purchase", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                    }
                }

                // Item type 4 with product type 11 logs card costs; item type 7 with product type
                // 11 below logs a stone change, so the two never both fire.
                if (4 == CvsShop.instance._PurchasedInfo.ItemType && 11 == CvsShop.instance._PurchasedInfo.PdtType) // 카드 무료구매
                {
                    CurrencySink_SendEvent("2-2. Shop Card Purchase", goldValue, eCcyType.Gold);
                    CurrencySink_SendEvent("2-5. Shop Card Purchase", jewelValue, eCcyType.Jewel);
                }

                if (2 == CvsShop.instance._PurchasedInfo.PdtType) // 광고보고얻기
                {
                    CurrencySink_SendEvent("1-9. AD Reward", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
                }

                if (7 == CvsShop.instance._PurchasedInfo.ItemType && 11 == CvsShop.instance._PurchasedInfo.PdtType) // 에너지 무료
                {
                    CurrencySink_SendEvent("1-3. AD Free", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
                }

                if (5 == CvsShop.instance._PurchasedInfo.PdtType) //스톤 더블러
                {
                    CurrencySink_SendEvent("1-5. Shop Purchase", doublerValue, eCcyType.SDoubler);
                    CurrencySink_SendEvent("2-9. Stone Doubler Purchase", jewelValue, eCcyType.Jewel);
                }

                if (12 == CvsShop.instance._PurchasedInfo.PdtType) //핫딜
                {
                    CurrencySink_SendEvent("2-10. Hot Deal Purchase", jewelValue, eCcyType.Jewel);
                }

                if (14 == CvsShop.instance._PurchasedInfo.PdtType) //티켓
                {
                    if (CvsShop.instance._PurchasedInfo.PriceType == 3)
                    {
                        CurrencySink_SendEvent("1-6. AD", ticketValue, eCcyType.TICKET, CURRENCY_FLOW_TYPE[(int)eCcyFlow.AD]);
                    }
                    else
                    {
                        CurrencySink_SendEvent("1-5. Shop Purchase", ticketValue, eCcyType.TICKET, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
                    }
                    CurrencySink_SendEvent("2-15. Shop Ticket Purchase", jewelValue, eCcyType.Jewel);

                }
            }
        }

        if (networkType == MNNetwork.NetWork_Type.game_buy_payment) // 다이아
        {
            CurrencySink_SendEvent("1-4. Shop Jewel Purchase", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Buy]);
        }

        if (networkType == MNNetwork.NetWork_Type.reward_open_box) // 토큰 
        {
            if (101 == PopupRewardCommon.boxIndex)
            {
                CurrencySink_SendEvent("2-1. Iron Box_token", stoneValue, eCcyType.Stone);
                CurrencySink_SendEvent("1-1. Iron Box_token", goldValue, eCcyType.Gold);
            }
            else if (102 == PopupRewardCommon.boxIndex)
            {
                CurrencySink_SendEvent("2-1. Advenced Box_token", wstoneValue, eCcyType.WStone);
                CurrencySink_SendEvent("1-2. Advenced Box_token", goldValue, eCcyType.Gold);
            }
        }

        if (networkType == MNNetwork.NetWork_Type.user_buy_attribute_page) // 조합 및 초기화 잠금해제
        {
            CurrencySink_SendEvent("2-11. Account Attribute Page Purchase", jewelValue, eCcyType.Jewel);
        }

        if (networkType == MNNetwork.NetWork_Type.user_init_attribute) // 스탯 초기화
        {
            CurrencySink_SendEvent("2-5. Account Attribute Reset", goldValue, eCcyType.Gold);
        }

        if (networkType == MNNetwork.NetWork_Type.dispatch_complete) //디스패치 파견 완료
        {
            // Reward and cost use the raw add and use fields, not jewelValue, so both are sent
            // when the reply holds both.
            CurrencySink_SendEvent("1-10. Dispatch Mission Reward", cg.add_jewel, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            CurrencySink_SendEvent("2-13. Mission Complete", -cg.use_jewel, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Consumed]);

            if (MNUserData.instance.userDispatchData.result.check_level.level_up == "Y") //법단 레벨 보상
            {
                // When the reply's dispatch data marks a level-up, a further jewel event with a
                // fixed amount of 100 is sent on top of the reported reward.
                CurrencySink_SendEvent("1-10. Dispatch Mission Reward", 100, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            }
            CurrencySink_SendEvent("1-2. Advenced Box_token", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            CurrencySink_SendEvent("1-10. Dispatch Mission Reward", energyValue, eCcyType.Energy, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            CurrencySink_SendEvent("1-13. Dispatch Mission Reward", stoneValue, eCcyType.Stone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            CurrencySink_SendEvent("1-10. Dispatch Mission Reward", wstoneValue, eCcyType.WStone, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
            CurrencySink_SendEvent("1-8. Dispatch Mission Reward", doublerValue, eCcyType.SDoubler, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Earned]);
        }

        if (networkType == MNNetwork.NetWork_Type.dispatch_airship_upgrade) //항공모함
        {
            CurrencySink_SendEvent("2-7. Airship Upgrade", goldValue, eCcyType.Gold, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Consumed]);
        }

        if (networkType == MNNetwork.NetWork_Type.dispatch_airship_complete) //항공모함
        {
            CurrencySink_SendEvent("2-12. Airship Upgrade Complete", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Consumed]);
        }

        if (networkType == MNNetwork.NetWork_Type.dispatch_refresh_list) //디스패치 미션 갱신
        {
            CurrencySink_SendEvent("2-14. Mission Refresh", jewelValue, eCcyType.Jewel, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Consumed]);
        }

        if (networkType == MNNetwork.NetWork_Type.pve_start) //pve 참여
        {
            // Entering PvE reports the ticket change as consumed, whatever its sign.
            CurrencySink_SendEvent("2-1. Arena Enter", ticketValue, eCcyType.TICKET, CURRENCY_FLOW_TYPE[(int)eCcyFlow.Consumed]);
        }

    }

}
