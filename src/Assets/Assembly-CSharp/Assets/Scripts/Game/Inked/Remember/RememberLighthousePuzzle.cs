/*
 * Records whether the LighthousePuzzle on this object is done, sending a one-flag SaveLoadData to
 * the inherited SaveObject, and on load calls ResetPuzzle with the stored flag. If LoadObject<T>
 * returns null, Load does nothing. If the puzzle component is absent, Save and Load each log a
 * message instead of acting.
 */
using UnityEngine;

public class RememberLighthousePuzzle : Remember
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
		if (GetComponent<LighthousePuzzle>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();
		objectData.isDone = GetComponent<LighthousePuzzle>().IsDone();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<LighthousePuzzle>() == null)
		{
			return false;
		}

		GetComponent<LighthousePuzzle>().ResetPuzzle(objectData.isDone);

		return true;
	}
}
