/*
 * Tests the 2D corkboard chapter: the paper elevator, starting and leaving the corkboard section,
 * the steamboat paper and the ice fight with the Creator. Tests that need the chapter's scene load
 * it through LoadTwoDScene, whose callback builds each test's objects after the Creator's arms,
 * the apartment and the corkboard camera follow exist; the other tests build on a plain
 * World.Level. Objects whose fields must be set before their components start are created inactive
 * and activated only after wiring, since Unity runs Awake and OnEnable only on activation. Results
 * are read from global instances such as Samuel, CameraFollow.mainCamera,
 * CorkboardCameraFollow.corkboardCameraFollow and InkedRealworld, and from
 * SceneManager.loadedScenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Inked.Tests
{
    public class TwoDTests : GameTest
    {
        /// <summary>
        /// Used both to load the scene and to compare against the loaded scene list.
        /// </summary>
        private const string TwoDScene = "act2_11_creatorFight2_2dSection";

        // The 2D chapter's scene: a level with the Creator's arms, the apartment and the camera
        // that follows the corkboard papers; `build` adds the chapter's own objects.
        private static void LoadTwoDScene(System.Action build)
        {
            // build runs inside the load callback, after the arms, the apartment and the camera
            // follow exist, so the chapter's objects can refer to them.
            World.LoadLevel(TwoDScene, () =>
            {
                World.CreatorArms();
                World.Apartment();
                new GameObject("CorkboardCameraFollow").AddComponent<CorkboardCameraFollow>();
                build();
            });
        }

        // The corkboard section at (0, 0, 50) with one paper, its camera over Sam's start.
        private static TwoDSection Section()
        {
            GameObject section = new GameObject("TwoDSection");
            // Kept inactive until corkboardLocations is filled, so TwoDSection starts with its
            // paper and camera in place.
            section.SetActive(false);
            section.transform.position = new Vector3(0f, 0f, 50f);
            TwoDSection twoDSection = section.AddComponent<TwoDSection>();
            // Relative to the section at (0, 0, 50), this start is (2, 0, 50), the point Sam must
            // reach in the StartTwoD test.
            twoDSection.samStartPosition = new Vector3(2f, 0f, 0f);
            // Also relative to the section: this trigger lies at z 150, far from anywhere Sam
            // goes, so only a direct StartTwoD call starts the section unless a test moves the
            // trigger.
            twoDSection.triggerPosition = new Vector3(0f, 0f, 100f);
            twoDSection.triggerDimensions = new Vector3(2f, 2f, 2f);
            GameObject camera = World.Child(section, "PaperCamera");
            GameObject paper = new GameObject("Paper");
            paper.transform.position = new Vector3(-5f, 2f, 1f);
            twoDSection.corkboardLocations = new[]
            {
                new TwoDSection.CorkboardLocation
                {
                    camera = camera.AddComponent<Camera>(),
                    cameraRenderArea = new Vector3(20f, 10f, 20f),
                    cameraFollowArea = new Vector3(10f, 10f, 10f),
                    renderTexture = new RenderTexture(16, 16, 0),
                    paper = paper,
                },
            };
            section.SetActive(true);
            return twoDSection;
        }

        // Sam pulls the lever of the paper elevator: the elevator paper rolls, Sam is held still,
        // then he is moved up by the elevator's offset and the crocodile's door opens.
        [Fact]
        public void SwitchedElevatorMovesSamByItsOffset()
        {
            World.Level();
            // A floor at y 6 gives Sam ground at the height the elevator lifts him to.
            World.Floor(new Vector3(0f, 6f, 0f), new Vector3(10f, 1f, 10f));
            GameObject elevator = new GameObject("TwoDElevator");
            elevator.SetActive(false);
            TwoDElevator twoDElevator = elevator.AddComponent<TwoDElevator>();
            // The same (0, 6, 0) as the elevator paper's open offset, and the distance Sam must be
            // moved.
            twoDElevator.positionOffset = new Vector3(0f, 6f, 0f);
            twoDElevator.elevatorPaper = World.SwitchableDoor(new Vector3(0f, 0f, 5f), new Vector3(0f, 6f, 0f));
            twoDElevator.elevatorFinalPaper = World.Child(elevator, "FinalPaper");
            twoDElevator.crocDoor = World.SwitchableDoor(new Vector3(0f, 6f, 8f), new Vector3(0f, 3f, 0f));
            // A mask holding only the RealWorld layer; after the pull the background camera's
            // cullingMask must equal it.
            twoDElevator.elevatorBackgroundCameraLayerMask = new LayerMask { value = 1 << LayerMask.NameToLayer("RealWorld") };
            twoDElevator.elevatorBackgroundCamera = World.Child(elevator, "BackgroundCamera").AddComponent<Camera>();
            elevator.SetActive(true);
            World.Lever(new Vector3(1f, 0f, 0f), twoDElevator);
            Engine.Run(1f);
            Assert.False(twoDElevator.elevatorFinalPaper.activeSelf);

            World.Tap("Interact");
            // IsDone must turn true within five seconds of the pull.
            Assert.True(Engine.RunUntil(() => twoDElevator.IsDone(), 5f));
            Assert.Equal(1 << LayerMask.NameToLayer("RealWorld"), twoDElevator.elevatorBackgroundCamera.cullingMask);
            // 4.5 seconds later Sam is still held and the final paper is still hidden, so the move
            // has not happened yet.
            Engine.Run(4.5f);
            Vector3 start = Samuel.samuelTran.position;
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(twoDElevator.elevatorPaper.IsOpen());
            Assert.False(twoDElevator.elevatorFinalPaper.activeSelf);

            // Within one more second the final paper appears, and at that point Sam has been moved
            // by exactly the offset, within 0.01.
            Assert.True(Engine.RunUntil(() => twoDElevator.elevatorFinalPaper.activeSelf, 1f));
            Assert.True(Vector3.Distance(start + new Vector3(0f, 6f, 0f), Samuel.samuelTran.position) < 0.01f);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.True(twoDElevator.elevatorFinalPaper.activeSelf);
            Assert.False(twoDElevator.elevatorPaper.gameObject.activeSelf);
            Assert.True(twoDElevator.crocDoor.IsOpen());
            Assert.Empty(Engine.exceptions);
        }

        // Sam comes into the chapter at its skip point (2D mode at once), walks the corkboard to
        // its end: back to the paper world camera, 2D mode off, and the level exit armed.
        [Fact]
        public void TwoDEndLeavesTwoDModeAndArmsTheLevelExit()
        {
            // Filled in by the scene callback so the test can read the exit afterwards.
            LoadLevelInBackground exit = null;
            LoadTwoDScene(() =>
            {
                // Relative to the section at z 50, −40 puts the start trigger at z 10, where Sam
                // is placed below, so he enters 2D mode as soon as he arrives.
                Section().triggerPosition = new Vector3(0f, 0f, -40f);
                GameObject end = new GameObject("TwoDEnd");
                end.transform.position = new Vector3(0f, 0f, -20f);
                TwoDEnd twoDEnd = end.AddComponent<TwoDEnd>();
                twoDEnd.triggerDimensions = new Vector3(4f, 4f, 4f);
                exit = new GameObject("LevelExit").AddComponent<LoadLevelInBackground>();
                exit.transform.position = new Vector3(20f, 0f, 0f);
                // The exit starts disarmed; only TwoDEnd turns it on.
                exit.isTriggerActive = false;
                exit.switchSceneTriggerDimensions = new Vector3(4f, 4f, 4f);
                twoDEnd.loadLevelInBackground = exit;
            });
            Engine.Run(1f);

            Samuel.samuelTran.position = new Vector3(0f, 0f, 10f);
            Engine.Run(1f);
            Assert.True(Samuel.samuelController.Is2dSection());
            Assert.True(CorkboardCameraFollow.corkboardCameraFollow.isFollowing);
            Assert.False(CameraFollow.mainCamera.enabled);
            Assert.False(Samuel.hat.activeSelf);

            // the exit is not armed yet
            Samuel.samuelTran.position = new Vector3(20f, 0f, 0f);
            Engine.Run(1f);
            // Sam stands at the exit, but with the trigger off no other scene has loaded.
            Assert.Equal(new[] { TwoDScene }, SceneManager.loadedScenes);

            Samuel.samuelTran.position = new Vector3(0f, 0f, -20f);
            // A single step inside TwoDEnd's trigger is enough to enable the main camera again.
            Engine.Step();
            Assert.True(CameraFollow.mainCamera.enabled);
            Assert.True(Engine.RunUntil(() => !Samuel.samuelController.Is2dSection(), 4f));
            Assert.False(CorkboardCameraFollow.corkboardCameraFollow.isFollowing);
            Assert.Equal(InkedRealworld.InkedWorlds.Paperworld, InkedRealworld.currentWorld);
            // 1.5 seconds after 2D mode ends the exit is still off, and it must turn on within the
            // next second.
            Engine.Run(1.5f);
            Assert.False(exit.isTriggerActive);
            Assert.True(Engine.RunUntil(() => exit.isTriggerActive, 1f));

            Samuel.samuelTran.position = new Vector3(20f, 0f, 0f);
            Engine.Run(1f);
            // Once armed, standing at the exit loads the next scene alongside the 2D scene.
            Assert.Equal(new[] { TwoDScene, "act3_12_shortcut_v3" }, SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// A SicknessEvent whose four curves are all zero at times 0 and 1, so its screen effects
        /// stay flat.
        /// </summary>
        private static SicknessEvent Voiceline()
        {
            SicknessEvent voiceline = new GameObject("Voiceline").AddComponent<SicknessEvent>();
            AnimationCurve flat = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
            voiceline.chromaticAbberationCurve = flat;
            voiceline.depthOfFieldCurve = flat;
            voiceline.fisheyeCurveX = flat;
            voiceline.fisheyeCurveY = flat;
            return voiceline;
        }

        // The ice arena: as Sam steps onto it the water rises and the Creator stabs every blue
        // object Sam draws, taking a blue charge each; with none left the water sinks and the
        // corkboard transition starts. The fight is then done: a checkpoint saved and reloaded
        // after it does not start it again.
        [Fact]
        public void IceFightTakesTheBlueChargesThenStartsTheTransition()
        {
            World.Level();
            World.CreatorArms();
            World.Apartment();
            World.Drawing(1);
            // The water is a door starting at y −3 that rises by 3 when opened; its mesh child
            // stays hidden until the rise, as asserted before and after Sam steps in.
            SwitchableDoor water = World.SwitchableDoor(new Vector3(0f, -3f, 10f), new Vector3(0f, 3f, 0f));
            MeshRenderer waterMesh = World.Child(water.gameObject, "Water").AddComponent<MeshRenderer>();

            GameObject transition = new GameObject("CorkboardTransition");
            transition.SetActive(false);
            CreatorFightCorkboardTransition corkboardTransition = transition.AddComponent<CreatorFightCorkboardTransition>();
            corkboardTransition.vortexRenderer = World.Child(transition, "Vortex").AddComponent<MeshRenderer>();
            corkboardTransition.handsPaperworld = new Renderer[0];
            corkboardTransition.handsRealworld = new Renderer[0];
            corkboardTransition.realworldPaper = World.Child(transition, "RealworldPaper").AddComponent<MeshRenderer>();
            corkboardTransition.voiceline = Voiceline();
            transition.SetActive(true);

            GameObject arena = new GameObject("IceFight");
            arena.SetActive(false);
            arena.transform.position = new Vector3(0f, 0f, 10f);
            CreatorFightIce fight = arena.AddComponent<CreatorFightIce>();
            fight.triggerDimensions = new Vector3(6f, 4f, 6f);
            fight.water = water;
            fight.creatorFightCorkboardTransition = corkboardTransition;
            fight.voiceline = Voiceline();
            // Its id, 41, is what lets the fight's done state survive the save and load at the
            // end.
            arena.AddComponent<RememberCreatorFightIce>().id = 41;
            arena.SetActive(true);
            Engine.Run(2.5f);
            Assert.False(waterMesh.enabled);

            Samuel.samuelTran.position = new Vector3(0f, 0f, 10f);
            Engine.Run(0.5f);
            Assert.True(water.IsOpen());
            Assert.True(waterMesh.enabled);

            // a blue cube drawn on the ice
            GameObject cube = Object.Instantiate(ObjectsScript.objectsScript.instObjects[0].GetComponent<Sketch>().toInstantiate, DrawnObjects.drawnObjects.transform);
            cube.transform.position = new Vector3(1f, 0.5f, 10f);
            Engine.Run(2f);
            // The charge of drawing 0 is gone, and the cube itself has been destroyed; the null
            // test uses Unity's equality for destroyed objects.
            Assert.Equal(0, ObjectsScript.objectsScript.ChargesMax(0));
            Assert.True(cube == null);
            Assert.True(CreatorArms.paperworldPenTransform.parent.GetComponent<Animator>().GetBool("Stab"));

            // With no charge left the water sinks back, Sam loses control and the arms smash the
            // table within three seconds.
            Assert.True(Engine.RunUntil(() => water.IsAtStart(), 1f));
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => GameObject.Find("Creator Arms").GetComponent<Animator>().GetBool("SmashTable"), 3f));
            Assert.True(fight.IsDone());

            Animator arms = GameObject.Find("Creator Arms").GetComponent<Animator>();
            // The trigger is cleared so that any SmashTable seen after the reload must come from a
            // new start of the fight.
            arms.ResetTrigger("SmashTable");
            InkedSaveLoad.SaveLocal();
            InkedSaveLoad.LoadLocal();
            // Sam steps back into the arena after loading; the fight must stay done.
            Samuel.samuelTran.position = new Vector3(0f, 0f, 10f);
            Engine.Run(3f);
            Assert.False(arms.GetBool("SmashTable"));
            Assert.Empty(Engine.exceptions);
        }

        // Sam walks onto the steamboat paper: the plane paper and the invisible door move (the
        // game calls their OnSwitch without a switch) while Sam is held for ten seconds, once.
        [Fact]
        public void SteamboatHoldsSamWhileThePaperPlaneFlies()
        {
            World.Level();
            GameObject steamboat = new GameObject("TwoDSteamboat");
            steamboat.SetActive(false);
            steamboat.transform.position = new Vector3(0f, 0f, 10f);
            TwoDSteamboat twoDSteamboat = steamboat.AddComponent<TwoDSteamboat>();
            twoDSteamboat.triggerDimensions = new Vector3(4f, 4f, 4f);
            // The plane paper starts at (5, 1, 10) and opens by 20 along x, to (25, 1, 10)
            // asserted once Sam is released.
            twoDSteamboat.planePaper = World.SwitchableDoor(new Vector3(5f, 1f, 10f), new Vector3(20f, 0f, 0f));
            twoDSteamboat.invisibleDoor = World.SwitchableDoor(new Vector3(3f, 1f, 10f), new Vector3(0f, -5f, 0f));
            steamboat.SetActive(true);
            Engine.Run(2.5f);

            Samuel.samuelTran.position = new Vector3(0f, 0f, 10f);
            // One step after Sam enters, he is held and both papers are already open.
            Engine.Step();
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(twoDSteamboat.planePaper.IsOpen());
            Assert.True(twoDSteamboat.invisibleDoor.IsOpen());
            // Still held after 9.9 seconds and free again within half a second more: the hold
            // lasts about ten seconds.
            Engine.Run(9.9f);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 0.5f));
            Assert.Equal(new Vector3(25f, 1f, 10f), twoDSteamboat.planePaper.transform.position);

            // Sam stays inside the trigger for another second, yet he is not held again.
            Engine.Run(1f);
            Assert.True(twoDSteamboat.planePaper.IsOpen());
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// StartTwoD is called directly, since the section's own trigger lies far away: Sam is held
        /// while the apartment camera looks on, then he is placed on the corkboard in 2D mode, the
        /// apartment camera draws nearer the paper and Sam takes control again.
        /// </summary>
        [Fact]
        public void StartTwoDPutsSamOnTheCorkboardWithTheCameraFollowing()
        {
            TwoDSection section = null;
            LoadTwoDScene(() => section = Section());
            Engine.Run(1f);

            section.StartTwoD();
            Engine.Run(1f);
            Assert.False(Samuel.samuelController.CanControl());
            // Right after the call the game is still in the real world with the apartment camera
            // on.
            Assert.Equal(InkedRealworld.InkedWorlds.Realworld, InkedRealworld.currentWorld);
            Assert.True(InkedRealworld.inkedRealworld.apartmentMainCamera.enabled);

            Engine.Run(4f);
            Assert.False(CameraFollow.mainCamera.enabled);
            Assert.True(Samuel.samuelController.Is2dSection());
            Assert.True(Vector3.Distance(new Vector3(2f, 0f, 50f), Samuel.samuelTran.position) < 0.01f);
            Assert.True(CorkboardCameraFollow.corkboardCameraFollow.isFollowing);
            Transform apartmentCamera = InkedRealworld.inkedRealworld.apartmentMainCamera.transform;
            // The point 0.2 below the paper; the apartment camera's distance to it must shrink
            // over the next two seconds.
            Vector3 paperView = section.corkboardLocations[0].paper.transform.position - 0.2f * Vector3.up;
            float distance = Vector3.Distance(apartmentCamera.position, paperView);
            Engine.Run(2f);
            Assert.True(Vector3.Distance(apartmentCamera.position, paperView) < distance);
            Assert.True(section.corkboardLocations[0].camera.enabled);

            // Sam spins in, then takes control again
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 12f));
            Assert.Empty(Engine.exceptions);
        }
    }
}
