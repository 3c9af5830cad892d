// Stand-in for the game's own server: the shop, store payments (always refused) and the boxes
// (stone chests, box slots).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        private void RegisterShop()
        {
            On("game_buy_product", BuyProduct);
            // A store receipt is never verified here: the purchase is refused as unpaid.
            On("game_buy_payment", c => { throw new GameError(10902, "store payments are not verified by this server: unpaid"); });
            On("reward_open_box", OpenStoneBox);
            On("reward_open_box_slot", OpenSlotBox);
            On("reward_open_box_slot_jewel", OpenSlotBoxJewel);
            On("user_slot_remove", RemoveSlot);
            On("user_slot_box", c => c.Result = new JObject { ["user_slot_box"] = SlotBoxJson(c.Acc, c.Now), ["spec_slot_box"] = new JArray() });
        }

        /// <summary>
        /// A spec_shop product: price by PriceType (1 gold → 10502, 2 jewel → 10501, 3 ad: free,
        /// counted against MaxCnt; 4 is a store product and goes through game_buy_payment), then
        /// ItemCnt of ItemType/ItemIdx (a box is rolled ItemCnt times), or a mail of them for a
        /// special or hot deal.
        /// </summary>
        private void BuyProduct(Ctx c)
        {
            Account a = c.Acc;
            int idx = c.Int("Idx");
            JObject row = Specs.ShopItems().FirstOrDefault(r => (int)r["Idx"] == idx);
            if (row == null) throw new GameError(10001, "no product " + idx);
            if ((int)row["ItemType"] != c.Int("ItemType")) throw new GameError(10001, "product " + idx + " item type differs");
            int priceType = (int)row["PriceType"];
            if (priceType == 4) throw new GameError(10902, "store product " + idx + ": unpaid");
            int max = (int)row["FixMaxCnt"], bought;
            a.ShopBuys.TryGetValue(idx, out bought);
            if (max > 0 && bought >= max) throw new GameError(10601, "product " + idx + " sold out today");
            if (priceType != 3) Pay(c, priceType, (int)Math.Round((float)row["Price"]));
            a.ShopBuys[idx] = bought + 1;

            JObject addCard = NewAddCard();
            int type = (int)row["ItemType"], cnt = (int)row["ItemCnt"];
            // Special and hot deals go to the mailbox (the shop shows its mailbox button after them).
            if ((int)row["Section"] <= 2) SendMail(a, c.Now, type, (int)row["ItemIdx"], cnt, "MSG_TYPE_BUYR", 30);
            else if (type == 5) for (int i = 0; i < cnt; i++) OpenBox(c, (int)row["ItemIdx"], addCard);
            else Grant(c, type, (int)row["ItemIdx"], cnt, addCard);
            // MaxCnt left to buy today; a product with no daily limit keeps its row's -1 (0 is sold out).
            c.Result = new JObject { ["add_card"] = addCard, ["MaxCnt"] = max > 0 ? max - bought - 1 : (int)row["MaxCnt"] };
        }

        /// <summary>type 0: WstoneOpenCnt w_stone opens box WstoneBoxIdx; type 1: SWstoneOpenCnt sw_stone, SWstoneBoxIdx.</summary>
        private void OpenStoneBox(Ctx c)
        {
            Account a = c.Acc;
            bool star = c.Int("type") == 1;
            int need = Specs.OptionInt(star ? "SWstoneOpenCnt" : "WstoneOpenCnt");
            int box = Specs.OptionInt(star ? "SWstoneBoxIdx" : "WstoneBoxIdx");
            if ((star ? a.SwStone : a.WStone) < need) throw new GameError(10001, "not enough stones");
            if (star) { a.SwStone -= need; c.Goods["sw_stone"] = a.SwStone; c.Delta("use_sw_stone", need); }
            else { a.WStone -= need; c.Goods["w_stone"] = a.WStone; c.Delta("use_w_stone", need); }
            JObject addCard = NewAddCard();
            OpenBox(c, box, addCard);
            c.Result = new JObject { ["add_card"] = addCard };
        }

        /// <summary>slot 1-7: a box whose time is up; refresh 1: the free box, which comes back after its OpenTime.</summary>
        private void OpenSlotBox(Ctx c)
        {
            Account a = c.Acc;
            SlotRec slot = c.Int("refresh") == 1 ? a.RefreshBox : SlotAt(a, c.Int("slot"));
            if (slot.BoxIdx == 0) throw new GameError(10001, "empty slot");
            if (slot.OpenAt > c.Now) throw new GameError(10001, "box not ready");
            JObject addCard = NewAddCard();
            int box = slot.BoxIdx;
            OpenBox(c, box, addCard);
            if (slot == a.RefreshBox) slot.OpenAt = c.Now + BoxOpenTime(box);
            else slot.BoxIdx = 0;
            c.Result = new JObject { ["add_card"] = addCard, ["user_slot_box"] = SlotBoxJson(a, c.Now) };
        }

        /// <summary>
        /// Opens a box before its time for one jewel per started minute left, the price the client
        /// shows (GameUtils.GetJewelCostForBoxOpen).
        /// </summary>
        private void OpenSlotBoxJewel(Ctx c)
        {
            Account a = c.Acc;
            SlotRec slot = SlotAt(a, c.Int("slot"));
            if (slot.BoxIdx == 0) throw new GameError(10001, "empty slot");
            long left = Math.Max(0, slot.OpenAt - c.Now);
            Pay(c, 2, (int)((left + 59) / 60));
            JObject addCard = NewAddCard();
            OpenBox(c, slot.BoxIdx, addCard);
            slot.BoxIdx = 0;
            slot.OpenAt = 0;
            c.Result = new JObject { ["add_card"] = addCard, ["user_slot_box"] = SlotBoxJson(a, c.Now) };
        }

        private void RemoveSlot(Ctx c)
        {
            int n = c.Int("slot");
            SlotRec slot = SlotAt(c.Acc, n);
            slot.BoxIdx = 0;
            slot.OpenAt = 0;
            c.Result = new JObject
            {
                ["remove_slot"] = n,
                ["user_slot_box"] = SlotBoxJson(c.Acc, c.Now),
                ["spec_slot_box"] = new JArray(),
            };
        }

        private SlotRec SlotAt(Account a, int slot)
        {
            if (slot < 1 || slot > a.Slots.Length) throw new GameError(10001, "slot " + slot);
            return a.Slots[slot - 1];
        }

        private int BoxOpenTime(int box)
        {
            JObject row = Specs.Row("spec_reward_box", "BoxIdx", box);
            return row == null ? 0 : (int)row["OpenTime"];
        }

        private JObject SlotBoxJson(Account a, long now)
        {
            JObject j = new JObject { ["mid"] = a.CaUid, ["ca_uid"] = a.CaUid };
            for (int i = 0; i < a.Slots.Length; i++)
            {
                string k = "slot_" + (i + 1);
                j[k + "_idx"] = a.Slots[i].BoxIdx;
                j[k + "_date"] = DateTime(a.Slots[i].OpenAt);
                j[k + "_time"] = (int)Math.Max(0, a.Slots[i].OpenAt - now);
            }
            j["slot_6_state"] = 1;
            j["slot_7_state"] = 1;
            j["refresh_1_idx"] = a.RefreshBox.BoxIdx;
            j["refresh_1_date"] = DateTime(a.RefreshBox.OpenAt);
            j["refresh_1_time"] = (int)Math.Max(0, a.RefreshBox.OpenAt - now);
            return j;
        }
    }
}
