using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dorteria.GDPR;

/// <summary>
/// Game rules shared by several screens: card upgrade needs and costs (from spec_card_level),
/// user level figures (from spec_level), deck and card counts, box timers, daily quest progress,
/// the stage map's view and the restart of the whole game.
/// </summary>
public static class GameUtils
{
    /// <summary>
    /// Level balls (stages) per episode: CvsStageInfo shows eight (a stage's place in its episode
    /// is Idx % 8, ball 7 is the last) and CvsWorldMap moves to the next difficulty every 80
    /// stages, ten episodes of eight. The earlier CvsStage flow (LevelBall, the view helpers below,
    /// MNUserData's 60-stage modes) was laid out for four; nothing in this version opens it.
    /// </summary>
    public const int LEVELBALL_CNT = 8;

    /// <summary>
    /// Arena map size in map units (hundredths of a world unit): the bases stand at -15 and +15.
    /// </summary>
    public const int PVP_MAP_SIZE = 1500;

    /// <summary>
    /// Arena battle length in seconds; at this time the base with more HP left wins.
    /// </summary>
    public const int PVP_TIME = 180;

    static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    #region 시간
    /// <summary>
    /// Seconds from 1970-01-01 to the given time, read as UTC.
    /// </summary>
    public static int ConvertToTimestamp(DateTime value)
    {
        DateTime utc = DateTime.SpecifyKind(value, DateTimeKind.Utc);
        return (int)(utc - UnixEpoch).TotalSeconds;
    }

    public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
    {
        return UnixEpoch.AddSeconds(unixTimeStamp);
    }
    #endregion

    #region 카드
    /// <summary>
    /// Cards (pieces) needed to raise a card from this level, spec_card_level's Piece for the
    /// level. 0 when the table has no row for the level (no further level).
    /// </summary>
    public static int GetNeedCardCountForUpgrade(int level)
    {
        SpecCardLevel spec = MNSpecData.instance.GetSpecCardLevel(level);
        return spec != null ? spec.Piece : 0;
    }

    /// <summary>
    /// Gold to raise a card of this rank (1-4) from this level: spec_card_level's Cost1..Cost4.
    /// </summary>
    public static int GetGoldCostForUpgrade(int level, int rank)
    {
        SpecCardLevel spec = MNSpecData.instance.GetSpecCardLevel(level);
        if (spec == null)
            return 0;
        switch (rank)
        {
            case 1: return spec.Cost1;
            case 2: return spec.Cost2;
            case 3: return spec.Cost3;
            case 4: return spec.Cost4;
        }
        return 0;
    }

    /// <summary>
    /// True when the player could level this card up now: a next level exists in
    /// spec_card_level (and below the MaxCardLevel option when set), and the card's pieces and the
    /// player's gold cover the need and the cost.
    /// </summary>
    public static bool CheckUpgradeCondition(UserCardData card)
    {
        if (card == null)
            return false;

        SpecCardLevel spec = MNSpecData.instance.GetSpecCardLevel(card.level);
        if (spec == null || spec.Piece <= 0)
            return false;

        SpecOption maxLevel = MNSpecData.instance.GetOption(eOptionType.MaxCardLevel);
        int max;
        if (maxLevel != null && int.TryParse(maxLevel.option_value, out max) && card.level >= max)
            return false;

        return card.piece >= spec.Piece && MNUserData.instance.gold >= GetGoldCostForUpgrade(card.level, card.rank);
    }

    /// <summary>
    /// True for a card first received since the deck screen was last opened (MNUserData.newCardList).
    /// </summary>
    public static bool CheckNewCardCondition(int cardIndex)
    {
        return MNUserData.instance.newCardList.Contains(cardIndex);
    }

    /// <summary>
    /// Total cards the player has received, summed over the owned cards' counts.
    /// </summary>
    public static int GetAllCardCount()
    {
        int total = 0;
        foreach (UserCardData card in MNUserData.instance._userCardDataDic.Values)
            total += card.count;
        return total;
    }

    /// <summary>
    /// How many different cards the player owns.
    /// </summary>
    public static int GetUnlockedCardCount()
    {
        return MNUserData.instance._userCardDataDic.Count;
    }

    /// <summary>
    /// Index of the card-back pattern sprite: one per race (Human, Orc, Undead, Common, Elf), the
    /// hero patterns after the five normal ones.
    /// </summary>
    public static int GetPatternType(DeckFilterType race, bool isHero)
    {
        int index = Mathf.Max(0, (int)race - 1);
        return isHero ? index + 5 : index;
    }

    /// <summary>
    /// Card frame for a rank (1 normal, 2 special, 3 rare, 4 epic); generals use the hero frames.
    /// </summary>
    public static Sprite GetCardFrameSprite(int rank, CardType type)
    {
        int step = Mathf.Clamp(rank, 1, 4) - 1;
        SpriteName first = type == CardType.General ? SpriteName.img_card_normal_frame_hero : SpriteName.img_card_normal_frame;
        return ResourceLoader.LoadSprite((SpriteName)((int)first + step));
    }

    /// <summary>
    /// Scale of a reward picture in the reward lists: goods icons at their own size, card pictures
    /// at 0.5 and card frames at 0.4, as the card rows of the box reward popup scale them.
    /// </summary>
    public static float GetItemSprScale(ItemSprType type)
    {
        switch (type)
        {
            case ItemSprType.Card:
            case ItemSprType.RandomCard:
                return 0.5f;
            case ItemSprType.CardFrame:
                return 0.4f;
        }
        return 1f;
    }
    #endregion

    #region 유저 레벨
    /// <summary>
    /// Progress through the current user level, 0 to 1: exp (a running total) between the level's
    /// StartExp and EndExp in spec_level.
    /// </summary>
    public static float GetXpValue()
    {
        SpecLevel spec = MNSpecData.instance.GetSpecLevel(MNUserData.instance.level);
        if (spec == null || spec.EndExp <= spec.StartExp)
            return 0f;
        float value = (float)(MNUserData.instance.exp - spec.StartExp) / (float)(spec.EndExp - spec.StartExp);
        return Mathf.Clamp01(value);
    }

    /// <summary>
    /// Base HP the user level adds: spec_level's TowerHP summed over levels 1 to the current one,
    /// as PopupLevelUp shows it.
    /// </summary>
    public static int GetTowerHpUserLvBonus()
    {
        int total = 0;
        for (int lv = 1; lv <= MNUserData.instance.level; lv++)
        {
            SpecLevel spec = MNSpecData.instance.GetSpecLevel(lv);
            if (spec != null)
                total += spec.TowerHP;
        }
        return total;
    }

    /// <summary>
    /// Decks the player may use: the first one, plus one for each level in the DeckAddLv option
    /// ("10,20") the player has reached.
    /// </summary>
    public static int GetMaxDeckCount()
    {
        int count = 1;
        SpecOption option = MNSpecData.instance.GetOption(eOptionType.DeckAddLv);
        if (option == null || string.IsNullOrEmpty(option.option_value))
            return count;

        string[] levels = option.option_value.Split(',');
        for (int i = 0; i < levels.Length; i++)
        {
            int openLv;
            if (int.TryParse(levels[i].Trim(), out openLv) && MNUserData.instance.level >= openLv)
                count++;
        }
        return count;
    }
    #endregion

    #region 상자
    /// <summary>
    /// Jewels to open a box now: one per started minute still to wait, so 61 s left costs 2.
    /// </summary>
    public static int GetJewelCostForBoxOpen(int remainTime)
    {
        if (remainTime <= 0)
            return 0;
        return Mathf.CeilToInt(remainTime / 60f);
    }

    /// <summary>
    /// Seconds until the box in slot idx opens (the slot's time from the server); 0 when ready or
    /// empty.
    /// </summary>
    public static int GetRemainTimeBoxOpen(int idx)
    {
        List<int> times = MNUserData.instance._userBoxTimeList;
        if (!times.IsSafeRange(idx))
            return 0;
        return Mathf.Max(0, times[idx]);
    }

    /// <summary>
    /// Seconds until the free refresh box opens; 0 when ready.
    /// </summary>
    public static int GetRemainTimeRefreshBoxOpen()
    {
        return Mathf.Max(0, MNUserData.instance._userFreeBoxTime);
    }
    #endregion

    #region 일일 퀘스트
    /// <summary>
    /// Counts progress on the day's quest of this type (quest Idx = eDQType): ClearCnt and the
    /// not-yet-sent ClearTempCnt rise by count, the quest becomes claimable (ClearState 1) once
    /// ClearCnt reaches its target Qval1, and the count goes to the server (game_set_daily_quest).
    /// An open quest screen is refreshed.
    /// </summary>
    public static void IncreaseQuestProgress(eDQType type, int count = 1)
    {
        GameDailyQuest quest = MNUserData.instance._gameDailyQuestList.Find(x => x.Idx == (int)type);
        if (quest == null || quest.ClearState != 0)
            return;

        quest.ClearCnt += count;
        quest.ClearTempCnt += count;
        if (quest.ClearCnt >= quest.Qval1)
            quest.ClearState = 1;

        // Sent on the next frame at the latest: a count made while a reply is read (UseGold) must
        // not send before that reply's own handler has run.
        MNNetwork.instance.Protocol_game_set_daily_quest_Req(quest.Idx, quest.ClearCnt);
        MNNetwork.instance.Invoke("SendFirstPacketInProtocolQueue", 0f);

        if (CvsDailyQuest.instance != null && CvsDailyQuest.instance.gameObject.activeSelf)
            CvsDailyQuest.instance.RefreshQuestList(type);
    }

    /// <summary>
    /// After a quest reward is taken: the all-clear quest counts the day's quests whose reward was
    /// received (ClearState 2) and becomes claimable once that count reaches its Qval1.
    /// </summary>
    public static void CheckDailyQuestClearReward()
    {
        List<GameDailyQuest> quests = MNUserData.instance._gameDailyQuestList;
        GameDailyQuest allClear = quests.Find(x => x.QType == (int)eDQType.AllClear);
        if (allClear == null)
            return;

        int cleared = 0;
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i] != allClear && quests[i].ClearState == 2)
                cleared++;
        }
        allClear.ClearCnt = cleared;
        if (allClear.ClearState == 0 && allClear.ClearCnt >= allClear.Qval1)
            allClear.ClearState = 1;

        if (CvsDailyQuest.instance != null && CvsDailyQuest.instance.gameObject.activeSelf)
            CvsDailyQuest.instance.RefreshAllClearBox();
    }
    #endregion

    #region 에피소드 보상
    /// <summary>
    /// The episode reward type as sent in reward_episode's "type" field: the member name, e.g.
    /// "Star1", "Bonus", "AllClear2".
    /// </summary>
    public static string ChangeEpisodeRewardTypeToString(EpisodeRewardType type)
    {
        return type.ToString();
    }
    #endregion

    #region 스테이지 맵
    /// <summary>
    /// Shows a mode (1 normal to 4 master) on the stage map, at the furthest episode the player
    /// has reached in it: the last episode of the mode for modes already passed, otherwise the
    /// episode of final_stage within the mode.
    /// </summary>
    public static void SetCurrentViewAsMode(int mode)
    {
        int maxEpisode = 0;
        List<SpecEpisode> episodes = MNSpecData.instance._specEpisodeList;
        for (int i = 0; i < episodes.Count; i++)
        {
            if (episodes[i].Mode == mode && episodes[i].Episode > maxEpisode)
                maxEpisode = episodes[i].Episode;
        }
        if (maxEpisode < 1)
            maxEpisode = 1;

        int episode;
        if (mode < MNUserData.instance.GetLastModeIndex())
        {
            episode = maxEpisode;
        }
        else
        {
            int stageInMode = MNUserData.instance.final_stage % (LEVELBALL_CNT * 15);
            episode = Mathf.Clamp(stageInMode / LEVELBALL_CNT + 1, 1, maxEpisode);
        }

        CvsStage.currentViewMode = mode;
        CvsStage.currentViewEpisode = episode;
    }

    /// <summary>
    /// Background for the viewed episode, 1-based: pairs of episodes share one of the four
    /// backgrounds in turn (1-2 first, 3-4 second, ... 9-10 first again).
    /// </summary>
    public static int GetBgImageIndexByCurrentViewEpisode()
    {
        int episode = Mathf.Max(1, CvsStage.currentViewEpisode);
        return (episode - 1) / 2 % 4 + 1;
    }

    /// <summary>
    /// Stage index of the bonus level of the viewed episode and mode: the stage whose number ends
    /// in LEVELBALL_CNT. 0 when the spec has none.
    /// </summary>
    public static int GetCurrentBonusLevelIndex()
    {
        List<SpecStageReward> stages = MNSpecData.instance.GetEpisodeStageDataList(CvsStage.currentViewEpisode, CvsStage.currentViewMode);
        SpecStageReward bonus = stages.Find(x => x.Idx % 10 == LEVELBALL_CNT);
        return bonus != null ? bonus.Idx : 0;
    }
    #endregion

    /// <summary>
    /// Starts the game over from the logo scene: the persistent managers are destroyed so the
    /// logo scene builds them again, and MNNetwork so that the Intro scene's own copy starts the
    /// sign-in again. The sign-in service stays, keeping its login state.
    /// </summary>
    public static void RestartGameScene()
    {
        if (MNNetwork.instance != null) MNNetwork.instance.DestroyMe();
        if (IRVManager.instance != null) IRVManager.instance.DestroyMe();
        if (Manger.instance != null) Manger.instance.DestroyMe();
        if (PopupDorteriaGDPR.Instance != null) PopupDorteriaGDPR.Instance.DestroyMe();
        if (UICamera.instance != null) UICamera.instance.DestroyMe();
        if (UIGroup.instance != null) UIGroup.instance.DestroyMe();
        if (ManagerLoad.instance != null) ManagerLoad.instance.DestroyMe();
        SceneManager.LoadScene("CheckLogo");
    }
}
