/*
 * Registers one non-consumable product with Unity IAP and keeps the controller and extension
 * provider that OnInitialized hands back; IsInitialized is true only after that callback.
 * ProcessPurchase adds the product id to the local inventory if it is missing and asks PlayFab's
 * cloud script to grant it. It returns Complete at once, without waiting for the grant.
 * RestorePurchases uses the stored extensions, so it needs initialization first, and it waits in a
 * coroutine until the store reports a result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: the no-ads product through Unity IAP. A bought or restored item goes into the local
/// inventory and is granted to the player's PlayFab inventory.
/// </summary>
public class Purchasing : MonoBehaviour, IStoreListener
{
    private IStoreController controller;
    private IExtensionProvider extensions;

    public event Action<string, PurchaseFailureReason> PurchaseFailed;

    public bool IsInitialized() => controller != null && extensions != null;

    public void InitializePurchasing()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(Progress.NoAdsItemId, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning($"Purchasing unavailable: {error}");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
    {
        var id = purchaseEvent.purchasedProduct.definition.id;
        // The check keeps a repeated or restored purchase from adding a second local copy.
        if (!Progress.InventoryIds.Contains(id))
        {
            Progress.AddInventoryItem(id);
        }
        GrantItems(new[] { id });
        // Complete tells Unity IAP the transaction is finished, regardless of how the PlayFab
        // grant turns out later.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        PurchaseFailed?.Invoke(product.definition.id, failureReason);
    }

    /// <summary>Grants items the player holds to their PlayFab inventory, through the title's cloud script.</summary>
    public void GrantItems(string[] ids)
    {
        // The ids travel as one comma-joined string under "ItemIds": {"a","b"} becomes "a,b".
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "GrantItems",
            FunctionParameter = new Dictionary<string, string> { { "ItemIds", string.Join(",", ids) } }
        };
        PlayFabClientAPI.ExecuteCloudScript(request,
            result => Debug.Log($"Granted {string.Join(",", ids)} on PlayFab"),
            error => Debug.LogWarning(error.GenerateErrorReport()));
    }

    /// <summary>Asks the platform's store for the player's purchases; each one comes back through ProcessPurchase.</summary>
    public IEnumerator RestorePurchases(Action onSuccess, Action onFail)
    {
        // Stays null until the store's callback sets true or false; the WaitUntil below checks it
        // each frame.
        bool? restored = null;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => restored = result);
        }
        else
        {
            // Every platform other than iPhone takes the Google Play extension.
            extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result => restored = result);
        }

        yield return new WaitUntil(() => restored.HasValue);

        if (restored.Value)
        {
            onSuccess();
        }
        else
        {
            onFail();
        }
    }
}
