/*
 * Wraps the IronSource ad SDK on iOS and Android and turns its callbacks into C# events and
 * analytics calls. Awake initializes the SDK with the key for the running platform. Start waits
 * for login, then, unless ads were bought off, asks a PlayFab cloud script whether to show banners
 * and sets up interstitials; rewarded videos are set up in every mobile case. timeOpened links
 * ShowInterstitialAd to the close callback, which decides whether an interstitial counts as
 * watched. Inspector buttons call several handlers directly without the SDK.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class Ads : MonoBehaviour
{

    public static string uniqueUserId = "demoUserUnity";
    /// <summary>
    /// Awake reads the key that matches the running platform when it initializes the SDK.
    /// </summary>
    public static string IOS_APP_KEY = "YOUR_IOS_APP_KEY";
    public static string ANDROID_APP_KEY = "YOUR_ANDROID_APP_KEY";
    public static string REWARDED_INSTANCE_ID = "0";

    /// <summary>
    /// Raised only together with InterstitialWatchedSuccessfully, from the interstitial close
    /// handler.
    /// </summary>
    public event Action AdShowed;

    /// <summary>
    /// Relays the SDK's rewarded availability flag unchanged.
    /// </summary>
    public event Action<bool> RewardedVideoAdAvailable;

    public event Action RewardedVideoAdWatchedSuccessfully;

    public event Action InterstitialWatchedSuccessfully;

    public event Action InterstitialAdClosed;

    public event Action RewardedVideoAdClosed;

    public event Action RewardedVideoAdShowFailed;

    /// <summary>
    /// Each flag is set by its setup method and never cleared; it marks that handlers were
    /// attached, not that an ad is loaded.
    /// </summary>
    public bool BannerAdsInitialized { get; private set; }

    public bool InterstitialAdsInitialized { get; private set; }

    public bool RewardedVideoAdsInitialized { get; private set; }

    /// <summary>
    /// Stamped in ShowInterstitialAd and compared against the close time to measure how long the
    /// interstitial stayed up.
    /// </summary>
    private DateTime timeOpened;
    private DateTime timeClosed;

    private void Awake()
    {
        // SDK initialization runs only on mobile players; in the editor or on desktop nothing is
        // initialized here.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            IronSourceConfig.Instance.setClientSideCallbacks(true);
            var id = IronSource.Agent.getAdvertiserId();
            Debug.Log(string.Format("[[ IronSource Advertiser Id : {0} ]]", id));
            Debug.Log("[[ Validating IronSource Integration ]]");
            IronSource.Agent.validateIntegration();
            Debug.Log("[[ IronSource Setting UserId ]]");
            // The SDK user id is the device's unique identifier.
            IronSource.Agent.setUserId(SystemInfo.deviceUniqueIdentifier);

            // The outer platform check guarantees one of the branches below assigns a key.
            string appKey = string.Empty;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                appKey = IOS_APP_KEY;
                Debug.Log("[[ Initalizing IronSource for IOS ]]");
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                appKey = ANDROID_APP_KEY;
                Debug.Log("[[ Initalizing IronSource for Android ]]");
            }

            // All three ad units are requested at init, even when a later no-ads purchase means
            // banners and interstitials are never set up.
            IronSource.Agent.init(appKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);
        }
    }

    private IEnumerator Start()
    {
        // Waits for login because the banner A/B check calls PlayFab cloud script, which needs a
        // logged-in session.
        yield return new WaitUntil(() => Account.isLoggedIn);
        Debug.Log("<color=red> Is logged in</color>");
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // A no-ads purchase skips banners and interstitials, but rewarded videos are still set
            // up below.
            if (!Progress.PurchasedNoAds)
            {
                BannerABtesting();
                SetupInterstitials();
            }
            SetUpRewardedVideos();
        }
    }
    
    /// <summary>
    /// Forwards the pause state to the SDK; unlike Awake and Start, this has no platform check.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }
    
    void SetupInterstitials()
    {
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;

        InterstitialAdsInitialized = true;

        // Only the first interstitial is loaded here; each later one is loaded from
        // InterstitialAdClosedEvent.
        IronSource.Agent.loadInterstitial();
    }

    /// <summary>
    /// No load call is made; readiness reaches subscribers through the availability-changed event.
    /// </summary>
    void SetUpRewardedVideos()
    {
        Debug.Log("[[ Setting up reward video callbacks ]]");
        
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        //Invoked when the RewardedVideo ad view has opened.
        //Your Activity will lose focus. Please avoid performing heavy 
        //tasks till the video ad will be closed.
        
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        //Invoked when the RewardedVideo ad view is about to be closed.
        //Your activity will now regain its focus.
        
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent +=
            RewardedVideoAvailabilityChangedEvent;
        //Invoked when there is a change in the ad availability status.
        //@param - available - value will change to true when rewarded videos are *available.
        //You can then show the video by calling showRewardedVideo().
        //Value will change to false when no videos are available.

        IronSourceEvents.onRewardedVideoAdStartedEvent +=
            RewardedVideoAdStartedEvent;
        //Invoked when the video ad starts playing. 

        IronSourceEvents.onRewardedVideoAdEndedEvent +=
            RewardedVideoAdEndedEvent;
        //Invoked when the video ad finishes playing. 

        IronSourceEvents.onRewardedVideoAdRewardedEvent +=
            RewardedVideoAdRewardedEvent;
        //Invoked when the user completed the video and should be 
        //rewarded. If using server-to-server callbacks you may ignore this events and wait 
        //for the callback from the  ironSource server. 
        //
        //@param - placement - placement object which contains the reward data

        IronSourceEvents.onRewardedVideoAdShowFailedEvent +=
            RewardedVideoAdShowFailedEvent;
        //Invoked when the video ad fails to show.
        //@param description - string - contains information about the failure.
        
        IronSourceEvents.onRewardedVideoAdClickedEvent +=
            RewardedVideoAdClickedEvent;
        //Invoked when the video ad is clicked.
        //This callback is not supported by all networks, and we recommend using it 
        //only if  it's supported by all networks you included in your build. 

        RewardedVideoAdsInitialized = true;
    }

    /// <summary>
    /// Reached only when the A/B result is "true"; the bottom-anchored banner is shown by
    /// BannerAdLoadedEvent once it loads.
    /// </summary>
    void SetUpBannerAds()
    {
        Debug.Log("<[<Success!!! Banner ads set up>>]");
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
        IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
        BannerAdsInitialized = true;
    }

    public void ShowInterstitialAd()
    {
        Debug.Log("[[ unity-script: ShowAdButtonClicked ]]");
        // When no interstitial is ready, timeOpened keeps its previous value.
        if (IronSource.Agent.isInterstitialReady())
        {
            // Stamped just before showing so the close handler can compute the on-screen duration.
            timeOpened = DateTime.UtcNow;
                IronSource.Agent.showInterstitial();
        }
        else
        {
            Debug.Log("[[ unity-script: Interstitial isn't ready ]]");
        }
    }

    public void ShowRewardedVideoAd()
    {
        Debug.Log("[[ unity-script: ShowAdButtonClicked ]]");
        // When no video is available, the only result is a log line; callers get no event.
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            Debug.Log("[[ unity-script: Video ad was available ]]");
            
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            Debug.Log("[[ unity-script: Rewarded ad isn't ready ]]");
        }
    }

    /************* Rewarded Video AD Delegates *************/
    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("[[Video ad was opened]]");
    }

    void RewardedVideoAdClosedEvent()
    {
        Debug.Log("[[Video ad about to be closed]]");
        // Raised on every close, rewarded or not; the reward itself arrives separately through
        // RewardedVideoAdWatchedSuccessfully.
        RewardedVideoAdClosed?.Invoke();
    }

    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        Debug.Log($"[[Video ad is available {available}]]");
        Debug.Log("Changed reward ad availability");
        RewardedVideoAdAvailable?.Invoke(available);
    }

    void RewardedVideoAdStartedEvent()
    {
        Debug.Log("[[Video ad has started]]");
    }

    void RewardedVideoAdEndedEvent()
    {
        Debug.Log("[[Video ad finished successfully]]");
    }

    void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
    {
        Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("[[Rewarded Video Ad Watched Successfully, Rewarding player]]");
        // The placement is ignored, so subscribers receive no reward data, and the null passed by
        // the test button is never dereferenced.
        RewardedVideoAdWatchedSuccessfully?.Invoke();
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        // Subscribers are notified before logging; the error details go only to the log.
        RewardedVideoAdShowFailed?.Invoke();
        Debug.Log($"[[Video ad has failed!!!]]: {error}");
    }

    /************* Interstitial AD Delegates *************/
    void InterstitialAdReadyEvent()
    {
        Debug.Log("unity-script: I got InterstitialAdReadyEvent");
    }

    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        Debug.Log("unity-script: I got InterstitialAdLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
    }

    void InterstitialAdShowSucceededEvent()
    {        
        Debug.Log("unity-script: I got InterstitialAdShowSucceededEvent");
        // All interstitial analytics use the MatchEnd location, whoever called ShowInterstitialAd.
        Analytics.Ads.Viewed(Analytics.Ads.Location.MatchEnd);
    }

    void InterstitialAdOpenedEvent()
    {
        Debug.Log("unity-script: I got InterstitialAdOpenedEvent");
        Analytics.Ads.Opened(Analytics.Ads.Location.MatchEnd);
        
    }

    /// <summary>
    /// Reports the failure to analytics only, with no log line and no event.
    /// </summary>
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        Analytics.Ads.Failed(Analytics.Ads.Location.MatchEnd);
    }
    void InterstitialAdClickedEvent()
    {
        Debug.Log("unity-script: I got InterstitialAdClickedEvent");
        Analytics.Ads.Clicked(Analytics.Ads.Location.MatchEnd);
    }

    void InterstitialAdClosedEvent()
    {
        Debug.Log("unity-script: I got InterstitialAdClosedEvent");
        // Example: closing 20 seconds after the show raises the watched events and Closed
        // analytics, while closing after 10 seconds raises only InterstitialAdClosed.
        timeClosed = DateTime.UtcNow;
        InterstitialAdClosed?.Invoke();
        // An interstitial counts as watched only when at least 15 seconds pass between show and
        // close; the next one is loaded either way.
        if ((DateTime.UtcNow - timeOpened).TotalSeconds >= 15)
        {
                InterstitialWatchedSuccessfully?.Invoke();
                AdShowed?.Invoke();
            Debug.Log("unity-script: I got Enough time passed");
            Analytics.Ads.Closed(Analytics.Ads.Location.MatchEnd);
        }
        else
        {
            Debug.Log("unity-script: Not Enough time passed");
        }
        // Runs after both branches so a fresh interstitial is requested after every close.
        IronSource.Agent.loadInterstitial();
    }
    /************* Banner Delegates *************/
    
    void BannerAdLoadedEvent()
    {
        // Displays each banner as soon as it finishes loading.
        IronSource.Agent.displayBanner();
        Debug.Log("[[<<Loaded Banner>>]]");
    }

    void BannerAdLoadFailedEvent(IronSourceError error)
    {
        Debug.Log($"[[Banner ad has failed!!!]]: {error}");
    }

    void BannerAdClickedEvent()
    {
        Debug.Log("[[<<Banner Clicked>>]]");
    }

    void BannerAdScreenPresentedEvent()
    {
        Debug.Log("[[<<Banner screen presented>>]]");
    }

    void BannerAdScreenDismissedEvent()
    {
        Debug.Log("[[<<Banner Screen dismissed>>]]");
    }

    void BannerAdLeftApplicationEvent()
    {
        Debug.Log("[[<<Banner left application>>]]");
    }
    #region AB Testing for Banner Ads
    public void BannerABtesting()
    {
        // Asks the GetTitleDataAB cloud script for the ShowBannerAds title key; results go to
        // OnABGroupsResult and call failures go to OnErrorShared.
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "GetTitleDataAB",
            FunctionParameter = new Dictionary<string, string>()
            {
                { "TitleKey", "ShowBannerAds" },
            } // Send Dictionary with Title and Title key 
        },
            OnABGroupsResult,
            OnErrorShared
        );
    }

    void OnABGroupsResult(ExecuteCloudScriptResult result)
    {
        if (result.Error == null)
        {
            // Only the exact string "true" enables banners; any other result, including null,
            // leaves them off without a log.
            if (result.FunctionResult?.ToString() == "true" )
            {
                SetUpBannerAds();
                Debug.Log("Displaying banner ad");
                // Called right after the load request, before BannerAdLoadedEvent, which displays
                // the banner again once it loads.
                IronSource.Agent.displayBanner();
            }
        }
        else
        {
            Debug.Log("Could not find your keys: " + result.Error.Message);
        }
    }
    void OnErrorShared(PlayFabError error)
    {
        Debug.Log(error.GenerateErrorReport());
    }
    #endregion

    /// <summary>
    /// Odin inspector button that runs the success handler directly, sending the analytics call
    /// without any SDK involvement.
    /// </summary>
    [Button]
    void TestInterstitialWatched()
    {
        InterstitialAdShowSucceededEvent();
    }

    [Button]
    void TestRewardedAdWatched()
    {
        // The null placement is accepted because the handler never reads it.
        RewardedVideoAdRewardedEvent(null);
    }
    
    [Button]
    void TestInterstitialAdFailed()
    {
        InterstitialAdShowFailedEvent(null);
    }

    [Button]
    void TestRewardedAdFailed()
    {
        RewardedVideoAdShowFailedEvent(null);
    }

}
