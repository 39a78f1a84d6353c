/*
 * Tests saving and loading through InkedSaveLoad and SaveLoad. It covers the global save of game
 * state and settings to savedGames.gd under the engine's persistent data path, reading it back in
 * a fresh run, and the defaults when no file exists. It also covers local checkpoint saves that
 * restore a door, a crate and its body, and an ink bottle. Restart clears the engine and each
 * static holder of saved state, then builds a level again, so only the file on disk carries over.
 * Door and Crate attach Remember components with an id and a RememberType, and the facts check how
 * CurrentState and StartState differ across repeated saves.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class SaveLoadTests : GameTest
    {
        private static string SaveFile()
        {
            // This is the file the global save writes; the facts check that it exists.
            return Path.Combine(Engine.persistentDataPath, "savedGames.gd");
        }

        // A new run of the game: the scene and the game's static state are gone, the save file stays.
        private static void Restart()
        {
            // Engine.Reset clears the scene, and each static is nulled so the next level has to
            // get its values from the save file rather than from memory.
            Engine.Reset();
            SaveLoad.savedGame = null;
            Game.currentGlobal = null;
            Game.currentLocal = null;
            RememberGameState.gameState = null;
            RememberGameSettings.gameSettings = null;
            // A level and one step give the new run its start-up before the fact reads the state.
            World.Level();
            Engine.Step();
        }

        private static SwitchableDoor Door(Vector3 position, int id, RememberSwitchableDoor.RememberType rememberType)
        {
            // The door is given an open position 3 units above its place, plus a remember
            // component with the given id and type.
            SwitchableDoor switchable = World.Door(position, new Vector3(0f, 3f, 0f));
            RememberSwitchableDoor remember = switchable.gameObject.AddComponent<RememberSwitchableDoor>();
            remember.id = id;
            remember.rememberType = rememberType;
            return switchable;
        }

        private static RememberTransform Crate(Vector3 position, int id, RememberTransform.RememberType rememberType)
        {
            // The crate body gets a RememberTransform with the given id and type. That component
            // is returned, and the fact reaches the transform and the body through it.
            GameObject crate = World.Body("Crate", position).gameObject;
            RememberTransform remember = crate.AddComponent<RememberTransform>();
            remember.id = id;
            remember.rememberType = rememberType;
            return remember;
        }

        // The global save goes to savedGames.gd; the next run reads back the game state and settings.
        [Fact]
        public void SaveGlobalIsReadBackByTheNextRun()
        {
            World.Level();
            Engine.Step();
            // Every value set here differs from the new-game defaults, so finding it after Restart
            // shows it came from the file.
            RememberGameState.gameState.currentSceneName = "Act2Swamp";
            RememberGameState.gameState.currentCherryId = 3;
            RememberGameState.gameState.lastVisitedCherry = 6;
            RememberGameState.gameState.penhenCollected[4] = true;
            RememberGameState.gameState.secretCollected[7] = true;
            RememberGameSettings.gameSettings.musicVolume = 0.25f;
            RememberGameSettings.gameSettings.currentLanguageIndex = 3;
            InkedSaveLoad.SaveGlobal();
            Assert.True(File.Exists(SaveFile()));

            Restart();

            Assert.Equal("Act2Swamp", RememberGameState.gameState.currentSceneName);
            Assert.Equal(3, RememberGameState.gameState.currentCherryId);
            Assert.Equal(6, RememberGameState.gameState.lastVisitedCherry);
            // Setting one flag in each array gives a collected count of exactly one.
            Assert.Equal(1, RememberGameState.CollectedPenhens());
            Assert.True(RememberGameState.gameState.penhenCollected[4]);
            Assert.Equal(1, RememberGameState.CollectedSecrets());
            Assert.True(RememberGameState.gameState.secretCollected[7]);
            Assert.Equal(0.25f, RememberGameSettings.gameSettings.musicVolume);
            // The loaded volume is expected to reach the FMOD music VCA, and the language index
            // the LocalizationManager, not only the stored settings.
            Assert.Equal(0.25f, FMODUnity.RuntimeManager.GetVCA("vca:/music").volume);
            Assert.Equal(3, RememberGameSettings.gameSettings.currentLanguageIndex);
            Assert.Equal(3, LocalizationManager.GetManager().currentLanguageIndex);
            Assert.Empty(Engine.exceptions);
        }

        // With no save file the game starts new: the prologue, nothing collected, default
        // settings in the system's language, and nothing written until the game saves.
        [Fact]
        public void WithoutASaveFileTheGameStartsNew()
        {
            // With German as the system language, the default settings are expected to carry
            // language index 3.
            Engine.systemLanguage = SystemLanguage.German;
            World.Level();
            Engine.Step();

            Assert.Equal("Prologue", RememberGameState.gameState.currentSceneName);
            Assert.Equal(0, RememberGameState.gameState.currentCherryId);
            Assert.Equal(0, RememberGameState.CollectedPenhens());
            Assert.Equal(0, RememberGameState.CollectedSecrets());
            Assert.Equal(1f, RememberGameSettings.gameSettings.musicVolume);
            Assert.Equal(3, RememberGameSettings.gameSettings.currentLanguageIndex);
            // No save file exists until something saves.
            Assert.False(SaveLoad.SaveFileExists());
            Assert.Empty(Engine.exceptions);
        }

        // A checkpoint's local save, then the puzzle moves on, then the load puts it back:
        // the door a lever opened, a pushed crate and its body, an ink bottle the wind knocked over.
        [Fact]
        public void LoadLocalPutsThePuzzleBackAsSaved()
        {
            World.Level();
            SwitchableDoor door = Door(new Vector3(10f, 1f, 0f), 20, RememberSwitchableDoor.RememberType.CurrentState);
            // The lever at x 1 is beside Sam, so the Interact tap after the save opens the door.
            World.Lever(new Vector3(1f, 0f, 0f), door);
            RememberTransform crate = Crate(new Vector3(-5f, 0.5f, 5f), 21, RememberTransform.RememberType.CurrentState);
            Rigidbody crateBody = crate.GetComponent<Rigidbody>();
            crateBody.mass = 2f;
            // RememberRigidbody (id 22) covers the crate's body settings, alongside its transform
            // (id 21); mass 2 is the value the save captures.
            crate.gameObject.AddComponent<RememberRigidbody>().id = 22;
            InkBottle bottle = World.InkBottle(new Vector3(3f, 0.5f, 6f), 23);
            Engine.Run(3f);
            // The save is taken after three seconds of settling and before anything changes.
            InkedSaveLoad.SaveLocal();

            World.Tap("Interact");
            crateBody.velocity = new Vector3(2f, 0f, 0f);
            GameObject wind = new GameObject("RealWind");
            wind.transform.position = new Vector3(3f, 0.5f, 3f);
            wind.AddComponent<DrawnRealWind>();
            Engine.Run(3f);
            // isKinematic and a mass of 8 are set after the save, so the load must restore
            // isKinematic false and mass 2.
            crateBody.isKinematic = true;
            crateBody.mass = 8f;
            Assert.True(door.IsOpen());
            Assert.True(Engine.RunUntil(() => bottle.IsDone(), 4f));
            Engine.Run(0.5f);
            // The wind is expected to knock the bottle over, moving it away from its saved place.
            Assert.NotEqual(new Vector3(3f, 0.5f, 6f), bottle.bottle.position);

            InkedSaveLoad.LoadLocal();

            Assert.True(door.IsAtStart());
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);
            Assert.Equal(new Vector3(-5f, 0.5f, 5f), crate.transform.position);
            Assert.False(crateBody.isKinematic);
            Assert.Equal(2f, crateBody.mass);
            Assert.False(bottle.IsDone());
            Assert.Equal(new Vector3(3f, 0.5f, 6f), bottle.bottle.position);
            Assert.Empty(Engine.exceptions);
        }

        // StartState objects keep what the first checkpoint saw: a later save does not move the
        // crate's saved place, and the door goes back to its start even when saved open.
        [Fact]
        public void StartStateObjectsGoBackToTheirStart()
        {
            World.Level();
            SwitchableDoor door = Door(new Vector3(10f, 1f, 0f), 20, RememberSwitchableDoor.RememberType.StartState);
            RememberTransform crate = Crate(new Vector3(-5f, 0.5f, 5f), 21, RememberTransform.RememberType.StartState);
            Engine.Run(3f);
            // The first save sees the door shut at its start and the crate at (-5, 0.5, 5).
            InkedSaveLoad.SaveLocal();

            door.OnSwitch();
            crate.transform.position = new Vector3(-5f, 0.5f, -5f);
            Engine.Run(2f);
            // The second save follows the door's switch and the crate's move; with StartState, it
            // must not replace what the first save stored.
            InkedSaveLoad.SaveLocal();
            // Moving the crate once more before the load shows that the load puts it back at the
            // first saved place.
            crate.transform.position = new Vector3(5f, 0.5f, -5f);
            InkedSaveLoad.LoadLocal();

            Assert.True(door.IsAtStart());
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);
            Assert.Equal(new Vector3(-5f, 0.5f, 5f), crate.transform.position);
            Assert.Empty(Engine.exceptions);
        }
    }
}
