using System;
using System.Collections.Generic;

/// <summary>
/// Result of game_stage_end.
/// </summary>
[Serializable]
public class PacketDataGameStageEndResult
{
    public int Index;
    public int clear;
    /// <summary>
    /// One entry a star, "1" when earned; read with Int32.Parse and compared with "1".
    /// </summary>
    public List<string> star_result;
    public PacketDataCheckLevelItem check_level;
    public PacketDataUserEpisodeItem episode_info;
    public int final_stage;
    public int last_stage;
    public int first_allclear;
    public int first_reward;
}
