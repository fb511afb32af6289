using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Each test starts from a fresh engine and fresh game statics, as a new run of the game would, and
/// ends with no script having thrown.
/// </summary>
public abstract class EngineTest
{
    static List<(FieldInfo field, object value)> initialStatics;

    [SetUp]
    public void ResetEngine()
    {
        Engine.Reset();
        initialStatics ??= typeof(Progress).Assembly.GetTypes()
            .Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => (f, f.GetValue(null)))
            .ToList();
        foreach (var (field, value) in initialStatics)
            field.SetValue(null, value is IList list ? Activator.CreateInstance(value.GetType(), list) : value);
    }

    [TearDown]
    public void NoScriptErrors() => Assert.That(Engine.Errors, Is.Empty);

    /// <summary>A new object with one component, made as a scene builder would make it.</summary>
    protected static T Make<T>(string name = null, GameObject parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>The live services, as the first scene makes them.</summary>
    protected static Configs BuildServices()
    {
        var configs = new Configs();
        Engine.Build(() => Scenes.Services(configs));
        return configs;
    }

    /// <summary>Starts the game as on a later launch (consent given): the services, then the menu, signed in.</summary>
    protected static Configs StartMenu(Configs configs = null)
    {
        configs ??= new Configs();
        Configs.SeedTitleData();
        CALDEZO.IO.Prefs.SetBool("Consented", true);
        Scenes.Register(configs);
        Engine.LoadScene(Scenes.Consent);
        Engine.Seconds(1);
        return configs;
    }

    /// <summary>Quick play with no room to join: a single-player match against bots.</summary>
    protected static Configs SinglePlayerMatch(float matchTime = 60, Configs configs = null)
    {
        configs ??= new Configs();
        configs.Game.gameData.MatchMaking.randomServerChance = 0;
        configs.Game.gameData.Match.matchTime = matchTime;
        StartMenu(configs);
        Program.Command("click QuickPlayButton");
        UntilMatch();
        Engine.Frames(3);
        return configs;
    }

    protected static PlayerBehavior Player(int index) => PlayerObjectRegistry.players[index].character.GetComponent<PlayerBehavior>();

    /// <summary>The player the server made the shark.</summary>
    protected static PlayerBehavior Shark() => PlayerObjectRegistry.players.Select(p => p.character.GetComponent<PlayerBehavior>()).Single(p => p.state.PlayerInfo.IsShark);

    /// <summary>A boat other than the shark: the host's player if it is one.</summary>
    protected static PlayerBehavior Boat() => Player(0).state.PlayerInfo.IsShark ? Player(1) : Player(0);

    /// <summary>Runs frames until a match has begun on this peer.</summary>
    protected static void UntilMatch() => Assert.That(Engine.RunUntil(() => GameObject.FindGameObjectWithTag("GameData") != null, 20), "the match started");

    protected static GameObject Find(string name) => Engine.Find(name);

    protected static string Text(string name) => Find(name).GetComponent<TMPro.TMP_Text>().text;

    /// <summary>Signs in to the PlayFab stand-in and waits for the answer.</summary>
    protected static void LogIn()
    {
        Account.LoginWithDeviceId(_ => { }, _ => { });
        Engine.Frames(2);
    }
}
