// Stand-in for the legacy Fabric SDK (Fabric.Runtime.Fabric, crash reporting), as IRVManager.cs
// calls it on Live. Nothing is reported anywhere; Initialize is logged.
using UnityEngine;

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize()
        {
            Debug.Log("[Fabric] Initialize");
        }
    }
}
