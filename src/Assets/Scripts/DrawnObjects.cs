/*
 * Keeps a static reference to its own GameObject and clears the blue, red and green drawn objects
 * through ObjectsScript.
 */
using UnityEngine;

public class DrawnObjects : MonoBehaviour
{
	public static GameObject drawnObjects;
	
    void Awake()
    {
        drawnObjects = gameObject;   
    }

    public static void DeleteAllObjects()
    {
        ObjectsScript.objectsScript.DeleteAllBlue();
        ObjectsScript.objectsScript.DeleteAllRed();
        ObjectsScript.objectsScript.DeleteAllGreen();
    }
}
