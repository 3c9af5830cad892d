using System;
using Xunit;

/// <summary>
/// Around the adventure battle: energy coming back on the game's timer and checked with the server.
/// </summary>
public class AroundBattleTests
{
    static long RealNow() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    [Fact]
    public void SpentEnergyComesBackOnTheTimerAndTheTopBarFollowsTheServersCheck()
    {
        using (GameBoot game = new GameBoot())
        {
            // The server's clock stands still while the game starts: 3 seconds to the next energy.
            long start = RealNow();
            GameServer.Account account = game.BootToLobby(a =>
            {
                game.Server.Game.Clock = () => start;
                a.Level = 5; a.Energy = 10; a.EnergyTick = start - 597;
            });
            EnergyBar bar = CvsTopBar.instance._btnEnergy.GetComponent<EnergyBar>();
            Assert.Equal("10/30", bar._txtEnergyCount.text);
            Assert.Equal(Util.GetReplaceTime3(3), bar._txtRemainTime.text);
            game.Server.Game.Clock = RealNow;

            // MNTimeControl's timer gives the energy back on the game's side.
            Assert.True(game.RunUntil(() => bar._txtEnergyCount.text == "11/30", 100000));
            Assert.Equal(10, account.Energy);

            // A saved talent has the game check its energy with the server in the background.
            CvsLobby.instance.OnClickTalent();
            game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsCharacteristic) != null, 30);
            CharacteristicManager talents = CharacteristicManager.instance;
            talents.PageObj.GetComponent<CharateristicBg>().cell[0].GetComponent<CharacteristicCellData>().iconimg.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            talents._btnIconPlus.GetComponent<CharacteristicPlusButton>().btn.onClick.Invoke();
            talents.OnSave();
            Assert.True(game.RunUntil(() => !MNNetwork.instance._bNetworkIng && account.Energy == 11, 300));
            game.RunUntil(() => false, 2);
            Assert.Equal("11/30", bar._txtEnergyCount.text);
            Assert.InRange(MNUserData.instance.energy_process_time, 598 - (int)(RealNow() - account.EnergyTick), 600 - (int)(RealNow() - account.EnergyTick));
        }
    }
}
