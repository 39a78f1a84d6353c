/*
 * Saves whether the TwoDElevator on this object is done, as one bool, and on load gives that bool
 * to its ResetPuzzle. Load returns silently when LoadObject<T> yields null. When the elevator
 * component is missing, Save skips storing, Load skips resetting, and both log a message.
 */
using UnityEngine;

public class RememberTwoDElevator : Remember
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
		if (GetComponent<TwoDElevator>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();
		objectData.isDone = GetComponent<TwoDElevator>().IsDone();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<TwoDElevator>() == null)
		{
			return false;
		}

		GetComponent<TwoDElevator>().ResetPuzzle(objectData.isDone);

		return true;
	}
}
