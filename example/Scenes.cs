using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes in build order, each built as the engine would load it: the objects and components its
/// scripts look up or have wired in the inspector, and nothing else.
/// </summary>
public static class Scenes
{
    public const string Consent = "Consent";

    public static void Register(Configs configs)
    {
        Engine.AddScene(Consent, () => BuildConsent(configs));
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
