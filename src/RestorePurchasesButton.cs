/*
 * Lets the player restore purchases once. The static flag persists across scene loads, so after a
 * successful restore the button comes up disabled on every later enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestorePurchasesButton : MonoBehaviour
{
    public static bool hasBeenRestored;

    private Button restoreButton;

    private void Awake()
    {
        restoreButton = GetComponent<Button>();
    }

    private void OnEnable()
    {
        // Enabling resets the button to clickable unless a restore has already succeeded.
        restoreButton.interactable = true;

        if (!hasBeenRestored)
        {
            Debug.Log("Did not have the key");

            restoreButton.interactable = true;

            restoreButton.onClick.AddListener(() => RestorePurchases());
        }
        else
        {
            restoreButton.interactable = false;
        }
    }

    private void RestorePurchases()
    {
        Debug.Log("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<[[RESTORING CLICKED]]>>>>>>>>>>>>>>>>>>>");

        // Needs an active object tagged DialogWindow that has a DialogPanel component.
        var dialogWindow = GameObject.FindGameObjectWithTag("DialogWindow").GetComponent<DialogPanel>();

        dialogWindow.ShowLoadingImage();

        Debug.Log("Connected to the internet");

        if (Service.Purchasing.IsInitialized())
        {
            // Disabled before the coroutine starts so the button cannot be pressed again
            // mid-restore; on failure it stays disabled until the next enable.
            restoreButton.interactable = false;
            StartCoroutine(Service.Purchasing.RestorePurchases(() =>
            {
                dialogWindow.ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_RestorePurchaseSuccess"));
                Debug.Log("Restored Purchases Successfuly");
                restoreButton.interactable = false;
                // Set only in the success callback, so a failed restore can be retried after
                // re-enabling.
                hasBeenRestored = true;
            },
            () =>
            {
                dialogWindow.ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_RestorePurchaseError"));
                Debug.Log("Could not restore Purchases");
            }));
        }
        else
        {
            // The button stays clickable here, so the player can try again later.
            dialogWindow.ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_PurchasingUnavailable"));
        }

    }
}
