/*
 * Lets Samuel grab a wheel and either roll it freely with physics or, in the well or hinge phase,
 * crank it in place. Update does not call base.Update. It handles the interact icon and the snap
 * toggle itself, then branches on wheelPhase. In the Free phase Samuel is kept on a circle around
 * the wheel opposite the push direction, force moves the rigidbody, and the wheel is held on edge
 * and yawed toward the input. Otherwise cranking changes wellAngle between 0 and 180, which drives
 * an animator parameter. SnapOn and CancelSnapOn lock and unlock rotation in the Free phase.
 */
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnWheel : SnapOnBase
{
    /// <summary>
    /// Scaled by 60*deltaTime below, so the push per second stays roughly constant across frame
    /// rates, using 60 fps as the reference.
    /// </summary>
    public float moveForce = 100;

    /// <summary>
    /// In the Free phase this is the radius Samuel keeps from the wheel centre. wellDistance is his
    /// offset along transform.up in the other phases.
    /// </summary>
    public float targetDistance = 1;
    public float wellDistance = 1;

    public WheelPhase wheelPhase;

    [EventRef]
    public string soundClip1 = "event:/Inked/Act 2/Desert/Well wheel/Wheel turn on sand";
    [EventRef]
    public string soundClip2 = "event:/Inked/Act 2/Desert/Well wheel/Wheel turn";

    public enum WheelPhase
    {
        Free,
        OnWell,
        OnHinge
    }

    private Vector3 camForward;
    private Vector3 camRight;

    private Rigidbody myRigidbody;

    /// <summary>
    /// Crank angle in degrees, kept near 0 to 180. It can pass either bound by one frame's step.
    /// </summary>
    private float wellAngle = 0;

    public override void Start()
    {
        base.Start();

        myRigidbody = GetComponent<Rigidbody>();
        camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
        camRight = CameraFollow.mainCamera.transform.right;
    }

    public override void Update()
    {
        if (isSnappedOn == false)
        {
            if (CheckSnapOn())
            {
                // The icon is shown as available only when nothing else is snapped or picked up.
                // Otherwise it appears in its second state and the button is ignored.
                if (SnapOnBase.anyObjectSnapped == false && Pickable.anyObjectPicked == false)
                {
                    interactIcon.EnableIcon(true, true);

                    if (InkedInput.InteractButtonDown())
                    {
                        SnapOn();
                    }
                }
                else
                {
                    interactIcon.EnableIcon(true, false);
                }
            }
            else
            {
                interactIcon.EnableIcon(false, true);
            }
        }
        else
        {
            // A second interact press releases the wheel, but only while canSnapOn is true.
            if (canSnapOn == true && InkedInput.InteractButtonDown())
            {
                CancelSnapOn();
            }
        }

        if (isSnappedOn == true)
        {
            Vector2 moveDir = InkedInput.GetMoveDirection();
            float ih = moveDir.x;
            float iv = moveDir.y;

            Vector3 move = iv * camForward + ih * camRight;

            if (wheelPhase == WheelPhase.Free)
            {
                // The target lies targetDistance behind the wheel relative to the push. With no
                // input, move.normalized is zero and the target becomes the wheel centre itself.
                Vector3 targetPosition = transform.position - move.normalized * targetDistance;
                targetPosition.y = Samuel.samuelTran.position.y;
                Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetPosition, Time.deltaTime * 1.75f);

                // Projects Samuel back onto the circle of radius targetDistance, so he orbits the
                // wheel instead of walking into it.
                Vector3 otherDirection = (Samuel.samuelTran.position - transform.position).normalized;
                Vector3 posCopy = transform.position + otherDirection * targetDistance;
                posCopy.y = Samuel.samuelTran.position.y;
                Samuel.samuelTran.position = posCopy;

                Vector3 otherDir = transform.position - Samuel.samuelTran.position;
                Vector3 otherDirLeft = Quaternion.Euler(0, 90f, 0) * otherDir;

                // mod is the angle between input and the tangent (0 to 180). Facing is the radial
                // direction yawed by 90 - mod, so tangential input faces along the tangent and
                // input toward the wheel (mod 90) faces the wheel.
                float mod = Vector3.Angle(move, otherDirLeft);

                Vector3 localRot = Samuel.samuelTran.InverseTransformDirection(Quaternion.Euler(0, 90f - mod, 0) * otherDir);
                float angle = Mathf.Atan2(localRot.x, localRot.z);
                Samuel.samuelTran.Rotate(0, angle * 360f * Time.deltaTime, 0);

                // Force is applied only once Samuel is within 0.5 of his push position, so the
                // wheel does not move until he is behind it.
                if (Vector3.Distance(Samuel.samuelTran.position, targetPosition) < 0.5f)
                {
                    myRigidbody.AddForce(move * moveForce * 60f * Time.deltaTime, ForceMode.Force);
                }

                // Releases when the wheel leans more than 20 degrees off edge. SnapOn lays up
                // horizontal, so an upright wheel has up at 90 degrees to world up.
                if (Vector3.Angle(transform.up, Vector3.up) < 70 || Vector3.Angle(transform.up, Vector3.up) > 110)
                {
                    CancelSnapOn();
                }

                // Flattened forward, negated when right points upward, so the lean correction
                // below turns the right way for either orientation.
                Vector3 wheelForward = transform.forward;
                wheelForward.y = 0;
                if (transform.right.y > 0)
                {
                    wheelForward = -wheelForward;
                }

                // Nudges the wheel back on edge at 20 degrees per second whenever up has a
                // vertical component beyond ±0.05.
                if (transform.up.y > 0.05f)
                {
                    transform.RotateAround(transform.position, -wheelForward, 20f * Time.deltaTime);
                }
                else if (transform.up.y < -0.05f)
                {
                    transform.RotateAround(transform.position, wheelForward, 20f * Time.deltaTime);
                }

                // Yaws the wheel toward the input at 27 degrees per second. The sign depends on
                // whether input is ahead of or behind wheelForward and on which side of up it
                // lies, and nothing turns when the angle is exactly 90.
                float angleX = Vector3.Angle(wheelForward, move);
                if (angleX > 90)
                {
                    if (Vector3.Angle(transform.up, move) > 90)
                    {
                        transform.RotateAround(transform.position, Vector3.up, 27 * Time.deltaTime);
                    }
                    else
                    {
                        transform.RotateAround(transform.position, Vector3.up, -27 * Time.deltaTime);
                    }
                }
                else if (angleX < 90)
                {
                    if (Vector3.Angle(transform.up, move) > 90)
                    {
                        transform.RotateAround(transform.position, Vector3.up, -27 * Time.deltaTime);
                    }
                    else
                    {
                        transform.RotateAround(transform.position, Vector3.up, 27 * Time.deltaTime);
                    }
                }
            }
            else
            {
                // In the well or hinge phase Samuel is moved at 2 units per second toward a point
                // wellDistance along the wheel's up axis.
                Vector3 targetPosition = transform.position + transform.up * wellDistance;
                targetPosition.y = Samuel.samuelTran.position.y;
                Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetPosition, Time.deltaTime * 2f);

                Vector3 otherDir = transform.position - Samuel.samuelTran.position;
                Vector3 otherDirLeft = Quaternion.Euler(0, 90f, 0) * otherDir;

                float mod = Vector3.Angle(move, otherDirLeft);

                Vector3 localRot = Samuel.samuelTran.InverseTransformDirection(Quaternion.Euler(0, 90f-mod, 0) * otherDir);
                float angle = Mathf.Atan2(localRot.x, localRot.z);
                Samuel.samuelTran.Rotate(0, angle * 360f * Time.deltaTime, 0);

                float turnSpeed = 30;

                // Only the world z component of input cranks the wheel, at 30 degrees per second.
                // Positive z raises wellAngle toward 180 and negative z lowers it toward 0.
                if (move.z > 0)
                {
                    if (wellAngle < 180)
                    {
                        wellAngle += (turnSpeed * Time.deltaTime);
                        transform.Rotate((turnSpeed * Time.deltaTime) * Vector3.up, Space.World);
                    }
                }
                else if (move.z < 0)
                {
                    if (wellAngle > 0)
                    {
                        wellAngle -= (turnSpeed * Time.deltaTime);
                        transform.Rotate(-(turnSpeed * Time.deltaTime) * Vector3.up, Space.World);
                    }
                }

                Samuel.samuelController.UpdateAnimatorOverrideImmediate(0f, 0f);
                // The crank angle is mapped so the animation cycles three times over the full 180
                // degrees. For example, 90 degrees gives Repeat(1.5, 1) = 0.5.
                Samuel.samuel.GetComponent<Animator>().SetFloat("WheelParam", Mathf.Repeat(3f * (wellAngle / 180f), 1f));
            }
        }
    }

    public override bool CheckSnapOn()
    {
        // Grabbing is refused while Samuel is airborne, in addition to the usual alive, enabled
        // and distance checks.
        if (Samuel.samuelController.IsGrounded() == false)
        {
            return false;
        }

        return Samuel.isAlive && canSnapOn == true && Vector3.Distance(Samuel.samuelTran.position, transform.position) < snapDistance;
    }
    public override void SnapOn()
    {
        base.SnapOn();
        if (wheelPhase == WheelPhase.Free)
        {
            // Stands the wheel on its rim by setting z rotation to 90. Freezing X and Z means
            // physics can only spin it about Y, while the lean correction in Update still moves
            // the transform directly.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 90);

            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
    }
    public override void CancelSnapOn()
    {
        base.CancelSnapOn();
        if (wheelPhase == WheelPhase.Free)
        {
            // Clears every rotation constraint on release so the wheel can fall over freely again.
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }
    }

    public float WellAngle()
    {
        return wellAngle;
    }
}
