/*
 * Logging in twice on Android or iOS must register the device's push token with the PlayFab host
 * exactly once, under a platform-prefixed registration string.
 */
using NUnit.Framework;
using PlayFab;
using UnityEngine;

public class PushTests : EngineTest
{
    [TestCase(RuntimePlatform.Android, "Android:fcm-device-0001")]
    [TestCase(RuntimePlatform.IPhonePlayer, "iOS:fcm-device-0001")]
    public void J26_TheTokenIsRegisteredOnceForThePlatform(RuntimePlatform platform, string registration)
    {
        Engine.Platform = platform;
        BuildServices();
        LogIn();
        // The second login must not add a second entry, so the expected array holds a single
        // registration.
        LogIn();
        Engine.Frames(3);
        Assert.That(PlayFabHost.PushRegistrations("device-0001"), Is.EqualTo(new[] { registration }));
    }
}
