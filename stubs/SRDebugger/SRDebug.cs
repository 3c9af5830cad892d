// Stand-in for SRDebugger's SRDebug (the in-game debug console, global static class), as
// IRVManager.cs calls it outside Live. There is no screen for the console; Init is logged.
using UnityEngine;

public static class SRDebug
{
    public static void Init()
    {
        Debug.Log("[SRDebugger] Init");
    }
}
