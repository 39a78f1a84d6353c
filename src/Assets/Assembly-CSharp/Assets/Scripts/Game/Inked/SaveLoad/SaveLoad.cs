/*
 * Writes the global Game's objects dictionary to savedGames.gd in Unity's persistent data path as
 * binary: an Int32 count, then for each entry an Int32 key and a length-prefixed string. Load
 * reads the same layout into a new Game. If the file is absent, Load leaves savedGame unchanged.
 * Save falls back to an empty Game when currentGlobal is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SaveLoad
{
	public static Game savedGame;

	public static void Save()
	{
		savedGame = Game.currentGlobal;

		if (savedGame == null)
		{
			savedGame = new Game();
		}

		FileStream file = File.Create(Application.persistentDataPath + "/savedGames.gd");
		BinaryWriter writer = new BinaryWriter(file);

		writer.Write(savedGame.objects.Count);
		foreach (KeyValuePair<int, string> pair in savedGame.objects)
		{
			writer.Write(pair.Key);
			// A null value is written as an empty string, so it loads back empty rather than null.
			writer.Write(pair.Value ?? string.Empty);
		}
		writer.Close();
	}

	public static void Load()
	{
		if (File.Exists(Application.persistentDataPath + "/savedGames.gd"))
		{
			FileStream file = File.Open(Application.persistentDataPath + "/savedGames.gd", FileMode.Open);
			BinaryReader reader = new BinaryReader(file);

			Game game = new Game();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int key = reader.ReadInt32();
				game.objects[key] = reader.ReadString();
			}

			savedGame = game;
			reader.Close();
		}
	}

	public static bool SaveFileExists()
	{
		return File.Exists(Application.persistentDataPath + "/savedGames.gd");
	}
}
