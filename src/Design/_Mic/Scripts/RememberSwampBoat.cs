/*
 * Persists a swamp boat's world position and rotation plus an integer boat rotation. Saving needs
 * a SwampBoatBase on the GameObject. The transform is read from this GameObject, and boatRot comes
 * from a SwampBoatSailboat when one is also present. Loading passes all three values in one call
 * to SwampBoatBase.LoadSwampBoat.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using Rewired;
using UnityEngine;

public class RememberSwampBoat : Remember
{
    // data structure to save and load
    public class SaveLoadData
    {
        public Vector3 position;
        public Quaternion rotation;
        /// <summary>
        /// The sailboat's boatRotation, or 0 when the boat has no SwampBoatSailboat component.
        /// </summary>
        public int boatRot;
    }

    public RememberSwampBoat()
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
        if (this.GetComponent<SwampBoatBase>() == null)
        {
            return null;
        }
        SaveLoadData saveLoadData = new SaveLoadData();
        // World-space values, so position and rotation include any parent transform.
        saveLoadData.position = this.transform.position;
        saveLoadData.rotation = this.transform.rotation;
        if (this.GetComponent<SwampBoatSailboat>() != null)
        {
            saveLoadData.boatRot = this.GetComponent<SwampBoatSailboat>().boatRotation;
        }
        else
        {
            // A boat without a sailboat part still saves a value, so every record has boatRot set
            // and LoadSwampBoat receives 0 for it.
            saveLoadData.boatRot = 0;
        }
        return saveLoadData;
    }

    bool SetObjectData(SaveLoadData objectData)
    {
        if (this.GetComponent<SwampBoatBase>() == null)
        {
            return false;
        }
        this.GetComponent<SwampBoatBase>().LoadSwampBoat(objectData.position, objectData.rotation, objectData.boatRot);
        return true;
    }

}
