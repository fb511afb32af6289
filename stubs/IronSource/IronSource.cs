// Stand-in for the IronSource ads SDK: ads "load" and "show" on later frames and raise the SDK's
// events in the order the SDK does; nothing is shown. IronSource.Agent's Shown* counters are what the
// host reads.
using System;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public enum IronSourceBannerPosition { TOP, BOTTOM }

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    /// <summary>
    /// The status is ignored in this stub, while IronSource's config uses it to switch client-side
    /// reward callbacks on or off.
    /// </summary>
    public void setClientSideCallbacks(bool status) { }
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode() => code;
    public string getDescription() => description;
    public override string ToString() => $"{code}: {description}";
}

public class IronSourcePlacement
{
    readonly string rewardName;

    public IronSourcePlacement(string rewardName) => this.rewardName = rewardName;

    public string getRewardName() => rewardName;
}

public static class IronSourceEvents
{
    public static event Action onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent, onInterstitialAdClickedEvent,
        onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent,
        onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent, onBannerAdLoadedEvent, onBannerAdClickedEvent,
        onBannerAdScreenPresentedEvent, onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent,
        onRewardedVideoAdShowFailedEvent, onBannerAdLoadFailedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent, onRewardedVideoAdClickedEvent;

    internal static void Reset()
    {
        onInterstitialAdOpenedEvent = onInterstitialAdClosedEvent = onInterstitialAdClickedEvent = onInterstitialAdReadyEvent =
            onInterstitialAdShowSucceededEvent = onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = onRewardedVideoAdStartedEvent =
            onRewardedVideoAdEndedEvent = onBannerAdLoadedEvent = onBannerAdClickedEvent = onBannerAdScreenPresentedEvent =
            onBannerAdScreenDismissedEvent = onBannerAdLeftApplicationEvent = null;
        onInterstitialAdLoadFailedEvent = onInterstitialAdShowFailedEvent = onRewardedVideoAdShowFailedEvent = onBannerAdLoadFailedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdRewardedEvent = onRewardedVideoAdClickedEvent = null;
    }

    internal static void Raise(Func<Action> handler) => Engine.Later(0, () => handler()?.Invoke());

    internal static void Interstitial(bool ready)
        => Raise(() => ready ? onInterstitialAdReadyEvent : () => onInterstitialAdLoadFailedEvent?.Invoke(new IronSourceError(509, "No ads to show")));

    internal static void ShowInterstitial() => Raise(() => () =>
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        Raise(() => onInterstitialAdClosedEvent);
    });

    internal static void ShowRewarded() => Raise(() => () =>
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        Raise(() => () =>
        {
            onRewardedVideoAdEndedEvent?.Invoke();
            onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("SP"));
            onRewardedVideoAdClosedEvent?.Invoke();
        });
    });

    internal static void Available() => Raise(() => () => onRewardedVideoAvailabilityChangedEvent?.Invoke(true));
    internal static void RewardedShowFailed() => Raise(() => () => onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show")));
    internal static void Banner() => Raise(() => onBannerAdLoadedEvent);
}

public class IronSource
{
    static IronSource agent = new IronSource();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook() => Engine.Resetting += () =>
    {
        agent = new IronSource();
        IronSourceEvents.Reset();
    };

    public static IronSource Agent => agent;

    bool initialized, interstitialReady, rewardedAvailable;

    public string UserId { get; private set; }
    public int InterstitialsShown { get; private set; }
    public bool BannerShown { get; private set; }
    /// <summary>Host side: shows fail, as when the network has no ad to fill them.</summary>
    public bool FailShows { get; set; }

    /// <summary>
    /// This answer is built from the device id, whereas IronSource answers the platform's
    /// advertising identifier.
    /// </summary>
    public string getAdvertiserId() => "advertiser-" + SystemInfo.deviceUniqueIdentifier;
    /// <summary>
    /// This only logs, while IronSource checks the adapters and settings it finds and logs each
    /// result.
    /// </summary>
    public void validateIntegration() => Debug.Log("[IronSource stand-in] integration valid");
    public void setUserId(string userId) => UserId = userId;
    /// <summary>
    /// The body is empty here, while IronSource passes pause and resume on to its native SDK.
    /// </summary>
    public void onApplicationPause(bool paused) { }

    /// <summary>Rewarded videos become available on a later frame.</summary>
    public void init(string appKey, params string[] adUnits)
    {
        // The appKey is ignored here, while IronSource uses it to identify the app to its ad
        // network.
        initialized = true;
        if (Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) < 0) return;
        rewardedAvailable = true;
        IronSourceEvents.Available();
    }

    public void loadInterstitial()
    {
        interstitialReady = initialized;
        IronSourceEvents.Interstitial(initialized);
    }

    public bool isInterstitialReady() => interstitialReady;

    public void showInterstitial()
    {
        if (!interstitialReady) return;
        interstitialReady = false;
        InterstitialsShown++;
        IronSourceEvents.ShowInterstitial();
    }

    public bool isRewardedVideoAvailable() => rewardedAvailable;

    public void showRewardedVideo()
    {
        if (!rewardedAvailable || FailShows)
        {
            IronSourceEvents.RewardedShowFailed();
            return;
        }
        IronSourceEvents.ShowRewarded();
    }

    /// <summary>
    /// Size and position are ignored in this stub, while IronSource uses them to lay out the
    /// banner.
    /// </summary>
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        if (initialized) IronSourceEvents.Banner();
    }

    public void displayBanner() => BannerShown = initialized;
}
