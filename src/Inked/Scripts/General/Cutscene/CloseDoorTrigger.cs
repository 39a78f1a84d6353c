/*
 * Every frame Samuel is inside a box-shaped trigger, switches each listed door that is not at its
 * start state.
 */
using UnityEngine;

public class CloseDoorTrigger : MonoBehaviour
{
    public SwitchableDoor[] switchableDoor;
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    private Bounds triggerBounds;
    
    private void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    private void Update()
    {
        if (triggerBounds.Contains(Samuel.samuelTran.position))
        {
            foreach (SwitchableDoor door in switchableDoor)
            {
                // Only doors that report they are not at start are switched. OnSwitch gets null
                // because no Switch object triggers this.
                if (!door.IsAtStart())
                {
                    door.OnSwitch(null);
                }
            }
        }
    }
}
