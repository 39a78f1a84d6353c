/*
 * Holds saved object state as strings keyed by int. It has two static slots: currentGlobal, set by
 * LoadGame to SaveLoad.savedGame when that is non-null and otherwise to a new Game, and
 * currentLocal, which LoadGame always replaces with an empty Game.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Game
{
	public static Game currentLocal;
	public static Game currentGlobal;

	public Dictionary<int, string> objects = new Dictionary<int, string>();

	public void SaveObject(int key, string value)
	{
		objects[key] = value;
	}

	/// <summary>
	/// An absent key returns string.Empty instead of throwing.
	/// </summary>
	public string LoadObject(int key)
	{
		if (objects.ContainsKey(key))
		{
			return objects[key];
		}

		return string.Empty;
	}

	public static void SaveGame()
	{
		SaveLoad.Save();
	}

	public static void LoadGame()
	{
		SaveLoad.Load();

		if (SaveLoad.savedGame != null)
		{
			currentGlobal = SaveLoad.savedGame;
		}
		else
		{
			currentGlobal = new Game();
		}

		currentLocal = new Game();
	}
}
