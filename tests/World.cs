using UnityEngine;
using UnityEngine.UI;

namespace Inked.Tests
{
    // Builds the objects that every level scene holds, as the scene would, with their public
    // fields set as the inspector would: the managers, the HUD canvas, the main camera and Sam;
    // also the puzzle pieces and the input sequences that several test classes use.
    public static class World
    {
        /// <summary>
        /// The child sits at its parent's origin. Passing worldPositionStays false keeps the local
        /// zero position instead of the world one.
        /// </summary>
        public static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// The UI child is created with a RectTransform from the start, so no plain Transform has
        /// to be replaced.
        /// </summary>
        private static GameObject UIChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// A UI child holding count children named name0, name1 and so on, each with an Image. The
        /// parent is returned so callers can index the slots.
        /// </summary>
        private static Transform Slots(GameObject parent, string name, int count)
        {
            GameObject slots = UIChild(parent, name);
            for (int i = 0; i < count; i++)
            {
                UIChild(slots, name + i).AddComponent<Image>();
            }
            return slots.transform;
        }

        // A whole level: managers, HUD, camera and Sam standing on a floor at the origin.
        public static Samuel Level()
        {
            // The floor's top face is at y 0, so Sam starts with his feet half a unit above it
            // (see CharacterBody).
            Floor(Vector3.zero, new Vector3(100f, 1f, 100f));
            // Managers come first. Later builders reach for their statics
            // (ObjectsScript.objectsScript, InkedPrefabs.inkedPrefabs). Respawn, Apartment and the
            // effects also reach CameraFollow.mainCamera, which needs the camera Camera() builds.
            Managers();
            Hud();
            Camera();
            return Sam(new Vector3(0f, 0.5f, 0f));
        }

        public static GameObject Floor(Vector3 center, Vector3 size)
        {
            GameObject floor = new GameObject("Floor");
            floor.tag = "Floor";
            // The box is centred half its height below center, so its top face lies at center.y.
            // For example, size y 1 at the origin gives position y -0.5 and a top at 0.
            floor.transform.position = center - new Vector3(0f, size.y * 0.5f, 0f);
            floor.transform.localScale = size;
            floor.AddComponent<BoxCollider>();
            return floor;
        }

        // Loads a level scene built by Level() plus what `build` adds, as the scene file would.
        public static void LoadLevel(string sceneName, System.Action build)
        {
            // Only the named scene is built. The builder is set before LoadScene so the load
            // already sees it, and the Step lets the load finish.
            Engine.sceneBuilder = name =>
            {
                if (name == sceneName)
                {
                    Level();
                    build();
                }
            };
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
            Engine.Step();
        }

        // The managers: input, the save system with the game state and settings, the prefabs,
        // the fonts and the drawing of objects.
        public static GameObject Managers()
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<InkedInput>();
            InkedPrefabs prefabs = managers.AddComponent<InkedPrefabs>();
            prefabs.creationProjectilePrefab = Engine.Prefab("CreationProjectile");
            prefabs.creationProjectilePrefab.AddComponent<ObjectCreationProjectile>();
            prefabs.creationProjectilePrefab.AddComponent<ParticleSystem>();
            prefabs.splatterParticlePrefab = Engine.Prefab("SplatterParticle");
            prefabs.splatterParticlePrefab.AddComponent<ParticleSystem>();
            SplatterParticle splatter = prefabs.splatterParticlePrefab.AddComponent<SplatterParticle>();
            splatter.splatterPrefab = Engine.Prefab("SplatterDecal");
            // The decal renderer starts disabled.
            splatter.splatterPrefab.AddComponent<MeshRenderer>().enabled = false;
            splatter.splatterPrefab.AddComponent<SplatterDecal>();
            // Both splatter curves share one curve that falls from 1 to 0 over a second.
            splatter.decalColorOverLifetime = splatter.decalScaleOverLifetime = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            prefabs.inkChargePickupParticlePrefab = Engine.Prefab("InkChargePickupParticle");
            prefabs.inkChargePickupParticlePrefab.AddComponent<ParticleSystem>();
            prefabs.inkChargePickupLoopParticlePrefab = Engine.Prefab("InkChargePickupLoopParticle");
            prefabs.inkChargePickupLoopParticlePrefab.AddComponent<ParticleSystem>();
            prefabs.footstepSplatterPrefab = Engine.Prefab("FootstepSplatter");
            prefabs.interactIconPrefab = Engine.Prefab("InteractIcon");
            InteractIcon icon = prefabs.interactIconPrefab.AddComponent<InteractIcon>();
            icon.interactableIcon = Child(prefabs.interactIconPrefab, "Interactable");
            icon.notInteractableIcon = Child(prefabs.interactIconPrefab, "NotInteractable");
            prefabs.samuelPhysicsMaterial = new PhysicMaterial();
            prefabs.zerofrictionPhysicsMaterial = new PhysicMaterial();
            prefabs.maxfrictionPhysicsMaterial = new PhysicMaterial();
            managers.AddComponent<InkedFonts>();
            InkedCurves curves = managers.AddComponent<InkedCurves>();
            // Every public AnimationCurve field of InkedCurves gets a one-second linear curve.
            // Fields named fadeOut... fall from 1 to 0, and the rest rise from 0 to 1, so new
            // curve fields are covered without changes here.
            foreach (System.Reflection.FieldInfo curve in typeof(InkedCurves).GetFields())
            {
                if (curve.FieldType == typeof(AnimationCurve))
                {
                    bool fadeOut = curve.Name.StartsWith("fadeOut");
                    curve.SetValue(curves, new AnimationCurve(new Keyframe(0f, fadeOut ? 1f : 0f), new Keyframe(1f, fadeOut ? 0f : 1f)));
                }
            }
            // The two global remember components keep distinct ids, 1 and 2. Respawn gives
            // RememberSamuel 100.
            RememberGameState state = managers.AddComponent<RememberGameState>();
            state.isGlobal = true;
            state.id = 1;
            RememberGameSettings settings = managers.AddComponent<RememberGameSettings>();
            settings.isGlobal = true;
            settings.id = 2;
            managers.AddComponent<InkedSaveLoad>();
            // Nine entries, one for each wheel slot that Drawing() fills in Sketch.SketchType
            // order.
            managers.AddComponent<ObjectsScript>().instObjects = new GameObject[9];
            return managers;
        }

        // The HUD canvas, whose parts the game finds by name or child index.
        public static InkedUI Hud()
        {
            // The canvas stays inactive while its children are added, so InkedUI and the others
            // wake with the whole tree in place. The game looks parts up by name and child order,
            // so neither may change.
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.SetActive(false);
            foreach (string image in new[] { "savingIcon", "BrightnessWhite", "BrightnessBlack", "ContrastHigh", "ContrastLow",
                "SamHurt", "SamHurtSwamp", "CutsceneFade", "WhiteFade" })
            {
                UIChild(canvas, image).AddComponent<Image>();
            }
            // the overlays that a hurt fades out as a whole, and shows one of 12 by the heat or frost
            Slots(canvas, "SamHurtDesert", 12).gameObject.AddComponent<Image>();
            Slots(canvas, "SamHurtFrostland", 12).gameObject.AddComponent<Image>();
            Child(canvas, "white fade").AddComponent<MeshRenderer>();

            InkedUI ui = canvas.AddComponent<InkedUI>();
            ui.subtitleBackground = UIChild(canvas, "SubtitleBackground");
            UIChild(ui.subtitleBackground, "Subtitle").AddComponent<Text>();
            ui.secretBackground = UIChild(canvas, "SecretBackground");
            GameObject secret = UIChild(ui.secretBackground, "Secret");
            for (int i = 0; i < 4; i++)
            {
                UIChild(secret, "SecretText" + i).AddComponent<Text>();
            }

            // The eye lids are the Top and Bottom images, sized against the canvas.
            EyeBlink eyes = UIChild(canvas, "EyeBlink").AddComponent<EyeBlink>();
            eyes.top = (RectTransform)UIChild(eyes.gameObject, "Top").AddComponent<Image>().transform;
            eyes.bottom = (RectTransform)UIChild(eyes.gameObject, "Bottom").AddComponent<Image>().transform;
            eyes.canvas = (RectTransform)canvas.transform;
            eyes.startWithEyesOpen = true;

            GameObject charges = UIChild(canvas, "Charges");
            // Six charge images come first, then the current-object image. currentObjectSprites
            // has nine entries, one per wheel slot.
            for (int i = 0; i < 6; i++)
            {
                UIChild(charges, "Charge" + i).AddComponent<Image>();
            }
            UIChild(charges, "CurrentObject").AddComponent<Image>();
            charges.AddComponent<InkedUICharges>().currentObjectSprites = new Sprite[9];

            GameObject wheel = UIChild(canvas, "Wheel");
            InkedUIWheel inkedWheel = wheel.AddComponent<InkedUIWheel>();
            inkedWheel.wheelBase = UIChild(wheel, "WheelBase").AddComponent<Image>();
            // The wheel has six slots for unknown objects and nine each for inactive and active
            // ones, each in a normal set and a zoomed set.
            inkedWheel.unknownNormal = Slots(wheel, "UnknownNormal", 6);
            inkedWheel.unknownZoom = Slots(wheel, "UnknownZoom", 6);
            inkedWheel.inactiveNormal = Slots(wheel, "InactiveNormal", 9);
            inkedWheel.inactiveZoom = Slots(wheel, "InactiveZoom", 9);
            inkedWheel.activeNormal = Slots(wheel, "ActiveNormal", 9);
            inkedWheel.activeZoom = Slots(wheel, "ActiveZoom", 9);

            GameObject counter = UIChild(canvas, "SecretsCounter");
            InkedUISecretsCounter secretsCounter = counter.AddComponent<InkedUISecretsCounter>();
            secretsCounter.backgroundImage = counter.AddComponent<Image>();
            secretsCounter.countText = UIChild(counter, "Count").AddComponent<Text>();
            secretsCounter.birdsText = UIChild(counter, "Birds").AddComponent<Text>();
            secretsCounter.secretsText = UIChild(counter, "Secrets").AddComponent<Text>();
            secretsCounter.birdImage = UIChild(counter, "BirdImage").AddComponent<Image>();
            secretsCounter.secretsImage = UIChild(counter, "SecretsImage").AddComponent<Image>();
            canvas.SetActive(true);
            return ui;
        }

        // The pause menu canvas (InkedUIMenu) with its modals (InkedUIModals) and the EventSystem:
        // its panels hidden as the scene holds them, its buttons, toggles and sliders wired to the
        // menu's methods as the inspector wires them. The menu reaches for Sam, the camera and the
        // eyes, so it goes in a level (World.Level()).
        public static InkedUIMenu Menu()
        {
            // Without an EventSystem the buttons, toggles and sliders get no input.
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            GameObject canvas = new GameObject("Menu", typeof(RectTransform));
            // As in Hud(), the canvas stays inactive until everything below is built.
            canvas.SetActive(false);
            canvas.AddComponent<CanvasGroup>();
            InkedUIMenu menu = canvas.AddComponent<InkedUIMenu>();
            menu.backgroundMask = MenuGroup(canvas, "BackgroundMask");
            menu.backgroundFull = MenuGroup(canvas, "BackgroundFull");
            menu.settingsOverlay = MenuGroup(canvas, "SettingsOverlay");

            // Every group starts hidden (see MenuGroup).
            menu.pauseGroup = MenuGroup(canvas, "Pause");
            GameObject pause = menu.pauseGroup.gameObject;
            UIChild(pause, "BirdsText").AddComponent<Text>();
            menu.continueButton = MenuButton(pause, "Continue", menu.PauseButtonContinue);
            menu.newGameButton = MenuButton(pause, "New game", menu.PauseButtonNewGame);
            menu.reloadCheckpointButton = MenuButton(pause, "Reload checkpoint", menu.PauseButtonReloadCheckpoint);
            menu.chapterSelectionButton = MenuButton(pause, "Chapter selection", menu.PauseButtonChapterSelection);
            MenuButton(pause, "Settings", menu.PauseButtonSettings);
            menu.exitButton = MenuButton(pause, "Exit", menu.PauseButtonExit);
            menu.exitToDesktopButton = MenuButton(pause, "Exit to desktop", menu.PauseButtonExitToDesktop);

            menu.settingsGroup = MenuGroup(canvas, "Settings");
            GameObject settings = menu.settingsGroup.gameObject;
            menu.settingsButtonSettings = MenuButton(settings, "Settings", menu.SettingsButtonSettings);
            menu.settingsButtonControls = MenuButton(settings, "Controls", menu.SettingsButtonControls);
            menu.settingsButtonCredits = MenuButton(settings, "Credits", menu.SettingsButtonCredits);
            menu.settingsButtonBack = MenuButton(settings, "Back", menu.SettingsButtonBack);

            menu.settingsGroupSettings = MenuGroup(canvas, "SettingsSettings");
            GameObject video = menu.settingsGroupSettings.gameObject;
            menu.fullscreenToggle = MenuToggle(video, "Fullscreen", menu.SettingsVideoFullscreenToggle);
            menu.brightnessSlider = MenuSlider(video, "Brightness", menu.SettingsVideoBrightnessSliderValueChange);
            menu.contrastSlider = MenuSlider(video, "Contrast", menu.SettingsVideoContrastSliderValueChange);
            menu.resolutionDropdownButton = MenuButton(video, "Resolution", menu.SettingsVideoResolutionButton);
            // This is the label MenuButton puts under the button. Passing includeInactive true
            // finds it while the canvas is still inactive.
            menu.currentResolutionText = menu.resolutionDropdownButton.GetComponentInChildren<Text>(true);
            menu.resolutionDropdownGroup = MenuGroup(video, "ResolutionDropdown");
            GameObject resolutions = menu.resolutionDropdownGroup.gameObject;
            menu.resolutionDropdownArrowUp = MenuButton(resolutions, "Up", menu.SettingsVideoResolutionArrowUp);
            menu.resolutionDropdownArrowUpInvisible = MenuButton(resolutions, "UpInvisible", menu.SettingsVideoResolutionArrowUpInvisible);
            menu.resolutionButtonText = new Text[3];
            for (int i = 0; i < menu.resolutionButtonText.Length; i++)
            {
                // Each lambda captures its own copy of the index. Capturing i would give every
                // button the loop's final value.
                int index = i;
                menu.resolutionButtonText[i] = MenuButton(resolutions, "Resolution" + i, () => menu.SettingsVideoResolutionDropdownButton(index)).GetComponentInChildren<Text>(true);
            }
            menu.resolutionDropdownArrowDown = MenuButton(resolutions, "Down", menu.SettingsVideoResolutionArrowDown);
            menu.resolutionDropdownArrowDownInvisible = MenuButton(resolutions, "DownInvisible", menu.SettingsVideoResolutionArrowDownInvisible);
            menu.subtitlesToggle = MenuToggle(video, "Subtitles", menu.SettingsAudioSubtitlesButton);
            menu.musicVolumeSlider = MenuSlider(video, "Music", menu.SettingsAudioMusicVolumeSliderValueChange);
            menu.sfxVolumeSlider = MenuSlider(video, "Sfx", menu.SettingsAudioSFXVolumeSliderValueChange);
            GameObject language = UIChild(video, "Language");
            UIChild(language, "text").AddComponent<Text>().text = "Language";
            UIChild(language, "separatorVertical").AddComponent<Image>();
            menu.languageDropdownButton = MenuButton(language, "LanguageButton", menu.SettingsGameLanguageButton);
            menu.currentLanguageText = menu.languageDropdownButton.GetComponentInChildren<Text>(true);
            menu.languageDropdownGroup = MenuGroup(language, "LanguageDropdown");
            UIChild(menu.languageDropdownGroup.gameObject, "Background").AddComponent<Image>();
            // The dropdown index of a language is its place in this list.
            string[] languages = { "English", "Español", "Français", "Deutsch", "Italiano", "Português", "日本語", "中文", "Polski", "Русский" };
            for (int i = 0; i < languages.Length; i++)
            {
                int index = i;
                MenuButton(menu.languageDropdownGroup.gameObject, languages[i], () => menu.SettingsGameLanguageDropdownButton(index));
            }
            menu.vibrationToggle = MenuToggle(video, "Vibration", menu.SettingsGameVibrationButton);

            menu.settingsGroupControls = MenuGroup(canvas, "SettingsControls");
            GameObject controls = menu.settingsGroupControls.gameObject;
            menu.currentLayoutText = MenuButton(controls, "Layout", menu.ControlsLayoutButton).GetComponentInChildren<Text>(true);
            menu.controlsDropdownGroup = MenuGroup(controls, "LayoutDropdown");
            GameObject layouts = menu.controlsDropdownGroup.gameObject;
            menu.controlsKeyboardButton = MenuButton(layouts, "Keyboard", menu.ControlsDropdownKeyboardButton);
            menu.controlsKeyboardAlternateButton = MenuButton(layouts, "Keyboard alternate", menu.ControlsDropdownKeyboardAltenateButton);
            menu.controlsJoystickClassicButton = MenuButton(layouts, "Joystick classic", menu.ControlsDropdownJoystickClassicButton);
            menu.controlsJoystickAlternateButton = MenuButton(layouts, "Joystick alternate", menu.ControlsDropdownJoystickAlternateButton);
            menu.controlsGroupKeyboard = MenuGroup(controls, "KeyboardLayout");
            menu.controlsGroupKeyboardAlternate = MenuGroup(controls, "KeyboardAlternateLayout");
            menu.controlsGroupJoystickClassic = MenuGroup(controls, "JoystickClassicLayout");
            menu.controlsGroupJoystickAlternate = MenuGroup(controls, "JoystickAlternateLayout");

            menu.settingsGroupCredits = MenuGroup(canvas, "SettingsCredits");
            menu.creditsParent = (RectTransform)UIChild(menu.settingsGroupCredits.gameObject, "Credits").transform;
            MenuButton(menu.settingsGroupCredits.gameObject, "Back", menu.CreditsButtonBack);

            // one chapter a level, each starting at the cherry tree of the same number
            menu.chapterSelectionGroup = MenuGroup(canvas, "ChapterSelection");
            GameObject chapters = menu.chapterSelectionGroup.gameObject;
            UIChild(chapters, "BirdsText").AddComponent<Text>();
            MenuButton(chapters, "Back", menu.ChapterSelectionButtonBack);
            menu.chaptersEnabledParent = UIChild(chapters, "Enabled").transform;
            menu.chaptersDisabledParent = UIChild(chapters, "Disabled").transform;
            menu.chaptersButtonsParent = UIChild(chapters, "Buttons").transform;
            // One cherry for each InkedScene value below End, with cherryId i and scene i. The
            // enabled, disabled and button entries for a chapter are added in that same order.
            menu.chapterSelectCherry = new InkedUIMenu.CherryData[(int)LoadLevelInBackground.InkedScene.End];
            for (int i = 0; i < menu.chapterSelectCherry.Length; i++)
            {
                int index = i;
                menu.chapterSelectCherry[i] = new InkedUIMenu.CherryData { cherryId = i, cherryScene = (LoadLevelInBackground.InkedScene)i };
                UIChild(menu.chaptersEnabledParent.gameObject, "Chapter" + i).AddComponent<Image>();
                UIChild(menu.chaptersDisabledParent.gameObject, "Chapter" + i).AddComponent<Image>();
                MenuButton(menu.chaptersButtonsParent.gameObject, "Chapter" + i, () => menu.ChapterSelectionButtonCherry(index));
            }
            menu.birdsParent = UIChild(chapters, "Birds").transform;
            // Twenty bird slots, each with a Collected and a Missing image.
            for (int i = 0; i < 20; i++)
            {
                GameObject bird = UIChild(menu.birdsParent.gameObject, "Bird" + i);
                UIChild(bird, "Collected").AddComponent<Image>();
                UIChild(bird, "Missing").AddComponent<Image>();
            }
            menu.chapterSelectionScreenshot = UIChild(chapters, "Screenshot").AddComponent<Image>();
            // One screenshot slot per chapter, left empty.
            menu.chapterSelectionScreenshots = new Sprite[menu.chapterSelectCherry.Length];

            CanvasGroup modalGroup = MenuGroup(canvas, "Modals");
            GameObject modal = modalGroup.gameObject;
            InkedUIModals modals = modal.AddComponent<InkedUIModals>();
            modals.newGameText = UIChild(modal, "NewGameText");
            modals.exitText = UIChild(modal, "ExitText");
            modals.exitToDesktopText = UIChild(modal, "ExitToDesktopText");
            modals.resolutionText = UIChild(modal, "ResolutionText");
            modals.resolutionCounter = UIChild(modal, "ResolutionCounter");
            modals.counterTextPrefix = UIChild(modals.resolutionCounter, "Prefix").AddComponent<Text>();
            modals.counterTextPrefix.text = "Reverting in";
            modals.counterText = UIChild(modals.resolutionCounter, "Counter").AddComponent<Text>();
            MenuButton(modal, "No", modals.ModalButtonNo);
            MenuButton(modal, "Yes", modals.ModalButtonYes);
            // The modals get the very buttons and text the menu holds, not copies.
            modals.newGameButton = menu.newGameButton;
            modals.exitButton = menu.exitButton;
            modals.exitToDesktopButton = menu.exitToDesktopButton;
            modals.resolutionButton = menu.resolutionDropdownButton;
            modals.currentResolutionText = menu.currentResolutionText;

            canvas.SetActive(true);
            return menu;
        }

        /// <summary>
        /// A closed panel as the scene holds it: invisible, not interactable, and letting raycasts
        /// through.
        /// </summary>
        private static CanvasGroup MenuGroup(GameObject parent, string name)
        {
            CanvasGroup group = UIChild(parent, name).AddComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            return group;
        }

        /// <summary>
        /// A button with an image, a Text child showing its name and a hover effect. The click
        /// listener is added in code, where the inspector would wire it.
        /// </summary>
        private static Button MenuButton(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            GameObject go = UIChild(parent, name);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            UIChild(go, "Text").AddComponent<Text>().text = name;
            go.AddComponent<UIButtonHover>();
            button.onClick.AddListener(onClick);
            return button;
        }

        private static Toggle MenuToggle(GameObject parent, string name, UnityEngine.Events.UnityAction<bool> onValueChanged)
        {
            Toggle toggle = UIChild(parent, name).AddComponent<Toggle>();
            toggle.onValueChanged.AddListener(onValueChanged);
            return toggle;
        }

        private static Slider MenuSlider(GameObject parent, string name, UnityEngine.Events.UnityAction<float> onValueChanged)
        {
            Slider slider = UIChild(parent, name).AddComponent<Slider>();
            slider.onValueChanged.AddListener(onValueChanged);
            return slider;
        }

        // The main camera under its CameraFollow rig.
        public static CameraFollow Camera()
        {
            // The rig stays inactive while built, so CameraFollow wakes with the tagged child
            // camera and its curve set.
            GameObject rig = new GameObject("CameraRig");
            rig.SetActive(false);
            GameObject camera = Child(rig, "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            // The camera sits 10 up and 10 back, looking down at 45°.
            camera.transform.localPosition = new Vector3(0f, 10f, -10f);
            camera.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            CameraFollow follow = rig.AddComponent<CameraFollow>();
            // The follow speed rises from 0 to 1 over 3 along the curve's time axis.
            follow.followSpeedCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 1f));
            rig.SetActive(true);
            return follow;
        }

        // Sam: the Samuel character with his controller, body, hat, pen, shadow projector and
        // the texture morphing of his lines.
        public static Samuel Sam(Vector3 position)
        {
            GameObject sam = new GameObject("Samuel");
            // Sam stays inactive until every component below is set, so each one wakes with its
            // fields filled.
            sam.SetActive(false);
            sam.tag = "Player";
            // NameToLayer needs the "SamuelCollision" layer to be defined in the project.
            sam.layer = LayerMask.NameToLayer("SamuelCollision");
            sam.transform.position = position;
            CharacterBody(sam);
            sam.AddComponent<SamuelController>();
            sam.AddComponent<BlowableObject>();
            Child(sam, "Shadow").AddComponent<Projector>();
            Samuel samuel = sam.AddComponent<Samuel>();
            samuel.samHat = Child(sam, "Hat");
            samuel.samHat.AddComponent<MeshRenderer>();
            samuel.samPen = Child(sam, "Pen");
            samuel.samPen.AddComponent<MeshRenderer>();
            samuel.samRightHand = Child(sam, "RightHand");
            samuel.deathSplatterPrefab = Engine.Prefab("DeathSplatter");
            GameObject body = Child(sam, "Body");
            body.AddComponent<SkinnedMeshRenderer>();

            SamMorph morph = sam.AddComponent<SamMorph>();
            morph.samBody = body;
            morph.samHat = samuel.samHat;
            morph.samPen = samuel.samPen;
            // Every Texture[] field of SamMorph gets one 16 × 16 render texture, so none of these
            // arrays is null or empty.
            foreach (System.Reflection.FieldInfo textures in typeof(SamMorph).GetFields())
            {
                if (textures.FieldType == typeof(Texture[]))
                {
                    textures.SetValue(morph, new Texture[] { new RenderTexture(16, 16, 0) });
                }
            }
            sam.SetActive(true);
            return samuel;
        }

        // The drawing of objects (call after Level(), before the first frame): the DrawnObjects
        // parent, the charges the level starts with (ObjectsScript's fields, as the inspector
        // sets them) and, in ObjectsScript.instObjects, the sketch prefab of each wheel slot in
        // the Sketch.SketchType order (0 cube, 1 sphere, 2 plank, 3 ramp, 4 blower, 5 fire,
        // 6 turbine, 7 real fire, 8 real wind), each with the drawn object it makes.
        public static ObjectsScript Drawing(int blueCharges, int greenCharges = 0, int redCharges = 0)
        {
            // ObjectsScript.objectsScript comes from Managers(), so Level() must have run before
            // this.
            new GameObject("DrawnObjects").AddComponent<DrawnObjects>();
            ObjectsScript objects = ObjectsScript.objectsScript;
            // A colour is owned only with at least one charge, so Drawing(0) gives no drawable
            // colour.
            objects.haveBlueObjects = blueCharges > 0;
            objects.haveBlueCharges = blueCharges;
            objects.haveBlower = greenCharges > 0;
            objects.haveGreenCharges = greenCharges;
            objects.haveFire = redCharges > 0;
            objects.haveRedCharges = redCharges;

            GameObject forbiddenIcon = Engine.Prefab("ForbiddenIcon");
            Material forbiddenMaterial = forbiddenIcon.AddComponent<MeshRenderer>().material;
            forbiddenIcon.AddComponent<forbidden>().materials = new[] { forbiddenMaterial };
            GameObject joystickCursor = Engine.Prefab("JoystickCursor");
            // Tags follow the Sketch.SketchType order. The blower and the turbine share
            // GreenBlower, and the real fire and real wind stay Untagged.
            string[] tags = { "BlueCube", "BlueSphere", "BluePlank", "BlueRamp", "GreenBlower", "RedFire", "GreenBlower", "Untagged", "Untagged" };
            for (int i = 0; i < tags.Length; i++)
            {
                Sketch.SketchType type = (Sketch.SketchType)i;
                GameObject drawn = Engine.Prefab(type.ToString());
                drawn.tag = tags[i];
                drawn.AddComponent<MeshRenderer>();
                drawn.AddComponent<BoxCollider>();
                drawn.AddComponent<DrawnObject>().drawnObjectType = type;
                // Slots 0 to 3 (cube, sphere, plank, ramp) become blue objects with bodies.
                if (i < 4)
                {
                    drawn.AddComponent<Rigidbody>();
                    drawn.AddComponent<BlueObject>();
                }
                else if (type == Sketch.SketchType.Blower || type == Sketch.SketchType.Turbine)
                {
                    drawn.AddComponent<AudioSource>();
                    drawn.AddComponent<Blower>();
                }
                else if (type == Sketch.SketchType.Fire)
                {
                    // The drawn fire's collider is a trigger, and so is the real wind's below.
                    drawn.GetComponent<BoxCollider>().isTrigger = true;
                    drawn.AddComponent<Fire>();
                }
                else if (type == Sketch.SketchType.RealFire)
                {
                    DrawnRealFire realFire = drawn.AddComponent<DrawnRealFire>();
                    realFire.realFireParent = Child(drawn, "RealFire");
                    // The real fire's parent and its table start hidden.
                    realFire.realFireParent.SetActive(false);
                    realFire.table = Child(drawn, "Table").AddComponent<MeshRenderer>();
                    realFire.table.enabled = false;
                }
                else
                {
                    drawn.GetComponent<BoxCollider>().isTrigger = true;
                    drawn.AddComponent<DrawnRealWind>();
                }

                // The sketch prefab is named after the type plus "Sketch", for example
                // "BlowerSketch". Its overlap box is the OverlapBox child, and drawing it makes
                // the drawn prefab above.
                GameObject sketchObject = Engine.Prefab(type + "Sketch");
                GameObject overlapBox = Child(sketchObject, "OverlapBox");
                Child(sketchObject, "extender").AddComponent<MeshRenderer>();
                Child(sketchObject, "Particles").AddComponent<ParticleSystem>();
                Sketch sketch = sketchObject.AddComponent<Sketch>();
                sketch.sketchType = type;
                sketch.toInstantiate = drawn;
                sketch.allowRotation = true;
                sketch.overlapBoxTransforms = new[] { overlapBox.transform };
                sketch.forbiddenIcon = forbiddenIcon;
                sketch.joystickCursor = joystickCursor;
                // instObjects holds nine slots (see Managers()), one for each tag above.
                objects.instObjects[i] = sketchObject;
            }
            return objects;
        }

        // What Sam's death and redraw at the last checkpoint reach for: his RememberSamuel (the
        // respawn point, saved at each checkpoint), his wall effect, the Creator's arms that redraw
        // him and the camera blur.
        public static void Respawn(Samuel sam)
        {
            CreatorArms();
            // The wall effect is placed half a unit up and draws Sam's body renderer.
            BehindTheWallEffect wallEffect = sam.gameObject.AddComponent<BehindTheWallEffect>();
            wallEffect.positionOffsets = new[] { new Vector3(0f, 0.5f, 0f) };
            wallEffect.renderers = new Renderer[] { sam.GetComponentInChildren<SkinnedMeshRenderer>() };
            // Id 100 stays apart from the managers' ids 1 and 2.
            sam.gameObject.AddComponent<RememberSamuel>().id = 100;
            // Once the main camera has this DepthOfField, Apartment()'s effects loop skips it.
            CameraFollow.mainCamera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
        }

        // The Creator's arms over the paper world and in the real world (found by name).
        public static CreatorArms CreatorArms()
        {
            // The game finds the arms by these names. The real-world arms have no pen.
            GameObject arms = new GameObject("Creator Arms");
            arms.AddComponent<Animator>();
            CreatorArms creatorArms = arms.AddComponent<CreatorArms>();
            creatorArms.penTransform = Child(arms, "Pen").transform;
            creatorArms.rightHandTransform = Child(arms, "RightHand").transform;
            GameObject realArms = new GameObject("Creator Arms RealWorld");
            realArms.AddComponent<Animator>();
            CreatorArms realCreatorArms = realArms.AddComponent<CreatorArms>();
            realCreatorArms.isRealWorld = true;
            realCreatorArms.rightHandTransform = Child(realArms, "RightHand").transform;
            return creatorArms;
        }

        // The apartment of the real world: InkedRealworld with its cameras (the apartment's own,
        // off while in the paper world, and the paper world, table and corkboard views) and the
        // paper showing the paper world; both main cameras get the image effects the game sets.
        public static InkedRealworld Apartment()
        {
            GameObject apartment = new GameObject("Apartment");
            // Inactive while built, so InkedRealworld wakes with its cameras and paper set.
            apartment.SetActive(false);
            InkedRealworld realworld = apartment.AddComponent<InkedRealworld>();
            realworld.apartmentMainCamera = Child(apartment, "ApartmentMainCamera").AddComponent<UnityEngine.Camera>();
            realworld.apartmentMainCamera.enabled = false;
            realworld.apartmentMainCamera.gameObject.AddComponent<Animator>();
            // A camera that already has a DepthOfField, from Respawn() or HeatAndColdEffects(),
            // gets none of these four effects, so none is added a second time.
            foreach (GameObject camera in new[] { realworld.apartmentMainCamera.gameObject, CameraFollow.mainCamera.gameObject })
            {
                if (camera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>() == null)
                {
                    camera.AddComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur>();
                    camera.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
                    camera.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
                    camera.AddComponent<UnityStandardAssets.ImageEffects.Fisheye>();
                }
            }
            realworld.paperworldCamera = Child(apartment, "PaperworldCamera").AddComponent<UnityEngine.Camera>();
            realworld.paperworldCamera.transform.position = new Vector3(0f, 2f, -1f);
            realworld.tableCamera = Child(apartment, "TableCamera").AddComponent<UnityEngine.Camera>();
            realworld.tableCamera.transform.position = new Vector3(1f, 2f, -2f);
            realworld.corkboardCamera = Child(apartment, "CorkboardCamera").AddComponent<UnityEngine.Camera>();
            realworld.corkboardCamera.transform.position = new Vector3(-2f, 2f, 1f);
            realworld.corkboardCamera.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
            // Children 1 to 3 are the paperworld, table and corkboard cameras; child 0 is the
            // apartment camera. The Child calls above must keep this order.
            for (int i = 0; i < 3; i++)
            {
                apartment.transform.GetChild(i + 1).GetComponent<UnityEngine.Camera>().enabled = false;
            }
            // The paper is child 4, after the cameras.
            realworld.paperworldPaper = Child(apartment, "PaperworldPaper");
            realworld.paperworldPaper.AddComponent<MeshRenderer>();
            apartment.SetActive(true);
            return realworld;
        }

        // A lever that Sam pulls with Interact, switching the switchables given: a post with a
        // collider and a stick that turns to its final rotation.
        public static SwitchLever Lever(Vector3 position, params Switchable[] switchables)
        {
            GameObject lever = new GameObject("Lever");
            // Inactive until the stick, final rotation and switchables are set, so SwitchLever
            // wakes with them.
            lever.SetActive(false);
            lever.transform.position = position;
            lever.AddComponent<BoxCollider>();
            GameObject stick = Child(lever, "Stick");
            stick.AddComponent<BoxCollider>();
            SwitchLever switchLever = lever.AddComponent<SwitchLever>();
            switchLever.stick = stick.transform;
            switchLever.finalStickTran = Child(lever, "FinalStick").transform;
            // The stick's final rotation is 60° about z.
            switchLever.finalStickTran.localRotation = Quaternion.Euler(0f, 0f, 60f);
            switchLever.switchables = switchables;
            lever.SetActive(true);
            return switchLever;
        }

        // Presses an input action for one frame and lets it go (the release is seen in the next frame).
        public static void Tap(string action, Rewired.Joystick joystick = null)
        {
            Rewired.Player.Press(action, joystick);
            Engine.Step();
            Rewired.Player.Release(action, joystick);
        }

        // Presses a key for one frame and lets it go.
        public static void TapKey(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Step();
            Input.SetKey(key, false);
        }

        // Holds a move axis (e.g. "Move Vertical") at the value for the given time, then lets it go.
        public static void HoldAxis(string axis, float value, float seconds)
        {
            Rewired.Player.SetAxis(axis, value);
            Engine.Run(seconds);
            Rewired.Player.SetAxis(axis, 0f);
        }

        // Where the mouse moves on the drawing wheel to hover each slot (InkedInput.hoverIndex).
        private static readonly Vector2[] wheelDirections =
        {
            new Vector2(0f, 1f), new Vector2(1f, 0.3f), new Vector2(1f, -0.3f),
            new Vector2(0f, -1f), new Vector2(-1f, -0.3f), new Vector2(-1f, 0.3f)
        };

        // Points the mouse at a place in the world.
        public static void PointAt(Vector3 world)
        {
            Input.mousePosition = CameraFollow.mainCamera.WorldToScreenPoint(world);
        }

        // Holds the wheel open, moves the mouse to the slot and lets go, as a player picks an object;
        // a frame later the slot's sketch follows the mouse.
        public static void ChooseOnWheel(int slot)
        {
            // The mouse starts from the same screen point every time, and the slot is reached by a
            // fixed move away from it.
            Input.mousePosition = new Vector3(960f, 540f, 0f);
            Rewired.Player.Press("WheelOn");
            Engine.Step();
            // wheelDirections has six entries, so slot must be 0 to 5; slots 6 to 8 cannot be
            // chosen here. The move is 100 pixels toward the slot.
            Input.mousePosition += (Vector3)(100f * wheelDirections[slot]);
            // One frame with the mouse on the slot, before the wheel is let go.
            Engine.Step();
            Rewired.Player.Release("WheelOn");
            Engine.Step();
        }

        // Chooses the slot on the wheel, moves its sketch to the point and clicks Draw.
        public static void DrawAt(int slot, Vector3 world)
        {
            ChooseOnWheel(slot);
            DrawAt(world);
        }

        // Moves the sketch being placed to the point and clicks Draw.
        public static void DrawAt(Vector3 world)
        {
            PointAt(world);
            // 0.3 s lets the sketch follow the mouse to the point. The frame and half second after
            // Draw let the drawn object appear.
            Engine.Run(0.3f);
            Tap("Draw");
            Engine.Step();
            Engine.Run(0.5f);
        }

        // Whether Steam's user stats hold the achievement.
        public static bool Achieved(InkedAchievement achievement)
        {
            Steamworks.SteamUserStats.GetAchievement(achievement.ToString(), out bool achieved);
            return achieved;
        }

        // A level whose Sam can die and be redrawn at his last checkpoint.
        public static Samuel RespawnLevel()
        {
            Samuel sam = Level();
            // No charges at all; the drawing objects are there before Respawn() adds Sam's parts.
            Drawing(0);
            Respawn(sam);
            return sam;
        }

        // A checkpoint that Sam reaches within two units; it sets his respawn point.
        public static CheckPoint Checkpoint(Vector3 position, Vector3 respawnPosition)
        {
            CheckPoint checkpoint = new GameObject("CheckPoint").AddComponent<CheckPoint>();
            checkpoint.transform.position = position;
            checkpoint.respawnPosition = respawnPosition;
            checkpoint.distance = 2f;
            return checkpoint;
        }

        // A box in which Sam dies.
        public static KillArea KillArea(Vector3 position, Vector3 dimensions, SamuelDeathType type)
        {
            KillArea area = new GameObject("KillArea").AddComponent<KillArea>();
            area.transform.position = position;
            area.killAreaShape = KillAreaShape.Box;
            area.killDimensions = dimensions;
            area.killAreaType = type;
            return area;
        }

        // A door (a box with a kinematic body) that slides by finalPosition when switched, opening
        // and closing in a second.
        public static SwitchableDoor Door(Vector3 position, Vector3 finalPosition)
        {
            GameObject door = new GameObject("Door");
            door.transform.position = position;
            door.AddComponent<Rigidbody>().isKinematic = true;
            door.AddComponent<BoxCollider>();
            SwitchableDoor switchable = door.AddComponent<SwitchableDoor>();
            switchable.finalPosition = finalPosition;
            // Opening and closing each take one second.
            switchable.openDuration = 1f;
            switchable.closeDuration = 1f;
            return switchable;
        }

        // A bare SwitchableDoor: a kinematic body without a collider that moves by finalPosition when
        // switched, at the inspector's pace; the levels move papers and platforms with it too.
        public static SwitchableDoor SwitchableDoor(Vector3 position, Vector3 finalPosition)
        {
            GameObject door = new GameObject("Door");
            door.transform.position = position;
            door.AddComponent<Rigidbody>().isKinematic = true;
            // The open and close durations stay at the component's defaults.
            SwitchableDoor switchableDoor = door.AddComponent<SwitchableDoor>();
            switchableDoor.finalPosition = finalPosition;
            return switchableDoor;
        }

        // A floor area (2 x 2 x 2) that switches its switchables when Sam walks into it.
        public static SwitchAreatrigger AreaTrigger(Vector3 position, params Switchable[] switchables)
        {
            SwitchAreatrigger area = new GameObject("Area").AddComponent<SwitchAreatrigger>();
            area.transform.position = position;
            area.triggerDimensions = new Vector3(2f, 2f, 2f);
            area.switchables = switchables;
            return area;
        }

        // A loose box: a box collider and a body.
        public static Rigidbody Body(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            return go.AddComponent<Rigidbody>();
        }

        // A loose block (a box collider and a body) with the tag: a "Cube" that plates feel, a
        // "Sphere" ball, a blue drawing...
        public static GameObject Block(string tag, Vector3 position)
        {
            GameObject block = new GameObject(tag);
            // The name equals the tag. The tag must be defined in the project, or setting it
            // throws.
            block.tag = tag;
            block.transform.position = position;
            block.AddComponent<BoxCollider>();
            block.AddComponent<Rigidbody>();
            return block;
        }

        // The drawn green blower as its prefab is instantiated and the sketch turns it (0 blows
        // toward -z, 1 toward -x, 2 toward +z, 3 toward +x).
        public static Blower Blower(Vector3 position, int rotation)
        {
            GameObject go = new GameObject("Blower");
            go.tag = "GreenBlower";
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            go.AddComponent<AudioSource>();
            Child(go, "Mesh").AddComponent<MeshRenderer>();
            Blower blower = go.AddComponent<Blower>();
            // The rotation is set after AddComponent, as the sketch turns a drawn blower.
            blower.setBlowerRotation(rotation);
            return blower;
        }

        // A burner whose flames (its particle system, playing) reach 5 ahead of it along +z.
        public static Burner Burner(Vector3 position, bool killSam)
        {
            GameObject burner = new GameObject("Burner");
            burner.transform.position = position;
            ParticleSystem flames = burner.AddComponent<ParticleSystem>();
            // Speed 5 × lifetime 1 s gives the 5-unit reach.
            flames.startSpeed = 5f;
            flames.startLifetime = 1f;
            Burner burning = burner.AddComponent<Burner>();
            burning.killSam = killSam;
            return burning;
        }

        // The drawn red fire as its prefab is instantiated: tagged RedFire, with a trigger.
        public static Fire DrawnFire(Vector3 position)
        {
            GameObject fire = new GameObject("Fire");
            fire.tag = "RedFire";
            fire.transform.position = position;
            fire.AddComponent<BoxCollider>().isTrigger = true;
            return fire.AddComponent<Fire>();
        }

        // A fire burning on the ground (it does not fall) that lights what comes near.
        public static FireBurning Campfire(Vector3 position)
        {
            GameObject fire = new GameObject("Campfire");
            fire.transform.position = position;
            fire.AddComponent<BoxCollider>().isTrigger = true;
            FireBurning burning = fire.AddComponent<FireBurning>();
            burning.fallDown = false;
            burning.canBurn = true;
            return burning;
        }

        // The desert fire that a burnable object spreads over its fire positions.
        public static void DesertFirePrefab()
        {
            GameObject prefab = Engine.Prefab("DesertFire");
            prefab.AddComponent<FireBurning>();
            // This registers through InkedPrefabs.inkedPrefabs, so Managers() must have run.
            InkedPrefabs.inkedPrefabs.desertFirePrefab = prefab;
        }

        // A box that burns, with fire positions along its length (x).
        public static BurnableObject Burnable(Vector3 position, int firePositions)
        {
            GameObject box = new GameObject("Burnable");
            // Inactive until the fire positions and burn area are set, so BurnableObject wakes
            // with them.
            box.SetActive(false);
            box.transform.position = position;
            box.AddComponent<BoxCollider>();
            GameObject positions = Child(box, "FirePositions");
            for (int i = 0; i < firePositions; i++)
            {
                // Fire positions are one unit apart and centred on the box. For example, 3
                // positions give x -1, 0 and 1, and a burn area 4 wide.
                Child(positions, "FirePosition" + i).transform.localPosition = new Vector3(i - (firePositions - 1) * 0.5f, 0f, 0f);
            }
            BurnableObject burnable = box.AddComponent<BurnableObject>();
            burnable.burnAreaDimensions = new Vector3(firePositions + 1f, 2f, 2f);
            burnable.objectHeightOffset = 0f;
            box.SetActive(true);
            return burnable;
        }

        // A coal chunk that a fire lights, and the fire it then burns with.
        public static CoalChunk CoalChunk(Vector3 position)
        {
            GameObject coal = new GameObject("CoalChunk");
            // Inactive until the fire prefab is set.
            coal.SetActive(false);
            coal.transform.position = position;
            coal.AddComponent<BoxCollider>();
            CoalChunk chunk = coal.AddComponent<CoalChunk>();
            chunk.fireToInstantate = Engine.Prefab("CoalFire");
            chunk.fireToInstantate.AddComponent<FireBurning>();
            coal.SetActive(true);
            return chunk;
        }

        // The desert valley with its entrance at z 10, its exit at z 30 and water at the origin and
        // at z 20, six seconds of heat from one to the next (one when walking away from it); the
        // heat shows in the camera's effects.
        public static DeathValley DeathValley()
        {
            // The effects go on the main camera, so Camera() must have run.
            HeatAndColdEffects();
            GameObject go = new GameObject("DeathValley");
            // Inactive until all the locations are set, so DeathValley wakes with them.
            go.SetActive(false);
            DeathValley valley = go.AddComponent<DeathValley>();
            // One linear curve is shared by all four effects.
            AnimationCurve linear = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            valley.chromaticAbberationCurve = linear;
            valley.depthOfFieldCurve = linear;
            valley.fisheyeCurveX = linear;
            valley.fisheyeCurveY = linear;
            valley.enterLocations = new[] { new DeathValley.DeathValeyEnter { enterPosition = new Vector3(0f, 0f, 10f), dimensions = new Vector3(4f, 4f, 4f) } };
            // A second exit at z -30 lies beyond the water at the origin.
            valley.exitLocations = new[]
            {
                new DeathValley.DeathValeyExit { exitPosition = new Vector3(0f, 0f, 30f), dimensions = new Vector3(4f, 4f, 4f) },
                new DeathValley.DeathValeyExit { exitPosition = new Vector3(0f, 0f, -30f), dimensions = new Vector3(4f, 4f, 4f) },
            };
            // Each water spot gives 6 seconds and a safe radius of 2.
            valley.waterLocations = new[]
            {
                new DeathValley.WaterLocation { waterPosition = Vector3.zero, secondsToDeath = 6, safeZoneRadius = 2f },
                new DeathValley.WaterLocation { waterPosition = new Vector3(0f, 0f, 20f), secondsToDeath = 6, safeZoneRadius = 2f },
            };
            go.SetActive(true);
            return valley;
        }

        // The image effects of the main camera that the desert's heat and the frostland's cold drive.
        public static void HeatAndColdEffects()
        {
            GameObject camera = CameraFollow.mainCamera.gameObject;
            camera.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
            camera.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
            camera.AddComponent<UnityStandardAssets.ImageEffects.Fisheye>();
        }

        // An ink bottle that the real wind knocks over: its bottle, its cap and the ink charge inside.
        public static InkBottle InkBottle(Vector3 position, int id)
        {
            GameObject bottleObject = new GameObject("InkBottle");
            bottleObject.transform.position = position;
            InkBottle bottle = bottleObject.AddComponent<InkBottle>();
            bottle.id = id;
            bottle.bottle = Child(bottleObject, "Bottle").transform;
            bottle.cap = Child(bottleObject, "Cap").transform;
            bottle.inkCharge = Child(bottleObject, "InkCharge");
            bottle.inkCharge.AddComponent<MeshRenderer>();
            return bottle;
        }

        // The swamp level: a level and the wave prefab that a moving boat leaves.
        public static Samuel Swamp()
        {
            Samuel sam = Level();
            GameObject wave = Engine.Prefab("SwampBoatWave");
            wave.AddComponent<MeshRenderer>();
            InkedPrefabs.inkedPrefabs.swampBoatWavePrefab = wave;
            return sam;
        }

        // A boat on the water (in Swamp()): its body (kept at the water's height, so without
        // gravity), its trigger hull and the spot where Sam sits (with the paddles of the rowboat,
        // the cage colliders of the motorboat).
        public static T Boat<T>(Vector3 position) where T : SwampBoatBase
        {
            GameObject go = new GameObject(typeof(T).Name);
            // Inactive until the boat's type and parts are set.
            go.SetActive(false);
            go.transform.position = position;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            // Kinematic and without gravity, with a drag of 2.
            body.useGravity = false;
            body.drag = 2f;
            go.AddComponent<BoxCollider>().isTrigger = true;
            GameObject spot = Child(go, "PlayerSpot");
            // Sam's spot is 0.3 above the boat's origin.
            spot.transform.localPosition = new Vector3(0f, 0.3f, 0f);
            T boat = go.AddComponent<T>();
            boat.playerSpotTran = spot.transform;
            boat.boatSpeed = 4f;
            // The boat type comes from the component class; any other subclass keeps its default
            // swampBoatType.
            if (boat is SwampBoatRowboat rowboat)
            {
                boat.swampBoatType = SwampBoatBase.SwampBoatType.Rowboat;
                rowboat.paddleL = Child(go, "PaddleL").transform;
                rowboat.paddleR = Child(go, "PaddleR").transform;
            }
            if (boat is SwampBoatMotorboat)
            {
                boat.swampBoatType = SwampBoatBase.SwampBoatType.Motorboat;
                GameObject cage = Child(go, "CageColliders");
                cage.AddComponent<BoxCollider>();
                // The cage colliders start inactive.
                cage.SetActive(false);
            }
            go.SetActive(true);
            return boat;
        }

        // A crocodile swimming in the water: a floating body.
        public static Crocodile Crocodile(Vector3 position)
        {
            GameObject go = new GameObject("Crocodile");
            go.transform.position = position;
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();
            go.AddComponent<FloatingObject>();
            Crocodile crocodile = go.AddComponent<Crocodile>();
            crocodile.dummy = Child(go, "Dummy").transform;
            return crocodile;
        }

        // A walking character (the buddy or Love) as its prefab holds it, standing on the floor.
        public static GameObject Walker<TController, TCharacter>(string name, Vector3 position)
            where TController : Component where TCharacter : Component
        {
            GameObject go = new GameObject(name);
            // Inactive until the body, the controller and the character are all added.
            go.SetActive(false);
            go.transform.position = position;
            CharacterBody(go);
            go.AddComponent<TController>();
            go.AddComponent<TCharacter>();
            go.SetActive(true);
            return go;
        }

        // The body of a walking character: a body, a capsule a unit high and an animator.
        private static void CharacterBody(GameObject character)
        {
            character.AddComponent<Rigidbody>();
            CapsuleCollider capsule = character.AddComponent<CapsuleCollider>();
            // With center 0.5 and height 1 the capsule spans 0 to 1 above the transform, so the
            // transform stands at the feet. The radius is 0.25.
            capsule.center = new Vector3(0f, 0.5f, 0f);
            capsule.height = 1f;
            capsule.radius = 0.25f;
            character.AddComponent<Animator>();
        }
    }
}
