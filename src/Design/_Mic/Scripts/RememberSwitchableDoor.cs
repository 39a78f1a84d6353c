/*
 * Persists a SwitchableDoor on the same GameObject, with rememberType choosing what loading does.
 * Save always stores IsAtStart, whatever the mode. On load, CurrentState passes that stored flag
 * to ResetDoor, while StartState ignores it and calls ResetDoor(true). A null loaded record or a
 * missing door skips the reset.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using Rewired;
using UnityEngine;

public class RememberSwitchableDoor : Remember
{
    /// <summary>
    /// Read only in SetObjectData, so changing it affects loading alone; saving is the same in both
    /// modes.
    /// </summary>
    public RememberType rememberType;
    public enum RememberType
    {
        // save and load the door state
        CurrentState,
        // return the door to the default state
        StartState,
    }

    // data structure to save and load
    public class SaveLoadData
    {
        public bool isAtStart;
    }

    public RememberSwitchableDoor()
    {
    }

    public override void Save()
    {
        SaveLoadData saveLoadData = this.GetObjectData();
        if (saveLoadData != null)
        {
            this.SaveObject<SaveLoadData>(saveLoadData);
        }
        else
        {
            Debug.Log("SaveLoad component missing", this.gameObject);
        }
    }

    public override void Load()
    {
        SaveLoadData loadedSaveLoadData = this.LoadObject<SaveLoadData>();
        if (loadedSaveLoadData == null)
        {
            // No record means ResetDoor is not called, even in StartState.
            return;
        }
        bool hasSetObjectData = this.SetObjectData(loadedSaveLoadData);
        if (hasSetObjectData == false)
        {
            Debug.Log("SaveLoad component missing", this.gameObject);
        }
    }

    SaveLoadData GetObjectData()
    {
        if (this.GetComponent<SwitchableDoor>() == null)
        {
            return null;
        }
        SaveLoadData saveLoadData = new SaveLoadData();
        saveLoadData.isAtStart = this.GetComponent<SwitchableDoor>().IsAtStart();
        return saveLoadData;
    }

    bool SetObjectData(SaveLoadData objectData)
    {
        if (this.GetComponent<SwitchableDoor>() == null)
        {
            return false;
        }
        if (this.rememberType == RememberType.CurrentState)
        {
            this.GetComponent<SwitchableDoor>().ResetDoor(objectData.isAtStart);
        }
        else
        {
            // For example, in StartState a door saved with isAtStart false is still reset with
            // true here.
            this.GetComponent<SwitchableDoor>().ResetDoor(true);
        }
        return true;
    }

}
