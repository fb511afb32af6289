using System.Collections.Generic;
using BreachUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes in build order, each built as the engine would load it: the objects and components its
/// scripts look up or have wired in the inspector, and nothing else.
/// </summary>
public static class Scenes
{
    public const string Consent = "Consent";
    public const string Menu = "Menu";

    public static void Register(Configs configs)
    {
        Engine.AddScene(Consent, () => BuildConsent(configs));
        Engine.AddScene(Menu, () => BuildMenu(configs));
        BoltHost.AddPrefab(BoltPrefabs.Player, configs.Player);
        BoltHost.AddPrefab(BoltPrefabs.GameData, configs.GameData);
    }

    /// <summary>The first scene: the services, kept across loads, and the consent notice.</summary>
    public static void BuildConsent(Configs configs)
    {
        Services(configs);
        var canvas = new GameObject("ConsentCanvas");
        var notice = Child<RectTransform>("LegalNotice", canvas).gameObject;
        notice.SetActive(false);
        var toggle = Child<Toggle>("ConsentToggle", notice);
        var accept = Child<Button>("AcceptButton", notice);
        accept.onClick.AddListener(Child<GDPRAcceptance>("GDPR", canvas).AcceptedGDPR);
        canvas.AddComponent<LegalNoticeView>().With("consentCheck", toggle).With("acceptButton", accept)
            .With("graphicElements", new[] { notice });
    }

    /// <summary>The lobby and the match: matchmaking, the menu's panels, the match UI and the arena.</summary>
    public static void BuildMenu(Configs configs)
    {
        var camera = new GameObject("MainCamera") { tag = "MainCamera" };
        var main = camera.AddComponent<Camera>();
        main.enabled = false;
        camera.AddComponent<Animator>();
        camera.AddComponent<FollowCam>();
        new GameObject("LobbyCamera") { tag = "LobbyCam" }.AddComponent<Camera>();

        // Lobby
        var lobby = new GameObject("LobbyCanvas") { tag = "LobbyCanvas" };
        var ui = lobby.AddComponent<MatchmakingUI>();
        var players = Child<RectTransform>("ConnectedPlayers", lobby).gameObject;
        var playerItem = Child<TextMeshProUGUI>("ConnectedPlayer", players).gameObject;
        playerItem.SetActive(false);
        var start = Child<Button>("StartButton", lobby);
        Child<TextMeshProUGUI>("StartLabel", start.gameObject);
        var quickPlay = Child<EventTrigger>("QuickPlayButton", lobby);
        var nameField = Child<TMP_InputField>("NameField", lobby);
        nameField.gameObject.AddComponent<RefreshNickname>();
        var loading = Child<Image>("LoadingScreen", lobby).gameObject;
        var loadingMessages = loading.AddComponent<LoadingScreenMessages>().With("messagesConfig", configs.Messages);
        loadingMessages.With("messageText", Child<TextMeshProUGUI>("LoadingMessage", loading));
        loading.SetActive(false);
        ui.With("codeText", Child<TextMeshProUGUI>("ServerCode", lobby)).With("clientStatus", Child<TextMeshProUGUI>("ClientStatus", lobby))
            .With("serverBtn", Child<Button>("HostButton", lobby)).With("clientBtn", Child<Button>("JoinButton", lobby))
            .With("serverStartBtn", start).With("clientStartBtn", Child<Button>("ConnectButton", lobby))
            .With("exitClientButton", Child<Button>("ExitClientButton", lobby)).With("exitServerButton", Child<Button>("ExitServerButton", lobby))
            .With("localClientBtn", Child<Button>("LocalClientButton", lobby).gameObject).With("localServerBtn", Child<Button>("LocalServerButton", lobby).gameObject)
            .With("matchDisconnectedScreen", Hidden("MatchDisconnected", lobby)).With("lobbyDisconnectedScreen", Hidden("LobbyDisconnected", lobby))
            .With("connectedPlayersRect", players).With("playerConectedItem", playerItem).With("codeField", Child<TMP_InputField>("CodeField", lobby))
            .With("quickPlayBtn", quickPlay).With("lobbyLoadingScreen", Hidden("LobbyLoadingScreen", lobby)).With("loadingScreen", loading)
            .With("lobbyCanvas", lobby).With("main", main);
        var settings = Child<SettingsPanel>("SettingsPanel", lobby);
        var vibrations = settings.gameObject.AddComponent<ToggleAction>();
        vibrations.onEvents.AddListener(() => settings.ToggleVibrations(true));
        vibrations.offEvents.AddListener(() => settings.ToggleVibrations(false));
        settings.With("toggle", vibrations);
        var actionToggle = Child<Toggle>("ActionButtonToggle", settings.gameObject);
        settings.gameObject.AddComponent<Settings>().With("actionToggle", actionToggle);
        var experience = Child<ExperienceView>("Experience", lobby);
        experience.config = configs.Ranks;
        experience.experienceBarText = Child<TextMeshProUGUI>("ExperienceText", experience.gameObject);
        experience.levelIcon = Child<Image>("RankIcon", experience.gameObject);
        Dialog(lobby);
        Child<Button>("RestorePurchases", lobby).gameObject.AddComponent<RestorePurchasesButton>();
        RewardWindow(lobby, configs);
        Achievements(lobby, configs);

        // Match UI
        var matchCanvas = new GameObject("MatchCanvas");
        ui.With("matchCanvas", matchCanvas);
        var matchUi = matchCanvas.AddComponent<MatchUI>();
        var board = Hidden("FinishBoard", matchCanvas);
        var entry = Engine.Prefab(() => new GameObject("FinishEntry", typeof(RectTransform)));
        entry.AddComponent<LeaderboardEntry>().With("playerName", Child<TextMeshProUGUI>("Name", entry))
            .With("playerScore", Child<TextMeshProUGUI>("Score", entry)).With("expReward", Child<TextMeshProUGUI>("SP", entry))
            .With("playerIndicator", Child<Image>("You", entry).gameObject);
        matchUi.finishEntry = entry;
        var holders = new List<AnimationHolder> { Holder(UiEvents.FinishLeaderBoard, board) };
        foreach (var e in new[] { UiEvents.NewJaws, UiEvents.EatenScreen, UiEvents.GameOverScreen, UiEvents.RespawnIn, UiEvents.LastSeconds })
        {
            var holder = Hidden(e.ToString(), matchCanvas);
            Child<TextMeshProUGUI>(e + "Text", holder);
            holders.Add(Holder(e, holder));
        }
        // The toasts are prefabs that MatchUI clones under the toast canvas.
        foreach (var e in new[] { UiEvents.scoreUp, UiEvents.KillShot })
            holders.Add(Holder(e, Engine.Prefab(() =>
            {
                var toast = new GameObject(e.ToString(), typeof(RectTransform));
                Child<TextMeshProUGUI>(e + "Text", toast);
                return toast;
            })));
        var blood = Hidden("Blood", matchCanvas);
        blood.AddComponent<CanvasGroup>();
        matchUi.With("timerText", Child<TextMeshProUGUI>("Timer", matchCanvas)).With("startTimerText", Child<TextMeshProUGUI>("StartTimer", matchCanvas))
            .With("respawnTimer", Child<TextMeshProUGUI>("RespawnTimer", matchCanvas)).With("toastCanvas", Child<RectTransform>("Toasts", matchCanvas).gameObject)
            .With("action", ActionButton(matchCanvas)).With("blood", blood).With("animHolders", holders);
        var continueButton = Child<Button>("ContinueButton", board);
        var slider = Child<ActionSliderPanel>("ActionSlider", matchCanvas);
        slider.tag = "ActionSlider";
        slider.backgroundFill = Child<Image>("Background", slider.gameObject);
        slider.progressFill = Child<Image>("Progress", slider.gameObject);
        slider.mainFill = Child<Image>("Main", slider.gameObject);
        slider.doubleTapImg = Child<TextMeshProUGUI>("DoubleTap", slider.gameObject);
        slider.dashImg = Child<TextMeshProUGUI>("Dash", slider.gameObject);
        slider.superShotImg = Child<TextMeshProUGUI>("SuperShot", slider.gameObject);
        Child<OnscreenJoyStick>("Joystick", matchCanvas).tag = "Joystick";
        Child<UIGuidingArrow>("OffScreenPointer", matchCanvas).tag = "OffScreenPointer";

        // The arena, its sound and light
        var arena = new GameObject("Arena");
        var spawning = arena.AddComponent<RadialSpawning>();
        var sphere = arena.AddComponent<SphereCollider>();
        sphere.radius = 300;
        spawning.With("sphere", sphere).With("spacing", 45);
        var container = new GameObject("PickUps") { tag = "PrefabContainer" }.AddComponent<PickUpContainerConfig>();
        container.pickUpGameObjs = new List<GameObject> { configs.Fish };
        container.GeneratePickUpList();
        var geometry = new GameObject("LobbyGeometry");
        var jawsProp = new GameObject("JawsProp");
        var lobbyMusic = new GameObject("LobbyMusic").AddComponent<AudioSource>();
        lobbyMusic.Play();
        var humans = new GameObject("MusicHumans") { tag = "MusicHumans" };
        humans.AddComponent<AudioSource>();
        new GameObject("Proximity").transform.SetParent(humans.transform);
        humans.transform.GetChild(0).gameObject.AddComponent<AudioSource>();
        new GameObject("MusicJaws") { tag = "MusicJaws" }.AddComponent<AudioSource>();
        new GameObject("BecomeJaws") { tag = "BecomeJaws" }.AddComponent<AudioSource>();
        var mood = new GameObject("Lighting") { tag = "LightingMoodChanger" }.AddComponent<MoodChanger>();
        mood.water = new Material();
        mood.lightsource = mood.gameObject.AddComponent<Light>();
        mood.boat = new MoodChanger.MoodSettings { skyColor = Color.blue, lightColor = Color.white };
        mood.jaws = new MoodChanger.MoodSettings { skyColor = Color.red, lightColor = Color.red };

        var game = new GameObject("Match");
        var matchmaking = game.AddComponent<Matchmaking>().With("gameConfig", configs.Game);
        var match = game.AddComponent<Match>();
        match.gameConfig = configs.Game;
        match.With("inputField", nameField).With("skinsConfig", configs.Skins).With("ui", ui).With("main", main)
            .With("initialGeometry", geometry).With("lobbyMusic", lobbyMusic).With("musicManager", game.AddComponent<AudioManager>())
            .With("jawsProp", jawsProp).With("settings", settings);
        continueButton.onClick.AddListener(match.ContinueButtonClicked);
    }

    static ActionButton ActionButton(GameObject canvas)
    {
        var button = Child<ActionButton>("ActionButton", canvas);
        ActionInfo Info(string name)
        {
            var holder = Child<RectTransform>(name, button.gameObject).gameObject;
            return new ActionInfo().With("holder", holder).With("actionSlider", Child<Slider>(name + "Meter", holder)).With("action", Child<Button>(name + "Button", holder));
        }
        return button.With("boatAction", Info("BoatAction")).With("sharkAction", Info("SharkAction"));
    }

    static void RewardWindow(GameObject canvas, Configs configs)
    {
        var window = Child<RewardedAdWindow>("RewardedAdWindow", canvas);
        var view = Hidden("RewardedAdView", window.gameObject);
        window.gameObject.AddComponent<ViewTransitionEvents>().With("view", view);
        window.title = Child<TextMeshProUGUI>("RewardTitle", view);
        window.prizeAmount = Child<TextMeshProUGUI>("RewardPrize", view);
        window.rewardedAdButton = Child<Button>("WatchAdButton", view);
        window.rewardedAdButton.gameObject.AddComponent<Image>();
    }

    static void Achievements(GameObject canvas, Configs configs)
    {
        var alerts = Child<AchievementUI>("AchievementAlerts", canvas);
        var alert = Hidden("AchievementAlert", alerts.gameObject);
        var view = new AchievementAlertView().With("achievementModel", Child<RectTransform>("AchievementModel", alert).gameObject)
            .With("achievementReqText", Child<TextMeshProUGUI>("AchievementText", alert));
        alerts.With("animHolders", new List<AnimationHolder> { Holder(UiEvents.Achievement, alert) })
            .With("achievementView", view).With("achivementConfig", configs.Achievements);
    }

    static AnimationHolder Holder(UiEvents events, GameObject animation) => new AnimationHolder { events = events, animation = animation };

    static GameObject Hidden(string name, GameObject parent)
    {
        var go = Child<RectTransform>(name, parent).gameObject;
        go.SetActive(false);
        return go;
    }

    /// <summary>The object that holds the live services; it stays for the whole run.</summary>
    public static GameObject Services(Configs configs)
    {
        var go = new GameObject("Services");
        go.AddComponent<Service>();
        go.AddComponent<Progress>().With("achievementsConfig", configs.Achievements);
        go.AddComponent<Ads>();
        go.AddComponent<RewardedAdManager>().gameConfig = configs.Game;
        go.AddComponent<AchievementTracker>().With("achievementsConfig", configs.Achievements);
        go.AddComponent<Analytics>();
        go.AddComponent<Purchasing>();
        go.AddComponent<PushNotifications>();
        go.AddComponent<HelpShiftInstall>();
        return go;
    }

    /// <summary>The dialog window (tagged "DialogWindow"): blocker, message, loading image, continue.</summary>
    public static DialogPanel Dialog(GameObject canvas)
    {
        var window = Child<DialogPanel>("DialogWindow", canvas);
        window.tag = "DialogWindow";
        var blocker = Child<Image>("DialogBlocker", window.gameObject).gameObject;
        var message = Child<Image>("DialogMessage", window.gameObject).gameObject;
        var text = Child<TextMeshProUGUI>("DialogText", message);
        var loading = Child<Image>("DialogLoading", window.gameObject);
        var ok = Child<Button>("DialogContinue", window.gameObject);
        foreach (var part in new[] { blocker, message, loading.gameObject, ok.gameObject }) part.SetActive(false);
        return window.With("continueButton", ok).With("blocker", blocker).With("messagePanel", message)
            .With("messagePanelText", text).With("loadingImg", loading);
    }

    public static T Child<T>(string name, GameObject parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
