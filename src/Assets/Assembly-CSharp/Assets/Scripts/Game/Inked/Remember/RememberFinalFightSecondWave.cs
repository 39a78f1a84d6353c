/*
 * Saves and restores whether the FinalFightSecondWave on the same object is in progress, as a
 * one-flag SaveLoadData passed to the inherited SaveObject and LoadObject<T>. On load, ResetPuzzle
 * receives the stored flag. A null load result returns silently. If the component is missing, Save
 * stores nothing, Load changes nothing, and both log a message.
 */
using UnityEngine;

public class RememberFinalFightSecondWave : Remember
{
	public class SaveLoadData
	{
		public bool isInProgress;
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
		if (GetComponent<FinalFightSecondWave>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();
		objectData.isInProgress = GetComponent<FinalFightSecondWave>().IsInProgress();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<FinalFightSecondWave>() == null)
		{
			return false;
		}

		GetComponent<FinalFightSecondWave>().ResetPuzzle(objectData.isInProgress);

		return true;
	}
}
