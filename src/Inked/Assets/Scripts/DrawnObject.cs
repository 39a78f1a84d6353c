/*
 * Sends a delete request to the removal routine of the component that matches the drawn type.
 * Cube, Sphere, Ramp and Plank go to BlueObject, Blower and Turbine go to Blower, and Fire goes to
 * Fire; any other type does nothing.
 */
using UnityEngine;

public class DrawnObject : MonoBehaviour
{
    /// <summary>
    /// Must match a component on this object, or DeleteObject's GetComponent call finds nothing.
    /// </summary>
    public Sketch.SketchType drawnObjectType;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void DeleteObject() {
        if (drawnObjectType == Sketch.SketchType.Cube || drawnObjectType == Sketch.SketchType.Sphere || drawnObjectType == Sketch.SketchType.Ramp || drawnObjectType == Sketch.SketchType.Plank) {
            GetComponent<BlueObject>().OnBecameInvisible();
        }
        else if(drawnObjectType == Sketch.SketchType.Blower || drawnObjectType == Sketch.SketchType.Turbine){
            GetComponent<Blower>().OnBecameInvisible();
        }
        else if (drawnObjectType == Sketch.SketchType.Fire) {
            GetComponent<Fire>().OnBecameInvisible();
        }
    }
}
