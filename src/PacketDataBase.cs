/*
 * Defines the serializable shapes that server replies are read into, plus one helper that turns an
 * arena opponent's flat deck fields into a list. Most reply classes derive from PacketDataBase, so
 * each reply carries the shared status, time and goods fields beside its own `result`, whose type
 * changes per command. Item classes hold one record or spec-table row and are nested inside those
 * replies, often as lists. Several nested item classes also derive from PacketDataBase and so
 * carry the shared fields as well. Apart from the arena deck helper and the struct setter it uses,
 * the types hold no logic.
 */
using System;

/// <summary>
/// Carries the player's currency totals and the amounts added or spent in one reply. Ten fields
/// start at -1, the totals plus add_w_stone_double, use_w_stone_double, w_stone_double and
/// add_arena_ticket. If the deserializer keeps initializer values for missing keys, -1 marks a
/// value the reply did not send, apart from a real 0.
/// </summary>
[Serializable]
public class PacketCommonGoods
{
    /// <summary>
    /// gold and jewel are double while every delta below is int. PacketDataBuyPaymentResult.jewel
    /// is also double, so a total from either reply fits here without loss.
    /// </summary>
    public double gold = -1;
    public double jewel = -1;
    public int energy = -1;
    public int sw_stone = -1;
    public int w_stone = -1;
    public int add_w_stone_double = -1;
    public int use_w_stone_double = -1;
    public int w_stone_double = -1;
    public int arena_ticket = -1;
    public int add_arena_ticket = -1;
    /// <summary>
    /// The add_/use_ fields from here down have no initializer and start at 0. A 0 here cannot be
    /// told apart from a delta the reply left out.
    /// </summary>
    public int use_gold;
    public int add_gold;
    public int add_jewel;
    public int use_jewel;
    public int add_energy;
    public int use_energy;
    public int refresh_energy;
    public int energy_process_time;
    public int add_sw_stone;
    public int use_sw_stone;
    public int add_w_stone;
    public int use_w_stone;
    public int use_arena_ticket;
}

/// <summary>
/// Fields every reply carries beside its result; MNNetwork.CallBack_Result reads them from each
/// reply before the command's own handler runs.
/// </summary>
[Serializable]
public class PacketDataBase
{
    /// <summary>
    /// success is kept apart from error_code, and nothing in this class links the two values.
    /// </summary>
    public bool success;
    /// <summary>
    /// Positive on a failed request.
    /// </summary>
    public int error_code;
    /// <summary>
    /// Server unix time; 0 means the reply carried none.
    /// </summary>
    public int utc_time;
    /// <summary>
    /// expire_time and msg_count are plain ints on every reply. Any meaning beyond that comes from
    /// the code that reads them.
    /// </summary>
    public int expire_time;
    public int msg_count;
    /// <summary>
    /// cl_badge is a byte, so only values from 0 to 255 can be held.
    /// </summary>
    public byte cl_badge;
    /// <summary>
    /// 1 raises the maintenance alert after the reply is handled.
    /// </summary>
    public int state;
    /// <summary>
    /// Nested goods block whose -1 totals mean the value was not sent, as set out on
    /// PacketCommonGoods.
    /// </summary>
    public PacketCommonGoods common_goods;
}

/// <summary>
/// One version string per platform. The same shape is reused by the check-version, notice, message
/// list, payment and daily bonus replies.
/// </summary>
[Serializable]
public class PacketDataGameVersion
{
    public string android;
    public string ios;
}

/// <summary>
/// Pairs a spec table name with an int version. PacketDataCheckVersion lists these pairs in
/// spec_version.
/// </summary>
[Serializable]
public class PacketDataSpecversion
{
    public string table;
    public int version;
}

[Serializable]
public class PacketDataCheckVersion : PacketDataBase
{
    /// <summary>
    /// A single version-check record rather than a list. The platform strings sit in the separate
    /// version field.
    /// </summary>
    public PacketDataCheckVersionItem result;

    public string id;

    /// <summary>
    /// localized is an int, not a bool.
    /// </summary>
    public int localized;

    public PacketDataGameVersion version;

    /// <summary>
    /// One entry per spec table, each holding the table name and its version number.
    /// </summary>
    public System.Collections.Generic.List<PacketDataSpecversion> spec_version;
}


/// <summary>
/// force_update and state are ints and the rest are strings. title and message are plain text
/// fields.
/// </summary>
[Serializable]
public class PacketDataCheckVersionItem
{
    public string device;
    public string version;
    public int force_update;
    public int state;
    public string title;
    public string message;
    /// <summary>
    /// 업데이트 링크.
    /// </summary>
    public string link;
}

/// <summary>
/// Auth reply whose result is one PacketDataCheckAuthItem.
/// </summary>
[Serializable]
public class PacketDataCheckAuth : PacketDataBase
{
    public PacketDataCheckAuthItem result;
}

/// <summary>
/// exist, staff and today_first_login are strings, not bools, so callers compare text. ca_uid is
/// the same int key that the card, stage, episode, deck and rank records in this file carry.
/// </summary>
[Serializable]
public class PacketDataCheckAuthItem
{
    public string exist;
    public string staff;
    public int ca_uid;
    public string auth_key;
    public string token_key;
    public string verify_id;
    /// <summary>
    /// tutorial_step is also returned by PacketDataGameSetTutorialResult, together with
    /// tutorial_step_arena.
    /// </summary>
    public int tutorial_step;
    public string today_first_login;
    public string country;
}



/// <summary>
/// Notice reply holding a single PacketDataNoticeItem as result, not a list, next to id and the
/// per-platform version strings.
/// </summary>
[Serializable]
public class PacketDataNotice : PacketDataBase
{
    public PacketDataNoticeItem result;

    public string id;

    public PacketDataGameVersion version;
}

/// <summary>
/// Every field is a string, including state and all the dates, so any date or number must be parsed
/// by the reader.
/// </summary>
[Serializable]
public class PacketDataNoticeItem
{
    public string version;
    public string language;
    public string text;
    public string state;
    public string posted_date;
    public string start_date;
    public string end_date;
    public string img_url;
    public string link_url;
    public string rdate;
}


/// <summary>
/// Unlike the notice reply, result here is a list with one entry per message.
/// </summary>
[Serializable]
public class PacketDataMessageList : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataMessageListItem> result;
    public string id;
    public PacketDataGameVersion version;
}

/// <summary>
/// Mixes snake_case fields with capitalised Type, Idx and Cnt. The declared names are what get
/// filled, so a rename changes which value lands where.
/// </summary>
[Serializable]
public class PacketDataMessageListItem
{
    public int mid;
    public int state;
    public string message_type;
    public string message_form;
    public int sender;
    public int receiver;
    /// <summary>
    /// reg_date and limit_date are strings, not parsed dates.
    /// </summary>
    public string reg_date;
    public string limit_date;

    public int Type;
    public int Idx;
    public int Cnt;
}

/// <summary>
/// Reply to receiving one message. Any cards granted come back inside result.add_card.
/// </summary>
[Serializable]
public class PacketDataMessageReceive : PacketDataBase
{
    public string id;
    public PacketDataMessageReceiveResult result;
}

/// <summary>
/// add_card is a PacketDataAddCardItem, which itself derives from PacketDataBase, so this nested
/// object also has the shared reply fields.
/// </summary>
[Serializable]
public class PacketDataMessageReceiveResult
{
    public int mid;
    public int state;
    public PacketDataAddCardItem add_card;
}

[Serializable]
public class PacketDataShop : PacketDataBase
{
    public string id;
    public PacketDataShopResult result;
}

/// <summary>
/// Products come grouped into nine numbered lists plus section_disable. Each list is read
/// independently, and any of them may be empty.
/// </summary>
[Serializable]
public class PacketDataShopResult
{
    public System.Collections.Generic.List<PacketDataShopItem> section_1;
    public System.Collections.Generic.List<PacketDataShopItem> section_2;
    public System.Collections.Generic.List<PacketDataShopItem> section_3;
    public System.Collections.Generic.List<PacketDataShopItem> section_4;
    public System.Collections.Generic.List<PacketDataShopItem> section_5;
    public System.Collections.Generic.List<PacketDataShopItem> section_6;
    public System.Collections.Generic.List<PacketDataShopItem> section_7;
    public System.Collections.Generic.List<PacketDataShopItem> section_8;
    public System.Collections.Generic.List<PacketDataShopItem> section_9;
    public System.Collections.Generic.List<PacketDataShopItem> section_disable;
    /// <summary>
    /// Three separate int expiry times, one each for the special, hot and daily groups.
    /// </summary>
    public int expire_time_special;
    public int expire_time_hot;
    public int expire_time_daily;
}

/// <summary>
/// Price is a float while every count is an int. StartDate, EndDate and EndDis are strings.
/// </summary>
[Serializable]
public class PacketDataShopItem
{
    public int Idx;
    public int Section;
    public int PdtType;
    public int ItemType;
    public int ItemIdx;
    public string Name;
    public string SName;
    public int ItemCnt;
    public int MaxCnt;
    public int FixMaxCnt;
    public int PriceType;
    public float Price;
    public int Sale;
    public int Multiple;
    public string EndDis;
    public int ImgIdx;
    public int Repeat;
    public string StartDate;
    public string EndDate;
}

[Serializable]
public class PacketDataBuyProduct : PacketDataBase
{
    public string id;
    public PacketDataBuyProductResult result;
}

/// <summary>
/// Payment reply. The updated jewel total comes back in result, and id and version sit beside it.
/// </summary>
[Serializable]
public class PacketDataBuyPayment : PacketDataBase
{
    public PacketDataBuyPaymentResult result;
    public string id;
    public PacketDataGameVersion version;
}

/// <summary>
/// jewel is double like PacketCommonGoods.jewel, while add_jewel is an int delta.
/// </summary>
[Serializable]
public class PacketDataBuyPaymentResult
{
    public int order_id;
    public int add_jewel;
    public double jewel;
    public int MaxCnt;
}

/// <summary>
/// Same card fields as PacketDataUserCardDataItem except use_piece, point, point_use and the two
/// ability levels.
/// </summary>
[Serializable]
public class PacketDataBuyProductCardInfo
{
    public int mid;
    public int ca_uid;
    public int Idx;
    public int type;
    public int race;
    public int rank;
    public int level;
    public int piece;
    public int count;
    public int add_piece;
    public string reg_date;
}

/// <summary>
/// Daily bonus rows arrive as a list. limit_date is a single string for the whole reply, not one
/// per row.
/// </summary>
[Serializable]
public class PacketDataSpecDailyBonus : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecDailyBonusItem> result;
    public string limit_date;
    public PacketDataGameVersion version;
}

/// <summary>
/// Day orders the bonus rows, and ItemType with Idx and Cnt describe the reward for that day.
/// </summary>
[Serializable]
public class PacketDataSpecDailyBonusItem
{
    public int mid;
    public int ItemType;
    public int Day;
    public int Idx;
    public int ImgIdx;
    public int Cnt;
}

[Serializable]
public class PacketDataSpecOption : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecOptionItem> result;
}

/// <summary>
/// option_value is a string whatever the option, so readers convert it themselves.
/// </summary>
[Serializable]
public class PacketDataSpecOptionItem
{
    public int id;
    public int type;
    public string option_id;
    public string option_value;
    public string desc;
}

[Serializable]
public class PacketDataSpecBoxInfo : PacketDataBase
{
    public PacketDataSpecBoxResult result;
}

/// <summary>
/// box_info and box_prob are two independent lists in one result.
/// </summary>
[Serializable]
public class PacketDataSpecBoxResult
{
    public System.Collections.Generic.List<PacketDataSpecBoxInfoItem> box_info;
    public System.Collections.Generic.List<PacketDataSpecBoxProbItem> box_prob;
}

/// <summary>
/// One probability row per Level, with exactly four rank columns. Adding a rank needs a new field.
/// </summary>
[Serializable]
public class PacketDataSpecBoxProbItem
{
    public int Level;
    public int Rank1;
    public int Rank2;
    public int Rank3;
    public int Rank4;
}

[Serializable]
public class PacketDataSpecRewardBoxInfo : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecRewardBoxInfoItem> result;
}

/// <summary>
/// Min/Max and TierMin/TierMax are range pairs. The same row type is nested in
/// PacketDataSpecEpisodeItem.AllCBoxInfo.
/// </summary>
[Serializable]
public class PacketDataSpecRewardBoxInfoItem
{
    public int BoxTypeIdx;
    public int BoxIdx;
    public string BoxName;
    public int OpenTime;
    public int MaxCnt;
    public int ItemType;
    public int ItemIdx;
    public int Min;
    public int Max;
    public int TierMin;
    public int TierMax;
    public int Shuffle;
    public int Rate;
    public int BoxImg;
}

[Serializable]
public class PacketDataSpecCardLevel : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecCardLevelItem> result;
}

/// <summary>
/// One row per card level, with four cost columns in fixed order.
/// </summary>
[Serializable]
public class PacketDataSpecCardLevelItem
{
    public int mid;
    public int Level;
    public int Piece;
    public int Cost1;
    public int Cost2;
    public int Cost3;
    public int Cost4;
}

[Serializable]
public class PacketDataSpecLevel : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecLevelItem> result;
}

/// <summary>
/// Each level row gives its experience span as StartExp to EndExp, next to the per-level caps.
/// </summary>
[Serializable]
public class PacketDataSpecLevelItem
{
    public int mid;
    public int Level;
    public int StartExp;
    public int EndExp;
    public int JRwd;
    public int MaxEnergy;
    public int TotalAP;
    public int TowerHP;
}

[Serializable]
public class PacketDataSpecEpisode : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecEpisodeItem> result;
}

/// <summary>
/// The three star conditions share one layout, a value with Type and Index. The all-clear condition
/// follows the same pattern through AllCType, AllCCount and AllCIndex.
/// </summary>
[Serializable]
public class PacketDataSpecEpisodeItem
{
    public int mid;
    public int Episode;
    public int Mode;
    public int Star1;
    public int Star1Type;
    public int Star1Index;
    public int Star2;
    public int Star2Type;
    public int Star2Index;
    public int Star3;
    public int Star3Type;
    public int Star3Index;
    public int AllCType;
    public int AllCCount;
    public int AllCIndex;
    public int HSCardIdx;
    public System.Collections.Generic.List<PacketDataSpecRewardBoxInfoItem> AllCBoxInfo;
}

[Serializable]
public class PacketDataUserEpisode : PacketDataBase
{
    public PacketDataUserEpisodeItem result;
}

/// <summary>
/// Per-user progress for one episode and mode. star1 to star3 sit beside star_total.
/// </summary>
[Serializable]
public class PacketDataUserEpisodeItem
{
    public int mid;
    public int ca_uid;
    public int episode;
    public int mode;
    public int stage_total;
    public int star_total;
    public int star1;
    public int star2;
    public int star3;
    public int bonus;
    public int allc;
    public string reg_date;
}

[Serializable]
public class PacketDataSpecCard : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecCardItem> result;
}

/// <summary>
/// Card spec row mixing int and float columns. Each column must keep its declared type, or the
/// value will not be read as the same number.
/// </summary>
[Serializable]
public class PacketDataSpecCardItem
{
    public int mid;
    public int Idx;
    public string Name;
    public int Trait;
    public int Type;
    public int Race;
    public int Rank;
    public int OpenLv;
    public int SmCnt;
    public float SmRng;
    public int SmPos;
    public int TgtPos;
    public int AtkMaxCnt;
    public float AtkRng;
    public float DtectRng;
    public float ExsRng;
    public float MvSpd;
    public int Hp;
    public int Atk;
    public float AtkRdy;
    public float AtkSpd;
    public float CtlRate;
    public float CtlDmg;
    public float MgAtk2;
    public float MgHp2;
    public float MgAtk3;
    public float MgHp3;
    public int SkIdx1;
    public int SkIdx2;
    public int IptTgt;
    public float IptZone;
    public int TgtCnt;
    public float IptTime;
    public float SkPer1;
    public float SkPer2;
    public float SkPer3;
    public float SkPer4;
    public int Abty1;
    public int Abty2;
    public int Mg2Ay;
    public float Mg2AyV;
    public int Mg3Ay;
    public float Mg3AyV;
    public int LvAy1;
    public float LvAy1V;
    public int LvAy2;
    public float LvAy2V;
    public int AtkLvup;
    public int HpLvup;
}

[Serializable]
public class PacketDataSpecStage : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecStageItem> result;
}

/// <summary>
/// Stage spec row. Enemy slots come in fixed groups of five, and the W1 and W2 blocks have the same
/// layout.
/// </summary>
[Serializable]
public class PacketDataSpecStageItem
{
    public int mid;
    public int Idx;
    public int EmIdx1;
    public int EmIdx2;
    public int EmIdx3;
    public int EmIdx4;
    public int EmIdx5;
    public int EmgenIdx;
    public int EmgenLv;
    public int EmLv1;
    public int EmLv2;
    public int EmLv3;
    public int EmLv4;
    public int EmLv5;
    public float SpnDelayMin;
    public float SpnDelayMax;
    public int MgIdx1;
    public int MgIdx2;
    public int MgLv1;
    public int MgLv2;
    public int W1Pid;
    public int W1EmIdx1;
    public int W1EmIdx2;
    public int W1EmIdx3;
    public int W1EmIdx4;
    public int W1EmIdx5;
    public int W1EmLv1;
    public int W1EmLv2;
    public int W1EmLv3;
    public int W1EmLv4;
    public int W1EmLv5;
    public int W1EmMg1;
    public int W1EmMg2;
    public int W1EmMg3;
    public int W1EmMg4;
    public int W1EmMg5;
    public int W1EmCnt;
    public int W2Pid;
    public int W2EmIdx1;
    public int W2EmIdx2;
    public int W2EmIdx3;
    public int W2EmIdx4;
    public int W2EmIdx5;
    public int W2EmLv1;
    public int W2EmLv2;
    public int W2EmLv3;
    public int W2EmLv4;
    public int W2EmLv5;
    public int W2EmMg1;
    public int W2EmMg2;
    public int W2EmMg3;
    public int W2EmMg4;
    public int W2EmMg5;
    public int W2EmCnt;
    public float RmCoolT;
    public float RmTime;
    public float RmSDelay;
    /// <summary>
    /// RmRefeat is the only bool in this row.
    /// </summary>
    public bool RmRefeat;
    public int MapSize;
    public int RwdGold;
    public int RwdExp;
    public int FspnDelay;
    public int FCRwdIdx;
    public int FCRwdTp;
    public int RCRwdTp;
    public int RCRwdIdx;
    public int FCRwdWs;
    public int RCRwdWs;
    public int StarTime;
    public int StarHp;
    public int UseEnergy;
    public int HintCardIdx;
    public int CCardS;
}

[Serializable]
public class PacketDataUserSetDeck : PacketDataBase
{
    public PacketDataUserSetDeckResult result;
}

/// <summary>
/// Slots are plain ints here, while PacketDataUserDeckItem holds each slot as a full UserCardData.
/// </summary>
[Serializable]
public class PacketDataUserSetDeckResult
{
    public int ca_uid;
    public int deck_idx;
    public int general_idx;
    public int skill_idx;
    public int slot_1;
    public int slot_2;
    public int slot_3;
    public int slot_4;
    public int slot_5;
}

[Serializable]
public class PacketDataUserStartData : PacketDataBase
{
    public PacketDataUserStartDataResult result;
}

/// <summary>
/// Derives from PacketDataBase although it is used as the result of PacketDataDailyBonusCheckInfo.
/// rdate is an int while reward_date and reg_date are strings.
/// </summary>
[Serializable]
public class PacketDataUserDailyInfo : PacketDataBase
{
    public int mid;
    public int ca_uid;
    public int type;
    public int day;
    public int state;
    public int rdate;
    public string reward_date;
    public string reg_date;
}

[Serializable]
public class PacketDataDailyBonusCheckInfo : PacketDataBase
{
    public PacketDataUserDailyInfo result;
    public string id;
    public PacketDataGameVersion version;
}

/// <summary>
/// Deck record that also derives from PacketDataBase. Its five slots hold whole card objects.
/// </summary>
[Serializable]
public class PacketDataUserDeckItem : PacketDataBase
{
    public int deck_idx;
    public int general_idx;
    public int skill_idx;
    public string reg_date;

    //덱 정보
    public UserCardData slot_1;
    public UserCardData slot_2;
    public UserCardData slot_3;
    public UserCardData slot_4;
    public UserCardData slot_5;
}

/// <summary>
/// A reply whose result is the list of the player's cards.
/// </summary>
[Serializable]
public class PacketDataUserCardData : PacketDataBase
{
    public System.Collections.Generic.List<UserCardData> result;
}

/// <summary>
/// Airship state. upgrade_start, upgrade_end and refresh_date are ints, while refresh_count is
/// bounded by refresh_max_count.
/// </summary>
[Serializable]
public class UserAirShipData
{
    public int			level;
	public int			state;		//0 비활성, 1 활성
	public int			fuel;
	public int			upgrade_start;
	public int			upgrade_end;
	public int			refresh_count;
	public int			refresh_max_count;
	public int			upgrade_ad_cnt;
	public int			refresh_date;
}

[Serializable]
public class ArenaUserInfo : PacketDataBase
{
    public ArenaUserInfoResult result;
}

/// <summary>
/// pve_win_before starts at -1 while the other counters start at 0. A reply that leaves it out can
/// then be told apart from one that sends 0.
/// </summary>
[Serializable]
public class ArenaUserInfoResult
{
    public int          pve_add_count;
    public int          pve_win_after;
    public bool         check_tier;
    public ArenaUserInfoData   pve_info;
    public int          pve_win_before = -1;
    public int          league_expire_time;
    /// <summary>
    /// Opponent deck kept as flat fields. GetArenaTargetDeckList turns it into a list.
    /// </summary>
    public ArenaTargetDeck target_deck;
}

[Serializable]
public class ArenaUserInfoData
{
    /// <summary>
    /// 현재 리그 ( 0. 브론즈, 1. 실버, 2. 골드, 3.다이아, 4. 마스터, 5. 그랜드마스터 )
    /// </summary>
    public int          tier;

    /// <summary>
    /// 시즌 승
    /// </summary>
    public int          season_win;

    /// <summary>
    /// 시즌 패
    /// </summary>
    public int          season_lose;

    /// <summary>
    /// 시즌 점수
    /// </summary>
    public int          season_score;

    /// <summary>
    /// last_score and last_result are kept apart from the season totals above.
    /// </summary>
    public int          last_score;
    public int          last_result;

    /// <summary>
    /// The five season_rwd_* fields match ArenaSeasonRewardResult field for field.
    /// </summary>
    public int          season_rwd_state;
    public int          season_rwd_tier;
    public int          season_rwd_rank;
    public int          season_rwd_type;
    public int          season_rwd_count;
}


/// <summary>
/// Season reward reply. Its result repeats the season_rwd_* fields of ArenaUserInfoData.
/// </summary>
[Serializable]
public class ArenaSeaonReward : PacketDataBase
{
    public ArenaSeasonRewardResult result;
}

[Serializable]
public class ArenaSeasonRewardResult
{
    public int          season_rwd_state;
    public int          season_rwd_tier;
    public int          season_rwd_rank;
    public int          season_rwd_type;
    public int          season_rwd_count;
}

/// <summary>
/// A value type, so each list entry is a copy, and changing it does not touch the ArenaTargetDeck
/// it came from.
/// </summary>
public struct sArenaTargetDeck
{
    public int idx;
    public int lv;
    public int ab1;
    public int ab2;

    /// <summary>
    /// All four parameters default to 0, so SetData() with no arguments resets the entry to zero.
    /// </summary>
    public void SetData(int idx = 0, int lv = 0, int ab1 = 0, int ab2 = 0)
    {
        this.idx    = idx;
        this.lv     = lv;
        this.ab1    = ab1;
        this.ab2    = ab2;
    }
}

/// <summary>
/// Holds five card slots of idx, lv, ab1 and ab2 plus a general with idx and lv only.
/// </summary>
[Serializable]
public class ArenaTargetDeck
{
    public int          slot_1_idx;
    public int          slot_1_lv;
    public int          slot_1_ab1;
    public int          slot_1_ab2;
    public int          slot_2_idx;
    public int          slot_2_lv;
    public int          slot_2_ab1;
    public int          slot_2_ab2;
    public int          slot_3_idx;
    public int          slot_3_lv;
    public int          slot_3_ab1;
    public int          slot_3_ab2;
    public int          slot_4_idx;
    public int          slot_4_lv;
    public int          slot_4_ab1;
    public int          slot_4_ab2;
    public int          slot_5_idx;
    public int          slot_5_lv;
    public int          slot_5_ab1;
    public int          slot_5_ab2;
    public int          general_idx;
    public int          general_lv;
    /// <summary>
    /// nickName is not copied into the list that GetArenaTargetDeckList builds.
    /// </summary>
    public string       nickName;

    /// <summary>
    /// Returns a new six-entry list on each call, with the general at index 0 and slots 1 to 5 at
    /// indices 1 to 5. Callers rely on that order. For example, general_idx 12 and general_lv 3
    /// give entry 0 as {12, 3, 0, 0}, and slot_1 becomes entry 1.
    /// </summary>
    public System.Collections.Generic.List<sArenaTargetDeck> GetArenaTargetDeckList()
    {
        System.Collections.Generic.List<sArenaTargetDeck> resultList  = new System.Collections.Generic.List<sArenaTargetDeck>();

        // The struct locals are declared without new, so every field must be set before the Add
        // calls. A missed field would not compile.
        sArenaTargetDeck general;
        general.idx     = general_idx;
        general.lv      = general_lv;
        // The general has no ability fields, so its ab1 and ab2 are fixed at 0.
        general.ab1     = 0;
        general.ab2     = 0;

        sArenaTargetDeck card1;
        card1.idx       = slot_1_idx;
        card1.lv        = slot_1_lv;
        card1.ab1       = slot_1_ab1;
        card1.ab2       = slot_1_ab2;

        sArenaTargetDeck card2;
        card2.idx       = slot_2_idx;
        card2.lv        = slot_2_lv;
        card2.ab1       = slot_2_ab1;
        card2.ab2       = slot_2_ab2;

        sArenaTargetDeck card3;
        card3.idx       = slot_3_idx;
        card3.lv        = slot_3_lv;
        card3.ab1       = slot_3_ab1;
        card3.ab2       = slot_3_ab2;

        sArenaTargetDeck card4;
        card4.idx       = slot_4_idx;
        card4.lv        = slot_4_lv;
        card4.ab1       = slot_4_ab1;
        card4.ab2       = slot_4_ab2;

        sArenaTargetDeck card5;
        card5.idx       = slot_5_idx;
        card5.lv        = slot_5_lv;
        card5.ab1       = slot_5_ab1;
        card5.ab2       = slot_5_ab2;

        // Add order sets each entry's index. Reordering these lines would shift every consumer's
        // index.
        resultList.Add(general);
        resultList.Add(card1);
        resultList.Add(card2);
        resultList.Add(card3);
        resultList.Add(card4);
        resultList.Add(card5);

        return resultList;
    }
}

[Serializable]
public class ArenaPveRankMasterInfo : PacketDataBase
{
    public ArenaPveRankMasterData result;
}

/// <summary>
/// Two separate rank lists, master_rank and hof_rank, with the same row shape.
/// </summary>
[Serializable]
public class ArenaPveRankMasterData
{
    public System.Collections.Generic.List<ArenaPveRankinfo> master_rank;
    public System.Collections.Generic.List<ArenaPveRankinfo> hof_rank;
}

/// <summary>
/// rank and score are sent by the server as given. Nothing here orders the list by them.
/// </summary>
[Serializable]
public class ArenaPveRankinfo
{
    public int      ca_uid;
    public string   nickname;
    public int      profile_img;
    public int      rank;
    public int      score;
}

[Serializable]
public class PacketDataUserAirShipData : PacketDataBase
{
    public PacketDataUserAirShipResult result;
}

/// <summary>
/// Combines the airship state, its dispatch list and a level check record in one result.
/// </summary>
[Serializable]
public class PacketDataUserAirShipResult
{
    public int big_reward;
    public UserAirShipData user_airship;
    public System.Collections.Generic.List<DspchMissionData> dispatch_list;
    public PacketDataCheckLevelItem check_level;
}


/// <summary>
/// Full card record. piece, add_piece and use_piece are stored apart, as are point and point_use.
/// </summary>
[Serializable]
public class PacketDataUserCardDataItem
{
    public int mid;
    public int ca_uid;
    public int Idx;
    public int type;
    public int race;
    public int rank;
    public int level;
    public int piece;
    public int count;
    public int add_piece;
    public int use_piece;
    public int point;
    public int point_use;
    public int ability_lv1;
    public int ability_lv2;
    public string reg_date;
}

[Serializable]
public class PacketDataUserStageData : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataUserStageDataItem> result;
}

/// <summary>
/// Per-stage progress with three star flags and star_total. first_reward and first_check are
/// separate ints.
/// </summary>
[Serializable]
public class PacketDataUserStageDataItem
{
    public int mid;
    public int ca_uid;
    public int Idx;
    public int clear;
    public int star_1;
    public int star_2;
    public int star_3;
    public int star_total;
    public int try_count;
    public int first_reward;
    public int first_check;
    public string reg_date;
}

[Serializable]
public class PacketDataRewardEpisode : PacketDataBase
{
    public PacketDataRewardEpisodeResult result;
}

/// <summary>
/// A single episode reward can return cards, updated episode rows, the slot box state and add_slot
/// together.
/// </summary>
[Serializable]
public class PacketDataRewardEpisodeResult
{
    public PacketDataAddCardItem add_card;
    public System.Collections.Generic.List<PacketDataUserEpisodeItem> user_episode;
    public PacketDataUserSlotBoxItem user_slot_box;
    public int add_slot;
}

/// <summary>
/// One text column per language code. Adding a language needs a new field here.
/// </summary>
[Serializable]
public class PacketDataSpecLocalized
{
    public int idx;
    public string idxName;
    public string US;
    public string KR;
    public string VN;
    public string TH;
}

/// <summary>
/// The reply wrapper holding the list of localized rows.
/// </summary>
public class PacketDataSpecLocalizedResult : PacketDataBase
{
    public System.Collections.Generic.List<PacketDataSpecLocalized> result;
}

[Serializable]
public class PacketDataRewardDailyBonus : PacketDataBase
{
    public PacketDataRewardDailyBonusResult result;
}

/// <summary>
/// next_day comes back beside the granted cards, so the next bonus step is known without another
/// request.
/// </summary>
[Serializable]
public class PacketDataRewardDailyBonusResult
{
    public int state;
    public int next_day;
    public PacketDataAddCardItem add_card;
}

/// <summary>
/// Opening a box returns only the granted cards inside result.
/// </summary>
[Serializable]
public class PacketDataRewardOpenBox : PacketDataBase
{
    public PacketDataRewardOpenBoxResult result;
}

[Serializable]
public class PacketDataRewardOpenBoxResult
{
    public PacketDataAddCardItem add_card;
}


/// <summary>
/// Derives from PacketDataBase, so a reward entry also carries the shared reply fields.
/// </summary>
[Serializable]
public class PacketDataRewardInfoItem : PacketDataBase
{
    public int         	index;
	public	string		name;
	public	int         count;
}

/// <summary>
/// Granted cards are split into new_card and exist_card. Pieces turned into currency come back in
/// currency_convert.
/// </summary>
[Serializable]
public class PacketDataAddCardItem : PacketDataBase
{
    public System.Collections.Generic.List<UserCardData> new_card;
    public System.Collections.Generic.List<UserCardData> exist_card;
    public System.Collections.Generic.List<PacketDataCurrencyConvertedItem> currency_convert;
}

/// <summary>
/// A card idx with its piece count, and the currency type and amount those pieces became.
/// </summary>
[Serializable]
public class PacketDataCurrencyConvertedItem
{
    public int idx;
    public int piece;
    public int currency_type;
    public int currency_cnt;
}

/// <summary>
/// Slots 1 to 5 hold idx, date and time. Slots 6 and 7 add a state field, and refresh_1 follows the
/// same three-field pattern.
/// </summary>
[Serializable]
public class PacketDataUserSlotBoxItem
{
    public int mid;
    public int ca_uid;
    public int slot_1_idx;
    public string slot_1_date;
    public int slot_1_time;
    public int slot_2_idx;
    public string slot_2_date;
    public int slot_2_time;
    public int slot_3_idx;
    public string slot_3_date;
    public int slot_3_time;
    public int slot_4_idx;
    public string slot_4_date;
    public int slot_4_time;
    public int slot_5_idx;
    public string slot_5_date;
    public int slot_5_time;
    public int slot_6_idx;
    public string slot_6_date;
    public int slot_6_time;
    public int slot_6_state;
    public int slot_7_idx;
    public string slot_7_date;
    public int slot_7_time;
    public int slot_7_state;
    public int refresh_1_idx;
    public string refresh_1_date;
    public int refresh_1_time;
}

/// <summary>
/// Does not derive from PacketDataBase, so only result is held, with no success, error_code or
/// common_goods.
/// </summary>
[Serializable]
public class PacketDataGameGetDailyQuest
{
    public PacketDataGetGameDailyQuestResult result;
}

[Serializable]
public class PacketDataGetGameDailyQuestResult
{
    public System.Collections.Generic.List<PacketDataGameDailyQuestItem> daily_quest;
}

/// <summary>
/// Also outside PacketDataBase. Its result adds the slot box state to the quest list.
/// </summary>
[Serializable]
public class PacketDataGameSetDailyQuest
{
    public PacketDataGameSetDailyQuestResult result;
}

[Serializable]
public class PacketDataGameSetDailyQuestResult
{
    public System.Collections.Generic.List<PacketDataGameDailyQuestItem> daily_quest;
    public PacketDataUserSlotBoxItem user_slot_box;
}

/// <summary>
/// ClearCnt and ClearState hold progress. Qval1 to Qval3 are the quest's three parameters.
/// </summary>
[Serializable]
public class PacketDataGameDailyQuestItem
{
    public int mid;
    public int Idx;
    public int QType;
    public int CheckType;
    public string QName;
    public string QDesc;
    public int Qval1;
    public int Qval2;
    public int Qval3;
    public int ItemType;
    public int ItemIdx;
    public int Cnt;
    public int ClearCnt;
    public int ClearState;
}

/// <summary>
/// Unlike the get and set quest replies, this one derives from PacketDataBase. Its result has the
/// same shape as PacketDataGameSetDailyQuestResult.
/// </summary>
[Serializable]
public class PacketDataRewardDailyQuest : PacketDataBase
{
    public PacketDataRewardDailyQuestResult result;
}

[Serializable]
public class PacketDataRewardDailyQuestResult
{
    public System.Collections.Generic.List<PacketDataGameDailyQuestItem> daily_quest;
    public PacketDataUserSlotBoxItem user_slot_box;
}

/// <summary>
/// Has no fields of its own, so only the shared reply fields, including common_goods, are read.
/// </summary>
[Serializable]
public class PacketDataGameCheckEnergy : PacketDataBase
{

}

[Serializable]
public class PacketDataSpecStageReward : PacketDataBase
{
    public System.Collections.Generic.List<SpecStageReward> result;
}

/// <summary>
/// A reward row per stage holds experience in four tiers, gold and Ws in three, and three hint
/// cards. It also nests a map save record in specStageData.
/// </summary>
[Serializable]
public class SpecStageReward
{
    public int Idx;
    public int Difficulty;
    public int Episode;
    public int RwdExp1;
    public int RwdExp2;
    public int RwdExp3;
    public int RwdExp4;
    public int RwdGold1;
    public int RwdGold2;
    public int RwdGold3;
    public int RwdWs1;
    public int RwdWs2;
    public int RwdWs3;
    public int StarTime;
    public float StarValue;
    public int UseEnergy;
    public int HCardIdx1;
    public int HCardIdx2;
    public int HCardIdx3;
    public MNMapTool.StageSaveData specStageData;
}

/// <summary>
/// Map data reply whose result is a list of the same StageSaveData records nested in
/// SpecStageReward.
/// </summary>
[Serializable]
public class PacketDataSpecStageMap : PacketDataBase
{
    public System.Collections.Generic.List<MNMapTool.StageSaveData> result;
}

[Serializable]
public class PacketDataSpecAirShip : PacketDataBase
{
    public System.Collections.Generic.List<DspchAirshipData> result;
}

[Serializable]
public class PacketDataGameSetTutorial : PacketDataBase
{
    public PacketDataGameSetTutorialResult result;
}

/// <summary>
/// Returns both the main and the arena tutorial steps in one result.
/// </summary>
[Serializable]
public class PacketDataGameSetTutorialResult
{
    public int tutorial_step;
    public int tutorial_step_arena;
}

[Serializable]
public class PacketDataGameCardLevelUp : PacketDataBase
{
    public PacketDataGameCardLevelUpResult result;
}

/// <summary>
/// The result is the single updated card, not a list.
/// </summary>
[Serializable]
public class PacketDataGameCardAbilityUp : PacketDataBase
{
    public UserCardData result;
}
