/*
 * Saves whether the SwampCreatorRain on this object is done and, on load, calls its ResetPuzzle
 * with that flag. Data goes through the inherited SaveObject and LoadObject<T>. A null result
 * makes Load return quietly. If the component is missing, neither method acts and both log.
 */
using UnityEngine;

public class RememberSwampCreatorRain : Remember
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
		if (GetComponent<SwampCreatorRain>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();
		objectData.isDone = GetComponent<SwampCreatorRain>().IsDone();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<SwampCreatorRain>() == null)
		{
			return false;
		}

		GetComponent<SwampCreatorRain>().ResetPuzzle(objectData.isDone);

		return true;
	}
}
