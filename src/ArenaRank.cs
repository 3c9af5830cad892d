/*
 * Holds one arena ranking entry, copying nickname, rank, score and profile image from a rank-info
 * packet.
 */
using UnityEngine;

public class ArenaRank {

    public string nickName;
    public int rank;
    public int score;
    public int profile_img;

    public void ReplaceData(PacketDataArenaGetRankInfo data)
    {
        nickName = data.nickname;
        rank = data.rank;
        score = data.score;
        profile_img = data.profile_img;
    }
}
