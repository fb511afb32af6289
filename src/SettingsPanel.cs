/*
 * Backs a settings screen: it replays the saved vibration choice on a toggle, opens the Helpshift
 * FAQ, and keeps vibration changes in Vibrations.canVibrate and in prefs.
 */
using UnityEngine;
using BreachUI;
using UnityEngine.Events;
using UnityEngine.UI;
using BreachUI.FSM;
using SRF;
using SRF.Logging;
using Helpshift;
using SRDebugger.Services;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class SettingsPanel : MonoBehaviour
{
	[SerializeField] ToggleAction toggle;

    /// <summary>
    /// Only the toggle's own on or off events run here; what they change depends on how the toggle
    /// is set up.
    /// </summary>
    public void Init(){
        if (CALDEZO.IO.Prefs.GetBool("Vibrations"))
        {
			toggle.onEvents.Invoke();
        } else {
            toggle.offEvents.Invoke();
        }
    }

    //Opens the Help Shift FAQ panel
    public void OpenFaq(){
        Helpshift.HelpshiftSdk helpshift = Helpshift.HelpshiftSdk.getInstance();
        helpshift.showFAQs();
    }

    public void ToggleVibrations(bool vibrate)
    {
        Vibrations.canVibrate = vibrate;
        // The stored value is read from the static flag just set, so both hold the same value.
        CALDEZO.IO.Prefs.SetBool("Vibrations", Vibrations.canVibrate);
        Debug.LogWarning(Vibrations.canVibrate);
    }
}
