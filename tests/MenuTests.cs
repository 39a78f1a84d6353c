/*
 * Tests of the in-game menu: settings and controls, the resolution modal, chapter select, the main
 * menu's new game and exit, credits, button highlighting, control hints and pausing. Each test
 * builds a level and World.Menu(), then drives them with action taps and Button.Click calls.
 * Engine time is advanced between steps so fades and counts run their course. Assertions read menu
 * fields, FMOD VCAs and buses, Screen, Rewired maps, the save files and, in every test, the empty
 * Engine.exceptions.
 */
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class MenuTests : GameTest
    {
        // A tap and the frame that sees its release.
        private static void Tap(string action)
        {
            World.Tap(action);
            Engine.Step();
        }

        /// <summary>
        /// Transform.Find matches a name or path below parent, so a button must sit directly under
        /// it unless name is a path.
        /// </summary>
        private static Button ButtonIn(Component parent, string name)
        {
            return parent.transform.Find(name).GetComponent<Button>();
        }

        // Opens the settings from the pause menu, as the player does with the keyboard.
        private static void OpenSettings(InkedUIMenu menu)
        {
            // The waits let the menu start, then let the pause group fade in before Settings is
            // clicked.
            Engine.Run(1f);
            Tap("Pause");
            Engine.Run(1f);
            ButtonIn(menu.pauseGroup, "Settings").Click();
            Engine.Run(1f);
        }

        // The settings controls change the settings, which are saved and come back in the next run.
        [Fact]
        public void SettingsControlsChangeAndSaveTheSettings()
        {
            // The joystick is needed so that a joystick map exists to be checked once the
            // alternate layout is picked.
            Joystick joystick = ReInput.AddJoystick();
            World.Level();
            InkedUIMenu menu = World.Menu();
            OpenSettings(menu);
            Assert.Equal(1f, menu.settingsGroupSettings.alpha);

            // Each control applies at once: 0.4 and 0.9 reach the music and sfx VCAs. Brightness
            // 0.7 and contrast 0.6 show as overlay alphas of 0.2 and 0.1, compared to three
            // decimal places.
            menu.musicVolumeSlider.value = 0.4f;
            menu.sfxVolumeSlider.value = 0.9f;
            menu.brightnessSlider.value = 0.7f;
            menu.contrastSlider.value = 0.6f;
            menu.subtitlesToggle.isOn = false;
            menu.vibrationToggle.isOn = false;
            menu.fullscreenToggle.isOn = false;
            Assert.Equal(0.4f, FMODUnity.RuntimeManager.GetVCA("vca:/music").volume);
            Assert.Equal(0.9f, FMODUnity.RuntimeManager.GetVCA("vca:/sfx").volume);
            Assert.Equal(0.2f, GameObject.Find("BrightnessWhite").GetComponent<Image>().color.a, 3);
            Assert.Equal(0.1f, GameObject.Find("ContrastHigh").GetComponent<Image>().color.a, 3);
            Assert.False(Screen.fullScreen);

            menu.settingsButtonControls.Click();
            Engine.Run(1f);
            // Layout is reopened before each choice of alternate layout, one for the joystick and
            // one for the keyboard.
            ButtonIn(menu.settingsGroupControls, "Layout").Click();
            menu.controlsJoystickAlternateButton.Click();
            Assert.Equal("Joystick alternate", menu.currentLayoutText.text);
            // Picking the joystick's alternate layout enables that joystick's map with ids 0 and 2
            // for player 0.
            Assert.True(ReInput.players.GetPlayer(0).controllers.maps.GetMap(ControllerType.Joystick, joystick.id, 0, 2).enabled);
            ButtonIn(menu.settingsGroupControls, "Layout").Click();
            menu.controlsKeyboardAlternateButton.Click();
            Engine.Run(0.1f);
            Assert.Equal(1f, menu.controlsGroupKeyboardAlternate.alpha);
            Assert.Empty(Engine.exceptions);

            // Reset stands in for the next run of the game. Clearing savedGame makes World.Level
            // read the settings back from what was saved.
            Engine.Reset();
            SaveLoad.savedGame = null;
            World.Level();
            Engine.Step();
            RememberGameSettings.SaveLoadData settings = RememberGameSettings.gameSettings;
            Assert.Equal(0.4f, settings.musicVolume);
            Assert.Equal(0.9f, settings.sfxVolume);
            Assert.Equal(0.7f, settings.brightness);
            Assert.Equal(0.6f, settings.contrast);
            // Both layout flags are false because the alternate layouts were picked for joystick
            // and keyboard.
            Assert.False(settings.useSubtitles || settings.useVibration || settings.useClassicJoystickLayout || settings.useClassicKeyboardLayout);
            Assert.Empty(Engine.exceptions);
        }

        // A new resolution goes back after the modal's 10 s count unless the player keeps it.
        [Fact]
        public void ResolutionChangeRevertsUnlessKept()
        {
            World.Level();
            InkedUIMenu menu = World.Menu();
            OpenSettings(menu);
            Button yes = ButtonIn(InkedUIModals.inkedUIModals, "Yes");

            menu.resolutionDropdownButton.Click();
            // Dropdown entry 1 is 1280x720, and picking it changes Screen at once and opens the
            // modal.
            Assert.Equal("1280x720", menu.resolutionButtonText[1].text);
            menu.resolutionButtonText[1].GetComponentInParent<Button>().Click();
            Assert.Equal(1280, Screen.width);
            Assert.True(InkedUIModals.IsModalActive());
            // At 9.5 s the new height still holds and the counter reads 1. By 10.5 s the screen is
            // back at 1920x1080 and the modal has closed.
            Engine.Run(9.5f);
            Assert.Equal(720, Screen.height);
            Assert.Equal("Reverting in 1", InkedUIModals.inkedUIModals.counterText.text);
            Engine.Run(1f);
            Assert.Equal(1920, Screen.width);
            Assert.Equal(1080, Screen.height);
            Assert.Equal("1920x1080", menu.currentResolutionText.text);
            Assert.False(InkedUIModals.IsModalActive());

            menu.resolutionDropdownButton.Click();
            menu.resolutionButtonText[2].GetComponentInParent<Button>().Click();
            Engine.Run(1f);
            // Yes is pressed 1 s into the count; at 11 s after that, 1366x768 from entry 2 is
            // still set.
            yes.Click();
            Engine.Run(11f);
            Assert.Equal(1366, Screen.width);
            Assert.Equal("1366x768", menu.currentResolutionText.text);
            Assert.Empty(Engine.exceptions);
        }

        // A chapter reached is chosen: the game state is saved at that chapter and "Loading" loads;
        // a chapter not reached yet has no button.
        [Fact]
        public void ChapterSelectSavesTheChapterAndLoads()
        {
            World.Level();
            InkedUIMenu menu = World.Menu();
            Engine.Run(1f);
            // Set after the menu's first second, as if cherry 3 had been visited: the chapter at
            // child 2 counts as reached, the one at child 4 does not.
            RememberGameState.gameState.lastVisitedCherry = 3;
            Tap("Pause");
            Engine.Run(1f);
            menu.chapterSelectionButton.Click();
            Engine.Run(1f);

            Button reached = menu.chaptersButtonsParent.GetChild(2).GetComponent<Button>();
            Button notReached = menu.chaptersButtonsParent.GetChild(4).GetComponent<Button>();
            // A chapter not reached has its button inactive, and clicking it loads nothing.
            Assert.False(notReached.gameObject.activeInHierarchy);
            notReached.Click();
            Engine.Step();
            Assert.Empty(SceneManager.loadedScenes);

            reached.Click();
            Engine.Step();
            Assert.Equal(new[] { "Loading" }, SceneManager.loadedScenes);
            Assert.True(InkedUIMenu.isChapterSelect);
            // Clearing savedGame and calling LoadGame makes the check read the state back from the
            // save, not from memory.
            SaveLoad.savedGame = null;
            Game.LoadGame();
            RememberGameState.SaveLoadData saved = JsonUtility.FromJson<RememberGameState.SaveLoadData>(Game.currentGlobal.LoadObject(1));
            Assert.Equal("Act1Pillars", saved.currentSceneName);
            // Slot 1 holds the game state as JSON. The chosen child index 2 became currentCherryId
            // 2 in the pillars level.
            Assert.Equal(2, saved.currentCherryId);
            Assert.Empty(Engine.exceptions);
        }

        // In the main menu with a save: "New game" asks, then deletes the save and loads "Loading";
        // there the Pause key asks to exit to the desktop, and yes quits (the player is torn down).
        [Fact]
        public void MainMenuNewGameAndExitToDesktop()
        {
            World.Level();
            Engine.Step();
            // Writes savedGames.gd under persistentDataPath, so the main menu sees a save and
            // offers Continue.
            InkedSaveLoad.SaveGlobal();
            string save = Path.Combine(Engine.persistentDataPath, "savedGames.gd");
            Assert.True(File.Exists(save));
            // Set before World.Menu, so the menu starts as the main menu, paused.
            InkedUIMenu.isMainMenu = true;
            InkedUIMenu menu = World.Menu();
            Engine.Run(1f);
            Assert.True(InkedUIMenu.IsPaused());
            Assert.True(menu.continueButton.gameObject.activeSelf && menu.newGameButton.gameObject.activeSelf);
            Button yes = ButtonIn(InkedUIModals.inkedUIModals, "Yes");
            Button no = ButtonIn(InkedUIModals.inkedUIModals, "No");

            menu.newGameButton.Click();
            Engine.Run(0.5f);
            Assert.True(InkedUIModals.inkedUIModals.newGameText.activeSelf);
            // No closes the question and keeps the save file.
            no.Click();
            Engine.Run(0.5f);
            Assert.True(File.Exists(save));

            menu.newGameButton.Click();
            Engine.Step();
            yes.Click();
            Engine.Step();
            // Yes deletes the file, empties the global objects and loads "Loading", all within one
            // frame.
            Assert.False(File.Exists(save));
            Assert.Empty(Game.currentGlobal.objects);
            Assert.Equal(new[] { "Loading" }, SceneManager.loadedScenes);

            World.Level();
            InkedUIMenu.isMainMenu = true;
            menu = World.Menu();
            Engine.Run(1f);
            // In the main menu the Pause key asks to exit to the desktop instead of resuming.
            Tap("Pause");
            Engine.Run(0.5f);
            Assert.True(InkedUIModals.inkedUIModals.exitToDesktopText.activeSelf);
            ButtonIn(InkedUIModals.inkedUIModals, "Yes").Click();
            Assert.True(Engine.quitRequested);
            // Unity's == null is true for a destroyed object, so this shows that quitting tore the
            // menu down.
            Assert.True(menu == null);
            Assert.Empty(Engine.exceptions);
        }

        // After an ending the menu rolls the credits with their music; the Pause key leaves them
        // for the pause menu, which then offers a new game.
        [Fact]
        public void CreditsRollAfterAnEnding()
        {
            World.Level();
            Engine.Step();
            InkedSaveLoad.SaveGlobal();
            // Set before the menu is built. One second in, the menu has moved it to 4 and faded
            // the credits in.
            InkedUIMenu.turnOnCredits = 2;
            InkedUIMenu menu = World.Menu();
            Engine.Run(1f);
            Assert.Equal(4, InkedUIMenu.turnOnCredits);
            Assert.Equal(1f, menu.settingsGroupCredits.alpha);
            FMOD.Studio.EventInstance music = FMODUnity.RuntimeManager.instances.Find(i => i.path == menu.soundClip2);
            Assert.True(music.playing);
            Engine.Run(10f);
            // After 10 s of rolling, the credits have moved up to between 340 and 380.
            Assert.InRange(menu.creditsParent.anchoredPosition.y, 340f, 380f);

            Tap("Pause");
            Engine.Run(1f);
            // Pause resets the credits state to 0 and stops their music. The pause menu shows New
            // game, but not Continue.
            Assert.Equal(0, InkedUIMenu.turnOnCredits);
            Assert.False(music.playing);
            Assert.True(InkedUIMenu.IsPaused());
            Assert.Equal(0f, menu.settingsGroupCredits.alpha);
            Assert.True(menu.newGameButton.gameObject.activeSelf);
            Assert.False(menu.continueButton.gameObject.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        // Menu buttons light up when selected or pointed at; the reload checkpoint button is faded
        // and disabled while a checkpoint can't be restarted.
        [Fact]
        public void ButtonsLightUpWhenSelectedOrPointedAt()
        {
            World.Level();
            InkedUIMenu menu = World.Menu();
            Engine.Run(1f);
            // Set before pausing, so the pause menu opens with the reload checkpoint button
            // already disabled and faded.
            InkedUI.SetCanRestartCheckpoint(false);
            Tap("Pause");
            Engine.Run(1f);
            Text continueText = menu.continueButton.GetComponentInChildren<Text>();
            Text chapterText = menu.chapterSelectionButton.GetComponentInChildren<Text>();
            // Pausing selects Continue, which turns white and plays the scroll sound; the other
            // buttons stay blue.
            Assert.Same(menu.continueButton.gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.Equal(Color.white, continueText.color);
            Assert.Equal(UIButtonHover.inkedBlueColor, chapterText.color);
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, shot => shot.path == "event:/Inked/General/Menu/Menu scroll");
            Assert.False(menu.reloadCheckpointButton.interactable);
            Assert.Equal(UIButtonHover.inkedBlueColorFade, menu.reloadCheckpointButton.GetComponentInChildren<Text>().color);

            UIButtonHover chapterHover = menu.chapterSelectionButton.GetComponent<UIButtonHover>();
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            // OnPointerEnter and OnPointerExit are called directly to stand in for the mouse.
            chapterHover.OnPointerEnter(pointer);
            Assert.Equal(Color.white, chapterText.color);
            chapterHover.OnPointerExit(pointer);
            Assert.Equal(UIButtonHover.inkedBlueColor, chapterText.color);
            // Pointing away leaves nothing selected, so Continue also falls back to blue.
            Assert.Null(EventSystem.current.currentSelectedGameObject);
            Assert.Equal(UIButtonHover.inkedBlueColor, continueText.color);
            Assert.Empty(Engine.exceptions);
        }

        // A control hint shows the keyboard or the joystick picture by the device last used, and
        // the joystick picture of the layout chosen.
        [Fact]
        public void ControlHintFollowsTheDeviceAndTheLayout()
        {
            World.Level();
            Joystick joystick = ReInput.AddJoystick();
            GameObject hint = new GameObject("Hint");
            // The object is kept inactive while its component and fields are set, because Unity
            // delays Awake and OnEnable until it is activated.
            hint.SetActive(false);
            UIKeyboardJoystickSwap swap = hint.AddComponent<UIKeyboardJoystickSwap>();
            swap.keyboardObject = World.Child(hint, "Keyboard");
            swap.joystickObject = World.Child(hint, "Joystick");
            MeshRenderer classic = World.Child(swap.joystickObject, "joystickClassic").AddComponent<MeshRenderer>();
            MeshRenderer alternate = World.Child(swap.joystickObject, "joystickAlt").AddComponent<MeshRenderer>();
            hint.SetActive(true);
            // With no device used yet, the keyboard picture is shown.
            Engine.Step();
            Assert.True(swap.keyboardObject.activeSelf);
            Assert.False(swap.joystickObject.activeSelf);

            // A press from the joystick switches to its picture, with the classic layout picture
            // enabled.
            Player.Press("Jump", joystick);
            Engine.Step();
            Assert.False(swap.keyboardObject.activeSelf);
            Assert.True(swap.joystickObject.activeSelf);
            Assert.True(classic.enabled);
            Assert.False(alternate.enabled);

            RememberGameSettings.gameSettings.useClassicJoystickLayout = false;
            // Saving the changed setting switches to the alternate picture on the next frame.
            RememberGameSettings.SaveSettings();
            Engine.Step();
            Assert.False(classic.enabled);
            Assert.True(alternate.enabled);

            Player.Release("Jump");
            // A press with no joystick given counts as keyboard input; two frames later the
            // keyboard picture is back.
            Player.Press("Jump");
            Engine.Step();
            Engine.Step();
            Assert.True(swap.keyboardObject.activeSelf);
            Assert.False(swap.joystickObject.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        // The Pause action pauses the game (time stopped, the game's buses paused) and resumes it.
        [Fact]
        public void PauseActionPausesAndResumes()
        {
            World.Level();
            InkedUIMenu menu = World.Menu();
            Engine.Run(1f);
            Assert.False(InkedUIMenu.IsPaused());

            Tap("Pause");
            // Pausing takes effect in the tap's own frame: time stops and the action music and
            // footsteps buses are paused.
            Assert.True(InkedUIMenu.IsPaused());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(FMODUnity.RuntimeManager.GetBus("bus:/Music/Action music").paused);
            Assert.True(FMODUnity.RuntimeManager.GetBus("bus:/SFX/Footsteps").paused);
            // The pause group still fades in to alpha 1 while timeScale is 0.
            Engine.Run(1f);
            Assert.Equal(1f, menu.pauseGroup.alpha);

            Tap("Pause");
            // A second Pause resumes time and the music bus, and fades the pause group out.
            Engine.Run(1f);
            Assert.False(InkedUIMenu.IsPaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(FMODUnity.RuntimeManager.GetBus("bus:/Music/Action music").paused);
            Assert.Equal(0f, menu.pauseGroup.alpha);
            Assert.Empty(Engine.exceptions);
        }
    }
}
