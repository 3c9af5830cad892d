/*
 * Serializable data records for dispatch missions and airship levels. A mission's numbered reward
 * and card fields are also exposed as three-item lists in field order.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DspchMissionData
{
    public int Idx;
    public int State;

    public int DisRarity;
    public int DisType;
    public int DisIdx;
    public int DisCCnt;
    public int DisTime;
    public int DisFuel;

    public int RwdType1;
    public int RwdCnt1;

    public int RwdType2;
    public int RwdCnt2;

    public int RwdType3;
    public int RwdCnt3;

    public int ICCostType;
    public int ICCostCnt;

    public int DisIcon;
    public int ImgIdx;

    public int CardIdx1;
    public int CardIdx2;
    public int CardIdx3;

    public int AdCnt;
    public int AdTime;

    public int StartDate;
    public int EndDate;

    /// <summary>
    /// Built on first read from the three RwdType fields and cached, so later changes to those
    /// fields are not reflected.
    /// </summary>
    private List<int> _rewardTypes;
    public List<int> RewardTypes 
    { 
        get 
        {
            if (_rewardTypes == null)
            {
                _rewardTypes = new List<int>();
                _rewardTypes.Add(RwdType1);
                _rewardTypes.Add(RwdType2);
                _rewardTypes.Add(RwdType3);
            }
            return _rewardTypes;
        }
    }
    /// <summary>
    /// Index i matches RewardTypes index i; for example, RewardCounts[0] is RwdCnt1, the count for
    /// RwdType1.
    /// </summary>
    private List<int> _rewardCnt;
    public List<int> RewardCounts
    {
        get
        {
            if (_rewardCnt == null)
            {
                _rewardCnt = new List<int>();
                _rewardCnt.Add(RwdCnt1);
                _rewardCnt.Add(RwdCnt2);
                _rewardCnt.Add(RwdCnt3);
            }
            return _rewardCnt;
        }
    }
    /// <summary>
    /// Holds CardIdx1 to CardIdx3 in order, and is cached on first read like the reward lists.
    /// </summary>
    private List<int> _CardIndices;
    public List<int> CardIndices
    {
        get
        {
            if (_CardIndices == null)
            {
                _CardIndices = new List<int>();
                _CardIndices.Add(CardIdx1);
                _CardIndices.Add(CardIdx2);
                _CardIndices.Add(CardIdx3);
            }
            return _CardIndices;
        }
    }
}

[Serializable]
public class DspchAirshipData
{
    /// <summary>
    /// CvsDispatch.RefreshUI finds the row for the user's airship by matching this value against
    /// the user's level.
    /// </summary>
    public int Level;
    public int UpgTime;
    public int CostType;
    public int Cost;
    public int FuelMax;
    public int AirshipCnt;
    public int MsRarity;
    public int BigRate;
    public int AdCnt;
    public int AdTime;
    public int ICCostType;
    public int ICCostCnt;
    public int ImgIdx;
    public int MiAdCnt;
}
