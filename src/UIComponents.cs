using System;
using System.Collections.Generic;
using CALDEZO.PlayFabInventory;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;

namespace BreachUI
{
    /// <summary>A switch in the UI: its owner invokes the on or off events to show a state.</summary>
    public class ToggleAction : MonoBehaviour
    {
        public UnityEvent onEvents = new UnityEvent();
        public UnityEvent offEvents = new UnityEvent();
    }
}

/// <summary>Shows its view on intro and hides it on outro; the view is a child, so this object keeps running.</summary>
public class ViewTransitionEvents : MonoBehaviour
{
    [SerializeField] private GameObject view;

    public void PlayIntro() => view.SetActive(true);

    public void PlayOutro() => view.SetActive(false);
}

/// <summary>The player's PlayFab item instances by catalog id.</summary>
public class Inventory : MonoBehaviour
{
    public Dictionary<ItemId, ItemInstance> items = new Dictionary<ItemId, ItemInstance>();
}

/// <summary>A store catalog entry's id.</summary>
[Serializable]
public struct CatalogID
{
    public string id;
}
