/// <summary>
/// Saves four charge counts, six wheel-object flags and the blower-turbine flag from ObjectsScript.
/// Load passes them back in one call to LoadObjectsScript.
/// </summary>
public class RememberObjectsScript : Remember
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
        if (GetComponent<ObjectsScript>() == null)
            return null;

        // The GetComponent check only confirms that an ObjectsScript is on this object; the values
        // themselves come from the static ObjectsScript.objectsScript instance.
        SaveLoadData objectData = new SaveLoadData();

        // The loop bounds 4 and 6 match the array sizes in SaveLoadData, so changing one requires
        // changing the other. chargesLeft is filled from ChargesMax.
        for (int i = 0; i < 4; i++)
            objectData.chargesLeft[i] = ObjectsScript.objectsScript.ChargesMax(i);

        for (int i = 0; i < 6; i++)
            objectData.wheelObjectsActive[i] = ObjectsScript.objectsScript.WheelObjectsActive(i);

        objectData.isBlowerTurbine = ObjectsScript.objectsScript.IsBlowerTurbine();

        return objectData;
    }

    private bool SetObjectData(SaveLoadData objectData)
    {
        if (GetComponent<ObjectsScript>() == null)
            return false;

        ObjectsScript.objectsScript.LoadObjectsScript(objectData.chargesLeft, objectData.wheelObjectsActive, objectData.isBlowerTurbine);

        return true;
    }

    public class SaveLoadData
    {
        public int[] chargesLeft = new int[4];
        public bool[] wheelObjectsActive = new bool[6];
        public bool isBlowerTurbine;
    }
}
