using MoreMountains.NiceVibrations;

/// <summary>Haptics, played only while the player allows them in the settings.</summary>
public static class Vibrations
{
    public static bool canVibrate;

    public static void FailureVibration()
    {
        if (canVibrate)
        {
            MMVibrationManager.Haptic(HapticTypes.Failure);
        }
    }
}
