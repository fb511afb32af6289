/*
 * Tags a scene object with the catalog ID of the item it represents.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CatalogItem : MonoBehaviour
{
    public CatalogID itemId;
}
