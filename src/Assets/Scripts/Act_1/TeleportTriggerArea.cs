/*
 * Teleports Samuel to a target transform whenever he stands inside a box placed relative to this
 * object. It checks every frame, and the camera is moved by the same amount so its view of Samuel
 * stays the same.
 */
using System.Collections;
using UnityEngine;

public class TeleportTriggerArea : MonoBehaviour
{
    [Tooltip("Where the trigger should be relative to the object that teleports.")]
    public Vector3 triggerPosition;
    [Tooltip("The dimensions of the trigger.")]
    public Vector3 triggerDimensions;
    [Tooltip("Where to teleport the object.")]
    public Transform teleportTarget;

    private Bounds triggerBounds;

    private void Start()
    {
        // The box is fixed at Start. If the target lies inside the box, the teleport repeats every
        // frame.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger()
    {
        while (true)
        {
            if(triggerBounds.Contains(Samuel.samuelTran.position))
            {
                // The camera shift uses Samuel's old position, so it must come before Samuel is
                // moved. Done afterwards, the difference would be zero.
                CameraFollow.cameraFollow.transform.position += teleportTarget.position - Samuel.samuelTran.position;
                Samuel.samuelTran.position = teleportTarget.position;
            }

            yield return null;
        }
    }
}
