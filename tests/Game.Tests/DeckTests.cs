using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Jobs 22-24 from the lobby: the deck screen (CvsLobby.OnClickDeck), the card info popup with its
/// level-up, and the card's abilities, on the game server stand-in.
/// </summary>
public class DeckTests
{
    // The lobby's Deck button, then frames until the deck screen shows.
    static CvsDeck OpenDeck(GameBoot game)
    {
        ((CvsLobby)GameBoot.OpenCanvas(eCanavs.CvsLobby)).OnClickDeck();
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

    static int[] Listed(CvsDeck deck)
    {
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

            // By level first (the stored sort), then by rank, then the Orc tab only.
            Assert.Equal("10/45", deck._txtCollectionTitle.text);
            Assert.Equal(12, Listed(deck)[0]);
            Assert.Equal(12, deck._scrollView._rows[0]._containers[0]._cardData.card_idx);
            deck.transform.Find("Sort").GetComponent<UnityEngine.UI.Dropdown>().value = 1;
            Assert.Equal(24, Listed(deck)[0]);
            deck.OnToggleRaceOrc(true);
            Assert.Equal(new[] { 12 }, Listed(deck));
            Assert.All(deck.GetDeckCardList(), p => Assert.Equal((int)DeckFilterType.Orc, p._userCardData.race));
            deck.OnToggleRaceAll(true);

            // Rogue out of its slot, OrcWarrior into the freed one, through the info popup.
            UIDeckCard rogue = deck.GetEquipedUnitList().First(c => c.gameObject.activeSelf && c._cardData.card_idx == 31);
            Tap(game, rogue)._btnRemove.onClick.Invoke();
            Assert.DoesNotContain(31, deck.GetEquipedUnitIntList());
            Assert.Contains(31, Listed(deck));
            Tap(game, deck._scrollView.FindItem(12))._btnAdd.onClick.Invoke();
            Assert.Equal(new[] { 23, 25, 27, 29, 12 }, deck.GetEquipedUnitIntList());
            Assert.Equal(new[] { 23, 25, 27, 29, 31 }, account.Decks[0].Slots);

            // Leaving sends user_set_deck; the screen closes when the server has answered.
            CvsTopBar.instance.OnClickBackButton();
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
            Assert.False(third.GetComponent<UnityEngine.UI.Toggle>().interactable);
            Assert.True(third.Find("icon_lock").gameObject.activeSelf);
            Assert.True(deck.transform.Find("MyDeck/Deck2").GetComponent<UnityEngine.UI.Toggle>().interactable);
            int requests = game.Server.RequestCount;
            deck.OnClickUnlockBtn(1);
            Assert.Equal("Unlocks at level 10.", Object.FindObjectOfType<UISimpleAlert>()._txtDesc.text);
            Assert.Equal(0, MNUserData.instance.deck_idx);
            Assert.Equal(requests, game.Server.RequestCount);
        }
    }
}
