using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class CheckpointTests : GameTest
    {
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.1f, "expected " + expected + ", got " + actual.x + " " + actual.y + " " + actual.z);
        }

        private static float HurtAlpha()
        {
            // 1 while the red overlay shows, 0 once it has faded.
            return GameObject.Find("SamHurt").GetComponent<Image>().color.a;
        }

        // Sam reaches a checkpoint, opens a door, and falls into a kill area: the screen blacks
        // out, the checkpoint's state comes back (door shut) and Sam is redrawn at its respawn point.
        [Fact]
        public void DeathInAKillAreaRespawnsSamAtTheLastCheckpoint()
        {
            World.RespawnLevel();
            World.Checkpoint(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, -1f));
            CheckPoint second = World.Checkpoint(new Vector3(20f, 0f, 0f), new Vector3(0f, 0f, 2f));
            SwitchableDoor door = World.Door(new Vector3(30f, 1f, 0f), new Vector3(0f, 3f, 0f));
            // The id puts the door into the remembered state that the respawn restores, which is
            // what shuts it again below.
            door.gameObject.AddComponent<RememberSwitchableDoor>().id = 101;
            World.KillArea(new Vector3(-20f, 0f, 0f), new Vector3(4f, 2f, 4f), SamuelDeathType.FallInHole);
            Engine.Run(1f);
            AssertNear(new Vector3(0f, 0f, -1f), Samuel.respawnPos);

            Samuel.samuelTran.position = new Vector3(20f, 0.5f, 0f);
            // One step inside the second checkpoint is enough to make it the last one and to move
            // the respawn point to its (20, 0, 2).
            Engine.Step();
            Assert.Same(second, CheckPoint.lastCheckpoint);
            AssertNear(new Vector3(20f, 0f, 2f), Samuel.respawnPos);
            door.OnSwitch();
            // Three seconds lets the door finish opening before the fall.
            Engine.Run(3f);
            Assert.True(door.IsOpen());

            Samuel.samuelTran.position = new Vector3(-20f, 0.5f, 0f);
            Engine.Step();
            Engine.Step();
            Assert.False(Samuel.isAlive);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.False(InkedUI.CanRestartCheckpoint());
            // The eyes are closed after 2.5 s, and Sam is redrawn only in the 2 s after that,
            // while the screen is dark.
            Engine.Run(2.5f);
            Assert.False(EyeBlink.EyesOpen());
            Assert.True(Engine.RunUntil(() => Samuel.isAlive, 2f));

            // The latest checkpoint reached wins over the first one, whose respawn point was (0,
            // 0, -1).
            AssertNear(new Vector3(20f, 0f, 2f), Samuel.samuelTran.position);
            Assert.True(door.IsAtStart());
            // The door is put back at its exact start position, not only flagged as shut.
            Assert.Equal(new Vector3(30f, 1f, 0f), door.transform.position);
            Engine.Run(2f);
            Assert.True(EyeBlink.EyesOpen());
            Assert.True(Samuel.samuelController.CanControl());
            Assert.True(InkedUI.CanRestartCheckpoint());
            Assert.Same(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());
            Assert.Empty(Engine.exceptions);
        }

        // A hard kick splats Sam: he is hidden, one splatter is left and his capsule becomes a
        // trigger; dying again while dead does nothing; the redraw at the respawn point undoes it.
        [Fact]
        public void SplatDeathHidesSamUntilTheRedraw()
        {
            Samuel sam = World.RespawnLevel();
            Engine.Run(1f);
            Samuel.SetRespawnPosition(new Vector3(5f, 0f, 5f));
            // The respawn point is set and saved before the kill; Sam is expected back at (5, 0,
            // 5) after the redraw.
            InkedSaveLoad.SaveLocal();

            Samuel.SamDie(SamuelDeathType.HardKick);
            Assert.False(sam.samHat.GetComponent<MeshRenderer>().enabled);
            Assert.True(sam.GetComponent<CapsuleCollider>().isTrigger);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("DeathSplatter"));
            // A second death while dead must not add a splatter.
            Samuel.SamDie(SamuelDeathType.HardKick);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("DeathSplatter"));

            Engine.Run(2.5f);
            Assert.True(Samuel.isAlive);
            Assert.True(sam.samHat.GetComponent<MeshRenderer>().enabled);
            Assert.False(sam.GetComponent<CapsuleCollider>().isTrigger);
            AssertNear(new Vector3(5f, 0f, 5f), Samuel.samuelTran.position);
            Assert.Empty(Engine.exceptions);
        }

        // A hurt shows the red overlay and Sam lives; a second hurt 1 to 5 s later kills him,
        // one within the first second does nothing, and the overlay fades 3 s after a lone hurt.
        [Fact]
        public void SamHurtHurtsOnceAndKillsOnTheSecondHurt()
        {
            Samuel sam = World.RespawnLevel();
            Engine.Run(6f);

            Samuel.SamHurt(SamuelDeathType.Spikes);
            Engine.Run(0.2f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(1f, HurtAlpha());
            Assert.True(sam.GetComponent<Animator>().GetBool("RepelSpike"));
            // At 0.2 s this second hurt falls inside the first second and is ignored.
            Samuel.SamHurt(SamuelDeathType.Spikes);
            Assert.True(Samuel.isAlive);
            // 5.7 s after the first hurt, the overlay has faded (3 s) and the hurt window (5 s) is
            // over, so the next hurt counts as a first one again.
            Engine.Run(5.5f);
            Assert.Equal(0f, HurtAlpha());

            Samuel.SamHurt(SamuelDeathType.Spikes);
            // 1.5 s lies in the 1 to 5 s window, so the next hurt kills.
            Engine.Run(1.5f);
            Assert.True(Samuel.isAlive);
            Samuel.SamHurt(SamuelDeathType.Spikes);
            Assert.False(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // Sam reaching a cherry tree saves the scene and the tree globally with the saving icon;
        // the next run of that level starts Sam at the tree with the tree's drawing kit.
        [Fact]
        public void CherryTreeSavesTheLevelAndTheNextRunStartsThere()
        {
            CheckpointCherryTree tree = null;
            Engine.sceneBuilder = name =>
            {
                World.RespawnLevel();
                tree = CherryTree(new Vector3(30f, 0f, 0f));
            };
            SceneManager.LoadScene("act1_3_pillars_v4");
            Engine.Run(1f);
            // The scene name is taken over only at a tree; until then the state keeps its starting
            // "Prologue".
            Assert.Equal("Prologue", RememberGameState.gameState.currentSceneName);

            // This is 6 units short of the tree at x 30.
            Samuel.samuelTran.position = new Vector3(24f, 0.5f, 0f);
            Engine.Step();
            Assert.True(tree.IsDone());
            Assert.True(GameObject.Find("savingIcon").activeSelf);
            Assert.Equal("Act1Pillars", RememberGameState.gameState.currentSceneName);
            // currentCherryId comes from the tree's id 4, and lastVisitedCherry from its
            // chapterIndex 3.
            Assert.Equal(4, RememberGameState.gameState.currentCherryId);
            Assert.Equal(3, RememberGameState.gameState.lastVisitedCherry);
            Assert.True(File.Exists(Path.Combine(Engine.persistentDataPath, "savedGames.gd")));
            Engine.Run(4f);
            Assert.False(GameObject.Find("Canvas").transform.Find("savingIcon").gameObject.activeSelf);

            // The next run: the game's state is read back from the save when the level loads.
            SaveLoad.savedGame = null;
            // Clearing both the save cache and the state makes the load read the file just
            // written.
            RememberGameState.gameState = null;
            SceneManager.LoadScene("act1_3_pillars_v4");
            Engine.Step();
            Engine.Step();
            // The tree at x 30 plus its respawnPositionOffset of 2 gives x 32.
            AssertNear(new Vector3(32f, 0f, 0f), Samuel.samuelTran.position);
            // The charges come from the tree's kit: 2 blue in slot 0, 1 green in slot 1.
            Assert.Equal(2, ObjectsScript.ChargesLeft(0));
            Assert.Equal(1, ObjectsScript.ChargesLeft(1));
            Assert.Empty(Engine.exceptions);
        }

        private static CheckpointCherryTree CherryTree(Vector3 position)
        {
            // The tree drops 2 to 3 leaves from this prefab, each needing a body, a renderer and a
            // Leaf.
            GameObject leaf = Engine.Prefab("Leaf");
            leaf.AddComponent<Rigidbody>();
            leaf.AddComponent<MeshRenderer>();
            leaf.AddComponent<Leaf>();
            GameObject treeObject = new GameObject("CherryTree");
            treeObject.transform.position = position;
            CheckpointCherryTree tree = treeObject.AddComponent<CheckpointCherryTree>();
            tree.id = 4;
            tree.chapterIndex = 3;
            tree.haveCube = true;
            tree.haveBlower = true;
            tree.haveBlueCharges = 2;
            tree.haveGreenCharges = 1;
            tree.respawnPositionOffset = new Vector3(2f, 0f, 0f);
            tree.leaf = leaf;
            tree.branchTransform = new[] { World.Child(treeObject, "Branch").transform };
            tree.spawnCenter = new[] { new Vector3(0f, 3f, 0f) };
            tree.minLeavesNumber = 2;
            tree.maxLeavesNumber = 3;
            return tree;
        }
    }
}
