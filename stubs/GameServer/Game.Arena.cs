// Stand-in for the game's own server: the asynchronous arena (spec_pve_tier, spec_pve_reward).
// Seasons are weeks (UTC, from Monday); arena tickets come back at the daily reset (UTC midnight,
// the expire_time the client's ArenaTicketTimer counts down): ArenaCostCnt a day.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        private const long Week = 7 * 86400L;
        private const long MondayOffset = 4 * 86400L;   // 1970-01-01 was a Thursday

        private void RegisterArena()
        {
            On("pve_user_info", c => { ArenaTick(c); c.Result = ArenaJson(c, null); });
            On("pve_rank_hof", c => c.Result = new JObject { ["hof_rank"] = Ranking(null), ["master_rank"] = new JArray() });
            On("pve_rank_master", c => c.Result = new JObject { ["master_rank"] = Ranking(MaxTier), ["hof_rank"] = new JArray() });
            On("pve_start", PveStart);
            On("pve_end", PveEnd);
            On("pve_season_reward", PveSeasonReward);
        }

        private int MaxTier { get { return Specs.Rows("spec_pve_tier").Max(r => (int)r["Tier"]); } }
        private static int SeasonOf(long now) { return (int)((now - MondayOffset) / Week); }
        private static int SecondsToSeasonEnd(long now) { return (int)(Week - ((now - MondayOffset) % Week)); }

        private int TierOf(int score)
        {
            foreach (JObject r in Specs.Rows("spec_pve_tier"))
                if (score >= int.Parse((string)r["MinScore"]) && score <= int.Parse((string)r["MaxScore"])) return (int)r["Tier"];
            return score < 0 ? 1 : MaxTier;
        }

        /// <summary>
        /// Tickets given back, ArenaCostCnt for each daily reset passed since the last look, up to
        /// ArenaMaxTicket; and the end of a season: its reward is set aside for pve_season_reward.
        /// </summary>
        private void ArenaTick(Ctx c)
        {
            Account a = c.Acc;
            int max = Specs.OptionInt("ArenaMaxTicket");
            long resets = c.Now / 86400 - a.ArenaTicketTick / 86400;
            if (resets > 0)
            {
                a.ArenaTicketTick = c.Now;
                if (a.ArenaTicket < max)
                {
                    a.ArenaTicket = (int)Math.Min(max, a.ArenaTicket + resets * Specs.OptionInt("ArenaCostCnt"));
                    c.Goods["arena_ticket"] = a.ArenaTicket;
                }
            }

            int season = SeasonOf(c.Now);
            if (a.ArenaSeason == 0) a.ArenaSeason = season;
            if (a.ArenaSeason < season)
            {
                int rank = RankOf(a);
                JObject rwd = Specs.Rows("spec_pve_reward").OfType<JObject>().FirstOrDefault(r =>
                    int.Parse((string)r["Tier"]) == a.ArenaTier && rank >= int.Parse((string)r["StartRank"]) && rank <= int.Parse((string)r["EndRank"]));
                if (rwd != null && a.SeasonWin + a.SeasonLose > 0)
                {
                    a.SeasonRwdState = 1;
                    a.SeasonRwdTier = a.ArenaTier;
                    a.SeasonRwdRank = rank;
                    a.SeasonRwdType = int.Parse((string)rwd["RwdType"]);
                    a.SeasonRwdCount = (int)rwd["RwdCnt"];
                }
                a.ArenaSeason = season;
                a.SeasonWin = a.SeasonLose = 0;
            }
        }

        private int RankOf(Account a)
        {
            return 1 + _accounts.Values.Count(x => x.SeasonScore > a.SeasonScore);
        }

        private JArray Ranking(int? tier)
        {
            JArray list = new JArray();
            int rank = 0;
            foreach (Account x in _accounts.Values.Where(x => x.SeasonWin + x.SeasonLose > 0 && (tier == null || x.ArenaTier == tier))
                .OrderByDescending(x => x.SeasonScore).ThenBy(x => x.CaUid).Take(50))
            {
                list.Add(new JObject { ["ca_uid"] = x.CaUid, ["nickname"] = x.Nickname, ["profile_img"] = x.ProfileImg, ["rank"] = ++rank, ["score"] = x.SeasonScore });
            }
            return list;
        }

        private JObject ArenaJson(Ctx c, JObject target)
        {
            Account a = c.Acc;
            JObject r = new JObject
            {
                ["pve_add_count"] = 0,
                ["pve_win_after"] = a.WinStreak,
                ["check_tier"] = false,
                ["pve_info"] = new JObject
                {
                    ["tier"] = a.ArenaTier, ["season_win"] = a.SeasonWin, ["season_lose"] = a.SeasonLose,
                    ["season_score"] = a.SeasonScore, ["last_score"] = a.LastScore, ["last_result"] = a.LastResult,
                    ["season_rwd_state"] = a.SeasonRwdState, ["season_rwd_tier"] = a.SeasonRwdTier, ["season_rwd_rank"] = a.SeasonRwdRank,
                    ["season_rwd_type"] = a.SeasonRwdType, ["season_rwd_count"] = a.SeasonRwdCount,
                },
                ["league_expire_time"] = SecondsToSeasonEnd(c.Now),
            };
            if (target != null) r["target_deck"] = target;
            return r;
        }

        /// <summary>Spends one ticket; with to_ca_uid the opponent's chosen deck comes back as target_deck.</summary>
        private void PveStart(Ctx c)
        {
            Account a = c.Acc;
            ArenaTick(c);
            if (a.ArenaTicket <= 0) throw new GameError(10506, "no arena ticket");
            JObject target = null;
            int to = c.Int("to_ca_uid");
            if (to != 0)
            {
                Account o;
                if (!_accounts.TryGetValue(to, out o) || o == a) throw new GameError(10001, "no opponent " + to);
                target = TargetDeck(o);
            }
            a.ArenaTicket--;
            c.Delta("use_arena_ticket", 1);
            c.Goods["arena_ticket"] = a.ArenaTicket;
            a.ArenaTargetCaUid = to;
            a.ArenaTargetScore = c.Int("to_score");
            c.Result = ArenaJson(c, target);
        }

        private JObject TargetDeck(Account o)
        {
            DeckRec d = o.Decks[o.DeckIdx];
            CardRec general;
            JObject t = new JObject { ["general_idx"] = d.GeneralIdx, ["general_lv"] = o.Cards.TryGetValue(d.GeneralIdx, out general) ? general.Level : 1, ["nickName"] = o.Nickname };
            for (int i = 0; i < 5; i++)
            {
                CardRec card = null;
                bool has = d.Slots[i] != 0 && o.Cards.TryGetValue(d.Slots[i], out card);
                string k = "slot_" + (i + 1);
                t[k + "_idx"] = has ? card.Idx : 0;
                t[k + "_lv"] = has ? card.Level : 0;
                t[k + "_ab1"] = has ? card.Ability1 : 0;
                t[k + "_ab2"] = has ? card.Ability2 : 0;
            }
            return t;
        }

        /// <summary>
        /// my_result 1 is a win. Score: ±20, moved by a tenth of the score gap (within ±10), never
        /// below 0; the tier follows spec_pve_tier. A win gives ArenaWinStone w_stone, doubled by
        /// the stone doubler (DoubleStones); a loss gives none (add_w_stone and use_w_stone_double 0,
        /// which CvsResult.SetArenaUI subtracts).
        /// </summary>
        private void PveEnd(Ctx c)
        {
            Account a = c.Acc;
            ArenaTick(c);
            bool win = c.Int("my_result") == 1;
            int gap = Math.Max(-10, Math.Min(10, (a.ArenaTargetScore - a.SeasonScore) / 10));
            int delta = win ? 20 + gap : -Math.Min(a.SeasonScore, 20 - gap);
            int before = a.WinStreak;
            a.SeasonScore += delta;
            a.LastScore = delta;
            a.LastResult = win ? 1 : 0;
            if (win) { a.SeasonWin++; a.PveWinCount++; a.WinStreak = Math.Min(a.WinStreak + 1, Specs.OptionInt("ArenaWinCountMax")); }
            else { a.SeasonLose++; a.WinStreak = 0; }
            int oldTier = a.ArenaTier;
            a.ArenaTier = TierOf(a.SeasonScore);
            c.Goods["add_w_stone"] = 0;
            c.Goods["use_w_stone_double"] = 0;
            if (win)
            {
                int stones = DoubleStones(c, Specs.OptionInt("ArenaWinStone"));
                a.WStone += stones;
                c.Goods["add_w_stone"] = stones;
            }
            c.Goods["w_stone"] = a.WStone;
            c.Goods["w_stone_double"] = a.WStoneDouble;
            JObject r = ArenaJson(c, null);
            r["pve_win_before"] = before;
            r["pve_win_after"] = a.WinStreak;
            r["pve_add_count"] = win ? 1 : 0;
            r["check_tier"] = oldTier != a.ArenaTier;
            c.Result = r;
        }

        /// <summary>Takes the ended season's reward: it goes to the mailbox as an arena reward (MSG_TYPE_TRWD), which PopupArenaReward opens.</summary>
        private void PveSeasonReward(Ctx c)
        {
            Account a = c.Acc;
            ArenaTick(c);
            if (a.SeasonRwdState != 1) throw new GameError(10001, "no season reward");
            SendMail(a, c.Now, a.SeasonRwdType, 0, a.SeasonRwdCount, "MSG_TYPE_TRWD", 30);
            a.SeasonRwdState = 2;
            c.Result = new JObject
            {
                ["season_rwd_state"] = a.SeasonRwdState, ["season_rwd_tier"] = a.SeasonRwdTier, ["season_rwd_rank"] = a.SeasonRwdRank,
                ["season_rwd_type"] = a.SeasonRwdType, ["season_rwd_count"] = a.SeasonRwdCount,
            };
        }
    }
}
