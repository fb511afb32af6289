// Stand-in for NiceVibrations: haptic calls are recorded in Played; the device does not vibrate.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.Resetting += () => { Played.Clear(); iOSHapticsInitialized = false; };

        public static List<HapticTypes> Played { get; } = new List<HapticTypes>();
        public static bool iOSHapticsInitialized { get; private set; }

        public static void iOSInitializeHaptics() => iOSHapticsInitialized = true;
        public static void iOSReleaseHaptics() => iOSHapticsInitialized = false;
        public static void Haptic(HapticTypes type) => Played.Add(type);
    }
}
