// Stand-in for the game's own server: dispatch missions and the airship
// (spec_dispatch_airship.json for the airship levels, dispatch_mission.json for the missions).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        private void RegisterDispatch()
        {
            On("dispatch_user_info", c => { FillMissions(c.Acc, c.Now); c.Result = DispatchJson(c, null); });
            On("dispatch_refresh_list", DispatchRefresh);
            On("dispatch_start", DispatchStart);
            On("dispatch_cancel", DispatchCancel);
            On("dispatch_complete", DispatchComplete);
            On("dispatch_advertising", DispatchAdvertising);
            On("dispatch_airship_upgrade", AirshipUpgrade);
            On("dispatch_airship_complete", AirshipComplete);
        }

        private JObject AirshipSpec(int level)
        {
            return Specs.Row("spec_dispatch_airship", "Level", level) ?? (JObject)Specs.Rows("spec_dispatch_airship").Last;
        }

        /// <summary>
        /// Tops the list up to DispatchMissionCnt missions of rarity up to MsRarity, each mission
        /// once: a mission's Idx is its row's (the game names it Dispatch_Mission_Title_Idx).
        /// AirshipCnt is how many of them can be out at once.
        /// </summary>
        private void FillMissions(Account a, long now)
        {
            JObject ship = AirshipSpec(a.AirshipLevel);
            List<JObject> pool = Specs.Rows("dispatch_mission").OfType<JObject>()
                .Where(r => (int)r["DisRarity"] <= (int)ship["MsRarity"] && !a.Missions.Any(m => m.Idx == (int)r["Idx"])).ToList();
            while (a.Missions.Count < Specs.OptionInt("DispatchMissionCnt") && pool.Count > 0)
            {
                JObject t = pool[_rand.Next(pool.Count)];
                pool.Remove(t);
                a.Missions.Add(new MissionRec { Idx = (int)t["Idx"], Spec = (int)t["Idx"], AdCnt = (int)ship["MiAdCnt"] });
            }
        }

        private JObject DispatchJson(Ctx c, JObject checkLevel)
        {
            Account a = c.Acc;
            JObject ship = AirshipSpec(a.AirshipLevel);
            JArray list = new JArray();
            foreach (MissionRec m in a.Missions)
            {
                JObject j = (JObject)Specs.Row("dispatch_mission", "Idx", m.Spec).DeepClone();
                j["Idx"] = m.Idx;
                j["State"] = m.State;
                j["CardIdx1"] = m.Cards[0];
                j["CardIdx2"] = m.Cards[1];
                j["CardIdx3"] = m.Cards[2];
                j["AdCnt"] = m.AdCnt;
                j["StartDate"] = (int)m.StartDate;
                j["EndDate"] = (int)m.EndDate;
                list.Add(j);
            }
            return new JObject
            {
                ["big_reward"] = a.BigReward,
                ["user_airship"] = new JObject
                {
                    ["level"] = a.AirshipLevel,
                    ["state"] = a.AirshipUpgradeEnd > 0 ? 1 : 0,
                    ["fuel"] = a.AirshipFuel,
                    ["upgrade_start"] = (int)a.AirshipUpgradeStart,
                    ["upgrade_end"] = (int)a.AirshipUpgradeEnd,
                    ["refresh_count"] = Math.Max(0, Specs.OptionInt("DispatchFreeRefresh") - a.AirshipRefreshCount),
                    ["refresh_max_count"] = Specs.OptionInt("DispatchFreeRefresh"),
                    ["upgrade_ad_cnt"] = a.AirshipUpgradeEnd > 0 ? (int)ship["AdCnt"] - a.AirshipAdCnt : (int)ship["AdCnt"],
                    ["refresh_date"] = (int)(c.Now + SecondsToDayEnd(c.Now)),
                },
                ["dispatch_list"] = list,
                ["check_level"] = checkLevel ?? new JObject { ["level_up"] = "N", ["level"] = 0 },
            };
        }

        private MissionRec Mission(Ctx c)
        {
            int idx = c.Int("Idx");
            MissionRec m = c.Acc.Missions.FirstOrDefault(x => x.Idx == idx);
            if (m == null) throw new GameError(10001, "no mission " + idx);
            return m;
        }

        /// <summary>Type 0: a free refresh (after an ad) while DispatchFreeRefresh lasts; 1: DispatchRefreshJewel jewels. Running missions stay.</summary>
        private void DispatchRefresh(Ctx c)
        {
            Account a = c.Acc;
            if (c.Int("Type") == 1) Pay(c, 2, Specs.OptionInt("DispatchRefreshJewel"));
            else if (a.AirshipRefreshCount >= Specs.OptionInt("DispatchFreeRefresh")) throw new GameError(10001, "no free refresh left");
            else a.AirshipRefreshCount++;
            a.Missions.RemoveAll(m => m.State == 0);
            FillMissions(a, c.Now);
            c.Result = DispatchJson(c, null);
        }

        /// <summary>
        /// Sends at least DisCCnt owned cards that are on no other mission, on one of the
        /// airship's AirshipCnt ships; spends DisFuel of the airship's FuelMax.
        /// </summary>
        private void DispatchStart(Ctx c)
        {
            Account a = c.Acc;
            MissionRec m = Mission(c);
            if (m.State != 0) throw new GameError(10001, "mission running");
            if (a.Missions.Count(x => x.State != 0) >= (int)AirshipSpec(a.AirshipLevel)["AirshipCnt"]) throw new GameError(10001, "no ship free");
            JObject spec = Specs.Row("dispatch_mission", "Idx", m.Spec);
            int[] cards = { c.Int("CardIdx1"), c.Int("CardIdx2"), c.Int("CardIdx3") };
            HashSet<int> busy = new HashSet<int>(a.Missions.Where(x => x.State == 1).SelectMany(x => x.Cards).Where(x => x > 0));
            int n = 0;
            foreach (int card in cards)
            {
                if (card == 0) continue;
                if (!a.Cards.ContainsKey(card) || busy.Contains(card)) throw new GameError(10001, "card " + card + " can't go");
                n++;
            }
            if (n < (int)spec["DisCCnt"]) throw new GameError(10001, "needs " + spec["DisCCnt"] + " cards");
            int fuel = (int)spec["DisFuel"];
            if (a.AirshipFuel + fuel > (int)AirshipSpec(a.AirshipLevel)["FuelMax"]) throw new GameError(10001, "no fuel left");
            a.AirshipFuel += fuel;
            m.State = 1;
            m.Cards = cards;
            m.StartDate = c.Now;
            m.EndDate = c.Now + (int)spec["DisTime"];
            c.Result = DispatchJson(c, null);
        }

        private void DispatchCancel(Ctx c)
        {
            MissionRec m = Mission(c);
            if (m.State != 1) throw new GameError(10001, "mission not running");
            m.State = 0;
            m.Cards = new int[3];
            m.StartDate = m.EndDate = 0;
            c.Result = DispatchJson(c, null);
        }

        /// <summary>
        /// Type 0: a finished mission; 1: finished at once for ICCostCnt of ICCostType a minute
        /// left. Gives RwdType/RwdCnt 1-3, times the DispatchBigRate option on a big success (the
        /// airship's BigRate in percent, as its info popup shows it).
        /// </summary>
        private void DispatchComplete(Ctx c)
        {
            Account a = c.Acc;
            MissionRec m = Mission(c);
            if (m.State != 1) throw new GameError(10001, "mission not running");
            JObject spec = Specs.Row("dispatch_mission", "Idx", m.Spec);
            if (c.Int("Type") == 1)
            {
                long left = Math.Max(0, m.EndDate - c.Now);
                Pay(c, (int)spec["ICCostType"], (int)Math.Ceiling(left / 60.0 * (int)spec["ICCostCnt"]));
            }
            else if (m.EndDate > c.Now) throw new GameError(10001, "mission not finished");
            bool big = _rand.Next(100) < (int)AirshipSpec(a.AirshipLevel)["BigRate"];
            a.BigReward = big ? 1 : 0;
            JObject addCard = NewAddCard();
            JObject level = null;
            for (int i = 1; i <= 3; i++)
            {
                int type = (int)spec["RwdType" + i], cnt = (int)spec["RwdCnt" + i] * (big ? Specs.OptionInt("DispatchBigRate") : 1);
                if (type == 0 || cnt == 0) continue;
                if (type == 10) level = AddExp(c, cnt);
                else Grant(c, type, 0, cnt, addCard);
            }
            a.Missions.Remove(m);
            FillMissions(a, c.Now);
            PutTotals(c);
            c.Result = DispatchJson(c, level);
        }

        /// <summary>Type 1: an ad cuts a mission's time by its AdTime; 0: the airship upgrade's by the airship's AdTime.</summary>
        private void DispatchAdvertising(Ctx c)
        {
            Account a = c.Acc;
            if (c.Int("Type") == 1)
            {
                MissionRec m = Mission(c);
                if (m.State != 1 || m.AdCnt <= 0) throw new GameError(10001, "no ad for this mission");
                m.AdCnt--;
                m.EndDate = Math.Max(m.StartDate, m.EndDate - (int)Specs.Row("dispatch_mission", "Idx", m.Spec)["AdTime"]);
            }
            else
            {
                JObject ship = AirshipSpec(a.AirshipLevel);
                if (a.AirshipUpgradeEnd == 0 || a.AirshipAdCnt >= (int)ship["AdCnt"]) throw new GameError(10001, "no ad for the airship");
                a.AirshipAdCnt++;
                a.AirshipUpgradeEnd = Math.Max(a.AirshipUpgradeStart, a.AirshipUpgradeEnd - (int)ship["AdTime"]);
            }
            c.Result = DispatchJson(c, null);
        }

        /// <summary>Starts the upgrade to the next level: Cost of CostType, UpgTime seconds.</summary>
        private void AirshipUpgrade(Ctx c)
        {
            Account a = c.Acc;
            if (a.AirshipUpgradeEnd > 0) throw new GameError(10001, "upgrade running");
            if (Specs.Row("spec_dispatch_airship", "Level", a.AirshipLevel + 1) == null) throw new GameError(10001, "airship at max level");
            JObject ship = AirshipSpec(a.AirshipLevel);
            Pay(c, (int)ship["CostType"], (int)ship["Cost"]);
            a.AirshipUpgradeStart = c.Now;
            a.AirshipUpgradeEnd = c.Now + (int)ship["UpgTime"];
            a.AirshipAdCnt = 0;
            c.Result = DispatchJson(c, null);
        }

        /// <summary>Type 0: the upgrade's time is up; 1: at once for ICCostCnt of ICCostType a minute left.</summary>
        private void AirshipComplete(Ctx c)
        {
            Account a = c.Acc;
            if (a.AirshipUpgradeEnd == 0) throw new GameError(10001, "no upgrade running");
            JObject ship = AirshipSpec(a.AirshipLevel);
            if (c.Int("Type") == 1)
            {
                long left = Math.Max(0, a.AirshipUpgradeEnd - c.Now);
                Pay(c, (int)ship["ICCostType"], (int)Math.Ceiling(left / 60.0 * (int)ship["ICCostCnt"]));
            }
            else if (a.AirshipUpgradeEnd > c.Now) throw new GameError(10001, "upgrade not finished");
            a.AirshipLevel++;
            a.AirshipUpgradeStart = a.AirshipUpgradeEnd = 0;
            a.AirshipAdCnt = 0;
            FillMissions(a, c.Now);
            c.Result = DispatchJson(c, null);
        }
    }
}
