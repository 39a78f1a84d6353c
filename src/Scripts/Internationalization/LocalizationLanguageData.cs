/*
 * Holds one language's serialized text entries and is created as an asset from the editor menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "LocalizationLanguageData", menuName = "Inked/LocalizationLanguageData", order = 1)]
public class LocalizationLanguageData : ScriptableObject
{
    public LocalizationLanguage language;
    public string languageString;
    /// <summary>
    /// AddLocalizationText raises this to one past the textID of each new entry it appends.
    /// </summary>
    public int maxID;
    public List<LocalizationText> textList;
}
