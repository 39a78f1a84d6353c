/*
 * Lets Samuel grab a winch and wind it between 0 and winchMaxAngle by pushing forward or back,
 * rotating the winch in world space about rotationDirection. SnapOn picks the nearest grab point,
 * and Update keeps Samuel on it, turns him to its forward and sets an animator value from
 * winchAngle that mirrors for the second of two grab points. WinchProgress gives the fraction that
 * doors read, and SimulateSpin lets other code turn the winch.
 */
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnWinch : SnapOnBase
{
    public float winchMaxAngle = 360f;

    /// <summary>
    /// World-space axis. Winding up rotates by negative multiples of it, and winding down by
    /// positive ones.
    /// </summary>
    public Vector3 rotationDirection = Vector3.left;

    /// <summary>
    /// Swaps which sign of the forward input winds the winch up.
    /// </summary>
    public bool invertMoveDirection = false;

    public Transform[] snappedOnTargetTransforms;

    private Vector3 camForward;
    private Vector3 camRight;

    /// <summary>
    /// Winding angle in degrees. Bounds are checked before each step, so it can exceed 0 or
    /// winchMaxAngle by one frame's step.
    /// </summary>
    private float winchAngle = 0f;

    private Transform snappedOnTargetTransform;

    public override void Start()
    {
        base.Start();

        camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
        camRight = CameraFollow.mainCamera.transform.right;
    }

    public override void Update()
    {
        base.Update();

        if (isSnappedOn == true)
        {
            Vector2 moveDir = InkedInput.GetMoveDirection();
            float ih = moveDir.x;
            float iv = moveDir.y;

            Vector3 move = iv * camForward + ih * camRight;

            Vector3 targetPosition = snappedOnTargetTransform.position;
            targetPosition.y = Samuel.samuelTran.position.y;
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetPosition, 5f * Time.deltaTime);

            Vector3 targetForward = snappedOnTargetTransform.forward;
            Vector3 localRot = Samuel.samuelTran.InverseTransformDirection(targetForward);
            float angle = Mathf.Atan2(localRot.x, localRot.z);
            Samuel.samuelTran.Rotate(0, angle * 360f * Time.deltaTime, 0);

            float turnSpeed = 30;
            float turnMult = turnSpeed * Time.deltaTime;
            // Only the world z component of the camera-relative input counts, so a push purely
            // along world x turns nothing. The speed is 30 degrees per second.
            if ((move.z > 0 && invertMoveDirection == false) || (move.z < 0 && invertMoveDirection == true))
            {
                if (winchAngle < winchMaxAngle)
                {
                    winchAngle += turnMult;
                    transform.Rotate(-turnMult * rotationDirection, Space.World);
                }
            }
            else if ((move.z < 0 && invertMoveDirection == false) || (move.z > 0 && invertMoveDirection == true))
            {
                if (winchAngle > 0)
                {
                    winchAngle -= turnMult;
                    transform.Rotate(turnMult * rotationDirection, Space.World);
                }
            }

            // With exactly two grab points the sides get mirrored values. For example, at 45
            // degrees the first point gets 0.75 and the second gets 0.25. Any other count uses the
            // first formula.
            if (snappedOnTargetTransforms.Length == 2)
            {
                if (snappedOnTargetTransform == snappedOnTargetTransforms[0])
                {
                    Samuel.samuelController.UpdateAnimatorOverride(0f, 1f - winchAngle / 180f);
                }
                else
                {
                    Samuel.samuelController.UpdateAnimatorOverride(0f, winchAngle / 180f);
                }
            }
            else
            {
                Samuel.samuelController.UpdateAnimatorOverride(0f, 1f - winchAngle / 180f);
            }
        }
    }

    public override void SnapOn()
    {
        base.SnapOn();

        // Chooses the grab point nearest Samuel, keeping the earlier one on a tie. Index 0 is read
        // first, so at least one is required.
        snappedOnTargetTransform = snappedOnTargetTransforms[0];
        foreach (Transform snappedOnTargetTransform_ in snappedOnTargetTransforms)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, snappedOnTargetTransform_.position) < Vector3.Distance(Samuel.samuelTran.position, snappedOnTargetTransform.position))
            {
                snappedOnTargetTransform = snappedOnTargetTransform_;
            }
        }
    }
    public override void CancelSnapOn()
    {
        base.CancelSnapOn();
    }

    public float WinchAngle()
    {
        return winchAngle;
    }
    public float WinchProgress()
    {
        // Fraction wound, normally from 0 to 1. WinchDoor lerps its position with it, and a zero
        // winchMaxAngle divides by zero.
        return winchAngle / winchMaxAngle;
    }

    /// <summary>
    /// Drives the winch from other code. A positive speed raises winchAngle and rotates by the
    /// negative axis, like winding up, and a step is skipped once the matching bound is reached.
    /// </summary>
    public void SimulateSpin(float turnSpeed)
    {
        if ((turnSpeed < 0 && winchAngle > 0) || (turnSpeed > 0 && winchAngle < winchMaxAngle))
        {
            winchAngle += (turnSpeed * Time.deltaTime);
            transform.Rotate((-turnSpeed * Time.deltaTime) * rotationDirection, Space.World);
        }
    }
}
