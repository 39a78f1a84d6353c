/*
 * Saves an empty SaveLoadData record whenever a SicknessEvent component sits on the same
 * GameObject. On load it calls ResetEvent for any non-null record. No event state is stored, so
 * the record only shows that a save happened, and the reset on load is the same whatever the
 * event's state was at save time.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using Rewired;
using UnityEngine;

public class RememberSicknessEvent : Remember
{
    // data structure to save and load
    public class SaveLoadData
    {

    }

    public RememberSicknessEvent()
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
        if (this.GetComponent<SicknessEvent>() == null)
        {
            return null;
        }
        SaveLoadData saveLoadData = new SaveLoadData();
        return saveLoadData;
    }

    bool SetObjectData(SaveLoadData objectData)
    {
        if (this.GetComponent<SicknessEvent>() == null)
        {
            return false;
        }
        // Runs for every non-null loaded record, since the record has no fields to pass or check.
        this.GetComponent<SicknessEvent>().ResetEvent();
        return true;
    }

}
