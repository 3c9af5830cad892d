using System;

/// <summary>
/// Result of game_stage_start.
/// </summary>
[Serializable]
public class PacketDataGameStageStartResult
{
    public int Index;
    /// <summary>
    /// Unix time of the start; MNUserData.energyStartTime and the analytics reference time.
    /// </summary>
    public int startTime;
    public int try_count;
}
