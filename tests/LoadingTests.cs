using System.Collections.Generic;
using System.Linq;
using CALDEZO.Tests;
using NUnit.Framework;
using TMPro;
using UnityEngine;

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
        Assert.That(text.text, Is.EqualTo("Getting the boats ready..."), "the first ten seconds");

        Engine.Seconds(10);
        holder.SetActive(false);
        holder.SetActive(true);
        Assert.That(text.text, Is.EqualTo("Eat pickups to fill your action meter."), "message 1 on the first load after that");
        Assert.That(PlayerPrefs.HasKey("FirstMessage"));

        var seen = new HashSet<string>();
        for (var i = 0; i < 40; i++)
        {
            holder.SetActive(false);
            holder.SetActive(true);
            seen.Add(text.text);
        }
        Assert.That(seen, Is.SubsetOf(new[] { "Txt_Message1", "Txt_Message2", "Txt_Message3" }.Select(id => Services.GetTranslationByID(Services.LocalizationTab.Loading, id))));
        Assert.That(seen, Has.Count.GreaterThan(1));
    }
}
