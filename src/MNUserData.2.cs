/*
 * Holds the player's persistent account state and answers lookups for stages, decks, cards,
 * episodes, arena tiers and challenge prices, mostly by combining its own fields with tables on
 * MNSpecData.instance. Awake builds seven-slot box lists and keeps one instance alive across scene
 * loads. The current game mode in _ingameType steers several deck, card and stage lookups, so it
 * needs to be set before those are queried. Stage ids pack mode, episode and stage as mode *
 * 100000 + episode * 1000 + stage, and several methods unpack last_stage with that layout.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class MNUserData : MonoBehaviour
{
	public eInGameType InGameType
	{
		set
		{
			_ingameType = value;
		}
		get
		{
			return _ingameType;
		}
	}

	/// <summary>
	/// Returns the first empty slot, where 0 marks empty, or -1 when none is free. Slots 5 and 6
	/// count only when their state flag is 1: with entries [4,2,7,1,3,0,0], _userBox6State 0 and
	/// _userBox7State 1, the result is 6.
	/// </summary>
	public int GetBlankSlotIdx()
	{
		int result = -1;
		for (int i = 0; i < _userBoxIdxList.Count; i++)
		{
			if (_userBoxIdxList[i] != 0)
			{
				continue;
			}
			if (i == 5)
			{
				if (_userBox6State == 1)
				{
					result = i;
					break;
				}
				continue;
			}
			if (i == 6)
			{
				if (_userBox7State == 1)
				{
					result = i;
					break;
				}
				continue;
			}
			result = i;
			break;
		}
		return result;
	}

	/// <summary>
	/// In AI and AITest arena modes, aiIdx 0 picks the enemy AI and any other value except -1 picks
	/// the player's AI. Every other call, including one with the default argument, returns AI data
	/// 1.
	/// </summary>
	public ArenaAI GetArenaAI(int aiIdx = -1)
	{
		if (_eArenaMode == eArenaMode.AITest || _eArenaMode == eArenaMode.AI)
		{
			if (aiIdx != -1)
			{
				if (aiIdx == 0)
				{
					return MNSpecData.instance.GetArenaAiData(_aiEnemyIdx);
				}
				return MNSpecData.instance.GetArenaAiData(_aiMyIdx);
			}
		}
		return MNSpecData.instance.GetArenaAiData(1);
	}

	/// <summary>
	/// Finds the first tier whose EloPMin to EloPMax range holds pvpScore; the last entry also
	/// matches any score above its minimum. Returns -1 for an empty table or for a score that no
	/// entry matches.
	/// </summary>
	public int GetArenaTierIdx()
	{
		for (int i = 0; i < MNSpecData.instance._specArenaMatchList.Count; i++)
		{
			PacketDataSpecArenaMatchResult packetDataSpecArenaMatchResult = MNSpecData.instance._specArenaMatchList[i];
			if (packetDataSpecArenaMatchResult.EloPMin <= pvpScore && pvpScore <= packetDataSpecArenaMatchResult.EloPMax)
			{
				return packetDataSpecArenaMatchResult.TierIdx;
			}
			if (MNSpecData.instance._specArenaMatchList.Count - 1 == i && packetDataSpecArenaMatchResult.EloPMin <= pvpScore)
			{
				return packetDataSpecArenaMatchResult.TierIdx;
			}
		}
		return -1;
	}

	public void IncreaseLastStage()
	{
		last_stage++;
	}

	public void DecreaseLastStage()
	{
		// Never drops below 0.
		last_stage = Mathf.Max(0, last_stage - 1);
	}

	public int GetSelectStageIdx()
	{
		return _selectStageIdx;
	}

	public void OnClickStage(int idx)
	{
		_selectStageIdx = idx;
	}

	public void SetChallengeStageIdx(int idx)
	{
		_selectChallengeIdx = idx;
	}

	public int GetChallengeStageIndex()
	{
		return _selectChallengeIdx;
	}

	/// <summary>
	/// Adventure reads the selected stage and Challenge reads the selected challenge round; a
	/// missing key or any other mode yields null.
	/// </summary>
	public Stage GetStageData()
	{
		if (instance._ingameType == eInGameType.Adventure)
		{
			if (MNSpecData.instance._stageDataDic.ContainsKey(_selectStageIdx))
			{
				return MNSpecData.instance._stageDataDic[_selectStageIdx];
			}
		}
		else if (instance._ingameType == eInGameType.Challenge && MNSpecData.instance._challengeRoundDataDic.ContainsKey(_selectChallengeIdx))
		{
			return MNSpecData.instance._challengeRoundDataDic[_selectChallengeIdx];
		}
		return null;
	}

	public UserDeckData GetUserDeckData(int idx)
	{
		return _userDeckList[idx];
	}

	/// <summary>
	/// Challenge uses the challenge deck. PvP in AITest uses the deck of AI data 1, because
	/// GetArenaAI is called without an index. Everything else indexes _userDeckList by deck_idx.
	/// </summary>
	public UserDeckData GetUserDeckData()
	{
		if (_ingameType == eInGameType.Challenge)
		{
			return _challengeMyDeckData;
		}
		if (_ingameType == eInGameType.PvP && _eArenaMode == eArenaMode.AITest)
		{
			return GetArenaAI().GetUserDeckData();
		}
		return _userDeckList[deck_idx];
	}

	public UserDeckData GetChallengetDeckData()
	{
		return null;
	}

	/// <summary>
	/// The fields are reset before the duplicate check, so a second copy also initialises itself
	/// before being destroyed; the first instance survives scene changes.
	/// </summary>
	private void Awake()
	{
		_arenaResetTime = -1;
		_userBoxIdxList = new List<int>
		{
			0,
			0,
			0,
			0,
			0,
			0,
			0
		};
		_userBoxTimeList = new List<int>
		{
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1
		};
		_eArenaMode = eArenaMode.None;
		_aiMyIdx = 1;
		_aiEnemyIdx = 1;
		if ((bool)instance)
		{
			Object.DestroyImmediate(base.gameObject);
			return;
		}
		instance = this;
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public bool CheckIfLastStageInPrevEpisodeCleared()
	{
		bool result = false;
		// Stage ids are mode * 100000 + episode * 1000 + stage, e.g. mode 1 episode 3 stage 5 is
		// 103005. The episode term is the previous episode.
		int stageIdx = 100000 * CvsStage.currentViewMode + 1000 * (CvsStage.currentViewEpisode - 1) + 5;
		// GetUserStageInfo creates a blank record for an unknown id, so this lookup never yields
		// null and the result is true only when that record's clear is 1.
		UserStage userStageInfo = GetUserStageInfo(stageIdx);
		if (userStageInfo.clear == 1)
		{
			result = true;
		}
		return result;
	}

	public UserStage GetSelectedUserStageInfo()
	{
		return GetUserStageInfo(_selectStageIdx);
	}

	/// <summary>
	/// Never returns null: an unknown id gets a new UserStage, which is added to both
	/// _userStageList and _userStageDic.
	/// </summary>
	public UserStage GetUserStageInfo(int stageIdx)
	{
		if (_userStageDic.ContainsKey(stageIdx))
		{
			return _userStageDic[stageIdx];
		}
		UserStage userStage = new UserStage();
		userStage.index = stageIdx;
		_userStageList.Add(userStage);
		_userStageDic.Add(userStage.index, userStage);
		return userStage;
	}

	/// <summary>
	/// Replaces or adds the entry in _userStageDic only; _userStageList is left as is.
	/// </summary>
	public void SetUserStageInfo(UserStage userStage)
	{
		if (_userStageDic.ContainsKey(userStage.index))
		{
			_userStageDic[userStage.index] = userStage;
		}
		else
		{
			_userStageDic.Add(userStage.index, userStage);
		}
	}

	public void OverrapFromTempDeck()
	{
	}

	private void OnDestroy()
	{
		// Stopping by name only affects a coroutine started on this component with the string form
		// of StartCoroutine.
		StopCoroutine("UpdateEnergyTime");
	}

	/// <summary>
	/// Adventure, PvP and other types all go through GetUserCardData(int), which itself switches to
	/// the challenge deck whenever _ingameType is Challenge.
	/// </summary>
	public UserCardData GetUserCardData(eInGameType gameType, int cardIndex)
	{
		UserCardData result = null;
		switch (gameType)
		{
		case eInGameType.Adventure:
		case eInGameType.PvP:
			result = GetUserCardData(cardIndex);
			break;
		case eInGameType.Challenge:
			result = GetChallengeCardData(cardIndex);
			break;
		default:
			result = GetUserCardData(cardIndex);
			break;
		}
		return result;
	}

	public UserCardData GetUserCardData(int idx)
	{
		if (_ingameType == eInGameType.Challenge)
		{
			return GetChallengeCardData(idx);
		}
		if (_userCardDataDic.ContainsKey(idx))
		{
			return _userCardDataDic[idx];
		}
		return null;
	}

	public UserCardData GetChallengeCardData(int cardIndex)
	{
		// Find yields null when no card in the challenge deck has this index.
		return _challengeMyCardDeckList.Find((UserCardData item) => item.card_idx == cardIndex);
	}

	/// <summary>
	/// An episode is identified by episode plus mode. A matching entry is replaced, otherwise the
	/// new one is appended.
	/// </summary>
	public void SetUserEpisodeItem(UserEpisode userEpisode)
	{
		if (instance._userEpisodeList.Exists((UserEpisode x) => x.episode == userEpisode.episode && x.mode == userEpisode.mode))
		{
			int index = instance._userEpisodeList.FindIndex((UserEpisode x) => x.episode == userEpisode.episode && x.mode == userEpisode.mode);
			instance._userEpisodeList[index] = userEpisode;
		}
		else
		{
			instance._userEpisodeList.Add(userEpisode);
		}
	}

	/// <summary>
	/// Turns a zero-based slot into a stage id for the viewed episode: mode 1, episode 3 and index
	/// 4 give 103005.
	/// </summary>
	public int GetCurrentViewStage(int zeroBasedIndex)
	{
		return 100000 * CvsStage.currentViewMode + 1000 * CvsStage.currentViewEpisode + (zeroBasedIndex + 1);
	}

	public UserEpisode GetPrevUserEpisode()
	{
		UserEpisode result = null;
		// Find returns null when no stored entry matches the previous episode of the viewed mode.
		result = _userEpisodeList.Find((UserEpisode item) => item.episode == CvsStage.currentViewEpisode - 1 && item.mode == CvsStage.currentViewMode);
		return result;
	}

	public UserEpisode GetCurrentUserEpisode()
	{
		UserEpisode result = null;
		result = _userEpisodeList.Find((UserEpisode item) => item.episode == CvsStage.currentViewEpisode && item.mode == CvsStage.currentViewMode);
		return result;
	}

	public int GetLastEpisodeIndexSimple()
	{
		// Extracts the episode digits: 203007 / 1000 = 203, and 203 % 100 = 3.
		return last_stage / 1000 % 100;
	}

	/// <summary>
	/// When last_stage is stage 5 of episode 10 and the mode is not 2, last_stage is moved to
	/// episode 1 of the next mode, capped at mode 3. For example, 110005 becomes 201000 and 1 is
	/// returned, and 310005 becomes 301000. In mode 2 the value is kept and 10 is returned.
	/// </summary>
	public int GetLastEpisodeIndex()
	{
		if (CheckLastModeLevel())
		{
			int lastModeIndex = GetLastModeIndex();
			if (lastModeIndex == 2)
			{
				return last_stage / 1000 % 100;
			}
			int num = Mathf.Min(lastModeIndex + 1, 3);
			instance.last_stage = num * 100000 + 1000;
		}
		return last_stage / 1000 % 100;
	}

	public bool CheckLastModeLevel()
	{
		bool result = false;
		// True only at episode 10 with a last digit of 5, such as 110005.
		if (GetLastEpisodeIndexSimple() == 10 && last_stage % 10 == 5)
		{
			result = true;
			Debug.Log("!!! result true ++ // ");
		}
		return result;
	}

	public int GetLastModeIndex()
	{
		return last_stage / 100000;
	}

	public void IncreaseTutorialStep()
	{
		tutorial_step++;
	}

	public void IncreaseArenaTutorialStep()
	{
		tutorial_step_arena++;
	}

	/// <summary>
	/// Copies the server start data into the fields. A ca_uid of 0 keeps the current cauid, and a
	/// profile_img of 0 falls back to the Archer card's index. last_stage is taken only when
	/// positive, and then the stage view is moved to it. Energy is passed to MNNetwork instead of
	/// being stored here.
	/// </summary>
	public void ReplaceDate(PacketDataUserStartDataResult result)
	{
		if (result.ca_uid != 0)
		{
			cauid = result.ca_uid;
		}
		tutorial_step_arena = result.tutorial_step_arena;
		nickname = result.nickname;
		level = result.level;
		exp = result.exp;
		max_energy = result.max_energy;
		refresh_energy_time = result.refresh_energy_time;
		gold = result.gold;
		jewel = result.jewel;
		star = result.star;
		sp = result.sp;
		deck_idx = result.deck_idx;
		if (result.profile_img == 0)
		{
			profile_img = MNSpecData.instance.GetCardData(eCard.Archer).index;
		}
		else
		{
			profile_img = result.profile_img;
		}
		if (result.last_stage > 0)
		{
			instance.last_stage = result.last_stage;
			GameUtils.SetCurrentViewAsLast();
		}
		current_stage = result.current_stage;
		final_stage = result.final_stage;
		option_bgm = result.option_bgm;
		option_sound = result.option_sound;
		option_noti_action = result.option_noti_action;
		option_noti_general = result.option_noti_general;
		reg_date = result.reg_date;
		last_access_date = result.last_access_date;
		pay_cnt = result.pay_cnt;
		pay_total = result.pay_total;
		pay_price = result.pay_price;
		pay_date = result.pay_date;
		pay_type = result.pay_type;
		unix_refresh_energy_date = result.unix_refresh_energy_date;
		now_date = result.now_date;
		MNNetwork.instance.SetEnergy(result.energy, result.energy_process_time);
	}

	/// <summary>
	/// The enum value doubles as a list index and is bounds checked first; an out-of-range value
	/// returns null.
	/// </summary>
	public SpecChallengePrice GetChallengePriceData(eChallengePrice priceType, eChallPaymentType paymentType = eChallPaymentType.Free)
	{
		SpecChallengePrice result = null;
		int num = (int)priceType;
		if (num < 0 || num >= MNSpecData.instance._challengePriceDataList.Count)
		{
			return result;
		}
		if (priceType.Equals(eChallengePrice.EnterPayment))
		{
			// For EnterPayment the index is rebuilt from the selected challenge mode and the
			// payment type, two entries per mode: mode 2 with payment 1 gives (2-1)*2 + (1-1) = 2.
			byte b = (byte)_challSelectedMode;
			byte b2 = (byte)paymentType;
			num = (b - 1) * 2 + (b2 - 1);
			result = MNSpecData.instance._challengePriceDataList[num];
		}
		else
		{
			result = MNSpecData.instance._challengePriceDataList[num];
		}
		return result;
	}

	/// <summary>
	/// True only when the card index appears in both the shuffle list and the player's challenge
	/// deck; the log call runs only in that case.
	/// </summary>
	public bool CheckCloneCard(CardBasic cardDt)
	{
		ChallengeShuffleCard challengeShuffleCard = _challengeShuffleCardList.Find((ChallengeShuffleCard container) => container._data.index == cardDt.index);
		UserCardData challengeCardData = GetChallengeCardData(cardDt.index);
		if (challengeShuffleCard == null || challengeCardData == null)
		{
			return false;
		}
		Debug.LogError(string.Format("compare:{0}, shuffle:{1}, my:{2}", cardDt.eCard, challengeShuffleCard._data.eCard, challengeCardData.card_idx));
		return true;
	}

	private void Update()
	{
	}
}
