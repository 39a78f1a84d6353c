/*
 * Stores whether the FinalFightThirdWave on this object is in progress, using the inherited
 * SaveObject and LoadObject<T>, and hands that flag back to its ResetPuzzle on load. When nothing
 * was loaded, Load returns without a message. When the component is absent, Save writes nothing,
 * Load applies nothing, and both log.
 */
using UnityEngine;

public class RememberFinalFightThirdWave : Remember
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
		if (GetComponent<FinalFightThirdWave>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();
		objectData.isInProgress = GetComponent<FinalFightThirdWave>().IsInProgress();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<FinalFightThirdWave>() == null)
		{
			return false;
		}

		GetComponent<FinalFightThirdWave>().ResetPuzzle(objectData.isInProgress);

		return true;
	}
}
