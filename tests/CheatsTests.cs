using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Inked.Tests
{
    public class CheatsTests : GameTest
    {
        // A level with the cheats panel and its "Checkpoints" parent holding three checkpoints
        // along x (0, 20, 40), each with a spawn child as the level's first checkpoint has.
        private static CheckPoint[] CheatsLevel()
        {
            World.Level();
            World.Drawing(1);
            new GameObject("CameraHolder");
            GameObject parent = new GameObject("Checkpoints");
            CheckPoint[] checkpoints = new CheckPoint[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject go = World.Child(parent, "CheckPoint" + i);
                go.transform.position = new Vector3(20f * i, 0f, 0f);
                World.Child(go, "Spawn");
                checkpoints[i] = go.AddComponent<CheckPoint>();
                checkpoints[i].distance = 2f;
                checkpoints[i].respawnPosition = new Vector3(0f, 0.5f, 1f);
            }
            new GameObject("Cheats").AddComponent<Cheats>();
            return checkpoints;
        }

        // A left click in the middle of a GUI rectangle (pixels, y down from the top).
        private static void Click(float x, float y, float width, float height)
        {
            // Input.mousePosition counts y up from the bottom, while GUI rectangles count it down
            // from the top, so the centre is flipped: Click(65, 10, 50, 50) presses at x 90, y
            // Screen.height - 35.
            Input.mousePosition = new Vector3(x + width / 2f, Screen.height - (y + height / 2f), 0f);
            // The button is held for one step and released for another, so the panel sees a full
            // press and release.
            Input.SetMouseButton(0, true);
            Engine.Step();
            Input.SetMouseButton(0, false);
            Engine.Step();
        }

        private static void Tab()
        {
            World.TapKey(KeyCode.Tab);
            Engine.Step();
        }

        private static void ClickScene(int index)
        {
            // Scene buttons form a column 160 wide, 5 px from the right edge, one every 50 px:
            // index 2 is the rectangle from y 110 to 150.
            Click(Screen.width - 165, 10 + index * 50, 160, 40);
        }

        // In a development build Tab opens the panel: the arrows walk Sam through the checkpoints,
        // super jump triples his jump and turns god mode on, which keeps him alive in spikes.
        [Fact]
        public void DevelopmentBuildCheatsMoveThroughCheckpointsAndProtectSam()
        {
            Engine.debugBuild = true;
            CheckPoint[] checkpoints = CheatsLevel();
            Engine.Run(0.5f);
            Assert.Same(checkpoints[0], CheckPoint.lastCheckpoint);
            float jumpSpeed = Samuel.samuelController.jumpSpeed;

            // The panel is still closed, so a click on the right arrow's spot does nothing.
            Click(65, 10, 50, 50);
            Assert.False(Cheats.useGodMode);
            Assert.Same(checkpoints[0], CheckPoint.lastCheckpoint);

            Tab();
            Click(65, 10, 50, 50);
            Click(65, 10, 50, 50);
            Assert.Same(checkpoints[2], CheckPoint.lastCheckpoint);
            // The expected point is the checkpoint at x 40 offset by its respawnPosition (0, 0.5,
            // 1).
            Assert.InRange(Vector3.Distance(new Vector3(40f, 0.5f, 1f), Samuel.samuelTran.position), 0f, 0.1f);
            Click(10, 10, 50, 50);
            Assert.Same(checkpoints[1], CheckPoint.lastCheckpoint);
            Assert.InRange(Vector3.Distance(new Vector3(20f, 0.5f, 1f), Samuel.samuelTran.position), 0f, 0.1f);

            Click(10, 130, 110, 50);
            Assert.True(Cheats.superJumpCheat);
            Assert.True(Cheats.useGodMode);
            Assert.Equal(3f * jumpSpeed, Samuel.samuelController.jumpSpeed);
            KillArea spikes = new GameObject("Spikes").AddComponent<KillArea>();
            spikes.transform.position = Samuel.samuelTran.position;
            spikes.killAreaShape = KillAreaShape.Box;
            spikes.killDimensions = new Vector3(3f, 3f, 3f);
            spikes.killAreaType = SamuelDeathType.Spikes;
            Engine.Run(0.5f);
            Assert.True(Samuel.isAlive);

            // Turning super jump off restores the jump but leaves god mode on; god mode has its
            // own button lower down.
            Click(10, 130, 110, 50);
            Assert.Equal(jumpSpeed, Samuel.samuelController.jumpSpeed);
            Click(10, 370, 110, 50);
            Assert.False(Cheats.useGodMode);
            // Without god mode, the spikes still around Sam kill him.
            Engine.Run(0.5f);
            Assert.False(Samuel.isAlive);

            // Tab closes the panel, so the arrow click after it leaves the checkpoint at the
            // second one.
            Tab();
            Click(65, 10, 50, 50);
            Assert.Same(checkpoints[1], CheckPoint.lastCheckpoint);
            Assert.Empty(Engine.exceptions);
        }

        // The unlocks: every drawing object and charge, the turbine for the green object, all the
        // secret birds and all the chapters, kept in the saved game state.
        [Fact]
        public void DevelopmentBuildCheatsUnlockObjectsBirdsAndChapters()
        {
            Engine.debugBuild = true;
            CheatsLevel();
            Engine.Run(0.5f);
            Tab();

            Click(10, 70, 110, 50);
            Assert.Equal(3, ObjectsScript.ChargesLeft(0));
            Assert.Equal(1, ObjectsScript.ChargesLeft(1));
            Assert.Equal(1, ObjectsScript.ChargesLeft(2));
            Click(10, 430, 110, 50);
            Assert.True(ObjectsScript.objectsScript.IsBlowerTurbine());
            Click(10, 430, 110, 50);
            Assert.False(ObjectsScript.objectsScript.IsBlowerTurbine());

            Click(10, 490, 110, 50);
            Assert.Equal(20, RememberGameState.CollectedPenhens());
            Click(10, 550, 110, 50);
            Assert.Equal(35, RememberGameState.gameState.lastVisitedCherry);
            Assert.True(SaveLoad.SaveFileExists());
            Assert.Empty(Engine.exceptions);
        }

        // A level button loads that level; the credits button loads the first level to roll the
        // credits of the best ending.
        [Fact]
        public void DevelopmentBuildCheatsLoadALevelOrTheCredits()
        {
            Engine.debugBuild = true;
            CheatsLevel();
            Engine.Run(0.5f);
            Tab();
            // Every level the panel loads is built like this one, so the next Tab finds a panel
            // again.
            Engine.sceneBuilder = scene => CheatsLevel();

            ClickScene((int)LoadLevelInBackground.InkedScene.Act2Swamp);
            Assert.Equal(new[] { LoadLevelInBackground.inkedSceneNames[(int)LoadLevelInBackground.InkedScene.Act2Swamp] }, SceneManager.loadedScenes);
            Engine.Run(0.5f);
            Tab();
            // The credits button sits one row past the last scene button, at the index equal to
            // the number of scenes.
            ClickScene(System.Enum.GetNames(typeof(LoadLevelInBackground.InkedScene)).Length);
            // Entry 0 is the level loaded before, so the credits load is the second one.
            Assert.Equal(LoadLevelInBackground.inkedSceneNames[0], SceneManager.loadedScenes[1]);
            Assert.Equal(1, InkedUIMenu.turnOnCredits);
            Assert.Empty(Engine.exceptions);
        }

        // Outside a development build Tab opens nothing and the buttons do nothing.
        [Fact]
        public void ReleaseBuildIgnoresTheCheats()
        {
            // debugBuild is left off here.
            CheckPoint[] checkpoints = CheatsLevel();
            Engine.Run(0.5f);
            Tab();
            Click(65, 10, 50, 50);
            Click(10, 370, 110, 50);
            Click(10, 490, 110, 50);
            ClickScene(1);

            Assert.Same(checkpoints[0], CheckPoint.lastCheckpoint);
            Assert.False(Cheats.useGodMode);
            Assert.Equal(0, RememberGameState.CollectedPenhens());
            Assert.Empty(SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }
    }
}
