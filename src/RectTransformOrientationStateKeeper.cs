/*
 * Keeps a RectTransform laid out per orientation, in edit mode as well. The two inspector buttons
 * capture the element's current layout as the portrait or landscape set, and Update reapplies the
 * matching set whenever the screen orientation changes. Square screens update the tracked
 * orientation but apply nothing, so the previous layout stays in place.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using static DisplayOrientation;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class RectTransformOrientationStateKeeper : MonoBehaviour {
    private RectTransform rectTransform;
    [SerializeField]
    private RectTransformParameters portraitParameters;
    [SerializeField]
    private RectTransformParameters landscapeParameters;
    private DisplayOrientations lastDeviceOrientation = DisplayOrientations.Unknown;

    void Start() {
        rectTransform = GetComponent<RectTransform>();
        // Because the orientation is recorded at Start, no stored set is applied until the first
        // change; until then the element keeps the layout saved in the scene.
        lastDeviceOrientation = CurrentDisplayOrientation;
    }

    void Update() {
        if(CurrentDisplayOrientation == lastDeviceOrientation)
            return;

        lastDeviceOrientation = CurrentDisplayOrientation;
        switch(lastDeviceOrientation) {
            case DisplayOrientations.Landscape:
                landscapeParameters.CopyParametersInto(rectTransform);
                break;
            case DisplayOrientations.Portrait:
                portraitParameters.CopyParametersInto(rectTransform);
                break;
        }
    }

    [Button("Save Portrait Parameters"), UsedImplicitlyAttribute]
    void SavePortraitParameters() {
        rectTransform = GetComponent<RectTransform>();
        portraitParameters = new RectTransformParameters(rectTransform);
    }

    [Button("Save Landscape Parameters"), UsedImplicitlyAttribute]
    void SaveLandscapeParameters() {
        rectTransform = GetComponent<RectTransform>();
        landscapeParameters = new RectTransformParameters(rectTransform);
    }
}
