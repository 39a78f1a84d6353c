/*
 * Slides a door along a fixed local offset as the character pulls or pushes it. Progress from 0 to
 * 1 maps linearly from the start local position to start plus finalPosOffset. It changes at
 * doorMoveSpeed per second while the input has the right world z sign. Facing and animation input
 * are reduced to three states, and with snapOffWhenDone the door disables further snapping once
 * nearly open. An FMOD loop and joystick rumble run only while the door moves.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnDoor : SnapOnBase
{
    /// <summary>
    /// Offset from the door's position where the character is held while snapped on.
    /// </summary>
    public Vector3 targetPosition;

    public Vector3 finalPosOffset;
    public Transform useHandTransform;
    /// <summary>
    /// Progress per second. Example: 0.3 takes about 3.3 seconds to go from closed to open.
    /// </summary>
    public float doorMoveSpeed = 0.3f;
    public bool invertMoveDirection = false;
    public bool snapOffWhenDone;

    // Audio for birdsong cage
    [FMODUnity.EventRefAttribute]
    public string doorOpeningClip = "event:/Inked/General/Global objects and events/Birds/Birdcage opening";
    FMOD.Studio.EventInstance doorOpeningEvent;
    FMOD.Studio.ParameterInstance doorOpeningParam;

    private Vector3 camForward;
    private Vector3 camRight;
    private float finalPosProgress;
    private Vector3 startPos;
    
    public override void Start()
    {
        base.Start();

        // Local position is used so the door moves with its parent.
        startPos = transform.localPosition;

        camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
        camRight = CameraFollow.mainCamera.transform.right;

        OverrideUseHandParent(useHandTransform);

        // Play birdsong cage opening sfx
        FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
        attributes.position.x = transform.position.x;
        attributes.position.y = transform.position.y;
        attributes.position.z = transform.position.z;

        doorOpeningEvent = FMODUnity.RuntimeManager.CreateInstance(doorOpeningClip);
        doorOpeningEvent.set3DAttributes(attributes);
        doorOpeningEvent.getParameter("Speed", out doorOpeningParam);
        doorOpeningParam.setValue(0);
        doorOpeningEvent.start();
    }

    public override void Update ()
    {
        base.Update();

        if (isSnappedOn)
        {
            Vector2 moveDir = InkedInput.GetMoveDirection();
            float moveX = moveDir.x;
            float moveY = moveDir.y;
            Vector3 doorMoveDir = moveY * camForward + moveX * camRight;
            Vector3 target = transform.position + targetPosition;
            target.y = Samuel.samuelTran.position.y;
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, target, 2 * Time.deltaTime);
            Vector3 fwd = useHandTransform.forward;
            Vector3 fwdTest = Quaternion.Euler(0, 90, 0) * fwd;
            float rotAngle = Vector3.Angle(doorMoveDir, fwdTest);

            // Sorts the input's angle to the door tangent into 30, 90 or 150 degrees, giving three
            // facing poses instead of continuous turning.
            if (rotAngle > 100f)
            {
                rotAngle = 150f;
            }
            else if (rotAngle < 80f)
            {
                rotAngle = 30f;
            }
            else
            {
                rotAngle = 90f;
            }

            Vector3 localDir = Samuel.samuelTran.InverseTransformDirection(Quaternion.Euler(0f, 90f - rotAngle, 0f) * fwd);
			float angle = Mathf.Atan2(localDir.x, localDir.z);
			Samuel.samuelTran.Rotate(0f, angle * 360f * Time.deltaTime, 0f);

            // From those three values, 30 gives about 0.67 and becomes 1, 150 gives about -0.67
            // and becomes -1, and 90 gives 0.
            float inputSam = 1 - rotAngle / 90f;
            if (inputSam > 0.1f)
            {
                inputSam = 1;
            }

            if (inputSam < -0.1f)
            {
                inputSam = -1;
            }

            if (!canSnapOn)
            {
                inputSam = 0f;
            }
            Samuel.samuelController.UpdateAnimatorOverride(0f, 0.75f * inputSam);

            // Progress stops once it passes 1 or 0, possibly by one frame's step; Lerp clamps the
            // position.
            if (IsMoveValid(doorMoveDir, true) && finalPosProgress < 1f)
            {
                finalPosProgress += doorMoveSpeed * Time.deltaTime;

                // Starts playing birdsong cage opening sfx
                doorOpeningParam.setValue(2f);
                InkedInput.VibrateJoystick(this, 0.1f, 0f);
            }
            else if (IsMoveValid(doorMoveDir, false) && finalPosProgress > 0f)
            {
                finalPosProgress -= doorMoveSpeed * Time.deltaTime;

                // Starts playing birdsong cage opening sfx
                doorOpeningParam.setValue(2f);
                InkedInput.VibrateJoystick(this, 0.1f, 0f);
            }
            else
            {
                // Stops birdsong cage opening sfx
                doorOpeningParam.setValue(0);
                InkedInput.VibrateJoystick(this, 0f, 0f);
            }

            transform.localPosition = startPos + Vector3.Lerp(Vector3.zero, finalPosOffset, finalPosProgress);

            // Past 90 percent, disabling canSnapOn makes IsMoveValid and CheckSnapOn return false,
            // so the door stops and the animator gets 0.
            if (snapOffWhenDone && finalPosProgress > 0.9f)
            {
                canSnapOn = false;
            }
        }
    }

    public override bool CheckSnapOn()
    {
        // Range is measured to the hand transform, with no height check.
        return Samuel.isAlive && canSnapOn && Vector3.Distance(Samuel.samuelTran.position, useHandTransform.position) < snapDistance;
    }

    public bool IsMoveValid(Vector3 move, bool greaterThen)
    {
        // A disabled door accepts no movement in either direction.
        if (!canSnapOn)
            return false;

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

    public override void SnapOn ()
    {
        base.SnapOn();
    }

    public override void CancelSnapOn ()
    {
        base.CancelSnapOn();

        // Stops birdsong cage opening sfx
        doorOpeningParam.setValue(0);
        InkedInput.VibrateJoystick(this, 0f, 0f);
    }

    public float GetProgress()
    {
        return finalPosProgress;
    }

    public void SetProgress(float newProgress)
    {
        // Applies the position at once, since Update only repositions the door while snapped.
        // Values outside 0..1 are clamped by Lerp.
        finalPosProgress = newProgress;
        transform.localPosition = startPos + Vector3.Lerp(Vector3.zero, finalPosOffset, finalPosProgress);
    }
}
