/*
 * Base for components that store their state as JSON under their id, in the global store when
 * isGlobal is set and in the local store otherwise.
 */
using UnityEngine;

public abstract class Remember : MonoBehaviour
{

	public bool multiSceneObject;
	public bool isGlobal;
	public int id;

    public abstract void Save();

	public abstract void Load();

	protected void SaveObject<T>(T objectData)
	{
		if(objectData != null)
		{
			string json = JsonUtility.ToJson(objectData);

			if(isGlobal)
				Game.currentGlobal.SaveObject(id, json);
			else
				Game.currentLocal.SaveObject(id, json);
		}
	}

	protected T LoadObject<T>()
	{
		string json = string.Empty;
		
		if(isGlobal)
			json = Game.currentGlobal.LoadObject(id);
		else
			json = Game.currentLocal.LoadObject(id);

		// An empty entry means nothing was saved, so callers get null for class types.
		if(json == string.Empty)
			return default(T);

		T objectData = JsonUtility.FromJson<T>(json);

		return objectData;
	}
}
