/*
 * Each test builds a GameBoot inside a using block and boots it to the lobby, optionally shaping
 * the server account first. It then presses the game's buttons through Press and waits for each
 * popup through Open, both stepping the game with RunUntil. Assertions check both what the UI
 * shows and the account the boot returned, such as gold, card pieces, DailyState, AccessIdx and
 * unread mail. ReachDailyBonus and CloseDailyPopups walk the popup chain that opens first in the
 * lobby, so later tests can start with a clear screen.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The lobby and its daily popups, from the start behind the package check: the popup chain
/// (guest mode, notice, daily bonus), the access reward, the mailbox, the deck switch and the
/// server alerts, through the game's own buttons against the server stand-in.
/// </summary>
public class LobbyTests
{
    // A player's tap: the button acts only while it is active and interactable.
    static void Press(Button button) { button.OnPointerClick(new PointerEventData(null)); }

    /// <summary>
    /// Waits, within RunUntil's limit of 300, for a canvas of the given type to open and fails with
    /// the type's name if it does not. It then casts the canvas, so a T that does not match the
    /// type throws.
    /// </summary>
    static T Open<T>(GameBoot game, eCanavs type) where T : CanvasR
    {
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(type) != null, 300), type + " did not open");
        return (T)GameBoot.OpenCanvas(type);
    }

    /// <summary>Closes the first lobby's guest and notice popups as a player does; the daily bonus shows next.</summary>
    static PopupDailyBonusWeek ReachDailyBonus(GameBoot game)
    {
        Press(Open<PopupGuestMode>(game, eCanavs.PopupGuestMode)._btnClose);
        Press(Open<PopupNotice>(game, eCanavs.PopupNotice)._btnClose);
        PopupDailyBonusWeek week = Open<PopupDailyBonusWeek>(game, eCanavs.PopupDailyBonusWeek);
        // The week's cells fill in after the popup opens, so the caller gets the popup only once
        // the first cell is shown.
        Assert.True(game.RunUntil(() => week._cellList[0].gameObject.activeSelf, 300));
        return week;
    }

    static void CloseDailyPopups(GameBoot game)
    {
        Press(ReachDailyBonus(game)._btnClose);
        // A condition that never holds makes RunUntil run its full count of 10, which lets the
        // close finish before the caller continues.
        game.RunUntil(() => false, 10);
    }

    [Fact]
    public void GuestLoginStaysGuestAndTheNoticeHidesForTheDay()
    {
        using (GameBoot game = new GameBoot())
        {
            game.BootToLobby();
            // The login button is pressed, yet the test expects no authenticated local user
            // afterwards, so the session stays a guest one.
            Press(Open<PopupGuestMode>(game, eCanavs.PopupGuestMode)._btnLogin);

            PopupNotice notice = Open<PopupNotice>(game, eCanavs.PopupNotice);
            Assert.False(Social.localUser.authenticated);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupGuestMode));
            Assert.Equal("Welcome! This is the local test server.", notice._txtDesc.text);
            // Ticking the notice's check is what keeps it from showing again that day, as the
            // reboot below checks.
            notice._checkOnOff.OnPointerClick(new PointerEventData(null));
            Press(notice._btnClose);
            PopupDailyBonusWeek week = Open<PopupDailyBonusWeek>(game, eCanavs.PopupDailyBonusWeek);
            Assert.True(game.RunUntil(() => week._cellList[0].gameObject.activeSelf, 300));

            // The same day again: none of the three shows by itself, the notice button still opens it.
            game.Boot();
            Assert.True(game.BootPastPackageCheck());
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsLobby) != null));
            // Runs 60 iterations with nothing to wait for, giving any popup time to appear before
            // the asserts check that none did.
            game.RunUntil(() => false, 60);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupGuestMode));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupNotice));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupDailyBonusWeek));
            // The top bar's notice button opens the notice on demand even after it was hidden for
            // the day.
            Press(CvsTopBar.instance.GetComponentInChildren<ButtonNotice>().GetComponent<Button>());
            notice = Open<PopupNotice>(game, eCanavs.PopupNotice);
            Assert.Equal("Welcome! This is the local test server.", notice._txtDesc.text);
            // The check ticked before the reboot is still on.
            Assert.True(notice._checkOnOff.isOn);
        }
    }

    [Fact]
    public void DailyBonusIsClaimedOnceADay()
    {
        using (GameBoot game = new GameBoot())
        {
            // The setup lambda shapes the server account before boot, and the returned account
            // lets the test read server-side state.
            GameServer.Account account = game.BootToLobby(a => a.Gold = 1000);
            PopupDailyBonusWeek week = ReachDailyBonus(game);
            Assert.Equal("x10", week._cellList[0]._txtCnt.text);   // day 1: 10 Archer cards
            // The top bar's daily bonus badge is on while today's bonus is unclaimed.
            Assert.True(CvsTopBar.instance.badgeDailyBonus.activeSelf);

            Press(week._cellList[0].GetComponent<Button>());
            PopupRewardCommon reward = Open<PopupRewardCommon>(game, eCanavs.PopupRewardCommon);
            // A few iterations let the reward items fill in.
            game.RunUntil(() => false, 5);
            // The reward popup writes the count as "X10", while the week's cell writes "x10".
            Assert.Equal("X10", reward.GetComponentsInChildren<RewardItem>().First().GetComponentInChildren<Text>().text);
            Assert.Equal(10, account.Cards[27].Piece);
            // DailyState 1 records today's claim on the server, and the badge goes off with it.
            Assert.Equal(1, account.DailyState);
            Assert.False(CvsTopBar.instance.badgeDailyBonus.activeSelf);
            // The BoxEffectButton child is what closes the reward popup.
            Press(reward.transform.Find("BoxEffectButton").GetComponent<Button>());
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null, 100));

            // The second claim: the cell shows it taken and sends nothing.
            int requests = game.Server.RequestCount;
            Press(week._cellList[0].GetComponent<Button>());
            game.RunUntil(() => false, 30);
            Assert.Equal(requests, game.Server.RequestCount);
            Assert.Equal(10, account.Cards[27].Piece);
            Assert.True(week._cellList[0]._claimedObj.activeSelf);
        }
    }

    [Fact]
    public void DailyBonusTakenElsewhereIsRefusedByTheServer()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => a.Gold = 1000);
            PopupDailyBonusWeek week = ReachDailyBonus(game);
            // Only the server account is marked as claimed, so the client still offers the bonus
            // and sends the request, which the server refuses.
            account.DailyState = 1;

            Press(week._cellList[0].GetComponent<Button>());
            PopupServerAlert alert = Open<PopupServerAlert>(game, eCanavs.PopupServerAlert);
            Assert.Equal(eServerAlertType.ERROR, PopupServerAlert.eAlertType);
            Assert.Equal("NETWORK ERROR", alert._txtTitle.text);
            Assert.EndsWith("(ErrorCode:10301)", alert._txtDesc.text);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupRewardCommon));
            // Gold is unchanged at 1000 because the refused claim gave nothing.
            Assert.Equal(1000, account.Gold);
            Press(alert._btnOk);
            // The OK button closes the alert.
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupServerAlert) == null, 30));
        }
    }

    [Fact]
    public void AccessRewardIsReceivedOnceItsPlayTimeHasPassed()
    {
        using (GameBoot game = new GameBoot())
        {
            // 400 s played earlier today: the 300 s reward is due, the 900 s one is not.
            GameServer.Account account = game.BootToLobby(a => { a.Gold = 1000; PlayerPrefEx.setInt("_connectAccumulateTime", 400); });
            CloseDailyPopups(game);
            UIAccessRewardButton button = CvsLobby.instance.GetComponentInChildren<UIAccessRewardButton>();
            Press(button.GetComponent<Button>());
            PopupAccessReward popup = Open<PopupAccessReward>(game, eCanavs.PopupAccessReward);
            UIAccessRewardCell[] cells = popup.GetComponentsInChildren<UIAccessRewardCell>();
            game.RunUntil(() => false, 5);

            int requests = game.Server.RequestCount;
            // cells[1] is the 900 s reward, which is not yet due.
            Press(cells[1].GetComponent<Button>());
            game.RunUntil(() => false, 30);
            Assert.Equal(requests, game.Server.RequestCount);
            // With nothing received, AccessIdx stays at 1; receiving the first reward below moves
            // it to 2.
            Assert.Equal(1, account.AccessIdx);

            Press(cells[0].GetComponent<Button>());
            PopupRewardCommon reward = Open<PopupRewardCommon>(game, eCanavs.PopupRewardCommon);
            game.RunUntil(() => false, 5);
            Assert.Equal("X200", reward.GetComponentsInChildren<RewardItem>().First().GetComponentInChildren<Text>().text);
            // 1000 + 200 = 1200.
            Assert.Equal(1200, account.Gold);
            Assert.Equal(2, account.AccessIdx);
            Press(reward.transform.Find("BoxEffectButton").GetComponent<Button>());
            Press(popup._btnClose);
            game.RunUntil(() => false, 5);
            // The lobby button's reward counter is read after the popup closes.
            Assert.Equal("1 / 5", button.transform.Find("_countOfReward").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void BoxRewardIconsShowTheBoxAndItsOdds()
    {
        using (GameBoot game = new GameBoot())
        {
            // Level 3: the odds row of levels 1 to 5.
            game.BootToLobby(a => a.Level = 3);
            PopupDailyBonusWeek week = ReachDailyBonus(game);
            // The cell's icon button opens the box's info rather than claiming the day's bonus.
            Press(week._cellList[6]._btnIcon);   // day 7: a steel box
            PopupBoxInfo info = Open<PopupBoxInfo>(game, eCanavs.PopupBoxInfo);
            Assert.Equal("Steel box info", info.transform.Find("_title").GetComponent<Text>().text);
            Assert.Equal("Open Steel box to get 3 cards.", info.transform.Find("_desc").GetComponent<Text>().text);
            // These are the four texts named "Value" in the info popup, in hierarchy order, for
            // the level 3 odds row.
            Assert.Equal(new[] { "69.50%", "23.00%", "6.40%", "1.10%" },
                info.GetComponentsInChildren<Text>().Where(t => t.name == "Value").Select(t => t.text).ToArray());
            Press(info._btnClose);
            Press(week._btnClose);
            // The info popup must be closed before the access reward popup is opened.
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupBoxInfo) == null, 30));

            // The access reward's fifth reward, an iron box.
            Press(CvsLobby.instance.GetComponentInChildren<UIAccessRewardButton>().GetComponent<Button>());
            PopupAccessReward popup = Open<PopupAccessReward>(game, eCanavs.PopupAccessReward);
            game.RunUntil(() => false, 5);
            // The fifth cell's Icon child has its own button, which opens the box info; the cell's
            // button claims instead.
            Press(popup.GetComponentsInChildren<UIAccessRewardCell>()[4].transform.Find("Icon").GetComponent<Button>());
            info = Open<PopupBoxInfo>(game, eCanavs.PopupBoxInfo);
            Assert.Equal("Iron box info", info.transform.Find("_title").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void MailIsReceivedAndLeavesTheMailbox()
    {
        using (GameBoot game = new GameBoot())
        {
            // Starting at 50 jewels, the 100-jewel mail should leave 150.
            GameServer.Account account = game.BootToLobby(a => a.Jewel = 50);
            CloseDailyPopups(game);
            Assert.True(CvsTopBar.instance.badgeMail.activeSelf);
            Press(CvsTopBar.instance.GetComponentInChildren<ButtonMailbox>().GetComponent<Button>());
            PopupMailbox mailbox = Open<PopupMailbox>(game, eCanavs.PopupMailbox);
            game.RunUntil(() => false, 5);
            UIMessageCell[] cells = mailbox.GetComponentsInChildren<UIMessageCell>();
            // Two mails wait in the box.
            Assert.Equal(2, cells.Length);
            Assert.Equal("From the team", cells[0]._txtTitle.text);
            Assert.Equal("100", cells[0]._txtCnt.text);

            Press(cells[0]._btnSend);
            PopupRewardCommon reward = Open<PopupRewardCommon>(game, eCanavs.PopupRewardCommon);
            game.RunUntil(() => false, 5);
            Assert.Equal("X100", reward.GetComponentsInChildren<RewardItem>().First().GetComponentInChildren<Text>().text);
            Assert.Equal(150, account.Jewel);
            Press(reward.transform.Find("BoxEffectButton").GetComponent<Button>());
            // The cells are looked up again because the received mail's cell has left the list.
            cells = mailbox.GetComponentsInChildren<UIMessageCell>();
            Assert.Single(cells);
            Assert.Equal("Event reward", cells[0]._txtTitle.text);
            // The badge stays on while a mail remains.
            Assert.True(CvsTopBar.instance.badgeMail.activeSelf);

            // The last mail holds a box: it opens with the box effect, a tap a reward, then claims.
            Press(cells[0]._btnSend);
            reward = Open<PopupRewardCommon>(game, eCanavs.PopupRewardCommon);
            // Up to 10 rounds: each one waits for the box effect to stop processing, then taps,
            // until the reward popup closes.
            for (int i = 0; i < 10 && GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null; i++)
            {
                game.RunUntil(() => !reward.GetComponentInChildren<BoxEffectCommon>(true).isProcess, 300);
                Press(reward.transform.Find("BoxEffectButton").GetComponent<Button>());
            }
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupRewardCommon));
            Assert.Empty(mailbox.GetComponentsInChildren<UIMessageCell>());
            // The server records no unread mail once the box is claimed, and the badge goes off
            // with it.
            Assert.Equal(0, account.UnreadMail);
            Assert.False(CvsTopBar.instance.badgeMail.activeSelf);
        }
    }

    // Taps each reward popup that shows, as a player does, until done holds.
    static bool TapRewardsUntil(GameBoot game, System.Func<bool> done)
    {
        // The frame counter lives in the closure, so it keeps counting across RunUntil iterations.
        int frame = 0;
        return game.RunUntil(() =>
        {
            PopupRewardCommon reward = (PopupRewardCommon)GameBoot.OpenCanvas(eCanavs.PopupRewardCommon);
            // Because of the short circuit, frame increases only while a reward popup is open, so
            // each popup is tapped on every 20th iteration it is seen, which leaves its effect
            // time to run.
            if (reward != null && ++frame % 20 == 0) Press(reward.transform.Find("BoxEffectButton").GetComponent<Button>());
            return done();
        }, 3000);
    }

    [Fact]
    public void ReceiveAllAndClaimAllTakeEveryDueRewardAndEveryMail()
    {
        using (GameBoot game = new GameBoot())
        {
            // 1000 s played: the 300 s and 900 s rewards are due, the 1800 s one is not.
            GameServer.Account account = game.BootToLobby(a => { a.Gold = 1000; a.Jewel = 50; PlayerPrefEx.setInt("_connectAccumulateTime", 1000); });
            CloseDailyPopups(game);
            Press(CvsLobby.instance.GetComponentInChildren<UIAccessRewardButton>().GetComponent<Button>());
            PopupAccessReward access = Open<PopupAccessReward>(game, eCanavs.PopupAccessReward);
            game.RunUntil(() => false, 5);

            Press(access.transform.Find("BtnReceiveAll").GetComponent<Button>());
            // Two rewards taken moves AccessIdx from 1 to 3, and waiting for no open reward popup
            // makes sure the last one is tapped away.
            Assert.True(TapRewardsUntil(game, () => account.AccessIdx == 3 && GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null));
            game.RunUntil(() => false, 30);
            Assert.Equal(3, account.AccessIdx);
            // Gold rises only by the first reward's 200, so the second due reward adds no gold.
            Assert.Equal(1200, account.Gold);
            UIAccessRewardCell[] cells = access.GetComponentsInChildren<UIAccessRewardCell>();
            // The claimed markers of the first three cells: the 300 s and 900 s rewards are taken
            // and the 1800 s one is not.
            Assert.Equal(new[] { true, true, false }, cells.Take(3).Select(c => c.transform.Find("_claimedObj").gameObject.activeSelf).ToArray());
            Press(access._btnClose);

            // The mailbox's two messages, the jewels and the box, one after the other.
            Press(CvsTopBar.instance.GetComponentInChildren<ButtonMailbox>().GetComponent<Button>());
            PopupMailbox mailbox = Open<PopupMailbox>(game, eCanavs.PopupMailbox);
            game.RunUntil(() => false, 5);
            Press(mailbox.transform.Find("BtnClaimAll").GetComponent<Button>());
            Assert.True(TapRewardsUntil(game, () => account.UnreadMail == 0 && GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) == null));
            game.RunUntil(() => false, 5);
            // 50 + 100 = 150 jewels after both mails.
            Assert.Equal(150, account.Jewel);
            Assert.Empty(mailbox.GetComponentsInChildren<UIMessageCell>());
            Assert.False(CvsTopBar.instance.badgeMail.activeSelf);
        }
    }

    [Fact]
    public void DeckSwitchStopsAtTheDecksTheLevelUnlocks()
    {
        using (GameBoot game = new GameBoot())
        {
            // Level 7 opens decks 1 and 2, but not deck 3.
            game.BootToLobby(a => a.Level = 7);
            CloseDailyPopups(game);
            CvsLobby lobby = CvsLobby.instance;
            Text deckName = lobby.transform.Find("_txtDeckName").GetComponent<Text>();
            GameObject showcase = lobby.transform.Find("Showcase").gameObject;
            Assert.Equal("Deck 1", deckName.text);
            // Deck 1 fills all six showcase boxes.
            Assert.Equal(6, showcase.GetComponentsInChildren<UILobbyCard>().Length);

            // A tap on a showcase box plays its card's attack, then the card idles again.
            Spine.AnimationState general = showcase.transform.Find("General").GetComponentInChildren<Spine.Unity.SkeletonGraphic>().AnimationState;
            Press(showcase.transform.Find("General").GetComponent<Button>());
            // The attack starts on the press itself, and the card returns to Idle within 120
            // iterations.
            Assert.Equal("Attack", general.GetCurrent(0).Animation.Name);
            Assert.True(game.RunUntil(() => general.GetCurrent(0).Animation.Name == "Idle", 120));

            Button next = lobby.transform.Find("_btnNextDeck").GetComponent<Button>();
            Press(next);
            Assert.Equal("Deck 2", deckName.text);
            Assert.Equal(new[] { "UI_Lobby_Randolf", "UI_Lobby_Guard", "UI_Lobby_Archer" },
                showcase.GetComponentsInChildren<UILobbyCard>().Select(c => c.name).ToArray());
            // The chosen deck is saved 0-based under a key per cauid, so deck 2 is stored as 1.
            Assert.Equal(1, PlayerPrefEx.getInt("selectDeckIndex_" + MNUserData.instance.cauid));

            // Deck 3 opens at level 10: it shows locked and the next button does nothing.
            Assert.False(next.interactable);
            Assert.True(lobby.transform.Find("DeckLocks/Lock3").gameObject.activeSelf);
            Press(next);
            Assert.Equal("Deck 2", deckName.text);
            // The deck index stays at 1, so the press on the disabled button changed nothing.
            Assert.Equal(1, MNUserData.instance.deck_idx);
        }
    }

    [Fact]
    public void ServerRefusalsOpenTheirAlerts()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby();
            // Waiting for the guest popup means the lobby's startup has got that far before the
            // server is changed.
            Open<PopupGuestMode>(game, eCanavs.PopupGuestMode);

            // Signed in elsewhere: this session's token is refused and the alert's button restarts
            // the game from its first scene.
            game.Server.Game.Handle("check_auth", new JObject { ["ca_uid"] = account.CaUid, ["device_id"] = "another device" });
            Press(CvsTopBar.instance.GetComponentInChildren<ButtonMailbox>().GetComponent<Button>());
            // The wait is on the alert type, which is set to RESTART.
            Assert.True(game.RunUntil(() => PopupServerAlert.eAlertType == eServerAlertType.RESTART, 300));
            PopupServerAlert alert = (PopupServerAlert)GameBoot.OpenCanvas(eCanavs.PopupServerAlert);
            Assert.Equal(new[] { "Connection reset", "Please restart the game.", "OK" }, new[] { alert._txtTitle.text, alert._txtDesc.text, alert._txtBtn.text });
            Press(alert._btnOk);
            // The OK button sends the game back to the CheckLogo scene.
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.CheckLogo, 5));

            // Back in the lobby, the server goes down for maintenance: the reply is applied, then
            // the alert shows.
            Assert.True(game.BootPastPackageCheck());
            // The notice opening shows that the lobby is up again.
            Open<PopupNotice>(game, eCanavs.PopupNotice);
            // Setting the specs' "state" version to 1 is what the next reply carries into the
            // maintenance alert.
            game.Server.Game.Specs.Versions["state"] = 1;
            Press(CvsTopBar.instance.GetComponentInChildren<ButtonMailbox>().GetComponent<Button>());
            alert = Open<PopupServerAlert>(game, eCanavs.PopupServerAlert);
            Assert.Equal(eServerAlertType.MAINTENANCE, PopupServerAlert.eAlertType);
            Assert.Equal(new[] { "SERVER ALERT", "SERVER MAINTENANCE", "OK" }, new[] { alert._txtTitle.text, alert._txtDesc.text, alert._txtBtn.text });
            // The reply's two spec messages are already in MNSpecData when the alert shows.
            Assert.Equal(2, MNSpecData.instance._specMessageInfoList.Count);

            // A blocked account gets the server notice when it signs in.
            game.Server.Game.Specs.Versions["state"] = 0;
            account.Blocked = true;
            game.Boot();
            Assert.True(game.BootPastPackageCheck());
            alert = Open<PopupServerAlert>(game, eCanavs.PopupServerAlert);
            Assert.Equal(eServerAlertType.NOTICE, PopupServerAlert.eAlertType);
            Assert.Equal("SERVER ALERT", alert._txtTitle.text);
            Assert.EndsWith("(ErrorCode:10050)", alert._txtDesc.text);
        }
    }
}
