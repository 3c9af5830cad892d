using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The way into an adventure stage from the lobby (world map, episode, level ball, deck list,
/// Battle) through the game's own screens, and the refusals on that way.
/// </summary>
public class WorldMapTests
{
    // An account past the tutorial that has cleared the first `cleared` stages.
    static void Cleared(GameServer.Account a, int cleared, int energy)
    {
        a.LastStage = cleared;
        for (int i = 1; i <= cleared; i++) a.Stages[i] = new GameServer.StageRec { Idx = i, Clear = 1, Star1 = 1, RegDate = a.RegDate };
        a.Energy = energy;
    }

    [Fact]
    public void LobbyToEpisodeTwoStageOneStartsTheStageAndSpendsItsEnergy()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => { Cleared(a, 8, 30); a.DeckIdx = 1; });
            CvsStageInfo info = game.OpenEpisode(2);
            Assert.Equal("The Orc Plains", info._txtEpisodeName.text);

            // The selected deck (the second: the general and two cards) is the deck list.
            GameServer.DeckRec deck = account.Decks[1];
            Assert.Equal(deck.GeneralIdx, info._cellMyDeckList[0]._cardBasic.index);
            Assert.Equal(deck.Slots[0], info._cellMyDeckList[1]._cardBasic.index);
            Assert.Equal(deck.Slots[1], info._cellMyDeckList[2]._cardBasic.index);
            Assert.False(info._cellMyDeckList[3].gameObject.activeSelf);

            // Episode 2's first ball is stage 9, open after the eight stages of episode 1.
            Assert.False(info._cellLevelBallList[0]._goLockIcon.activeSelf);
            info._cellLevelBallList[0]._btnClick.onClick.Invoke();
            game.RunUntil(() => false, 20);
            Assert.Equal("2-1", info._txtStageIdx.text);
            Assert.Equal("5", info._txtBtnEnergy.text);

            GameBoot.Press(info, "StageInfo/BtnBattle");
            Assert.True(game.RunUntil(() => GameBoot.ActiveScene == GameScenes.Stage && GameBoot.OpenCanvas(eCanavs.CvsBattle) != null, 300));
            Assert.Equal(9, MNSpecData.instance._stageData.Idx);
            Assert.Equal(eInGameType.Adventure, MNUserData.instance.InGameType);
            Assert.Equal(9, account.PlayingStage);
            Assert.Equal(25, account.Energy);
            Assert.Equal(25, MNUserData.instance.energy);
        }
    }

    [Fact]
    public void LockedEpisodeAndBallAndTooLittleEnergyShowTheGamesMessagesAndSendNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = game.BootToLobby(a => Cleared(a, 5, 2));
            CvsStageInfo info = game.OpenEpisode(1);
            // Five of episode 1's eight stages cleared: episode 2 is still locked.
            Assert.True(CvsWorldMap.instance._cellEpiList[1]._goLock.activeSelf);
            int sent = game.Server.RequestCount;

            // Stage 7 comes after stage 6, which is not cleared yet.
            Assert.True(info._cellLevelBallList[6]._goLockIcon.activeSelf);
            info._cellLevelBallList[6]._btnClick.onClick.Invoke();
            Assert.Equal("This stage is locked.", GameBoot.LastAlert());

            // Stage 6 is open but costs 5 energy, and the account has 2.
            info._cellLevelBallList[5]._btnClick.onClick.Invoke();
            game.RunUntil(() => false, 20);
            GameBoot.Press(info, "StageInfo/BtnBattle");
            game.RunUntil(() => false, 60);
            PopupGoldJewelCharge popup = (PopupGoldJewelCharge)GameBoot.OpenCanvas(eCanavs.PopupGoldJewelCharge);
            Assert.NotNull(popup);
            // Its texts stand in the children the prefab gives its text fields (named after them).
            Assert.Equal("Not enough energy", popup.transform.Find("_txtTitle").GetComponent<Text>().text);
            Assert.Equal("You do not have enough energy.", popup.transform.Find("_txtContent").GetComponent<Text>().text);

            Assert.Equal(sent, game.Server.RequestCount);
            Assert.Equal(2, account.Energy);
            Assert.False(account.Stages.ContainsKey(6));
            Assert.Equal(GameScenes.NewLobby, GameBoot.ActiveScene);
        }
    }
}
