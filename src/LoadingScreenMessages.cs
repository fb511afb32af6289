/*
 * Picks a localized loading message each time the object is enabled. In the first ten seconds
 * after startup it shows Txt_Message9. On the first later load it shows Txt_Message1 and records
 * that in PlayerPrefs, and after that it picks at random. The configured message count only
 * decides whether any text is set and bounds the random pick.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;

public class LoadingScreenMessages : MonoBehaviour
{
    [SerializeField] private TMP_Text messageText;
    [SerializeField] private LoadingMessages messagesConfig;
    [SerializeField] private bool isMenu;

    private void OnEnable()
    {
        if(messageText == null)
        {
            return;
        }

        if (Time.time < 10)
        {
            if (messagesConfig.Messages.Count > 0)
            {
                messageText.text = Services.GetTranslationByID(Services.LocalizationTab.Loading, "Txt_Message9");
            }
        }
        else
        {
            if (PlayerPrefs.HasKey("FirstMessage") == false)
            {
                if (messagesConfig.Messages.Count > 0)
                {
                    messageText.text = Services.GetTranslationByID(Services.LocalizationTab.Loading, "Txt_Message1");
                }
                PlayerPrefs.SetInt("FirstMessage", 1);
            }
            else
            {
                if (messagesConfig.Messages.Count > 0)
                {
                    // Keys are 1-based: with 5 configured messages, Range(0, 5) gives 0 to 4, so
                    // the key runs from Txt_Message1 to Txt_Message5.
                    int randomMessage = Random.Range(0, messagesConfig.Messages.Count) + 1;
                    messageText.text = Services.GetTranslationByID(Services.LocalizationTab.Loading, "Txt_Message" + randomMessage);
                }
            }
        }

    }
}
