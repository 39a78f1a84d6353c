/*
 * Slows Samuel while he is within triggerRadius of this object by setting his run speed to his
 * walk speed. It restores the run speed read at Start once he is farther away; at a distance of
 * exactly triggerRadius neither branch runs.
 */
using UnityEngine;

public class DesertMud : MonoBehaviour
{
    public float triggerRadius;
    
    private float startRunSpeed;
    private bool isIn;

    private void Start()
    {
        startRunSpeed = Samuel.samuelController.runSpeed;
    }

    private void Update()
    {
        if (!isIn && Vector3.Distance(Samuel.samuelTran.position, transform.position) < triggerRadius)
        {
            isIn = true;
            Samuel.samuelController.runSpeed = Samuel.samuelController.walkSpeed;
        }
        else if (isIn && Vector3.Distance(Samuel.samuelTran.position, transform.position) > triggerRadius)
        {
            isIn = false;
            Samuel.samuelController.runSpeed = startRunSpeed;
        }
    }
}
