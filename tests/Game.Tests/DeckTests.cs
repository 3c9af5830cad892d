/*
 * Drives the deck screen, the card info popup and its ability panel through their own buttons,
 * toggles and dropdown, and checks the server's account record against the client's MNUserData
 * copy. Every test boots a new GameBoot to the lobby with its own account setup, opens the deck
 * through OpenDeck and runs frames with RunUntil so that answers and UI updates arrive. The two
 * copies show when a change is sent: deck slots on leaving, a level-up on the second press,
 * ability points through the save popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// From the lobby: the deck screen (CvsLobby.OnClickDeck), the card info popup with its
/// level-up, and the card's abilities, on the game server stand-in.
/// </summary>
public class DeckTests
{
    // The lobby's Deck button, then frames until the deck screen shows.
    static CvsDeck OpenDeck(GameBoot game)
    {
        // The deck canvas may open frames after the press, so RunUntil allows up to 30 frames
        // before the assert fails.
        GameBoot.OpenCanvas(eCanavs.CvsLobby).transform.Find("Btns/Deck").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsDeck) != null, 30));
        return (CvsDeck)GameBoot.OpenCanvas(eCanavs.CvsDeck);
    }

    // A tap on the card's cell (in the list or in a slot) opens its info popup.
    static PopupCardInfo Tap(GameBoot game, UIDeckCard cell)
    {
        cell._btn.onClick.Invoke();
        game.RunUntil(() => false, 2);
        return (PopupCardInfo)GameBoot.OpenCanvas(eCanavs.PopupCardInfo);
    }

    /// <summary>
    /// Goes through the toggle's pointer-click handler, the path a tap takes, instead of setting
    /// isOn, so the toggle only flips when active and interactable and its callbacks fire.
    /// </summary>
    static void Tap(UnityEngine.UI.Toggle tab) { tab.OnPointerClick(new PointerEventData(EventSystem.current)); }

    static bool[] On(UnityEngine.UI.Toggle[] tabs) { return tabs.Select(t => t.isOn).ToArray(); }

    static int[] Listed(CvsDeck deck)
    {
        // Owned entries only, as card indexes in the list's own order, so index 0 shows which card
        // the active sort puts first.
        return deck.GetDeckCardList().Where(p => p._isPossess).Select(p => p._userCardData.card_idx).ToArray();
    }

    static string Text(Component root, string path)
    {
        return root.transform.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    [Fact]
    public void DeckEditSortsFiltersSwapsACardAndIsSavedOnLeaving()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.Level = 7;
                a.Cards[12] = new GameServer.CardRec { Idx = 12, Level = 3 };   // OrcWarrior, rank 1
                a.Cards[24] = new GameServer.CardRec { Idx = 24 };              // Knight, rank 2
            });
            CvsDeck deck = OpenDeck(game);

            // By level first (the stored sort), then by rank, then the Orc tab only (a second tap
            // keeps it, the one tab on), and All again.
            Assert.Equal("10/45", deck._txtCollectionTitle.text);
            // OrcWarrior at level 3 leads under the stored level sort, both in the owned list and
            // in the first cell of the scroll view's first row.
            Assert.Equal(12, Listed(deck)[0]);
            Assert.Equal(12, deck._scrollView._rows[0]._containers[0]._cardData.card_idx);
            // Setting Dropdown.value raises its onValueChanged, which re-sorts; option 1 puts
            // Knight, rank 2, ahead of the rank-1 cards.
            deck.transform.Find("Sort").GetComponent<UnityEngine.UI.Dropdown>().value = 1;
            Assert.Equal(24, Listed(deck)[0]);
            for (int tap = 0; tap < 2; tap++)
            {
                Tap(deck.raceToggles[(int)DeckFilterType.Orc]);
                Assert.Equal(new[] { 12 }, Listed(deck));
                // (int)DeckFilterType.Orc is index 2 of the six tabs, the only true in the
                // expected row after either tap.
                Assert.Equal(new[] { false, false, true, false, false, false }, On(deck.raceToggles));
            }
            // Every entry, owned or not, must be an Orc, so the filter covers the whole list.
            Assert.All(deck.GetDeckCardList(), p => Assert.Equal((int)DeckFilterType.Orc, p._userCardData.race));
            Tap(deck.raceToggles[(int)DeckFilterType.None]);
            Assert.Equal(new[] { true, false, false, false, false, false }, On(deck.raceToggles));

            // Rogue out of its slot, OrcWarrior into the freed one, through the info popup.
            UIDeckCard rogue = deck.GetEquipedUnitList().First(c => c.gameObject.activeSelf && c._cardData.card_idx == 31);
            // Remove on the slot holding card 31 empties that slot; the card leaves the slot ints
            // and returns to the owned list.
            Tap(game, rogue)._btnRemove.onClick.Invoke();
            Assert.DoesNotContain(31, deck.GetEquipedUnitIntList());
            Assert.Contains(31, Listed(deck));
            // FindItem(12) is OrcWarrior's cell in the list; Add fills the fifth slot freed by 31,
            // giving 23, 25, 27, 29, 12.
            Tap(game, deck._scrollView.FindItem(12))._btnAdd.onClick.Invoke();
            Assert.Equal(new[] { 23, 25, 27, 29, 12 }, deck.GetEquipedUnitIntList());
            // The account still has 31: the swap so far lives only on the client.
            Assert.Equal(new[] { 23, 25, 27, 29, 31 }, account.Decks[0].Slots);

            // Leaving sends user_set_deck; the screen closes when the server has answered.
            CvsTopBar.instance.transform.Find("BtnBack").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // Checked straight after the press, before any frame runs: the deck is still open here
            // and closes within 60 frames.
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.CvsDeck));
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsDeck) == null, 60));
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.CvsLobby));
            Assert.Equal(new[] { 23, 25, 27, 29, 12 }, account.Decks[0].Slots);
            Assert.Equal(new[] { 23, 25, 27, 29, 12 }, MNUserData.instance.GetUserDeckData(0).slotList);
        }
    }

    [Fact]
    public void LockedDeckShowsTheLevelItNeeds()
    {
        using (GameBoot game = new GameBoot())
        {
            game.BootToLobby(a => a.Level = 7);
            CvsDeck deck = OpenDeck(game);

            // DeckAddLv "5,10": the second deck is open at level 7, the third needs level 10.
            Transform third = deck.transform.Find("MyDeck/Deck3");
            // Deck3 is non-interactable and shows its lock, while Deck2, needing level 5, stays
            // selectable at level 7.
            Assert.False(third.GetComponent<UnityEngine.UI.Toggle>().interactable);
            Assert.True(third.Find("icon_lock").gameObject.activeSelf);
            Assert.True(deck.transform.Find("MyDeck/Deck2").GetComponent<UnityEngine.UI.Toggle>().interactable);
            int requests = game.Server.RequestCount;
            // The lock icon's own Button responds even though the toggle under it is not
            // interactable; it alerts and leaves deck_idx at 0.
            third.Find("icon_lock").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("Unlocks at level 10.", GameBoot.LastAlert());
            Assert.Equal(0, MNUserData.instance.deck_idx);
            Assert.Equal(requests, game.Server.RequestCount);
        }
    }

    [Fact]
    public void CardInfoLevelsTheCardUpForPiecesAndGold()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.Gold = 5000;
                a.Cards[12] = new GameServer.CardRec { Idx = 12, Piece = 5 };   // OrcWarrior, rank 1: 2 pieces and 20 gold
            });
            CvsDeck deck = OpenDeck(game);
            PopupCardInfo info = Tap(game, deck._scrollView.FindItem(12));
            Assert.Equal("Orc Warrior", Text(info, "_txtCharName"));
            // At level 1 the button text is the 20 gold the level-up costs, and HP reads 320 at
            // rank 1.
            Assert.Equal("1", Text(info, "_txtLevel"));
            Assert.Equal("20", Text(info, "_txtBtnDesc"));
            Assert.Equal("HP", Text(info, "Stats/Stat1/_txtTitle"));
            Assert.Equal("320", Text(info, "Stats/Stat1/_txtStatNum"));
            // The rank tabs: 2 stars, then 1 again, where a second tap keeps the one tab on.
            Tap(info.rankToggles[1]);
            // Rank tab 1, two stars, shows HP 416 at the same level, 96 more than rank 1.
            Assert.Equal("416", Text(info, "Stats/Stat1/_txtStatNum"));
            for (int tap = 0; tap < 2; tap++)
            {
                Tap(info.rankToggles[0]);
                Assert.Equal("320", Text(info, "Stats/Stat1/_txtStatNum"));
                Assert.Equal(new[] { true, false, false }, On(info.rankToggles));
            }

            // The first press asks for confirmation and previews the next level's stats (HpLvup
            // 32), the second sends game_card_levelUp.
            info._btnLevelUp.onClick.Invoke();
            // The first press only puts ButtonLevelup in confirm mode; the +32 preview appears
            // within 60 frames.
            Assert.True(info._btnLevelUp.GetComponent<ButtonLevelup>()._bIsConfirmMode);
            Assert.True(game.RunUntil(() => Text(info, "Stats/Stat1/_txtAddStatNum") == "32", 60));
            info._btnLevelUp.onClick.Invoke();
            // The level text is awaited rather than read at once, up to 60 frames after the
            // sending press.
            Assert.True(game.RunUntil(() => Text(info, "_txtLevel") == "2", 60));

            // Traced: pieces 5 - 2 = 3, gold 5000 - 20 = 4980, level 1 to 2; the gold matches on
            // server and client.
            Assert.Equal(2, account.Cards[12].Level);
            Assert.Equal(3, account.Cards[12].Piece);
            Assert.Equal(4980, account.Gold);
            Assert.Equal(4980, MNUserData.instance.gold);
            Assert.Equal("<color=white>3</color> / 4", Text(info, "CardCnt/Count"));
            // HP 320 + 32 = 352 at level 2, awaited separately for up to 120 frames.
            Assert.True(game.RunUntil(() => Text(info, "Stats/Stat1/_txtStatNum") == "352", 120));   // HpLvup 32
            Assert.Equal("2", deck._scrollView.FindItem(12)._txtLevel.text);
        }
    }

    [Fact]
    public void LevelUpShortOfGoldOrPiecesSpendsNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a =>
            {
                // With 10 gold, card 12 has pieces enough, 5 against 2, but its level-up costs 20
                // gold; card 24 holds a single piece.
                a.Gold = 10;
                a.Cards[12] = new GameServer.CardRec { Idx = 12, Piece = 5 };
                a.Cards[24] = new GameServer.CardRec { Idx = 24, Piece = 1 };
            });
            CvsDeck deck = OpenDeck(game);
            // Read before any button is pressed; the final check shows that neither refusal sent a
            // request.
            int requests = game.Server.RequestCount;

            // Too few pieces: no level-up button.
            PopupCardInfo info = Tap(game, deck._scrollView.FindItem(24));
            Assert.False(info._btnLevelUp.gameObject.activeSelf);

            // Too little gold: the button is greyed, and a press opens the gold charge popup.
            info = Tap(game, deck._scrollView.FindItem(12));
            Assert.True(info._btnLevelUp.gameObject.activeSelf);
            Assert.Same(MNRes.instance._grayMaterial, info._btnLevelUp.image.material);
            info._btnLevelUp.onClick.Invoke();
            // Read with no frames run, so the charge popup opens in the same call as the press.
            PopupGoldJewelCharge charge = (PopupGoldJewelCharge)GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge);
            Assert.NotNull(charge);
            Assert.Equal("Not enough gold", Text(charge, "_txtTitle"));
            Assert.Equal("You do not have enough gold.", Text(charge, "_txtContent"));
            game.RunUntil(() => false, 30);

            Assert.Equal(requests, game.Server.RequestCount);
            Assert.Equal(1, account.Cards[12].Level);
            Assert.Equal(5, account.Cards[12].Piece);
            Assert.Equal(10, account.Gold);
            Assert.Equal("1", Text(info, "_txtLevel"));
        }
    }

    // The ability cell's info (its speech bubble) is pressed and let go; its upgrade button then
    // spends a point while the bubble shows.
    static void SpendPoint(PopupCardInfo info, string cell)
    {
        // Pointer down and up go straight to the bubble's handlers with no frame between them,
        // then Upgrade is pressed.
        SpeechBubbleController bubble = info.transform.Find("Grow/" + cell + "/Info").GetComponent<SpeechBubbleController>();
        bubble.OnPointerDown(new PointerEventData(EventSystem.current));
        bubble.OnPointerUp(new PointerEventData(EventSystem.current));
        info.transform.Find("Grow/" + cell + "/Upgrade").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    [Fact]
    public void AbilityPointsAreSavedOnLeavingTheInfoAndResetForGold()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.Gold = 5000;
                a.Cards[12] = new GameServer.CardRec { Idx = 12, Level = 3, Point = 2 };
            });
            CvsDeck deck = OpenDeck(game);
            PopupCardInfo info = Tap(game, deck._scrollView.FindItem(12));
            Assert.Equal("2", Text(info, "Grow/_txtPoint"));
            // The Grow panel's Info button opens its help popup on top of MNUI's layer list, so
            // the last layer is taken as that popup.
            info.transform.Find("Grow/Info").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            PopupCommon help = (PopupCommon)MNUI.instance._layerList[MNUI.instance._layerList.Count - 1];
            Assert.Equal("Talent", help._txtTitle.text);
            help._btnClose.onClick.Invoke();
            Assert.False(help.gameObject.activeSelf);

            SpendPoint(info, "Cell1");
            game.RunUntil(() => false, 5);
            SpendPoint(info, "Cell1");
            // Two points spent on Cell1 give it level 2, leave 0 points, and hide Upgrade with
            // nothing left to spend.
            Assert.Equal("2", Text(info, "Grow/Cell1/_txtSkillLv"));
            Assert.Equal("0", Text(info, "Grow/_txtPoint"));
            Assert.False(info.transform.Find("Grow/Cell1/Upgrade").gameObject.activeSelf);
            // Spent points stay on the client until saved: the account's Ability1 is still 0.
            Assert.Equal(0, account.Cards[12].Ability1);

            // Closing the info with points spent asks to save them; saving sends game_card_abilityUp.
            info._btnClose.onClick.Invoke();
            game.RunUntil(() => false, 2);
            PopupCardAbilitySave save = (PopupCardAbilitySave)GameBoot.OpenCanvas(eCanavs.PopupCardAbilitySave);
            Assert.NotNull(save);
            save.btn.onClick.Invoke();
            // Waits for both the server's Ability1 and the client's ability_lv1 to reach 2.
            Assert.True(game.RunUntil(() => account.Cards[12].Ability1 == 2 && MNUserData.instance.GetUserCardData(12).ability_lv1 == 2, 60));
            Assert.Equal(2, account.Cards[12].PointUse);
            Assert.Equal(0, account.Cards[12].Ability2);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupCardInfo));

            // The reset costs point_use x CardAbilityResetCost (500) and gives the points back.
            info = Tap(game, deck._scrollView.FindItem(12));
            Assert.Equal("2", Text(info, "Grow/Cell1/_txtSkillLv"));
            // Reset price: PointUse 2 × 500 = 1,000, shown with a thousands separator.
            Assert.Equal("1,000", Text(info, "Grow/_txtResetcoin"));
            info.transform.Find("Grow/ResetAll").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // Points back to 2 show the reset applied; gold 5000 - 1000 = 4000 on server and
            // client.
            Assert.True(game.RunUntil(() => Text(info, "Grow/_txtPoint") == "2", 60));
            Assert.Equal("0", Text(info, "Grow/Cell1/_txtSkillLv"));
            Assert.Equal(0, account.Cards[12].Ability1);
            Assert.Equal(0, account.Cards[12].PointUse);
            Assert.Equal(4000, account.Gold);
            Assert.Equal(4000, MNUserData.instance.gold);
        }
    }

    [Fact]
    public void AbilityResetShortOfGoldChangesNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a =>
            {
                a.Gold = 999;
                // 999 gold is one short of the 1,000 reset, PointUse 2 × 500.
                a.Cards[12] = new GameServer.CardRec { Idx = 12, Level = 3, Point = 2, PointUse = 2, Ability1 = 2 };
            });
            CvsDeck deck = OpenDeck(game);
            PopupCardInfo info = Tap(game, deck._scrollView.FindItem(12));
            UnityEngine.UI.Button reset = info.transform.Find("Grow/ResetAll").GetComponent<UnityEngine.UI.Button>();
            Assert.Same(MNRes.instance._grayMaterial, reset.image.material);
            int requests = game.Server.RequestCount;

            reset.onClick.Invoke();
            PopupGoldJewelCharge charge = (PopupGoldJewelCharge)GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge);
            Assert.NotNull(charge);
            Assert.Equal("Not enough gold", Text(charge, "_txtTitle"));
            game.RunUntil(() => false, 30);

            Assert.Equal(requests, game.Server.RequestCount);
            Assert.Equal(2, account.Cards[12].Ability1);
            Assert.Equal(999, account.Gold);
            Assert.Equal("2", Text(info, "Grow/Cell1/_txtSkillLv"));
        }
    }
}
