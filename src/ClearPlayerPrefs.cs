/*
 * Wipes all saved PlayerPrefs and then loads the scene at build index 3 when the Button on the
 * same object is clicked; the wipe alone can also be run from an inspector button.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClearPlayerPrefs : MonoBehaviour
{
    private void Start() {
        // This needs a `Button` component on the same GameObject.
        GetComponent<Button>().onClick.AddListener(() => {
            ResetPrefs();
            SceneManager.LoadScene(3);
        });
    }

    [ButtonAttribute("Delete Player Prefs")]
    public void ResetPrefs() {
        PlayerPrefs.DeleteAll();
    }
}
