// Stand-in for the game's own server: one player's state, kept in memory while the server runs.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class CardRec
    {
        public int Idx;
        public int Level = 1;
        public int Piece;
        public int Count;
        public int Ability1;
        public int Ability2;
        public int Point;
        public int PointUse;
        public string RegDate;
    }

    public class DeckRec
    {
        public int DeckIdx;
        public int GeneralIdx;
        public int SkillIdx;
        public int[] Slots = new int[5];
        public string RegDate;
    }

    public class StageRec
    {
        public int Idx;
        public int Clear;
        public int Star1, Star2, Star3;
        public int TryCount;
        public int FirstReward;
        public int FirstCheck;
        public string RegDate;
    }

    public class MailRec
    {
        public int Mid;
        public int State = 1;           // 1 unread, 2 read, 3 reward taken
        public int Type;                // eGoodsType of the item
        public int Idx;
        public int Cnt;
        public string Form;
        public string RegDate;
        public string LimitDate;
    }

    public class MissionRec
    {
        public int Idx;                 // the mission's Idx in dispatch_mission.json
        public int Spec;                // the same
        public int State;               // 0 waiting, 1 running
        public int[] Cards = new int[3];
        public long StartDate, EndDate;
        public int AdCnt;
    }

    public class AttributeRec
    {
        public int Page, Idx, Point;
    }

    public class ChallengeRound
    {
        public int Round, RoundIdx, Clear, ClearTime;
        public int[] Slots = new int[5];
        public int[] SlotLv = new int[5];
        public int SkillIdx, GeneralIdx, GeneralLv;
    }

    public class ChallengeRec
    {
        public int State;               // 0 none, 1 running, 2 finished
        public int StateResult;         // 1 won all rounds, 2 failed
        public int Heart, HeartMax;
        public int Mode;
        public int Round;               // current round (1-based)
        public int TotalClearTime;
        public int Score;
        public int RwdIdx;
        public int CardRefresh, ShopRefresh;
        public int FreeDateKey;
        public long StartTime, EndTime;
        public int PriceType;
        public List<ChallengeRound> Rounds = new List<ChallengeRound>();
        public CardCacheRec CacheCard;
        public List<ShopOffer> Shop = new List<ShopOffer>();
        public int Win, Lose;
    }

    public class CardCacheRec
    {
        public int Round, DecoNum;
        public int[] Cards = new int[5];
        public int[] CardLv = new int[5];
        public int Card4Bn, Card5Bn;
    }

    public class ShopOffer
    {
        public int ItemIdx, Rank, ItemCnt, PriceType, Price, Unlock, Bought;
    }

    public class SlotRec
    {
        public int BoxIdx;              // 0 empty
        public long OpenAt;             // unix time the box may be opened for free
    }

    public class Account
    {
        public int CaUid;
        public string AuthKey;
        public string TokenKey;
        public string DeviceId;
        public string VerifyId;
        public string Country;
        public string Nickname;
        public int ProfileImg;
        public string RegDate;
        public string LastLoginDay;     // yyyy-MM-dd (UTC) of the last check_auth
        public string LastResetDay;     // day of the last daily reset
        public bool Blocked;            // every request is refused with 10050 (the client's server notice)

        public int Level = 1;
        public int Exp;
        public long Gold;
        public long Jewel;
        public int Energy;
        public int MaxEnergy;
        public long EnergyTick;         // unix time from which the next +1 energy is counted
        public int WStone, SwStone, WStoneDouble;
        public int ArenaTicket;
        public long ArenaTicketTick;

        public int TutorialStep;
        public int TutorialStepArena;
        public int DeckIdx;
        public DeckRec[] Decks = new DeckRec[3];
        public SortedDictionary<int, CardRec> Cards = new SortedDictionary<int, CardRec>();
        public SortedDictionary<int, StageRec> Stages = new SortedDictionary<int, StageRec>();
        public int LastStage, CurrentStage, FinalStage;
        public HashSet<string> EpisodeRewards = new HashSet<string>();   // "episode:mode:Star1|Star2|Star3|Bonus|AllClear" taken

        public int PlayingStage;        // remembered by game_stage_start: game_stage_end sends no index
        public long PlayStart;
        public int ContinueCount;

        public List<MailRec> Mails = new List<MailRec>();
        public int NextMid = 1;

        public int DailyDay = 1;
        public int DailyState;          // 0 the bonus of DailyDay not taken yet, 1 taken today (DailyDay moves on at the reset)
        public int AccessIdx = 1;       // next access reward (AcIdx)
        public int AccessState;         // 0 none taken today (the client's play-time count starts), 1 some taken, 2 all taken today
        public Dictionary<int, int> ShopBuys = new Dictionary<int, int>();   // shop Idx -> buys today

        public SlotRec[] Slots = { new SlotRec(), new SlotRec(), new SlotRec(), new SlotRec(), new SlotRec(), new SlotRec(), new SlotRec() };
        public SlotRec RefreshBox = new SlotRec();

        public int AirshipLevel = 1;
        public int AirshipFuel;
        public long AirshipUpgradeStart, AirshipUpgradeEnd;
        public int AirshipRefreshCount;
        public int AirshipAdCnt;
        public int BigReward;
        public List<MissionRec> Missions = new List<MissionRec>();

        public int AttributePage = 1;
        public int AttributePageCnt = 1;
        public List<AttributeRec> Attributes = new List<AttributeRec>();

        public int ArenaSeason;         // week number of the season the score belongs to
        public int WinStreak;
        public int ArenaTier = 1;
        public int SeasonWin, SeasonLose, SeasonScore;
        public int LastScore, LastResult;
        public int PveWinCount;
        public int ArenaTargetCaUid, ArenaTargetScore;
        public int SeasonRwdState, SeasonRwdTier, SeasonRwdRank, SeasonRwdType, SeasonRwdCount;

        public Dictionary<int, int> QuestCnt = new Dictionary<int, int>();   // daily quest Idx -> progress
        public HashSet<int> QuestDone = new HashSet<int>();

        public ChallengeRec Challenge = new ChallengeRec();
        public Dictionary<int, int> ChallengeBest = new Dictionary<int, int>();   // mode -> best score

        public int UnreadMail
        {
            get { int n = 0; foreach (MailRec m in Mails) if (m.State != 3) n++; return n; }
        }
    }
}
