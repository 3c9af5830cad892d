/*
 * Declares serializable response payloads for stage, slot box, nickname, challenge, access reward,
 * currency and PvE spec requests. Most come in pairs: a wrapper deriving from PacketDataBase with
 * a single result field, and a plain class holding that result's fields. The spec tables instead
 * use a list of rows as their result. The classes hold public fields only and no logic; byte
 * fields hold 0 to 255 and short fields -32768 to 32767.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PacketDataGameStageStart : PacketDataBase
{
    public PacketDataGameStageStartResult result;
}

[System.Serializable]
public class PacketDataGameStageEnd : PacketDataBase
{
    public PacketDataGameStageEndResult result;
}

/// <summary>
/// A standalone item with no wrapper; level_up is a string while every other field is an int.
/// </summary>
[System.Serializable]
public class PacketDataCheckLevelItem{
    public string level_up;
    public int level;
    public int add_exp;
    public int exp;
    public int add_gold;
    public int add_jewel;
    public int add_energy;
    public int rwd_energy;
    public int max_energy;
}

[System.Serializable]
public class PacketDataGameStageContinue : PacketDataBase
{
    public PacketDataGameStageContinueResult result;
}

/// <summary>
/// price_type is an int here, while the challenge packets use a short PriceType.
/// </summary>
[System.Serializable]
public class PacketDataGameStageContinueResult{
    public int price_type;
    public int use_jewel;
    public int jewel;
}

[System.Serializable]
public class PacketDataUserSlotRemove : PacketDataBase
{
    public PacketDataUserSlotRemoveResult result;
}

/// <summary>
/// Carries the remove_slot value plus the same two fields as PacketDataUserSlotBoxResult.
/// </summary>
[System.Serializable]
public class PacketDataUserSlotRemoveResult{
    public int remove_slot;
    public PacketDataUserSlotBoxItem user_slot_box;
    public List<PacketDataSpecRewardBoxInfoItem> spec_slot_box;
}

[System.Serializable]
public class PacketDataUserSlotBox : PacketDataBase
{
    public PacketDataUserSlotBoxResult result;
}

[System.Serializable]
public class PacketDataUserSlotBoxResult{
    public PacketDataUserSlotBoxItem user_slot_box;
    public List<PacketDataSpecRewardBoxInfoItem> spec_slot_box;
}

[System.Serializable]
public class PacketDataUserNickname : PacketDataBase
{
    public PacketDataUserNicknameResult result;
}

[System.Serializable]
public class PacketDataUserNicknameResult{
    public string nickname;
}

[System.Serializable]
public class PacketDataChallengeInfo : PacketDataBase
{
    public PacketDataChallengeInfoResult result;
}

/// <summary>
/// PriceType is a short and cl_expire_time an int; challenge_stage is a list here, while
/// PacketDataChallengeRoundEndResult holds a single stage item.
/// </summary>
[System.Serializable]
public class PacketDataChallengeInfoResult{
    public short PriceType;
    public int cl_expire_time;
    public PacketDataChallengeInfoItem challenge_info;
    public List<PacketDataChallengeStageItem> challenge_stage;
    public PacketDataChallengeShuffleCacheCardItem challenge_cache_card;
}

/// <summary>
/// Most counters are bytes, limited to 0 to 255; clear time, score, reward index, the date key and
/// the start and end times are ints.
/// </summary>
[System.Serializable]
public class PacketDataChallengeInfoItem
{
    public byte state;
    public byte state_result;
    public byte heart;
    public byte heart_max;
    public byte mode;
    public byte round;
    public byte round_next;
    public byte round_last_idx;
    public int total_clear_time;
    public int score;
    public int rwd_idx;
    public byte card_refresh;
    public byte shop_refresh;
    public int free_date_key;
    public int start_time;
    public int end_time;
}

/// <summary>
/// Five slot and level pairs plus skill_idx, general_idx and general_lv, all shorts, so each value
/// must fit -32768 to 32767; round and clear are bytes.
/// </summary>
[System.Serializable]
public class PacketDataChallengeStageItem
{
    public byte round;
    public short round_idx;
    public byte clear;
    public short clear_time;
    public short slot_1;
    public short slot_1_lv;
    public short slot_2;
    public short slot_2_lv;
    public short slot_3;
    public short slot_3_lv;
    public short slot_4;
    public short slot_4_lv;
    public short slot_5;
    public short slot_5_lv;
    public short skill_idx;
    public short general_idx;
    public short general_lv;
}

/// <summary>
/// A spec table whose result is a list of card rows rather than one object.
/// </summary>
[System.Serializable]
public class PacketDataSepcChallengeCard : PacketDataBase
{
    public List<PacketDataSepcChallengeCardItem> result;
}

[System.Serializable]
public class PacketDataSepcChallengeCardItem
{
    public int mid;
    public int CPakIdx;
    public int DecoNum;
    public int Trait;
    public int Type;
    public int Race;
    public int Rank;
    public int CIdx;
    public int Lv;
    public int RIdx;
    public int Rate;
    public int ReRIdx;
    public int ReRate;
}

/// <summary>
/// Five card and level pairs as ints; only cards 4 and 5 add a byte _bn field, and save is a byte.
/// </summary>
[System.Serializable]
public class PacketDataChallengeShuffleCacheCardItem
{
    public byte save;
    public int round;
    public int deco_num;
    public int card_1;
    public int card_1_lv;
    public int card_2;
    public int card_2_lv;
    public int card_3;
    public int card_3_lv;
    public int card_4;
    public int card_4_lv;
    public byte card_4_bn;
    public int card_5;
    public int card_5_lv;
    public byte card_5_bn;
}

[System.Serializable]
public class PacketDataSepcChallengePrice : PacketDataBase
{
    public List<PacketDataSepcChallengePriceItem> result;
}

/// <summary>
/// Price and LCPrice are ints, while the type and rank fields are bytes.
/// </summary>
[System.Serializable]
public class PacketDataSepcChallengePriceItem
{
    public int mid;
    public byte UType;
    public byte PriceType;
    public byte CRank;
    public int Price;
    public int LCPrice;
}

[System.Serializable]
public class PacketDataChallengeRoundEnd : PacketDataBase
{
    public PacketDataChallengeRoundEndResult result;
}

/// <summary>
/// stage_result is a list of strings, challenge_stage is a single item, and shop_info is a list of
/// PacketDataChallengeGShopInfo.
/// </summary>
[System.Serializable]
public class PacketDataChallengeRoundEndResult{
    public List<string> stage_result;
    public PacketDataChallengeInfoItem challenge_info;
    public int cl_expire_time;
    public PacketDataChallengeStageItem challenge_stage;
    public List<PacketDataChallengeGShopInfo> shop_info;
}

[System.Serializable]
public class PacketDataChallengeSetDeck : PacketDataBase
{
    public PacketDataChallengeSetDeckResult result;
}

/// <summary>
/// Holds two int times, start_time and cl_expire_time.
/// </summary>
[System.Serializable]
public class PacketDataChallengeSetDeckResult{
    public int start_time;
    public int cl_expire_time;
}

/// <summary>
/// Unlock, NewCard and ExistCard are bytes, Rank and PriceType are shorts, and the item, count and
/// price are ints.
/// </summary>
[System.Serializable]
public class PacketDataChallengeGShopInfo
{
    public byte Unlock;
    public byte NewCard;
    public byte ExistCard;
    public int ItemIdx;
    public short Rank;
    public int ItemCnt;
    public short PriceType;
    public int Price;
}

[System.Serializable]
public class PacketDataChallengeFinalResult : PacketDataBase
{
    public PacketDataChallengeFinalResultInfo result;
}

/// <summary>
/// Repeats every field of PacketDataChallengeInfoResult and adds rwd_idx and rank_info.
/// </summary>
[System.Serializable]
public class PacketDataChallengeFinalResultInfo
{
    public int rwd_idx;
    public PacketDataChallengeMyRank rank_info;
    public short PriceType;
    public int cl_expire_time;
    public PacketDataChallengeInfoItem challenge_info;
    public List<PacketDataChallengeStageItem> challenge_stage;
    public PacketDataChallengeShuffleCacheCardItem challenge_cache_card;
}

/// <summary>
/// Same fields as PacketDataChallengeRecordInfo except rank, which is an int here and a short
/// there.
/// </summary>
[System.Serializable]
public class PacketDataChallengeMyRank
{
    public byte mode;
    public byte round;
    public int rank;
    public int score;
    public byte win;
    public byte lose;
    public int total_clear_time;
}

[System.Serializable]
public class PacketChallengeResultReward : PacketDataBase
{
    public PacketChallengeResultRewardItem result;
}

[System.Serializable]
public class PacketChallengeResultRewardItem{
    public int rwd_idx;
    public PacketDataAddCardItem add_card;
}

[System.Serializable]
public class PacketDataChallengeMakePayment : PacketDataBase{
    public PacketDataChallengeMakePaymentResult result;
}

[System.Serializable]
public class PacketDataChallengeMakePaymentResult{
    public PacketDataChallengeInfoItem challenge_info;
    public List<PacketDataChallengeGShopInfo> shop_info;
}

/// <summary>
/// Reuses PacketDataBuyProductResult as its result rather than a challenge-specific type.
/// </summary>
[System.Serializable]
public class PacketDataChallengeBuyPayment : PacketDataBase{
    public PacketDataBuyProductResult result;
}

[System.Serializable]
public class PacketDataChallengeRank : PacketDataBase{
    public PacketDataChallengeRankResult result;
}

[System.Serializable]
public class PacketDataChallengeRankResult{
    public PacketDataChallengeRankItem my_rank;
    public List<PacketDataChallengeRankItem> top_rank;
}

/// <summary>
/// score is a string here, unlike the int score in PacketDataChallengeMyRank; rank is a short.
/// </summary>
[System.Serializable]
public class PacketDataChallengeRankItem{
    public int ca_uid;
    public string nickname;
    public int profile_img;
    public short rank;
    public string score;
    public byte round;
    public byte win;
    public byte lose;
    public int total_clear_time;
}

[System.Serializable]
public class PacketDataChallengeRecordInfo{
    public byte mode;
    public byte round;
    public short rank;
    public int score;
    public byte win;
    public byte lose;
    public int total_clear_time;
}

/// <summary>
/// Each row holds eight ints, mid through ImgIdx.
/// </summary>
[System.Serializable]
public class PacketDataSpecRewardAccess : PacketDataBase{
    public List<PacketDataSpecRewardAccessItem> result;
}

[System.Serializable]
public class PacketDataSpecRewardAccessItem{
    public int mid;
    public int TType;
    public int AcIdx;
    public int Time;
    public int ItemType;
    public int Idx;
    public int Cnt;
    public int ImgIdx;
}

[System.Serializable]
public class PacketDataRewardAccessBonus : PacketDataBase{
    public PacketDataRewardAccessBonusResult result;
}

/// <summary>
/// Returns both the access_info record and an add_card item.
/// </summary>
[System.Serializable]
public class PacketDataRewardAccessBonusResult{
    public PacketDataSpecAccessInfo access_info;
    public PacketDataAddCardItem add_card;
}

/// <summary>
/// The three date fields are strings and are not parsed by this class.
/// </summary>
[System.Serializable]
public class PacketDataSpecAccessInfo{
    public int mid;
    public int ca_uid;
    public int type;
    public int acidx;
    public int state;
    public string rdate;
    public string reward_date;
    public string reg_date;
}

[System.Serializable]
public class PacketDataSpecCurrency : PacketDataBase{
    public List<PacketDataSpecCurrencyItem> result;
}

/// <summary>
/// One row per Idx, with a Min and a Max int.
/// </summary>
[System.Serializable]
public class PacketDataSpecCurrencyItem{
    public int Idx;
    public int Min;
    public int Max;
}

/// <summary>
/// Unlike the other wrappers, this one declares id and version beside result.
/// </summary>
[System.Serializable]
public class PacketDataStagePushBonus : PacketDataBase{
    public PacketDataStagePushBonusResult result;
    public string id;
    public PacketDataGameVersion version;
}

[System.Serializable]
public class PacketDataStagePushBonusResult{
    public int type;
}

[System.Serializable]
public class PacketDataSpecPveDeckApResult
{
    public int Tier;
    public int DPw;
    public int GLv;
}

[System.Serializable]
public class PacketDataSpecPveDeckAp : PacketDataBase
{
    public List<PacketDataSpecPveDeckApResult> result;
}

/// <summary>
/// One row per Level, with an int for each of the four ranks from Normal to Legend.
/// </summary>
[System.Serializable]
public class PacketDataSpecPveCardApResult
{
    public int Level;
    public int Normal;
    public int Rare;
    public int Epic;
    public int Legend;
}

[System.Serializable]
public class PacketDataSpecPveCardAp : PacketDataBase
{
    public List<PacketDataSpecPveCardApResult> result;
}

[System.Serializable]
public class PacketDataSpecPveTier : PacketDataBase
{
    public List<PacketDataSpecPveTierItem> result;
}

/// <summary>
/// MinScore and MaxScore are strings, so comparing them as numbers needs parsing first.
/// </summary>
[System.Serializable]
public class PacketDataSpecPveTierItem
{
    public int Tier;
    public string Name;
    public string MinScore;
    public string MaxScore;
}

[System.Serializable]
public class PacketDataSpecPveReward : PacketDataBase
{
    public List<PacketDataSpecPveRewardItem> result;
}

/// <summary>
/// Tier, StartRank, EndRank and RwdType are strings; only Idx and RwdCnt are ints.
/// </summary>
[System.Serializable]
public class PacketDataSpecPveRewardItem
{
    public int Idx;
    public string Tier;
    public string StartRank;
    public string EndRank;
    public string RwdType;
    public int RwdCnt;
}
