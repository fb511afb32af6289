/*
 * Each time the object is enabled, fills the input field with the saved nickname, leaving it
 * unchanged when none is stored.
 */
using TMPro;
using UnityEngine;

public class RefreshNickname : MonoBehaviour
{
    TMP_InputField nameField;

    private void OnEnable()
    {
        {
            if (PlayerPrefs.HasKey("Nickname"))
            {
                nameField = GetComponent<TMP_InputField>();
                nameField.text = PlayerPrefs.GetString("Nickname");
            }
        }
    }


}
