// Stand-in for the game's own server: profile, cards and decks, stages list, mail, daily and
// play-time rewards, tutorial step, energy check.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        private void RegisterUser()
        {
            On("user_start_data", UserStartData);
            On("user_card", c => c.Result = new JArray(c.Acc.Cards.Values.Select(x => CardJson(c.Acc, x))));
            On("user_stage", c => c.Result = new JArray(c.Acc.Stages.Values.Select(StageJson)));
            On("user_set_nickname", SetNickname);
            On("user_set_profile_img", c =>
            {
                int img = c.Int("profile_img");
                if (Specs.Card(img) == null) throw new GameError(10001, "no card for profile image " + img);
                c.Acc.ProfileImg = img;
                c.Result = new JObject { ["profile_img"] = img };
            });
            On("user_set_deck", SetDeck);
            On("game_set_tutorial", c =>
            {
                c.Acc.TutorialStep = c.Int("tutorial_step");
                c.Result = new JObject { ["tutorial_step"] = c.Acc.TutorialStep, ["tutorial_step_arena"] = c.Acc.TutorialStepArena };
            });
            On("game_check_energy", c =>
            {
                // The client sets energy to (its energy - add_energy) after taking the total, so the
                // regained energy is carried in the total and add_energy stays 0.
                RegenEnergy(c.Acc, c.Now);
                PutEnergy(c);
                c.Goods["add_energy"] = 0;
            });
            On("message_list", c => c.Result = new JArray(c.Acc.Mails.Where(m => m.State != 3).Select(m => MailJson(c.Acc, m))));
            On("message_receive", MessageReceive);
            On("reward_daily_bonus_check", c => c.Result = DailyInfo(c.Acc));
            On("reward_daily_bonus", RewardDailyBonus);
            On("reward_access_bonus", RewardAccessBonus);
        }

        private void UserStartData(Ctx c)
        {
            Account a = c.Acc;
            RegenEnergy(a, c.Now);
            int process = EnergyProcessTime(a, c.Now);
            long next = c.Now + process;
            JObject r = new JObject
            {
                ["ca_uid"] = a.CaUid,
                ["nickname"] = a.Nickname,
                ["level"] = a.Level,
                ["exp"] = a.Exp,
                ["gold"] = a.Gold,
                ["jewel"] = a.Jewel,
                ["energy"] = a.Energy,
                ["max_energy"] = a.MaxEnergy,
                ["sp"] = 0,
                ["star"] = a.Stages.Values.Sum(s => s.Star1 + s.Star2 + s.Star3),
                ["w_stone"] = a.WStone,
                ["sw_stone"] = a.SwStone,
                ["w_stone_double"] = a.WStoneDouble,
                ["arena_ticket"] = a.ArenaTicket,
                ["add_w_stone"] = 0, ["add_sw_stone"] = 0, ["add_w_stone_double"] = 0, ["use_w_stone_double"] = 0,
                ["add_arena_ticket"] = 0, ["use_arena_ticket"] = 0,
                ["current_stage"] = a.CurrentStage,
                ["final_stage"] = a.FinalStage,
                ["last_stage"] = a.LastStage,
                ["deck_idx"] = a.DeckIdx,
                ["profile_img"] = a.ProfileImg,
                ["tutorial_step"] = a.TutorialStep,
                ["tutorial_step_arena"] = a.TutorialStepArena,
                ["option_bgm"] = 1, ["option_sound"] = 1, ["option_noti_action"] = 1, ["option_noti_general"] = 1,
                ["pay_cnt"] = 0, ["pay_total"] = 0, ["pay_price"] = 0, ["pay_date"] = "", ["pay_type"] = 0,
                ["reg_date"] = a.RegDate,
                ["last_access_date"] = DateTime(c.Now),
                ["now_date"] = DateTime(c.Now),
                ["energy_process_time"] = process,
                ["refresh_energy_time"] = DateTime(next),
                ["unix_refresh_energy_date"] = (int)next,
                ["pve_win_count"] = a.PveWinCount,
                ["add_win_count"] = 0,
                ["daily_info"] = DailyInfo(a),
                ["episode_info"] = new JArray(EpisodeKeys(a).Select(k => EpisodeJson(a, k.Item1, k.Item2))),
                ["user_deck"] = new JArray(a.Decks.Select(d => DeckJson(a, d))),
                ["access_info"] = AccessInfo(a),
                ["attribute_info"] = new JArray(a.Attributes.OrderBy(x => x.Page).ThenBy(x => x.Idx).Select(x => AttributeJson(a, x))),
                ["attribute_page"] = a.AttributePage,
                ["attribute_page_cnt"] = a.AttributePageCnt,
            };
            c.Result = r;
        }

        private JObject DeckJson(Account a, DeckRec d)
        {
            JObject j = new JObject
            {
                ["deck_idx"] = d.DeckIdx,
                ["general_idx"] = d.GeneralIdx,
                ["skill_idx"] = d.SkillIdx,
                ["reg_date"] = d.RegDate,
            };
            for (int i = 0; i < 5; i++)
            {
                CardRec card;
                j["slot_" + (i + 1)] = d.Slots[i] != 0 && a.Cards.TryGetValue(d.Slots[i], out card) ? CardJson(a, card) : EmptyCardJson();
            }
            return j;
        }

        private JObject StageJson(StageRec s)
        {
            return new JObject
            {
                ["mid"] = s.Idx, ["Idx"] = s.Idx, ["clear"] = s.Clear,
                ["star_1"] = s.Star1, ["star_2"] = s.Star2, ["star_3"] = s.Star3, ["star_total"] = s.Star1 + s.Star2 + s.Star3,
                ["try_count"] = s.TryCount, ["first_reward"] = s.FirstReward, ["first_check"] = s.FirstCheck, ["reg_date"] = s.RegDate,
            };
        }

        private JObject DailyInfo(Account a)
        {
            return new JObject
            {
                ["mid"] = a.CaUid, ["ca_uid"] = a.CaUid, ["type"] = 1, ["day"] = a.DailyDay, ["state"] = a.DailyState,
                ["rdate"] = 0, ["reward_date"] = a.LastResetDay, ["reg_date"] = a.RegDate,
            };
        }

        private JObject AccessInfo(Account a)
        {
            return new JObject
            {
                ["mid"] = a.CaUid, ["ca_uid"] = a.CaUid, ["type"] = 1, ["acidx"] = a.AccessIdx, ["state"] = a.AccessState,
                ["rdate"] = a.LastResetDay, ["reward_date"] = a.LastResetDay, ["reg_date"] = a.RegDate,
            };
        }

        /// <summary>
        /// The message_type code of a mail's form, as UIMessageCell picks its MSG_TYPE_/MSG_FROM_
        /// texts by it.
        /// </summary>
        private static readonly Dictionary<string, string> MailTypeCodes = new Dictionary<string, string>
        {
            ["MSG_TYPE_OPR"] = "0", ["MSG_TYPE_EVTR"] = "1", ["MSG_TYPE_BUYR"] = "2", ["MSG_TYPE_PUR"] = "3",
            ["MSG_TYPE_LVR"] = "4", ["MSG_TYPE_CTGR"] = "5", ["MSG_TYPE_CARDR"] = "6", ["MSG_TYPE_PUSH"] = "9",
            ["MSG_TYPE_TRWD"] = "14",
        };

        private JObject MailJson(Account a, MailRec m)
        {
            string code;
            if (m.Form == null || !MailTypeCodes.TryGetValue(m.Form, out code)) code = "1";
            return new JObject
            {
                ["mid"] = m.Mid, ["state"] = m.State, ["message_type"] = code, ["message_form"] = m.Form,
                ["sender"] = 0, ["receiver"] = a.CaUid, ["reg_date"] = m.RegDate, ["limit_date"] = m.LimitDate,
                ["Type"] = m.Type, ["Idx"] = m.Idx, ["Cnt"] = m.Cnt,
            };
        }

        private void SetNickname(Ctx c)
        {
            string name = c.Str("nickname", "").Trim();
            if (name.Length < 2 || name.Length > 12) throw new GameError(10101, "nickname length");
            if (_accounts.Values.Any(x => x != c.Acc && x.Nickname == name)) throw new GameError(10102, "nickname taken");
            c.Acc.Nickname = name;
            c.Result = new JObject { ["nickname"] = name };
        }

        private void SetDeck(Ctx c)
        {
            Account a = c.Acc;
            int deckIdx = c.Int("deck_idx");
            if (deckIdx < 0 || deckIdx > 2) throw new GameError(10001, "deck_idx " + deckIdx);
            int general = c.Int("general_idx");
            int skill = c.Int("skill_idx");
            int[] slots = new int[5];
            for (int i = 0; i < 5; i++)
            {
                slots[i] = c.Int("slot_" + (i + 1));
                if (slots[i] != 0 && !a.Cards.ContainsKey(slots[i])) throw new GameError(10001, "card not owned " + slots[i]);
            }
            if (Specs.Card(general) == null) throw new GameError(10001, "no general " + general);
            DeckRec d = a.Decks[deckIdx];
            d.GeneralIdx = general;
            d.SkillIdx = skill;
            d.Slots = slots;
            a.DeckIdx = deckIdx;
            JObject r = new JObject { ["ca_uid"] = a.CaUid, ["deck_idx"] = deckIdx, ["general_idx"] = general, ["skill_idx"] = skill };
            for (int i = 0; i < 5; i++) r["slot_" + (i + 1)] = slots[i];
            c.Result = r;
        }

        private void MessageReceive(Ctx c)
        {
            int mid = c.Int("mid");
            MailRec m = c.Acc.Mails.FirstOrDefault(x => x.Mid == mid && x.State != 3);
            if (m == null) throw new GameError(10201, "no mail " + mid);
            JObject addCard = NewAddCard();
            Grant(c, m.Type, m.Idx, m.Cnt, addCard);
            m.State = 3;
            c.Result = new JObject { ["mid"] = mid, ["state"] = m.State, ["add_card"] = addCard };
        }

        private void RewardDailyBonus(Ctx c)
        {
            Account a = c.Acc;
            if (a.DailyState == 1) throw new GameError(10301, "daily bonus taken today");
            List<JObject> rows = Specs.Rows("spec_daily_bonus").OfType<JObject>().Where(r => (int)r["Day"] == a.DailyDay).ToList();
            JObject addCard = NewAddCard();
            foreach (JObject r in rows) Grant(c, (int)r["ItemType"], (int)r["Idx"], (int)r["Cnt"], addCard);
            // The day stays on the one just taken until the daily reset: the client shows the cell
            // of userDailyInfo.day (= next_day) with state 1 as today's reward taken.
            a.DailyState = 1;
            c.Result = new JObject { ["state"] = a.DailyState, ["next_day"] = a.DailyDay, ["add_card"] = addCard };
        }

        /// <summary>
        /// Gives the next play-time reward (AcIdx = acidx). The play time is counted by the client,
        /// so the server only keeps the order and the once-a-day rule.
        /// </summary>
        private void RewardAccessBonus(Ctx c)
        {
            Account a = c.Acc;
            if (a.AccessState == 2) throw new GameError(10302, "all play-time rewards taken today");
            List<JObject> rows = Specs.Rows("spec_reward_access").OfType<JObject>().Where(r => (int)r["AcIdx"] == a.AccessIdx).ToList();
            if (rows.Count == 0) throw new GameError(10001, "no access reward " + a.AccessIdx);
            JObject addCard = NewAddCard();
            foreach (JObject r in rows) Grant(c, (int)r["ItemType"], (int)r["Idx"], (int)r["Cnt"], addCard);
            int max = Specs.Rows("spec_reward_access").Max(r => (int)r["AcIdx"]);
            if (a.AccessIdx >= max) a.AccessState = 2;
            else { a.AccessIdx++; a.AccessState = 1; }
            c.Result = new JObject { ["access_info"] = AccessInfo(a), ["add_card"] = addCard };
        }
    }
}
