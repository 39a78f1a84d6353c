using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

/// <summary>
/// The Creator's bus. StartBus gives it a target: it turns toward it, speeds up and drives there, and halts
/// on reaching it (or, with stopWhenOvershootTarget, once it has driven past it). A bus told to follow Samuel
/// then waits samStopNeededTime at its halt and charges at Samuel whenever he is within radius.
/// It runs Samuel over, and crashes into anything solid that its colliders touch (DisableColliders lets it
/// drive out of a portal first); a crashed bus stops, dissolves and is destroyed.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Bus : MonoBehaviour {

    public float busSpeedParam = 1f;         // top speed factor
    public float busRotationParam = 1f;      // turning speed factor
    public float busDriveStartParam = 1f;    // acceleration factor
    public float samStopNeededTime = 1f;     // how long it halts at its target before charging at Samuel
    public float radius = 10f;               // how near Samuel must be for it to charge at him
    public bool stopWhenOvershootTarget = true;

    [EventRef]
    public string busClip = "event:/Inked/Act 1/Bus/Bus engine";
    [EventRef]
    public string busCrashClip = "event:/Inked/Act 1/Bus/Bus crash";
    private FMOD.Studio.EventInstance busEvent;
    private FMOD.Studio.ParameterInstance busParam;
    private bool isBusParamOverridden;

    private const float maxSpeed = 8f;
    private const float acceleration = 8f;
    private const float turnSpeed = 90f;
    private const float targetStopDistance = 1f;

    private Rigidbody myRigidbody;
    private Vector3 targetPosition;
    private bool isStarted;
    private bool isDriving;
    private bool followSamuel;
    private bool wasTargetAhead;
    private bool isCrashed;
    private float speed;
    private float haltTime;
    private Vector3 lastDriveVelocity;

    void Awake() {
        myRigidbody = GetComponent<Rigidbody>();

        busEvent = RuntimeManager.CreateInstance(busClip);
        RuntimeManager.AttachInstanceToGameObject(busEvent, transform, myRigidbody);
        busEvent.getParameter("RPM", out busParam);
        busEvent.start();
    }

    public void StartBus(Vector3 newTargetPosition, bool newFollowSamuel) {
        if (isCrashed) {
            return;
        }
        targetPosition = newTargetPosition;
        followSamuel = newFollowSamuel;
        isStarted = true;
        DriveTo(targetPosition);
    }

    private void DriveTo(Vector3 newTargetPosition) {
        targetPosition = newTargetPosition;
        isDriving = true;
        wasTargetAhead = false;
    }

    void FixedUpdate() {
        if (!isStarted || isCrashed) {
            return;
        }

        Vector3 toTarget = targetPosition - transform.position;
        Vector3 toTargetXZ = InkedUtils.Vector3XZ(toTarget);
        Vector3 forwardXZ = InkedUtils.Vector3XZ(transform.forward);

        if (isDriving) {
            bool isTargetAhead = Vector3.Dot(toTarget, transform.forward) > 0f;
            if (isTargetAhead) {
                wasTargetAhead = true;
            }

            if ((toTargetXZ.magnitude < targetStopDistance && Mathf.Abs(toTarget.y) < 2f)
                || (stopWhenOvershootTarget && wasTargetAhead && !isTargetAhead)) {
                // Halt at the target
                isDriving = false;
                haltTime = Time.time;
            }
        }
        else if (followSamuel && Samuel.isAlive && Time.time - haltTime >= samStopNeededTime
            && Vector3.Distance(Samuel.samuelTran.position, transform.position) < radius) {
            // Charge at Samuel
            DriveTo(Samuel.samuelTran.position);
            toTarget = targetPosition - transform.position;
            toTargetXZ = InkedUtils.Vector3XZ(toTarget);
        }

        float targetSpeed = 0f;
        if (isDriving) {
            // Turn toward the target around the vertical axis, drive when facing it
            float angle = 0f;
            if (toTargetXZ.magnitude > 0.01f && forwardXZ.magnitude > 0.01f) {
                angle = Vector3.Angle(forwardXZ, toTargetXZ);
                float step = Mathf.Min(angle, turnSpeed * busRotationParam * Time.deltaTime);
                transform.Rotate(0f, Vector3.Cross(forwardXZ, toTargetXZ).y < 0f ? -step : step, 0f, Space.World);
            }
            if (angle < 45f) {
                targetSpeed = maxSpeed * busSpeedParam;
            }
            speed = Mathf.MoveTowards(speed, targetSpeed, acceleration * busDriveStartParam * Time.deltaTime);
        }
        else {
            speed = Mathf.MoveTowards(speed, 0f, 2f * acceleration * Time.deltaTime);
        }

        // The drive replaces its own share of the velocity; gravity and pushes keep theirs
        Vector3 driveVelocity = speed * transform.forward;
        myRigidbody.velocity += driveVelocity - lastDriveVelocity;
        lastDriveVelocity = driveVelocity;
    }

    void Update() {
        if (!isBusParamOverridden && !isCrashed) {
            busParam.setValue(500f + 1500f * speed / maxSpeed);
        }
    }

    void OnTriggerEnter(Collider other) {
        if (isCrashed || other.GetComponentInParent<Bus>() == this) {
            return;
        }
        if (other.gameObject.Equals(Samuel.samuel)) {
            RunOverSamuel();
        }
        else if (!other.isTrigger) {
            BusCrash();
        }
    }

    void OnCollisionEnter(Collision collision) {
        if (!isCrashed && collision.gameObject.Equals(Samuel.samuel)) {
            RunOverSamuel();
        }
    }

    private void RunOverSamuel() {
        if (speed > 1f && Samuel.isAlive) {
            Samuel.SamDie(SamuelDeathType.HardKick);
        }
    }

    public void BusCrash() {
        if (isCrashed) {
            return;
        }
        isCrashed = true;
        isDriving = false;
        speed = 0f;
        myRigidbody.velocity -= lastDriveVelocity;
        lastDriveVelocity = Vector3.zero;

        RuntimeManager.PlayOneShot(busCrashClip, transform.position);
        busEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        StartCoroutine(DestroyBus());
    }

    public bool IsCrashed() {
        return isCrashed;
    }

    private IEnumerator DestroyBus() {
        yield return new WaitForSeconds(3f);
        yield return StartCoroutine(InkedUtils.Dissolve(gameObject, 1f, 1f));
        Destroy(gameObject);
    }

    /// <summary>
    /// Turns the bus's colliders off for a while, e.g. to drive out through a portal's walls.
    /// </summary>
    public IEnumerator DisableColliders(float duration) {
        List<Collider> disabledColliders = new List<Collider>();
        foreach (Collider col in GetComponentsInChildren<Collider>()) {
            if (col.enabled) {
                col.enabled = false;
                disabledColliders.Add(col);
            }
        }
        bool usedGravity = myRigidbody.useGravity;
        myRigidbody.useGravity = false;

        yield return new WaitForSeconds(duration);

        myRigidbody.useGravity = usedGravity;
        foreach (Collider col in disabledColliders) {
            if (col != null) {
                col.enabled = true;
            }
        }
    }

    /// <summary>
    /// Sets the engine sound's RPM from now on, instead of the bus's own speed.
    /// </summary>
    public void OverrideBusParam(float value) {
        isBusParamOverridden = true;
        busParam.setValue(value);
    }

    void OnDestroy() {
        if (busEvent != null) {
            busEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            busEvent.release();
        }
    }
}
