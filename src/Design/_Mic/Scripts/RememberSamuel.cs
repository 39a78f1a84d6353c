/*
 * Persists a respawn position for Samuel. A Samuel component on this GameObject decides whether
 * anything is saved or applied. The value itself is read from Samuel.respawnPos and written back
 * through Samuel.SetRespawnPosition, not through the component that was found. Load then calls
 * Samuel.SamRedraw once the position is set.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using Rewired;
using UnityEngine;

public class RememberSamuel : Remember
{
    // data structure to save and load
    public class SaveLoadData
    {
        public Vector3 position;
    }

    public RememberSamuel()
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
            // No record was loaded, so the respawn position stays as it is.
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
        if (this.GetComponent<Samuel>() == null)
        {
            return null;
        }
        SaveLoadData saveLoadData = new SaveLoadData();
        saveLoadData.position = Samuel.respawnPos;
        return saveLoadData;
    }

    bool SetObjectData(SaveLoadData objectData)
    {
        if (this.GetComponent<Samuel>() == null)
        {
            return false;
        }
        Samuel.SetRespawnPosition(objectData.position);
        // Runs after SetRespawnPosition, so the redraw happens only once the loaded position has
        // been applied.
        Samuel.SamRedraw();
        return true;
    }

}
