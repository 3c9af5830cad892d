// Stand-in for the game's own server: version check, sign-in, notice and the spec tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        /// <summary>Spec tables served as they are in data/ (result = the file).</summary>
        private static readonly string[] PlainTables =
        {
            "spec_stage", "spec_stage_map", "spec_card", "spec_reward_box", "spec_level", "spec_card_level",
            "spec_currency", "spec_dispatch_airship", "spec_episode", "spec_option", "spec_box_info",
            "spec_reward_access", "spec_attribute", "spec_pve_tier", "spec_pve_reward", "spec_card_ap",
            "spec_deck_ap", "spec_stage_challenge", "spec_challenge_card", "spec_challenge_price", "spec_localized",
        };

        private void RegisterBoot()
        {
            On("check_version", CheckVersion);
            On("check_auth", CheckAuth);
            // A dev-server reset from the intro (before sign-in, so without a token): the account is gone.
            On("test_data_initialize", c => _accounts.Remove(c.Int("ca_uid")));
            On("check_notice", CheckNotice);
            foreach (string table in PlainTables)
            {
                string t = table;
                On(t, c => c.Result = Specs.Table(t));
            }
            On("spec_daily_bonus", c =>
            {
                c.Result = Specs.Table("spec_daily_bonus");
                c.Extra["limit_date"] = DateTime(c.Now + SecondsToDayEnd(c.Now));
            });
            On("spec_shop", SpecShop);
        }

        private void CheckVersion(Ctx c)
        {
            JObject v = (JObject)Specs.Table("versions");
            c.Result = new JObject
            {
                ["device"] = c.Str("device_os", ""),
                ["version"] = (string)v["version"],
                ["force_update"] = 0,
                ["state"] = (int)v["state"],
                ["title"] = "",
                ["message"] = "",
                ["link"] = "",
            };
            c.Extra["localized"] = (int)v["localized"];
            c.Extra["spec_version"] = v["spec_version"];
        }

        private void CheckAuth(Ctx c)
        {
            Account acc = null;
            int caUid = c.Int("ca_uid");
            string verifyId = c.Str("verify_id");
            string deviceId = c.Str("device_id", "");
            if (caUid != 0) _accounts.TryGetValue(caUid, out acc);
            if (acc == null && c.Int("type") == 1010 && !string.IsNullOrEmpty(verifyId))
                acc = _accounts.Values.FirstOrDefault(a => a.VerifyId == verifyId);
            if (acc == null && !string.IsNullOrEmpty(deviceId))
                acc = _accounts.Values.FirstOrDefault(a => a.DeviceId == deviceId && string.IsNullOrEmpty(a.VerifyId));
            if (acc != null && acc.Blocked) throw new GameError(10050, "account " + acc.CaUid + " is blocked");
            bool exist = acc != null;
            if (acc == null) acc = NewAccount(c.Now, deviceId);
            if (!string.IsNullOrEmpty(verifyId) && c.Int("type") == 1010) acc.VerifyId = verifyId;
            string country = c.Str("country", "unknown");
            if (country != "unknown") acc.Country = country;

            string today = Day(c.Now);
            bool firstToday = acc.LastLoginDay != today;
            acc.LastLoginDay = today;
            acc.TokenKey = Guid.NewGuid().ToString("N");
            c.Acc = acc;
            DailyReset(acc, c.Now);
            RegenEnergy(acc, c.Now);

            c.Result = new JObject
            {
                ["ca_uid"] = acc.CaUid,
                ["auth_key"] = acc.AuthKey,
                ["token_key"] = acc.TokenKey,
                ["verify_id"] = acc.VerifyId ?? "",
                ["exist"] = exist ? "Y" : "N",
                ["staff"] = "N",
                ["tutorial_step"] = acc.TutorialStep,
                ["today_first_login"] = firstToday ? "Y" : "N",
                ["country"] = acc.Country ?? "US",
            };
        }

        /// <summary>A new account from data/new_account.json.</summary>
        private Account NewAccount(long now, string deviceId)
        {
            JObject n = (JObject)Specs.Table("new_account");
            Account a = new Account
            {
                CaUid = _nextCaUid++,
                AuthKey = Guid.NewGuid().ToString("N"),
                DeviceId = deviceId,
                RegDate = DateTime(now),
                Gold = (long)n["gold"],
                Jewel = (long)n["jewel"],
                WStone = (int)n["w_stone"],
                SwStone = (int)n["sw_stone"],
                ProfileImg = (int)n["profile_img"],
                ArenaTicket = Specs.OptionInt("ArenaCostStart"),
                ArenaTicketTick = now,
            };
            // "Guest" and the account's number (uids count from 100001): within the rename field's
            // 10 characters, where the whole uid made 11.
            a.Nickname = (string)n["nickname"] + (a.CaUid - 100000);
            a.MaxEnergy = (int)Specs.Level(1)["MaxEnergy"];
            a.Energy = a.MaxEnergy;
            a.EnergyTick = now;
            foreach (JObject card in (JArray)n["cards"])
            {
                int idx = (int)card["Idx"];
                a.Cards[idx] = new CardRec { Idx = idx, Level = (int)card["level"], Piece = (int)card["piece"], Count = 1 + (int)card["piece"], RegDate = a.RegDate };
            }
            JArray decks = (JArray)n["decks"];
            for (int i = 0; i < 3; i++)
            {
                JObject d = (JObject)decks[i];
                a.Decks[i] = new DeckRec
                {
                    DeckIdx = i, GeneralIdx = (int)d["general_idx"], SkillIdx = (int)d["skill_idx"],
                    Slots = ((JArray)d["slots"]).Select(t => (int)t).ToArray(), RegDate = a.RegDate,
                };
            }
            foreach (JObject m in (JArray)n["mails"])
                SendMail(a, now, (int)m["Type"], (int)m["Idx"], (int)m["Cnt"], (string)m["form"], (int)m["days"]);
            a.Challenge.HeartMax = Specs.OptionInt("ChallengeHeartMax");
            _accounts[a.CaUid] = a;
            Console.WriteLine("[game server] new account " + a.CaUid);
            return a;
        }

        private void CheckNotice(Ctx c)
        {
            JArray notices = (JArray)Specs.Table("notice");
            string lang = c.Str("language", "");
            JObject n = notices.OfType<JObject>().FirstOrDefault(x => (string)x["language"] == lang)
                ?? notices.OfType<JObject>().First(x => (string)x["language"] == "US");
            n["version"] = c.Str("version", "");
            c.Result = n;
        }

        /// <summary>
        /// spec_shop: the sections of data/spec_shop.json; a section's expire time is the seconds
        /// left in its cycle (special: Repeat days of section_1's first row, others one day).
        /// </summary>
        private void SpecShop(Ctx c)
        {
            JObject shop = (JObject)Specs.Table("spec_shop");
            JArray special = (JArray)shop["section_1"];
            int repeat = special.Count > 0 ? Math.Max(1, (int)special[0]["Repeat"]) : 1;
            long cycle = 86400L * repeat;
            // Ad products show how many views are left today.
            foreach (JProperty p in shop.Properties().ToList())
            {
                if (!(p.Value is JArray)) continue;
                foreach (JObject row in (JArray)p.Value)
                {
                    int bought;
                    if ((int)row["MaxCnt"] > 0 && c.Acc.ShopBuys.TryGetValue((int)row["Idx"], out bought))
                        row["MaxCnt"] = Math.Max(0, (int)row["FixMaxCnt"] - bought);
                }
            }
            shop["expire_time_special"] = (int)(cycle - (c.Now % cycle));
            shop["expire_time_hot"] = SecondsToDayEnd(c.Now);
            shop["expire_time_daily"] = SecondsToDayEnd(c.Now);
            c.Result = shop;
        }
    }
}
