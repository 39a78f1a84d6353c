/*
 * Drives a balance scale and a rotating crane. Each frame an overlap box on the scale's platform
 * counts colliders to choose one of three tilt targets, and the weight and rail pieces follow
 * anchor points on the tilting scale. Only while the scale is fully up can a snapped-on character
 * turn the crane between 0 and 90 degrees. Turning carries any DrawnObject in the box around the
 * crane's pivot. An FMOD loop's Speed parameter rises while turning, and a one-shot plays shortly
 * after the scale drops from fully up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnCrane : SnapOnBase
{
    public Transform targetTransform;
    public bool invertMoveDirection = false;

    public Transform scaleTransform;
    public Transform scaleWeightTransform;
    public Transform scaleRailTransform;

    public Transform weightTransform;
    public Transform railTransform;

    public Vector3 platformPosition;
    public Vector3 platformDimensions;

    public Transform[] checkRailTransforms;

    [FMODUnity.EventRefAttribute]
    public string soundClipMove = "event:/Inked/Act 2/Desert/Railroad/Rail piece scale turning";
    [FMODUnity.EventRefAttribute]
    public string soundClipHit = "event:/Inked/Act 2/Desert/Railroad/Rail piece drop";
    FMOD.Studio.EventInstance soundEvent;
    FMOD.Studio.ParameterInstance soundParam;

    private Vector3 camForward;
    private Vector3 camRight;
    /// <summary>
    /// Accumulated crane rotation in degrees, kept roughly within 0..90 by the guards in Update. It
    /// can overshoot by one frame's step.
    /// </summary>
    private float turnAngle = 0f;
    private bool isUp = false;
    private bool isHalfUp = false;
    /// <summary>
    /// Rest tilt of the scale, captured once so the tilt targets are relative to it.
    /// </summary>
    private float startScaleRotX;

    public override void Start()
    {
        base.Start();

        camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
        camRight = CameraFollow.mainCamera.transform.right;

        OverrideUseHandParent(targetTransform);

        startScaleRotX = scaleTransform.eulerAngles.x;

        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClipMove);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.getParameter("Speed", out soundParam);
        soundEvent.start();
    }

    public override void Update()
    {
        base.Update();

        // The weight and rail follow anchor points on the scale, so they move with its tilt.
        weightTransform.position = scaleWeightTransform.position;
        railTransform.position = scaleRailTransform.position;

        // Three or more colliders in the platform box raise the scale fully, exactly two raise it
        // slightly, and fewer leave it at rest. Anything at a rail check point keeps the scale
        // from rising.
        Collider[] colliders = Physics.OverlapBox(scaleWeightTransform.position + platformPosition, platformDimensions / 2f);
        if (colliders.Length > 2 && !IsObjectOnRail())
        {
            isUp = true;
            isHalfUp = false;
        }
        else if (colliders.Length > 1 && !IsObjectOnRail())
        {
            isUp = false;
            isHalfUp = true;
        }
        else
        {
            if (isUp)
            {
                // Leaving the fully up state starts the delayed drop sound. This fires once per
                // drop because isUp is cleared right after.
                StartCoroutine(PlayHitSound());
            }

            isUp = false;
            isHalfUp = false;
        }

        Vector3 scaleEuler = scaleTransform.eulerAngles;
        // eulerAngles reports 0..360, so the x angle is rewritten relative to the rest tilt.
        // Example: with rest 0, a reading of 350 becomes -10, so moving toward -20 takes 10
        // degrees instead of swinging the long way round.
        scaleEuler.x = startScaleRotX + Mathf.DeltaAngle(startScaleRotX, scaleEuler.x);

        if (isUp)
        {
            // Full tilt is 20 degrees below rest, reached at 25 degrees per second. Half tilt is 2
            // degrees at 5 degrees per second, and the return to rest runs at 25 degrees per
            // second.
            scaleTransform.eulerAngles = Vector3.MoveTowards(scaleEuler, new Vector3(startScaleRotX - 20, scaleTransform.eulerAngles.y, scaleTransform.eulerAngles.z), 25f * Time.deltaTime);
        }
        else
        {
            if (isHalfUp)
            {
                scaleTransform.eulerAngles = Vector3.MoveTowards(scaleEuler, new Vector3(startScaleRotX - 2, scaleTransform.eulerAngles.y, scaleTransform.eulerAngles.z), 5f * Time.deltaTime);
            }
            else
            {
                scaleTransform.eulerAngles = Vector3.MoveTowards(scaleEuler, new Vector3(startScaleRotX, scaleTransform.eulerAngles.y, scaleTransform.eulerAngles.z), 25f * Time.deltaTime);
            }
        }

        if (isSnappedOn)
        {
            Vector2 moveDir = InkedInput.GetMoveDirection();
            float moveX = moveDir.x;
            float moveY = moveDir.y;
            Vector3 craneMoveDir = moveY * camForward + moveX * camRight;
            Vector3 target = targetTransform.position;
            target.y = Samuel.samuelTran.position.y;
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, target, 2f * Time.deltaTime);
            Vector3 vector = transform.position - Samuel.samuelTran.position;
            // Rotating the character-to-crane vector by 90 degrees gives the tangent of the circle
            // around the crane. The input's angle to that tangent decides how the character faces
            // and animates.
            Vector3 fwd = Quaternion.Euler(0, 90, 0) * vector;
            float rotAngle = Vector3.Angle(craneMoveDir, fwd);
			Vector3 localDir = Samuel.samuelTran.InverseTransformDirection(Quaternion.Euler(0f, 90f - rotAngle, 0f) * vector);
			float angle = Mathf.Atan2(localDir.x, localDir.z);
			Samuel.samuelTran.Rotate(0f, angle * 360f * Time.deltaTime, 0f);

            float raverAngleInput = 1 - rotAngle / 90f;
            float inputSam = 1 - Vector3.Angle(craneMoveDir, vector) / 90f;
            // raverAngleInput is 1 for input along the tangent and -1 against it; it is scaled by
            // 2.5 for the second animator value.
            Samuel.samuelController.UpdateAnimatorOverride(inputSam, 2.5f * raverAngleInput);

            // Reset each snapped frame, so the loop stays silent unless a turn step below raises
            // it.
            soundParam.setValue(0);

            float rotSpeed = 20f;
            // Turning needs the scale fully up. The direction comes from the sign of the input's
            // world z, swapped by invertMoveDirection.
            if (isUp && IsMoveValid(craneMoveDir, true))
            {
                if (turnAngle < 90f)
                {
                    turnAngle += rotSpeed * Time.deltaTime;
                    transform.Rotate(rotSpeed * Time.deltaTime * Vector3.up, Space.World);

                    soundParam.setValue(20);
                    foreach (var col in colliders)
                    {
                        if (col.GetComponent<DrawnObject>() != null)
                        {
                            // Objects in the box are rotated about the crane pivot by the same
                            // step so they ride along. Only objects with a DrawnObject component
                            // are moved.
                            col.transform.RotateAround(transform.position, Vector3.up, rotSpeed * Time.deltaTime);
                        }
                    }
                }
            }
            else if (isUp && IsMoveValid(craneMoveDir, false))
            {
                if (turnAngle > 0)
                {
                    turnAngle -= rotSpeed * Time.deltaTime;
                    transform.Rotate(-rotSpeed * Time.deltaTime * Vector3.up, Space.World);

                    soundParam.setValue(20);
                    foreach (var col in colliders)
                    {
                        if (col.GetComponent<DrawnObject>() != null)
                        {
                            col.transform.RotateAround(transform.position, Vector3.up, -rotSpeed * Time.deltaTime);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// True if any check point has a collider within 0.5 units. An empty array gives false.
    /// </summary>
    bool IsObjectOnRail()
    {
        foreach (var checkRailTransform in checkRailTransforms)
        {
            if (Physics.CheckSphere(checkRailTransform.position, 0.5f))
                return true;
        }
        return false;
    }

    IEnumerator PlayHitSound()
    {
        // The hit sound waits 0.7 seconds after the scale leaves full tilt.
        yield return new WaitForSeconds(0.7f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipHit, transform.position);
    }

    public override void SnapOn()
    {
        base.SnapOn();
    }

    public override void CancelSnapOn()
    {
        base.CancelSnapOn();

        soundParam.setValue(0);
    }

    /// <summary>
    /// Same sign-of-z rule as the other snap-on movers, with no phase or enable check.
    /// </summary>
    public bool IsMoveValid(Vector3 move, bool greaterThen)
    {
        if (greaterThen)
        {
            if (move.z > 0 && !invertMoveDirection)
                return true;
            else if (move.z < 0 && invertMoveDirection)
                return true;
        }
        else
        {
            if (move.z < 0 && !invertMoveDirection)
                return true;
            else if (move.z > 0 && invertMoveDirection)
                return true;
        }
        return false;
    }

    public float GetAngle()
    {
        return turnAngle;
    }

    public bool IsUp()
    {
        return isUp;
    }

    public override void OnDestroy()
    {
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }

        base.OnDestroy();
    }
}
