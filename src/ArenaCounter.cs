/// <summary>
/// One row of the spec_arena_counter table (PacketDataSpecArenaCounter.result). The main version
/// reads none of its columns.
/// </summary>
[System.Serializable]
public class ArenaCounter
{
}
