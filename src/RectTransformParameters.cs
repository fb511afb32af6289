/*
 * Snapshots a RectTransform's world position and rotation, scale, anchors, offsets, pivot and size
 * into a serializable value, and writes that snapshot back onto a RectTransform.
 */
using UnityEngine;

[System.Serializable]
public struct RectTransformParameters {
    /// <summary>
    /// Only the capturing constructor sets this, so a default value stays false and
    /// CopyParametersInto leaves the target untouched.
    /// </summary>
    [SerializeField]
    private bool isSet;
    [SerializeField]
    private Vector3 position;
    [SerializeField]
    private Quaternion rotation;
    [SerializeField]
    private Vector3 localScale;
    [SerializeField]
    private Vector2 anchoredPosition;
    [SerializeField]
    private Vector2 anchorMax;
    [SerializeField]
    private Vector2 anchorMin;
    [SerializeField]
    private Vector2 offsetMax;
    [SerializeField]
    private Vector2 offsetMin;
    [SerializeField]
    private Vector2 pivot;
    [SerializeField]
    private Vector2 sizeDelta;

    public RectTransformParameters(RectTransform rectTransform) {
        position = rectTransform.position;
        rotation = rectTransform.rotation;
        localScale = rectTransform.localScale;
        anchoredPosition = rectTransform.anchoredPosition;
        anchorMax = rectTransform.anchorMax;
        anchorMin = rectTransform.anchorMin;
        offsetMax = rectTransform.offsetMax;
        offsetMin = rectTransform.offsetMin;
        pivot = rectTransform.pivot;
        sizeDelta = rectTransform.sizeDelta;
        isSet = true;
    }

    public void CopyParametersInto(RectTransform rectTransform) {
        if(!isSet)
            return;

        // These properties overlap, since the offsets derive from anchoredPosition, sizeDelta and
        // pivot. They reproduce the captured layout as a set taken from one transform, and the
        // anchors are relative to the target's parent.
        rectTransform.position = position;
        rectTransform.rotation = rotation;
        rectTransform.localScale = localScale;
        rectTransform.anchoredPosition = anchoredPosition;
        rectTransform.anchorMax = anchorMax;
        rectTransform.anchorMin = anchorMin;
        rectTransform.offsetMax = offsetMax;
        rectTransform.offsetMin = offsetMin;
        rectTransform.pivot = pivot;
        rectTransform.sizeDelta = sizeDelta;
    }
}
