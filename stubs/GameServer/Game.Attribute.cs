// Stand-in for the game's own server: talent pages (spec_attribute.json; attribute Idx is
// AttributeType + 1, as MNNetwork.Datainit reads it).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        // spec_attribute Idx of AttributeType.EXP, GOLD and BASIC_STON_GET (TypeEnum.cs order + 1).
        private const int AttrExp = 4, AttrGold = 5, AttrStone = 30;
        private const int MaxAttributePages = 5;

        private void RegisterAttributes()
        {
            On("user_get_attribute", c =>
            {
                int page = Page(c);
                c.Acc.AttributePage = page;
                c.Result = AttributePageJson(c.Acc, page);
            });
            On("user_set_attribute", SetAttribute);
            On("user_init_attribute", InitAttribute);
            On("user_buy_attribute_page", BuyAttributePage);
        }

        private int Page(Ctx c)
        {
            int page = c.Int("attribute_page");
            if (page < 1 || page > c.Acc.AttributePageCnt) throw new GameError(10001, "attribute page " + page);
            return page;
        }

        private JObject AttributeJson(Account a, AttributeRec r)
        {
            return new JObject { ["ca_uid"] = a.CaUid, ["page"] = r.Page, ["idx"] = r.Idx, ["point"] = r.Point };
        }

        private JObject AttributePageJson(Account a, int page)
        {
            return new JObject
            {
                ["attribute_page"] = page,
                ["attribute_info"] = new JArray(a.Attributes.Where(r => r.Page == page).OrderBy(r => r.Idx).Select(r => AttributeJson(a, r))),
            };
        }

        /// <summary>Points to place: level - 4 (CharacteristicManager), at most MaxPt an attribute.</summary>
        private void SetAttribute(Ctx c)
        {
            Account a = c.Acc;
            int page = Page(c);
            JArray info = c.P["attribute_info"] as JArray ?? new JArray();
            List<AttributeRec> list = new List<AttributeRec>();
            foreach (JToken t in info)
            {
                int idx = (int)t["idx"], point = (int)t["point"];
                if (point <= 0) continue;
                JObject spec = Specs.Row("spec_attribute", "Idx", idx);
                if (spec == null || point > (int)spec["MaxPt"]) throw new GameError(10001, "attribute " + idx + " point " + point);
                list.Add(new AttributeRec { Page = page, Idx = idx, Point = point });
            }
            if (list.Sum(r => r.Point) > Math.Max(0, a.Level - 4)) throw new GameError(10001, "more points than the level gives");
            a.Attributes.RemoveAll(r => r.Page == page);
            a.Attributes.AddRange(list);
            a.AttributePage = page;
            c.Result = AttributePageJson(a, page);
        }

        /// <summary>Clears a page for its placed points × UserAttributeResetCost gold.</summary>
        private void InitAttribute(Ctx c)
        {
            Account a = c.Acc;
            int page = Page(c);
            int placed = a.Attributes.Where(r => r.Page == page).Sum(r => r.Point);
            Pay(c, 1, placed * Specs.OptionInt("UserAttributeResetCost"));
            a.Attributes.RemoveAll(r => r.Page == page);
            c.Result = AttributePageJson(a, page);
        }

        /// <summary>A new page (up to 5) from level UserAttributeAdd_Lv, for (page number × 100) jewels (PopupCharactristicPage).
        /// The current page stays: the game tells it with user_get_attribute when the tree closes on another page.</summary>
        private void BuyAttributePage(Ctx c)
        {
            Account a = c.Acc;
            int page = c.Int("attribute_page");
            if (page != a.AttributePageCnt + 1 || page > MaxAttributePages) throw new GameError(10001, "attribute page " + page);
            if (a.Level < Specs.OptionInt("UserAttributeAdd_Lv")) throw new GameError(10001, "level too low for a page");
            Pay(c, 2, page * 100);
            a.AttributePageCnt = page;
            c.Result = AttributePageJson(a, page);
        }

        /// <summary>The current page's bonus on a reward: Value percent a point.</summary>
        private int AttributeBonus(Account a, int idx, int amount)
        {
            AttributeRec r = a.Attributes.FirstOrDefault(x => x.Page == a.AttributePage && x.Idx == idx);
            if (r == null || amount <= 0) return 0;
            JObject spec = Specs.Row("spec_attribute", "Idx", idx);
            return (int)(amount * (float)spec["Value"] * r.Point / 100f);
        }
    }
}
