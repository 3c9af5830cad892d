/*
 * Copies a challenge rank packet into a reusable leaderboard model. The player's own entry is
 * written field by field into one kept object, and the top ranks become new items sorted by rank.
 * Each CopyData call starts by emptying the top list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeLeaderboard
{
    public ChallengeRankItem _myRankItem = new ChallengeRankItem();
    public List<ChallengeRankItem> _rankItems = new List<ChallengeRankItem>();

    /// <summary>
    /// Only the top list is emptied; the player's own entry keeps its last values.
    /// </summary>
    public void Clear()
    {
        _rankItems.Clear();
    }

    public void CopyData(PacketDataChallengeRankResult rankData)
    {
        Clear();

        if (rankData != null)
        {
            // When the packet has no own rank, _myRankItem still holds the values from an earlier
            // call.
            if (rankData.my_rank != null)
            {
                _myRankItem.image = rankData.my_rank.profile_img;
                _myRankItem.rank = rankData.my_rank.rank;
                _myRankItem.nickname = rankData.my_rank.nickname;
                _myRankItem.round = rankData.my_rank.round;
                _myRankItem.total_clear_time = rankData.my_rank.total_clear_time;
                _myRankItem.win = rankData.my_rank.win;
                _myRankItem.lose = rankData.my_rank.lose;
            }

            if(rankData.top_rank != null) { 
                for (var i = 0; i < rankData.top_rank.Count; i++)
                {
                    var rankItem = new ChallengeRankItem();

                    rankItem.image = rankData.top_rank[i].profile_img;
                    rankItem.rank = rankData.top_rank[i].rank;
                    rankItem.nickname = rankData.top_rank[i].nickname;
                    rankItem.round = rankData.top_rank[i].round;
                    rankItem.total_clear_time = rankData.top_rank[i].total_clear_time;
                    rankItem.win = rankData.top_rank[i].win;
                    rankItem.lose = rankData.top_rank[i].lose;

                    _rankItems.Add(rankItem);
                }

                _rankItems.Sort(SortRank);
            }
        }
    }

    /// <summary>
    /// Orders by rank number, lowest first, so rank 1 leads the list.
    /// </summary>
    private int SortRank(ChallengeRankItem A, ChallengeRankItem B)
    {
        if (A.rank > B.rank)
        {
            return 1;
        }

        return -1;
    }
}
