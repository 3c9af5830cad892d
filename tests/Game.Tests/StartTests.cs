/*
 * Drives the game's startup through GameBoot: frames are stepped with RunUntil, then the tests
 * read the open canvases, the active scene and the server's request count. A plain boot halts at
 * the package check. BootPastPackageCheck gets past it, so sign-in reaches tutorial stage 1, or
 * the lobby for an account BootToLobby has set up. Raising the server's version spec brings the
 * update alert instead.
 */
using Xunit;

/// <summary>
/// The start and the sign-in behind the package check, through the game's own code, on the
/// host's scene table and the game server stand-in.
/// </summary>
public class StartTests
{
    [Fact]
    public void BootStopsAtThePackageCheckAndSendsNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupServerAlert) != null));
            // The condition never holds, so this runs 150 more frames, giving any late request
            // time to be counted below.
            game.RunUntil(() => false, 150);

            Assert.Equal(GameScenes.Intro, GameBoot.ActiveScene);
            Assert.Equal(eServerAlertType.INVALIDPACKAGE, PopupServerAlert.eAlertType);
            PopupServerAlert alert = (PopupServerAlert)GameBoot.OpenCanvas(eCanavs.PopupServerAlert);
            Assert.Equal("Quit", alert._txtBtn.text);
            // Nothing at all reaches the server while the package check blocks the boot.
            Assert.Equal(0, game.Server.RequestCount);
        }
    }

    [Fact]
    public void NewAccountSignsInAsGuestAndGoesToTutorialStage1()
    {
        using (GameBoot game = new GameBoot())
        {
            Assert.True(game.BootPastPackageCheck());
            // Waiting for the initial sends as well as the scene means the user data read below
            // has arrived.
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && MNNetwork.isInitSendingFinished));

            Assert.NotEqual(0, MNUserData.instance.cauid);
            Assert.NotNull(game.Server.Game.GetAccount(MNUserData.instance.cauid));
            Assert.Equal(1, MNUserData.instance.tutorial_step);
            Assert.Equal(1, MNSpecData.instance._stageData.Idx);
        }
    }

    [Fact]
    public void AccountPastTheTutorialSignsInToTheLobby()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { a.Gold = 12345; a.Level = 7; });

            Assert.Equal(account.CaUid, MNUserData.instance.cauid);
            Assert.Equal(12345, MNUserData.instance.gold);
            Assert.Equal(7, MNUserData.instance.level);
            CvsTopBar topBar = (CvsTopBar)GameBoot.OpenCanvas(eCanavs.CvsTopBar);
            // Compared with Util's own formatting rather than a literal, so the expected text
            // follows whatever separator it uses.
            Assert.Equal(Util.GetThousandCommaText(12345), topBar._txtGold.text);
            Assert.Equal("7", topBar._txtLevel.text);
        }
    }

    [Fact]
    public void NewerServerVersionOpensTheUpdateAlert()
    {
        using (GameBoot game = new GameBoot())
        {
            // The alert can only come from the server's answer, which is why exactly one request
            // is expected below.
            game.Server.Game.Specs.Versions["version"] = "9999";
            Assert.True(game.BootPastPackageCheck());
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupServerAlert) != null, 300));

            Assert.Equal(eServerAlertType.UPDATE, PopupServerAlert.eAlertType);
            PopupServerAlert alert = (PopupServerAlert)GameBoot.OpenCanvas(eCanavs.PopupServerAlert);
            Assert.Equal("UPDATE ALERT", alert._txtTitle.text);
            Assert.Equal(1, game.Server.RequestCount);
        }
    }
}
