/*
 * Saves the progress of the two doors held by the InsidePoolDamOpenPuzzle on this object,
 * doorWaterSource and doorHole, as two floats read from GetProgress. On load it hands both back to
 * ResetPuzzle. A null load result returns without change. A missing puzzle component means nothing
 * is saved or applied, and a message is logged.
 */
using UnityEngine;

public class RememberInsidePoolDamOpenPuzzle : Remember
{
	public class SaveLoadData
	{
		public float doorWaterSourceProgress;
		public float doorHoleProgress;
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
		if (GetComponent<InsidePoolDamOpenPuzzle>() == null)
		{
			return null;
		}

		SaveLoadData objectData = new SaveLoadData();
		objectData.doorWaterSourceProgress = GetComponent<InsidePoolDamOpenPuzzle>().doorWaterSource.GetProgress();
		objectData.doorHoleProgress = GetComponent<InsidePoolDamOpenPuzzle>().doorHole.GetProgress();

		return objectData;
	}

	bool SetObjectData(SaveLoadData objectData)
	{
		if (GetComponent<InsidePoolDamOpenPuzzle>() == null)
		{
			return false;
		}

		// ResetPuzzle takes the water-source progress first and the hole progress second. Swapping
		// them would restore each door to the other one's saved position.
		GetComponent<InsidePoolDamOpenPuzzle>().ResetPuzzle(objectData.doorWaterSourceProgress, objectData.doorHoleProgress);

		return true;
	}
}
