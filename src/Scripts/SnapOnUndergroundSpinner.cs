/*
 * Lets the character, once snapped on, turn a spinner by pushing the stick around it. The rotor
 * and the platform turn together, and turnAngle runs between 0 and maxTurnAngle. Update keeps
 * Samuel on the grab point that SnapOn chose and turns camera-relative input into a turn sign with
 * SpinnerMoveDirection. It also drives rumble and two FMOD events, and can unwind the rotor after
 * release. Glowstones near the platform are parented to it each frame so they ride along. Blocking
 * comes from a collision with a "Blue"-tagged object or from SetIsBlocked, and either one stops
 * the unwinding.
 */
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnUndergroundSpinner : SnapOnBase
{
    /// <summary>
    /// Upper bound of turnAngle in degrees. GetProgress divides by it, so a zero value makes
    /// progress infinite or NaN.
    /// </summary>
    public float maxTurnAngle = 270f;
    /// <summary>
    /// Radius around spinnerTransform within which a glowstone is parented to it each frame.
    /// </summary>
    public float spinnerRadius = 2f;

    /// <summary>
    /// Grab points. SnapOn reads index 0 first, so the array needs at least one entry.
    /// </summary>
    public Transform[] snappedOnTargetTransforms;
    public bool invertMoveDirection = false;

    /// <summary>
    /// When true, the rotor unwinds toward zero after release at 40 degrees per second. It waits
    /// until returnBackDelay seconds have passed since lastSnapOffTime and stops while either
    /// blocked flag is set.
    /// </summary>
    public bool returnBack = false;
    public float returnBackDelay = 0;

    /// <summary>
    /// Player turning rotates both spinnerRotor and spinnerTransform. The unwind and SimulateSpin
    /// rotate spinnerRotor alone, while ResetSpinner rotates both.
    /// </summary>
    public Transform spinnerRotor;

    public SwitchableBridgePuzzle pz;

    public Transform spinnerTransform;
    public Transform[] glowstoneTransforms;


    [EventRef]
    public string soundClip = "event:/Inked/Act 1/Turnstill/Winding";
    [EventRef]
    public string soundClip2 = "event:/Inked/Act 2/Desert/Door/Stone grind";

    private Vector3 camForward;
    private Vector3 camRight;

    /// <summary>
    /// Accumulated turn in degrees. The bound is checked before each step is added, so it can pass
    /// 0 or maxTurnAngle by up to one frame's step.
    /// </summary>
    private float turnAngle = 0f;

    private float lastSnapOffTime = 0;

    private bool isBlocked = false;
    private bool isFollowerBlocked = false;
    private GameObject lastBlock;

    private Transform snappedOnTargetTransform;

    private FMOD.Studio.EventInstance soundEvent;
    private FMOD.Studio.EventInstance soundEvent2;

    public override void Start()
    {
        base.Start();

        // Camera forward is flattened onto the ground plane and normalized so vertical input maps
        // to horizontal movement. Both axes are captured once here and are not refreshed if the
        // camera turns later.
        camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
        camRight = CameraFollow.mainCamera.transform.right;

        OverrideUseHandParent(transform.parent);

        // The winding event runs from Start onward with Speed 0 and is only driven through that
        // parameter afterwards.
        soundEvent = RuntimeManager.CreateInstance(soundClip);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.setParameterValue("Speed", 0f);
        soundEvent.start();

        // The grinding event is started and then faded out so it exists but stays inactive until
        // SnapOn restarts it paused.
        soundEvent2 = RuntimeManager.CreateInstance(soundClip2);
        RuntimeManager.AttachInstanceToGameObject(soundEvent2, transform, GetComponent<Rigidbody>());
        soundEvent2.start();
        soundEvent2.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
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

            // Samuel is eased toward the grab point at 5 units per second horizontally, keeping
            // his own height.
            Vector3 targetPosition = snappedOnTargetTransform.position;
            targetPosition.y = Samuel.samuelTran.position.y;
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetPosition, 5f * Time.deltaTime);

            Vector3 targetForward = snappedOnTargetTransform.forward;
            Vector3 localRot = Samuel.samuelTran.InverseTransformDirection(targetForward);
            // Atan2 gives the signed yaw error in radians, and scaling by 360*deltaTime turns it
            // into a proportional turn. For example, a 0.5 rad error at 60 fps turns him 3 degrees
            // this frame.
            float angle = Mathf.Atan2(localRot.x, localRot.z);
            Samuel.samuelTran.Rotate(0, angle * 360f * Time.deltaTime, 0);

            // An angle of 0 gives 1, 90 gives 0 and 180 gives -1. Outside a ±0.1 dead zone the
            // value is snapped to ±1, so the animator sees full forward or backward except near
            // perpendicular input.
            float dirMod = 1f - (Vector3.Angle(move, targetForward) / 90f);
            if (dirMod > 0.1f) dirMod = 1f;
            if (dirMod < -0.1f) dirMod = -1f;

            Samuel.samuelController.UpdateAnimatorOverride(dirMod, 0f);

            // Degrees per second while the player turns the spinner.
            float turnSpeed = 20;

            // A result of 1 raises turnAngle and rotates about negative world up. Any output that
            // is exactly 0 falls to the final else, which stops rumble and sound.
            if (SpinnerMoveDirection(move) == 1)
            {
                if (turnAngle < maxTurnAngle)
                {
                    turnAngle += (turnSpeed * Time.deltaTime);

                    spinnerRotor.Rotate(-(turnSpeed * Time.deltaTime) * Vector3.up, Space.World);
                    spinnerTransform.Rotate(-(turnSpeed * Time.deltaTime) * Vector3.up, Space.World);

                    // Rumble and the grinding sound run only while the angle is actually changing.
                    // Every stopping branch clears both.
                    InkedInput.VibrateJoystick(this, 0.1f, 0);

                    soundEvent.setParameterValue("Speed", 15f);
                    soundEvent2.setPaused(false);
                }
                else
                {
                    InkedInput.VibrateJoystick(this, 0, 0);

                    soundEvent.setParameterValue("Speed", 0f);
                    soundEvent2.setPaused(true);
                }
            }
            else if (SpinnerMoveDirection(move) == -1)
            {
                if (turnAngle > 0)
                {
                    turnAngle -= (turnSpeed * Time.deltaTime);

                    spinnerRotor.Rotate((turnSpeed * Time.deltaTime) * Vector3.up, Space.World);
                    spinnerTransform.Rotate((turnSpeed * Time.deltaTime) * Vector3.up, Space.World);

                    InkedInput.VibrateJoystick(this, 0.1f, 0);

                    soundEvent.setParameterValue("Speed", 15f);
                    soundEvent2.setPaused(false);
                }
                else
                {
                    InkedInput.VibrateJoystick(this, 0, 0);

                    soundEvent.setParameterValue("Speed", 0f);
                    soundEvent2.setPaused(true);
                }
            }
            else
            {
                InkedInput.VibrateJoystick(this, 0, 0);

                soundEvent.setParameterValue("Speed", 0f);
                soundEvent2.setPaused(true);
            }

            // The character is released if the parent is more than 0.3 below him or more than 0.5
            // above him. This is the same height band that CheckSnapOn requires.
            if (transform.parent.position.y - Samuel.samuelTran.position.y < -0.3f)
            {
                CancelSnapOn();
            }
            if (transform.parent.position.y - Samuel.samuelTran.position.y > 0.5f)
            {
                CancelSnapOn();
            }
        }
        else
        {
            // Unwind speed in degrees per second, twice the player turn speed.
            float returnSpeed = 40f;
            if (returnBack == true)
            {
                if (isBlocked == false && isFollowerBlocked == false)
                {
                    if (turnAngle > 0)
                    {
                        if (Time.time - lastSnapOffTime > returnBackDelay)
                        {
                            turnAngle -= (returnSpeed * Time.deltaTime);

                            spinnerRotor.Rotate((returnSpeed * Time.deltaTime) * Vector3.up, Space.World);
                        }
                    }
                }
            }
        }

        // Runs every frame whether or not anyone is snapped on. A glowstone outside the radius is
        // detached to the scene root.
        foreach (Transform glowStone in glowstoneTransforms)
        {
            if (Vector3.Distance(glowStone.position, spinnerTransform.position) < spinnerRadius)
            {
                glowStone.SetParent(spinnerTransform);
            }
            else
            {
                glowStone.SetParent(null);
            }
        }

        // A block is lifted only once the blocking object has been destroyed, which is when
        // Unity's null comparison becomes true.
        if (isBlocked == true)
        {
            if (lastBlock == null)
            {
                isBlocked = false;
            }
        }
    }

    /// <summary>
    /// Snapping requires the same height band used to release in Update, plus being alive,
    /// canSnapOn and closeness within snapDistance.
    /// </summary>
    public override bool CheckSnapOn()
    {
        if (transform.parent.position.y - Samuel.samuelTran.position.y < -0.3f)
        {
            return false;
        }

        if (transform.parent.position.y - Samuel.samuelTran.position.y > 0.5f)
        {
            return false;
        }

        return Samuel.isAlive && canSnapOn == true && Vector3.Distance(Samuel.samuelTran.position, transform.position) < snapDistance;
    }
    /// <summary>
    /// Marks the spinner blocked by the first colliding object whose tag begins with "Blue".
    /// Substring(0, 4) throws for tags shorter than four characters.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        if (isBlocked == false)
        {
            if (collision.gameObject.tag.Substring(0, 4).Equals("Blue"))
            {
                isBlocked = true;
                lastBlock = collision.gameObject;
            }
        }
    }

    public override void SnapOn()
    {
        base.SnapOn();

        // Picks the grab point nearest to Samuel, and on a tie the earlier one in the array wins.
        snappedOnTargetTransform = snappedOnTargetTransforms[0];
        foreach (Transform snappedOnTargetTransform_ in snappedOnTargetTransforms)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, snappedOnTargetTransform_.position) < Vector3.Distance(Samuel.samuelTran.position, snappedOnTargetTransform.position))
            {
                snappedOnTargetTransform = snappedOnTargetTransform_;
            }
        }

        // The grinding event is restarted paused so that Update can unpause it only while the
        // angle changes.
        soundEvent2.start();
        soundEvent2.setPaused(true);
    }
    public override void CancelSnapOn()
    {
        base.CancelSnapOn();

        // Timestamp for the returnBackDelay wait in the unwind branch of Update.
        lastSnapOffTime = Time.time;

        InkedInput.VibrateJoystick(this, 0, 0);

        // Asks the puzzle to re-evaluate glowstones now that the spinner has stopped being turned.
        pz.CheckGlowstoneBounds();

        soundEvent.setParameterValue("Speed", 0f);
        soundEvent2.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Returns 1, -1 or 0 depending on whether input pushes tangentially around the spinner, taking
    /// the spinner's centre as origin. It compares the input with the flattened direction to Samuel
    /// after that direction is yawed by -5 and +5 degrees. Whichever yaw brings it closer to the
    /// input gives the sign. Example: with Samuel due east of centre, -5 tilts (1,0,0) toward +z,
    /// so pushing north returns 1. Purely radial input returns 0, and zero input returns 0 early.
    /// </summary>
    public float SpinnerMoveDirection(Vector3 move)
    {
        if (move == Vector3.zero)
        {
            return 0;
        }
        Vector3 otherDir = Samuel.samuelTran.position - transform.position;
        otherDir.y = 0;

        Vector3 moveDir = move;

        Vector3 otherTurnedLeft = Quaternion.Euler(0, -5, 0) * otherDir;
        Vector3 otherTurnedRight = Quaternion.Euler(0, 5, 0) * otherDir;

        if (Vector3.Angle(otherTurnedLeft, moveDir) < Vector3.Angle(otherDir, moveDir))
        {
            return 1f;
        }
        else if (Vector3.Angle(otherTurnedRight, moveDir) < Vector3.Angle(otherDir, moveDir))
        {
            return -1f;
        }
        else
        {
            return 0;
        }
    }

    public float GetAngle()
    {
        return turnAngle;
    }
    public float GetProgress()
    {
        return turnAngle / maxTurnAngle;
    }

    /// <summary>
    /// Lets other code turn the rotor without the player. A positive speed raises turnAngle and
    /// rotates about negative world up, as player turning does, and each step is skipped once the
    /// matching bound is reached.
    /// </summary>
    public void SimulateSpin(float turnSpeed)
    {
        if ((turnSpeed < 0 && turnAngle > 0) || (turnSpeed > 0 && turnAngle < maxTurnAngle))
        {
            turnAngle += (turnSpeed * Time.deltaTime);
            spinnerRotor.Rotate((-turnSpeed * Time.deltaTime) * Vector3.up, Space.World);
        }
    }

    /// <summary>
    /// Sets the external block flag. It only suppresses the unwind and does not stop the player
    /// from turning.
    /// </summary>
    public void SetIsBlocked(bool newIsBlocked)
    {
        isFollowerBlocked = newIsBlocked;
    }

    /// <summary>
    /// Rotates both transforms by (old - new) degrees about world up so the visuals match the new
    /// angle under the same sign convention. Example: going from 90 to 0 rotates +90 and undoes the
    /// turn. The new value is not clamped.
    /// </summary>
    public void ResetSpinner(float newTurnAngle)
    {
        spinnerRotor.Rotate(((turnAngle - newTurnAngle) * Vector3.up), Space.World);
        spinnerTransform.Rotate(((turnAngle - newTurnAngle) * Vector3.up), Space.World);
        turnAngle = newTurnAngle;
    }
}
