// Stand-in for NiceVibrations: haptic calls are recorded in Played; the device does not vibrate.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.Resetting += () => Played.Clear();

        public static List<HapticTypes> Played { get; } = new List<HapticTypes>();

        public static void iOSInitializeHaptics() { }
        public static void iOSReleaseHaptics() { }
        public static void Haptic(HapticTypes type) => Played.Add(type);
    }
}
