/*
 * Arena response payloads. Each packet class derives from PacketDataBase and puts its content in
 * one public result field, either a list of rows or a nested result class. PacketDataArenaInfos is
 * the arena-state block shared by the set-score, info and enter results. The fields are public and
 * most classes are marked Serializable, so a field-based serializer can fill them and field names
 * act as payload keys.
 */
using System.Collections.Generic;

[System.Serializable]
public class PacketDataSpecArenaCounter : PacketDataBase
{
    public List<ArenaCounter> result;
}

[System.Serializable]
public class PacketDataSpecArenaAI : PacketDataBase
{
    public List<ArenaAI> result;
}

public class PacketDataSpecArenaMatch : PacketDataBase
{
    /// <summary>
    /// This list starts explicitly null, so code that reads it must handle null until it is filled.
    /// </summary>
    public List<PacketDataSpecArenaMatchResult> result = null;
}

[System.Serializable]
public class PacketDataSpecArenaMatchResult
{
    public int mid;
    public int TierIdx;
    public int EloPMin;
    public int EloPMax;
    public int FSRange;
    public int SRInc;
    public int COverTime;
    public int HOverTime;
}

[System.Serializable]
public class PacketDataArenaGetRank : PacketDataBase
{
    public PacketDataArenaGetRankResult result;
}

[System.Serializable]
public class PacketDataArenaGetRankResult
{
    public List<PacketDataArenaGetRankInfo> top_rank;
    /// <summary>
    /// Uses the same row type as the top_rank entries.
    /// </summary>
    public PacketDataArenaGetRankInfo my_rank;
}

[System.Serializable]
public class PacketDataArenaGetRankInfo
{
    public string nickname;
    public int rank;
    public int score;
    public int profile_img;
}


[System.Serializable]
public class PacketDataArenaSetScore : PacketDataBase
{
	public PacketDataArenaSetScoreResult result;
}

[System.Serializable]
public class PacketDataArenaSetScoreResult
{
	/// <summary>
	/// Scores come in my_ and to_ pairs, for both the overall score and the league score, beside an
	/// arena_info block of the type the info and enter results also carry.
	/// </summary>
	public int my_score;
	public int my_league_score;
	public int to_score;
	public int to_league_score;
	public int add_win_count;

	public PacketDataArenaInfos arena_info;
}
[System.Serializable]
public class PacketDataArenaInfo : PacketDataBase
{
	public PacketDataArenaInfoResult result;
}

[System.Serializable]
public class PacketDataArenaInfoResult
{
	public PacketDataArenaInfos arena_info;
	/// <summary>
	/// These times are plain ints. This class does not fix their unit.
	/// </summary>
	public int league_expire_time;
    public int league_next_ready;
    public int league_next_time;
}
[System.Serializable]
public class PacketDataArenaInfos
{
	public int league_score;
	public int league_total_score;
	public int league_ai_score;
	public int first_arena;
	public int league_ai_idx;
    public int league_win;
    public int league_lose;
}
[System.Serializable]
public class PacketDataArenaEnter : PacketDataBase
{
	public PacketDataArenaEnterResult result;
}
[System.Serializable]
public class PacketDataArenaEnterResult
{
	public PacketDataArenaInfos arena_info;
}


[System.Serializable]
public class PacketDataArenaGetScore : PacketDataBase
{
	public PacketDataArenaGetScoreResult result;
}
[System.Serializable]
public class PacketDataArenaGetScoreResult
{
	public int score;
}
