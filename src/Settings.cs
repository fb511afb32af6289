/*
 * Binds a UI toggle to the saved "ActionButton" preference: the toggle starts from the stored
 * value and writes every change back.
 */
using SRF;
using SRDebugger.Services;
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    [SerializeField] Toggle actionToggle = null;
    void Awake(){
        actionToggle.isOn = CALDEZO.IO.Prefs.GetBool("ActionButton");
        actionToggle.onValueChanged.AddListener((bool val) => {
            CALDEZO.IO.Prefs.SetBool("ActionButton", val);
        });
    }
}
