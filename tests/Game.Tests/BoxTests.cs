using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The boxes and stones from the lobby: the w-stone chest cells, the stone doubler and the slot
/// boxes, through the game's own buttons against the server stand-in.
/// </summary>
public class BoxTests
{
    [Fact]
    public void WstoneChestOpensAndThePopupShowsWhatTheServerDrew()
    {
        using (GameBoot game = new GameBoot())
        {
            // With 250 stones the cell shows 2 boxes. Opening one takes 100 stones, leaving 150,
            // which shows as 50/100 and 1 box. So the box count is the stones divided by 100, and
            // the remainder shows over 100.
            GameServer.Account account = game.BootToLobby(a => a.WStone = 250);
            long gold = account.Gold;
            // The pieces are summed before opening, so the difference afterwards is the number of
            // card pieces the server drew.
            int pieces = account.Cards.Values.Sum(c => c.Count);
            UIWstoneCell cell = ((CvsBottomChest)GameBoot.OpenCanvas(eCanavs.CvsBottomChest))._stoneList[(int)eWstoneType.Wstone];
            Assert.Equal("2", cell._txtBoxCnt.text);

            cell._btn.onClick.Invoke();
            string[] shown = OpenRewardPopup(game);

            Assert.Equal(150, account.WStone);
            // The first count is the gold, shown as X followed by the comma-formatted gain. Every
            // later count is X followed by a number of card pieces, and Substring(1) drops the X.
            Assert.Equal("X" + Util.GetThousandCommaText((int)(account.Gold - gold)), shown[0]);
            Assert.Equal(account.Cards.Values.Sum(c => c.Count) - pieces, shown.Skip(1).Sum(s => int.Parse(s.Substring(1))));
            Assert.Equal("50/100", cell._txtCnt.text);
            Assert.Equal("1", cell._txtBoxCnt.text);
            CvsTopBar bar = (CvsTopBar)GameBoot.OpenCanvas(eCanavs.CvsTopBar);
            // The top bar takes frames to catch up with the new gold, so this waits instead of
            // checking at once.
            Assert.True(game.RunUntil(() => bar._txtGold.text == Util.GetThousandCommaText(account.Gold), 200));
        }
    }

    [Fact]
    public void WstoneChestWithTooFewStonesDoesNotOpen()
    {
        using (GameBoot game = new GameBoot())
        {
            // 99 stones is one short of the 100 a box takes, so the cell shows 0 boxes.
            GameServer.Account account = game.BootToLobby(a => a.WStone = 99);
            UIWstoneCell cell = ((CvsBottomChest)GameBoot.OpenCanvas(eCanavs.CvsBottomChest))._stoneList[(int)eWstoneType.Wstone];
            int requests = game.Server.RequestCount;

            cell._btn.onClick.Invoke();
            // Frames run here so that any request the tap made would have gone out before the
            // count is compared.
            game.RunUntil(() => false, 30);

            Assert.Equal("0", cell._txtBoxCnt.text);
            Assert.Equal(requests, game.Server.RequestCount);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupRewardCommon));
            Assert.Equal(99, account.WStone);
        }
    }

    [Fact]
    public void StoneDoublerIsBoughtAndDoublesTheNextStagesStones()
    {
        using (GameBoot game = new GameBoot())
        {
            // 80 jewels: the doubler takes 50, leaving 30, and adds 100 doubled stones.
            GameServer.Account account = game.BootToLobby(a => a.Jewel = 80);
            CvsBottomChest chest = (CvsBottomChest)GameBoot.OpenCanvas(eCanavs.CvsBottomChest);
            Text left = CvsLobby.instance.transform.Find("BannerStoneDoubler/_txtRemainCount").GetComponent<Text>();
            Assert.Equal("Left: 0", left.text);

            chest._btnDoubleBuy.onClick.Invoke();
            Assert.True(game.RunUntil(() => left.text.EndsWith(" 100"), 200));
            Assert.Equal(30, account.Jewel);
            Assert.Equal(100, account.WStoneDouble);
            Assert.Equal("100", chest._txtDoubleStone.text);

            // A stage's end, as the server counts it: stage 1's first clear gives 35 stones, all
            // doubled from the balance. The game reads the reply's stones as for every reply.
            Assert.Equal(0, Handle(game, account, "game_stage_start", new JObject { ["Index"] = 1 })["error_code"]);
            // stage_result 1, 0, 0 is a first clear. Its 35 stones are all taken from the doubled
            // balance and added twice: 35 used, 70 added, 100 - 35 = 65 left.
            JObject end = Handle(game, account, "game_stage_end", new JObject { ["stage_result"] = new JArray(1, 0, 0), ["clear_time"] = 10 });
            Assert.Equal(35, end["common_goods"]["use_w_stone_double"]);
            Assert.Equal(70, end["common_goods"]["add_w_stone"]);
            Assert.Equal(65, account.WStoneDouble);
            // The reply is parsed into the game's own packet type and passed to CommonStone, so
            // the banner and the game's stone count follow the server.
            MNNetwork.instance.CommonStone(JsonUtility.FromJson<PacketDataGameStageEnd>(end.ToString()));
            Assert.True(game.RunUntil(() => left.text.EndsWith(" 65"), 200));
            Assert.Equal(account.WStone, MNUserData.instance.w_stone);

            // A tap on the lobby's banner opens the shop at the stone doubler (_eGoods is its section).
            CvsLobby.instance.transform.Find("BannerStoneDoubler").GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsShop) != null, 300));
            Assert.Equal(eGoodsType.WSDouble, MNUserData.instance._eGoods);
            Assert.Equal("65", CvsShop.instance._txtStoneMyCnt.text);
        }
    }

    [Fact]
    public void StoneDoublerWithTooFewJewelsShowsTheChargePopup()
    {
        using (GameBoot game = new GameBoot())
        {
            // 49 is one below the doubler's 50-jewel price, so nothing is bought.
            GameServer.Account account = game.BootToLobby(a => a.Jewel = 49);
            ((CvsBottomChest)GameBoot.OpenCanvas(eCanavs.CvsBottomChest))._btnDoubleBuy.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge) != null, 200));

            Assert.Equal("Not enough jewels", GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge).transform.Find("_txtTitle").GetComponent<Text>().text);
            Assert.Equal(49, account.Jewel);
            Assert.Equal(0, account.WStoneDouble);
        }
    }

    [Fact]
    public void SlotBoxesOpenWhenReadyOrEarlyForJewelsAndAreRemoved()
    {
        using (GameBoot game = new GameBoot())
        {
            // 50 jewels: opening the 10-minute box early costs 10 and leaves 40. Removing a box
            // costs nothing, so the jewels stay at 40.
            GameServer.Account account = BootWithSlotBoxes(game, 50);
            CvsBoxSlot slots = (CvsBoxSlot)MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot);
            // A few frames let the slots read their boxes and fill their timers.
            game.RunUntil(() => false, 3);
            UIBox ready = slots.uIBoxes[0], timed = slots.uIBoxes[1], removed = slots.uIBoxes[2];
            Assert.True(ready._btnReceive.gameObject.activeSelf);
            // The server clock is frozen, so 600 seconds to go reads exactly 10:00.
            Assert.Equal("10:00", timed._txtTime.text);
            Assert.Equal("10", timed._txtGem.text);

            long gold = account.Gold;
            ready._btnReceive.onClick.Invoke();
            string[] shown = OpenRewardPopup(game);
            Assert.Equal("X" + Util.GetThousandCommaText((int)(account.Gold - gold)), shown[0]);
            Assert.Equal(0, account.Slots[0].BoxIdx);
            Assert.False(ready._goGroup.activeSelf);

            timed._btnJewelOpen.onClick.Invoke();
            PopupRewardBoxInfo info = (PopupRewardBoxInfo)GameBoot.OpenCanvas(eCanavs.PopupRewardBoxInfo);
            game.RunUntil(() => false, 3);
            Assert.Equal("Steel box", info._txtChestName.text);
            Assert.Equal("10", info._txtJewelCost.text);
            // The box's reward range shows as one of the popup's item values.
            Assert.Contains("150 ~ 300", info.module.itemList.Select(m => m.valueText.text));
            info._btnOpen.onClick.Invoke();
            OpenRewardPopup(game);
            Assert.Equal(40, account.Jewel);
            Assert.Equal(0, account.Slots[1].BoxIdx);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupRewardBoxInfo));
            Assert.False(timed._goGroup.activeSelf);

            removed._btnJewelOpen.onClick.Invoke();
            // The same popup object is used again for the third slot, since the info canvas
            // reopens on the earlier reference.
            info._btnRemove.onClick.Invoke();
            PopupCommon confirm = (PopupCommon)GameBoot.OpenCanvas(eCanavs.PopupCommon2);
            Assert.Equal("Remove box", confirm._txtTitle.text);
            // The first button of the confirm popup agrees to the removal.
            confirm.buttons[0].onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardBoxInfo) == null, 200));
            game.RunUntil(() => false, 3);
            Assert.Equal(0, account.Slots[2].BoxIdx);
            Assert.False(removed._goGroup.activeSelf);
            Assert.Equal("Box removed.", GameBoot.LastAlert());
            Assert.Equal(40, account.Jewel);
        }
    }

    [Fact]
    public void SlotBoxEarlyOpenWithTooFewJewelsShowsTheChargePopup()
    {
        using (GameBoot game = new GameBoot())
        {
            // 9 jewels is one below the 10 the early opening costs.
            GameServer.Account account = BootWithSlotBoxes(game, 9);
            CvsBoxSlot slots = (CvsBoxSlot)MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot);
            slots.uIBoxes[1]._btnJewelOpen.onClick.Invoke();
            ((PopupRewardBoxInfo)GameBoot.OpenCanvas(eCanavs.PopupRewardBoxInfo))._btnOpen.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge) != null, 200));

            Assert.Equal("You do not have enough jewels.", GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge).transform.Find("_txtContent").GetComponent<Text>().text);
            Assert.Equal(9, account.Jewel);
            // The box stays in its slot both on the server and in the game's own list.
            Assert.Equal(102, account.Slots[1].BoxIdx);
            Assert.Equal(102, MNUserData.instance._userBoxIdxList[1]);
        }
    }

    /// <summary>
    /// A lobby account whose slots hold a box ready to open (101), one with 10 minutes to go (102)
    /// and one with an hour (103), on a stopped server clock.
    /// </summary>
    private static GameServer.Account BootWithSlotBoxes(GameBoot game, int jewels)
    {
        // The clock is read once and replaced by a constant before booting, so every OpenAt below
        // and every remaining time the game shows stays fixed.
        long now = game.Server.Game.Clock();
        game.Server.Game.Clock = () => now;
        return game.BootToLobby(a =>
        {
            a.Jewel = jewels;
            // OpenAt one second in the past makes this box ready to open. The other two are 600
            // and 3600 seconds ahead.
            a.Slots[0].BoxIdx = 101; a.Slots[0].OpenAt = now - 1;
            a.Slots[1].BoxIdx = 102; a.Slots[1].OpenAt = now + 600;
            a.Slots[2].BoxIdx = 103; a.Slots[2].OpenAt = now + 3600;
        });
    }

    private static JObject Handle(GameBoot game, GameServer.Account account, string cmd, JObject prms)
    {
        // The account's uid and token are written into the given object, so the server takes the
        // command as coming from that account.
        prms["ca_uid"] = account.CaUid;
        prms["token_key"] = account.TokenKey;
        return game.Server.Game.Handle(cmd, prms);
    }

    /// <summary>
    /// Taps the box-opening popup as a player does until the reward list shows, returns the list's
    /// counts ("X" and the number), and taps once more to claim it.
    /// </summary>
    private static string[] OpenRewardPopup(GameBoot game)
    {
        PopupRewardCommon popup = null;
        // This waits for the popup and also for its tap button to become active, so the first tap
        // below is not lost.
        Assert.True(game.RunUntil(() => (popup = (PopupRewardCommon)GameBoot.OpenCanvas(eCanavs.PopupRewardCommon)) != null
            && popup.transform.Find("BoxEffectButton").gameObject.activeSelf, 200));
        Button tap = popup.transform.Find("BoxEffectButton").GetComponent<Button>();
        GameObject result = popup.transform.Find("RewardResult").gameObject;
        int frame = 0;
        // Taps every 20 frames, up to 1000 frames, until the reward list becomes visible.
        Assert.True(game.RunUntil(() => { if (++frame % 20 == 0) tap.onClick.Invoke(); return result.activeInHierarchy; }, 1000));
        // Each child of the slot layout holds one reward, and its _count text is read in layout
        // order.
        string[] shown = popup.transform.Find("RewardResult/SlotLayout").Cast<Transform>()
            .Select(t => t.Find("_count").GetComponent<Text>().text).ToArray();
        // One more tap claims the rewards, and the popup is expected to close within 30 frames.
        tap.onClick.Invoke();
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null, 30));
        return shown;
    }
}
