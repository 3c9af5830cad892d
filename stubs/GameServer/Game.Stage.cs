// Stand-in for the game's own server: the adventure loop (stage start/end/continue, goblin
// bonus), episodes and the daily quests.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        private void RegisterStage()
        {
            On("game_stage_start", StageStart);
            On("game_stage_end", StageEnd);
            On("game_stage_continue", StageContinue);
            On("game_stage_push_bonus", PushBonus);
            On("game_get_daily_quest", c => c.Result = new JObject { ["daily_quest"] = DailyQuests(c.Acc) });
            On("game_set_daily_quest", SetDailyQuest);
            On("reward_daily_quest", RewardDailyQuest);
            On("reward_episode", RewardEpisode);
        }

        /// <summary>
        /// Spends the stage's UseEnergy (10503 when short) and remembers the stage, since
        /// game_stage_end carries no index.
        /// </summary>
        private void StageStart(Ctx c)
        {
            Account a = c.Acc;
            int idx = c.Int("Index");
            JObject spec = Specs.Stage(idx);
            if (spec == null) throw new GameError(10001, "no stage " + idx);
            if (idx > a.LastStage + 1) throw new GameError(10001, "stage " + idx + " is locked");
            RegenEnergy(a, c.Now);
            int use = (int)spec["UseEnergy"];
            if (a.Energy < use) throw new GameError(10503, "energy " + a.Energy + " < " + use);
            a.Energy -= use;
            c.Delta("use_energy", use);
            PutEnergy(c);

            StageRec s;
            if (!a.Stages.TryGetValue(idx, out s))
            {
                s = new StageRec { Idx = idx, RegDate = DateTime(c.Now) };
                a.Stages[idx] = s;
            }
            s.TryCount++;
            a.PlayingStage = idx;
            a.PlayStart = c.Now;
            a.ContinueCount = 0;
            a.DeckIdx = Math.Max(0, Math.Min(2, c.Int("deck_idx", a.DeckIdx)));
            a.CurrentStage = idx;
            c.Result = new JObject { ["startTime"] = (int)c.Now, ["Index"] = idx, ["try_count"] = s.TryCount };
        }

        /// <summary>
        /// Rewards by the stage spec: the tier follows the clear count before this play (0 → *1,
        /// 1 → *2, more → *3); a loss gives RwdExp4 only. Talent pages add their GOLD/EXP/stone
        /// bonus; the stone doubler doubles the stones (DoubleStones). Stars are kept at their best.
        /// </summary>
        private void StageEnd(Ctx c)
        {
            Account a = c.Acc;
            int idx = a.PlayingStage;
            if (idx == 0) throw new GameError(10001, "no stage started");
            JObject spec = Specs.Stage(idx);
            StageRec s = a.Stages[idx];
            List<int> res = c.IntList("stage_result");
            while (res.Count < 3) res.Add(0);
            bool win = res[0] == 1;
            int prevClear = s.Clear;
            int tier = prevClear == 0 ? 1 : prevClear == 1 ? 2 : 3;

            int gold = 0, exp, ws = 0;
            if (win)
            {
                gold = (int)spec["RwdGold" + tier];
                exp = (int)spec["RwdExp" + tier];
                ws = (int)spec["RwdWs" + tier];
                gold += AttributeBonus(a, AttrGold, gold);
                exp += AttributeBonus(a, AttrExp, exp);
                ws += AttributeBonus(a, AttrStone, ws);
            }
            else exp = (int)spec["RwdExp4"];

            JObject addCard = NewAddCard();
            if (gold > 0) Grant(c, 1, 0, gold, addCard);
            if (ws > 0) Grant(c, 7, 0, DoubleStones(c, ws), addCard);
            JObject level = AddExp(c, exp);

            int firstReward = 0, firstAllClear = 0;
            if (win)
            {
                bool wasAllClear = EpisodeAllClear(a, (int)spec["Episode"], (int)spec["Difficulty"]);
                s.Clear++;
                if (prevClear == 0) { s.FirstReward = 1; firstReward = 1; }
                s.Star1 = Math.Max(s.Star1, res[0] == 1 ? 1 : 0);
                s.Star2 = Math.Max(s.Star2, res[1] == 1 ? 1 : 0);
                s.Star3 = Math.Max(s.Star3, res[2] == 1 ? 1 : 0);
                if (idx > a.LastStage) a.LastStage = idx;
                if (!wasAllClear && EpisodeAllClear(a, (int)spec["Episode"], (int)spec["Difficulty"])) firstAllClear = 1;
            }
            int maxStage = Specs.Rows("spec_stage").Max(r => (int)r["Idx"]);
            a.FinalStage = Math.Min(a.LastStage + 1, maxStage);
            a.PlayingStage = 0;
            PutTotals(c);

            c.Result = new JObject
            {
                ["Index"] = idx,
                ["clear"] = s.Clear,
                ["star_result"] = new JArray(win ? res.Take(3).Select(x => x == 1 ? "1" : "0") : new[] { "0", "0", "0" }),
                ["first_reward"] = firstReward,
                ["last_stage"] = a.LastStage,
                ["final_stage"] = a.FinalStage,
                ["first_allclear"] = firstAllClear,
                ["check_level"] = level,
                ["episode_info"] = EpisodeJson(a, (int)spec["Episode"], (int)spec["Difficulty"]),
            };
        }

        /// <summary>
        /// The stone doubler: w_stone_double is a balance of stones still to be doubled. Of ws
        /// earned, as many as the balance holds are doubled and taken off it; use_w_stone_double
        /// is that number and add_w_stone counts the double (CvsResult reads them so). Returns ws
        /// with the double.
        /// </summary>
        private int DoubleStones(Ctx c, int ws)
        {
            Account a = c.Acc;
            int doubled = Math.Min(ws, a.WStoneDouble);
            if (doubled <= 0) return ws;
            a.WStoneDouble -= doubled;
            c.Goods["use_w_stone_double"] = doubled;
            c.Goods["w_stone_double"] = a.WStoneDouble;
            return ws + doubled;
        }

        /// <summary>A revive paid in jewels: ContinueJewel + ContinueJewelAdd per earlier revive of this play.</summary>
        private void StageContinue(Ctx c)
        {
            Account a = c.Acc;
            if (a.PlayingStage == 0) throw new GameError(10001, "no stage started");
            int priceType = c.Int("price_type");
            int price = Specs.OptionInt("ContinueJewel") + Specs.OptionInt("ContinueJewelAdd") * a.ContinueCount;
            Pay(c, 2, price);
            a.ContinueCount++;
            c.Result = new JObject { ["price_type"] = priceType, ["use_jewel"] = price, ["jewel"] = a.Jewel };
        }

        /// <summary>
        /// The goblin tapper after a won stage, as CvsTapper shows it: the won stage's gold (RwdGold of
        /// the tier it was won at) times the taps out of StageResultBonusTime * 10 (a tap each 0.1 s),
        /// twice that for type 1 (after an ad).
        /// </summary>
        private void PushBonus(Ctx c)
        {
            Account a = c.Acc;
            StageRec s;
            if (!a.Stages.TryGetValue(a.CurrentStage, out s) || s.Clear == 0) throw new GameError(10001, "no stage won");
            int maxClick = Specs.OptionInt("StageResultBonusTime") * 10;
            int clicks = Math.Max(0, Math.Min(c.Int("click"), maxClick));
            int stageGold = (int)Specs.Stage(a.CurrentStage)["RwdGold" + Math.Min(s.Clear, 3)];
            int type = c.Int("type");
            int gold = (int)(stageGold * ((float)clicks / (float)maxClick)) * (type == 1 ? 2 : 1);
            Grant(c, 1, 0, gold, NewAddCard());
            c.Result = new JObject { ["type"] = type };
        }

        // ---------------------------------------------------------------- episodes
        private IEnumerable<Tuple<int, int>> EpisodeKeys(Account a)
        {
            return a.Stages.Keys.Select(i => Specs.Stage(i)).Where(r => r != null)
                .Select(r => Tuple.Create((int)r["Episode"], (int)r["Difficulty"])).Distinct();
        }

        private IEnumerable<JObject> EpisodeStages(int episode, int mode)
        {
            return Specs.Rows("spec_stage").OfType<JObject>().Where(r => (int)r["Episode"] == episode && (int)r["Difficulty"] == mode);
        }

        private bool EpisodeAllClear(Account a, int episode, int mode)
        {
            StageRec s;
            return EpisodeStages(episode, mode).All(r => a.Stages.TryGetValue((int)r["Idx"], out s) && s.Clear > 0);
        }

        private JObject EpisodeJson(Account a, int episode, int mode)
        {
            List<StageRec> list = new List<StageRec>();
            foreach (JObject r in EpisodeStages(episode, mode))
            {
                StageRec s;
                if (a.Stages.TryGetValue((int)r["Idx"], out s)) list.Add(s);
            }
            return new JObject
            {
                ["mid"] = episode * 10 + mode, ["ca_uid"] = a.CaUid, ["episode"] = episode, ["mode"] = mode,
                ["stage_total"] = list.Count(s => s.Clear > 0),
                ["star_total"] = list.Sum(s => s.Star1 + s.Star2 + s.Star3),
                // 1 once that episode reward is taken (UIEpisodeRewardBox shows it as rewarded).
                ["star1"] = EpisodeRewardTaken(a, episode, mode, "Star1"), ["star2"] = EpisodeRewardTaken(a, episode, mode, "Star2"),
                ["star3"] = EpisodeRewardTaken(a, episode, mode, "Star3"), ["bonus"] = EpisodeRewardTaken(a, episode, mode, "Bonus"),
                ["allc"] = EpisodeRewardTaken(a, episode, mode, "AllClear"),
                ["reg_date"] = a.RegDate,
            };
        }

        private static int EpisodeRewardTaken(Account a, int episode, int mode, string reward)
        {
            return a.EpisodeRewards.Contains(episode + ":" + mode + ":" + reward) ? 1 : 0;
        }

        /// <summary>
        /// An episode reward (type: the EpisodeRewardType name), once each: StarN when the episode's
        /// star total reaches the spec's StarN (StarNType with StarNIndex, a count or, for a box, the
        /// box); AllClear1-4 when 6 of its stages are cleared, box AllCIndex into the first free box
        /// slot (add_slot, 1-based); Bonus when its bonus stage (the fourth of the episode, the last
        /// ball of the earlier four-ball stage flow) is cleared, for which the spec names no item.
        /// </summary>
        private void RewardEpisode(Ctx c)
        {
            Account a = c.Acc;
            int episode = c.Int("episode"), mode = c.Int("mode");
            string type = c.Str("type", "");
            JObject spec = Specs.Rows("spec_episode").OfType<JObject>().FirstOrDefault(r => (int)r["Episode"] == episode && (int)r["Mode"] == mode);
            if (spec == null) throw new GameError(10001, "no episode " + episode + "/" + mode);
            string reward = type.StartsWith("AllClear") ? "AllClear" : type;
            if (EpisodeRewardTaken(a, episode, mode, reward) == 1) throw new GameError(10001, "episode reward " + reward + " taken");
            JObject before = EpisodeJson(a, episode, mode);
            JObject addCard = NewAddCard();
            int addSlot = 0;
            if (reward == "Star1" || reward == "Star2" || reward == "Star3")
            {
                string n = reward.Substring(4);
                if ((int)before["star_total"] < (int)spec["Star" + n]) throw new GameError(10001, "not enough stars for " + reward);
                int itemType = (int)spec["Star" + n + "Type"], index = (int)spec["Star" + n + "Index"];
                if (itemType == 5) OpenBox(c, index, addCard);
                else Grant(c, itemType, 0, index, addCard);
            }
            else if (reward == "AllClear")
            {
                if ((int)before["stage_total"] < 6) throw new GameError(10001, "episode not cleared");
                int free = Array.FindIndex(a.Slots, s => s.BoxIdx == 0);
                if (free < 0) throw new GameError(10001, "no free box slot");
                a.Slots[free].BoxIdx = (int)spec["AllCIndex"];
                a.Slots[free].OpenAt = c.Now + BoxOpenTime(a.Slots[free].BoxIdx);
                addSlot = free + 1;
            }
            else if (reward == "Bonus")
            {
                JObject bonusStage = EpisodeStages(episode, mode).Skip(3).FirstOrDefault();
                StageRec s;
                if (bonusStage == null || !a.Stages.TryGetValue((int)bonusStage["Idx"], out s) || s.Clear == 0)
                    throw new GameError(10001, "bonus stage not cleared");
            }
            else throw new GameError(10001, "unknown episode reward " + type);
            a.EpisodeRewards.Add(episode + ":" + mode + ":" + reward);
            c.Result = new JObject
            {
                ["add_card"] = addCard,
                ["user_episode"] = new JArray(EpisodeJson(a, episode, mode)),
                ["user_slot_box"] = SlotBoxJson(a, c.Now),
                ["add_slot"] = addSlot,
            };
        }

        // ---------------------------------------------------------------- daily quests
        private JArray DailyQuests(Account a)
        {
            JArray list = (JArray)Specs.Table("daily_quest");
            foreach (JObject q in list)
            {
                int idx = (int)q["Idx"];
                int cnt = QuestCount(a, q);
                q["mid"] = idx;
                q["ClearCnt"] = cnt;
                q["ClearState"] = a.QuestDone.Contains(idx) ? 2 : cnt >= (int)q["Qval1"] ? 1 : 0;
            }
            return list;
        }

        /// <summary>
        /// A quest's progress; the all-clear quest (QType 99, eDQType.AllClear) counts the other
        /// quests whose reward was taken.
        /// </summary>
        private static int QuestCount(Account a, JObject q)
        {
            int idx = (int)q["Idx"], cnt;
            if ((int)q["QType"] == 99) return a.QuestDone.Count(i => i != idx);
            a.QuestCnt.TryGetValue(idx, out cnt);
            return cnt;
        }

        /// <summary>The client counts each quest where it happens and sends its count: kept up to Qval1.</summary>
        private void SetDailyQuest(Ctx c)
        {
            int idx = c.Int("Idx");
            JObject q = Specs.Row("daily_quest", "Idx", idx);
            if (q == null) throw new GameError(10001, "no quest " + idx);
            c.Acc.QuestCnt[idx] = Math.Max(0, Math.Min(c.Int("ClearCnt"), (int)q["Qval1"]));
            c.Result = new JObject { ["daily_quest"] = DailyQuests(c.Acc) };
        }

        private void RewardDailyQuest(Ctx c)
        {
            Account a = c.Acc;
            int idx = c.Int("Idx");
            JObject q = Specs.Row("daily_quest", "Idx", idx);
            if (q == null) throw new GameError(10001, "no quest " + idx);
            if (a.QuestDone.Contains(idx) || QuestCount(a, q) < (int)q["Qval1"]) throw new GameError(10303, "quest " + idx + " not done");
            // A box reward goes into the first free box slot (the client flies it there).
            SlotRec slot = null;
            if ((int)q["ItemType"] == 5)
            {
                slot = a.Slots.FirstOrDefault(s => s.BoxIdx == 0);
                if (slot == null) throw new GameError(10001, "no free box slot");
                slot.BoxIdx = (int)q["ItemIdx"];
                slot.OpenAt = c.Now + BoxOpenTime(slot.BoxIdx);
            }
            else Grant(c, (int)q["ItemType"], (int)q["ItemIdx"], (int)q["Cnt"], NewAddCard());
            a.QuestDone.Add(idx);
            c.Result = new JObject { ["daily_quest"] = DailyQuests(a), ["user_slot_box"] = SlotBoxJson(a, c.Now) };
        }
    }
}
