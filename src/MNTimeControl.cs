/*
 * Counts down the game's timers from stored Unix timestamps, once per frame after the network's
 * initial sending has finished. Each timer keeps a start tick. StartTimeData sets that tick to now
 * minus an elapsed offset, and GetGapTimeSec measures the seconds since it. Update refills energy
 * one point per charge period and writes the remaining seconds of the daily, shop, challenge and
 * connection timers into MNUserData. Connection time is stored through PlayerPrefEx by
 * SaveConnectedTime and restored by LoadConnectedTime, which backdates its tick so counting
 * resumes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MNTimeControl : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys itself in Awake.
    /// </summary>
    public static MNTimeControl instance;

    #region TIME MEMBERS
    public readonly int RESTART_TIME_SEC = 600;
    /// <summary>
    /// NonSerialized keeps these durations out of Unity serialization, so the initializers apply
    /// instead of saved inspector values: 600 seconds, then one, two and three days in seconds.
    /// </summary>
    [System.NonSerialized]
    public int requiredTimeForEnergyCharge = 600;
    [System.NonSerialized]
    public int requiredTimeForOneDay = 86400;
    [System.NonSerialized]
    public int requiredTimeForTwoDay = 172800;
    [System.NonSerialized]
    public int requiredTimeForThreeDay = 259200;
    /// <summary>
    /// Start ticks of the timers as Unix timestamps in seconds; each one belongs to one TimeType in
    /// StartTimeData and GetGapTimeSec.
    /// </summary>
    public int lastEnergyTick;
    public int lastOneDayTick;
    public int lastChallengeTick;
    public int dailyBonusEndTick;
    public int accumulateTick;
    public int pauseTimeSecond;
    public int shopSpecialTick;
    public int shopHotDealTick;
    public int shopDailyDealTick;
    /// <summary>
    /// A field rather than a local, so a TimeType with no case in GetGapTimeSec returns the span
    /// left by the previous call.
    /// </summary>
    TimeSpan gapTimeSpan;
    /// <summary>
    /// Has no initializer, so it is 0 until assigned; with 0, _expire_time_special clamps to 0 on
    /// the first frame it is counted.
    /// </summary>
    public int requiredTimeForSpecialShop;
    #endregion

    #region MonoBehaviours Methods
    void Awake()
    {
        // A second copy is destroyed before it can replace instance or reset the ticks of the
        // running one.
        if(instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
        // The object survives scene loads, so the ticks keep counting across scenes.
        DontDestroyOnLoad(gameObject);

        lastEnergyTick = 0;
        lastOneDayTick = 0;
        lastChallengeTick = 0;
        dailyBonusEndTick = 0;
        accumulateTick = 0;
        pauseTimeSecond = 0;
        shopSpecialTick = shopHotDealTick = shopDailyDealTick = 0;
    }

    /// <summary>
    /// remainedTick : 다음 time 체크 갭
    /// </summary>
    public void StartTimeData(TimeType type, int remainedTick = 0)
    {
        Debug.Log(">>>> StartTimeData // " + remainedTick);
        // Backdates the chosen tick by remainedTick seconds, so GetGapTimeSec reports that much
        // time as already elapsed: with remainedTick 120, an immediate gap call returns 120. Types
        // without a case leave every tick unchanged.
        switch (type)
        {
            case TimeType.Energy:
                lastEnergyTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                lastEnergyTick -= remainedTick;
                break;
            case TimeType.Common:
                lastOneDayTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                lastOneDayTick -= remainedTick;
                break;
            case TimeType.ShopSpecial:
                shopSpecialTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                shopSpecialTick -= remainedTick;
                break;
            case TimeType.ShopHotDeal:
                shopHotDealTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                shopHotDealTick -= remainedTick;
                break;
            case TimeType.ShopDailyDeal:
                shopDailyDealTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                shopDailyDealTick -= remainedTick;
                break;
            case TimeType.ChallengeReset:
                lastChallengeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                lastChallengeTick -= remainedTick;
                break;
            case TimeType.Connect:
                accumulateTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
                accumulateTick -= remainedTick;
                break;
            default:
                break;
        }
    }

    public int GetGapTimeSec(TimeType type)
    {
        // Seconds since the tick of the given type, truncated toward zero and clamped at 0, so a
        // tick in the future reads as 0.
        switch (type)
        {
            case TimeType.Energy:
                gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastEnergyTick);
                break;
            case TimeType.Common:
                gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastOneDayTick);
                break;
            case TimeType.ShopSpecial:
                gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(shopSpecialTick);
                break;
            case TimeType.ShopHotDeal:
                gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(shopHotDealTick);
                break;
            case TimeType.ShopDailyDeal:
                gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(shopDailyDealTick);
                break;
            case TimeType.ChallengeReset:
                gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastChallengeTick);
                break;
            case TimeType.Connect:
                gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(accumulateTick);
                break;
        }
        return Mathf.Max(0, (int)gapTimeSpan.TotalSeconds);
    }

    void Update()
    {
        // Timers stay frozen until MNNetwork reports its initial sending finished; the ticks are
        // wall-clock timestamps, so the first counted frame covers the whole wait.
        if (!MNNetwork.isInitSendingFinished)
            return;

        int gapedTime;

        if (MNUserData.instance.energy >= MNUserData.instance.max_energy)
        {
            // At full energy the charge tick follows now, so the gap is 0 and energy_process_time
            // shows a full 600. Charging starts from a full period once energy drops.
            lastEnergyTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

            gapedTime = GetGapTimeSec(TimeType.Energy);
            MNUserData.instance.energy_process_time = requiredTimeForEnergyCharge - gapedTime;
        }
        else
        {
            gapedTime = GetGapTimeSec(TimeType.Energy);

            // Show the time -----------------------------------------------------------------------------------------

            MNUserData.instance.energy_process_time = requiredTimeForEnergyCharge - gapedTime;

            // Give an energy -----------------------------------------------------------------------------------------
            if (requiredTimeForEnergyCharge <= gapedTime)
            {
                // At most one point is added per frame. With a gap of 1300 the leftover 700 is
                // carried forward, so the next frame adds another point and leaves 100.
                MNUserData.instance.energy++;

                // @Analytics
                MNAppEvent.instance.CurrencySink_SendEvent("0. Time Gain", 1, MNAppEvent.eCcyType.Energy, null);

                #region Room(Acc) Spec
                // The attribute value is added to the carried seconds: with a gap of 605 and an
                // attribute of 30, StartTimeData receives 35, and the next point comes 565 seconds
                // later.
                gapedTime += (int)StatsAttribute.Energy_Time_Attribute();
                #endregion

                StartTimeData(TimeType.Energy, gapedTime - requiredTimeForEnergyCharge);

                // Refresh only energy bar -----------------------------------------------------------------------------------------
                EnergyBar.instance.RefreshEnergy();
            }
        }

        #region Daily Bonus, Daily Good Deal Time Check
        // While the stored countdown is 0 or less its tick is held at now, so the countdown
        // restarts from a full period once a positive value is stored. The shop, challenge and
        // connection blocks below use the same pattern.
        if (MNUserData.instance._expireRefreshTime <= 0)
        {
            lastOneDayTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }
        else
        {
            gapedTime = GetGapTimeSec(TimeType.Common);
            // Example: 10 seconds after the tick, 86400 - 10 leaves 86390. Past one day the clamp
            // keeps it at 0.
            MNUserData.instance._expireRefreshTime = Mathf.Max(0, requiredTimeForOneDay - gapedTime);
        }
        #endregion

        #region Special Shop Means As Chest Shop Timer Purpose Time Check
        if (MNUserData.instance._expire_time_special <= 0)
        {
            shopSpecialTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }
        else
        {
            gapedTime = GetGapTimeSec(TimeType.ShopSpecial);
            // The special shop counts down from requiredTimeForSpecialShop. The hot and daily
            // deals below count down from one day.
            MNUserData.instance._expire_time_special = Mathf.Max(0, requiredTimeForSpecialShop - gapedTime);
        }
        #endregion

        #region Local Deal Flash Shop Time Check
        if (MNUserData.instance._expire_time_hot <= 0)
        {
            shopHotDealTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }
        else
        {
            gapedTime = GetGapTimeSec(TimeType.ShopHotDeal);
            MNUserData.instance._expire_time_hot = Mathf.Max(0, requiredTimeForOneDay - gapedTime);
        }
        #endregion

        #region Daily Deal Limited Offter Flash Shop Time Cheeck
        if (MNUserData.instance._expire_time_daily <= 0)
        {
            shopDailyDealTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }
        else
        {
            gapedTime = GetGapTimeSec(TimeType.ShopDailyDeal);
            MNUserData.instance._expire_time_daily = Mathf.Max(0, requiredTimeForOneDay - gapedTime);
        }
        #endregion


        // Challenge time check
        if (MNUserData.instance._challengeExpire_time <= 0)
        {
            lastChallengeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }
        else
        {
            gapedTime = GetGapTimeSec(TimeType.ChallengeReset);
            // The challenge countdown runs for three days.
            MNUserData.instance._challengeExpire_time = Mathf.Max(0, requiredTimeForThreeDay - gapedTime);
        }


        // Opened Daily Bonus 24시간 check.1
        if (!string.IsNullOrEmpty(MNUserData.instance._dailyBonusRefreshTime))
        {
            // Parsed from the stored string on every frame. DateTime.Parse throws FormatException
            // for text it cannot read.
            dailyBonusEndTick = GameUtils.ConvertToTimestamp(DateTime.Parse(MNUserData.instance._dailyBonusRefreshTime));
        }


        // 접속시간 @
        if (MNUserData.instance._expireRefreshTime <= 0)
        {
            // Connection time is gated on the daily refresh countdown, not on its own value.
            accumulateTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
        }
        else
        {
            gapedTime = GetGapTimeSec(TimeType.Connect);
            // This value counts up: it is the number of seconds since accumulateTick, which
            // LoadConnectedTime backdates by the saved total.
            MNUserData.instance._connectAccumulateTime = Mathf.Max(0, gapedTime);
        }
    }

    public void SaveConnectedTime()
    {
        string s = SceneManager.GetActiveScene().name;
        Debug.LogWarning("SaveConnectedTime : " + s);
        // Saves only when the active scene is NewLobby or Stage. In any other scene the stored
        // value is left as it was.
        if (s.Equals("NewLobby") || s.Equals("Stage"))
        {
            PlayerPrefEx.setInt("_connectAccumulateTime", MNUserData.instance._connectAccumulateTime);
        }
    }

    public void LoadConnectedTime()
    {
        MNUserData.instance._connectAccumulateTime = PlayerPrefEx.getInt("_connectAccumulateTime", 0);
        var access = MNUserData.instance.userAccessRewardInfo;
        // When nothing was saved and access.state is 1, the count starts from the Time of the spec
        // entry at acidx - 1 plus 30, so acidx counts from 1.
        if (MNUserData.instance._connectAccumulateTime == 0 && access.state == 1)
            MNUserData.instance._connectAccumulateTime = 
                MNSpecData.instance._specAccessRewardList[access.acidx - 1].Time + 30;
        // Example: a loaded total of 300 backdates accumulateTick by 300 seconds, so the next
        // counted frame reports at least 300.
        instance.StartTimeData(TimeType.Connect, MNUserData.instance._connectAccumulateTime);
    }
    #endregion

    public void DestroyMe()
    {
        // With allowDestroyingAssets set to true, DestroyImmediate removes the object even when it
        // is an asset.
        DestroyImmediate(gameObject, true);
    }

    public void Get_Energy_Attribute()
    {
        // This only sends the energy check request through MNNetwork.
        MNNetwork.instance.Protocol_get_game_check_energy_Req();
    }
}
