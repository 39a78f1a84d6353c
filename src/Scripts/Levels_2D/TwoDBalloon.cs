/*
 * Runs once when Samuel's position enters a box offset from this object. It switches the plane
 * paper and the invisible door and changes the elevator background camera's culling mask. For the
 * next 5.1 seconds the player can neither move nor restart from a checkpoint.
 */
using UnityEngine;
using System.Collections;

public class TwoDBalloon : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public SwitchableDoor planePaper;

    public SwitchableDoor invisibleDoor;

    Bounds triggerBounds;
    bool isDoneTrigger;

    public LayerMask elevatorBackgroundCameraLayerMask;
    public Camera elevatorBackgroundCamera;

    // Use this for initialization
    void Start()
    {
        // The bounds are built once at Start, so moving the object later does not move the
        // trigger. triggerDimensions is the full size of the box, not half of it.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            StartCoroutine(FlyPlane());
            elevatorBackgroundCamera.cullingMask = elevatorBackgroundCameraLayerMask.value;
        }
    }

    IEnumerator FlyPlane()
    {
        InkedUI.SetCanRestartCheckpoint(false);
        Samuel.samuelController.CanControl(false);
        planePaper.OnSwitch(null);
        invisibleDoor.OnSwitch(null);
        yield return new WaitForSeconds(5.1f);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanControl(true);
    }
}
