/*
 * Saves and restores a GameObject's position, rotation and scale. rememberLocalTransform picks
 * local or world position and rotation, while scale is always the local scale. rememberType
 * decides how often Save writes: CurrentState writes on every call, and StartState writes only on
 * the first call made on this instance. In StartState only that first snapshot ever reaches
 * SaveObject. Load applies whatever record LoadObject returns.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using Rewired;
using UnityEngine;

// data persistency of an element
// elements saved: 
// - the transform
public class RememberTransform : Remember
{
    /// <summary>
    /// Must have the same value when saving and loading, since the stored numbers carry no mark of
    /// which space they were taken in.
    /// </summary>
    public bool rememberLocalTransform;
    public RememberType rememberType;
    public enum RememberType
    {
        CurrentState,
        // return the element to their starting state
        StartState
    }
    /// <summary>
    /// Set on the first Save in either mode but checked only in StartState; as a private field of
    /// this instance it starts false for every new instance.
    /// </summary>
    private bool isRemembered = false;

    // data structure to save and load
    public class SaveLoadData
    {
        // save the transform
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }

    public RememberTransform()
    {
    }

    public override void Save()
    {
        if (this.rememberType == RememberType.StartState)
        {
            if (this.isRemembered == true)
            {
                // Example: in StartState the first Save happens at position (0,0,0) and the object
                // then moves to (5,0,0). This second Save returns here, so (0,0,0) stays the last
                // value passed to SaveObject.
                return;
            }
        }
        this.isRemembered = true;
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
        if (this.GetComponent<Transform>() == null)
        {
            return null;
        }
        SaveLoadData saveLoadData = new SaveLoadData();
        if (this.rememberLocalTransform == true)
        {
            saveLoadData.position = this.transform.localPosition;
            saveLoadData.rotation = this.transform.localRotation;
        }
        else
        {
            saveLoadData.position = this.transform.position;
            saveLoadData.rotation = this.transform.rotation;
        }
        saveLoadData.scale = this.transform.localScale;
        return saveLoadData;
    }

    bool SetObjectData(SaveLoadData objectData)
    {
        if (this.GetComponent<Transform>() == null)
        {
            return false;
        }
        if (this.rememberLocalTransform == true)
        {
            this.transform.localPosition = objectData.position;
            this.transform.localRotation = objectData.rotation;
        }
        else
        {
            this.transform.position = objectData.position;
            this.transform.rotation = objectData.rotation;
        }
        this.transform.localScale = objectData.scale;
        return true;
    }

}
