/*
 * Serializable shapes that JsonUtility fills from the arena rank response: a result object holding
 * master_rank and hof_rank lists of rows, each with ca_uid, nickname, profile image index, rank
 * and score.
 */
using System.Collections.Generic;

[System.Serializable]
public class CopyArenaPveRankMasterInfo : PacketDataBase
{
    public CopyArenaPveRankMasterData result;
}

[System.Serializable]
public class CopyArenaPveRankMasterData
{
    public List<CopyArenaPveRankinfo> master_rank;

    public List<CopyArenaPveRankinfo> hof_rank;
}

[System.Serializable]
public class CopyArenaPveRankinfo
{
    // 랭킹 리스트에 보여지는 우저고유번호
    public int ca_uid;
    // 닉네임
    public string nickname;

    // 프로필 이미지
    public int profile_img;
    
    // 랭킹
    public int rank;

    // 점수
    public int score;
}
