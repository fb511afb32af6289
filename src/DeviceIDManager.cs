using System;
using CALDEZO.IO;

/// <summary>An id for this install, made once and kept in prefs.</summary>
public static class DeviceIDManager
{
    private const string Key = "DeviceID";

    public static string GetDeviceID()
    {
        if (!Prefs.HasKey(Key))
        {
            Prefs.SetString(Key, Guid.NewGuid().ToString("N"));
        }
        return Prefs.GetString(Key);
    }
}
