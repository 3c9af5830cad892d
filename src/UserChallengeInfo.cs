/*
 * Plain data holders that the client fills from server packet items and spec tables, covering
 * quests, mail, shop goods, reward boxes, stages and challenge-mode state. Most classes copy a
 * packet item field by field into their own public fields through a SetData, CopyData, InitData or
 * ReplaceData method, and the copy happens only when a caller invokes it. The types marked
 * System.Serializable expose those fields to Unity's serializer. Stage.ReplaceData is the one
 * method that reshapes its input: it folds numbered packet slots into lists, drops zero slots, and
 * scales wave periods into seconds. LocalizedLocal is a scene-surviving singleton that returns a
 * handful of built-in strings chosen by the device language.
 */
using System.Collections.Generic;
using UnityEngine;


#region databox
/// <summary>
/// Pairs a card with a hidden flag; it has no behaviour, and a new instance holds a null card that
/// is not hidden.
/// </summary>
public class ChallengeShuffleCard
{
    public CardBasic _data = null;
    public bool _isHidden = false;
}

/// <summary>
/// A record with no methods and no validation, so values outside the ranges noted beside QType and
/// ClearState are stored as received.
/// </summary>
[System.Serializable]
public class GameDailyQuest
{
    public int    mid; // 유저 idx
    public int    Idx;              // 퀘스트키
    public int    QType;             // 퀘스트종목 1:일일업적, 2:출석체크
    public int    CheckType;        // 업적종류
    public string QName;
    public string QDesc;
    public int    Qval1;
    public int    Qval2;
    public int    Qval3;
    public int    ItemType;          // 보상타입
    public int    ItemIdx;
    public int    Cnt ;     // 수량
    public int    ClearCnt ;// 클리어 수량 
    public int    ClearState ;// 보상수령 상태 1:미수령 2:수령
    public int    ClearTempCnt;  // 클리어 임시 수량
}



/// <summary>
/// A reward entry with no logic; ChangeItemTypeIdx is the only field with a non-default starting
/// value, so a new instance reports 1000 there until a caller overwrites it.
/// </summary>
[System.Serializable]
public class RewardBoxCommon
{
    public int ItemTypeIdx;
    public int ItemIdx;
    public int Count;

    public int piece;
    public int level;

    public bool isNew;
    public int ChangeItemTypeIdx = 1000;
    public int ChangeItemCount;
    public int rank;
    public bool isChanged;
}

[System.Serializable]
public class SpecDailyBonus
{
    public int Type;
    public int Day;
    public int Idx;
    public int ImgIdx;
    public int Cnt;
}

[System.Serializable]
public class SpecCurrency
{
    public int Idx;
    public int Min;
    public int Max;

    /// <summary>
    /// The first line dereferences data, so a null argument throws NullReferenceException before
    /// any field changes.
    /// </summary>
    public void SetData(PacketDataSpecCurrencyItem data)
    {
        Idx = data.Idx;
        Min = data.Min;
        Max = data.Max;
    }
}


[System.Serializable]
public class SpecBoxInfo
{
    public int BoxIdx;
    public int BoxTotal;
    public int CardTotal;
    public int AddProbLv;
    public int GoldMin;
    public int GoldMax;
    public int ReCnt;
    public int BoxImg;

    /// <summary>
    /// Copies all eight fields; since they are ints, the instance keeps no link to the packet after
    /// this call.
    /// </summary>
    public void SetData(PacketDataSpecBoxInfoItem data)
    {
        BoxIdx = data.BoxIdx;
        BoxTotal = data.BoxTotal;
        CardTotal = data.CardTotal;
        AddProbLv = data.AddProbLv;
        GoldMin = data.GoldMin;
        GoldMax = data.GoldMax;
        ReCnt = data.ReCnt;
        BoxImg = data.BoxImg;
    }
}

[System.Serializable]
public class SpecBoxProbability
{
    public int Level;
    public int Rank1;
    public int Rank2;
    public int Rank3;
    public int Rank4;

    /// <summary>
    /// The four rank values are copied unchanged; nothing here checks that they add up to any total
    /// or are non-negative.
    /// </summary>
    public void SetData(PacketDataSpecBoxProbItem data)
    {
        Level = data.Level;
        Rank1 = data.Rank1;
        Rank2 = data.Rank2;
        Rank3 = data.Rank3;
        Rank4 = data.Rank4;
    }
}

[System.Serializable]
public class SpecRewardBoxInfo
{
    public int                          BoxTypeIdx;
    public int                          BoxIdx;
    public string                       BoxName;
    public int                          OpenTime;
    public int                          BoxImg;
    /// <summary>
    /// Starts as an empty list so a fresh instance never hands out null; no method here fills it.
    /// </summary>
    public List<SpecRewardBoxInfoItem>  items = new List<SpecRewardBoxInfoItem>();
}

[System.Serializable]
public class SpecRewardBoxInfoItem
{
    public int ItemType;
    public int ItemIdx;
    public int Min;
    public int Max;
    public int TierMin;
    public int TierMax;
    public int Rate;
}

/// <summary>
/// Status record with no methods; the numeric codes keep the meanings noted on each field, and
/// nothing enforces them.
/// </summary>
[System.Serializable]
public class UserDailyInfo
{
    public int type; // 타입 1:출석체크 2:일일업적
    public int day; // 출석체크 142번에서 찼을 경우 day 1, state 1로 
    public int state; // 1: 진행중, 2: 완료(출석체크 2, 일일업적 3)
}



[System.Serializable]
public class MessageInfo
{
    public int mid;// : 우편 ID
    public int state;// : 1 안읽음 / 2 읽음 / 3 보상 획득
    public string message_type;// : 메일 타입 1:메일 ,2: 공지
    public string message_form;// : 메일 템플릿
    public int sender;
    public int receiver;
    public string reg_date;
    public string limit_date;// : 보상 수령 기간
    public int Type;
    public int Idx;
    public int Cnt;
    /// <summary>
    /// Copies every declared field; the date strings are kept as text and are never parsed here, so
    /// a malformed date is stored as it arrived.
    /// </summary>
    public void SetData(PacketDataMessageListItem item)
    {
        mid = item.mid;
        state = item.state;
        message_type = item.message_type;
        message_form = item.message_form;
        sender = item.sender;
        receiver = item.receiver;
        reg_date = item.reg_date;
        limit_date = item.limit_date;
        Type = item.Type;
        Idx = item.Idx;
        Cnt = item.Cnt;
    }
}

[System.Serializable]
public class ShopInfo
{
    public int Idx;              //Key: 상품의 고유 아이디입니다.
    public int Section;              //상품 섹션
	public int PdtType;          // 상품 타입 (1.영웅의 증표 구입, 2.카드 구입) Enum.PdtType
	public int ItemType;          // 상품 타입
	public int ItemIdx;           // 상품 인덱스
	public string Name;            // 상품 이름
	public string SName;           // 상품 이름
	public int ItemCnt;           //지급 유닛 수
    public int MaxCnt;
    public int FixMaxCnt;
    public int PriceType;
	public float Price;             // 모험가의 증표 + 가격
	public int Sale;            //할인
	public int Multiple;            // n배 비율
	public string EndDis;            // 마지막 노출일
    public int ImgIdx;           // 노출하는 이미지 (SellID : 상품의 셀 ID)
    public int Repeat;               //86비반복 0 매일 1
    public string StartDate;            // 시작
    public string EndDate;            // 끝
    /// <summary>
    /// Copies all nineteen fields one to one, Price as a float; StartDate, EndDate and EndDis stay
    /// strings, so any date comparison is left to the caller.
    /// </summary>
    public void SetData(PacketDataShopItem item)
    {
        Idx = item.Idx;
        Section = item.Section;
        PdtType = item.PdtType;
        ItemType = item.ItemType;
        ItemIdx = item.ItemIdx;
        Name = item.Name;
        SName = item.SName;
        ItemCnt = item.ItemCnt;
        MaxCnt = item.MaxCnt;
        FixMaxCnt = item.FixMaxCnt;
        PriceType = item.PriceType;
        Price = item.Price;
        Sale = item.Sale;
        Multiple = item.Multiple;
        EndDis = item.EndDis;
        ImgIdx = item.ImgIdx;
        Repeat = item.Repeat;
        StartDate = item.StartDate;
        EndDate = item.EndDate;
    }
}

/// <summary>
/// Collects the goods and card parts of several purchase or mail replies into one shape, so callers
/// that refresh the player's goods need only this type.
/// </summary>
[System.Serializable]
public class RefreshGoodsCardInfo
{
    public PacketCommonGoods goodsDt = null;
    public PacketDataAddCardItem add_card = null;
    /// <summary>
    /// Purchase limit the last game_buy_product or game_buy_payment reply gave for the bought product.
    /// </summary>
    public int MaxCnt;
    /// <summary>
    /// Stores references, not copies, so later changes to either packet object are visible through
    /// this instance; neither SetData overload writes MaxCnt, which has to be set separately.
    /// </summary>
    public void SetData(PacketCommonGoods packetGoods, PacketDataAddCardItem packetCard)
    {
        goodsDt = packetGoods;
        add_card = packetCard;
    }

    /// <summary>
    /// Reads packet.result.add_card, so a reply whose result is null throws NullReferenceException
    /// before any field changes; the two overloads below follow the same rule.
    /// </summary>
    public void SetData(PacketDataMessageReceive packet)
    {
        SetData(packet.common_goods, packet.result.add_card);
    }

    public void SetData(PacketDataBuyProduct packet)
    {
        SetData(packet.common_goods, packet.result.add_card);
    }

    public void SetData(PacketDataChallengeBuyPayment packet)
    {
        SetData(packet.common_goods, packet.result.add_card);
    }
}

[System.Serializable]
public class SpecAccessReward
{
    public int mid;
    public int TType;
    public int AcIdx;
    public int Time;
    public int ItemType;
    public int Idx;
    public int Cnt;
    public int ImgIdx;
    /// <summary>
    /// Copies all eight fields from the packet item; no field is converted or range-checked.
    /// </summary>
    public void SetData(PacketDataSpecRewardAccessItem item)
    {
        mid = item.mid;
        TType = item.TType;
        AcIdx = item.AcIdx;
        Time = item.Time;
        ItemType = item.ItemType;
        Idx = item.Idx;
        Cnt = item.Cnt;
        ImgIdx = item.ImgIdx;
    }
}

/// <summary>
/// The dates stay strings and are not parsed, so comparing them is left to the caller.
/// </summary>
[System.Serializable]
public class AccessRewardInfo
{
    public int      mid;
    public int      ca_uid;
    public int      type; // 보상 단계
    public int      acidx;
    public int      state;
    public string   rdate;
    public string   reward_date;
    public string   reg_date;
}

/// <summary>
/// Four int settings with no methods; they start at zero until a caller fills them.
/// </summary>
[System.Serializable]
public class DrawPercent
{
    public int      _drawPercent;
    public int      _drawPercentMin;
    public int      _pannelPenalty;
    public int      _summonPenalty;
}
#endregion

/// <summary>
/// Keeps a single instance alive across scene loads and returns fixed text for a few message
/// indices, picking the language from the device setting on every call.
/// </summary>
public class LocalizedLocal : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance to wake; the later instances that destroy themselves in Awake never
    /// overwrite it.
    /// </summary>
    public static LocalizedLocal instance = null;


    private void Awake()
    {
        // This relies on Unity's object truth test, so an instance whose object has been destroyed
        // counts as absent, and a new one can take its place.
        if (instance)
        {
            // Removes the whole duplicate GameObject at once instead of at the end of the frame,
            // so none of its other components runs its Awake-time logic.
            DestroyImmediate(this.gameObject);
        }
        else
        {
            instance = this;
            // Without this, the singleton's object would be unloaded with the first scene and
            // instance would test as absent.
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// Checks Korean, then Thai, then Vietnamese; any other system language uses the last table, so
    /// one branch covers every other device language.
    /// </summary>
    public string GetText(int idx)
    {
        SystemLanguage _lan = Application.systemLanguage;

        if (_lan == SystemLanguage.Korean)
        {
            switch (idx)
            {
                case 536: return "에너지가 모두 가득 찼습니다. 용사들에게 출전을 명하세요!";
                case 535: return "용사님! 영웅들이 출전을 기다리고 있습니다!";
                case 534: return "상자가 열렸어요! 어서 보상을 획득하세요!";
                case 540: return "원더스톤";
                case 233: return "업데이트 알림";
                case 234: return "새로운 버전이 출시 되었습니다. 업데이트 해주세요!";
                case 235: return "지금 업데이트";
            }
        }
        else if (_lan == SystemLanguage.Thai)
        {
            switch (idx)
            {
                case 536: return "เกจพลังงานของคุณเต็มเปี่ยมแล้ว บัญชาการฮีโร่ของคุณเลย!";
                case 535: return "นักรบผู้ยิ่งใหญ่ ฮีโร่ของคุณกำลังรอคอยการต่อสู้อยู่!";
                case 534: return "กล่องที่เปิดกำลังรอคุณอยู่";
                case 540: return "TheWonderStone";
                case 233: return "การแจ้งเตือนการอัปเดต";
                case 234: return "เวอร์ชันใหม่เปิดตัวแล้ว โปรดอัปเดตเกมของคุณ";
                case 235: return "อัปเดตเดี๋ยวนี้";
            }
        }
        else if (_lan == SystemLanguage.Vietnamese)
        {
            switch (idx)
            {
                case 536: return "Ngăn năng lượng đã đầy.Mau ra lệnh cho các anh hùng đi nào!";
                case 535: return "Chiến binh vĩ đại ơi, các anh hùng dưới trướng đang chờ lệnh chiến đấu!";
                case 534: return "Có một hộp đang chờ bạn mở";
                case 540: return "TheWonderStone";
                case 233: return "THÔNG BÁO CẬP NHẬT";
                case 234: return "ĐÃ CÓ PHIÊN BẢN MỚI.VUI LÒNG CẬP NHẬT TRÒ CHƠI.";
                case 235: return "CẬP NHẬT NGAY";
            }
        }
        else
        {
            switch (idx)
            {
                case 536: return "Your energy gauge is completely full. Command your heroes!";
                case 535: return "Great warrior, your heroes are awaiting battle!";
                case 534: return "An open box is waiting for you";
                case 540: return "TheWonderStone";
                case 233: return "UPDATE ALERT";
                case 234: return "A NEW VERSION HAS BEEN RELEASED.PLEASE UPDATE YOUR GAME.";
                case 235: return "UPDATE NOW";
            }
        }
        // An index missing from the chosen table falls out of its switch to here, so GetText(999)
        // returns the string "999" instead of null or an exception.
        return idx.ToString();
    }
    /// <summary>
    /// Passing true lets DestroyImmediate also remove the object when it is an asset, and because
    /// it is immediate, instance tests false from here on.
    /// </summary>
    public void DestroyMe()
    {
        DestroyImmediate(this.gameObject, true);
    }
}

#region Challenge
/// <summary>
/// Name, index and count of a reward, with no behaviour.
/// </summary>
[System.Serializable]
public class RewardBox
{
    public int index;
    public string name;
    public int count;
}
[System.Serializable]
public class SpecChallengeCard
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
    /// <summary>
    /// Copies all thirteen fields of the spec item unchanged; a null argument throws before any
    /// field is set.
    /// </summary>
    public void CopyData(PacketDataSepcChallengeCardItem challCard)
    {
        mid = challCard.mid;
        CPakIdx = challCard.CPakIdx;
        DecoNum = challCard.DecoNum;
        Trait = challCard.Trait;
        Type = challCard.Type;
        Race = challCard.Race;
        Rank = challCard.Rank;
        CIdx = challCard.CIdx;
        Lv = challCard.Lv;
        RIdx = challCard.RIdx;
        Rate = challCard.Rate;
        ReRIdx = challCard.ReRIdx;
        ReRate = challCard.ReRate;
    }
}

/// <summary>
/// Five card slots, each with an id and a level; only slots 4 and 5 also carry a byte flag, which
/// the copy keeps.
/// </summary>
[System.Serializable]
public class ChallengeShuffleCacheCard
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
    /// <summary>
    /// Copies every field, including the save flag and the round; the card slots are kept as
    /// separate fields, not gathered into a list.
    /// </summary>
    public void CopyData(PacketDataChallengeShuffleCacheCardItem challCacheCard)
    {
        save = challCacheCard.save;
        round = challCacheCard.round;
        deco_num = challCacheCard.deco_num;
        card_1 = challCacheCard.card_1;
        card_1_lv = challCacheCard.card_1_lv;
        card_2 = challCacheCard.card_2;
        card_2_lv = challCacheCard.card_2_lv;
        card_3 = challCacheCard.card_3;
        card_3_lv = challCacheCard.card_3_lv;
        card_4 = challCacheCard.card_4;
        card_4_lv = challCacheCard.card_4_lv;
        card_4_bn = challCacheCard.card_4_bn;
        card_5 = challCacheCard.card_5;
        card_5_lv = challCacheCard.card_5_lv;
        card_5_bn = challCacheCard.card_5_bn;
    }
}

[System.Serializable]
public class SpecChallengeGShop
{
    public byte Unlock;
    public byte NewCard;
    public byte ExistCard;
    public int ItemIdx;
    public short Rank;
    public int ItemCnt;
    public short PriceType;
    public int Price;
    /// <summary>
    /// Direct assignment into byte and short fields compiles only because the matching packet
    /// fields are of the same or narrower types; changing a packet field to a wider type breaks
    /// this method.
    /// </summary>
    public void CopyData(PacketDataChallengeGShopInfo gShopInfo)
    {
        Unlock = gShopInfo.Unlock;
        NewCard = gShopInfo.NewCard;
        ExistCard = gShopInfo.ExistCard;
        ItemIdx = gShopInfo.ItemIdx;
        Rank = gShopInfo.Rank;
        ItemCnt = gShopInfo.ItemCnt;
        PriceType = gShopInfo.PriceType;
        Price = gShopInfo.Price;
    }
}

[System.Serializable]
public class SpecChallengePrice
{
    public int mid;
    public byte UType;
    public byte PriceType;
    public byte CRank;
    public int Price;
    public int LCPrice;
    /// <summary>
    /// Copies all six fields; UType, PriceType and CRank stay bytes, so values above 255 cannot
    /// come through this type.
    /// </summary>
    public void CopyData(PacketDataSepcChallengePriceItem challPrice)
    {
        mid = challPrice.mid;
        UType = challPrice.UType;
        PriceType = challPrice.PriceType;
        CRank = challPrice.CRank;
        Price = challPrice.Price;
        LCPrice = challPrice.LCPrice;
    }
}

[System.Serializable]
public class SpecChallengeRound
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

    /// <summary>
    /// Copies the round header, the five slot id and level pairs, and the skill and general fields,
    /// all as short or byte, so the slots keep their fixed positions even when an id is zero.
    /// </summary>
    public void CopyData(PacketDataChallengeStageItem userChall)
    {
        round = userChall.round;
        round_idx = userChall.round_idx;
        clear = userChall.clear;
        clear_time = userChall.clear_time;
        slot_1 = userChall.slot_1;
        slot_1_lv = userChall.slot_1_lv;
        slot_2 = userChall.slot_2;
        slot_2_lv = userChall.slot_2_lv;
        slot_3 = userChall.slot_3;
        slot_3_lv = userChall.slot_3_lv;
        slot_4 = userChall.slot_4;
        slot_4_lv = userChall.slot_4_lv;
        slot_5 = userChall.slot_5;
        slot_5_lv = userChall.slot_5_lv;
        skill_idx = userChall.skill_idx;
        general_idx = userChall.general_idx;
        general_lv = userChall.general_lv;
    }
}
[System.Serializable]
public class SpecEpisode
{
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
    public int AllCIndex;
    public int AllCCount;
    public int HSCardIdx;
    public void CopyData( SpecEpisode specEpisode)
    {
        Episode = specEpisode.Episode;
        Mode = specEpisode.Mode;
      
    }
}

/// <summary>
/// Level table row with no methods; the experience bounds and caps are stored as given.
/// </summary>
[System.Serializable]
public class SpecLevel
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

/// <summary>
/// Card level cost row with no methods; Piece and the four cost fields are stored as given.
/// </summary>
[System.Serializable]
public class SpecCardLevel
{
    public int mid;
    public int Level;
    public int Piece;
    public int Cost1;
    public int Cost2;
    public int Cost3;
    public int Cost4;
}

[System.Serializable]
public class SpecLocalized
{
    public int index;
    public string indexName;
    public string eng;
    public string kor;
    public string vtn;
    public string thai;
    /// <summary>
    /// Renames the table's language columns US, KR, VN and TH to eng, kor, vtn and thai; index
    /// comes from idx, and nothing here checks for duplicate indices.
    /// </summary>
    public void InitData(PacketDataSpecLocalized data)
    {
        index = data.idx;
        indexName = data.idxName;
        eng = data.US;
        kor = data.KR;
        vtn = data.VN;
        thai = data.TH;
    }
}

[System.Serializable]
public class SpecOption
{
    public int id;
    public eOptionType eOptionType;
    public int type;
    public string option_id;
    public string option_value;
    public string desc;
    public void SetData(PacketDataSpecOptionItem item)
    {
        id = item.id;
        type = item.type;
        option_id = item.option_id;
        option_value = item.option_value;
        desc = item.desc;

        // Enum.Parse throws ArgumentException when option_id names no eOptionType member, and by
        // then the other five fields have already been overwritten.
        eOptionType = (eOptionType)System.Enum.Parse(typeof(eOptionType), option_id);
    }
}

[System.Serializable]
public class SpecRewardBox
{
    public int Type;              // 상품 타입
    public int BoxIndex;           // 상품 인덱스
    public string BoxName;        // 상품 이름
    public int MaxReward;
    public int OpenTime;
    public int ItemIndex;
    public string ItemName;
    public int Min;
    public int Max;
    public int Tier;
    public int Rate;
    /// <summary>
    /// Copies from another SpecRewardBox; strings are shared references, which is harmless because
    /// strings are immutable.
    /// </summary>
    public void CopyData(SpecRewardBox specRewardBox)
    {
        Type = specRewardBox.Type;
        BoxIndex = specRewardBox.BoxIndex;
        BoxName = specRewardBox.BoxName;
        MaxReward = specRewardBox.MaxReward;
        OpenTime = specRewardBox.OpenTime;
        ItemIndex = specRewardBox.ItemIndex;
        ItemName = specRewardBox.ItemName;
        Min = specRewardBox.Min;
        Max = specRewardBox.Max;
        Tier = specRewardBox.Tier;
        Rate = specRewardBox.Rate;
    }
}

/// <summary>
/// One stage's settings after ReplaceData has flattened a spec row into lists; each list holds only
/// the non-zero slots of the matching packet fields.
/// </summary>
[System.Serializable]
public class Stage
{
    public float rmCoolT;            // 리무브스킬 사용 후 쿨타임
    public float rmTime;
    public float rmSDelay;
    public bool  rmRefeat;
    public float FspnDelay;
    public int FCRwdTp;
    public int FCRwdIdx;
    public int RCRwdTp;
    public int RCRwdIdx;
    public int index;		// idx 값에 따라 스테이지 결정.
    public int EmgenIdx;
    public int EmgenLv;
    public List<int> enemyList = new List<int>();
    public List<int> enemyLv = new List<int>();
    public List<int> wave1Lv = new List<int>();
    public List<int> wave2Lv = new List<int>();
    public List<float> enemySpawnDelay = new List<float>();		// 적군 스폰 딜레이 타임. (적군.spawnDelay 값으로 전달) - 배열 값으로, spawnDelayMin, spawnDelayMax 값.
    public List<int> enemyStarOrder = new List<int>();
    public List<int> enemyStarLv = new List<int>();
    public float				wavePeriod;							// 별 먹는 적군 웨이브 주기.<기획 테이블 % 100 = (초) >
    public List<int>			waveEnemyList			= new List<int>();			// 별 먹는 적군 번호 5개(보스, 쫄4).
    public int					waveEnemyCnt			= 0;                        // 별 먹는 적군 마리수.
    public List<int> waveStarOder = new List<int>();				// 순서. (보스는 별(star)에 순서가 없음.)
    public List<int> waveStarLv = new List<int>();				// 레벨. (보스는 별(star)에 레벨이 없음.)
    public float				wavePeriod2				= 0;						// 2차 적군 오는 주기.<기획 테이블 % 100 = (초) >
    public List<int>			waveEnemyList2 			= new List<int>();			// 2차 적군 오는 번호 5개(보스, 쫄4).
    public List<int>			waveStarOder2 			= new List<int>();			// 순서. (보스는 별(star)에 순서가 없음.)
    public List<int>			waveStarLv2				= new List<int>();			// 레벨. (보스는 별(star)에 레벨이 없음.)
    public int					waveEnemyCnt2			= 0;	                    // 2차 적군 오는 마리수.
    public string				mapSize;		// 맵 사이즈. (i, i) or (i, i, i, i).
    public string               mapImage;       // 맵 이미지경로
    public int					stageRewardGold			= 0;						// 최초로 깬 스테이지에서 얻는 골드.
    public int					stageRewardExp			= 0;	                    // 최초로 깬 스테이지에서 얻는 경험치.
    public List<int> obstacleList = new List<int>();				// 장애물의 번호 배열.
    public List<int> obstacleLv = new List<int>();				// 장애물의 레벨 배열.
    public List<int> obstaclePos = new List<int>();				// 장애물의 위치값 배열. (위치(n) or 위치(n) * 10 + 위치(n))
    public int FCRwdWs;					//최초클리어시 지급 보상 가중치 
    public int RCRwdWs;						//재도전시 보상 가중치
    public int					starGetTime				= 0;						// 별을 하나라도 획득하여 '성공' 결과처리를 받는 최대 시간.	// 별 얻는 최대 시간. (초) 	
    public float				starGetHp				= 0.0f;	                    // 별을 하나라도 획득하여 '성공' 결과처리를 받는 체력 비율.	// 별 얻는 HP. (%)
    public string               reg_date;       // 스테이지 생성일
    public int useEnergy;
    public int hintCardIdx;

    /// <summary>
    /// Appends to the lists without clearing them, so it is meant for a fresh Stage; a second call
    /// on the same instance adds a second set of entries after the first.
    /// </summary>
    public void ReplaceData( PacketDataSpecStageItem item)
    {
        // 리무브스킬 사용 후 쿨타임
        rmCoolT = item.RmCoolT;
        // 리무브스킬 회복하는 시간
        rmTime = item.RmTime;
        // 리무브스킬 회복하는 대기시간
        rmSDelay = item.RmSDelay;
        // 리무브스킬 사용가능 이후 사용 가능 여부
        rmRefeat = item.RmRefeat;
        // 시작 몹 
        FspnDelay = item.FspnDelay;
        // 타입
        FCRwdTp = item.FCRwdTp;
        // BX
        FCRwdIdx = item.FCRwdIdx;
        // 타입
        RCRwdTp = item.RCRwdTp;
        // BX
        RCRwdIdx = item.RCRwdIdx;
        index = item.Idx;		// idx 값에 따라 스테이지 결정.
        // Zero slots are skipped, so EmIdx1=3, EmIdx2=0, EmIdx3=7 gives enemyList [3, 7], and
        // positions in the list no longer match slot numbers.
        if (item.EmIdx1 != 0) enemyList.Add(item.EmIdx1);
        if (item.EmIdx2 != 0) enemyList.Add(item.EmIdx2);
        if (item.EmIdx3 != 0) enemyList.Add(item.EmIdx3);
        if (item.EmIdx4 != 0) enemyList.Add(item.EmIdx4);
        if (item.EmIdx5 != 0) enemyList.Add(item.EmIdx5);

        EmgenIdx = item.EmgenIdx;
        EmgenLv = item.EmgenLv;

        // Levels are filtered on their own zero test, so enemyLv lines up with enemyList by
        // position only when the zero slots in both rows match.
        if (item.EmLv1 != 0) enemyLv.Add(item.EmLv1);
        if (item.EmLv2 != 0) enemyLv.Add(item.EmLv2);
        if (item.EmLv3 != 0) enemyLv.Add(item.EmLv3);
        if (item.EmLv4 != 0) enemyLv.Add(item.EmLv4);
        if (item.EmLv5 != 0) enemyLv.Add(item.EmLv5);

        // Only two slots feed enemyStarOrder and enemyStarLv, so each holds at most two entries.
        if (item.MgIdx1 != 0) enemyStarOrder.Add(item.MgIdx1);
        if (item.MgIdx2 != 0) enemyStarOrder.Add(item.MgIdx2);

        if (item.MgLv1 != 0) enemyStarLv.Add(item.MgLv1);		// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.MgLv2 != 0) enemyStarLv.Add(item.MgLv2);		// 레벨. (보스는 별(star)에 레벨이 없음.)

        // 몬스터 스폰 딜레이
        enemySpawnDelay.Add(item.SpnDelayMin);
        // Min and max are always added, even when zero, so enemySpawnDelay has index 0 as the
        // minimum and index 1 as the maximum after one call.
        enemySpawnDelay.Add(item.SpnDelayMax);

        
        // Worked example: a table value of 250 gives 2.5f seconds; a zero value gives 0, and
        // nothing here checks for that.
        wavePeriod = item.W1Pid * 0.01f;		// 별 먹는 적군 웨이브 주기.<기획 테이블 % 100 = (초) >

        if (item.W1EmIdx1 != 0) waveEnemyList.Add(item.W1EmIdx1);	// 별 먹는 적군 번호 5개(보스, 쫄4).
        if (item.W1EmIdx2 != 0) waveEnemyList.Add(item.W1EmIdx2);	// 별 먹는 적군 번호 5개(보스, 쫄4).
        if (item.W1EmIdx3 != 0) waveEnemyList.Add(item.W1EmIdx3);	// 별 먹는 적군 번호 5개(보스, 쫄4).
        if (item.W1EmIdx4 != 0) waveEnemyList.Add(item.W1EmIdx4);	// 별 먹는 적군 번호 5개(보스, 쫄4).
        if (item.W1EmIdx5 != 0) waveEnemyList.Add(item.W1EmIdx5);	// 별 먹는 적군 번호 5개(보스, 쫄4).
        // The count comes straight from W1EmCnt and is not derived from how many enemy ids
        // survived the zero filter.
        waveEnemyCnt = item.W1EmCnt;	// 별 먹는 적군 마리수.

        // waveStarLv is filled from the Mg slots with the same zero skipping; waveStarOder is left
        // untouched by this method.
        if (item.W1EmMg1 != 0) waveStarLv.Add(item.W1EmMg1);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W1EmMg2 != 0) waveStarLv.Add(item.W1EmMg2);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W1EmMg3 != 0) waveStarLv.Add(item.W1EmMg3);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W1EmMg4 != 0) waveStarLv.Add(item.W1EmMg4);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W1EmMg5 != 0) waveStarLv.Add(item.W1EmMg5);	// 레벨. (보스는 별(star)에 레벨이 없음.)

        if (item.W1EmLv1 != 0) wave1Lv.Add(item.W1EmLv1);
        if (item.W1EmLv2 != 0) wave1Lv.Add(item.W1EmLv2);
        if (item.W1EmLv3 != 0) wave1Lv.Add(item.W1EmLv3);
        if (item.W1EmLv4 != 0) wave1Lv.Add(item.W1EmLv4);
        if (item.W1EmLv5 != 0) wave1Lv.Add(item.W1EmLv5);

        // The second wave uses the same scaling and zero filtering as the first, into its own set
        // of lists.
        wavePeriod2 = item.W2Pid * 0.01f;		// 2차 적군 오는 주기.<기획 테이블 % 100 = (초) >

        if (item.W2EmIdx1 != 0) waveEnemyList2.Add(item.W2EmIdx1);	// 2차 적군 오는 번호 5개(보스, 쫄4) 0
        if (item.W2EmIdx2 != 0) waveEnemyList2.Add(item.W2EmIdx2);	// 2차 적군 오는 번호 5개(보스, 쫄4) 0
        if (item.W2EmIdx3 != 0) waveEnemyList2.Add(item.W2EmIdx3);	// 2차 적군 오는 번호 5개(보스, 쫄4) 0
        if (item.W2EmIdx4 != 0) waveEnemyList2.Add(item.W2EmIdx4);	// 2차 적군 오는 번호 5개(보스, 쫄4) 0
        if (item.W2EmIdx5 != 0) waveEnemyList2.Add(item.W2EmIdx5);	// 2차 적군 오는 번호 5개(보스, 쫄4) 0

        waveEnemyCnt2 = item.W2EmCnt;	// 2차 적군 오는 마리수.

        if (item.W2EmMg1 != 0) waveStarLv2.Add(item.W2EmMg1);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W2EmMg2 != 0) waveStarLv2.Add(item.W2EmMg2);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W2EmMg3 != 0) waveStarLv2.Add(item.W2EmMg3);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W2EmMg4 != 0) waveStarLv2.Add(item.W2EmMg4);	// 레벨. (보스는 별(star)에 레벨이 없음.)
        if (item.W2EmMg5 != 0) waveStarLv2.Add(item.W2EmMg5);	// 레벨. (보스는 별(star)에 레벨이 없음.)

        if (item.W2EmLv1 != 0) wave2Lv.Add(item.W2EmLv1);
        if (item.W2EmLv2 != 0) wave2Lv.Add(item.W2EmLv2);
        if (item.W2EmLv3 != 0) wave2Lv.Add(item.W2EmLv3);
        if (item.W2EmLv4 != 0) wave2Lv.Add(item.W2EmLv4);
        if (item.W2EmLv5 != 0) wave2Lv.Add(item.W2EmLv5);

        mapSize = Util.ReplaceMapSize(item.MapSize);		// 맵 사이즈. (i, i) or (i, i, i, i).
        stageRewardGold = item.RwdGold;		// 최초로 깬 스테이지에서 얻는 골드.
        // The gold and experience values are copied as they are; nothing here tracks whether the
        // stage was cleared before.
        stageRewardExp = item.RwdExp;
        FCRwdWs = item.FCRwdWs;
        RCRwdWs = item.RCRwdWs;

        starGetTime = item.StarTime;	// 별 얻는 최대 시간. (초)
        // Both star conditions are stored raw; the HP value is kept as the packet gives it and is
        // not divided by 100 here.
        starGetHp = item.StarHp;		// 별 얻는 HP. (%)

        useEnergy = item.UseEnergy;
        hintCardIdx = item.HintCardIdx;
    }
}

/// <summary>
/// Wave settings with enemy ids held as strings; this type is not marked serializable.
/// </summary>
public class StageHpWave
{
    public float wavePeriod;			// 별 먹는 적군 웨이브 주기.<기획 테이블 % 100 = (초) >
    public List<string> waveEnemyList = new List<string>();	// 별 먹는 적군 번호 5개(보스, 쫄4).
    public int waveEnemyCnt;	// 별 먹는 적군 마리수.
    public List<int> waveStarOder = new List<int>();	// 순서. (보스는 별(star)에 순서가 없음.)
    public List<int> waveStarLv = new List<int>();	// 레벨. (보스는 별(star)에 레벨이 없음.)

    /// <summary>
    /// Each list is cleared and then refilled, so this instance keeps its own list objects, and
    /// later edits to the source's lists don't show up here.
    /// </summary>
    public void CopyData(StageHpWave stageHpWave)
    {
        wavePeriod = stageHpWave.wavePeriod;
        waveEnemyList.Clear();
        waveEnemyList.AddRange(stageHpWave.waveEnemyList);
        waveEnemyCnt = stageHpWave.waveEnemyCnt;
        waveStarOder.Clear();
        waveStarOder.AddRange(stageHpWave.waveStarOder);
        waveStarLv.Clear();
        waveStarLv.AddRange(stageHpWave.waveStarLv);
    }
}

/// <summary>
/// Adds a card index and two flags to the inherited packet card fields; level and the ability
/// levels set below are inherited fields.
/// </summary>
[System.Serializable]
public class UserCardData : PacketDataUserCardDataItem
{
    public int card_idx;
    public bool isEnemy;
    public bool isPossess;

    /// <summary>
    /// Leaves every field at its default, so card_idx is 0 and both flags are false.
    /// </summary>
    public UserCardData() { }

    /// <summary>
    /// Builds an enemy card from map tool cell data; the card type is cast to int, and the fields
    /// not named here keep their inherited defaults.
    /// </summary>
    public UserCardData(MapToolCarLvCellData data)
    {
        card_idx = (int)data.cardType;
        isEnemy = true;
        level = data.lv;
        ability_lv1 = data.abil1;
        ability_lv2 = data.abil2;
    }
}
/// <summary>
/// The player's challenge-mode status from the server, plus two nested objects that are created
/// once with the instance.
/// </summary>
[System.Serializable]
public class UserChallengeInfo
{
    public byte state;                   // 0:미플레이 1:진행중 2:대기중 3:종료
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
    public byte card_refresh;            // 사용함 1 사용안함
    public byte shop_refresh;            // 사용함 1 사용안함
    public int free_date_key;
    public int start_time;
    public int end_time;
    /// <summary>
    /// Created with the instance and not touched by CopyData, so results and leaderboard data
    /// survive each refresh from the server.
    /// </summary>
    public ChallengeFinalResult finalResult = new ChallengeFinalResult();
    public ChallengeLeaderboard leaderboard = new ChallengeLeaderboard();
    /// <summary>
    /// Copies the sixteen scalar fields only; finalResult and leaderboard keep whatever callers
    /// stored in them.
    /// </summary>
    public void CopyData(PacketDataChallengeInfoItem userChall)
    {
        state = userChall.state;
        state_result = userChall.state_result;
        heart = userChall.heart;
        heart_max = userChall.heart_max;
        mode = userChall.mode;
        round = userChall.round;
        round_next = userChall.round_next;
        round_last_idx = userChall.round_last_idx;
        total_clear_time = userChall.total_clear_time;
        score = userChall.score;
        rwd_idx = userChall.rwd_idx;
        card_refresh = userChall.card_refresh;
        shop_refresh = userChall.shop_refresh;
        free_date_key = userChall.free_date_key;
        start_time = userChall.start_time;
        end_time = userChall.end_time;
    }
}

/// <summary>
/// Final challenge outcome; rank_info, common_goods and add_card start null until a caller assigns
/// them.
/// </summary>
[System.Serializable]
public class ChallengeFinalResult
{
    public ChallengeRankItem rank_info;
    public int rwd_idx = 0;
    public PacketCommonGoods common_goods;
    public PacketDataAddCardItem add_card;
}

[System.Serializable]
public class ChallengeRankItem
{
    public string       nickname;
    public byte         mode;
    public byte         round;
    public int          image;
    public int          rank;
    public int          score;
    public byte         win;
    public byte         lose;
    public int          total_clear_time;
    /// <summary>
    /// Copies seven fields from the rank packet; nickname and image are not in that packet's copy,
    /// so they keep their earlier values.
    /// </summary>
    public void CopyData(PacketDataChallengeMyRank challMyRank)
    {
        mode = challMyRank.mode;
        round = challMyRank.round;
        rank = challMyRank.rank;
        score = challMyRank.score;       
        win = challMyRank.win;
        lose = challMyRank.lose;
        total_clear_time = challMyRank.total_clear_time;
    }
}

#endregion
