/*
 * Ties the SwitchableWaterrise on this object into saving, even though its SaveLoadData has no
 * fields. Save stores an empty object whenever the component exists. On load, any non-null result
 * triggers the argument-free ResetPuzzle, so the presence of a saved entry is what Load reacts to,
 * not any value in it.
 */
using UnityEngine;

public class RememberSwitchableWaterrise : Remember
{
	public class SaveLoadData
	{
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
		if (GetComponent<SwitchableWaterrise>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<SwitchableWaterrise>() == null)
		{
			return false;
		}

		GetComponent<SwitchableWaterrise>().ResetPuzzle();

		return true;
	}
}
