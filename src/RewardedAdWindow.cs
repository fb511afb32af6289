/*
 * Offers a rewarded ad after a finished match. On Start it works out the prize, and if a match has
 * completed and IronSource reports a rewarded video ready, it opens the window. Opening clears the
 * match flag so the prompt appears once per match, shows the prize and title, wires the button to
 * `ShowAd`, and subscribes to a successful watch, which closes the window. Closing removes both
 * hooks, and `OnDestroy` drops the subscription if it is still active.
 */
using Doozy.Engine;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardedAdWindow : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI prizeAmount;
    public Button rewardedAdButton;
    /// <summary>
    /// This records whether `CloseRewardedAdPrompt` is attached to the watched event, so
    /// `OnDestroy` only detaches it when needed.
    /// </summary>
    bool subscribed;

    private void Start() {
        Debug.Log("Subscribed reward window to the finished match event");
        // This must run first, because `OpenRewardedAdPrompt` reads `FinalPrize`, which is only
        // set by `GetPrize`.
        Service.RewardedAdManager.GetPrize();

        if (Match.hasCompletedMatch && IronSource.Agent.isRewardedVideoAvailable()) {
            Debug.Log("Can watch rewarded ad");
            OpenRewardedAdPrompt();
        }
        else
        {
            Debug.Log("Can  NOT watch rewarded ad");
            Debug.Log("Match completed : " + Match.hasCompletedMatch);
            Debug.Log("Rew ad available : " + IronSource.Agent.isRewardedVideoAvailable());
        }
    }

    private void OnDestroy()
    {
        if(subscribed)
        {
            Service.Ads.RewardedVideoAdWatchedSuccessfully -= CloseRewardedAdPrompt;
            subscribed = false;
        }
    }

    private void OpenRewardedAdPrompt() {
        Debug.Log("(((((( Opening Rewarded Ad Prompt ))))))");
        // Clearing the flag stops a later instance of this window from offering the ad again for
        // the same match.
        Match.hasCompletedMatch = false;
        Service.Ads.RewardedVideoAdWatchedSuccessfully += CloseRewardedAdPrompt;
        subscribed = true;
        SetUpWindow(Service.RewardedAdManager.FinalPrize, "Need a bigger boat?");
        ShowWindow();
    }

    private void CloseRewardedAdPrompt() {
        Debug.Log("(((((( Closing Rewarded Ad Prompt ))))))");
        HideWindow();
        Service.Ads.RewardedVideoAdWatchedSuccessfully -= CloseRewardedAdPrompt;
        subscribed = false;
        rewardedAdButton.onClick.RemoveListener(ShowAd);
    }

    public void ShowAd() {
        Debug.Log("Showing rewarded ad");
        Service.Ads.ShowRewardedVideoAd();
    }

    [ButtonAttribute("SetUpWindow")]
    public void SetUpWindow(int prizeAmount, string title)
    {
        // A prize of 50 shows as "+ 50".
        this.prizeAmount.text = "+ "+ prizeAmount;
        this.title.text = title;
    }

    [ButtonAttribute("ShowWindow")]
    public void ShowWindow()
    {
        // This is paired with the removal in `HideWindow`, so showing and hiding once leaves the
        // button with no `ShowAd` listener.
        rewardedAdButton.onClick.AddListener(ShowAd);
        // This requires a Doozy `ViewTransitionEvents` component on the same object.
        GetComponent<ViewTransitionEvents>().PlayIntro();
    }

    [ButtonAttribute("HideWindow")]
    public void HideWindow()
    {
        Debug.Log("1 --- " + rewardedAdButton);
        Debug.Log("2 --- " + rewardedAdButton.onClick);
        Debug.Log("3 --- " + GetComponent<ViewTransitionEvents>());
        rewardedAdButton.onClick.RemoveListener(ShowAd);
        GetComponent<ViewTransitionEvents>().PlayOutro();
    }

    public void TurnOffRewardButton()
    {
        // Hiding the image and disabling interaction together leave the button neither visible nor
        // clickable.
        rewardedAdButton.image.enabled = false;
        rewardedAdButton.interactable = false;
    }

    public void TurnOnRewardButton()
    {
        rewardedAdButton.image.enabled = true;
        rewardedAdButton.interactable = true;
    }
}
