/*
 * Drives the lobby's talent tree through its own buttons and checks that three views agree: the
 * screen's point texts, the account's saved talents and page, and what StatsAttribute reports.
 * Small helpers find the open screen's cells and plus panel, tap them, and play frames until a
 * condition holds: Answered waits out a network request, while Open and Back wait for the canvas
 * to appear or close. Spend, Save and Panel read the open Screen, so they only work after Open.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The talent tree (CvsCharacteristic) from the lobby's talent button, against the server stand-in.
/// Talent 1 is BOSS_COOLDOWN: 1 second off the hero skill cooldown a point (spec_attribute).
/// </summary>
public class TalentTests
{
    /// <summary>
    /// Null while the talent canvas is closed; the tests wait on Screen != null or Screen == null
    /// to know when it opened or closed.
    /// </summary>
    static CharacteristicManager Screen { get { return (CharacteristicManager)GameBoot.OpenCanvas(eCanavs.CvsCharacteristic); } }

    static CharacteristicCellData Cell(int idx)
    {
        // Talent idx is 1-based and the page's cell list is 0-based, so talent 1 is cell[0].
        return Screen.PageObj.GetComponent<CharateristicBg>().cell[idx - 1].GetComponent<CharacteristicCellData>();
    }

    static CharacteristicPlusButton Panel { get { return Screen._btnIconPlus.GetComponent<CharacteristicPlusButton>(); } }

    // Taps a cell, then its plus button that many times.
    static void Spend(int idx, int points)
    {
        Cell(idx).iconimg.GetComponent<Button>().onClick.Invoke();
        // Presses past the talent's cap or past the points left add nothing, as the tests below
        // assert.
        for (int i = 0; i < points; i++) Panel.btn.onClick.Invoke();
    }

    // Plays frames until the game has the answer to the request it sent.
    static void Answered(GameBoot game)
    {
        // _bNetworkIng is true while a request is in flight, so this returns once the reply has
        // been handled or the limit of 100 runs out.
        game.RunUntil(() => !MNNetwork.instance._bNetworkIng, 100);
    }

    // The server's saved talents, as page:idx=points.
    static string Saved(GameServer.Account account)
    {
        // The account's saved talents, read straight from the server's records rather than the
        // screen, so they show what Save actually stored.
        return string.Join(",", account.Attributes.Select(r => r.Page + ":" + r.Idx + "=" + r.Point));
    }

    // The lobby's talent button.
    static void Open(GameBoot game)
    {
        CvsLobby.instance.transform.Find("Btns/Talent").GetComponent<Button>().onClick.Invoke();
        // The tree opens through the lobby, so the frames must run before Screen is read.
        game.RunUntil(() => Screen != null, 30);
    }

    static void Save(GameBoot game)
    {
        Screen.SaveBtn.GetComponent<Button>().onClick.Invoke();
        // Saving sends a request; callers read the account only after the reply.
        Answered(game);
    }

    static void OpenOnPage(GameBoot game, int page)
    {
        Open(game);
        // Toggle buttons are 0-based, so page 2 is characteristicToggleList[1].
        Screen.characteristicToggleList[page - 1].GetComponent<Button>().onClick.Invoke();
    }

    static void Back(GameBoot game)
    {
        CvsTopBar.instance.transform.Find("BtnBack").GetComponent<Button>().onClick.Invoke();
        // The screen may take frames to close, and it does not close at all while a save prompt is
        // waiting.
        game.RunUntil(() => Screen == null, 60);
    }

    [Fact]
    public void SpentAndSavedTalentsCountThroughStatsAttributeAfterTheGameLoadsThem()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Level = 12; a.Jewel = 1000; });
            Open(game);
            // At level 12 the tree starts with 8 points.
            Assert.Equal("8", Screen.txtAllPoint.text);

            // Talent 1 takes at most 5 points (MaxPt).
            Spend(1, 6);
            // Six presses spend only 5 points, the cap: 8 - 5 = 3 left.
            Assert.Equal("3", Screen.txtAllPoint.text);
            // Five points at 1 second each give -5 s.
            Assert.Equal("Hero skill cooldown -5 s", Panel._txtDescription.text);
            Save(game);
            Assert.Equal("1:1=5", Saved(account));
            Assert.Equal(5f, StatsAttribute.Boss_CoolDown_AttributeLoad());

            // A second page, bought for 200 jewels, opens empty.
            Screen.plusObj.GetComponent<Button>().onClick.Invoke();
            PopupCharactristicPage buy = (PopupCharactristicPage)GameBoot.OpenCanvas(eCanavs.PopupPagePurchase);
            Assert.Equal("200", buy.TxtCost.text);
            // The condition is never true, so this just plays two frames to let the popup settle
            // before its button is tapped.
            game.RunUntil(() => false, 2);
            buy.btn.onClick.Invoke();
            game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupPagePurchase) == null, 60);
            // The page costs 200 of the 1000 jewels: 1000 - 200 = 800.
            Assert.Equal(800, account.Jewel);
            Assert.Equal(2, account.AttributePageCnt);
            Assert.Equal("8", Screen.txtAllPoint.text);
            // StatsAttribute reads the page on show, and page 2 is empty.
            Assert.Equal(0f, StatsAttribute.Boss_CoolDown_AttributeLoad());

            // Back on page 1 before leaving: the page the tree opened on stays, and counts.
            Screen.characteristicToggleList[0].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("3", Screen.txtAllPoint.text);
            Back(game);
            Assert.Equal(1, account.AttributePage);
            Assert.Equal(5f, StatsAttribute.Boss_CoolDown_AttributeLoad());

            // Leaving on another page has the game load that page (user_get_attribute); its saved
            // talents are what counts then.
            OpenOnPage(game, 2);
            // Leaving while on page 2 makes it the account's active page, so page 1's cooldown no
            // longer counts.
            Back(game);
            Assert.Equal(2, account.AttributePage);
            Assert.Equal(0f, StatsAttribute.Boss_CoolDown_AttributeLoad());
            OpenOnPage(game, 1);
            Back(game);
            Assert.Equal(1, account.AttributePage);
            Assert.Equal(5f, StatsAttribute.Boss_CoolDown_AttributeLoad());
        }
    }

    [Fact]
    public void AResetClearsThePageForItsPriceInGold()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.Level = 12; a.Gold = 1000;
                a.Attributes.Add(new GameServer.AttributeRec { Page = 1, Idx = 1, Point = 3 });
            });
            // Talents saved before boot count as soon as the lobby is reached.
            Assert.Equal(3f, StatsAttribute.Boss_CoolDown_AttributeLoad());
            Open(game);
            // A reset costs 300 gold a point: 3 points × 300 = 900.
            Assert.Equal("900", Screen.txtResetcoin.text);

            Screen.InitButton.onClick.Invoke();
            Answered(game);
            // 1000 - 900 = 100 gold left, and all 8 points come back.
            Assert.Equal(100, account.Gold);
            Assert.Equal("8", Screen.txtAllPoint.text);
            Assert.Equal(0f, StatsAttribute.Boss_CoolDown_AttributeLoad());

            // A point saved again costs 300 to reset, more than the 100 gold left: refused.
            Spend(1, 1);
            Save(game);
            Screen.InitButton.onClick.Invoke();
            PopupGoldJewelCharge shortage = (PopupGoldJewelCharge)GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge);
            Assert.Contains(shortage.GetComponentsInChildren<Text>(), t => t.text == "You do not have enough gold.");
            // Plays frames so that any request would have gone through; gold and the saved talent
            // staying the same show that nothing was sent.
            game.RunUntil(() => false, 30);
            Assert.Equal(100, account.Gold);
            Assert.Equal("1:1=1", Saved(account));
        }
    }

    [Fact]
    public void NoPointLeftAddsNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => a.Level = 6);
            Open(game);

            // At level 6 only 2 points exist, so the third press adds nothing.
            Spend(1, 3);
            Assert.Equal("0", Screen.txtAllPoint.text);
            Assert.Equal(2, Cell(1).point);
            // Leaving with unsaved points asks to save them first.
            Back(game);
            PopupCharacteristicSave ask = (PopupCharacteristicSave)GameBoot.OpenCanvas(eCanavs.PopupAttributeSave);
            game.RunUntil(() => false, 2);
            // Confirming the prompt saves the unsaved points before the screen closes.
            ask.btn.onClick.Invoke();
            game.RunUntil(() => Screen == null, 60);
            Assert.Equal("1:1=2", Saved(account));

            // With no point left a tapped cell offers no plus button, and nothing more is saved.
            Open(game);
            Cell(2).iconimg.GetComponent<Button>().onClick.Invoke();
            // With 0 points left the plus button stays hidden and Save stays disabled.
            Assert.False(Panel.btn.gameObject.activeSelf);
            Assert.False(Screen.SaveBtn.GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void TheMasteryButtonExplainsTheMasteryCells()
    {
        using (GameBoot game = new GameBoot())
        {
            game.BootToLobby(a => a.Level = 12);
            // Press taps the button found by its path under the lobby, in one call.
            GameBoot.Press(CvsLobby.instance, "Btns/Talent");
            game.RunUntil(() => Screen != null, 30);
            Screen.PageObj.transform.Find("MasterDescription").GetComponent<Button>().onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupMasterDescription) != null, 30));
            Assert.StartsWith("Masteries: the four mastery cells", GameBoot.OpenCanvas(eCanavs.PopupMasterDescription).GetComponentInChildren<Text>().text);
        }
    }

    [Fact]
    public void BelowItsLevelTheTreeStaysShut()
    {
        using (GameBoot game = new GameBoot())
        {
            game.BootToLobby(a => a.Level = 4);
            CvsLobby.instance.transform.Find("Btns/Talent").GetComponent<Button>().onClick.Invoke();
            // Plays a few frames so that a screen which was going to open would have had time to
            // do so.
            game.RunUntil(() => false, 5);
            Assert.Null(Screen);
            // Level 4 is below the level-5 unlock, so the tap shows the lock text instead of
            // opening the tree.
            Assert.Equal("Opens at level 5.", game.LobbyLockText("TalentUnlockDes"));
        }
    }
}
