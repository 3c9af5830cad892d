/*
 * Builds a generated ranking for the player's current arena tier. CheckMyTier finds the score
 * band, CalculationRanking turns the season score into a slot among CellCount rows, and
 * SetTierData fills those rows with the player and random scores and profile images. SetSaveData
 * keeps the rows and, except in tier 13, names the other rows from a JSON name pool in Resources,
 * never reusing a name within a pass. SortDataList later nudges scores, reranks and pushes the
 * rows into the arena scroll's dataList. The name pool _tierUserNameDataList is state shared by
 * SetName, CompareMasterName and SetPlatinumOneData.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 더미 베이스
/// </summary>
[System.Serializable]
public class TierDataInfo
{
    public int Tier;
    public string NickName;
}

[System.Serializable]
public class TierObjectData
{
    /// <summary>
    /// JsonUtility maps by field name, so this must match the JSON key; the asset's top level is an
    /// object holding this array.
    /// </summary>
    public TierDataInfo[] TierData;
}

public class SpecArenaDommyData : MonoBehaviour
{
    private int minScore;

    private int maxScore;

    /// <summary>
    /// 내 점수 저장
    /// </summary>
    private int myscore;

    private int MyRank;

    /// <summary>
    /// Row count for the generated list, and also the scale that CalculationRanking uses to place
    /// the player.
    /// </summary>
    private int CellCount = 15;

    /// <summary>
    /// 마스터 나를포함한 마스터 리스트
    /// </summary>
    public List<CopyArenaPveRankinfo> _masterDataList = new List<CopyArenaPveRankinfo>();

    /// <summary>
    /// 마스터 이외에 모든 리스트 
    /// </summary>
    public List<CopyArenaPveRankinfo> _rankDataList = new List<CopyArenaPveRankinfo>();

    /// <summary>
    /// JsonParser
    /// </summary>
    TierObjectData _tierData;

    /// <summary>
    /// 플레티넘에서 마스터가 되면 나머지 순위는 나만 빼고 50뭉치로 셋팅해준다.
    /// </summary>
    public List<CopyArenaPveRankinfo> _PlatinumOneList = new List<CopyArenaPveRankinfo>();

    /// <summary>
    /// 더미명 일치하지 않는 코드작업
    /// </summary>
    public List<TierDataInfo> _tierUserNameDataList = new List<TierDataInfo>();

    /// <summary>
    /// Carries the shared rank for tied scores while SortDataList assigns ranks.
    /// </summary>
    int sameiValue;
    void Start()
    {
     
    }
   
    public void SetDommyRankData()
    {
        CheckMyTier();
    }
    /// <summary>
    /// 내 티어 검사
    /// </summary>
    void CheckMyTier()
    {
        // If no spec entry matches the player's tier, minScore and maxScore keep their previous
        // values, which are 0 on first use. int.Parse throws on non-numeric MinScore or MaxScore.
        for (int i = 0; i < MNUserData.instance._spec_pve_tier.Count; i++)
        {
            if (MNUserData.instance._spec_pve_tier[i].Tier == MNUserData.instance._arenaMyInfo.result.pve_info.tier)
            {
                minScore = int.Parse(MNUserData.instance._spec_pve_tier[i].MinScore);
                maxScore = int.Parse(MNUserData.instance._spec_pve_tier[i].MaxScore);
                break;
            }
        }
        CalculationRanking();
    }
    /// <summary>
    /// 더미 셋팅
    /// </summary>
    void CalculationRanking()
    {
        float totalValue = maxScore - minScore;
        // Maps the score's position in the band onto 0..CellCount. With minScore 1000, maxScore
        // 1500 and a score of 1300: (500 - 200) / 500 * 15 = 9. Mathf.Round sends halves to the
        // even number.
        int dommyValue = (int)Mathf.Round((totalValue - (maxScore - MNUserData.instance._arenaMyInfo.result.pve_info.season_score)) / totalValue * CellCount);

        // Clamping keeps MyRank within 1..CellCount. A score at or below minScore gives slot 0 and
        // rank 15, a top score gives rank 1, and the example's 9 gives MyRank 6.
        if (dommyValue <= 0)
        {
            dommyValue = 0;
        }
        else if (dommyValue >= CellCount)
        {
            dommyValue = CellCount - 1;
        }

        MyRank = CellCount - dommyValue;
        SetTierData();
    }

    /// <summary>
    /// 나머지 더미 데이터 셋팅
    /// </summary>
    public void SetTierData()
    {
        // Rows go straight into the arena scroll's list, which is cleared first.
        CvsArena.instance._scArenaScroll.dataList.Clear();

        for (int i = 0; i < CellCount; i++)
        {
            CopyArenaPveRankinfo rank = new CopyArenaPveRankinfo();

            if (i + 1 == MyRank)
            {
                rank.ca_uid = 0;
                rank.nickname = MNUserData.instance.nickname;
                rank.rank = MyRank;
                rank.profile_img = MNUserData.instance.profile_img;
                rank.score = MNUserData.instance._arenaMyInfo.result.pve_info.season_score;
                CvsArena.instance._scArenaScroll.dataList.Add(rank);
            }
            else if (i + 1 > MyRank)
            {
                rank.ca_uid = 0;
                rank.nickname = string.Empty;
                rank.rank = i + 1;
                rank.profile_img = UnityEngine.Random.Range(0, MNRes.instance._TierProfil.Length);
                rank.score = UnityEngine.Random.Range(minScore, MNUserData.instance._arenaMyInfo.result.pve_info.season_score);
                CvsArena.instance._scArenaScroll.dataList.Add(rank);
            }
            else
            {
                rank.ca_uid = 0;
                rank.nickname = string.Empty;
                rank.rank = i + 1;
                rank.profile_img = UnityEngine.Random.Range(0, MNRes.instance._TierProfil.Length);
                rank.score = UnityEngine.Random.Range(minScore, maxScore);
                CvsArena.instance._scArenaScroll.dataList.Add(rank);
            }
        }

        SetSaveData(CvsArena.instance._scArenaScroll.dataList);
    }

    /// <summary>
    /// 더미 데이터 저장 및 셋팅
    /// </summary>
    /// <param name="dataList"></param>
    void SetSaveData(List<CopyArenaPveRankinfo> dataList)
    {
        // _rankDataList holds the same row objects as the scroll list, so later renaming and score
        // changes reach both.
        _rankDataList.Clear();
        _rankDataList.AddRange(dataList);
        // In tier 13 every row except the player's keeps an empty nickname.
        if (MNUserData.instance._arenaMyInfo.result.pve_info.tier != 13)
        {
            LoadJsonTierParser(MNUserData.instance._arenaMyInfo.result.pve_info.tier, _rankDataList);
        }
    }

    /// <summary>
    /// 더미 데이터 정렬
    /// </summary>
    public void SortDataList()
    {
        // DataList is another reference to _rankDataList, not a copy, so all changes below happen
        // in place.
        List<CopyArenaPveRankinfo> DataList = _rankDataList;
        // Rows whose names clash with master nicknames are renamed first, using whatever is left
        // in the name pool.
        CompareMasterName();
        for (int i = 0; i < DataList.Count; i++)
        {
            if (MNUserData.instance.nickname.Equals(DataList[i].nickname, System.StringComparison.CurrentCultureIgnoreCase))//나를 찾음
            {
                DataList[i].score = MNUserData.instance._arenaMyInfo.result.pve_info.season_score;
            }
            else if (Random.Range(0, 10) == 0)
            {
                int upDownValue = UnityEngine.Random.Range(-13, 13);
                DataList[i].score = DataList[i].score + upDownValue;
                // In tier 1 the floor is 400 rather than minScore. In both branches a score above
                // maxScore becomes maxScore - 1.
                if (MNUserData.instance._arenaMyInfo.result.pve_info.tier == 1)
                {
                    if (DataList[i].score < 400)
                    {
                        DataList[i].score = 400;
                    }
                    else if (DataList[i].score > maxScore)
                    {
                        DataList[i].score = maxScore - 1;
                    }
                }
                else
                {
                    if (DataList[i].score < minScore)
                    {
                        DataList[i].score = minScore;
                    }
                    else if (DataList[i].score > maxScore)
                    {
                        DataList[i].score = maxScore - 1;
                    }
                }
            }
        }

        // Swap sort into descending score order. It is not stable: rows 5, 5, 7 end as 7, 5, 5
        // with the two 5s reversed.
        for (int i = 0; i < DataList.Count; i++)
        {
            for (int j = i; j < DataList.Count; j++)
            {
                if (DataList[i].score < DataList[j].score)
                {
                    CopyArenaPveRankinfo score = DataList[j];
                    DataList[j] = DataList[i];
                    DataList[i] = score;
                }
            }
        }

        // Tied scores share the rank of the first row with that score, and the next lower score
        // takes its own position. Scores 90, 80, 80, 70 get ranks 1, 2, 2, 4.
        for (int i = 0; i < DataList.Count; i++)
        {
            if (i != 0)
            {
                if (DataList[i].score == DataList[i - 1].score)
                {
                    for (int j = 0; j < i; j++)
                    {
                        if (DataList[j].score == DataList[i].score)
                        {
                            sameiValue = j + 1;
                            break;
                        }
                        else
                        {
                            sameiValue = i;
                        }
                    }
                    DataList[i].rank = sameiValue;
                }
                else
                {
                    DataList[i].rank = i + 1;
                }
            }
            else
            {
                DataList[i].rank = i + 1;
            }
        }

        // The scroll list is rebuilt in sorted order; the scroll's RefreshUI sets the item count
        // from this list.
        CvsArena.instance._scArenaScroll.dataList.Clear();
        for (int i = 0; i < DataList.Count; i++)
        {
            CvsArena.instance._scArenaScroll.dataList.Add(DataList[i]);
        }
    }

    /// <summary>
    /// Json 
    /// </summary>
    public void LoadJsonTierParser(int tieridx, List<CopyArenaPveRankinfo> list)
    {
        // The pool is cleared and refilled on every call, so names used earlier come back. The
        // parsed asset is cached in _tierData on the first call and reused afterwards, whatever
        // tieridx is passed.
        _tierUserNameDataList.Clear();
        if (_tierUserNameDataList.Count == 0)
        {
            if (_tierData == null)
            {
                // The path is Tier/Tier_ plus the tier number, under a Resources folder.
                TextAsset textAsset = (TextAsset)Resources.Load("Tier/Tier_" + tieridx);
                _tierData = JsonUtility.FromJson<TierObjectData>(textAsset.ToString());
            }
            _tierUserNameDataList.AddRange(_tierData.TierData);//중복되는 유저 검사
        }
        // Names found in _pve_rank_hof are dropped from the pool before any are handed out.
        CompareName();
        SetName(list);
    }

    /// <summary>
    /// 금액적으로 타이틀 되어있는 데이터 빼기 즉 마스터만 대체 
    /// </summary>
    /// <param name="list"></param>
    public void SetName(List<CopyArenaPveRankinfo> list)
    {
        // Each row whose nickname differs from the player's (ordinal comparison) takes a random
        // pool name. That name is then removed, so no two rows share it. The pool must hold at
        // least as many names as there are such rows.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].nickname != MNUserData.instance.nickname)
            {
                int idx = UnityEngine.Random.Range(0, _tierUserNameDataList.Count);
                list[i].nickname = _tierUserNameDataList[idx].NickName.ToString();
                _tierUserNameDataList.RemoveAt(idx);
            }
        }
    }
    /// <summary>
    /// EditorPvp Json 데이터 비교
    /// </summary>
    public void CompareName()
    {
        // Runs backwards so RemoveAt does not shift entries not yet visited. Matching here is
        // case-sensitive, unlike CompareMasterName.
        for (int i = _tierUserNameDataList.Count - 1; i >= 0; i--)
        {
            for (int k = 0; k < MNUserData.instance._pve_rank_hof.Count; k++)
            {
                if (_tierUserNameDataList[i].NickName.Equals(MNUserData.instance._pve_rank_hof[k].nickname))//리스트 비교
                {
                    _tierUserNameDataList.RemoveAt(i);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 마스터 유저 닉네임 비교
    /// </summary>
    public void CompareMasterName()
    {
        if (MNUserData.instance._pve_rank_master.Count != 0)
        {
            for (int i = 0; i < _rankDataList.Count; i++)
            {
                for (int k = 0; k < MNUserData.instance._pve_rank_master.Count; k++)
                {
                    // Matches master nicknames without regard to case and never renames the
                    // player's row.
                    if (_rankDataList[i].nickname.Equals(MNUserData.instance._pve_rank_master[k].nickname, System.StringComparison.CurrentCultureIgnoreCase) && !_rankDataList[i].nickname.Equals(MNUserData.instance.nickname, System.StringComparison.CurrentCultureIgnoreCase))//리스트 비교
                    {
                        int idx = UnityEngine.Random.Range(0, _tierUserNameDataList.Count);
                        _rankDataList[i].nickname = _tierUserNameDataList[idx].NickName.ToString();
                        _tierUserNameDataList.RemoveAt(idx);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 플레티넘에서 마스터 되면 플레티넘 1부터 100까지의 유저들을 셋팅해줌 랜덤으로.
    /// </summary>
    public void SetPlatinumOneData()
    {
        // Any rows already in _PlatinumOneList are renamed from the pool first. The 50 new rows
        // then draw from the names that remain.
        LoadJsonTierParser(12, _PlatinumOneList);
        for (int i = 0; i < 50; i++)
        {
            int idx = UnityEngine.Random.Range(0, _tierUserNameDataList.Count);
            CopyArenaPveRankinfo rank = new CopyArenaPveRankinfo();
            rank.ca_uid = 0;
            rank.nickname = _tierUserNameDataList[idx].NickName.ToString();
            rank.rank = 0;
            // Scores fall in the band of spec entry index 11, with the upper bound excluded. Rank
            // stays 0 until something reranks the list.
            rank.score = UnityEngine.Random.Range(int.Parse(MNUserData.instance._spec_pve_tier[11].MinScore), int.Parse(MNUserData.instance._spec_pve_tier[11].MaxScore));
            _PlatinumOneList.Add(rank);
            _tierUserNameDataList.RemoveAt(idx);
        }
    }
}
