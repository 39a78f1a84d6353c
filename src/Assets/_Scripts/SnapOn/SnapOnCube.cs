/*
 * Lets the character push a physics crate. While snapped on, camera-relative input becomes a force
 * on the rigidbody, the crate's yaw eases to the nearest multiple of 90 degrees, and the character
 * is held on the side it grabbed from. SnapOn swaps in a zero-friction material and heavy drag so
 * the crate slides only while pushed. CancelSnapOn restores the material and drag and stops the
 * drag sound, whose Speed parameter tracks velocity.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnCube : SnapOnBase
{
    public PhysicMaterial zeroFrictionMaterial;
    public Collider[] extraColliders;
    public float moveForce = 100f;

    public float targetDistance = 1f;

    private Vector3 camForward;
    private Vector3 camRight;
    /// <summary>
    /// Unit axis from the crate toward the side the character grabbed, fixed at SnapOn.
    /// </summary>
    private Vector3 samPositionOffset;
    private Rigidbody myRigidbody;
    private PhysicMaterial startMaterial;

    [FMODUnity.EventRefAttribute]
    public string snapcubeClip = "event:/Inked/Act 1/Object related/Cube drag";
    FMOD.Studio.EventInstance snapcubeEvent;
    FMOD.Studio.ParameterInstance snapcubeParam;
    
    public override void Start()
    {
        base.Start();

        myRigidbody = GetComponent<Rigidbody>();

        camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
        camRight = CameraFollow.mainCamera.transform.right;

        // Read from the root collider. CancelSnapOn puts this one material back on every collider
        // it changed.
        startMaterial = GetComponent<Collider>().material;

        FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
        attributes.position.x = transform.position.x;
        attributes.position.y = transform.position.y;
        attributes.position.z = transform.position.z;

        // Play crate sliding audio
        snapcubeEvent = FMODUnity.RuntimeManager.CreateInstance(snapcubeClip);
        // Position is set once from the starting spot, so the sound is not carried along as the
        // crate moves.
        snapcubeEvent.set3DAttributes(attributes);
        snapcubeEvent.getParameter("Speed", out snapcubeParam);
        snapcubeEvent.start();
    }

    public override void Update ()
    {
        base.Update();

        if (isSnappedOn)
        {
            Vector2 moveDir = InkedInput.GetMoveDirection();
            float moveX = moveDir.x;
            float moveY = moveDir.y;
            Vector3 cubeMoveDir = moveY * camForward + moveX * camRight;
            Vector3 newEuler = transform.eulerAngles;
            // Rounds yaw to the nearest multiple of 90. Example: 100 becomes 145 minus 55, which
            // is 90; 30 becomes 75 minus 75, which is 0.
            newEuler.y = transform.eulerAngles.y + 45f - ((transform.eulerAngles.y + 45f) % 90f);
            transform.eulerAngles = Vector3.MoveTowards(transform.eulerAngles, newEuler, 30 * Time.deltaTime);
            // Holds the character targetDistance units out on the grabbed side, at its own height.
            Vector3 target = transform.position + samPositionOffset * targetDistance;
            target.y = Samuel.samuelTran.position.y;
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, target, Time.deltaTime * 2f);
            Vector3 vector = transform.position - Samuel.samuelTran.position;
            Vector3 fwd = Quaternion.Euler(0, 90, 0) * vector;
            float rotAngle = Vector3.Angle(cubeMoveDir, fwd);
			Vector3 localDir = Samuel.samuelTran.InverseTransformDirection(Quaternion.Euler(0f, 90f - rotAngle, 0f) * vector);
			float angle = Mathf.Atan2(localDir.x, localDir.z);
			Samuel.samuelTran.Rotate(0f, angle * 360f * Time.deltaTime, 0f);

            float raverAngleInput = 1 - rotAngle / 90f;
            float inputSam = 1 - Vector3.Angle(cubeMoveDir, vector) / 90f;
            Samuel.samuelController.UpdateAnimatorOverride(inputSam, 2.5f * raverAngleInput);

            // Scaled by 60 times deltaTime so the push per second does not depend on frame rate;
            // at 60 fps each frame adds moveForce.
            myRigidbody.AddForce(cubeMoveDir * moveForce * 60 * Time.deltaTime, ForceMode.Force);

            // Sets the acceleration of crate sliding audio based on cube forward movement
            snapcubeParam.setValue(5 * myRigidbody.velocity.magnitude);

            // Light rumble only while the crate moves faster than 0.2 units per second.
            if (myRigidbody.velocity.magnitude > 0.2f)
            {
                InkedInput.VibrateJoystick(this, 0.075f, 0f);
            }
            else
            {
                InkedInput.VibrateJoystick(this, 0f, 0f);
            }
        }

        // Checked after the push on every snapped frame, so a crate that drops away or rises out
        // of reach releases the character.
        if (isSnappedOn)
        {
            if (!CheckSnapOn())
            {
                CancelSnapOn();
            }
        }
    }

    public override bool CheckSnapOn()
    {
        // The crate must be between 0 and 1.2 units above the character.
        if (transform.position.y - Samuel.samuelTran.position.y < 0f)
            return false;
        if (transform.position.y - Samuel.samuelTran.position.y > 1.2f)
            return false;
        return Samuel.isAlive && canSnapOn && Vector3.Distance(Samuel.samuelTran.position, transform.position) < snapDistance;
    }

    void OnCollisionEnter(Collision collision)
    {
        if(!isSnappedOn)
            return;

        if (collision.gameObject.Equals(Samuel.samuel))
            return;
        if (collision.gameObject.tag.Equals("BluePlank"))
            return;
        if (collision.gameObject.tag.Equals("Floor"))
            return;
        if (collision.gameObject.GetComponent<SwitchPlate>() != null)
            return;
    }

    public override void SnapOn ()
    {
        base.SnapOn();

        // Must run while the character is at its grab position, because the offset is taken from
        // the current relative position.
        samPositionOffset = CalculateSamPositionOffset();

        foreach (var collider in GetComponentsInChildren<SphereCollider>())
        {
            collider.material = zeroFrictionMaterial;
        }
        foreach (var collider in extraColliders)
        {
            collider.material = zeroFrictionMaterial;
        }

        // Play crate started audio
        snapcubeEvent.start();

        // High drag and angular drag stop the crate soon after input ends and keep it from
        // tumbling.
        myRigidbody.drag = 5;
        myRigidbody.angularDrag = 50;
    }

    public override void CancelSnapOn ()
    {
        base.CancelSnapOn();

        foreach (var collider in GetComponentsInChildren<SphereCollider>())
        {
            collider.material = startMaterial;
        }
        foreach (var collider in extraColliders)
        {
            collider.material = startMaterial;
        }

        // Stop crate sliding audio
        snapcubeEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0f, 0f);

        // These are fixed values, not values saved at SnapOn.
        myRigidbody.drag = 0.5f;
        myRigidbody.angularDrag = 0.05f;
    }

    Vector3 CalculateSamPositionOffset()
    {
        float xDiffSam = Samuel.samuelTran.position.x - transform.position.x;
        float zDiffSam = Samuel.samuelTran.position.z - transform.position.z;

        // The dominant horizontal axis picks the side. Equal offsets go to the x branch, and a
        // zero x difference there gives left.
        if (Mathf.Abs(xDiffSam) < Mathf.Abs(zDiffSam))
        {
            if (zDiffSam > 0)
                return Vector3.forward;
            else
                return Vector3.back;
        }
        else
        {
            if (xDiffSam > 0)
                return Vector3.right;
            else
                return Vector3.left;
        }
    }
}
