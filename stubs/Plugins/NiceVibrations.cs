// Stand-in for the bought haptics plug-in (MoreMountains.NiceVibrations). Haptics are a device, so
// the stand-in only prints the type of each one triggered.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }

    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics()
        {
            Debug.Log("Haptics initialized");
        }

        public static void iOSTriggerHaptics(HapticTypes type)
        {
            Debug.Log("Haptic: " + type);
        }
    }
}
