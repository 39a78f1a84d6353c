/*
 * Sets the Renderer's main texture to the entry whose language matches the manager's current
 * index, refreshing both at Start and on every enable.
 */
using UnityEngine;

public class LocalizationTextureObject : MonoBehaviour
{
    [System.Serializable]
    public struct LocalizedTexture
    {
        public LocalizationLanguage localizationLanguage;
        public Texture localizedTexture;
    }

    public LocalizedTexture[] localizedTextures;
    
    void OnEnable()
    {
        Start();
    }

    void Start()
    {
        OnLanguageChange();
    }

    public void OnLanguageChange()
    {
        // If no entry matches, the texture is cleared to null. When several match, the first one
        // wins.
        Texture newTexture = null;
        for (int i = 0; i < localizedTextures.Length; i++)
        {
            if ((int)localizedTextures[i].localizationLanguage == LocalizationManager.GetManager().currentLanguageIndex)
            {
                newTexture = localizedTextures[i].localizedTexture;
                break;
            }
        }

        if(GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().material.mainTexture = newTexture;
        }
    }
}
