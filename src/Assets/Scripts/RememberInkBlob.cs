/// <summary>
/// Saves whether the NewCharge on the same object has been collected, and restores that state on
/// load. A missing NewCharge makes Save skip storing, and both Save and Load log a message.
/// </summary>
public class RememberInkBlob : Remember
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

        if (objectData == null)
            return;

        bool success = SetObjectData(objectData);

        if (!success)
            UnityEngine.Debug.Log("SaveLoad component missing", gameObject);
    }

    private SaveLoadData GetObjectData()
    {
        if (GetComponent<NewCharge>() == null)
            return null;

        SaveLoadData objectData = new SaveLoadData();
        objectData.isCollected = GetComponent<NewCharge>().IsCollected();

        return objectData;
    }

    private bool SetObjectData(SaveLoadData objectData)
    {
        if (GetComponent<NewCharge>() == null)
            return false;

        // Only a collected flag acts: true calls RemoveBlob, while false leaves the blob as it
        // currently is.
        if (objectData.isCollected)
            GetComponent<NewCharge>().RemoveBlob();

        return true;
    }

    public class SaveLoadData
    {
        public bool isCollected;
    }
}
