// Stand-in for the game's own server: the commands. Each request is answered from the request,
// the spec tables and the account's state, one request at a time (a lock holds the rest back).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>A refused request: the reply carries this error_code (MNNetwork.CallBack_Result).</summary>
    public class GameError : Exception
    {
        public readonly int Code;
        public GameError(int code, string why) : base(why) { Code = code; }
    }

    /// <summary>One request being answered.</summary>
    public class Ctx
    {
        public JObject P;
        public Account Acc;
        public long Now;
        public JObject Goods = new JObject();
        public JToken Result;
        public JObject Extra = new JObject();

        public int Int(string k, int def = 0)
        {
            JToken t = P[k];
            if (t == null || t.Type == JTokenType.Null) return def;
            if (t.Type == JTokenType.Integer) return (int)t;
            if (t.Type == JTokenType.Float) return (int)(double)t;
            if (t.Type == JTokenType.Boolean) return (bool)t ? 1 : 0;
            double d;
            if (double.TryParse((string)t, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
            return def;
        }

        public string Str(string k, string def = null)
        {
            JToken t = P[k];
            if (t == null || t.Type == JTokenType.Null) return def;
            return t.Type == JTokenType.String ? (string)t : t.ToString(Newtonsoft.Json.Formatting.None);
        }

        public List<int> IntList(string k)
        {
            List<int> list = new List<int>();
            JArray a = P[k] as JArray;
            if (a == null) return list;
            foreach (JToken t in a)
            {
                double d;
                if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) list.Add((int)(double)t);
                else if (double.TryParse((string)t, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) list.Add((int)d);
                else list.Add(0);
            }
            return list;
        }

        /// <summary>Adds to an int field of common_goods (add_*/use_* deltas).</summary>
        public void Delta(string field, int n)
        {
            JToken t = Goods[field];
            Goods[field] = (t == null ? 0 : (int)t) + n;
        }
    }

    public partial class Game
    {
        private readonly object _lock = new object();
        private readonly Dictionary<int, Account> _accounts = new Dictionary<int, Account>();
        private readonly Dictionary<string, Action<Ctx>> _handlers = new Dictionary<string, Action<Ctx>>();
        private readonly Random _rand;
        private int _nextCaUid = 100001;

        public readonly Specs Specs;
        /// <summary>The server's clock (unix seconds); tests may replace it.</summary>
        public Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public Game(Specs specs, int seed = 0)
        {
            Specs = specs;
            _rand = seed == 0 ? new Random() : new Random(seed);
            RegisterBoot();
            RegisterUser();
            RegisterStage();
            RegisterCards();
            RegisterShop();
            RegisterDispatch();
            RegisterAttributes();
            RegisterArena();
            RegisterChallenge();
        }

        /// <summary>The account with this ca_uid, or null. For tests that look at the state.</summary>
        public Account GetAccount(int caUid)
        {
            lock (_lock) { Account a; return _accounts.TryGetValue(caUid, out a) ? a : null; }
        }

        private void On(string cmd, Action<Ctx> handler) { _handlers[cmd] = handler; }

        /// <summary>Answers one command with the reply envelope the client parses.</summary>
        public JObject Handle(string cmd, JObject prms)
        {
            lock (_lock)
            {
                Ctx c = new Ctx { P = prms, Now = Clock() };
                int error = 0;
                try
                {
                    Action<Ctx> h;
                    if (cmd == null || !_handlers.TryGetValue(cmd, out h))
                        throw new GameError(10001, "unknown cmd " + cmd);
                    // The plain spec tables are the same for every player: asked without an
                    // account (the map tool's TEST_MODE fetch), they are served without one.
                    bool openTable = c.Int("ca_uid") == 0 && Array.IndexOf(PlainTables, cmd) >= 0;
                    if (cmd != "check_version" && cmd != "check_auth" && cmd != "test_data_initialize" && !openTable)
                    {
                        c.Acc = Authenticate(c);
                        DailyReset(c.Acc, c.Now);
                    }
                    h(c);
                }
                catch (GameError e)
                {
                    error = e.Code;
                    Console.WriteLine("[game server] " + cmd + " refused " + e.Code + ": " + e.Message);
                }
                return Envelope(c, error);
            }
        }

        private JObject Envelope(Ctx c, int error)
        {
            JObject env = new JObject();
            env["success"] = error == 0;
            env["error_code"] = error;
            env["utc_time"] = (int)c.Now;
            env["expire_time"] = SecondsToDayEnd(c.Now);
            env["msg_count"] = c.Acc == null ? 0 : c.Acc.UnreadMail;
            env["cl_badge"] = c.Acc == null ? 0 : ChallengeBadge(c.Acc);
            // 1 while the server is down for maintenance (data/versions.json): the client shows the
            // maintenance alert after applying the reply.
            env["state"] = (int)Specs.Versions["state"];
            if (error == 0)
            {
                env["common_goods"] = c.Goods;
                if (c.Result != null) env["result"] = c.Result;
                foreach (JProperty p in c.Extra.Properties()) env[p.Name] = p.Value;
            }
            return env;
        }

        private Account Authenticate(Ctx c)
        {
            int caUid = c.Int("ca_uid");
            Account acc;
            if (!_accounts.TryGetValue(caUid, out acc))
                throw new GameError(20201, "no account " + caUid);
            if (c.Str("token_key") != acc.TokenKey)
                throw new GameError(20202, "bad token for " + caUid);
            if (acc.Blocked) throw new GameError(10050, "account " + caUid + " is blocked");
            return acc;
        }

        // ---------------------------------------------------------------- time
        public static int SecondsToDayEnd(long now) { return (int)(86400 - (now % 86400)); }
        public static string Day(long now) { return DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
        public static string DateTime(long now) { return DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        /// <summary>Once a day (UTC): the daily bonus moves on past a taken day, play-time rewards and daily shop counts start over.</summary>
        private void DailyReset(Account a, long now)
        {
            string today = Day(now);
            if (a.LastResetDay == today) return;
            a.LastResetDay = today;
            if (a.DailyState == 1)
            {
                int maxDay = Specs.Rows("spec_daily_bonus").Max(r => (int)r["Day"]);
                a.DailyDay = a.DailyDay % maxDay + 1;
            }
            a.DailyState = 0;
            a.AccessIdx = 1;
            a.AccessState = 0;
            a.ShopBuys.Clear();
            a.AirshipRefreshCount = 0;
            a.AirshipAdCnt = 0;
            a.QuestCnt.Clear();
            a.QuestDone.Clear();
            a.AirshipFuel = 0;
        }

        // ---------------------------------------------------------------- energy
        private int EnergyTerm { get { return Specs.OptionInt("DefaultEnergyTerm"); } }

        /// <summary>Adds the energy regained since the last tick (1 per DefaultEnergyTerm seconds, up to max).</summary>
        private int RegenEnergy(Account a, long now)
        {
            int term = EnergyTerm;
            if (a.Energy >= a.MaxEnergy) { a.EnergyTick = now; return 0; }
            long n = (now - a.EnergyTick) / term;
            if (n <= 0) return 0;
            int add = (int)Math.Min(n, a.MaxEnergy - a.Energy);
            a.Energy += add;
            a.EnergyTick += n * term;
            if (a.Energy >= a.MaxEnergy) a.EnergyTick = now;
            return add;
        }

        /// <summary>Seconds left until the next +1 energy (energy_process_time).</summary>
        private int EnergyProcessTime(Account a, long now)
        {
            int term = EnergyTerm;
            if (a.Energy >= a.MaxEnergy) return term;
            return (int)Math.Max(0, term - (now - a.EnergyTick));
        }

        private void PutEnergy(Ctx c)
        {
            c.Goods["energy"] = c.Acc.Energy;
            c.Goods["energy_process_time"] = EnergyProcessTime(c.Acc, c.Now);
        }

        // ---------------------------------------------------------------- goods
        private void PutTotals(Ctx c)
        {
            Account a = c.Acc;
            c.Goods["gold"] = a.Gold;
            c.Goods["jewel"] = a.Jewel;
            c.Goods["energy"] = a.Energy;
            c.Goods["energy_process_time"] = EnergyProcessTime(a, c.Now);
            c.Goods["w_stone"] = a.WStone;
            c.Goods["sw_stone"] = a.SwStone;
            c.Goods["w_stone_double"] = a.WStoneDouble;
            c.Goods["arena_ticket"] = a.ArenaTicket;
        }

        /// <summary>
        /// Takes a price in PriceType (1 gold, 2 jewel): 10502 / 10501 when short, nothing taken.
        /// </summary>
        private void Pay(Ctx c, int priceType, int price)
        {
            Account a = c.Acc;
            if (price <= 0) return;
            if (priceType == 1)
            {
                if (a.Gold < price) throw new GameError(10502, "gold " + a.Gold + " < " + price);
                a.Gold -= price;
                c.Delta("use_gold", price);
                c.Goods["gold"] = a.Gold;
            }
            else if (priceType == 2)
            {
                if (a.Jewel < price) throw new GameError(10501, "jewel " + a.Jewel + " < " + price);
                a.Jewel -= price;
                c.Delta("use_jewel", price);
                c.Goods["jewel"] = a.Jewel;
            }
            else throw new GameError(10001, "price type " + priceType + " is not paid here");
        }

        private static JObject NewAddCard()
        {
            return new JObject { ["new_card"] = new JArray(), ["exist_card"] = new JArray(), ["currency_convert"] = new JArray() };
        }

        /// <summary>
        /// Gives one item by eGoodsType (Define.cs): 1 gold, 2 jewel, 3 energy, 4 card pieces,
        /// 5 box roll, 6 stone doubler, 7 w_stone, 8 sw_stone, 10 exp, 11-14 a random card of rank
        /// 1-4, 15 arena ticket. Goods go into common_goods, cards into addCard.
        /// </summary>
        private void Grant(Ctx c, int itemType, int idx, int cnt, JObject addCard)
        {
            Account a = c.Acc;
            if (cnt <= 0) return;
            switch (itemType)
            {
                case 1: a.Gold += cnt; c.Delta("add_gold", cnt); c.Goods["gold"] = a.Gold; break;
                case 2: a.Jewel += cnt; c.Delta("add_jewel", cnt); c.Goods["jewel"] = a.Jewel; break;
                case 3:
                    a.Energy += cnt; c.Delta("add_energy", cnt); PutEnergy(c); break;
                case 4: GiveCard(c, idx, cnt, addCard); break;
                case 5: OpenBox(c, idx, addCard); break;
                case 6: a.WStoneDouble += cnt; c.Delta("add_w_stone_double", cnt); c.Goods["w_stone_double"] = a.WStoneDouble; break;
                case 7: a.WStone += cnt; c.Delta("add_w_stone", cnt); c.Goods["w_stone"] = a.WStone; break;
                case 8: a.SwStone += cnt; c.Delta("add_sw_stone", cnt); c.Goods["sw_stone"] = a.SwStone; break;
                case 10: AddExp(c, cnt); break;
                case 11: case 12: case 13: case 14:
                    GiveCard(c, RandomCardOfRank(itemType - 10, itemType - 10), cnt, addCard); break;
                case 15: a.ArenaTicket += cnt; c.Delta("add_arena_ticket", cnt); c.Goods["arena_ticket"] = a.ArenaTicket; break;
                default: throw new GameError(10001, "unknown item type " + itemType);
            }
        }

        /// <summary>
        /// A random unit card (spec Type 1, eUnitType.Unit) with Rank in [min,max] and OpenLv > 0.
        /// Drawn for an account in the tutorial (tutorial_step 6 or below), only a card its level has
        /// opened and none of its decks holds, as the deck guide levels the card and adds it
        /// (PopupCardInfo shows neither for a locked card, nor Add for one in a deck); 0 if none is.
        /// </summary>
        private int RandomCardOfRank(int min, int max, Account tutorial = null)
        {
            List<int> pool = Specs.Rows("spec_card").OfType<JObject>()
                .Where(r => (int)r["Type"] == 1 && (int)r["Rank"] >= min && (int)r["Rank"] <= max && (int)r["OpenLv"] > 0)
                .Select(r => (int)r["Idx"]).ToList();
            if (pool.Count == 0) throw new GameError(10001, "no card of rank " + min + "-" + max);
            if (tutorial != null)
            {
                pool = pool.Where(i => (int)Specs.Card(i)["OpenLv"] <= tutorial.Level
                    && !tutorial.Decks.Any(d => d.GeneralIdx == i || d.Slots.Contains(i))).ToList();
                if (pool.Count == 0) return 0;
            }
            return pool[_rand.Next(pool.Count)];
        }

        /// <summary>
        /// Gives pieces of a card. A card not owned yet is made at level 1 from the first piece.
        /// Pieces of a card at MaxCardLevel turn into gold (currency_convert).
        /// </summary>
        private void GiveCard(Ctx c, int idx, int cnt, JObject addCard)
        {
            Account a = c.Acc;
            if (Specs.Card(idx) == null) throw new GameError(10001, "no card " + idx);
            CardRec card;
            bool isNew = !a.Cards.TryGetValue(idx, out card);
            if (isNew)
            {
                card = new CardRec { Idx = idx, Level = 1, Piece = cnt - 1, Count = cnt, RegDate = DateTime(c.Now) };
                a.Cards[idx] = card;
            }
            else if (card.Level >= Specs.OptionInt("MaxCardLevel"))
            {
                int gold = cnt * Specs.OptionInt("CardPieceGold");
                a.Gold += gold;
                c.Delta("add_gold", gold);
                c.Goods["gold"] = a.Gold;
                ((JArray)addCard["currency_convert"]).Add(new JObject { ["idx"] = idx, ["piece"] = cnt, ["currency_type"] = 1, ["currency_cnt"] = gold });
                return;
            }
            else
            {
                card.Piece += cnt;
                card.Count += cnt;
            }
            JObject json = CardJson(a, card);
            json["add_piece"] = cnt;
            JArray list = (JArray)addCard[isNew ? "new_card" : "exist_card"];
            list.Add(json);
        }

        /// <summary>A card as UserCardData / PacketDataUserCardDataItem.</summary>
        private JObject CardJson(Account a, CardRec card)
        {
            JObject spec = Specs.Card(card.Idx);
            return new JObject
            {
                ["mid"] = card.Idx,
                ["ca_uid"] = a.CaUid,
                ["Idx"] = card.Idx,
                ["type"] = (int)spec["Type"],
                ["race"] = (int)spec["Race"],
                ["rank"] = (int)spec["Rank"],
                ["level"] = card.Level,
                ["piece"] = card.Piece,
                ["count"] = card.Count,
                ["add_piece"] = 0,
                ["use_piece"] = 0,
                ["point"] = card.Point,
                ["point_use"] = card.PointUse,
                ["ability_lv1"] = card.Ability1,
                ["ability_lv2"] = card.Ability2,
                ["reg_date"] = card.RegDate,
            };
        }

        private JObject EmptyCardJson()
        {
            return new JObject { ["Idx"] = 0, ["level"] = 0, ["piece"] = 0 };
        }

        /// <summary>
        /// Rolls a reward box of spec_reward_box: each row with Rate 10000 always drops, others
        /// drop with Rate/10000; the count is in [Min,Max]. A card row with ItemIdx 0 picks a
        /// random card of a rank in [TierMin,TierMax] (in the tutorial, none if no card fits: see
        /// RandomCardOfRank).
        /// </summary>
        private void OpenBox(Ctx c, int boxIdx, JObject addCard)
        {
            List<JObject> rows = Specs.Rows("spec_reward_box").OfType<JObject>().Where(r => (int)r["BoxIdx"] == boxIdx).ToList();
            if (rows.Count == 0) throw new GameError(10001, "no box " + boxIdx);
            foreach (JObject r in rows)
            {
                int rate = (int)r["Rate"];
                if (rate < 10000 && _rand.Next(10000) >= rate) continue;
                int cnt = _rand.Next((int)r["Min"], (int)r["Max"] + 1);
                int type = (int)r["ItemType"];
                int idx = (int)r["ItemIdx"];
                if (type == 4 && idx == 0)
                {
                    idx = RandomCardOfRank((int)r["TierMin"], (int)r["TierMax"], c.Acc.TutorialStep <= 6 ? c.Acc : null);
                    if (idx == 0) continue;
                }
                Grant(c, type, idx, cnt, addCard);
            }
        }

        // ---------------------------------------------------------------- level
        /// <summary>
        /// Adds exp and levels up by spec_level (exp is the running total; EndExp ends a level).
        /// Each new level gives its JRwd jewels and a full bar of its MaxEnergy.
        /// </summary>
        private JObject AddExp(Ctx c, int add)
        {
            Account a = c.Acc;
            a.Exp += add;
            bool up = false;
            int jewels = 0, energy = 0;
            while (a.Level < Specs.MaxLevel && a.Exp >= (int)Specs.Level(a.Level)["EndExp"])
            {
                a.Level++;
                up = true;
                JObject row = Specs.Level(a.Level);
                jewels += (int)row["JRwd"];
                a.MaxEnergy = (int)row["MaxEnergy"];
                energy += a.MaxEnergy;
            }
            if (jewels > 0) Grant(c, 2, 0, jewels, null);
            if (energy > 0) { a.Energy += energy; c.Delta("add_energy", energy); PutEnergy(c); }
            return new JObject
            {
                ["level_up"] = up ? "Y" : "N",
                ["level"] = a.Level,
                ["exp"] = a.Exp,
                ["add_exp"] = add,
                ["add_gold"] = 0,
                ["add_jewel"] = jewels,
                ["add_energy"] = energy,
                ["rwd_energy"] = energy,
                ["max_energy"] = a.MaxEnergy,
            };
        }

        // ---------------------------------------------------------------- mail
        private void SendMail(Account a, long now, int type, int idx, int cnt, string form, int days)
        {
            a.Mails.Add(new MailRec
            {
                Mid = a.NextMid++, Type = type, Idx = idx, Cnt = cnt, Form = form,
                RegDate = DateTime(now), LimitDate = DateTime(now + days * 86400L),
            });
        }
    }
}
