// Stand-in for the game's own server: the challenge mode. A round is played on one of the
// spec_stage_challenge.json stages the client picks for it (ChallengeRoundSetting: Idx =
// mode×10000 + round×100 + 1..3); a run has as many rounds as the stages have round numbers.
// Prices are the rows of spec_challenge_price.json by position, as
// MNUserData.GetChallengePriceData reads them (0-7 entry fee by mode and payment, 8 bonus card,
// 9 card refresh, 10 goblin shop refresh, 11-14 goblin shop prices by rank). The reward of an ended run is the box of its last cleared round, as
// PopupChallengeReward shows them: 80-89 for normal, 90-99 for hard.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        private const long ChallengeCycle = 3 * 86400L;

        private void RegisterChallenge()
        {
            On("challenge_info", c => c.Result = ChallengeInfoJson(c));
            On("challenge_enter", ChallengeEnter);
            On("challenge_round_start", ChallengeRoundStart);
            On("challenge_round_end", c => ChallengeRoundEnd(c, c.IntList("stage_result")));
            On("challenge_round_exit", c => ChallengeRoundEnd(c, new List<int> { 0, 0, 0 }));
            On("challenge_result", ChallengeResult);
            On("challenge_result_reward", ChallengeResultReward);
            On("challenge_make_payment", ChallengeMakePayment);
            On("challenge_buy_payment", ChallengeBuyPayment);
            On("challenge_set_card_cache", ChallengeSetCardCache);
            On("challenge_set_deck", ChallengeSetDeck);
            On("challenge_rank_hof", ChallengeRankHof);
        }

        private static int DayKey(long now) { return (int)(now / 86400); }
        private static int ChallengeExpire(long now) { return (int)(ChallengeCycle - (now % ChallengeCycle)); }

        /// <summary>cl_badge: 1 while today's free entry is unused and no run is open.</summary>
        private int ChallengeBadge(Account a)
        {
            return a.Challenge.State == 0 && a.Challenge.FreeDateKey != DayKey(Clock()) ? 1 : 0;
        }

        private JObject ChallengePrice(int row)
        {
            JArray rows = Specs.Rows("spec_challenge_price");
            if (row < 0 || row >= rows.Count) throw new GameError(10001, "no challenge price row " + row);
            return (JObject)rows[row];
        }

        private JObject ChallengeStateJson(Account a)
        {
            ChallengeRec ch = a.Challenge;
            EnsureRounds(ch);
            return new JObject
            {
                ["state"] = ch.State, ["state_result"] = ch.StateResult, ["heart"] = ch.Heart, ["heart_max"] = ch.HeartMax,
                ["mode"] = ch.Mode, ["round"] = ch.Round, ["round_next"] = ch.RoundNext,
                ["round_last_idx"] = ch.Rounds.Count, ["total_clear_time"] = ch.TotalClearTime, ["score"] = ch.Score,
                ["rwd_idx"] = ch.RwdIdx, ["card_refresh"] = ch.CardRefresh, ["shop_refresh"] = ch.ShopRefresh,
                ["free_date_key"] = ch.FreeDateKey == DayKey(Clock()) ? ch.FreeDateKey : 0, ["start_time"] = (int)ch.StartTime, ["end_time"] = (int)ch.EndTime,
            };
        }

        private static JObject RoundJson(ChallengeRound r)
        {
            JObject j = new JObject { ["round"] = r.Round, ["round_idx"] = r.RoundIdx, ["clear"] = r.Clear, ["clear_time"] = r.ClearTime };
            for (int i = 0; i < 5; i++) { j["slot_" + (i + 1)] = r.Slots[i]; j["slot_" + (i + 1) + "_lv"] = r.SlotLv[i]; }
            j["skill_idx"] = r.SkillIdx;
            j["general_idx"] = r.GeneralIdx;
            j["general_lv"] = r.GeneralLv;
            return j;
        }

        private JObject CacheJson(ChallengeRec ch)
        {
            CardCacheRec k = ch.CacheCard;
            if (k == null) return null;
            JObject j = new JObject { ["save"] = 1, ["round"] = k.Round, ["deco_num"] = k.DecoNum, ["card_4_bn"] = k.Card4Bn, ["card_5_bn"] = k.Card5Bn };
            for (int i = 0; i < 5; i++) { j["card_" + (i + 1)] = k.Cards[i]; j["card_" + (i + 1) + "_lv"] = k.CardLv[i]; }
            return j;
        }

        /// <summary>The goblin shop's offers; Unlock and ExistCard: the player owns the card (UIGoblinShopCell shows it owned).</summary>
        private JArray ShopJson(Account a)
        {
            return new JArray(a.Challenge.Shop.Select(o => new JObject
            {
                ["Unlock"] = a.Cards.ContainsKey(o.ItemIdx) ? 1 : 0, ["NewCard"] = a.Cards.ContainsKey(o.ItemIdx) ? 0 : 1,
                ["ExistCard"] = a.Cards.ContainsKey(o.ItemIdx) ? 1 : 0, ["ItemIdx"] = o.ItemIdx, ["Rank"] = o.Rank,
                ["ItemCnt"] = o.Bought == 1 ? 0 : o.ItemCnt, ["PriceType"] = o.PriceType, ["Price"] = o.Price,
            }));
        }

        private JObject ChallengeInfoJson(Ctx c)
        {
            Account a = c.Acc;
            ChallengeRec ch = a.Challenge;
            JObject r = new JObject
            {
                ["PriceType"] = ch.FreeDateKey != DayKey(c.Now) ? 0 : 1,
                ["cl_expire_time"] = ChallengeExpire(c.Now),
                ["challenge_info"] = ChallengeStateJson(a),
                ["challenge_stage"] = new JArray(ch.Rounds.Select(RoundJson)),
            };
            JObject cache = CacheJson(ch);
            if (cache != null) r["challenge_cache_card"] = cache;
            return r;
        }

        /// <summary>The rounds of a run, one a round number of the spec_stage_challenge stages, none played yet.</summary>
        private void EnsureRounds(ChallengeRec ch)
        {
            int rounds = Specs.Rows("spec_stage_challenge").Select(r => (int)r["Idx"] / 100 % 100).Distinct().Count();
            for (int n = ch.Rounds.Count; n < rounds; n++)
                ch.Rounds.Add(new ChallengeRound { Round = n + 1 });
        }

        /// <summary>
        /// PriceType 0: today's free entry; 1 gold / 2 jewel: the entry row of the mode
        /// ((Mode-1)×2 + PriceType-1); 3: after an ad, free. Opens a run at round 1; its time starts
        /// once its first deck is whole (challenge_set_deck).
        /// </summary>
        private void ChallengeEnter(Ctx c)
        {
            Account a = c.Acc;
            ChallengeRec ch = a.Challenge;
            int mode = c.Int("Mode"), pay = c.Int("PriceType");
            if (ch.State != 0) throw new GameError(10001, "a challenge run is open");
            if (mode < 1 || mode > 4) throw new GameError(10001, "mode " + mode);
            if (a.Level < Specs.OptionInt(mode == 1 ? "ChallengeOpenLv" : "ChallengeHardOpenLv")) throw new GameError(10001, "level too low");
            if (pay == 0)
            {
                if (ch.FreeDateKey == DayKey(c.Now)) throw new GameError(10001, "free entry used today");
                ch.FreeDateKey = DayKey(c.Now);
            }
            else if (pay == 1 || pay == 2)
            {
                JObject row = ChallengePrice((mode - 1) * 2 + pay - 1);
                Pay(c, (int)row["PriceType"], (int)row["Price"]);
            }
            else if (pay != 3) throw new GameError(10001, "price type " + pay);

            int free = ch.FreeDateKey;
            a.Challenge = ch = new ChallengeRec
            {
                State = 1, Mode = mode, HeartMax = Specs.OptionInt("ChallengeHeartMax"), FreeDateKey = free, PriceType = pay,
            };
            ch.Heart = ch.HeartMax;
            EnsureRounds(ch);
            RollGoblinShop(ch);
            c.Result = ChallengeInfoJson(c);
        }

        private void RollGoblinShop(ChallengeRec ch)
        {
            ch.Shop.Clear();
            for (int rank = 1; rank <= 4; rank++)
            {
                JObject price = ChallengePrice(10 + rank);
                ch.Shop.Add(new ShopOffer
                {
                    ItemIdx = RandomCardOfRank(rank, rank), Rank = rank, ItemCnt = (int)price["LCPrice"],
                    PriceType = (int)price["PriceType"], Price = (int)price["Price"], Unlock = rank <= 2 ? 1 : 0,
                });
            }
        }

        /// <summary>The round to play next, while a run is open.</summary>
        private ChallengeRound CurrentRound(ChallengeRec ch)
        {
            if (ch.State != 1) throw new GameError(10001, "no challenge run");
            return ch.Rounds[ch.RoundNext - 1];
        }

        /// <summary>The next round, on a stage of its mode and round, with a deck set for it.</summary>
        private void ChallengeRoundStart(Ctx c)
        {
            ChallengeRec ch = c.Acc.Challenge;
            ChallengeRound r = CurrentRound(ch);
            int stage = c.Int("round_idx");
            if (c.Int("round") != ch.RoundNext || stage / 100 != ch.Mode * 100 + ch.RoundNext || Specs.Row("spec_stage_challenge", "Idx", stage) == null)
                throw new GameError(10001, "not the next round's stage: " + c.Int("round") + "/" + stage);
            if (r.GeneralIdx == 0) throw new GameError(10001, "no deck for round " + r.Round);
            r.RoundIdx = stage;
            ch.Playing = r.Round;
            c.Result = RoundJson(r);
        }

        /// <summary>
        /// Ends the round started (stage_result: won "1" or not, the base's half hp, the seconds it
        /// took). A won round is cleared (clear 2) and the next comes, with new goblin shop offers;
        /// a lost one (clear 1) costs a heart and is played again. The run ends after the last round
        /// or the last heart.
        /// </summary>
        private void ChallengeRoundEnd(Ctx c, List<int> res)
        {
            Account a = c.Acc;
            ChallengeRec ch = a.Challenge;
            if (ch.State != 1 || ch.Playing == 0) throw new GameError(10001, "no challenge round started");
            ChallengeRound r = ch.Rounds[ch.Playing - 1];
            ch.Round = ch.Playing;
            ch.Playing = 0;
            while (res.Count < 3) res.Add(0);
            if (res[0] == 1)
            {
                r.Clear = 2;
                r.ClearTime = Math.Max(0, res[2]);
                ch.TotalClearTime += r.ClearTime;
                ch.Score += 100 * ch.Mode + Math.Max(0, res[2]);
                ch.Win++;
                if (r.Round >= ch.Rounds.Count) { ch.State = 2; ch.StateResult = 1; }
                else { ch.RoundNext = r.Round + 1; RollGoblinShop(ch); }
            }
            else
            {
                if (r.Clear == 0) r.Clear = 1;
                ch.Lose++;
                ch.Heart = Math.Max(0, ch.Heart - 1);
                if (ch.Heart == 0) { ch.State = 2; ch.StateResult = 2; }
            }
            c.Result = new JObject
            {
                ["stage_result"] = new JArray(res.Take(3).Select(x => x.ToString())),
                ["challenge_info"] = ChallengeStateJson(a),
                ["cl_expire_time"] = ChallengeExpire(c.Now),
                ["challenge_stage"] = RoundJson(r),
                ["shop_info"] = ShopJson(a),
            };
        }

        /// <summary>
        /// Ends the run (an open run is given up: state_result 3) and answers its result: the rank
        /// of its score among the best runs of its mode and the reward box of its last cleared
        /// round, taken with challenge_result_reward.
        /// </summary>
        private void ChallengeResult(Ctx c)
        {
            Account a = c.Acc;
            ChallengeRec ch = a.Challenge;
            if (ch.State == 0) throw new GameError(10001, "no challenge run");
            int cleared = ch.Rounds.Count(r => r.Clear == 2);
            if (ch.State == 1)
            {
                ch.State = 2;
                ch.StateResult = 3;
                ch.Playing = 0;
            }
            ch.RwdIdx = cleared > 0 ? (ch.Mode == 2 ? 90 : 80) + cleared - 1 : 0;
            if (ch.Score > Best(a, ch.Mode)) a.ChallengeBest[ch.Mode] = ch;
            JObject r = ChallengeInfoJson(c);
            r["rwd_idx"] = ch.RwdIdx;
            r["rank_info"] = new JObject
            {
                ["mode"] = ch.Mode, ["round"] = cleared, ["score"] = ch.Score, ["win"] = ch.Win, ["lose"] = ch.Lose,
                ["total_clear_time"] = ch.TotalClearTime,
                ["rank"] = ch.Score > 0 ? 1 + _accounts.Values.Count(x => x != a && Best(x, ch.Mode) > ch.Score) : 0,
            };
            c.Result = r;
        }

        /// <summary>Opens the ended run's reward box (none when no round was cleared) and closes the run.</summary>
        private void ChallengeResultReward(Ctx c)
        {
            ChallengeRec ch = c.Acc.Challenge;
            if (ch.State != 2) throw new GameError(10001, "no ended challenge run");
            JObject addCard = NewAddCard();
            if (ch.RwdIdx > 0) OpenBox(c, ch.RwdIdx, addCard);
            c.Acc.Challenge = new ChallengeRec { FreeDateKey = ch.FreeDateKey, HeartMax = ch.HeartMax, Mode = ch.Mode };
            c.Result = new JObject { ["rwd_idx"] = ch.RwdIdx, ["add_card"] = addCard };
        }

        /// <summary>UType 5: bonus card (price row 8); 6: card refresh (row 9, ChallCardRefreshMaxCnt); 7: goblin shop refresh (row 10, ChallGShopRefreshMaxCnt).</summary>
        private void ChallengeMakePayment(Ctx c)
        {
            ChallengeRec ch = c.Acc.Challenge;
            CurrentRound(ch);
            int type = c.Int("UType");
            if (type < 5 || type > 7) throw new GameError(10001, "UType " + type);
            if (type == 6 && ch.CardRefresh >= Specs.OptionInt("ChallCardRefreshMaxCnt")) throw new GameError(10001, "no card refresh left");
            if (type == 7 && ch.ShopRefresh >= Specs.OptionInt("ChallGShopRefreshMaxCnt")) throw new GameError(10001, "no shop refresh left");
            JObject row = ChallengePrice(type + 3);
            Pay(c, (int)row["PriceType"], (int)row["Price"]);
            if (type == 6) ch.CardRefresh++;
            if (type == 7) { ch.ShopRefresh++; RollGoblinShop(ch); }
            c.Result = new JObject { ["challenge_info"] = ChallengeStateJson(c.Acc), ["shop_info"] = ShopJson(c.Acc) };
        }

        /// <summary>Buys a goblin shop offer: its price, then ItemCnt pieces of the card.</summary>
        private void ChallengeBuyPayment(Ctx c)
        {
            ChallengeRec ch = c.Acc.Challenge;
            CurrentRound(ch);
            ShopOffer o = ch.Shop.FirstOrDefault(x => x.ItemIdx == c.Int("ItemIdx") && x.Rank == c.Int("Rank"));
            if (o == null || o.Bought == 1) throw new GameError(10001, "no such offer");
            Pay(c, o.PriceType, o.Price);
            o.Bought = 1;
            JObject addCard = NewAddCard();
            GiveCard(c, o.ItemIdx, o.ItemCnt, addCard);
            c.Result = new JObject { ["add_card"] = addCard };
        }

        private void ChallengeSetCardCache(Ctx c)
        {
            ChallengeRec ch = c.Acc.Challenge;
            CurrentRound(ch);
            CardCacheRec k = new CardCacheRec { Round = c.Int("round"), DecoNum = c.Int("deco_num"), Card4Bn = c.Int("card_4_bn"), Card5Bn = c.Int("card_5_bn") };
            for (int i = 0; i < 5; i++) { k.Cards[i] = c.Int("card_" + (i + 1)); k.CardLv[i] = c.Int("card_" + (i + 1) + "_lv"); }
            ch.CacheCard = k;
            c.Result = new JObject { ["round"] = k.Round };
        }

        private void ChallengeSetDeck(Ctx c)
        {
            ChallengeRec ch = c.Acc.Challenge;
            int round = c.Int("round");
            if (round < 1 || round > ch.Rounds.Count || ch.State != 1) throw new GameError(10001, "round " + round);
            ChallengeRound r = ch.Rounds[round - 1];
            for (int i = 0; i < 5; i++) { r.Slots[i] = c.Int("slot_" + (i + 1)); r.SlotLv[i] = c.Int("slot_" + (i + 1) + "_lv"); }
            r.SkillIdx = c.Int("skill_idx");
            r.GeneralIdx = c.Int("general_idx");
            r.GeneralLv = c.Int("general_lv");
            // deco_num: the cards of the deck in round 1; the run's time starts with its sixth.
            if (ch.StartTime == 0 && round == 1 && c.Int("deco_num") >= 6)
            {
                ch.StartTime = c.Now;
                ch.EndTime = c.Now + ChallengeExpire(c.Now);
            }
            c.Result = new JObject { ["start_time"] = (int)ch.StartTime, ["cl_expire_time"] = ChallengeExpire(c.Now) };
        }

        private static int Best(Account a, int mode)
        {
            ChallengeRec best;
            return a.ChallengeBest.TryGetValue(mode, out best) ? best.Score : 0;
        }

        /// <summary>Best run scores of the mode: the asker's place and the top 50.</summary>
        private void ChallengeRankHof(Ctx c)
        {
            int mode = c.Int("Mode");
            List<Account> list = _accounts.Values.Where(x => Best(x, mode) > 0).OrderByDescending(x => Best(x, mode)).ThenBy(x => x.CaUid).ToList();
            Func<Account, int, JObject> row = (x, rank) =>
            {
                ChallengeRec b;
                if (!x.ChallengeBest.TryGetValue(mode, out b)) b = new ChallengeRec { Round = 0 };
                return new JObject
                {
                    ["ca_uid"] = x.CaUid, ["nickname"] = x.Nickname, ["profile_img"] = x.ProfileImg, ["rank"] = rank,
                    ["score"] = b.Score.ToString(), ["round"] = b.Rounds.Count(r => r.Clear == 2), ["win"] = b.Win, ["lose"] = b.Lose,
                    ["total_clear_time"] = b.TotalClearTime,
                };
            };
            int mine = list.IndexOf(c.Acc);
            c.Result = new JObject
            {
                ["my_rank"] = row(c.Acc, mine < 0 ? 0 : mine + 1),
                ["top_rank"] = new JArray(list.Take(50).Select((x, i) => row(x, i + 1))),
            };
        }
    }
}
