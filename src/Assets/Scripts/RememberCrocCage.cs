/// <summary>
/// Saves whether the CrocCage on the same object has caught its crocodile. On load it hands that
/// flag back to ResetCrocCage.
/// </summary>
public class RememberCrocCage : Remember
{
    public override void Save()
    {
        SaveLoadData objectData = GetObjectData();

        if (objectData != null)
            SaveObject(objectData);
        else
            UnityEngine.Debug.Log("SaveLoad component missing", gameObject);
    }

    public override void Load()
    {
        SaveLoadData objectData = LoadObject<SaveLoadData>();

        // With no stored entry the cage is left as it is.
        if (objectData == null)
            return;

        bool success = SetObjectData(objectData);

        if (!success)
            UnityEngine.Debug.Log("SaveLoad component missing", gameObject);
    }

    private SaveLoadData GetObjectData()
    {
        // A missing CrocCage makes both Save and Load log a message instead of reading or
        // resetting anything.
        if (GetComponent<CrocCage>() == null)
            return null;

        SaveLoadData objectData = new SaveLoadData();
        objectData.isCrocCaught = GetComponent<CrocCage>().IsCrocCaught();

        return objectData;
    }

    private bool SetObjectData(SaveLoadData objectData)
    {
        if (GetComponent<CrocCage>() == null)
            return false;

        GetComponent<CrocCage>().ResetCrocCage(objectData.isCrocCaught);

        return true;
    }

    public class SaveLoadData
    {
        public bool isCrocCaught;
    }
}
