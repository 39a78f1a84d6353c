/*
 * Persists the isSwitched flag of a SwitchAreatrigger on the same GameObject. Save copies the
 * public field straight into a SaveLoadData record for the inherited SaveObject. Load passes the
 * loaded flag to ResetSwitch rather than setting the field directly. A missing component logs a
 * message in either direction.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using Rewired;
using UnityEngine;

// data persistency of an element
public class RememberSwitchAreatrigger : Remember
{
    // data structure to save and load
    public class SaveLoadData
    {
        public bool isSwitched;
    }

    public RememberSwitchAreatrigger()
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
            // A null record leaves the switch as it is and logs nothing.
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
        if (this.GetComponent<SwitchAreatrigger>() == null)
        {
            return null;
        }
        SaveLoadData saveLoadData = new SaveLoadData();
        // Read straight from the public field, while the restore goes through ResetSwitch.
        saveLoadData.isSwitched = this.GetComponent<SwitchAreatrigger>().isSwitched;
        return saveLoadData;
    }

    bool SetObjectData(SaveLoadData objectData)
    {
        if (this.GetComponent<SwitchAreatrigger>() == null)
        {
            return false;
        }
        this.GetComponent<SwitchAreatrigger>().ResetSwitch(objectData.isSwitched);
        return true;
    }

}
