/*
 * Shows one stat of the selected inventory item from its PlayFab CustomData. Init subscribes to
 * the selected item id and redraws on each value by looking the instance up in the Inventory's
 * items. A UniRx ReactiveProperty emits its current value on subscribe, so the fields fill in
 * immediately.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class StatWithProgressBar : MonoBehaviour {

    [SerializeField]
    private Inventory inventory;
    [SerializeField]
    public string statKey;
    [SerializeField]
    public Text statName;
    [SerializeField]
    public Text statValue;
    [SerializeField]
    public Text statLevel;
    [SerializeField]
    public Text statMaxLevel;
    [SerializeField]
    public Slider statProgress;
    private ReactiveProperty<CALDEZO.PlayFabInventory.ItemId> currentItem;

    public void Init(ReactiveProperty<CALDEZO.PlayFabInventory.ItemId> item) {
        currentItem = item;

        currentItem.Subscribe(_ => {
            UpdateStatFields(inventory.items[currentItem.Value]);
        });

        Debug.Log("BIND AND UPDATE");
    }

    public void UpdateStatFields(ItemInstance item) {
        Debug.Log("STATS UPDATED!!!");
        // CustomData must hold statKey, statKey plus MaxLevel and statKey plus Value; with Speed
        // at 3 and SpeedMaxLevel at 5 the slider shows 0.6.
        var current = int.Parse(item.CustomData[statKey]);
        var max = int.Parse(item.CustomData[statKey + "MaxLevel"]);
        statName.text = statKey;
        statLevel.text = item.CustomData[statKey];
        statValue.text = item.CustomData[statKey + "Value"];
        statMaxLevel.text = item.CustomData[statKey + "MaxLevel"];
        statProgress.value = (float)current / max;
    }
}
