/*
 * Gates entry to the Menu scene behind a one-time consent. If the Consented pref is already true,
 * nothing is shown and Menu loads after half a second. Otherwise the graphics are revealed, and
 * Menu loads only after the toggle is ticked and Accept is pressed, with the flag stored first.
 */
using System.Collections;
using CALDEZO.IO;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CALDEZO;

public class LegalNoticeView : MonoBehaviour {
    [SerializeField]
    private Toggle consentCheck;
    [SerializeField]
    private Button acceptButton;
    [SerializeField]
    private GameObject[] graphicElements;

    private void Awake() {
        if(Prefs.GetBool("Consented")) {
            StartCoroutine(DelaySceneLoad());
            return;
        } else {
            for(int i = 0; i < graphicElements.Length; i++) {
                graphicElements[i].WithActiveFlag(true);
            }

            // Accept starts disabled and follows the toggle, turning off again if the box is
            // unticked.
            acceptButton.interactable = false;
            consentCheck.onValueChanged.AddListener((b) => {
                acceptButton.interactable = b;
            });

            acceptButton.onClick.AddListener(() => {
                Prefs.SetBool("Consented", true);
                StartCoroutine(DelaySceneLoad());
                // Disabling after the click stops a second click from starting another delayed
                // load.
                acceptButton.interactable = false;
            });
        }
    }

    IEnumerator DelaySceneLoad() {
        yield return new WaitForSeconds(0.5f);

        SceneManager.LoadScene("Menu");
    }

    [Button]
    private void DeletePref() {
        Prefs.DeleteKey("Consented");
    }
}
