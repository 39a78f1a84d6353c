/// <summary>
/// Saves whether the NewObject on the same object has been collected. On load it passes the flag to
/// SetCollected.
/// </summary>
public class RememberMasterObject : Remember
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
        // A missing NewObject makes Save skip storing, and both Save and Load log a message.
        if (GetComponent<NewObject>() == null)
            return null;

        SaveLoadData objectData = new SaveLoadData();
        objectData.isCollected = GetComponent<NewObject>().IsCollected();

        return objectData;
    }

    private bool SetObjectData(SaveLoadData objectData)
    {
        if (GetComponent<NewObject>() == null)
            return false;

        // Unlike the ink blob, both true and false are handed over, so a stored uncollected state
        // is applied as well.
        GetComponent<NewObject>().SetCollected(objectData.isCollected);

        return true;
    }

    public class SaveLoadData
    {
        public bool isCollected;
    }
}
