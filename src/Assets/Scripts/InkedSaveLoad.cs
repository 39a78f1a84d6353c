/*
 * Saves and loads persistent state through Remember components, split into global ones written
 * with the game file and local ones handled without any Game call. Awake loads the game file.
 * Start then runs LoadGlobal, which loads it again and fills RememberGameState and
 * RememberGameSettings before all the other global Remember components.
 */
using UnityEngine;

public class InkedSaveLoad : MonoBehaviour
{
    public delegate void OnCheckpointReloadDelegate();

    public static event OnCheckpointReloadDelegate onCheckpointReload;

	void Awake()
	{
		Game.LoadGame();
	}
	
	void Start()
	{
		LoadGlobal();
	}

	public static void SaveGlobal()
	{
		// Every global component saves its state before Game.SaveGame writes the game.
		Remember[] rememberComponents = FindObjectsOfType<Remember>();
		foreach (Remember remember in rememberComponents)
		{
			if (remember.isGlobal)
			{
				remember.Save();
			}
		}
        Game.SaveGame();
    }

    public static void LoadGlobal()
    {
        Game.LoadGame();
        if (FindObjectOfType<RememberGameState>())
        {
            FindObjectOfType<RememberGameState>().Load();
        }
        if (FindObjectOfType<RememberGameSettings>())
        {
            FindObjectOfType<RememberGameSettings>().Load();
        }
        Remember[] rememberComponents = FindObjectsOfType<Remember>();
		foreach (Remember remember in rememberComponents)
		{
			if (remember.isGlobal)
			{
				remember.Load();
			}
		}
	}

	/// <summary>
	/// Local saving and loading touch only non-global components and never call Game.SaveGame or
	/// Game.LoadGame.
	/// </summary>
	public static void SaveLocal()
	{
		Remember[] rememberComponents = FindObjectsOfType<Remember>();
		foreach (Remember remember in rememberComponents)
		{
			if (!remember.isGlobal)
			{
				remember.Save();
			}
		}
	}

	public static void LoadLocal()
	{
		Remember[] rememberComponents = FindObjectsOfType<Remember>();
		foreach (Remember remember in rememberComponents)
		{
			if (!remember.isGlobal)
			{
				remember.Load();
			}
		}
	}

    public static void OnCheckpointReload()
    {
        // Raised only when at least one listener is subscribed.
        if (onCheckpointReload != null)
        {
            onCheckpointReload();
        }
    }

    public static void DeleteGame()
    {
        // Replaces both in-memory game objects with new ones; nothing is saved here.
        SaveLoad.savedGame = new Game();
        Game.currentGlobal = new Game();
    }
}
