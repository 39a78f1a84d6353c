/*
 * Holds the run's progress in one static record: the current scene, cherry ids, and per-slot flags
 * for 20 penhens and 13 secrets. Load falls back to a fresh record that starts at the Prologue
 * scene. SaveState stores the record through the instance set in Awake and then writes the game.
 */
using UnityEngine;

public class RememberGameState : Remember
{
    public static SaveLoadData gameState;
    private static RememberGameState rememberGameState;

    private void Awake()
    {
        rememberGameState = this;
    }

    public override void Save()
    {
        SaveObject(gameState);
    }

    public override void Load()
    {
        gameState = LoadObject<SaveLoadData>();

        if(gameState == null)
        {
            gameState = new SaveLoadData();
            gameState.currentSceneName = LoadLevelInBackground.InkedScene.Prologue.ToString();
        }
    }

    public class SaveLoadData
    {
        public string currentSceneName;
        public int currentCherryId;
        public int lastVisitedCherry;
        public bool[] penhenCollected = new bool[20];
        public bool[] secretCollected = new bool[13];
    }

    public static int CollectedPenhens()
    {
        int penhenCount = 0;

        // Counts the true slots, so the result ranges from 0 to the array length, which is 20
        // here. Requires gameState to have been loaded.
        foreach(bool penhen in gameState.penhenCollected)
            if(penhen == true)
                penhenCount++;

        return penhenCount;
    }

    public static int CollectedSecrets()
    {
        int secretCount = 0;

        foreach(bool secret in gameState.secretCollected)
            if(secret == true)
                secretCount++;

        return secretCount;
    }

    public static void SaveState()
    {
        rememberGameState.Save();
        Game.SaveGame();
    }
}
