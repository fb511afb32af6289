/*
 * Checks how the ad service sets up banners, interstitials and rewarded videos after login,
 * depending on title data, the no-ads purchase and the platform, and that ad events reach
 * analytics. StartAds writes the banner flag into title data before the services are built, so it
 * is in place when login triggers setup.
 */
using System;
using System.Linq;
using CALDEZO.Tests;
using NUnit.Framework;
using PlayFab;
using UnityEngine;

public class AdsTests : EngineTest
{
    void StartAds(string showBanners = "true")
    {
        PlayFabHost.SetTitleData("ShowBannerAds", showBanners);
        BuildServices();
        LogIn();
        // Five frames let the login answer arrive and the ad setup run.
        Engine.Frames(5);
    }

    [Test]
    public void J17_AdsAreSetUpAfterLoginAndReportToAnalytics()
    {
        StartAds();
        Assert.That(IronSource.Agent.BannerShown, "banner by the A/B script");
        Assert.That(IronSource.Agent.isInterstitialReady());

        Service.Ads.ShowInterstitialAd();
        Engine.Frames(3);
        Assert.That(IronSource.Agent.InterstitialsShown, Is.EqualTo(1));
        Assert.That(PlayFabHost.Events("device-0001"), Does.Contain("ad_opened").And.Contain("ad_viewed"));
    }

    [TestCase(20, true)]
    [TestCase(0, false)]
    public void AnInterstitialCountsOnlyAfterFifteenSeconds(int secondsOpen, bool counted)
    {
        StartAds();
        var watched = false;
        Service.Ads.InterstitialWatchedSuccessfully += () => watched = true;
        Service.Ads.ShowInterstitialAd();
        // Moving the private open time back by secondsOpen makes the close look that long after
        // opening: 20 seconds counts as watched and logs ad_closed, 0 does neither, and the ad
        // reloads in both cases.
        Service.Ads.SetPrivateField(DateTime.UtcNow.AddSeconds(-secondsOpen), "timeOpened");
        Engine.Frames(4);
        Assert.That(watched, Is.EqualTo(counted));
        Assert.That(IronSource.Agent.isInterstitialReady(), "reloaded either way");
        Assert.That(PlayFabHost.Events("device-0001").Contains("ad_closed"), Is.EqualTo(counted));
    }

    [Test]
    public void NoAdsBuyersAndTheBannerGroupGetNoBannerOrInterstitial()
    {
        Progress.InventoryIds.Add(Progress.NoAdsItemId);
        StartAds();
        // Owning no-ads removes both the banner and the interstitial, yet rewarded videos still
        // initialise.
        Assert.That(IronSource.Agent.BannerShown || IronSource.Agent.isInterstitialReady(), Is.False);
        Assert.That(Service.Ads.RewardedVideoAdsInitialized, "rewarded videos stay");

        // The engine is reset and the inventory is cleared by hand before the banner flag is
        // switched off. After that the interstitial returns but the banner does not.
        Engine.Reset();
        Progress.InventoryIds.Clear();
        StartAds("false");
        Assert.That(IronSource.Agent.BannerShown, Is.False);
        Assert.That(IronSource.Agent.isInterstitialReady());
    }

    [Test]
    public void OffMobileNoAdUnitIsInitialised()
    {
        // The platform is set to a non-mobile one before the services start, so no rewarded video
        // unit is set up.
        Engine.Platform = RuntimePlatform.LinuxPlayer;
        StartAds();
        Assert.That(IronSource.Agent.isRewardedVideoAvailable() || Service.Ads.RewardedVideoAdsInitialized, Is.False);
    }
}
