/*
 * Tests of level loading and of the objects that move Sam within a level. Each test builds a
 * level, either a named scene through World.LoadLevel with a callback that places objects or a
 * bare one through World.Level. It then adds trigger objects, moves Sam by setting
 * Samuel.samuelTran.position, and advances the engine with Engine.Step, Engine.Run or
 * Engine.RunUntil. The assertions check SceneManager.loadedScenes, the active scene, positions,
 * control and sounds, and end with a check that Engine.exceptions stayed empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Inked.Tests
{
    public class LevelLoadingTests : GameTest
    {
        /// <summary>
        /// Builds a level exit on its own GameObject at the given position; isTriggerActive false
        /// leaves it disarmed, so that only ActivateTrigger or another component can make it load
        /// anything.
        /// </summary>
        private static LoadLevelInBackground LevelExit(Vector3 position, bool isTriggerActive)
        {
            LoadLevelInBackground exit = new GameObject("LoadLevelInBackground").AddComponent<LoadLevelInBackground>();
            exit.transform.position = position;
            exit.isTriggerActive = isTriggerActive;
            return exit;
        }

        /// <summary>
        /// Passes within 0.1 units; the message spells out each component of the actual vector so a
        /// near miss shows its full value.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.1f, "expected " + expected + ", got " + actual.x + " " + actual.y + " " + actual.z);
        }

        // A portal: a trigger with its glowing renderer and an exit in front of it.
        private static Portal MakePortal(Vector3 position, float yRotation)
        {
            GameObject go = new GameObject("Portal");
            go.transform.position = position;
            go.transform.rotation = Quaternion.Euler(0f, yRotation, 0f);
            // A 1 by 2 by 1 trigger box centred on the portal; Sam at y 0.5 and the sphere at y 1
            // both fall inside it.
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            go.GetComponent<BoxCollider>().isTrigger = true;
            Portal portal = go.AddComponent<Portal>();
            portal.portalMR = World.Child(go, "PortalMesh").AddComponent<MeshRenderer>();
            portal.exitTransform = World.Child(go, "Exit").transform;
            // Two units ahead on the portal's local z and half a unit down. For portal b, turned
            // 90 degrees at (-10, 1, 20), local z points along world +x, so its exit lands at (-8,
            // 0.5, 20).
            portal.exitTransform.localPosition = new Vector3(0f, -0.5f, 2f);
            return portal;
        }

        // The Loading scene reads the saved scene and loads that level while its hints take turns.
        [Fact]
        public void LoadingLoadsTheSavedLevelWhileHintsChangeEveryFiveSeconds()
        {
            // What the game state holds after a save in the pillars level.
            RememberGameState.gameState = new RememberGameState.SaveLoadData { currentSceneName = "Act1Pillars" };
            // Slows the background load so that the pillars scene is not yet loaded at 5.1 s but
            // has loaded by 9.1 s.
            Engine.sceneLoadFrames = 400;
            Loading loading = new GameObject("Loading").AddComponent<Loading>();
            // The hints are set before the first Engine.Step, so the component already has them
            // when it first runs.
            loading.hints = new[] { new GameObject("Hint0"), new GameObject("Hint1"), new GameObject("Hint2") };

            Engine.Step();
            // Exactly one hint is shown. Which one is not fixed here, so the test records its
            // index and checks the turn from there.
            GameObject[] shown = loading.hints.Where(h => h.activeSelf).ToArray();
            Assert.Single(shown);
            int first = System.Array.IndexOf(loading.hints, shown[0]);
            Engine.Run(4.9f);
            Assert.True(loading.hints[first].activeSelf);
            // At 5.1 s the next hint takes over and wraps past the end of the array: with first =
            // 2, only hint 0 is active.
            Engine.Run(0.2f);
            Assert.Equal(new[] { loading.hints[(first + 1) % 3] }, loading.hints.Where(h => h.activeSelf).ToArray());
            Assert.Empty(SceneManager.loadedScenes);

            Engine.Run(4f);
            // The saved name "Act1Pillars" resolves to the scene "act1_3_pillars_v4".
            Assert.Equal(new[] { "act1_3_pillars_v4" }, SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }

        // A level exit loads the level that follows the current one once Sam steps into it.
        [Fact]
        public void LevelExitClosesTheEyesAndLoadsTheNextLevel()
        {
            World.LoadLevel("act1_3_pillars_v4", () => LevelExit(new Vector3(20f, 0f, 0f), true));
            Engine.Run(1f);
            Assert.Equal(new[] { "act1_3_pillars_v4" }, SceneManager.loadedScenes);

            // Puts Sam inside the armed exit at x = 20.
            Samuel.samuelTran.position = new Vector3(20f, 0.5f, 0f);
            // Two frames suffice to close the eyes, while the current scene is still active.
            Engine.Step();
            Engine.Step();
            Assert.False(EyeBlink.EyesOpen());
            Assert.Equal("act1_3_pillars_v4", SceneManager.GetActiveScene().name);
            Engine.Run(0.4f);

            // 0.4 s later the next scene after the pillars level, the water level, is active.
            Assert.Equal("act1_4_water_v4", SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.exceptions);
        }

        // An exit armed and then disarmed again (the prologue's checkpoint reset) loads nothing
        // until it is armed once more.
        [Fact]
        public void DisarmedLevelExitLoadsNothing()
        {
            LoadLevelInBackground exit = null;
            // The callback assigns exit, and the next line calls it straight away, so LoadLevel
            // has to run the callback before it returns.
            World.LoadLevel("act1_1_prologue_v4", () => exit = LevelExit(new Vector3(20f, 0f, 0f), false));
            exit.ActivateTrigger();
            Engine.Run(0.5f);
            // Disarmed after half a second; Sam then stands inside it for a full second without
            // anything loading.
            exit.DeactivateTrigger();
            Samuel.samuelTran.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(1f);
            Assert.Equal(new[] { "act1_1_prologue_v4" }, SceneManager.loadedScenes);

            // Sam is still inside, so arming the exit again is enough to load the prologue's
            // follow-on level next to the prologue.
            exit.ActivateTrigger();
            Engine.Run(1f);
            Assert.Equal(new[] { "act1_1_prologue_v4", "act1_2_ssg_v4" }, SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }

        // The last portal sends Sam to the Loading scene.
        [Fact]
        public void LastPortalLoadsTheLoadingScene()
        {
            // World.Level adds no named scene, which is why loadedScenes starts empty here.
            World.Level();
            GameObject portal = new GameObject("LastPortal");
            portal.transform.position = new Vector3(10f, 1f, 0f);
            // A default 1-unit trigger cube centred at (10, 1, 0); Sam at (10, 0.5, 0) is inside
            // it.
            portal.AddComponent<BoxCollider>().isTrigger = true;
            portal.AddComponent<LastPortal>();
            Engine.Run(0.5f);
            Assert.Empty(SceneManager.loadedScenes);

            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            Engine.Run(0.1f);

            Assert.Equal(new[] { "Loading" }, SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }

        // Sam and a rolling sphere that enter one portal come out of the other's exit, turned with it.
        [Fact]
        public void PortalSendsWhatEntersItOutOfTheOtherPortal()
        {
            World.Level();
            Portal a = MakePortal(new Vector3(10f, 1f, 0f), 0f);
            // The second portal is turned 90 degrees, so whatever leaves it is turned the same
            // way.
            Portal b = MakePortal(new Vector3(-10f, 1f, 20f), 90f);
            a.otherPortal = b;
            b.otherPortal = a;
            GameObject sphere = new GameObject("Sphere");
            sphere.tag = "Sphere";
            sphere.transform.position = new Vector3(10f, 1f, 3f);
            sphere.AddComponent<SphereCollider>();
            // The sphere starts 3 units in front of portal a and rolls toward it at 5 units/s.
            sphere.AddComponent<Rigidbody>().velocity = new Vector3(0f, 0f, -5f);
            // RunUntil reports whether the condition held within its 1 s limit. x < 0 only becomes
            // true once the sphere appears at portal b, near x = -8.
            Assert.True(Engine.RunUntil(() => sphere.transform.position.x < 0f, 1f));

            // The sphere appears half a unit above b's exit, at about (-8, 1, 20).
            Assert.True(Vector3.Distance(b.exitTransform.position + new Vector3(0f, 0.5f, 0f), sphere.transform.position) < 0.2f);
            Vector3 velocity = sphere.GetComponent<Rigidbody>().velocity;
            // The velocity (0, 0, -5) comes out as (5, 0, 0): same speed, turned with portal b.
            Assert.True(Vector3.Distance(new Vector3(5f, 0f, 0f), velocity) < 0.01f, velocity.ToString());

            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            // A single frame moves Sam onto b's exit and takes his control away.
            Engine.Step();
            AssertNear(b.exitTransform.position, Samuel.samuelTran.position);
            Assert.False(Samuel.samuelController.CanControl());
            // Control comes back within 5 s, with Sam still within 2 units of the exit.
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 5f));
            Assert.True(Vector3.Distance(b.exitTransform.position, Samuel.samuelTran.position) < 2f);
            Assert.Empty(Engine.exceptions);
        }

        // A warp draws Sam to its middle, then sets him down at its target and gives him back control.
        [Fact]
        public void WarpCarriesSamToItsTarget()
        {
            World.Level();
            GameObject warpObject = new GameObject("Warp");
            warpObject.transform.position = new Vector3(10f, 1f, 0f);
            // A 2-unit trigger cube around (10, 1, 0); Sam at x = 9.5 enters it off-centre.
            warpObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            warpObject.GetComponent<BoxCollider>().isTrigger = true;
            ParticleSystem particles = World.Child(warpObject, "Particles").AddComponent<ParticleSystem>();
            Warp warp = warpObject.AddComponent<Warp>();
            // An offset from the warp: (10, 1, 0) + (0, -0.5, 30) gives the landing point (10,
            // 0.5, 30) checked below.
            warp.teleportPosition = new Vector3(0f, -0.5f, 30f);
            Engine.Run(2f);

            Samuel.samuelTran.position = new Vector3(9.5f, 0.5f, 0f);
            Engine.Run(1f);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(particles.isPlaying);
            // After 1 s inside, Sam has been drawn toward the middle (x above 9.5) and cannot move
            // himself.
            Assert.True(Samuel.samuelTran.position.x > 9.5f);
            Engine.Run(0.6f);
            // By 1.6 s he stands at the target and has control again.
            AssertNear(new Vector3(10f, 0.5f, 30f), Samuel.samuelTran.position);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, shot => shot.path == warp.soundClipTravel);
            Engine.Run(2f);
            // Two seconds later the particle child has moved to the landing point as well.
            AssertNear(new Vector3(10f, 0.5f, 30f), particles.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // Stepping into a teleport area moves Sam and the camera by the same offset.
        [Fact]
        public void TeleportTriggerAreaMovesSamAndTheCamera()
        {
            World.Level();
            TeleportTriggerArea area = new GameObject("TeleportTriggerArea").AddComponent<TeleportTriggerArea>();
            area.transform.position = new Vector3(10f, 0f, 0f);
            area.triggerDimensions = new Vector3(2f, 2f, 2f);
            area.teleportTarget = new GameObject("Target").transform;
            // Sam goes from (10, 0.5, 0) to here, an offset of (-30, 0, 5).
            area.teleportTarget.position = new Vector3(-20f, 0.5f, 5f);
            Engine.Run(0.5f);
            Vector3 camera = CameraFollow.cameraFollow.transform.position;

            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            Engine.Step();

            AssertNear(new Vector3(-20f, 0.5f, 5f), Samuel.samuelTran.position);
            // The camera moves by that same offset in the same frame.
            AssertNear(camera + new Vector3(-30f, 0f, 5f), CameraFollow.cameraFollow.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // A hub portal takes Sam through once, then stays closed; one already done (saved) is closed from the start.
        [Fact]
        public void HubPortalTakesSamThroughOnce()
        {
            World.Level();
            // Marks the red portal as already done before any hub portal runs.
            PlayerPrefs.SetInt("redC", 1);
            HubPortal yellow = MakeHubPortal(new Vector3(10f, 1f, 0f), new Vector3(-10f, 0.5f, 0f));
            HubPortal red = MakeHubPortal(new Vector3(0f, 1f, 10f), new Vector3(-10f, 0.5f, 10f));
            red.isRed = true;
            Engine.Run(0.5f);
            Assert.True(red.IsDone());
            // Reading renderer.material gives an instance copy whose name gains a suffix, hence
            // the StartsWith check.
            Assert.StartsWith("Inactive", red.GetComponent<MeshRenderer>().material.name);

            Samuel.samuelTran.position = new Vector3(0f, 0.5f, 10f);
            Engine.Step();
            // The done red portal leaves Sam where he stood.
            AssertNear(new Vector3(0f, 0.5f, 10f), Samuel.samuelTran.position);

            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            Engine.Step();
            // The yellow portal carries Sam to its exit and is done from then on.
            AssertNear(new Vector3(-10f, 0.5f, 0f), Samuel.samuelTran.position);
            Assert.True(yellow.IsDone());
            Assert.StartsWith("Inactive", yellow.GetComponent<MeshRenderer>().material.name);
            Engine.Run(5f);
            // Five seconds later the lowering portal is at (5, 1, 0), the point MakeHubPortal
            // placed it.
            AssertNear(new Vector3(5f, 1f, 0f), yellow.loweringPortal.position);

            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            Engine.Step();
            // A second entry into the now closed yellow portal leaves Sam in place.
            AssertNear(new Vector3(10f, 0.5f, 0f), Samuel.samuelTran.position);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Builds a hub portal with a trigger and a renderer. Its exit and lowering portal are
        /// separate objects placed in world space rather than children.
        /// </summary>
        private static HubPortal MakeHubPortal(Vector3 position, Vector3 exit)
        {
            GameObject go = new GameObject("HubPortal");
            go.transform.position = position;
            go.AddComponent<BoxCollider>().isTrigger = true;
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            HubPortal portal = go.AddComponent<HubPortal>();
            // A copy of the renderer's material named "Inactive", so that tests can recognise a
            // closed portal from its material name.
            portal.inactive = new Material(renderer.material) { name = "Inactive" };
            portal.exitTransform = new GameObject("Exit").transform;
            portal.exitTransform.position = exit;
            portal.loweringPortal = new GameObject("LoweringPortal").transform;
            portal.loweringPortal.position = position + new Vector3(-5f, 0f, 0f);
            return portal;
        }

        // Reaching the misdirection puzzle's spot shows the real portal and arms the level exit behind it.
        [Fact]
        public void PortalMisdirectionPuzzleOpensTheWayToTheNextLevel()
        {
            PortalMisdirectionPuzzle puzzle = null;
            World.LoadLevel("act1_4_water_v4", () =>
            {
                puzzle = new GameObject("PortalMisdirectionPuzzle").AddComponent<PortalMisdirectionPuzzle>();
                puzzle.transform.position = new Vector3(10f, 0f, 0f);
                // A 4-unit trigger cube around (10, 0, 0), well apart from the disarmed exit at x
                // = 20.
                puzzle.triggerDimensions = new Vector3(4f, 4f, 4f);
                puzzle.portal = new GameObject("Portal");
                // The exit starts disarmed; only the puzzle arms it.
                puzzle.loadLevelInBackground = LevelExit(new Vector3(20f, 0f, 0f), false);
            });
            Engine.Run(0.5f);
            // The real portal is hidden until Sam reaches the puzzle's spot.
            Assert.False(puzzle.portal.activeSelf);
            Samuel.samuelTran.position = new Vector3(20f, 0.5f, 0f);
            // Standing on the disarmed exit first loads nothing.
            Engine.Run(0.5f);
            Assert.Equal(new[] { "act1_4_water_v4" }, SceneManager.loadedScenes);

            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            // One frame on the spot shows the portal and arms the exit. Going back to x = 20 then
            // loads the gauntlet level.
            Engine.Step();
            Assert.True(puzzle.portal.activeSelf);
            Samuel.samuelTran.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(0.5f);

            Assert.Equal(new[] { "act1_4_water_v4", "act1_5_gauntlet_v4" }, SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }

        // The static world's last warp covers the screen with a white circle, then arms the level exit.
        [Fact]
        public void StaticFinalWarpArmsTheLevelExitBehindAWhiteCircle()
        {
            StaticFinalWarp warp = null;
            World.LoadLevel("act3_12_shortcut_v3", () =>
            {
                warp = new GameObject("StaticFinalWarp").AddComponent<StaticFinalWarp>();
                warp.transform.position = new Vector3(10f, 0f, 0f);
                warp.whiteCircle = new GameObject("WhiteCircle").transform;
                // The exit sits on the warp's own spot, disarmed, so it is the warp that arms it.
                warp.loadLevelInBackground = LevelExit(new Vector3(10f, 0f, 0f), false);
            });
            Engine.Run(0.5f);
            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            Engine.Run(0.5f);
            // Half a second after Sam arrives, the white circle is scaled to 30 and checkpoint
            // restart is off, but nothing has loaded yet.
            AssertNear(30f * Vector3.one, warp.whiteCircle.localScale);
            Assert.False(InkedUI.CanRestartCheckpoint());
            Assert.Equal(new[] { "act3_12_shortcut_v3" }, SceneManager.loadedScenes);

            // About 1.5 s later the armed exit has loaded the factory level.
            Engine.Run(1.5f);
            Assert.Equal(new[] { "act3_12_shortcut_v3", "act3_13_factory_v4" }, SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }
    }
}
