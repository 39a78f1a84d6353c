/*
 * Keeps the localized string that LocalizationTextObject sends here so other code can read it
 * back.
 */
using UnityEngine;

public class SecretText : MonoBehaviour
{
    string localizedText;

    public void SetLocalizedText(string newLocalizedText)
    {
        localizedText = newLocalizedText;
    }

    public string GetLocalizedText()
    {
        return localizedText;
    }
}
