/*
 * Stores the text entries for every language and looks them up by integer ID. A single asset
 * loaded from Resources serves as the shared instance. Helper methods add or overwrite entries for
 * one language and give out fresh IDs based on each language's maxID. Runtime lookups read from
 * the language chosen by currentLanguageIndex. Every lookup scans a language's textList in order,
 * and the first entry with a matching ID wins.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "LocalizationManager", menuName = "Inked/LocalizationManager", order = 1)]
public class LocalizationManager : ScriptableObject
{
    private static LocalizationManager localizationManager;
    public int currentLanguageIndex;
    public LocalizationLanguageData[] localizationData;

    /// <summary>
    /// If an entry with the same ID exists, its text and type are overwritten and maxID is left
    /// alone. Otherwise the given object itself is appended and maxID is raised; for example,
    /// adding ID 7 when maxID is 5 sets maxID to 8.
    /// </summary>
    public void AddLocalizationText(LocalizationText localizationText, int languageIndex)
    {
        foreach(LocalizationText lt in localizationData[languageIndex].textList)
        {
            if(lt.textID == localizationText.textID)
            {
                lt.localizedText = localizationText.localizedText;
                lt.textType = localizationText.textType;
                return;
            }
        }
        localizationData[languageIndex].textList.Add(localizationText);
        if(localizationText.textID >= localizationData[languageIndex].maxID)
        {
            localizationData[languageIndex].maxID = localizationText.textID + 1;
        }
    }

    public string GetLocalizedString(int textID)
    {
        foreach(LocalizationText lt in localizationData[currentLanguageIndex].textList)
        {
            if(lt.textID == textID)
            {
                return lt.localizedText;
            }
        }
        // A missing ID gives back this marker text instead of null.
        return "LocalizedTextNotFound";
    }

    /// <summary>
    /// Returns the largest maxID across all languages; for example, maxIDs of 4 and 9 give 9. With
    /// no languages, or with every maxID at 0 or below, the result is 0.
    /// </summary>
    public int GetNewID()
    {
        int highestID = 0;
        foreach (LocalizationLanguageData data in localizationData)
        {
            if (data.maxID > highestID)
            {
                highestID = data.maxID;
            }
        }
        return highestID;
    }

    public LocalizationText GetLocalizationText(int textID, int languageIndex)
    {
        foreach (LocalizationText lt in localizationData[languageIndex].textList)
        {
            if (lt.textID == textID)
            {
                return lt;
            }
        }
        return null;
    }

    /// <summary>
    /// Languages are searched in array order, and the type comes from the first language that holds
    /// the ID.
    /// </summary>
    public LocalizationTextType GetLocalizationTextType(int textID)
    {
        for(int j = 0; j < localizationData.Length; j++)
        {
            foreach (LocalizationText lt in localizationData[j].textList)
            {
                if (lt.textID == textID)
                {
                    return lt.textType;
                }
            }
        }
        return LocalizationTextType.Unknown;
    }

    public static LocalizationManager GetManager()
    {
        if (localizationManager == null)
        {
            localizationManager = (LocalizationManager)Resources.Load("LocalizationManager");
        }
        return localizationManager;
    }
}

[System.Serializable]
public class LocalizationText
{
    public int textID;
    public LocalizationTextType textType;
    [Multiline]
    public string localizedText;
}
