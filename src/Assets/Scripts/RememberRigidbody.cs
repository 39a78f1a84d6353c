/// <summary>
/// Saves the Rigidbody's mass, drag, angular drag, and its kinematic and gravity switches, and
/// writes them back on load. Velocity, position and rotation are not part of the record.
/// </summary>
public class RememberRigidbody : Remember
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

        // With no stored entry the body keeps its current settings.
        if (objectData == null)
            return;

        bool success = SetObjectData(objectData);

        if (!success)
            UnityEngine.Debug.Log("SaveLoad component missing", gameObject);
    }

    private SaveLoadData GetObjectData()
    {
        // Without a Rigidbody nothing is saved and a message is logged. SetObjectData returns
        // false in the same case, so Load logs too.
        if (GetComponent<UnityEngine.Rigidbody>() == null)
            return null;

        SaveLoadData objectData = new SaveLoadData();
        objectData.mass = GetComponent<UnityEngine.Rigidbody>().mass;
        objectData.drag = GetComponent<UnityEngine.Rigidbody>().drag;
        objectData.angularDrag = GetComponent<UnityEngine.Rigidbody>().angularDrag;
        objectData.isKinematic = GetComponent<UnityEngine.Rigidbody>().isKinematic;
        objectData.useGravity = GetComponent<UnityEngine.Rigidbody>().useGravity;

        return objectData;
    }

    private bool SetObjectData(SaveLoadData objectData)
    {
        if (GetComponent<UnityEngine.Rigidbody>() == null)
            return false;

        // Each property is written separately. For example, a saved isKinematic of true with
        // useGravity false restores a body that neither falls nor is moved by physics forces.
        GetComponent<UnityEngine.Rigidbody>().mass = objectData.mass;
        GetComponent<UnityEngine.Rigidbody>().drag = objectData.drag;
        GetComponent<UnityEngine.Rigidbody>().angularDrag = objectData.angularDrag;
        GetComponent<UnityEngine.Rigidbody>().isKinematic = objectData.isKinematic;
        GetComponent<UnityEngine.Rigidbody>().useGravity = objectData.useGravity;

        return true;
    }

    public class SaveLoadData
    {
        public float mass;
        public float drag;
        public float angularDrag;
        public bool isKinematic;
        public bool useGravity;
    }
}
