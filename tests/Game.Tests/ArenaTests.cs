/*
 * Drives the game end to end through GameBoot and its GameServer. Each test seeds the server-side
 * account while booting to the lobby, opens the arena, presses buttons and toggles, and lets the
 * game run with RunUntil. It then checks both the visible Text components and the server's account
 * records. Rival adds extra ranked accounts through the server's check_auth handler, and OpenArena
 * goes from the lobby button to the arena canvas. RunUntil with a predicate that is always false
 * simply lets its limit run out, so lists and timers can refresh. Some tests change the account
 * and call Boot and BootPastPackageCheck again, so the client reloads it.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The arena from the lobby: the arena screen with its rankings, tier list, rules and the season
/// reward, and the refusals on the way in (the lock below the arena's level, no ticket).
/// </summary>
public class ArenaTests
{
    /// <summary>
    /// Finds a child by slash path below root and reads its Text; a missing path makes Find return
    /// null, so this throws NullReferenceException rather than failing an assertion.
    /// </summary>
    static string Text(Component root, string path) { return root.transform.Find(path).GetComponent<Text>().text; }

    /// <summary>
    /// A simulated pointer click, not a write to isOn, so the toggle's own click handling is what
    /// runs, including a tap on a tab that is already on.
    /// </summary>
    static void Tap(Toggle tab) { tab.OnPointerClick(new PointerEventData(EventSystem.current)); }

    // Other players on the server: masters (tier 13) who played this season.
    static GameServer.Account Rival(GameBoot game, string name, int score)
    {
        // A fresh device id in check_auth yields an account whose ca_uid is read back to fetch the
        // record and edit it directly.
        JObject auth = game.Server.Game.Handle("check_auth", new JObject { ["device_id"] = name });
        GameServer.Account rival = game.Server.Game.GetAccount((int)auth["result"]["ca_uid"]);
        rival.Nickname = name;
        rival.ArenaTier = 13;
        rival.SeasonScore = score;
        rival.SeasonWin = 3;
        return rival;
    }

    static CvsArena OpenArena(GameBoot game)
    {
        // Waits up to 60 for the arena canvas, then returns the CvsArena singleton rather than the
        // canvas it found.
        GameBoot.Press(GameBoot.OpenCanvas(eCanavs.CvsLobby), "Btns/Arena");
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsMainArena) != null, 60));
        return CvsArena.instance;
    }

    [Fact]
    public void ArenaTakesTheSeasonRewardAndShowsRankingsTierListAndRules()
    {
        using (GameBoot game = new GameBoot())
        {
            // The callback seeds the account, and the six rivals with scores 1300 to 1350, as part
            // of the boot.
            GameServer.Account account = game.BootToLobby(a =>
            {
                for (int i = 0; i < 6; i++) Rival(game, "Master" + i, 1300 + 10 * i);
                // Last season (week 1) ended in tier 3 with games played: six masters above, rank 7.
                a.Level = 5;
                a.ArenaSeason = 1;
                a.ArenaTier = 3;
                a.SeasonScore = 250;
                a.SeasonWin = 4;
            });
            CvsArena arena = OpenArena(game);

            PopupArenaReward reward = null;
            // Nothing is pressed here: the test only waits for the reward popup to appear once the
            // arena is open.
            Assert.True(game.RunUntil(() => (reward = (PopupArenaReward)GameBoot.OpenCanvas(eCanavs.PopupArenaReward)) != null, 60));
            Assert.Equal("Bronze I", Text(reward, "_txtLastTier"));
            Assert.Equal("X160", Text(reward, "RewardItem/_count"));
            GameServer.MailRec mail = account.Mails.Single(m => m.Form == "MSG_TYPE_TRWD");
            // The mail's count of 160 matches the X160 shown in the popup.
            Assert.Equal(new[] { 8, 160 }, new[] { mail.Type, mail.Cnt });
            Assert.Equal(2, account.SeasonRwdState);

            GameBoot.Press(reward, "BtnOpenMainBox");
            PopupMailbox mailbox = null;
            // Waits for the mailbox to open and to list a cell titled Arena reward.
            Assert.True(game.RunUntil(() => (mailbox = (PopupMailbox)GameBoot.OpenCanvas(eCanavs.PopupMailbox)) != null
                && mailbox.GetComponentsInChildren<UIMessageCell>().Any(c => c._txtTitle.text == "Arena reward"), 60));
            Assert.Equal("160", mailbox.GetComponentsInChildren<UIMessageCell>().First(c => c._txtTitle.text == "Arena reward")._txtCnt.text);
            mailbox._btnClose.onClick.Invoke();

            // The player's tier: score 250 of Bronze I (200-299) is rank 7 of 15 made-up players.
            Assert.Equal("250", arena._txtScore.text);
            Assert.Equal("icon_tier_3", arena._imgTier.sprite.name);
            CvsArenaScroll scroll = arena._scArenaScroll;
            Assert.Equal(15, scroll.dataList.Count);
            Assert.Equal(MNUserData.instance.nickname, scroll.dataList[6].nickname);
            string[] tierNames = JObject.Parse(Resources.Load<TextAsset>("Tier/Tier_3").text)["TierData"].Select(t => (string)t["NickName"]).ToArray();
            // Every row except the player's rank 7 must take its nickname from the Tier_3
            // resource, so no server account shows up in the tier tab.
            Assert.All(scroll.dataList.Where(r => r.rank != 7), r => Assert.Contains(r.nickname, tierNames));
            // Lets the scroll view build its cells, which are named by row index, so "6" is the
            // seventh row.
            game.RunUntil(() => false, 5);
            Transform content = scroll.transform.Find("Viewport/Content");
            Assert.Equal(MNUserData.instance.nickname, Text(content, "6/_txtUserName"));
            Assert.Equal("7", Text(content, "6/_txtRank"));

            // The master and hall-of-fame tabs list the server's rankings.
            arena._toggleArena[1].OnPointerClick(new PointerEventData(EventSystem.current));
            game.RunUntil(() => false, 5);
            // Sorted by score, highest first: Master5 has 1300 + 10 * 5 = 1350 and Master0 has
            // 1300. The player, in tier 3, is not listed.
            Assert.Equal(new[] { "Master5", "Master4", "Master3", "Master2", "Master1", "Master0" }, scroll.dataList.Select(r => r.nickname).ToArray());
            Assert.Equal("Master5", Text(content, "0/_txtUserName"));
            Assert.Equal("1350", Text(content, "0/_txtScore"));
            arena._toggleArena[2].OnPointerClick(new PointerEventData(EventSystem.current));
            game.RunUntil(() => false, 5);
            // The hall-of-fame tab also holds exactly the six rivals, with Master5 on top.
            Assert.Equal(6, scroll.dataList.Count);
            Assert.Equal("Master5", Text(content, "0/_txtUserName"));

            // The tabs are a group: the tier tab again lists the tier, and a second tap keeps it.
            for (int tap = 0; tap < 2; tap++)
            {
                Tap(arena._toggleArena[0]);
                Assert.Equal(15, scroll.dataList.Count);
                // Only the tier tab stays on; the second pass checks that a tap on the tab that is
                // already on does not switch it off.
                Assert.Equal(new[] { true, false, false }, arena._toggleArena.Select(t => t.isOn).ToArray());
            }

            // The tier list: each tier's name, lowest score and season rewards.
            Assert.Equal("Bronze III", Text(arena, "TierDescription/Name/0"));
            Assert.Equal("Dragon", Text(arena, "TierDescription/Name/12"));
            Assert.Equal("100", Text(arena, "TierDescription/Score/1"));
            Assert.Equal("160", Text(arena, "TierDescription/Reward/7"));

            // The rules popup opens on its season tab; the hall-of-fame tab shows its own page.
            GameBoot.Press(arena, "BtnRuleInfo");
            PopupArenaRuleInfo rules = (PopupArenaRuleInfo)GameBoot.OpenCanvas(eCanavs.PopupArenaRuleInfo);
            Assert.NotNull(rules);
            Assert.True(rules.transform.Find("Contents/Season").gameObject.activeSelf);
            Assert.False(rules.transform.Find("Contents/HOF").gameObject.activeSelf);
            // Setting isOn directly, without a click, also switches the page.
            rules.transform.Find("Tabs/HOF").GetComponent<Toggle>().isOn = true;
            Assert.False(rules.transform.Find("Contents/Season").gameObject.activeSelf);
            Assert.True(rules.transform.Find("Contents/HOF").gameObject.activeSelf);
            // The season tab again shows its page alone, and a second tap keeps it.
            for (int tap = 0; tap < 2; tap++)
            {
                Tap(rules.transform.Find("Tabs/Season").GetComponent<Toggle>());
                Assert.Equal(new[] { true, false, false }, new[] { "Season", "TierRise", "HOF" }.Select(p => rules.transform.Find("Contents/" + p).gameObject.activeSelf).ToArray());
            }
        }
    }

    [Fact]
    public void ArenaIsLockedBelowItsLevelAndABattleWithoutATicketIsRefused()
    {
        using (GameBoot game = new GameBoot())
        {
            // Level 3 is one below the arena's lock at level 4.
            GameServer.Account account = game.BootToLobby(a => a.Level = 3);
            CvsLobby lobby = (CvsLobby)GameBoot.OpenCanvas(eCanavs.CvsLobby);
            Assert.Equal("Opens at level 4.", game.LobbyLockText("ArenaUnlockDes"));
            GameBoot.Press(lobby, "Btns/Arena");
            // Gives any canvas change time to happen before checking that the arena did not open.
            game.RunUntil(() => false, 10);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsMainArena));

            // At the arena's level, with no ticket left (none due back yet).
            account.Level = 4;
            account.ArenaTicket = 0;
            // Stamped with the server's current time.
            account.ArenaTicketTick = game.Server.Game.Clock();
            // Reboots so the client reloads the changed account, then reaches the arena again
            // through the lobby.
            game.Boot();
            Assert.True(game.BootPastPackageCheck());
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsLobby) != null));
            CvsArena arena = OpenArena(game);
            // Snapshot of the request count: the refusal has to come from the client, with no
            // request sent.
            int sent = game.Server.RequestCount;
            arena._btnBattle.onClick.Invoke();
            game.RunUntil(() => false, 30);
            PopupGoldJewelCharge popup = (PopupGoldJewelCharge)GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge);
            Assert.NotNull(popup);
            Assert.Equal("Not enough tickets", Text(popup, "_txtTitle"));
            Assert.Equal("You do not have enough arena tickets.", Text(popup, "_txtContent"));
            Assert.Equal(sent, game.Server.RequestCount);
            Assert.Equal(0, account.ArenaTicket);
            Assert.Equal(GameScenes.NewLobby, GameBoot.ActiveScene);
        }
    }

    [Fact]
    public void ArenaTicketsComeBackAtTheDailyResetTheTimerCountsDownTo()
    {
        using (GameBoot game = new GameBoot())
        {
            // No ticket left, the server's clock a minute before a UTC midnight (the daily reset).
            long reset = (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400 + 1) * 86400;
            GameServer.Account account = game.BootToLobby(a =>
            {
                // The server clock is replaced inside the seed, so its time stays fixed for the
                // whole boot.
                game.Server.Game.Clock = () => reset - 60;
                a.Level = 4;
                a.ArenaTicket = 0;
                a.ArenaTicketTick = reset - 60;
            });
            CvsArena arena = OpenArena(game);
            game.RunUntil(() => false, 70);
            // Range(50, 11) gives 50 to 60 seconds, and 00:01:00 covers a timer still at the full
            // minute, since the client counts down from reset - 60.
            Assert.Contains(Text(arena, "TicketTimer/_txtArenaTicketTimer"), Enumerable.Range(50, 11).Select(s => "00:00:" + s).Concat(new[] { "00:01:00" }));
            Assert.Equal("0/10", CvsTopBar.instance._txArenaTicket.text);

            // A second past the reset the player comes back: ArenaCostCnt tickets, and the timer
            // counts to the next reset.
            game.Server.Game.Clock = () => reset + 1;
            game.Boot();
            Assert.True(game.BootPastPackageCheck());
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsLobby) != null));
            // The tickets are already granted at boot, before the arena is opened.
            Assert.Equal(5, account.ArenaTicket);
            arena = OpenArena(game);
            game.RunUntil(() => false, 70);
            Assert.Equal("5/10", CvsTopBar.instance._txArenaTicket.text);
            // One second past midnight the next reset is 86399 seconds away (23:59:59), less the
            // time run since.
            Assert.StartsWith("23:59:5", Text(arena, "TicketTimer/_txtArenaTicketTimer"));
        }
    }

    [Fact]
    public void ArenaBattleAgainstTheAISpendsATicketAndShowsTheScoreTheServerCounted()
    {
        using (GameBoot game = new GameBoot())
        {
            // Cards at level 8, so the battle is won; 90 points of Bronze III, so a win moves up a tier.
            GameServer.Account account = game.BootToLobby(a =>
            {
                foreach (GameServer.CardRec c in a.Cards.Values) c.Level = 8;
                a.Level = 5;
                a.SeasonScore = 90;
            });
            CvsArena arena = OpenArena(game);
            arena._btnBattle.onClick.Invoke();
            // Waits up to 600 for the stage scene and a live battle.
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && MNBattle.instance != null, 600));
            Assert.Equal(eInGameType.PvP, MNUserData.instance.InGameType);
            // Four tickets are left once the battle starts, so the ticket is spent before the
            // battle is played.
            Assert.Equal(4, account.ArenaTicket);
            // The arena battle has its own music.
            Assert.Contains("tws_bgm_arena", MGSound.instance._bgmObj.Select(b => b.GetComponent<AudioSource>().clip?.name));
            // The opponent is a made-up Bronze III player with an AI deck; the battle's arena panel shows both sides.
            ArenaUserData opponent = MNUserData.instance._arenaUserData;
            // A made-up opponent has no account, so the recorded target uid is 0, while its score
            // is still stored on the account.
            Assert.Equal(0, account.ArenaTargetCaUid);
            Assert.Equal(opponent.score, account.ArenaTargetScore);
            Assert.Contains(opponent.nickName, JObject.Parse(Resources.Load<TextAsset>("Tier/Tier_1").text)["TierData"].Select(t => (string)t["NickName"]));
            Assert.Equal(opponent.nickName, Text(CvsBattle.instance, "ArenaUI/ArenaEnter/_txtUserName"));
            Assert.Equal(MNUserData.instance.nickname, Text(CvsBattle.instance, "ArenaUI/ArenaEnter/_txtMyName"));
            // EnemyDeck/0 is the cell that shows the opponent's general.
            Assert.Equal(opponent.generalIdx, CvsBattle.instance.transform.Find("ArenaUI/ArenaEnter/EnemyDeck/0").GetComponent<CellStageDeck>()._cardBasic.index);
            // Speeds up the battle before waiting for the result screen.
            CvsBattle.instance._btnGameSpeed.onClick.Invoke();

            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsResult) != null, 6000));
            game.RunUntil(() => false, 150);
            CvsResult result = (CvsResult)GameBoot.OpenCanvas(eCanavs.CvsResult);
            Assert.Equal(1, account.SeasonWin);
            // From Bronze III, 90 points plus the win's score crosses 100, the lowest score of the
            // second tier, so the tier becomes 2.
            Assert.Equal(2, account.ArenaTier);
            Assert.True(result._goArena.activeSelf);
            // Compared with the scores the server stored rather than fixed numbers, so the test
            // follows the server's score rule.
            Assert.Equal(account.SeasonScore.ToString(), result._txtMyScore.text);
            Assert.Equal(account.LastScore.ToString(), result._txtGetScore.text);
            Assert.Equal("icon_tier_2", result._imgTier.sprite.name);
            Assert.True(result._fxTierUpgrade.activeSelf);

            // Back in the arena: the new score and one win toward the star stones.
            GameBoot.Press(result, "BtnContinue");
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.NewLobby && GameBoot.OpenCanvas(eCanavs.CvsMainArena) != null, 600));
            game.RunUntil(() => false, 60);
            Assert.Equal(account.SeasonScore.ToString(), arena._txtScore.text);
            // One win so far on a gauge of five.
            Assert.Equal("1/5", arena._txtStarStoneGauge.text);
        }
    }

    [Fact]
    public void ArenaBattleInTheMasterTierFacesAMastersRecordedDeck()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account[] masters = new GameServer.Account[6];
            GameServer.Account account = game.BootToLobby(a =>
            {
                for (int i = 0; i < 6; i++)
                {
                    masters[i] = Rival(game, "Master" + i, 1300 + 10 * i);
                    // Each master's general is set to level 7, so the test can check that this
                    // level reaches the client.
                    masters[i].Cards[masters[i].Decks[0].GeneralIdx].Level = 7;
                }
                a.Level = 5;
                a.ArenaTier = 13;
                // A score of 1250 in tier 13 is below every master's score of 1300 or more.
                a.SeasonScore = 1250;
            });
            CvsArena arena = OpenArena(game);
            arena._btnBattle.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && MNBattle.instance != null, 600));

            // The server hands over the deck the picked master plays with, at its levels.
            GameServer.Account master = masters.Single(m => m.CaUid == account.ArenaTargetCaUid);
            ArenaUserData opponent = MNUserData.instance._arenaUserData;
            Assert.Equal(new[] { master.Decks[0].GeneralIdx, master.Cards[master.Decks[0].GeneralIdx].Level }, new[] { opponent.generalIdx, opponent.generalLv });
            Assert.Equal(master.Decks[0].Slots, opponent._userDeckList.Select(c => c.cardIdx).ToArray());
            Assert.Equal(master.Nickname, Text(CvsBattle.instance, "ArenaUI/ArenaEnter/_txtUserName"));
            // Formatted with a thousands separator, so a score of 1340 shows as "1,340".
            Assert.Equal(master.SeasonScore.ToString("#,##0", System.Globalization.CultureInfo.InvariantCulture), Text(CvsBattle.instance, "ArenaUI/ArenaEnter/_txtUserScore"));
        }
    }
}
