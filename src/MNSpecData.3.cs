/*
 * Arena spec lookups on the same singleton: counter rows, AI opponents by MMR range, match data by
 * tier, cost options, and the cached rank board. ReplaceArenaCounterData must run before the
 * lowercase counter arrays are read, and SetArenaSpecOption needs the options loaded.
 * PushArenaRankInfo refills the rank cache from a rank packet, and GetArenaTopRankData and
 * GetArenaMyRankData return that cache.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public partial class MNSpecData : MonoBehaviour
{
    public ArenaCounter GetArenaCounterData(int idx)
    {
        ArenaCounter sdt = _specArenaCounterList.Find(item => item.Idx == idx);
        return sdt;
    }

    public void ReplaceArenaCounterData()
    {
        // Fills each lowercase counter array from the capitalized field of the same row through
        // Util.GetArrayInt.
        for(int i = 0; i< _specArenaCounterList.Count ; i++ )
        {
            _specArenaCounterList[i].counter1 = Util.GetArrayInt(_specArenaCounterList[i].Counter1);
            _specArenaCounterList[i].counter2 = Util.GetArrayInt(_specArenaCounterList[i].Counter2);
            _specArenaCounterList[i].counter3 = Util.GetArrayInt(_specArenaCounterList[i].Counter3);
            _specArenaCounterList[i].counter4 = Util.GetArrayInt(_specArenaCounterList[i].Counter4);
            _specArenaCounterList[i].counter5 = Util.GetArrayInt(_specArenaCounterList[i].Counter5);
        }

    }

    public List<ArenaAI> GetArenaMMRAiData(int mmr)
    {
        List<ArenaAI> sdtList = new List<ArenaAI>();

        for (int j = 0; j < _specArenaAIList.Count; j++)
        {
            ArenaAI arenaAI = _specArenaAIList[j];
            // Both bounds are inclusive: a row with AIEloPMin 1000 and AIEloPMax 1200 matches an
            // mmr of 1000 and of 1200. Overlapping ranges add several rows, and no match gives an
            // empty list.
            if (arenaAI.AIEloPMin <= mmr && arenaAI.AIEloPMax >= mmr)
            {
                sdtList.Add(arenaAI);
            }
        }
        return sdtList;
    }

    public ArenaAI GetArenaAiData(int idx)
    {
        ArenaAI sdt = _specArenaAIList.Find(item => item.Idx == idx);
        return sdt;
    }

    public PacketDataSpecArenaMatchResult GetArenaMatchData(int tierIdx)
    {
        for(int k = 0; k < _specArenaMatchList.Count; k++)
        {
            if (_specArenaMatchList[k].TierIdx == tierIdx) return _specArenaMatchList[k];
        }

        return null;
    }

    public List<ArenaRank> GetArenaTopRankData()
    {
        // Returns the cached list itself; PushArenaRankInfo clears and refills this same list, so
        // a held reference sees the new ranking.
        return _arenaRank;
    }

    public ArenaRank GetArenaMyRankData()
    {
        return _myRank;
    }

    /// <summary>
    /// These must run after the options are loaded. Values are parsed with the invariant culture,
    /// so "1.5" reads the same in every locale.
    /// </summary>
    public void SetArenaSpecOption()
    {
        // GetOption returns null for a missing option, so all three options must exist before this
        // runs.
        _specArenaCostTime = float.Parse(instance.GetOption(eOptionType.ArenaCostTime).option_value, CultureInfo.InvariantCulture);
        _specArenaCostCnt = float.Parse(instance.GetOption(eOptionType.ArenaCostCnt).option_value, CultureInfo.InvariantCulture);
        _specArenaCoastStart = float.Parse(instance.GetOption(eOptionType.ArenaCostStart).option_value, CultureInfo.InvariantCulture);

    }

    public void PushArenaRankInfo(PacketDataArenaGetRank rankData)
    {
        // _myRank is replaced by a new object on each push, so a reference taken earlier keeps the
        // old data.
        _myRank = new ArenaRank();
        _myRank.ReplaceData(rankData.result.my_rank);
        _arenaRank.Clear();
        for(int k = 0; k < rankData.result.top_rank.Count; k++)
        {
            ArenaRank ar = new ArenaRank();
            ar.ReplaceData(rankData.result.top_rank[k]);
            _arenaRank.Add(ar);
        }

    }
}
