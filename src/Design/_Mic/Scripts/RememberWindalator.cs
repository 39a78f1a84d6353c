/*
 * Persists whether a Windalator on the same GameObject is done. Save puts the IsDone result into a
 * SaveLoadData record for the inherited SaveObject, and Load sends the loaded flag to
 * ResetWindalator. Without a Windalator component, Save stores nothing, Load changes nothing, and
 * both log a message.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using Rewired;
using UnityEngine;

// data persistency of an element
// puzzle element: an element that have a change of state depending on a puzzle. 
public class RememberWindalator : Remember
{
    // data structure to save and load
    public class SaveLoadData
    {
        public bool isDone;
    }

    public RememberWindalator()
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
            // Nothing was loaded, so the Windalator is not reset and no message is logged.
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
        if (this.GetComponent<Windalator>() == null)
        {
            return null;
        }
        SaveLoadData saveLoadData = new SaveLoadData();
        saveLoadData.isDone = this.GetComponent<Windalator>().IsDone();
        return saveLoadData;
    }

    bool SetObjectData(SaveLoadData objectData)
    {
        if (this.GetComponent<Windalator>() == null)
        {
            return false;
        }
        // The saved flag is passed back as is, so the reset receives the same done state that
        // IsDone reported at save time.
        this.GetComponent<Windalator>().ResetWindalator(objectData.isDone);
        return true;
    }

}
