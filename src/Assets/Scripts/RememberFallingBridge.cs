/// <summary>
/// Saves the isDone flag reported by the FallingBridge on the same object. On load it passes that
/// flag to ResetBridge.
/// </summary>
public class RememberFallingBridge : Remember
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

        // With no stored entry the bridge is left untouched.
        if (objectData == null)
            return;

        bool success = SetObjectData(objectData);

        if (!success)
            UnityEngine.Debug.Log("SaveLoad component missing", gameObject);
    }

    private SaveLoadData GetObjectData()
    {
        // A missing FallingBridge makes Save skip storing and makes both Save and Load log a
        // message.
        if (GetComponent<FallingBridge>() == null)
            return null;

        SaveLoadData objectData = new SaveLoadData();
        objectData.isDone = GetComponent<FallingBridge>().IsDone();

        return objectData;
    }

    private bool SetObjectData(SaveLoadData objectData)
    {
        if (GetComponent<FallingBridge>() == null)
            return false;

        GetComponent<FallingBridge>().ResetBridge(objectData.isDone);

        return true;
    }

    public class SaveLoadData
    {
        public bool isDone;
    }
}
