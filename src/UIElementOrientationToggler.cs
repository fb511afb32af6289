/*
 * Swaps pairs of portrait and landscape GameObjects to match the screen orientation, in edit mode
 * as well. Start applies the current orientation once, and Update reapplies only when the
 * orientation changes.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using CALDEZO;
using UnityEngine;
using static DisplayOrientation;

[ExecuteInEditMode]
public class UIElementOrientationToggler : MonoBehaviour {
    private DisplayOrientations lastDeviceOrientation;

    public UIElementCouple[] elementCouples;

    void Start() {
        lastDeviceOrientation = CurrentDisplayOrientation;
        ActivateOrientationElements(lastDeviceOrientation);
    }

    void Update() {
        if(CurrentDisplayOrientation == lastDeviceOrientation)
            return;

        lastDeviceOrientation = CurrentDisplayOrientation;
        ActivateOrientationElements(lastDeviceOrientation);
    }

    private void ActivateOrientationElements(DisplayOrientations newOrientation) {
        // A null array is skipped.
        if(elementCouples == null)
            return;

        foreach(var couple in elementCouples) {
            couple.ChangeOrientation(newOrientation);
        }
    }

    [System.Serializable]
    public struct UIElementCouple {
        [SerializeField]
        public GameObject portraitElement;
        [SerializeField]
        public GameObject landscapeElement;

        public void ChangeOrientation(DisplayOrientations orientation) {
            switch(orientation) {
                case DisplayOrientations.Landscape:
                    landscapeElement.WithActiveFlag(true);
                    portraitElement.WithActiveFlag(false);
                    break;
                case DisplayOrientations.Portrait:
                    landscapeElement.WithActiveFlag(false);
                    portraitElement.WithActiveFlag(true);
                    break;
            }
        }
    }
}
