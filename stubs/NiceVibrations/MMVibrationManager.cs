// Stand-in for Nice Vibrations (MoreMountains.NiceVibrations), as CvsBattle.cs calls it: haptic
// feedback. There is no device to vibrate; each haptic is logged (Debug.Log).
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        LightImpact
    }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
        {
            Debug.Log("[Nice Vibrations] Haptic " + type);
        }
    }
}
