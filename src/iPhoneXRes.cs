/*
 * On devices whose model name contains iPhone and whose width-to-height ratio is 0.5 or less, such
 * as 1125 by 2436 at about 0.46, moves the assigned rect down by nudgeDownBy once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class iPhoneXRes : MonoBehaviour {
    [SerializeField]
    private RectTransform rect;
    [SerializeField]
    private float nudgeDownBy;

    private void Start() {
        if(SystemInfo.deviceModel.Contains("iPhone")) {
            float screenratio = (float)Screen.width / Screen.height;
            if(screenratio <= 0.5f) {
                Vector2 offset = rect.anchoredPosition;
                offset.y -= nudgeDownBy;
                rect.anchoredPosition = offset;
            }
        }
    }
}
