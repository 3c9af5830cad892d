using System;
using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Dispatch missions and the airship (CvsDispatch) from the lobby's dispatch button, against the
/// server stand-in. The server's clock starts at noon of a fixed day, so no test crosses a day.
/// Missions (dispatch_mission.json): 1 "Patrol the outskirts" takes a card of rank 1 or more,
/// 2 "Escort the caravan" a Human, 3 "Train the recruits" a card of level 2 or more, 4 "Guard the
/// mine" a card of rank 2 or more; each takes one card, 10 fuel and 30 minutes.
/// </summary>
public class DispatchTests
{
    // The player taps the card in the deck screen's list and presses Add in its info popup.
    static void Use(GameBoot game, int cardIdx)
    {
        Deck._scrollView.FindItem(cardIdx)._btn.onClick.Invoke();
        game.RunUntil(() => false, 2);
        ((PopupCardInfo)GameBoot.OpenCanvas(eCanavs.PopupCardInfo))._btnAdd.onClick.Invoke();
        game.RunUntil(() => false, 2);
    }

    const long Noon = 1797163200;   // 2026-12-13 12:00 UTC

    static CvsDispatch Screen { get { return (CvsDispatch)GameBoot.OpenCanvas(eCanavs.CvsDispatch); } }
    static CvsDeck Deck { get { return (CvsDeck)GameBoot.OpenCanvas(eCanavs.CvsDeck); } }
    static UIDispatchDeck Slots { get { return Deck.GetComponentInChildren<UIDispatchDeck>(); } }

    static CellDispatch Cell(string title)
    {
        return Screen._cvsScroll.GetComponentsInChildren<CellDispatch>().First(c => c._txtTitle.text == title);
    }

    // The deck screen's list cell of that card.
    static UIDeckCard ListCard(int cardIdx)
    {
        return Deck._scrollView.GetComponentsInChildren<UIDeckCard>().First(c => c._cardData != null && c._cardData.card_idx == cardIdx);
    }

    static void Answered(GameBoot game)
    {
        game.RunUntil(() => !MNNetwork.instance._bNetworkIng, 100);
    }

    // A new game whose server clock runs from Noon; Later moves it (and the game's) on.
    static GameBoot NewGame()
    {
        GameBoot game = new GameBoot();
        long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        game.Server.Game.Clock = () => Noon + DateTimeOffset.UtcNow.ToUnixTimeSeconds() - start;
        return game;
    }

    // Time passes: the server's clock and the server time the game keeps move on together.
    static void Later(GameBoot game, int seconds)
    {
        Func<long> clock = game.Server.Game.Clock;
        game.Server.Game.Clock = () => clock() + seconds;
        MNNetwork.instance._utcLocalDistanceTime += seconds;
        game.RunUntil(() => false, 2);
    }

    static GameServer.Account Lobby(GameBoot game, Action<GameServer.Account> setup)
    {
        return game.BootToLobby(a =>
        {
            a.Level = 10;
            a.Cards[12] = new GameServer.CardRec { Idx = 12, Count = 1 };      // OrcWarrior, rank 1
            a.Cards[24] = new GameServer.CardRec { Idx = 24, Count = 1 };      // Knight, a Human of rank 2
            a.Missions.Clear();
            foreach (int m in new[] { 1, 2, 3, 4 }) a.Missions.Add(new GameServer.MissionRec { Idx = m, Spec = m, AdCnt = 3 });
            setup(a);
        });
    }

    static void OpenDispatch(GameBoot game)
    {
        GameBoot.Press(CvsLobby.instance, "Btns/Dispatch");
        game.RunUntil(() => Screen != null, 30);
        game.RunUntil(() => false, 2);
    }

    [Fact]
    public void ACardGoesOnAMissionThatTakesItAndComesBackWithTheRewards()
    {
        using (GameBoot game = NewGame())
        {
            GameServer.Account account = Lobby(game, a => a.Gold = 1000);
            OpenDispatch(game);
            Assert.Equal("Airships 3/3", Screen._uiAirShip._txtTitle.text);

            // The Human mission's deck: the Orc does not meet its rule, the Knight does.
            Cell("Escort the caravan")._btnSelect.onClick.Invoke();
            game.RunUntil(() => Deck != null, 30);
            Assert.False(Slots.GetComponentsInChildren<Button>().First(b => b.name == "Start").interactable);
            Use(game, 12);
            Assert.Equal("This card does not meet the mission's condition.", GameBoot.LastAlert());
            Assert.Empty(Slots.GetSlotCards());
            Use(game, 24);
            Assert.Equal(new[] { 24 }, Slots.GetSlotCards());
            GameBoot.Press(Slots, "Start");
            game.RunUntil(() => Screen != null, 100);
            game.RunUntil(() => false, 2);
            GameServer.MissionRec sent = account.Missions.First(m => m.Idx == 2);
            Assert.Equal(1, sent.State);
            Assert.Equal(new[] { 24, 0, 0 }, sent.Cards);
            Assert.Equal(10, account.AirshipFuel);
            Assert.Equal("Airships 2/3", Screen._uiAirShip._txtTitle.text);
            Assert.Contains(Cell("Escort the caravan")._txtProgressTime.text, new[] { "30m 0s", "29m 59s" });

            // On a mission, the Knight can't be picked for another.
            Cell("Guard the mine")._btnSelect.onClick.Invoke();
            game.RunUntil(() => Deck != null, 30);
            Assert.Equal("On dispatch", ListCard(24)._busyMask.GetComponentsInChildren<Text>().First(t => t.name == "_label").text);
            Assert.False(ListCard(24)._btn.enabled);
            GameBoot.Press(CvsTopBar.instance, "BtnBack");
            game.RunUntil(() => Screen != null, 30);

            // Its time is up: the mission pays its rewards, and the list gets a new mission.
            Later(game, 1800);
            CellDispatch cell = Cell("Escort the caravan");
            Assert.True(cell._btnConfirm.gameObject.activeSelf);
            cell._btnConfirm.onClick.Invoke();
            Answered(game);
            PopupRewardCommon rewards = (PopupRewardCommon)GameBoot.OpenCanvas(eCanavs.PopupRewardCommon);
            game.RunUntil(() => false, 2);
            int times = account.BigReward == 1 ? 2 : 1;
            Assert.Equal(new[] { "X800", "X30" }, rewards.GetComponentsInChildren<RewardItem>().Where(r => r.transform.parent.name == "SlotLayout")
                .Select(r => r.GetComponentsInChildren<Text>().First(t => t.name == "_count").text));
            Assert.Equal(1000 + 800 * times, account.Gold);
            Assert.Equal(0, account.Missions.Single(m => m.Idx == 2).State);
            Assert.DoesNotContain(24, MNUserData.instance._userDispatchDeck);
            rewards.transform.Find("BoxEffectButton").GetComponent<Button>().onClick.Invoke();
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupRewardCommon));
            Assert.Equal(1000 + 800 * times, MNUserData.instance.gold);

            // A free refresh (the ad's reward) draws the waiting missions again.
            Assert.Equal("Free refresh 3/3", Screen._txtAdsRefresh.text);
            GameBoot.Press(Screen, "RefreshAds");
            Answered(game);
            Assert.Equal(1, account.AirshipRefreshCount);
            Assert.Equal("Free refresh 2/3", Screen._txtAdsRefresh.text);
        }
    }

    [Fact]
    public void AMissionIsGivenUpOrFinishedEarlyForJewelsAndNoFuelLeftStopsTheNext()
    {
        using (GameBoot game = NewGame())
        {
            // Airship level 2: FuelMax 150, of which 115 is spent; mission 5 "Clear the forest road"
            // takes two cards of rank 1 or more, 20 fuel and an hour.
            GameServer.Account account = Lobby(game, a =>
            {
                a.Jewel = 100; a.AirshipLevel = 2; a.AirshipFuel = 115;
                a.Missions.Add(new GameServer.MissionRec { Idx = 5, Spec = 5, AdCnt = 3 });
            });
            OpenDispatch(game);

            // Sent, then given up from the mission's remove button: the card is free again.
            Cell("Patrol the outskirts")._btnSelect.onClick.Invoke();
            game.RunUntil(() => Deck != null, 30);
            Use(game, 12);
            GameBoot.Press(Slots, "Start");
            game.RunUntil(() => Screen != null, 100);
            Assert.Equal(1, account.Missions.First(m => m.Idx == 1).State);
            Cell("Patrol the outskirts")._btnRemove.onClick.Invoke();
            game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupDispatchGiveup) != null, 30);
            GameBoot.Press(GameBoot.OpenCanvas(eCanavs.PopupDispatchGiveup), "BtnOk");
            game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupDispatchGiveup) == null, 100);
            Assert.Equal(0, account.Missions.First(m => m.Idx == 1).State);
            Assert.Equal("Start", Slots.GetComponentsInChildren<Text>().First(t => t.name == "_startBtnText").text);
            GameBoot.Press(CvsTopBar.instance, "BtnBack");
            game.RunUntil(() => Screen != null, 30);
            Assert.Empty(MNUserData.instance._userDispatchDeck);

            // Two cards it takes: with one, the start button stays off and nothing is sent.
            Cell("Clear the forest road")._btnSelect.onClick.Invoke();
            game.RunUntil(() => Deck != null, 30);
            Use(game, 12);
            GameBoot.Press(Slots, "Start");
            game.RunUntil(() => false, 5);
            Assert.Equal(0, account.Missions.First(m => m.Idx == 5).State);
            Use(game, 24);
            GameBoot.Press(Slots, "Start");
            game.RunUntil(() => Screen != null, 100);
            game.RunUntil(() => false, 2);
            Assert.Equal(145, account.AirshipFuel);

            // Its three ads take 10 minutes each off the hour; the last half hour costs 30 jewels.
            CellDispatch cell = Cell("Clear the forest road");
            for (int i = 0; i < 3; i++)
            {
                cell._btnAds.onClick.Invoke();
                Answered(game);
            }
            game.RunUntil(() => false, 2);
            Assert.True(cell._btnComplete.gameObject.activeSelf);
            Assert.Equal("30", cell._txtCostComplete._txtCostCnt.text);
            cell._btnComplete.onClick.Invoke();
            PopupDispatchComplete pay = (PopupDispatchComplete)GameBoot.OpenCanvas(eCanavs.PopupDispatchComplete);
            Assert.Equal("30", pay._txtCostConfirm._txtCostCnt.text);
            GameBoot.Press(pay, "BtnOk");
            game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupRewardCommon) != null, 100);
            Assert.Equal(70, account.Jewel);
            Assert.Equal(0, account.Missions.Count(m => m.State != 0));

            // 5 fuel is left: the next mission, which takes 10, is refused before its deck opens.
            game.RunUntil(() => false, 2);
            GameBoot.OpenCanvas(eCanavs.PopupRewardCommon).transform.Find("BoxEffectButton").GetComponent<Button>().onClick.Invoke();
            Cell("Escort the caravan")._btnSelect.onClick.Invoke();
            Assert.Equal("Not enough fuel.", GameBoot.LastAlert());
            game.RunUntil(() => false, 2);
            Assert.Null(Deck);
            Assert.Equal(145, account.AirshipFuel);
        }
    }

    [Fact]
    public void TheAirshipIsUpgradedAndFinishedEarlyForJewelsButNotWithoutTheGold()
    {
        using (GameBoot game = NewGame())
        {
            GameServer.Account account = Lobby(game, a => { a.Gold = 3000; a.Jewel = 100; });
            OpenDispatch(game);
            UIAirShip ship = Screen._uiAirShip;
            Assert.Equal("2,000", ship._txtCostUpgrade._txtCostCnt.text);

            // Level 2 takes 2,000 gold and 30 minutes; an ad takes 10 off, and the 20 left cost 20 jewels.
            ship._btnUpgrade.onClick.Invoke();
            Answered(game);
            Assert.Equal(1000, account.Gold);
            Assert.True(ship._goBtnComplete.activeSelf);
            ship._btnAds.onClick.Invoke();
            Answered(game);
            game.RunUntil(() => false, 2);
            Assert.Equal("(1/2)", ship._txtAdsCnt.text);
            Assert.Equal("20", ship._txtCostComplete._txtCostCnt.text);
            ship._btnComplete.onClick.Invoke();
            GameBoot.Press(GameBoot.OpenCanvas(eCanavs.PopupDispatchComplete), "BtnOk");
            Answered(game);
            Assert.Equal(2, account.AirshipLevel);
            Assert.Equal(80, account.Jewel);
            Assert.Equal("2", ship._txtLevel.text);
            Assert.Equal("Airships 4/4", ship._txtTitle.text);
            Assert.Equal(5, MNUserData.instance.userDispatchData.result.dispatch_list.Count);

            // The info popup lists the three levels.
            GameBoot.Press(ship, "ShipInfo");
            PopupDispatchAirshipInfo info = (PopupDispatchAirshipInfo)GameBoot.OpenCanvas(eCanavs.PopupDispatchAirshipInfo);
            CellAirshipInfo[] rows = info.GetComponentsInChildren<CellAirshipInfo>();
            Assert.Equal(new[] { "x3", "x4", "x5" }, rows.Select(r => r.GetComponentsInChildren<Text>().First(t => t.name == "_shipCount").text));
            Assert.Equal("Big success<color=#FFBE32> 15%</color>", rows[1].GetComponentsInChildren<Text>().First(t => t.name == "_bigHitProb").text);
            Assert.Equal("Rare mission", rows[1].GetComponentsInChildren<Text>().First(t => t.name == "_rareMission").text);
            info._btnClose.onClick.Invoke();

            // Level 3 takes 4,000 gold, more than the 1,000 left: refused, nothing sent.
            ship._btnUpgrade.onClick.Invoke();
            PopupGoldJewelCharge shortage = (PopupGoldJewelCharge)GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge);
            Assert.Contains(shortage.GetComponentsInChildren<Text>(), t => t.text == "You do not have enough gold.");
            game.RunUntil(() => false, 5);
            Assert.Equal(1000, account.Gold);
            Assert.Equal(0, account.AirshipUpgradeEnd);
        }
    }

    [Fact]
    public void BelowItsLevelDispatchStaysShut()
    {
        using (GameBoot game = NewGame())
        {
            Lobby(game, a => a.Level = 5);
            GameBoot.Press(CvsLobby.instance, "Btns/Dispatch");
            game.RunUntil(() => false, 5);
            Assert.Null(Screen);
            Assert.Equal("Opens at level 6.", game.LobbyLockText("DispatchBubble"));
        }
    }
}
