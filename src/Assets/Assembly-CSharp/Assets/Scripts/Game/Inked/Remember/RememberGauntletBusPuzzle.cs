/*
 * Persists whether the GauntletBusPuzzle on this object is done, as a single-bool SaveLoadData,
 * and on load passes that bool to the puzzle's ResetPuzzle. Load returns quietly when
 * LoadObject<T> yields null. A missing puzzle component makes Save skip the write and Load skip
 * the reset, each logging a message.
 */
using UnityEngine;

public class RememberGauntletBusPuzzle : Remember
{
	public class SaveLoadData
	{
		public bool isDone;
	}

	public override void Save()
	{
		SaveLoadData objectData = GetObjectData();

		if (objectData != null)
		{
			SaveObject(objectData);
		}
		else
		{
			Debug.Log("SaveLoad component missing", gameObject);
		}
	}

	public override void Load()
	{
		SaveLoadData objectData = LoadObject<SaveLoadData>();

		if (objectData == null)
		{
			return;
		}

		bool result = SetObjectData(objectData);

		if (!result)
		{
			Debug.Log("SaveLoad component missing", gameObject);
		}
	}

	SaveLoadData GetObjectData()
	{
		if (GetComponent<GauntletBusPuzzle>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();
		objectData.isDone = GetComponent<GauntletBusPuzzle>().IsDone();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<GauntletBusPuzzle>() == null)
		{
			return false;
		}

		GetComponent<GauntletBusPuzzle>().ResetPuzzle(objectData.isDone);

		return true;
	}
}
