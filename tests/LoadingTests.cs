/*
 * Checks the loading screen's text, image, delayed scene load and progress bar. The message
 * component picks its text on each enable: a fixed line early in a run, then a first-run line
 * whose showing is saved in player prefs, then random localised lines. LoadingLerp is ticked and
 * stepped by hand.
 */
using System.Collections.Generic;
using System.Linq;
using CALDEZO.Tests;
using NUnit.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingTests : EngineTest
{
    [Test]
    public void J21_LoadingMessageByTimeFirstRunAndChance()
    {
        var config = ScriptableObject.CreateInstance<LoadingMessages>();
        config.SetPrivateField(new List<string> { "a", "b", "c" }, "messages");
        TMP_Text text = null;
        GameObject holder = null;
        Engine.Build(() =>
        {
            var messages = Make<LoadingScreenMessages>();
            holder = messages.gameObject;
            text = holder.AddComponent<TextMeshProUGUI>();
            messages.SetPrivateField(text, "messageText");
            messages.SetPrivateField(config, "messagesConfig");
        });
        // Right after building, within the first ten seconds, a fixed line shows whatever the
        // config holds.
        Assert.That(text.text, Is.EqualTo("Getting the boats ready..."), "the first ten seconds");

        Engine.Seconds(10);
        // Toggling the object off and on re-runs the enable step that picks the text.
        holder.SetActive(false);
        holder.SetActive(true);
        Assert.That(text.text, Is.EqualTo("Eat pickups to fill your action meter."), "message 1 on the first load after that");
        // The saved key marks the first message as shown, so later enables choose at random.
        Assert.That(PlayerPrefs.HasKey("FirstMessage"));

        var seen = new HashSet<string>();
        // Forty enables should reach more than one of the three localised messages and nothing
        // outside them. The config's a, b and c are not expected on screen.
        for (var i = 0; i < 40; i++)
        {
            holder.SetActive(false);
            holder.SetActive(true);
            seen.Add(text.text);
        }
        Assert.That(seen, Is.SubsetOf(new[] { "Txt_Message1", "Txt_Message2", "Txt_Message3" }.Select(id => Services.GetTranslationByID(Services.LocalizationTab.Loading, id))));
        Assert.That(seen, Has.Count.GreaterThan(1));
    }

    [Test]
    public void LoadingScreenShowsItsImageAndATipAndTheBarClimbsByStep()
    {
        var sprite = new Sprite();
        Engine.AddResource("Loading/Shark", sprite);
        LoadingScreen screen = null;
        Image holder = null;
        Text tip = null;
        Engine.Build(() =>
        {
            screen = Make<LoadingScreen>();
            holder = Make<Image>("ScreenImage", screen.gameObject);
            holder.gameObject.SetActive(false);
            tip = Make<Text>("Tip", screen.gameObject);
            screen.SetPrivateField("Loading/Shark", "ImageName");
            screen.SetPrivateField(holder, "screenHolder");
            screen.SetPrivateField(holder.gameObject, "LoadingGo");
            screen.SetPrivateField(new[] { "tip a", "tip b" }, "tipMessages");
            screen.SetPrivateField(tip, "currentText");
        });
        // The image waits for the 0.5-second delay: it is still hidden at once, and after 0.6
        // seconds it shows with its sprite loaded from resources and one of the two tips.
        screen.OpenLoadingScreen(0.5f);
        Assert.That(holder.gameObject.activeSelf, Is.False);
        Engine.Seconds(0.6f);
        Assert.That(holder.gameObject.activeSelf && holder.sprite == sprite);
        Assert.That(tip.text, Is.AnyOf("tip a", "tip b"));

        Engine.AddScene("Menu", () => { });
        // A delay of 0.5 plus a load delay of 1 put the scene load at about 1.5 seconds, so there
        // is no scene at 1.4 and Menu at 1.6.
        screen.OpenLoadingScreenAndLoadScene("Menu", 0.5f, 1);
        Engine.Seconds(1.4f);
        Assert.That(Engine.ActiveScene, Is.Null, "shown, then loaded after the load delay");
        Engine.Seconds(0.2f);
        Assert.That(Engine.ActiveScene, Is.EqualTo("Menu"));

        var bar = new LoadingLerp();
        for (var step = 0; step < 5; step++)
        {
            // Each step is 300 ticks. The bar climbs to 0.09, 0.24, 0.65 and 0.88, then holds at
            // 0.88 on the fifth step.
            for (var frame = 0; frame < 300; frame++) bar.Tick();
            Assert.That(bar.CurrentVal, Is.EqualTo(new[] { 0.09f, 0.24f, 0.65f, 0.88f, 0.88f }[step]).Within(1e-4));
            bar.Step();
        }
    }
}
