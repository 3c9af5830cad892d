/*
 * Checks the card upgrade helpers against a three-row level table: how many pieces and how much
 * gold each level and rank asks for, whether an upgrade is offered given the player's gold, the
 * level cap and the pieces held, and the counts taken from the owned-card dictionary. xUnit builds
 * a new instance for each test, so the constructor resets the world and reloads the table before
 * every test.
 */
using UnityEngine;
using Xunit;

public class GameUtilsTests
{
    public GameUtilsTests()
    {
        GameData.FreshWorld();
        GameData.Managers();
        // From level 1: 2 pieces; from level 2: 4 pieces; level 3 is the last row.
        GameData.CardLevels("[{\"Level\":1,\"Piece\":2,\"Cost1\":10,\"Cost2\":20,\"Cost3\":30,\"Cost4\":40}," +
                            "{\"Level\":2,\"Piece\":4,\"Cost1\":100,\"Cost2\":200,\"Cost3\":300,\"Cost4\":400}," +
                            "{\"Level\":3,\"Piece\":0}]");
    }

    /// <summary>
    /// Builds an owned card whose Idx and card_idx are both 27, so only level, rank and piece
    /// differ between cases.
    /// </summary>
    static UserCardData Card(int level, int rank, int piece)
    {
        return new UserCardData { Idx = 27, card_idx = 27, level = level, rank = rank, piece = piece };
    }

    [Fact]
    public void UpgradeNeedAndCostComeFromTheCardsLevelRow()
    {
        Assert.Equal(2, GameUtils.GetNeedCardCountForUpgrade(1));
        Assert.Equal(4, GameUtils.GetNeedCardCountForUpgrade(2));
        // The gold column is the card's rank.
        Assert.Equal(10, GameUtils.GetGoldCostForUpgrade(1, 1));
        // Level 2 row, rank 3, so the Cost3 column gives 300.
        Assert.Equal(300, GameUtils.GetGoldCostForUpgrade(2, 3));
        Assert.Equal(400, GameUtils.GetGoldCostForUpgrade(2, 4));
    }

    [Fact]
    public void UpgradeIsOfferedOnlyWhenPiecesAndGoldCoverIt()
    {
        MNUserData.instance.gold = 300;
        // Level 2 needs 4 pieces and rank 3 costs 300, so gold of exactly 300 with exactly 4
        // pieces is enough; equality passes.
        Assert.True(GameUtils.CheckUpgradeCondition(Card(2, 3, 4)));
        // One piece short of the 4 needed, with the gold still covering the cost.
        Assert.False(GameUtils.CheckUpgradeCondition(Card(2, 3, 3)));
        // Rank 4 costs 400, more than the 300 gold, so holding 9 pieces does not help.
        Assert.False(GameUtils.CheckUpgradeCondition(Card(2, 4, 9)));
        // No level after the last row, nor at the MaxCardLevel option.
        MNUserData.instance.gold = 100000;
        Assert.False(GameUtils.CheckUpgradeCondition(Card(3, 1, 99)));
        GameData.Option(eOptionType.MaxCardLevel, "2");
        // With the cap at 2, a level 2 card cannot go up, while a level 1 card still can (2 pieces
        // and 10 gold).
        Assert.False(GameUtils.CheckUpgradeCondition(Card(2, 1, 99)));
        Assert.True(GameUtils.CheckUpgradeCondition(Card(1, 1, 99)));
    }

    [Fact]
    public void CardCountsAddUpTheOwnedCards()
    {
        // Cards as a reward stores them (MNNetwork.SetUserCard(UserCardData)).
        PacketDataUserCardData packet = JsonUtility.FromJson<PacketDataUserCardData>(
            "{\"result\":[{\"Idx\":27,\"level\":2,\"count\":3},{\"Idx\":24,\"level\":1,\"count\":5}]}");
        foreach (UserCardData card in packet.result)
        {
            // The JSON carries only Idx, so it is copied into card_idx, which keys the dictionary.
            card.card_idx = card.Idx;
            MNUserData.instance._userCardDataDic.Add(card.card_idx, card);
        }

        Assert.Equal(2, GameUtils.GetUnlockedCardCount());
        // The total adds the count fields, 3 + 5 = 8, while the unlocked count above is the number
        // of distinct cards, 2.
        Assert.Equal(8, GameUtils.GetAllCardCount());
    }
}
