/*
 * Runs the pause menu, and a main-menu form of it. Pausing stops time, the FMOD buses and the
 * camera's AudioSource, and it opens nested layers: settings (with settings, controls and credits
 * subpanels plus resolution, language and layout dropdowns) and chapter selection. Each layer is a
 * CanvasGroup shown or hidden by InkedUI.FadeCanvasGroup coroutines, and whether it is open is
 * kept in static flags. Update reads those flags in a fixed priority order, so pause and cancel
 * presses go to the innermost open layer. Opening or closing a main layer stamps lastPauseTime,
 * and MenuSwitchInProgress blocks further switches until that real-time moment passes. Start reads
 * the static isMainMenu and turnOnCredits values to choose between the main menu, a normal pause
 * menu and a credits run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using FMODUnity;
using Steamworks;

/// <summary>
/// Update switches blocksRaycasts on a CanvasGroup fetched from this same object, so the component
/// expects one there, next to this script.
/// </summary>
public class InkedUIMenu : MonoBehaviour {
    /// <summary>
    /// backgroundMask fades together with pauseGroup when pausing, while backgroundFull fades
    /// together with settingsGroup and chapterSelectionGroup, so the layers above the pause menu
    /// get a fully covering backdrop.
    /// </summary>
    public CanvasGroup backgroundMask;
    public CanvasGroup backgroundFull;

    /// <summary>
    /// The hover handlers pass settingsOverlay a value of 1 while the click handlers and closing
    /// pass it 0, so the overlay only appears during mouse-hover previews of a settings tab.
    /// </summary>
    public CanvasGroup settingsOverlay;
    public CanvasGroup pauseGroup;
    public CanvasGroup settingsGroup;
    public CanvasGroup chapterSelectionGroup;
    public CanvasGroup settingsGroupSettings;
    public CanvasGroup settingsGroupControls;
    public CanvasGroup settingsGroupCredits;
    /// <summary>
    /// At most one of these four layout panels gets a nonzero value when settings opens or the
    /// language dropdown closes; it is the one that matches the current device and the matching
    /// classic-layout flag.
    /// </summary>
    public CanvasGroup controlsGroupKeyboard;
    public CanvasGroup controlsGroupKeyboardAlternate;
    public CanvasGroup controlsGroupJoystickClassic;
    public CanvasGroup controlsGroupJoystickAlternate;
    /// <summary>
    /// Holds one entry per chapter-select button. ChapterSelectionButtonCherry indexes this array
    /// with the button's int argument, so the array order must match the indices wired on the
    /// buttons.
    /// </summary>
    [System.Serializable]
    public struct CherryData
    {
        public int cherryId;
        public LoadLevelInBackground.InkedScene cherryScene;
    }
    public CherryData[] chapterSelectCherry;

    [Space]
    [Header("Pause")]
    public Button continueButton;
    public Button newGameButton;
    public Button reloadCheckpointButton;
    public Button chapterSelectionButton;
    public Button exitButton;
    public Button exitToDesktopButton;

    [Header("Settings")]
    [Space]
    public Sprite settingsButtonActiveSprite;
    public Sprite settingsButtonInactiveSprite;
    public Button settingsButtonSettings;
    public Button settingsButtonControls;
    public Button settingsButtonCredits;
    public Button settingsButtonBack;

    [Header("Controls")]
    [Space]
    public CanvasGroup controlsDropdownGroup;
    public Text currentLayoutText;
    public Button controlsKeyboardButton;
    public Button controlsKeyboardAlternateButton;
    public Button controlsJoystickClassicButton;
    public Button controlsJoystickAlternateButton;

    [Space]
    [Header("Video")]
    public Toggle fullscreenToggle;
    public Slider brightnessSlider;
    public Slider contrastSlider;
    public CanvasGroup resolutionDropdownGroup;
    public Text currentResolutionText;
    public Button resolutionDropdownButton;
    /// <summary>
    /// Each Text is one row of the scrolling resolution window, and its parent object holds the
    /// row's Button; the array length sets how many resolutions show at once.
    /// </summary>
    public Text[] resolutionButtonText;
    public Button resolutionDropdownArrowUp;
    public Button resolutionDropdownArrowDown;
    /// <summary>
    /// These invisible arrows scroll the window like the visible ones and then move selection to an
    /// edge row, so keyboard or pad navigation past the first or last row scrolls the list.
    /// </summary>
    public Button resolutionDropdownArrowUpInvisible;
    public Button resolutionDropdownArrowDownInvisible;

    [Space]
    [Header("Audio")]
    public Toggle subtitlesToggle;
    public Slider musicVolumeSlider;
    public Slider sfxVolumeSlider;

    [Space]
    [Header("Game")]
    public CanvasGroup languageDropdownGroup;
    public Text currentLanguageText;
    public Toggle vibrationToggle;
    public Button languageDropdownButton;

    [Space]
    [Header("Chapter selection")]
    public Transform chaptersEnabledParent;
    public Transform chaptersDisabledParent;
    public Transform chaptersButtonsParent;
    public Transform birdsParent;
    public Image chapterSelectionScreenshot;
	/// <summary>
	/// Indexed by the same hover index as chapterSelectCherry, so it needs an entry for every
	/// chapter button that can be hovered.
	/// </summary>
	public Sprite[] chapterSelectionScreenshots;

    [Space]
    [Header("Credits")]
    public RectTransform creditsParent;


    // FMOD buses in game menu
    private string[] menuBuses = {"bus:/Creator sounds", "bus:/Cues", "bus:/VO", "bus:/Music/Action music",
        "bus:/Music/Ambient music", "bus:/Music/Subambient music", "bus:/SFX/Ambient sounds", "bus:/SFX/Created objects",
        "bus:/SFX/Footsteps", "bus:/SFX/Limiter SFX", "bus:/SFX/Misc", "bus:/SFX/Misc loud", "bus:/SFX/Rain", "bus:/SFX/UI",
        "bus:/SFX/Water", "bus:/SFX/Wind"};

    /// <summary>
    /// Start reads this flag and then clears it, so it affects only the next menu start after it is
    /// set.
    /// </summary>
    public static bool isMainMenu;
    /// <summary>
    /// ChapterSelectionButtonCherry sets this flag just before it loads the Loading scene.
    /// </summary>
    public static bool isChapterSelect;
    /// <summary>
    /// A value of 0 means a normal menu. A value of 1, 2 or 3 makes Start unlock an achievement and
    /// open the credits, after which Start sets it to 4. A value of 4 means the credits are
    /// running, and CreditsButtonBack resets it to 0 when leaving.
    /// </summary>
    public static int turnOnCredits;
    /// <summary>
    /// SettingsVideoResolutionDropdownButton writes the size in effect before a resolution change
    /// here, just before it shows the resolution modal.
    /// </summary>
    public static int lastResolutionWidth;
    public static int lastResolutionHeight;
    /// <summary>
    /// Besides being the fade length, this value sets the lock window (two fades plus 0.1 s) and
    /// the delay before the keyboard path opens the settings subpanel.
    /// </summary>
    private static float fadeDuration = 0.2f;
    /// <summary>
    /// Real-time moment until which MenuSwitchInProgress reports a switch. It uses
    /// realtimeSinceStartup, so the lock still expires while Time.timeScale is 0.
    /// </summary>
    private static float lastPauseTime;
    /// <summary>
    /// These open-state flags are static and would keep their values across scene loads, so Awake
    /// resets them all to closed for each new menu instance.
    /// </summary>
    private static bool isPaused;
    private static bool isSettingsOn;
    private static bool isSettingsSubmenuOn;
    private static bool isChapterSelectionOn;
    private static bool isControlsDropdownOn;
    private static bool isLanguageDropdownOn;
    private static bool isResolutionDropdownOn;
    /// <summary>
    /// Remembers the last layout chosen in the controls dropdown so that reopening it selects that
    /// button; until set, ControlsLayoutButton derives it from the saved settings.
    /// </summary>
    private Button selectedControlsLayoutButton;
    /// <summary>
    /// The tab currently opened in settings (settings, controls or credits) or null. Update uses it
    /// to route Escape and to restore selection.
    /// </summary>
    private Button selectedSettingsButton;
    /// <summary>
    /// True from a main-menu Start until the first unpause. While true, Escape and cancel offer
    /// exit-to-desktop instead of closing the menu, and the first unpause hands control back.
    /// </summary>
    private bool wasInMainMenu;
    /// <summary>
    /// When true, the New Game button simply unpauses instead of asking for confirmation. It is set
    /// when no save file exists or when the menu opens for credits.
    /// </summary>
    private bool wasNewGame;
    /// <summary>
    /// Last mouse position that counted as real mouse movement; Update compares against it to
    /// detect moves of more than 5 pixels.
    /// </summary>
    private Vector2 lastMousePosition;
    /// <summary>
    /// Kept so that a credits scroll can be stopped before another starts and when settings closes,
    /// so only one scroll moves creditsParent.
    /// </summary>
    private Coroutine moveCreditsCoroutine;
    /// <summary>
    /// Index into Screen.resolutions of the first row of the resolution window. It stays between 0
    /// and the number of resolutions minus the row count whenever that difference is positive.
    /// </summary>
    private int topResolutionIndex;

    // sounds
    [EventRef]
    public string menuMusicClip = "event:/Inked/General/Menu/Menu music";
    [EventRef]
    public string sfxClip = "event:/Inked/Act 1/Bridge/Bridge moving";
    [EventRef]
    public string musicClip = "event:/Inked/Music/Act 1/Genesis";
    [EventRef]
    public string soundClip1 = "event:/Inked/Music/Act 3/Desolate ending";
    [EventRef]
    public string soundClip2 = "event:/Inked/Music/Act 3/Call it fiction";
    /// <summary>
    /// The cancel sound below is played whenever a layer that was open is closed.
    /// </summary>
    [EventRef]
    private string soundClipCancel = "event:/Inked/General/Menu/Menu exit";

    // FMOD
    private FMOD.Studio.EventInstance soundEvent;
    /// <summary>
    /// Created only on a main-menu start outside the Prologue. TogglePause sets its End parameter
    /// when unpausing, and OnDestroy stops and releases it.
    /// </summary>
    private FMOD.Studio.EventInstance menuMusicEvent;
    /// <summary>
    /// Held in a field so the Steam overlay callback registration stays referenced for as long as
    /// this component lives.
    /// </summary>
    private Callback<GameOverlayActivated_t> gameOverlayActivated;
    /// <summary>
    /// The sfx and music preview instances are started and paused at once in Start, and hovering
    /// the volume sliders resumes them so the player hears the new level.
    /// </summary>
    private FMOD.Studio.EventInstance sfxEvent;
    private FMOD.Studio.EventInstance musicEvent;
    /// <summary>
    /// Count of hover-on calls not yet matched by hover-off calls. A preview pauses only when its
    /// count returns to zero, so overlapping hover sources keep it playing.
    /// </summary>
    private int musicCount;
    private int sfxCount;

    /// <summary>
    /// Static fields keep their values across scene loads. This resets the open-state flags so that
    /// the new instance starts with every layer closed.
    /// </summary>
    void Awake () {
        isPaused = false;
        isResolutionDropdownOn = false;
        isLanguageDropdownOn = false;
        isControlsDropdownOn = false;
        isChapterSelectionOn = false;
        isSettingsSubmenuOn = false;
        isSettingsOn = false;
    }

	/// <summary>
	/// TogglePause runs before isMainMenu is cleared, so a main-menu start skips the EyeBlink check
	/// in TogglePause. It also sets timeScale to 0, which the main-menu branch puts back to 1 while
	/// keeping the player's control and drawing off.
	/// </summary>
	void Start () {
        TogglePause (isMainMenu);
        if (isMainMenu) {
            isMainMenu = false;
            Time.timeScale = 1;
            Samuel.samuelController.CanControl (false);
            Samuel.samuelController.CanDraw (false);
            wasInMainMenu = true;

            // play menu music if not Prologue
            if (RememberGameState.gameState.currentSceneName != LoadLevelInBackground.InkedScene.Prologue.ToString())
            {
                // The menu music is created only in this branch, so menuMusicEvent stays unset
                // during the Prologue and on normal pauses.
                menuMusicEvent = FMODUnity.RuntimeManager.CreateInstance(menuMusicClip);
                menuMusicEvent.start();
            }
        }

        // no save at all - force new game
        if (!SaveLoad.SaveFileExists())
        {
            // With no save file, New Game is the only pause button left active, because this also
            // hides Chapter Selection, which TogglePause had just shown.
            newGameButton.gameObject.SetActive(true);
            continueButton.gameObject.SetActive(false);
            reloadCheckpointButton.gameObject.SetActive(false);
            chapterSelectionButton.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
            wasNewGame = true;
        }
        else {
            // These choices override what TogglePause(isMainMenu) set just above. For example, on
            // a main-menu start with a save and no credits, New Game and Continue both show,
            // Reload Checkpoint and Exit are hidden, and Chapter Selection stays active.
            if (turnOnCredits == 0) {
                if (wasInMainMenu) {
                    newGameButton.gameObject.SetActive(true);
                    continueButton.gameObject.SetActive(true);
                }
                else {
                    newGameButton.gameObject.SetActive(false);
                    continueButton.gameObject.SetActive(true);
                }
            }
            else {
                // Starting on credits leaves New Game as the way back, and wasNewGame makes that
                // button unpause without the confirmation modal.
                newGameButton.gameObject.SetActive(true);
                continueButton.gameObject.SetActive(false);
                wasNewGame = true;
            }
            reloadCheckpointButton.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
        }

        if (SteamManager.Initialized) {
            // Registered only when SteamManager is initialized, so without Steam the overlay never
            // pauses the game.
            gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }

        // explicit unlock
        if (turnOnCredits == 1) {
            // The mapping is inverted: a value of 1 unlocks ENDING_3, 2 unlocks ENDING_2 and 3
            // unlocks ENDING_1.
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_ENDING_3);
        }
        else if (turnOnCredits == 2) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_ENDING_2);
        }
        else if (turnOnCredits == 3) {
            SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_ENDING_1);
        }
        if (turnOnCredits == 1 || turnOnCredits == 2 || turnOnCredits == 3) {
            // Shows the settings layer directly, without ToggleSettings, so isSettingsOn stays
            // false. SettingsButtonCredits then sets isSettingsSubmenuOn and starts the scroll.
            StartCoroutine(InkedUI.FadeCanvasGroup(backgroundFull, fadeDuration, true, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroup, fadeDuration, true, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            SettingsButtonCredits();

            // play credits music
            if (turnOnCredits == 1) {
                // A value of 1 plays soundClip1. Both 2 and 3 play soundClip2.
                soundEvent = RuntimeManager.CreateInstance (soundClip1);
            }
            else {
                soundEvent = RuntimeManager.CreateInstance (soundClip2);
            }
            soundEvent.start();
            // A value of 4 marks a credits run in progress. Update checks it before any other
            // layer, so pause or cancel leave through CreditsButtonBack.
            turnOnCredits = 4;
        }

        sfxEvent = FMODUnity.RuntimeManager.CreateInstance (sfxClip);
        // Attaching the previews to Samuel.samuelTran and Samuel.samuelRigid gives them that
        // object's 3D position.
        FMODUnity.RuntimeManager.AttachInstanceToGameObject (sfxEvent, Samuel.samuelTran, Samuel.samuelRigid);
        sfxEvent.start ();
        sfxEvent.setPaused (true);

        musicEvent = FMODUnity.RuntimeManager.CreateInstance (musicClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject (musicEvent, Samuel.samuelTran, Samuel.samuelRigid);
        musicEvent.start ();
        musicEvent.setPaused (true);
    }

    /// <summary>
    /// Steam reports m_bActive as a nonzero byte when the overlay opens. The work is deferred to a
    /// coroutine so it can wait out a running menu switch.
    /// </summary>
    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
        StartCoroutine(OnGameOverlayActivatedIE(pCallback.m_bActive != 0));
    }

    /// <summary>
    /// Waits for the transition lock to expire before deciding, so the overlay cannot start a pause
    /// halfway through a fade. Only overlay opening pauses the game; closing the overlay leaves the
    /// menu as it is.
    /// </summary>
    private IEnumerator OnGameOverlayActivatedIE(bool isOverlayActive) {
        while (MenuSwitchInProgress()) {
            yield return null;
        }
        if (isOverlayActive && !IsPaused()) {
            TogglePause(true);
        }
    }

    /// <summary>
    /// Handles three inputs each frame in this order: the pause button, UI cancel, and the device
    /// hint that decides between cursor and selection navigation. The pause and cancel handlers
    /// ignore presses while MenuSwitchInProgress is true.
    /// </summary>
    void Update () {

        // The pause button closes layers one at a time with keyboard and mouse. With a pad it
        // either ends credits, asks to exit in the main menu, or closes everything and toggles
        // pause.
        if (InkedInput.PauseButtonDown() && !MenuSwitchInProgress()) {
            if (InkedInput.IsKeyboard()) {
                if (turnOnCredits == 4) {
                    CreditsButtonBack();
                }
                else if (InkedUIModals.IsModalActive()) {
                    InkedUIModals.inkedUIModals.ModalButtonNo();
                }
                else if (isControlsDropdownOn) {
                    TurnOffControlsDropdown();
                    settingsGroupControls.GetComponentInChildren<Selectable>().Select();
                }
                else if (isLanguageDropdownOn) {
                    TurnOffLanguageDropdown();
                    languageDropdownButton.Select();
                }
                else if (isResolutionDropdownOn) {
                    TurnOffResolutionDropdown();
                    resolutionDropdownButton.Select();
                }
                else if (isSettingsSubmenuOn) {
                    // Escape from the settings or controls tab closes settings entirely. From
                    // credits it returns to the settings tab.
                    if (selectedSettingsButton == settingsButtonSettings) {
                        ToggleSettings(false);
                    }
                    else if (selectedSettingsButton == settingsButtonControls) {
                        ToggleSettings(false);
                    }
                    else if (selectedSettingsButton == settingsButtonCredits) {
                        SettingsButtonSettings();
                    }
                }
                else if (isSettingsOn) {
                    ToggleSettings(false);
                }
                else if (isChapterSelectionOn) {
                    ToggleChapterSelection(false);
                }
                else if (wasInMainMenu) {
                    PauseButtonExitToDesktop();
                }
                else {
                    TogglePause (!isPaused);
                }
            }
            else {
                if (turnOnCredits == 4) {
                    CreditsButtonBack();
                }
                else if (wasInMainMenu) {
                    PauseButtonExitToDesktop();
                }
                else {
                    // Closes every layer, then flips pause. Each TurnOff method only plays the
                    // cancel sound if its layer was open.
                    ToggleSettings(false);
                    ToggleChapterSelection(false);
                    InkedUIModals.inkedUIModals.ModalButtonNo();
                    TurnOffControlsDropdown();
                    TurnOffLanguageDropdown();
                    TurnOffResolutionDropdown();
                    TurnOffSettingsSubmenu();
                    TogglePause (!isPaused);
                }
            }
        }

        // cancel pressed
        if (InkedInput.UICancelButtonDown() && !MenuSwitchInProgress()) {
            // Cancel follows the same priority as the keyboard pause branch, except that an open
            // settings tab goes back to the tab buttons instead of closing settings, and when
            // nothing else is open it only unpauses.
            if (turnOnCredits == 4) {
                CreditsButtonBack();
            }
            else if (InkedUIModals.IsModalActive()) {
                InkedUIModals.inkedUIModals.ModalButtonNo();
            }
            else if (isControlsDropdownOn) {
                TurnOffControlsDropdown();
                settingsGroupControls.GetComponentInChildren<Selectable>().Select();
            }
            else if (isLanguageDropdownOn) {
                TurnOffLanguageDropdown();
                languageDropdownButton.Select();
            }
            else if (isResolutionDropdownOn) {
                TurnOffResolutionDropdown();
                resolutionDropdownButton.Select();
            }
            else if (isSettingsSubmenuOn) {
                TurnOffSettingsSubmenu();
            }
            else if (isSettingsOn) {
                ToggleSettings(false);
            }
            else if (isChapterSelectionOn) {
                ToggleChapterSelection(false);
            }
            else if (wasInMainMenu) {
                PauseButtonExitToDesktop();
            }
            else if (IsPaused()) {
                TogglePause (false);
            }
        }

        // control hint for mouse after mouse input is cancelled
        if (isPaused && InkedInput.UIButtonDown()) {
            // Any UI navigation press hides the cursor and stops the mouse from hitting the menu.
            // If nothing is selected, focus goes to the first Selectable of the innermost open
            // layer, in the same priority order used for pause and cancel.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            Cursor.visible = false;

            if (EventSystem.current.currentSelectedGameObject == null) {
                if (InkedUIModals.IsModalActive()) {
                    EventSystem.current.SetSelectedGameObject(InkedUIModals.inkedUIModals.GetComponentInChildren<Selectable>().gameObject);
                }
                else if (isControlsDropdownOn) {
                    EventSystem.current.SetSelectedGameObject(controlsDropdownGroup.GetComponentInChildren<Selectable>().gameObject);
                }
                else if (isLanguageDropdownOn) {
                    EventSystem.current.SetSelectedGameObject(languageDropdownGroup.GetComponentInChildren<Selectable>().gameObject);
                }
                else if (isResolutionDropdownOn) {
	                EventSystem.current.SetSelectedGameObject(resolutionButtonText[0].transform.parent.gameObject);
                }
                else if (isSettingsSubmenuOn) {
                    if (selectedSettingsButton == settingsButtonSettings) {
                        EventSystem.current.SetSelectedGameObject(settingsGroupSettings.GetComponentInChildren<Selectable>().gameObject);
                    }
                    else if (selectedSettingsButton == settingsButtonControls) {
                        EventSystem.current.SetSelectedGameObject(settingsGroupControls.GetComponentInChildren<Selectable>().gameObject);
                    }
                    else if (selectedSettingsButton == settingsButtonCredits) {
                        EventSystem.current.SetSelectedGameObject(settingsGroupCredits.GetComponentInChildren<Selectable>().gameObject);
                    }
                }
                else if (isSettingsOn) {
                    EventSystem.current.SetSelectedGameObject(settingsGroup.GetComponentInChildren<Selectable>().gameObject);
                }
                else if (isChapterSelectionOn) {
                    EventSystem.current.SetSelectedGameObject(chapterSelectionGroup.GetComponentInChildren<Selectable>().gameObject);
                }
                else if (IsPaused()) {
                    // Continue is hidden during new-game and credits states, so focus falls back
                    // to New Game.
                    if (continueButton.gameObject.activeInHierarchy) {
                        EventSystem.current.SetSelectedGameObject(continueButton.gameObject);
                    }
                    else {
                        EventSystem.current.SetSelectedGameObject(newGameButton.gameObject);
                    }
                }
            }
        }

        // control hint for mouse after mouse input is stopped
        Vector2 mousePosition = Input.mousePosition;
        // A mouse move of more than 5 pixels (with the wheel idle) brings back the cursor and
        // raycasts. The position is only updated on such a move, so small drifts add up until they
        // pass the threshold.
        if (Vector2.Distance(mousePosition, lastMousePosition) > 5.0f && !InkedInput.WheelActive()) {
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            Cursor.visible = true;
            lastMousePosition = Input.mousePosition;
        }

        // control hint off if it was keyboard input
        if (!InkedInput.IsKeyboard()) {
            // Runs after the mouse check, so with a non-keyboard device the cursor stays hidden
            // even in a frame where the mouse moved.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            Cursor.visible = false;
        }
    }

	/// <summary>
	/// Also returns true during a menu switch, so for about half a second after unpausing, callers
	/// still see the game as paused.
	/// </summary>
	public static bool IsPaused () {
        return isPaused || MenuSwitchInProgress();
	}

	/// <summary>
	/// When not on the main menu, a request to pause is dropped while EyeBlink.EyesOpen() is false.
	/// Requests to unpause always pass this check.
	/// </summary>
	public void TogglePause (bool newIsPaused) {
        if (!isMainMenu && newIsPaused && !EyeBlink.EyesOpen()) {
            return;
        }

        if (isPaused && !newIsPaused) {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);
        }

        // stop menu music
        if (!newIsPaused && menuMusicEvent != null) {
            // Setting End to 1 is how this code ends the menu music; the instance is not stopped
            // here.
            menuMusicEvent.setParameterValue("End", 1);
        }
        // pause / unpause camera music
        if (newIsPaused) {
            CameraFollow.mainCamera.GetComponent<AudioSource>().Pause();
        }
        else {
            CameraFollow.mainCamera.GetComponent<AudioSource>().UnPause();
        }

        // update reload checkpoint button
        if (newIsPaused) {
            // CanRestartCheckpoint is read again below to pick the colours, so the button's
            // interactable state and its look match.
            reloadCheckpointButton.interactable = InkedUI.CanRestartCheckpoint();
            if (InkedUI.CanRestartCheckpoint()) {
                reloadCheckpointButton.GetComponent<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
                reloadCheckpointButton.GetComponent<UIButtonHover>().hoverColor = Color.white;
            }
            else {
                reloadCheckpointButton.GetComponent<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
                reloadCheckpointButton.GetComponent<UIButtonHover>().hoverColor = UIButtonHover.inkedBlueColorFade;
            }
        }

        // Locks switches for 2 × 0.2 + 0.1 = 0.5 s. The background and pauseGroup get their fifth
        // argument swapped between opening and closing, and this window spans two fade durations
        // plus a margin.
        lastPauseTime = Time.realtimeSinceStartup + 2 * fadeDuration + 0.1f;
        isPaused = newIsPaused;
        StartCoroutine(InkedUI.FadeCanvasGroup(backgroundMask, fadeDuration, isPaused, isPaused?1f:0f, isPaused?0f:fadeDuration, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(pauseGroup, fadeDuration, isPaused, isPaused?1f:0f, isPaused?fadeDuration:0f, InkedUI.FirstSelectableAction.SELECT));

        if (isPaused) {
            Time.timeScale = 0;

            // pause FMOD buses
            foreach (var busPath in menuBuses) {
                // Pauses each bus listed in menuBuses. Audio outside those buses keeps playing, as
                // does the menu music if its bus is not listed.
                FMODUnity.RuntimeManager.GetBus(busPath).setPaused (true);
            }

            // The count comes from RememberGameState.CollectedPenhens, and the total of 20 is
            // fixed in this text.
            pauseGroup.transform.Find("BirdsText").GetComponent<Text>().text = RememberGameState.CollectedPenhens().ToString() + "/20";
        
            // During credits (turnOnCredits other than 0) New Game replaces Continue. Reload,
            // Chapter Selection and Exit are shown on every pause, and Start may hide them again
            // afterwards.
            if (turnOnCredits == 0) {
                newGameButton.gameObject.SetActive(false);
                continueButton.gameObject.SetActive(true);
            }
            else {
                newGameButton.gameObject.SetActive(true);
                continueButton.gameObject.SetActive(false);
            }
            reloadCheckpointButton.gameObject.SetActive(true);
            chapterSelectionButton.gameObject.SetActive(true);
            exitButton.gameObject.SetActive(true);
        }
        else {
            Time.timeScale = 1;

            // play FMOD buses
            foreach (var busPath in menuBuses) {
                FMODUnity.RuntimeManager.GetBus(busPath).setPaused (false);
            }

            // this is game continue from main menu - TogglePause (false)
            if (wasInMainMenu) {
                // The first unpause after a main-menu start gives control and drawing back, which
                // Start took away, and clears wasInMainMenu.
                Samuel.samuelController.CanControl (true);
                Samuel.samuelController.CanDraw (true);
                wasInMainMenu = false;
            }
        }
	}

    /// <summary>
    /// Opening settings refreshes every widget from the live screen state and RememberGameSettings
    /// before it is shown. Closing it hides all tab panels, resets the tab buttons to their neutral
    /// look, returns focus to the pause menu and stops any credits scroll.
    /// </summary>
    public void ToggleSettings (bool newIsSettingsOn) {
        if (isSettingsOn && !newIsSettingsOn) {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);
        }

        lastPauseTime = Time.realtimeSinceStartup + 2 * fadeDuration + 0.1f;
        isSettingsOn = newIsSettingsOn;
        StartCoroutine(InkedUI.FadeCanvasGroup(backgroundFull, fadeDuration, isSettingsOn, isSettingsOn?1f:0f, isSettingsOn?0f:fadeDuration, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroup, fadeDuration, isSettingsOn, isSettingsOn?1f:0f, isSettingsOn?fadeDuration:0f, InkedUI.FirstSelectableAction.SELECT));

        if (isSettingsOn) {
            fullscreenToggle.isOn = Screen.fullScreen;
            brightnessSlider.value = RememberGameSettings.gameSettings.brightness;
            contrastSlider.value = RememberGameSettings.gameSettings.contrast;
            // The language rows start at child 1 of languageDropdownGroup, so language index 0
            // reads child 1, index 2 reads child 3, and so on.
            currentLanguageText.text = languageDropdownGroup.transform.GetChild(LocalizationManager.GetManager().currentLanguageIndex+1).GetComponentInChildren<Text>().text;
            currentResolutionText.text = Screen.width + "x" + Screen.height;
            subtitlesToggle.isOn = RememberGameSettings.gameSettings.useSubtitles;
            musicVolumeSlider.value = RememberGameSettings.gameSettings.musicVolume;
            sfxVolumeSlider.value = RememberGameSettings.gameSettings.sfxVolume;
            vibrationToggle.isOn = RememberGameSettings.gameSettings.useVibration;

            bool isKeyboard = InkedInput.IsKeyboard();
            bool isUsingClassicJoystickLayout = RememberGameSettings.gameSettings.useClassicJoystickLayout;
            bool isUsingClassicKeyboardLayout = RememberGameSettings.gameSettings.useClassicKeyboardLayout;
            if (isKeyboard) {
                // With keyboard input the settings tab opens by itself after one fade duration of
                // real time, so arrow keys land inside a panel straight away.
                StartCoroutine(SettingsButtonSettingsDelayed());
            }

            StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboard, 0f, false, isKeyboard && isUsingClassicKeyboardLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboardAlternate, 0f, false, isKeyboard && !isUsingClassicKeyboardLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickClassic, 0f, false, !isKeyboard && isUsingClassicJoystickLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickAlternate, 0f, false, !isKeyboard && !isUsingClassicJoystickLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            if (isKeyboard) {
                if (isUsingClassicKeyboardLayout) {
                    currentLayoutText.text = controlsKeyboardButton.GetComponentInChildren<Text>().text;
                }
                else {
                    currentLayoutText.text = controlsKeyboardAlternateButton.GetComponentInChildren<Text>().text;
                }
            }
            else {
                if (isUsingClassicJoystickLayout) {
                    currentLayoutText.text = controlsJoystickClassicButton.GetComponentInChildren<Text>().text;
                }
                else {
                    currentLayoutText.text = controlsJoystickAlternateButton.GetComponentInChildren<Text>().text;
                }
            }

            // SteamWorks has it's own language support
            if (SteamManager.Initialized) {
                // Hides the language row, moves its parent to (0, 40) and links the sfx slider and
                // the vibration toggle to each other, so pad navigation skips the hidden row in
                // both directions.
                languageDropdownButton.gameObject.SetActive(false);
                languageDropdownButton.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 40f);
                Navigation navigationSfxSlider = sfxVolumeSlider.navigation;
                navigationSfxSlider.selectOnDown = vibrationToggle;
                sfxVolumeSlider.navigation = navigationSfxSlider;
                Navigation navigationVibrationToggle = vibrationToggle.navigation;
                navigationVibrationToggle.selectOnUp = sfxVolumeSlider;
                vibrationToggle.navigation = navigationVibrationToggle;
	            if (languageDropdownButton.transform.parent.Find("text") != null) {
		            languageDropdownButton.transform.parent.Find("text").gameObject.SetActive(false);
	            }
	            if (languageDropdownButton.transform.parent.Find("separatorVertical") != null) {
		            languageDropdownButton.transform.parent.Find("separatorVertical").gameObject.SetActive(false);
	            }
            }
        }
        else {
            // The settings overlay and all three tab panels are hidden instantly, with duration 0,
            // so they are gone before settingsGroup fades out.
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, 0f, true, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            isSettingsSubmenuOn = false;

            settingsButtonSettings.image.sprite = settingsButtonActiveSprite;
            settingsButtonControls.image.sprite = settingsButtonActiveSprite;
            settingsButtonCredits.image.sprite = settingsButtonActiveSprite;
            settingsButtonBack.image.sprite = settingsButtonActiveSprite;
            settingsButtonSettings.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
            settingsButtonControls.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
            settingsButtonCredits.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
            settingsButtonBack.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
            settingsButtonSettings.GetComponent<UIButtonHover>().OnDeselect(null);
            settingsButtonControls.GetComponent<UIButtonHover>().OnDeselect(null);
            settingsButtonCredits.GetComponent<UIButtonHover>().OnDeselect(null);
            settingsButtonBack.GetComponent<UIButtonHover>().OnDeselect(null);
            if (selectedSettingsButton) {
                selectedSettingsButton.GetComponent<UIButtonHover>().OnDeselect(null);
            }
            selectedSettingsButton = null;

            // Focus goes to the first Selectable under pauseGroup, which depends on the order and
            // active state of its children.
            pauseGroup.GetComponentInChildren<Selectable>().Select();

            if (moveCreditsCoroutine != null) {
                StopCoroutine(moveCreditsCoroutine);
            }
        }
    }

    /// <summary>
    /// Uses WaitForSecondsRealtime because Time.timeScale is 0 while paused, which would stall a
    /// scaled wait.
    /// </summary>
    private IEnumerator SettingsButtonSettingsDelayed() {
        yield return new WaitForSecondsRealtime(fadeDuration);
        SettingsButtonSettings();
    }

    /// <summary>
    /// Leaves the settings layer open but clears the tab state and puts focus back on the Settings
    /// tab button. The cancel sound plays only if a tab was open.
    /// </summary>
    private void TurnOffSettingsSubmenu() {
        if (isSettingsSubmenuOn) {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);
        }

        isSettingsSubmenuOn = false;

        settingsButtonSettings.image.sprite = settingsButtonActiveSprite;
        settingsButtonControls.image.sprite = settingsButtonActiveSprite;
        settingsButtonCredits.image.sprite = settingsButtonActiveSprite;
        settingsButtonBack.image.sprite = settingsButtonActiveSprite;
        settingsButtonSettings.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
        settingsButtonControls.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
        settingsButtonCredits.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
        settingsButtonBack.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColor;
        settingsButtonSettings.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonControls.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonCredits.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonBack.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonSettings.Select();
    }

    /// <summary>
    /// Opening refreshes the bird marks and the chapter list from RememberGameState. Closing
    /// returns focus to the pause menu.
    /// </summary>
    public void ToggleChapterSelection (bool newIsChapterSelectionOn) {
        if (isChapterSelectionOn && !newIsChapterSelectionOn) {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);
        }

        lastPauseTime = Time.realtimeSinceStartup + 2 * fadeDuration + 0.1f;
        isChapterSelectionOn = newIsChapterSelectionOn;
        StartCoroutine(InkedUI.FadeCanvasGroup(backgroundFull, fadeDuration, isChapterSelectionOn, isChapterSelectionOn?1f:0f, isChapterSelectionOn?0f:fadeDuration, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(chapterSelectionGroup, fadeDuration, isChapterSelectionOn, isChapterSelectionOn?1f:0f, isChapterSelectionOn?fadeDuration:0f, InkedUI.FirstSelectableAction.SELECT));

        if (isChapterSelectionOn) {
            chapterSelectionGroup.transform.Find("BirdsText").GetComponent<Text>().text = RememberGameState.CollectedPenhens().ToString() + "/20";

            // show collected and missing birds
            for (int i = 0; i < birdsParent.childCount; i++) {
                // A bird's missing mark (child 1) shows only when it is uncollected and
                // lastVisitedCherry is the last chapter. For example, with 6 chapters the marks
                // appear only once lastVisitedCherry is 5. penhenCollected needs an entry for each
                // child of birdsParent.
                birdsParent.GetChild(i).GetChild(0).gameObject.SetActive(RememberGameState.gameState.penhenCollected[i]);
                birdsParent.GetChild(i).GetChild(1).gameObject.SetActive(!RememberGameState.gameState.penhenCollected[i] && RememberGameState.gameState.lastVisitedCherry == chaptersEnabledParent.childCount - 1);
            }

            // show enabled and disabled cherries
            for (int i = 0; i < chaptersEnabledParent.childCount; i++) {
                // Chapters up to and including lastVisitedCherry get their enabled look and
                // button. For example, with a value of 2, chapters 0 to 2 are enabled and every
                // later one shows only its disabled look.
                chaptersEnabledParent.GetChild(i).gameObject.SetActive(i <= RememberGameState.gameState.lastVisitedCherry);
                chaptersDisabledParent.GetChild(i).gameObject.SetActive(i > RememberGameState.gameState.lastVisitedCherry);
                chaptersButtonsParent.GetChild(i).gameObject.SetActive(i <= RememberGameState.gameState.lastVisitedCherry);
            }
        }
        else {
            pauseGroup.GetComponentInChildren<Selectable>().Select();
        }
    }

    /// <summary>
    /// Compares real time with the deadline set by the last open or close, so it works while the
    /// game's time is frozen.
    /// </summary>
    public static bool MenuSwitchInProgress () {
        return Time.realtimeSinceStartup < lastPauseTime;
    }

    public void PauseButtonContinue () {
        if (!MenuSwitchInProgress()) {
            TogglePause(false);
        }
    }

    /// <summary>
    /// Without a save, or after credits, New Game just unpauses. Otherwise the NEW_GAME modal asks
    /// first. This handler has no switch lock.
    /// </summary>
    public void PauseButtonNewGame () {
        // no save
        if (wasNewGame) {
            TogglePause(false);
        }
        else {
            InkedUIModals.ShowModal(InkedUIModals.ModalType.NEW_GAME); 
        }
    }

    /// <summary>
    /// Unpauses first, then loads the local save and runs the checkpoint reload, so the reload
    /// takes place with time running again.
    /// </summary>
    public void PauseButtonReloadCheckpoint () {
        if (!MenuSwitchInProgress()) {
            TogglePause(false);
            InkedSaveLoad.LoadLocal();
            InkedSaveLoad.OnCheckpointReload();
        }
    }

    public void PauseButtonChapterSelection () {
        if (!MenuSwitchInProgress()) {
            ToggleChapterSelection(true);
        }
    }

    public void PauseButtonSettings () {
        if (!MenuSwitchInProgress()) {
            ToggleSettings(true);
        }
    }

    /// <summary>
    /// Chooses the EXIT modal while the exit-to-desktop button is active in the hierarchy, and the
    /// EXIT_TO_DESKTOP modal otherwise.
    /// </summary>
    public void PauseButtonExit () {
        if (exitToDesktopButton.gameObject.activeInHierarchy) {
            InkedUIModals.ShowModal(InkedUIModals.ModalType.EXIT);
        }
        else {
            InkedUIModals.ShowModal(InkedUIModals.ModalType.EXIT_TO_DESKTOP);
        }
    }

    public void PauseButtonExitToDesktop () {
        InkedUIModals.ShowModal(InkedUIModals.ModalType.EXIT_TO_DESKTOP);
    }

    /// <summary>
    /// Sets up one tab: it shows its panel with SELECT, hides the other two, gives the chosen tab
    /// button the inactive sprite and white colour and fades the rest, and records it in
    /// selectedSettingsButton. The controls and credits tab methods work the same way.
    /// </summary>
    public void SettingsButtonSettings () {
        isSettingsSubmenuOn = true;
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, fadeDuration, true, 1f, 0f, InkedUI.FirstSelectableAction.SELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, fadeDuration, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, fadeDuration, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));

        settingsButtonSettings.image.sprite = settingsButtonInactiveSprite;
        settingsButtonControls.image.sprite = settingsButtonActiveSprite;
        settingsButtonCredits.image.sprite = settingsButtonActiveSprite;
        settingsButtonBack.image.sprite = settingsButtonActiveSprite;
        settingsButtonSettings.GetComponentInChildren<UIButtonHover>().normalColor = Color.white;
        settingsButtonControls.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonCredits.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonBack.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        // Calling OnDeselect on every tab button after changing the colours makes each one redraw
        // in its new normal colour straight away.
        settingsButtonSettings.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonControls.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonCredits.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonBack.GetComponent<UIButtonHover>().OnDeselect(null);
        if (selectedSettingsButton) {
            selectedSettingsButton.GetComponent<UIButtonHover>().OnDeselect(null);
        }
        selectedSettingsButton = settingsButtonSettings;
    }

    public void SettingsButtonControls () {
        isSettingsSubmenuOn = true;
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, fadeDuration, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, fadeDuration, true, 1f, 0f, InkedUI.FirstSelectableAction.SELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, fadeDuration, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));

        settingsButtonSettings.image.sprite = settingsButtonActiveSprite;
        settingsButtonControls.image.sprite = settingsButtonInactiveSprite;
        settingsButtonCredits.image.sprite = settingsButtonActiveSprite;
        settingsButtonBack.image.sprite = settingsButtonActiveSprite;
        settingsButtonSettings.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonControls.GetComponentInChildren<UIButtonHover>().normalColor = Color.white;
        settingsButtonCredits.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonBack.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonSettings.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonControls.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonCredits.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonBack.GetComponent<UIButtonHover>().OnDeselect(null);
        if (selectedSettingsButton) {
            selectedSettingsButton.GetComponent<UIButtonHover>().OnDeselect(null);
        }
        selectedSettingsButton = settingsButtonControls;
    }

    /// <summary>
    /// The credits tab also restarts the scroll from the top. Any earlier scroll coroutine is
    /// stopped first, so two scrolls never move creditsParent at once.
    /// </summary>
    public void SettingsButtonCredits () {
        isSettingsSubmenuOn = true;
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, fadeDuration, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, fadeDuration, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, fadeDuration, true, 1f, 0f, InkedUI.FirstSelectableAction.SELECT));

        settingsButtonSettings.image.sprite = settingsButtonActiveSprite;
        settingsButtonControls.image.sprite = settingsButtonActiveSprite;
        settingsButtonCredits.image.sprite = settingsButtonInactiveSprite;
        settingsButtonBack.image.sprite = settingsButtonActiveSprite;
        settingsButtonSettings.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonControls.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonCredits.GetComponentInChildren<UIButtonHover>().normalColor = Color.white;
        settingsButtonBack.GetComponentInChildren<UIButtonHover>().normalColor = UIButtonHover.inkedBlueColorFade;
        settingsButtonSettings.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonControls.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonCredits.GetComponent<UIButtonHover>().OnDeselect(null);
        settingsButtonBack.GetComponent<UIButtonHover>().OnDeselect(null);
        if (selectedSettingsButton) {
            selectedSettingsButton.GetComponent<UIButtonHover>().OnDeselect(null);
        }
        selectedSettingsButton = settingsButtonCredits;
        if (moveCreditsCoroutine != null) {
            StopCoroutine(moveCreditsCoroutine);
        }
        moveCreditsCoroutine = StartCoroutine(MoveCredits());
    }

    public void SettingsButtonBack () {
        if (!MenuSwitchInProgress()) {
            ToggleSettings(false);
        }
    }

    /// <summary>
    /// Mouse-hover preview, used only for non-keyboard input. It swaps the visible panel instantly
    /// (duration 0) without changing isSettingsSubmenuOn or selectedSettingsButton.
    /// </summary>
    public void SettingsButtonSettingsHover () {
        if (!InkedInput.IsKeyboard()) {
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, 0f, true, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        }
    }

    public void SettingsButtonControlsHover () {
        if (!InkedInput.IsKeyboard()) {
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, 0f, true, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        }
    }

    /// <summary>
    /// Hovering Credits or Back hides all three panels. The credits panel appears only on click,
    /// which also starts the scroll.
    /// </summary>
    public void SettingsButtonCreditsHover () {
        if (!InkedInput.IsKeyboard()) {
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        }
    }

    public void SettingsButtonBackHover () {
        if (!InkedInput.IsKeyboard()) {
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsOverlay, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupSettings, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupControls, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
            StartCoroutine(InkedUI.FadeCanvasGroup(settingsGroupCredits, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        }
    }

    public void SettingsVideoFullscreenToggle (bool newValue) {
        Screen.fullScreen = newValue;
    }

    /// <summary>
    /// Each slider change writes to RememberGameSettings and saves at once, so dragging a slider
    /// saves on every value change.
    /// </summary>
    public void SettingsVideoBrightnessSliderValueChange (float newValue) {
        RememberGameSettings.gameSettings.brightness = newValue;
        RememberGameSettings.SaveSettings();
    }

    public void SettingsVideoContrastSliderValueChange (float newValue) {
        RememberGameSettings.gameSettings.contrast = newValue;
        RememberGameSettings.SaveSettings();
    }

    /// <summary>
    /// Shows the dropdown from the top of the list and focuses its first row, so a scroll position
    /// from earlier is not kept.
    /// </summary>
    public void SettingsVideoResolutionButton () {
        isResolutionDropdownOn = true;
        resolutionDropdownGroup.alpha = 1f;
        resolutionDropdownGroup.interactable = true;
        resolutionDropdownGroup.blocksRaycasts = true;
        topResolutionIndex = 0;
        RefreshResolutionDropdown();
	    resolutionButtonText[0].transform.parent.GetComponent<Button>().Select();
    }

    /// <summary>
    /// newResolutionIndex is the row within the window. For example, with topResolutionIndex 3, row
    /// 1 applies Screen.resolutions[4]. A row past the end of the list is ignored.
    /// </summary>
    public void SettingsVideoResolutionDropdownButton (int newResolutionIndex) {
        if (topResolutionIndex + newResolutionIndex >= Screen.resolutions.Length) {
            return;
        }
        // The previous size is stored before SetResolution changes Screen.width and Screen.height.
        lastResolutionWidth = Screen.width;
        lastResolutionHeight = Screen.height;
        Resolution newResolution = Screen.resolutions[topResolutionIndex+newResolutionIndex];
        Screen.SetResolution(newResolution.width, newResolution.height, Screen.fullScreen);
        TurnOffResolutionDropdown();
        resolutionDropdownButton.Select();
        InkedUIModals.ShowModal(InkedUIModals.ModalType.RESOLUTION);
    }

    public void SettingsVideoResolutionArrowUp () {
        if (topResolutionIndex > 0) {
            topResolutionIndex--;
            RefreshResolutionDropdown();
        }
    }

    public void SettingsVideoResolutionArrowDown () {
        // The window can scroll down until its last row shows the last resolution. For example, 12
        // resolutions with 5 rows allow top indices from 0 to 7.
        if (topResolutionIndex < Screen.resolutions.Length - resolutionButtonText.Length) {
            topResolutionIndex++;
            RefreshResolutionDropdown();
        }
    }

    public void SettingsVideoResolutionArrowUpInvisible () {
        SettingsVideoResolutionArrowUp();
        StartCoroutine(SelectWithDelay(resolutionButtonText[0].transform.parent.GetComponent<Button>()));
    }

    /// <summary>
    /// After scrolling, focus goes to the last active row, looked for from the bottom down to row
    /// 1, so a short list does not select a hidden row.
    /// </summary>
    public void SettingsVideoResolutionArrowDownInvisible () {
        SettingsVideoResolutionArrowDown();
        for (int i=resolutionButtonText.Length-1; i>0; i--) {
            if (resolutionButtonText[i].gameObject.activeInHierarchy) {
                StartCoroutine(SelectWithDelay(resolutionButtonText[i].transform.parent.GetComponent<Button>()));
                break;
            }
        }
    }

    /// <summary>
    /// Waits one frame before selecting, so the button is chosen after the scroll has changed which
    /// rows are active.
    /// </summary>
    private IEnumerator SelectWithDelay(Button buttonToSelect) {
        yield return null;
        buttonToSelect.Select();
    }

    /// <summary>
    /// Fills each row with width x height from the current window and hides rows past the end of
    /// the list. The arrows then appear only where scrolling is possible. For example, 3
    /// resolutions with 5 rows hide rows 3 and 4 and both arrows.
    /// </summary>
    private void RefreshResolutionDropdown () {
        for (int i=0; i<resolutionButtonText.Length; i++) {
            if (topResolutionIndex + i < Screen.resolutions.Length) {
                resolutionButtonText[i].transform.parent.gameObject.SetActive(true);
                resolutionButtonText[i].text = Screen.resolutions[i+topResolutionIndex].width + "x" + Screen.resolutions[i+topResolutionIndex].height;
            }
            else {
                resolutionButtonText[i].transform.parent.gameObject.SetActive(false);
            }
        }
        if (topResolutionIndex == 0) {
            resolutionDropdownArrowUp.gameObject.SetActive(false);
            resolutionDropdownArrowUpInvisible.gameObject.SetActive(false);
        }
        else {
            resolutionDropdownArrowUp.gameObject.SetActive(true);
            resolutionDropdownArrowUpInvisible.gameObject.SetActive(true);
        }
        if (topResolutionIndex >= Screen.resolutions.Length - resolutionButtonText.Length) {
            resolutionDropdownArrowDown.gameObject.SetActive(false);
            resolutionDropdownArrowDownInvisible.gameObject.SetActive(false);
        }
        else {
            resolutionDropdownArrowDown.gameObject.SetActive(true);
            resolutionDropdownArrowDownInvisible.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Also rewrites the current-resolution label from the live screen size, so it shows whatever
    /// size is in effect once the dropdown is gone.
    /// </summary>
    private void TurnOffResolutionDropdown () {
        if (isResolutionDropdownOn) {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);
        }

        isResolutionDropdownOn = false;
        resolutionDropdownGroup.alpha = 0f;
        resolutionDropdownGroup.interactable = false;
        resolutionDropdownGroup.blocksRaycasts = false;
        currentResolutionText.text = Screen.width + "x" + Screen.height;
    }

    public void SettingsAudioSubtitlesButton (bool newValue) {
        RememberGameSettings.gameSettings.useSubtitles = newValue;
        RememberGameSettings.SaveSettings();
    }

    public void SettingsAudioMusicVolumeSliderValueChange (float newValue) {
        RememberGameSettings.gameSettings.musicVolume = newValue;
        RememberGameSettings.SaveSettings();
    }

    public void SettingsAudioSFXVolumeSliderValueChange (float newValue) {
        RememberGameSettings.gameSettings.sfxVolume = newValue;
        RememberGameSettings.SaveSettings();
    }

    /// <summary>
    /// Paired with SettingsAudioMusicVolumeHoverOff. The preview keeps playing until every hover-on
    /// has been matched by a hover-off.
    /// </summary>
    public void SettingsAudioMusicVolumeHoverOn () {
        musicCount++;
        musicEvent.setPaused (false);
    }

    public void SettingsAudioMusicVolumeHoverOff () {
        musicCount--;
        if (musicCount == 0) {
            musicEvent.setPaused (true);
        }
    }

    public void SettingsAudioSfxVolumeHoverOn () {
        sfxCount++;
        sfxEvent.setPaused (false);
    }

    /// <summary>
    /// For example, two hover-ons followed by one hover-off leave sfxCount at 1, so the preview
    /// keeps playing until the second hover-off.
    /// </summary>
    public void SettingsAudioSfxVolumeHoverOff () {
        sfxCount--;
        if (sfxCount == 0) {
            sfxEvent.setPaused (true);
        }
    }

    /// <summary>
    /// Focus goes to the row of the current language, again offset by one child.
    /// </summary>
    public void SettingsGameLanguageButton () {
        isLanguageDropdownOn = true;
        languageDropdownGroup.alpha = 1f;
        languageDropdownGroup.interactable = true;
        languageDropdownGroup.blocksRaycasts = true;
        languageDropdownGroup.transform.GetChild(LocalizationManager.GetManager().currentLanguageIndex+1).GetComponent<Button>().Select();
    }

    /// <summary>
    /// The language index is stored both in the LocalizationManager and in the saved settings. Then
    /// every loaded localized text and texture, and InkedUI, is refreshed, so labels change without
    /// reloading the scene.
    /// </summary>
    public void SettingsGameLanguageDropdownButton (int newLanguageIndex) {
        LocalizationManager.GetManager().currentLanguageIndex = newLanguageIndex;
        RememberGameSettings.gameSettings.currentLanguageIndex = newLanguageIndex;
        RememberGameSettings.SaveSettings();

        // update all texts and textures
        LocalizationTextObject[] textObject = FindObjectsOfType<LocalizationTextObject>();
        // Calls Start on each LocalizationTextObject again to apply the new language.
        foreach (var textItem in textObject) {
            textItem.Start();
        }
        LocalizationTextureObject[] textureObject = FindObjectsOfType<LocalizationTextureObject>();
        foreach (var textureItem in textureObject) {
            textureItem.OnLanguageChange();
        }
        InkedUI.OnLanguageChange();

        // turn off dropdown and go to selected button
        TurnOffLanguageDropdown();
        languageDropdownButton.Select();
    }

    private void TurnOffLanguageDropdown () {
        if (isLanguageDropdownOn) {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);
        }

        isLanguageDropdownOn = false;
        languageDropdownGroup.alpha = 0f;
        languageDropdownGroup.interactable = false;
        languageDropdownGroup.blocksRaycasts = false;
        // Besides the language label, this refreshes the controls panels and the layout label,
        // whose text is copied from layout buttons that may have just been translated.
        currentLanguageText.text = languageDropdownGroup.transform.GetChild(LocalizationManager.GetManager().currentLanguageIndex+1).GetComponentInChildren<Text>().text;

        bool isKeyboard = InkedInput.IsKeyboard();
        bool isUsingClassicJoystickLayout = RememberGameSettings.gameSettings.useClassicJoystickLayout;
        bool isUsingClassicKeyboardLayout = RememberGameSettings.gameSettings.useClassicKeyboardLayout;
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboard, 0f, false, isKeyboard && isUsingClassicKeyboardLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboardAlternate, 0f, false, isKeyboard && !isUsingClassicKeyboardLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickClassic, 0f, false, !isKeyboard && isUsingClassicJoystickLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickAlternate, 0f, false, !isKeyboard && !isUsingClassicJoystickLayout?1f:0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        if (isKeyboard) {
            if (isUsingClassicKeyboardLayout) {
                currentLayoutText.text = controlsKeyboardButton.GetComponentInChildren<Text>().text;
            }
            else {
                currentLayoutText.text = controlsKeyboardAlternateButton.GetComponentInChildren<Text>().text;
            }
        }
        else {
            if (isUsingClassicJoystickLayout) {
                currentLayoutText.text = controlsJoystickClassicButton.GetComponentInChildren<Text>().text;
            }
            else {
                currentLayoutText.text = controlsJoystickAlternateButton.GetComponentInChildren<Text>().text;
            }
        }
    }

    public void SettingsGameVibrationButton (bool newValue) {
        RememberGameSettings.gameSettings.useVibration = newValue;
        RememberGameSettings.SaveSettings();
    }

    /// <summary>
    /// Opens the layout dropdown and focuses the last chosen layout. Before any choice, it uses the
    /// layout saved for the current device type.
    /// </summary>
    public void ControlsLayoutButton () {
        isControlsDropdownOn = true;
        controlsDropdownGroup.alpha = 1;
        controlsDropdownGroup.interactable = true;
        controlsDropdownGroup.blocksRaycasts = true;
        if (selectedControlsLayoutButton == null) {
            if (InkedInput.IsKeyboard()) {
                if (RememberGameSettings.gameSettings.useClassicKeyboardLayout) {
                    controlsKeyboardButton.Select();
                    selectedControlsLayoutButton = controlsKeyboardButton;
                }
                else {
                    controlsKeyboardAlternateButton.Select();
                    selectedControlsLayoutButton = controlsKeyboardAlternateButton;
                }
            }
            else {
                if (RememberGameSettings.gameSettings.useClassicJoystickLayout) {
                    controlsJoystickClassicButton.Select();
                    selectedControlsLayoutButton = controlsJoystickClassicButton;
                }
                else {
                    controlsJoystickAlternateButton.Select();
                    selectedControlsLayoutButton = controlsJoystickAlternateButton;
                }
            }
        }
        else {
            selectedControlsLayoutButton.Select();
        }
    }

    /// <summary>
    /// Shows only the classic keyboard panel, closes the dropdown with the label taken from the
    /// chosen button, and saves the flag. The other three layout handlers follow the same steps.
    /// </summary>
    public void ControlsDropdownKeyboardButton () {
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboard, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboardAlternate, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickClassic, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickAlternate, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        selectedControlsLayoutButton = controlsKeyboardButton;
        TurnOffControlsDropdown();
        settingsGroupControls.GetComponentInChildren<Selectable>().Select();

        RememberGameSettings.gameSettings.useClassicKeyboardLayout = true;
        RememberGameSettings.SaveSettings();
    }

    public void ControlsDropdownKeyboardAltenateButton () {
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboard, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboardAlternate, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickClassic, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickAlternate, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        selectedControlsLayoutButton = controlsKeyboardAlternateButton;
        TurnOffControlsDropdown();
        settingsGroupControls.GetComponentInChildren<Selectable>().Select();

        RememberGameSettings.gameSettings.useClassicKeyboardLayout = false;
        RememberGameSettings.SaveSettings();
    }

    public void ControlsDropdownJoystickClassicButton () {
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboard, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboardAlternate, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickClassic, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickAlternate, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        selectedControlsLayoutButton = controlsJoystickClassicButton;
        TurnOffControlsDropdown();
        settingsGroupControls.GetComponentInChildren<Selectable>().Select();

        RememberGameSettings.gameSettings.useClassicJoystickLayout = true;
        RememberGameSettings.SaveSettings();
    }

    public void ControlsDropdownJoystickAlternateButton () {
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboard, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupKeyboardAlternate, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickClassic, 0f, false, 0f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        StartCoroutine(InkedUI.FadeCanvasGroup(controlsGroupJoystickAlternate, 0f, false, 1f, 0f, InkedUI.FirstSelectableAction.DESELECT));
        selectedControlsLayoutButton = controlsJoystickAlternateButton;
        TurnOffControlsDropdown();
        settingsGroupControls.GetComponentInChildren<Selectable>().Select();

        RememberGameSettings.gameSettings.useClassicJoystickLayout = false;
        RememberGameSettings.SaveSettings();
    }

    /// <summary>
    /// The layout label is updated only when a layout has been chosen and its button has a Text
    /// child. Otherwise the label stays as it was.
    /// </summary>
    private void TurnOffControlsDropdown () {
        if (isControlsDropdownOn) {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);
        }

        isControlsDropdownOn = false;
        controlsDropdownGroup.alpha = 0f;
        controlsDropdownGroup.interactable = false;
        controlsDropdownGroup.blocksRaycasts = false;
        if (selectedControlsLayoutButton != null) {
            if (selectedControlsLayoutButton.GetComponentInChildren<Text>()) {
                currentLayoutText.text = selectedControlsLayoutButton.GetComponentInChildren<Text>().text;
            }
        }
    }

    /// <summary>
    /// Saves the chosen scene and cherry id in the game state before loading the Loading scene.
    /// isChapterSelect lets the loading side tell this jump apart from a normal load.
    /// </summary>
    public void ChapterSelectionButtonCherry(int index) {
        RememberGameState.gameState.currentSceneName = chapterSelectCherry[index].cherryScene.ToString();
        RememberGameState.gameState.currentCherryId = chapterSelectCherry[index].cherryId;
        RememberGameState.SaveState();
        isChapterSelect = true;
        SceneManager.LoadScene("Loading");
    }

    public void ChapterSelectionButtonCherryHover (int index) {
        chapterSelectionScreenshot.sprite = chapterSelectionScreenshots[index];
    }

    public void ChapterSelectionButtonBack () {
        ToggleChapterSelection(false);
    }

    /// <summary>
    /// Used both to end a credits run and as Back inside the credits tab. With keyboard input, Back
    /// returns to the settings tab; with a pad it returns to the tab buttons.
    /// </summary>
    public void CreditsButtonBack () {
        FMODUnity.RuntimeManager.PlayOneShot(soundClipCancel, transform.position);

        // on finish, go back to game
        if (turnOnCredits == 4) {
            // Closes settings and pauses before turnOnCredits is reset. TogglePause therefore
            // still sees 4 and shows New Game instead of Continue.
            ToggleSettings(false);
            TogglePause(true);
            turnOnCredits = 0;
        }
        else if (InkedInput.IsKeyboard()) {
            SettingsButtonSettings();
        }
        else {
            TurnOffSettingsSubmenu();
        }
        if (moveCreditsCoroutine != null) {
            StopCoroutine(moveCreditsCoroutine);
        }

        if (soundEvent != null) {
            // Lets the credits music fade out before releasing it.
            soundEvent.stop (FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundEvent.release();
        }
    }

    /// <summary>
    /// Uses unscaledDeltaTime so the scroll moves while time is paused. At 34 units per second, the
    /// 6350-unit run lasts about 187 seconds, after which the credits close themselves.
    /// </summary>
    private IEnumerator MoveCredits () {
        creditsParent.anchoredPosition = Vector2.zero;
        while (creditsParent.anchoredPosition.y < 6350) {
            creditsParent.anchoredPosition += 34 * Vector2.up * Time.unscaledDeltaTime;
            yield return null;
        }
        CreditsButtonBack();
    }

    /// <summary>
    /// Stops at once and releases the credits music and the menu music. The preview instances are
    /// not handled here.
    /// </summary>
    void OnDestroy () {
        if (soundEvent != null) {
            soundEvent.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
        if (menuMusicEvent != null) {
            menuMusicEvent.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
            menuMusicEvent.release();
        }
    }
}
