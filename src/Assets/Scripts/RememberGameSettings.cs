/// <summary>
/// Keeps the player's settings in a static record and loads it with defaults when nothing is
/// stored. It applies the record to brightness, contrast, the FMOD music and sfx VCAs, the joystick
/// layout and the current language. SaveSettings stores and writes the record, then reapplies those
/// settings. Both SaveSettings and the language branches of Load use the instance captured in
/// Awake, so Awake must run first.
/// </summary>
public class RememberGameSettings : Remember
{
    public static SaveLoadData gameSettings;
    private static RememberGameSettings rememberGameSettings;

    private void Awake()
    {
        rememberGameSettings = this;
    }

    public override void Save()
    {
        SaveObject(gameSettings);
    }

    public override void Load()
    {
        gameSettings = LoadObject<SaveLoadData>();

        // With no stored record, the field initializers in SaveLoadData supply the defaults.
        if (gameSettings == null)
            gameSettings = new SaveLoadData();

        InkedUI.UpdateBrightness();
        InkedUI.UpdateContrast();
        FMODUnity.RuntimeManager.GetVCA("vca:/music").setVolume(gameSettings.musicVolume);
        FMODUnity.RuntimeManager.GetVCA("vca:/sfx").setVolume(gameSettings.sfxVolume);
        InkedInput.UpdateJoystickLayout();

        // While Steam is running, its game language always replaces the stored index, even one the
        // player chose. For example, "brazilian" maps to 5, and any unlisted language maps to 0.
        if (SteamManager.Initialized)
        {
            if (Steamworks.SteamApps.GetCurrentGameLanguage() == "french")
                gameSettings.currentLanguageIndex = 2;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "german")
                gameSettings.currentLanguageIndex = 3;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "italian")
                gameSettings.currentLanguageIndex = 4;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "japanese")
                gameSettings.currentLanguageIndex = 6;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "portuguese" || Steamworks.SteamApps.GetCurrentGameLanguage() == "brazilian")
                gameSettings.currentLanguageIndex = 5;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "schinese" || Steamworks.SteamApps.GetCurrentGameLanguage() == "tchinese")
                gameSettings.currentLanguageIndex = 7;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "spanish")
                gameSettings.currentLanguageIndex = 1;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "polish")
                gameSettings.currentLanguageIndex = 8;
            else if (Steamworks.SteamApps.GetCurrentGameLanguage() == "russian")
                gameSettings.currentLanguageIndex = 9;
            else
                gameSettings.currentLanguageIndex = 0;

            // Save only hands the JSON to the store. Unlike SaveSettings, it does not call
            // Game.SaveGame.
            rememberGameSettings.Save();
        }
        else if (gameSettings.currentLanguageIndex == -1)
        {
            if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.French)
                gameSettings.currentLanguageIndex = 2;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.German)
                gameSettings.currentLanguageIndex = 3;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Italian)
                gameSettings.currentLanguageIndex = 4;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Japanese)
                gameSettings.currentLanguageIndex = 6;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Portuguese)
                gameSettings.currentLanguageIndex = 5;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.ChineseSimplified || UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.ChineseTraditional || UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Chinese)
                gameSettings.currentLanguageIndex = 7;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Spanish)
                gameSettings.currentLanguageIndex = 1;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Polish)
                gameSettings.currentLanguageIndex = 8;
            else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Russian)
                gameSettings.currentLanguageIndex = 9;
            else
                gameSettings.currentLanguageIndex = 0;

            rememberGameSettings.Save();
        }

        // The index is set after the display and volume updates and before the localized objects
        // are refreshed, so they read the new language.
        LocalizationManager.GetManager().currentLanguageIndex = gameSettings.currentLanguageIndex;

        // Re-running Start on each text object and notifying each texture object refreshes
        // everything already in the scene.
        foreach (LocalizationTextObject obj in UnityEngine.Object.FindObjectsOfType<LocalizationTextObject>())
            obj.Start();
        foreach (LocalizationTextureObject obj in UnityEngine.Object.FindObjectsOfType<LocalizationTextureObject>())
            obj.OnLanguageChange();

        InkedUI.OnLanguageChange();
    }

    public class SaveLoadData
    {
        public bool useSubtitles = true;
        public bool useVibration = true;
        /// <summary>
        /// Passed unchanged to the FMOD VCA setVolume calls in Load and SaveSettings.
        /// </summary>
        public float musicVolume = 1.0f;
        public float sfxVolume = 1.0f;
        public float brightness = 0.5f;
        public float contrast = 0.5f;
        public bool useClassicJoystickLayout = true;
        /// <summary>
        /// -1 marks a language that has not been chosen yet. Load assigns indices 0 to 9.
        /// </summary>
        public int currentLanguageIndex = -1;
        public bool useClassicKeyboardLayout = true;
    }

    /// <summary>
    /// The record is stored before Game.SaveGame writes the game out, and the updated values are
    /// applied afterwards.
    /// </summary>
    public static void SaveSettings()
    {
        rememberGameSettings.Save();
        Game.SaveGame();

        InkedUI.UpdateBrightness();
        InkedUI.UpdateContrast();
        FMODUnity.RuntimeManager.GetVCA("vca:/music").setVolume(gameSettings.musicVolume);
        FMODUnity.RuntimeManager.GetVCA("vca:/sfx").setVolume(gameSettings.sfxVolume);
        InkedInput.UpdateJoystickLayout();
    }
}
