/*
 * Checks the dialog panel's messages for restoring purchases, failed purchases and failed rewarded
 * ads. The panel's children are read by position: child 0 is the blocker, child 1 holds the
 * message text, child 2 is the loading indicator and child 3 is the continue button. Reordering
 * those children breaks these tests.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class DialogTests : EngineTest
{
    DialogPanel dialog;
    Button restore;

    string Message => dialog.gameObject.transform.GetChild(1).GetChild(0).GetComponent<TMPro.TMP_Text>().text;
    bool Loading => dialog.transform.GetChild(2).gameObject.activeSelf;

    /// <summary>
    /// Purchasing is initialised only after the panel and the restore button exist, and two frames
    /// then let start-up run.
    /// </summary>
    void Build(bool initialise = true)
    {
        BuildServices();
        Engine.Build(() =>
        {
            var canvas = new GameObject("Canvas");
            dialog = Scenes.Dialog(canvas);
            restore = Scenes.Child<Button>("RestorePurchases", canvas);
            restore.gameObject.AddComponent<RestorePurchasesButton>();
        });
        if (initialise) Service.Purchasing.InitializePurchasing();
        Engine.Frames(2);
    }

    [Test]
    public void J19_RestoreShowsLoadingThenSuccess()
    {
        Build();
        // Submitting shows the loading indicator and disables the button at once. Three frames
        // later the result message appears, and the static restored flag keeps the button
        // disabled.
        restore.OnSubmit(null);
        Assert.That(Loading && !restore.interactable);
        Engine.Frames(3);
        Assert.That(Message, Is.EqualTo("Your purchases have been restored."));
        Assert.That(RestorePurchasesButton.hasBeenRestored && !restore.interactable);

        dialog.transform.GetChild(3).GetComponent<Button>().OnSubmit(null);
        Assert.That(dialog.transform.GetChild(0).gameObject.activeSelf, Is.False, "continue hides the dialog");
    }

    [Test]
    public void RestoreWithoutAStoreSaysPurchasingIsUnavailable()
    {
        // With no store available, restoring answers at once with the unavailable message, without
        // running any frames.
        StoreHost.Available = false;
        Build();
        restore.OnSubmit(null);
        Assert.That(Message, Is.EqualTo("Purchasing is not available right now."));
    }

    [Test]
    public void AnOwnedNoAdsProductIsRestored()
    {
        // A no-ads product already owned at the store is restored into progress.
        StoreHost.Owned.Add(Progress.NoAdsItemId);
        Build();
        restore.OnSubmit(null);
        Engine.Frames(3);
        Assert.That(Progress.PurchasedNoAds);
    }

    /// <summary>
    /// Each failure reason maps to its own text, and SignatureInvalid leaves the message empty.
    /// </summary>
    [TestCase(PurchaseFailureReason.DuplicateTransaction, "This purchase has already been made.")]
    [TestCase(PurchaseFailureReason.UserCancelled, "The purchase was cancelled.")]
    [TestCase(PurchaseFailureReason.PaymentDeclined, "The payment was declined.")]
    [TestCase(PurchaseFailureReason.Unknown, "Something went wrong with the purchase.")]
    [TestCase(PurchaseFailureReason.PurchasingUnavailable, "Purchasing is not available right now.")]
    [TestCase(PurchaseFailureReason.SignatureInvalid, "")]
    public void PurchaseFailuresShowTheirMessage(PurchaseFailureReason reason, string message)
    {
        Build();
        Service.Purchasing.OnPurchaseFailed(StoreHost.Product(Progress.NoAdsItemId), reason);
        Assert.That(Message, Is.EqualTo(message));
    }

    [Test]
    public void AFailedRewardedAdShowsAnError()
    {
        Build();
        // Login has to finish before a rewarded ad can be asked for.
        Account.LoginWithDeviceId(_ => { }, _ => { });
        Engine.Frames(4);
        IronSource.Agent.FailShows = true;
        Service.Ads.ShowRewardedVideoAd();
        Engine.Frames(2);
        Assert.That(Message, Is.EqualTo("Oops! Error trying to show rewarded ad."));

        // The blocker is kept before the panel is destroyed. Once continue has hidden it, further
        // ad and purchase failures must not reach the destroyed panel and switch the blocker back
        // on.
        var blocker = dialog.transform.GetChild(0).gameObject;
        dialog.transform.GetChild(3).GetComponent<Button>().OnSubmit(null);
        Object.Destroy(dialog.gameObject);
        Engine.Frames(1);
        Service.Ads.ShowRewardedVideoAd();
        Service.Purchasing.OnPurchaseFailed(StoreHost.Product(Progress.NoAdsItemId), PurchaseFailureReason.Unknown);
        Engine.Frames(2);
        Assert.That(blocker.activeSelf, Is.False, "a destroyed panel is no longer called");
    }
}
