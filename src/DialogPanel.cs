/*
 * Modal overlay with two states. The loading state shows a spinner with the continue button
 * visible but disabled; the message state shows text with the button enabled. Pressing continue
 * hides everything again. The panel listens for rewarded-ad show failures and purchase failures
 * from `Service` and turns them into messages, with purchase errors translated from the Dialog
 * localization tab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Firebase;
using TMPro;
using Doozy.Engine.UI;
using UnityEngine.Purchasing;
using Sirenix.OdinInspector;

public class DialogPanel : MonoBehaviour
{
    [SerializeField] private Button continueButton;
    [SerializeField] private GameObject blocker;
    [SerializeField] private GameObject messagePanel;
    [SerializeField] private TextMeshProUGUI messagePanelText;
    [SerializeField] private Image loadingImg;

    private void Awake() {
        // Pressing continue is the only shown way to dismiss the overlay once it is up.
        continueButton.onClick.AddListener(() => { HideDialogPanel(); });
    }

    private void Start() {
        // These events are subscribed once in Start and unsubscribed in OnDestroy.
        Service.Ads.RewardedVideoAdShowFailed += OnRewardedAdShowFailed;
        Service.Purchasing.PurchaseFailed += OnPurchaseFailed;
    }

    private void OnDestroy() {
        Service.Ads.RewardedVideoAdShowFailed -= OnRewardedAdShowFailed;
        Service.Purchasing.PurchaseFailed -= OnPurchaseFailed;
    }

    private void OnRewardedAdShowFailed() {
        // This message is a literal English string, not a localized one.
        ShowMessage("Oops! Error trying to show rewarded ad.");
    }

    /// <summary>
    /// This is the shared first step of both states; each caller then sets the button's
    /// interactability.
    /// </summary>
    private void ShowDialogBlocker() {
        blocker.SetActive(true);
        continueButton.gameObject.SetActive(true);
        continueButton.interactable = false;
    }

    [ButtonAttribute("ShowLoadingImage")]
    public void ShowLoadingImage() {
        ShowDialogBlocker();
        loadingImg.gameObject.SetActive(true);        
        messagePanel.SetActive(false);
        messagePanelText.gameObject.SetActive(false);
        continueButton.interactable = false;
    }

	[ButtonAttribute("ShowMessage")]
	public void ShowMessage(string message) {
        ShowDialogBlocker();
        loadingImg.gameObject.SetActive(false);        
        messagePanel.SetActive(true);
        messagePanelText.gameObject.SetActive(true);
        continueButton.interactable = true;
        // The text is assigned after the panel is activated, so the last call to this method
        // decides which message is visible.
        messagePanelText.text = message;        
	}

    [ButtonAttribute("HideDialogPanel")]
    private void HideDialogPanel() {
        blocker.SetActive(false);
        loadingImg.gameObject.SetActive(false);        
        messagePanel.SetActive(false);
        messagePanelText.gameObject.SetActive(false);
        // Only this method hides the continue button itself; the two show states only toggle
        // whether it can be clicked.
        continueButton.gameObject.SetActive(false);

    }

    private void OnPurchaseFailed(string prodId, PurchaseFailureReason reason) {
        // Any failure reason not listed here shows no dialog at all.
        switch (reason) {
            case PurchaseFailureReason.DuplicateTransaction:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_DuplicateTransaction"));
                break;
            case PurchaseFailureReason.UserCancelled:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_CanceledPurchase"));
                break;
            case PurchaseFailureReason.PaymentDeclined:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_PaymentDeclined"));
                break;
            case PurchaseFailureReason.Unknown:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_UnknownError"));
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_PurchasingUnavailable"));
                break;
        }

    }
}
