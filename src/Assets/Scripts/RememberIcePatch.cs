/// <summary>
/// Gives an IcePatch on the same object a save entry with no fields. Save stores that entry, and
/// Load calls ResetIcePatch whenever an entry is found.
/// </summary>
public class RememberIcePatch : Remember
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
        // Without an IcePatch the result is null, so Save writes nothing and logs a message.
        // SetObjectData likewise returns false, so Load also logs.
        if (GetComponent<IcePatch>() == null)
            return null;

        SaveLoadData objectData = new SaveLoadData();

        return objectData;
    }

    private bool SetObjectData(SaveLoadData objectData)
    {
        if (GetComponent<IcePatch>() == null)
            return false;

        GetComponent<IcePatch>().ResetIcePatch();

        return true;
    }

    public class SaveLoadData
    {
    }
}
