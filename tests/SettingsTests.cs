/*
 * Checks that the settings screen stores its choices and applies them. The action-button toggle
 * writes an ActionButton flag to prefs. The vibration toggle decides whether haptics play, and
 * Init replays it. The FAQ button opens the Helpshift FAQ.
 */
using BreachUI;
using CALDEZO.Tests;
using Helpshift;
using MoreMountains.NiceVibrations;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SettingsTests : EngineTest
{
    [Test]
    public void J20_SettingsAreStoredAndReplayed()
    {
        Toggle actionToggle = null;
        SettingsPanel panel = null;
        BuildServices();
        Engine.Build(() =>
        {
            var settings = Make<Settings>();
            // The toggle sits on the same object and is put into the private actionToggle field,
            // as the inspector would wire it.
            settings.SetPrivateField(actionToggle = settings.gameObject.AddComponent<Toggle>(), "actionToggle");
            panel = Make<SettingsPanel>();
            var toggle = panel.gameObject.AddComponent<ToggleAction>();
            toggle.onEvents.AddListener(() => panel.ToggleVibrations(true));
            toggle.offEvents.AddListener(() => panel.ToggleVibrations(false));
            panel.SetPrivateField(toggle, "toggle");
        });
        Assert.That(actionToggle.isOn, Is.False, "unset reads as off");
        actionToggle.OnSubmit(null);
        Assert.That(CALDEZO.IO.Prefs.GetBool("ActionButton"), "the flag ActionButton reads");

        panel.ToggleVibrations(true);
        // Clearing canVibrate by hand shows that Init restores it from the choice stored by
        // ToggleVibrations(true).
        Vibrations.canVibrate = false;
        panel.Init();
        Assert.That(Vibrations.canVibrate, "Init replays the stored choice");
        Vibrations.FailureVibration();
        panel.ToggleVibrations(false);
        Vibrations.FailureVibration();
        // Only the vibration played while enabled is recorded; the call made after turning
        // vibrations off plays nothing.
        Assert.That(MMVibrationManager.Played, Is.EqualTo(new[] { HapticTypes.Failure }));

        Engine.Frames(1);
        panel.OpenFaq();
        // The SDK must be installed and must have shown the FAQs exactly once.
        Assert.That(HelpshiftSdk.getInstance().Installed && HelpshiftSdk.getInstance().FaqsShown == 1);
    }
}
