/*
 * Tracks countdown timers for energy, seven boxes, a free box, a one-day and a two-day timer by
 * storing the timestamp at which each timer's current interval started. StartTimeData sets a start
 * tick. GetGapTimeSec turns a start tick into elapsed seconds. Each frame, Update subtracts that
 * elapsed time from each required duration and writes the remaining time into MNUserData. While a
 * MNUserData timer is zero or less, its start tick is pinned to now. One instance survives scene
 * loads.
 */
using UnityEngine;
using System;
using JsonFx.Json;
public enum TimeType
{
	Energy,
	Box1,
	Box2,
	Box3,
	Box4,
	Box5,
	Box6,
	Box7,
	FreeBox,
	OneDay,
	TwoDay
}
public partial class MNTimeControl : MonoBehaviour {
	
	void Awake () {
		requiredTimeForBox = new int [7]; 
		lastBoxTick = new int [7]; 
		if(instance){
			DestroyImmediate(this.gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(this.gameObject);
		lastEnergyTick = 0;
		for(int i=0; i<lastBoxTick.Length; i++){
			lastBoxTick[i]=0;
		}
		lastFreeBoxTick = 0;
		lastShopTick = 0;
		lastChallengeTick = 0;
		dailyBonusEndTick = 0;
		pauseTimeSecond = 0;
	}

	/// <summary>
	/// Sets the start tick to now minus remainedTick, so remainedTick seconds already count as
	/// elapsed. Example: a start 20 seconds back makes GetGapTimeSec return 20 at once.
	/// </summary>
	public void StartTimeData(TimeType type, int remainedTick = 0)
	{
		Debug.Log(">>>> StartTimeData // " + remainedTick);
		switch (type)
		{
			case TimeType.Energy:
				lastEnergyTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastEnergyTick -= remainedTick;
				break;
			case TimeType.Box1:
				lastBoxTick[0] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastBoxTick[0] -= remainedTick;
				break;
			case TimeType.Box2:
				lastBoxTick[1] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastBoxTick[1] -= remainedTick;
				break;
			case TimeType.Box3:
				lastBoxTick[2] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastBoxTick[2] -= remainedTick;
				break;
			case TimeType.Box4:
				lastBoxTick[3] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastBoxTick[3] -= remainedTick;
				break;
			case TimeType.Box5:
				lastBoxTick[4] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastBoxTick[4] -= remainedTick;
				break;
			case TimeType.Box6:
				lastBoxTick[5] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastBoxTick[5] -= remainedTick;
				break;
			case TimeType.Box7:
				lastBoxTick[6] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastBoxTick[6] -= remainedTick;
				break;
			case TimeType.FreeBox:
				lastFreeBoxTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastFreeBoxTick -= remainedTick;
				break;
			case TimeType.OneDay:
				lastShopTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastShopTick -= remainedTick;
				break;
			case TimeType.TwoDay:
				lastChallengeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				lastChallengeTick -= remainedTick;
				break;
			default:
				break;
		}
	}

		
	/// <summary>
	/// seconds!!
	/// </summary>
	/// <param name="type">Type.</param>
	public int GetGapTimeSec(TimeType type)
	{
		
		switch (type)
		{
			case TimeType.Energy:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastEnergyTick);
				break;
			case TimeType.Box1:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastBoxTick[0]);
				break;
			case TimeType.Box2:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastBoxTick[1]);
				break;
			case TimeType.Box3:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastBoxTick[2]);
				break;
			case TimeType.Box4:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastBoxTick[3]);
				break;
			case TimeType.Box5:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastBoxTick[4]);
				break;
			case TimeType.Box6:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastBoxTick[5]);
				break;
			case TimeType.Box7:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastBoxTick[6]);
				break;
			case TimeType.FreeBox:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastFreeBoxTick);
				break;
			case TimeType.OneDay:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastShopTick);
				break;
			case TimeType.TwoDay:
				gapTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastChallengeTick);
				break;
			default:
				break;
		}
	
		// Gives whole seconds, truncated and floored at zero. For example, 90.7 seconds gives 90,
		// and a start tick later than now gives 0.
		return Mathf.Max(0, (int)gapTimeSpan.TotalSeconds);
	}

	public void SetPauseTime()
	{
		pauseTimeSecond = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		PlayerPrefEx.setInt("pauseTimeSecond", pauseTimeSecond);
	}

	/// <summary>
	/// Returns the saved pause timestamp, or 0 if none was saved. It does not compute a duration.
	/// </summary>
	public int GetPausedTime()
	{
		pauseTimeSecond = PlayerPrefEx.getInt("pauseTimeSecond", 0);
		return pauseTimeSecond;
	}
	
	void Update () {
        if (!MNNetwork.isInitSendingFinished)return;
		// At full energy the start tick is pinned to now, so the gap is about 0 and
		// energy_process_time shows the full recharge time.
		if(MNUserData.instance.energy>=MNUserData.instance.max_energy){
			lastEnergyTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

			var gapTimeSec = GetGapTimeSec(TimeType.Energy);
			MNUserData.instance.energy_process_time = requiredTimeForEnergyCharge - gapTimeSec;
		}else{
			var gapTimeSec = GetGapTimeSec(TimeType.Energy);
			MNUserData.instance.energy_process_time = requiredTimeForEnergyCharge - gapTimeSec;
			// Once the interval has passed, one energy point is added and the overflow carries
			// into the next interval. Example: with a required time of 300 and a gap of 320,
			// energy rises by one and the new start lies 20 seconds back. energy_process_time is
			// not clamped, so it reads -20 for this frame.
			if(requiredTimeForEnergyCharge<=gapTimeSec){
				MNUserData.instance.energy +=1;
				StartTimeData(TimeType.Energy, gapTimeSec -requiredTimeForEnergyCharge);
				EnergyBar.instance.RefreshEnergy();
			}
		}

		// The stored value only acts as a flag. The remaining time is recomputed from
		// requiredTimeForFreeBox and the start tick. Example: with 3600 required and the tick set
		// 100 seconds ago, the result is 3500. The shop and challenge timers below follow the same
		// pattern.
		if(MNUserData.instance._userFreeBoxTime <= 0){
			lastFreeBoxTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

		}else{
			
			var gapTimeSec = GetGapTimeSec(TimeType.FreeBox);
			MNUserData.instance._userFreeBoxTime = Mathf.Max(0, requiredTimeForFreeBox - gapTimeSec);
		}

		if(MNUserData.instance._expireRefreshTime <= 0){
			lastShopTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

		}else{
	
			var gapTimeSec = GetGapTimeSec(TimeType.OneDay);
			MNUserData.instance._expireRefreshTime = Mathf.Max(0, requiredTimeForOneDay - gapTimeSec);
		}

		if(MNUserData.instance._challengeExpire_time <= 0){
			lastChallengeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

		}else{
			
			var gapTimeSec = GetGapTimeSec(TimeType.TwoDay);
			MNUserData.instance._challengeExpire_time = Mathf.Max(0, requiredTimeForTwoDay - gapTimeSec);
		}

		// _userBoxTimeList and requiredTimeForBox must hold at least seven entries.
		for(int i=0; i<lastBoxTick.Length; i++){
			if(MNUserData.instance._userBoxTimeList[i] <= 0){
				lastBoxTick[i] = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

			}else{
				int gapTimeSec = 0;
				// Box1 to Box7 are declared consecutively, so Box1 plus the index names the
				// matching member.
				if (i <= 4)
				{
					gapTimeSec = GetGapTimeSec((TimeType)((int)TimeType.Box1 + i));
				}
				else if (i == 5)
				{
					gapTimeSec = GetGapTimeSec(TimeType.Box6);
				}
				else if (i == 6)
				{
					gapTimeSec = GetGapTimeSec(TimeType.Box7);
				}

				MNUserData.instance._userBoxTimeList[i] = Mathf.Max(0, requiredTimeForBox[i] - gapTimeSec);
			}
		}
		// Parsed every frame. Empty or null text leaves dailyBonusEndTick unchanged, and
		// DateTime.Parse throws FormatException on unreadable text.
		if (!string.IsNullOrEmpty(MNUserData.instance._dailyBonusRefreshTime))
		{
			dailyBonusEndTick = GameUtils.ConvertToTimestamp(DateTime.Parse(MNUserData.instance._dailyBonusRefreshTime));
		}
	}
	public void DestroyMe(){
		DestroyImmediate(this.gameObject,true);
	}
}
