/*
 * Turns this object's collider off while the player is drawing one of the listed sketch types, and
 * turns it back on when drawing ends. It compares the value of ObjectsScript.IsAdding with a
 * cached flag, so the collider is changed only when that value changes.
 */
using UnityEngine;

public class ColliderOffWhenDrawing : MonoBehaviour
{
    [Tooltip("Collider will be on/off only when drawing these objects. If left empty, it will be on/off when drawing anything.")]
    public Sketch.SketchType[] objectTypes;

    private bool isColliderOn;

    private void Start()
    {
        // Because this flag is taken from the collider's starting state, a collider that starts
        // disabled is switched on by the first frame without drawing.
        isColliderOn = GetComponent<Collider>().enabled;
    }

    private void Update()
    {
        if(isColliderOn && ObjectsScript.objectsScript.IsAdding() && IsCorrectObject())
        {
            isColliderOn = false;
            GetComponent<Collider>().enabled = false;
        } else if (!isColliderOn && !ObjectsScript.objectsScript.IsAdding())
        {
            isColliderOn = true;
            GetComponent<Collider>().enabled = true;
        }
    }

    private bool IsCorrectObject()
    {
        if (objectTypes.Length == 0)
            return true;

        foreach (Sketch.SketchType st in objectTypes)
        {
            // Each sketch type is compared by its integer value with the index of the last drawn
            // object.
            if ((int)st == ObjectsScript.objectsScript.LastDrawnIndex())
                return true;
        }

        return false;
    }
}
