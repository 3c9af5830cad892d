using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop from the lobby of an account past the tutorial, through the game's own
/// buttons, against the server stand-in: gold and jewel purchases, the shortage refusals, the
/// in-app purchase through the store stand-in, the rewarded ad watched to its daily limit, and the
/// spec fetched again after the day turns.
/// </summary>
public class ShopTests
{
    // A player's tap: a Button only answers while it is active, enabled and interactable.
    static void Tap(Component c) { c.GetComponent<Button>().OnPointerClick(new PointerEventData(null)); }

    static UIShopCell Cell(string product)
    {
        return UnityEngine.Object.FindObjectsOfType<UIShopCell>().First(c => c.name == product);
    }

    static string[] Texts(Component c)
    {
        return c.GetComponentsInChildren<Text>(false).Select(t => t.text).ToArray();
    }

    static Button Btn(Component root, string path) { return root.transform.Find(path).GetComponent<Button>(); }

    static void OpenShop(GameBoot game)
    {
        Tap(Btn(GameBoot.OpenCanvas(eCanavs.CvsLobby), "Btns/Shop"));
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsShop) != null, 300));
        game.RunUntil(() => false, 5);
    }

    // Taps a cell and the Buy button of the item popup it opens.
    static void Buy(string product)
    {
        Tap(Cell(product));
        Assert.NotNull(GameBoot.OpenCanvas(eCanavs.PopupShopItemInfo));
        Tap(PopupShopItemInfo.instance._btnBuy);
    }

    [Fact]
    public void BuyingGoldWithJewelsTakesThePriceAndShowsTheReward()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Gold = 5000; a.Jewel = 200; });
            OpenShop(game);
            Assert.Equal("1,000", Cell("gold_1000")._txtCnt.text);
            Assert.Equal("20", Cell("gold_1000")._txtPrice.text);

            Buy("gold_1000");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null, 300));
            game.RunUntil(() => false, 5);

            Assert.Equal(6000, account.Gold);
            Assert.Equal(180, account.Jewel);
            Assert.Contains("X1,000", Texts(PopupRewardCommon.instance));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupShopItemInfo));
            Tap(Btn(PopupRewardCommon.instance, "BoxEffectButton"));
            game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null && CvsTopBar.instance._txtGold.text == "6,000", 100);
            Assert.Equal("6,000", CvsTopBar.instance._txtGold.text);
            Assert.Equal("180", CvsTopBar.instance._txJewel.text);

            // A product with no daily limit stays for sale, and is bought again.
            Assert.False(Cell("gold_1000")._soldoutObj.activeSelf);
            Buy("gold_1000");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null, 300));
            game.RunUntil(() => false, 5);
            Assert.Equal(7000, account.Gold);
            Assert.Equal(160, account.Jewel);
            Tap(Btn(PopupRewardCommon.instance, "BoxEffectButton"));
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null && CvsTopBar.instance._txtGold.text == "7,000", 100));

            // The hot deal goes to the mailbox: the popup shows its mailbox button instead.
            int mails = account.Mails.Count;
            Tap(CvsShop.instance._btnHot);
            Tap(PopupShopItemInfo.instance._btnBuy);
            Assert.True(game.RunUntil(() => PopupShopItemInfo.instance._mailboxObj.activeSelf, 300));
            Assert.False(PopupShopItemInfo.instance._btnBuy.gameObject.activeSelf);
            Assert.Equal(100, account.Jewel);
            Assert.Equal(mails + 1, account.Mails.Count);
        }
    }

    [Fact]
    public void BuyingABoxOpensItAndCardsAreAddedOnBothSides()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Gold = 5000; a.Jewel = 500; });
            int cards = account.Cards.Values.Sum(c => c.Count);
            // The top bar's gold counter opens the shop too.
            Tap(CvsTopBar.instance._btnGold);
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsShop) != null, 300));
            game.RunUntil(() => false, 5);

            Buy("box_silver");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null && MNNetwork.instance._bNetworkIng == false, 300));
            game.RunUntil(() => false, 5);
            Assert.Equal(400, account.Jewel);
            Assert.True(account.Gold > 5000);
            // The box's cards (new ones, or pieces of owned ones) are added on both sides.
            Assert.True(account.Cards.Values.Sum(c => c.Count) > cards);
            Assert.All(account.Cards.Values, c => Assert.Equal(c.Piece, MNUserData.instance.GetUserCardData(c.Idx).piece));
            // Each tap shows the next thing out of the box; the last one closes the popup and the
            // box's gold reaches the top bar.
            for (int i = 0; i < 20 && GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null; i++)
            {
                Tap(Btn(PopupRewardCommon.instance, "BoxEffectButton"));
                game.RunUntil(() => false, 60);
            }
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupRewardCommon));
            Assert.Equal(Util.GetThousandCommaText(account.Gold), CvsTopBar.instance._txtGold.text);

            // A daily deal of card pieces, one a day: bought, then sold out.
            int pieces = account.Cards[27].Piece;
            Buy("daily_archer");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null, 300));
            game.RunUntil(() => false, 5);
            Assert.Contains("X10", Texts(PopupRewardCommon.instance));
            Assert.True(Cell("daily_archer")._soldoutObj.activeSelf);
            Assert.False(Cell("daily_archer").GetComponent<Button>().enabled);
            Assert.Equal(pieces + 10, account.Cards[27].Piece);
            Assert.Equal(pieces + 10, MNUserData.instance.GetUserCardData(27).piece);
        }
    }

    [Fact]
    public void TooLittleGoldOrJewelsIsRefusedAndNothingIsSpent()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Gold = 100; a.Jewel = 30; });
            Tap(CvsTopBar.instance._btnJewel);
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsShop) != null, 300));
            game.RunUntil(() => false, 5);
            int requests = game.Server.RequestCount;

            // The item popup's own check: its alert, the popup closed, nothing sent.
            Buy("gold_5500");
            Assert.Contains("Not enough jewels.", UnityEngine.Object.FindObjectsOfType<UISimpleAlert>().Select(a => a._txtDesc.text));
            Buy("daily_archer");
            Assert.Contains("Not enough gold.", UnityEngine.Object.FindObjectsOfType<UISimpleAlert>().Select(a => a._txtDesc.text));
            game.RunUntil(() => false, 30);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupShopItemInfo));
            Assert.Equal(requests, game.Server.RequestCount);

            // Jewels spent elsewhere: the screen still shows 30, the server has 10 and refuses
            // with 10501, which opens the charge popup; nothing is spent.
            account.Jewel = 10;
            Buy("gold_1000");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge) != null, 300));
            Assert.Equal(new[] { "Not enough jewels", "You do not have enough jewels." }, Texts(GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge)).Take(3).Where(t => t != "").ToArray());
            Assert.Equal(10, account.Jewel);
            Assert.Equal(100, account.Gold);

            Tap(Btn(GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge), "_btnGoToShop"));
            game.RunUntil(() => false, 30);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge));
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.CvsShop));
            Assert.Equal(eGoodsType.Jewel, MNUserData.instance._eGoods);
        }
    }

    [Fact]
    public void InAppPurchaseEndsUnpaidAndAPaidOneIsRefusedByTheServer()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Jewel = 50; });
            OpenShop(game);
            int requests = game.Server.RequestCount;

            Buy("jewel_550");
            Assert.True(PopupShopItemInfo.instance._buyProcessingBlockObj.activeSelf);
            Assert.True(game.RunUntil(() => !PopupShopItemInfo.instance._buyProcessingBlockObj.activeSelf, 30));
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.PopupShopItemInfo));
            Assert.Equal(requests, game.Server.RequestCount);

            // Only the test's own call makes the store's next purchase paid: the game sends the
            // receipt with game_buy_payment, which the server never verifies and refuses.
            UnityEngine.Purchasing.StandInStore.SetPurchaseResult(
                "{\"Store\":\"GooglePlay\",\"TransactionID\":\"t1\",\"Payload\":\"{\\\"json\\\":\\\"{}\\\",\\\"signature\\\":\\\"sig\\\"}\"}");
            Tap(PopupShopItemInfo.instance._btnBuy);
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupServerAlert) != null, 300));
            Assert.Equal(eServerAlertType.ERROR, PopupServerAlert.eAlertType);
            Assert.Contains("10902", ((PopupServerAlert)GameBoot.OpenCanvas(eCanavs.PopupServerAlert))._txtDesc.text);
            Assert.Equal(requests + 1, game.Server.RequestCount);
            Assert.Equal(50, account.Jewel);
            Assert.Equal(50, MNUserData.instance.jewel);
        }
    }

    [Fact]
    public void AnAdProductIsWatchedUntilItsDailyLimit()
    {
        using (GameBoot game = new GameBoot())
        {
            // One of today's three views is already watched: the server's spec shows two left.
            GameServer.Account account = game.BootToLobby(a => { a.Gold = 1000; a.ShopBuys[301] = 1; });
            OpenShop(game);
            UIShopCell cell = Cell("daily_gold_ad");
            Assert.Equal("2/3", cell._txtAdsCnt.text);

            // The button opens once a rewarded ad has loaded; with the host's Dev settings the
            // reward is granted at once and the product is bought.
            foreach (string left in new[] { "1/3", "0/3" })
            {
                Assert.True(game.RunUntil(() => cell.GetComponent<Button>().interactable, 120));
                Tap(cell);
                Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null && MNNetwork.instance._bNetworkIng == false, 300));
                game.RunUntil(() => false, 5);
                Assert.Equal(left, cell._txtAdsCnt.text);
                Tap(Btn(PopupRewardCommon.instance, "BoxEffectButton"));
                game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null, 100);
            }
            Assert.Equal(2000, account.Gold);
            Assert.Equal(3, account.ShopBuys[301]);
            // At its limit: sold out, the button off, the time to the daily reset shown.
            Assert.True(cell._soldoutObj.activeSelf);
            Assert.False(cell.GetComponent<Button>().enabled);
            Assert.True(cell._adsRemainTimeObj.activeSelf);
        }
    }

    [Fact]
    public void ShopSpecIsFetchedAgainOnceTheDayHasTurned()
    {
        using (GameBoot game = new GameBoot())
        {
            long dayEnd = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 + 1) * 86400;
            long now = dayEnd - 1;
            game.Server.Game.Clock = () => now;
            // Today's daily card deal is already bought: sold out until the day turns.
            game.BootToLobby(a => { a.Gold = 1000; a.ShopBuys[302] = 1; });
            Assert.Equal(0, MNSpecData.instance._shopInfoDic[eShopType.SEC_DAILY].First(i => i.Idx == 302).MaxCnt);

            // The player looks in the shop before the day turns and goes back to the lobby.
            OpenShop(game);
            int cells = CvsShop.instance.GetComponentsInChildren<UIShopCell>().Length;
            Tap(Btn(CvsTopBar.instance, "BtnBack"));
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsShop) == null, 30));

            Assert.True(game.RunUntil(() => { Thread.Sleep(10); return MNUserData.instance._expireRefreshTime <= 0; }, 500));
            now = dayEnd + 5;
            OpenShop(game);
            // The new day's products replace the old cells: each shows once.
            Assert.Equal(cells, CvsShop.instance.GetComponentsInChildren<UIShopCell>().Length);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UIShopCell>(), c => c.name == "daily_archer");
            Assert.False(Cell("daily_archer")._soldoutObj.activeSelf);
            Assert.True(Cell("daily_archer").GetComponent<Button>().enabled);
        }
    }
}
