/*
 * Runs a level twice to test game settings. The first run starts with no save, so the settings
 * come from the system language and built-in defaults. The test then edits the settings and saves
 * them to disk. Before the second run, the engine and the static save and settings objects are
 * cleared, so the second run has to load that file and apply it to the audio VCAs, the brightness
 * and contrast overlays and the controller maps. A second test checks that a running Steam client
 * replaces the saved language.
 */
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Looks up the named overlay with GameObject.Find, which returns null when no active
        /// object has that name, so each overlay must exist and be active under exactly this name.
        /// </summary>
        private static float Alpha(string overlay)
        {
            return GameObject.Find(overlay).GetComponent<Image>().color.a;
        }

        // A level starts with no save: the settings are the defaults in the system's language,
        // the menu saves changes to the save file, and the next run applies them when it loads.
        [Fact]
        public void SettingsStartAsDefaultsAndComeBackFromTheSave()
        {
            Engine.systemLanguage = SystemLanguage.German;
            World.Level();
            Engine.Step();

            RememberGameSettings.SaveLoadData settings = RememberGameSettings.gameSettings;
            // With no save and a German system, the language index is expected to be 3, both in
            // the settings and in the localization manager.
            Assert.Equal(3, settings.currentLanguageIndex);
            Assert.Equal(3, LocalizationManager.GetManager().currentLanguageIndex);
            Assert.True(settings.useSubtitles && settings.useVibration && settings.useClassicJoystickLayout && settings.useClassicKeyboardLayout);
            Assert.Equal(1f, FMODUnity.RuntimeManager.GetVCA("vca:/music").volume);
            // Adding the four alphas together checks in one assertion that every overlay is fully
            // transparent at the default brightness and contrast.
            Assert.Equal(0f, Alpha("BrightnessWhite") + Alpha("BrightnessBlack") + Alpha("ContrastHigh") + Alpha("ContrastLow"));

            settings.musicVolume = 0.3f;
            settings.sfxVolume = 0.6f;
            settings.brightness = 0.8f;
            settings.contrast = 0.2f;
            settings.useClassicJoystickLayout = false;
            // SaveSettings writes savedGames.gd under the persistent data path. The file's
            // contents are only checked indirectly, by what the second run applies.
            RememberGameSettings.SaveSettings();
            Assert.True(File.Exists(Path.Combine(Engine.persistentDataPath, "savedGames.gd")));
            Assert.Empty(Engine.exceptions);

            // the next run, with a joystick connected and the system now in English
            Engine.Reset();
            // Clearing both statics makes the second level read its settings from the file on disk
            // rather than reuse what the first run left in memory.
            SaveLoad.savedGame = null;
            RememberGameSettings.gameSettings = null;
            // The joystick is connected before the level loads, so the saved layout choice can be
            // seen on its maps.
            Joystick joystick = ReInput.AddJoystick();
            World.Level();
            Engine.Step();

            Assert.Equal(3, RememberGameSettings.gameSettings.currentLanguageIndex);
            Assert.Equal(0.3f, FMODUnity.RuntimeManager.GetVCA("vca:/music").volume);
            Assert.Equal(0.6f, FMODUnity.RuntimeManager.GetVCA("vca:/sfx").volume);
            // Saved brightness 0.8 shows as 0.3 alpha on the white overlay, and saved contrast 0.2
            // shows as 0.3 on the low-contrast overlay. The black and high-contrast overlays stay
            // clear. The 0.3 values are compared to three decimals.
            Assert.Equal(0.3f, Alpha("BrightnessWhite"), 3);
            Assert.Equal(0f, Alpha("BrightnessBlack"));
            Assert.Equal(0f, Alpha("ContrastHigh"));
            Assert.Equal(0.3f, Alpha("ContrastLow"), 3);
            Player.ControllerHelper.MapHelper maps = ReInput.players.GetPlayer(0).controllers.maps;
            // GetMap takes a category and a layout. Because useClassicJoystickLayout was saved as
            // false, the map for category 0, layout 0 is disabled and the one for layout 2 is
            // enabled.
            Assert.False(maps.GetMap(ControllerType.Joystick, joystick.id, 0, 0).enabled);
            Assert.True(maps.GetMap(ControllerType.Joystick, joystick.id, 0, 2).enabled);
            Assert.Empty(Engine.exceptions);
        }

        // With the Steam client running, Steam's language wins over the one saved.
        [Fact]
        public void SteamLanguageReplacesTheSavedOne()
        {
            Engine.systemLanguage = SystemLanguage.Japanese;
            World.Level();
            Engine.Step();
            // With no save and a Japanese system, the first run is expected to give index 6, which
            // is then saved.
            Assert.Equal(6, RememberGameSettings.gameSettings.currentLanguageIndex);
            RememberGameSettings.SaveSettings();

            Engine.Reset();
            SaveLoad.savedGame = null;
            // Unlike the first test, gameSettings is not set to null here; only the saved game is
            // cleared before the Steam client is marked as running.
            Steamworks.SteamAPI.clientRunning = true;
            World.Level();
            Engine.Step();

            // Index 0 replaces the saved 6 in both the settings and the localization manager.
            Assert.Equal(0, RememberGameSettings.gameSettings.currentLanguageIndex);
            Assert.Equal(0, LocalizationManager.GetManager().currentLanguageIndex);
            Assert.Empty(Engine.exceptions);
        }
    }
}
