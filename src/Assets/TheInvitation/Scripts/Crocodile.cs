/*
 * Drives a swamp crocodile that bobs in the water, patrols child waypoints, chases and retreats
 * from Samuel, and kills him on close contact. While it is alive, Update runs three steps in order
 * each frame: the watching check picks or drops Samuel as the target, the eating check starts the
 * bite coroutine, and Follow steers toward whatever target is set. The shared target field is the
 * only link between these steps, and EatSam takes it over during a bite and then restores it. Die,
 * the two reset methods and OnBlow are called from other scripts, and the resets rerun Start to
 * rebuild patrolling and floating after a death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crocodile : MonoBehaviour, IBlowable
{
    /// <summary>
    /// Current steering goal: a patrol waypoint, Samuel, the retreat point dummyTarget, or null to
    /// stand still.
    /// </summary>
    private Transform target;
    public bool isWatching;
    public bool isPatroling;
    public float watchingDistance;
    public Transform patrollingTran;
    public float walkSpeed = 1f;
    private float walkRotOffset;
    /// <summary>
    /// Wiggle half-amplitude; its sign flips to swing the body left and right while walking.
    /// </summary>
    private float walkRot = 1.5f;
    /// <summary>
    /// Helper transform aimed at the target each frame; its flipped yaw is the heading the body
    /// turns toward.
    /// </summary>
    public Transform dummy;
    private int patrolIndex;
    private bool isChasing;
    private bool isBlowing;
    public float eatingDistance = 2f;
    private bool isAlive;
    private bool isEating;

    private Vector3 startPosition;

    public bool resetIfCrocNotAlive;

    private Transform startParent;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Swamp/Crocodile/Crocodile bite";

    public bool crocoFloat = true;

    private float lurkingTime;

    // Use this for initialization
    void Start()
    {
        startPosition = transform.position;
        startParent = transform.parent;
        isAlive = true;
        if (isPatroling)
        {
            // Patrolling starts at the first child, and Follow then advances through the rest.
            target = patrollingTran.GetChild(0);
        }
        if (crocoFloat)
            StartCoroutine(CrocoFloat());
        // A new retreat point is created on every Start call, including the calls made by the
        // reset methods.
        dummyTarget = new GameObject().transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (isAlive)
        {
            CheckWatchingDistance();
            CheckEatingDistance();
            Follow();
        }
        if (Time.time - lurkingTime > 0 && Vector3.Distance(Samuel.samuelTran.position, transform.position) < 20)
        {
            lurkingTime = Time.time + 10;
        }
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        StartCoroutine(BlowerBlowIE(blowerRot));
    }

    /// <summary>
    /// Pushes the body for one second at speed 4*i as i falls from 1 to 0, about 2 units in total,
    /// along a local axis chosen by rot modulo 4 (0 back, 1 left, 2 forward, 3 right); a negative
    /// rot that is not a multiple of four matches no branch and only toggles isBlowing.
    /// </summary>
    IEnumerator BlowerBlowIE(int rot)
    {
        isBlowing = true;
        float i = 1;
        while (i > 0)
        {
            i -= Time.deltaTime;
            if (rot % 4 == 1)
            {
                transform.Translate(new Vector3(-1, 0, 0) * 4 * i * Time.deltaTime);
            }
            if (rot % 4 == 2)
            {
                transform.Translate(new Vector3(0, 0, 1) * 4 * i * Time.deltaTime);
            }
            if (rot % 4 == 3)
            {
                transform.Translate(new Vector3(1, 0, 0) * 4 * i * Time.deltaTime);
            }
            if (rot % 4 == 0)
            {
                transform.Translate(new Vector3(0, 0, -1) * 4 * i * Time.deltaTime);
            }
            yield return null;
        }
        isBlowing = false;
    }

    /// <summary>
    /// A chase starts only when Samuel is inside watchingDistance and within 1 unit of height, and
    /// it stops beyond watchingDistance + 2, so the 2-unit gap keeps it from toggling at the edge.
    /// </summary>
    void CheckWatchingDistance()
    {
        if (isWatching && !isChasing && Vector3.Distance(transform.position, Samuel.samuelTran.position) < watchingDistance)
        {
            if (Mathf.Abs(Samuel.samuelTran.position.y - transform.position.y) < 1)
            {
                isChasing = true;
                target = Samuel.samuelTran;
            }
        }
        if (isChasing && Vector3.Distance(transform.position, Samuel.samuelTran.position) > watchingDistance + 2)
        {
            isChasing = false;
            target = null;
        }
        // While not eating, a chase is broken off whenever Samuel is neither in the current swamp
        // boat nor in a 2D section, and the crocodile heads for a point twice watchingDistance
        // from him on its own side; with watchingDistance 5, that point lies 10 units from Samuel
        // along the line through the crocodile.
        if (!isEating && isChasing)
            if (SwampBoatBase.currentSwampBoat == null || SwampBoatBase.currentSwampBoat != null && !SwampBoatBase.currentSwampBoat.IsIn())
                if (!Samuel.samuelController.Is2dSection())
                {
                    isChasing = false;
                    dummyTarget.position = Samuel.samuelTran.position + 2 * watchingDistance * (transform.position - Samuel.samuelTran.position).normalized;
                    target = dummyTarget;
                }
    }

    /// <summary>
    /// A bite needs a looser 1.1-unit height match and no bite already running; the Samuel.isAlive
    /// check prevents repeated bites after he dies.
    /// </summary>
    void CheckEatingDistance()
    {
        if (!isEating && Samuel.isAlive && Vector3.Distance(transform.position, Samuel.samuelTran.position) < eatingDistance)
        {
            if (Mathf.Abs(Samuel.samuelTran.position.y - transform.position.y) < 1.1f)
            {
                StartCoroutine(EatSam());
            }
        }
    }

    /// <summary>
    /// A dead crocodile kills at once without turning; a live one turns at 180 degrees per second
    /// until it is within 5 degrees of facing Samuel, then kills him and plays the bite sound at
    /// his position.
    /// </summary>
    IEnumerator EatSam()
    {
        if (!isAlive)
        {
            Samuel.SamDie(SamuelDeathType.Crocodile);
            yield break;
        }
        isEating = true;
        Transform oldTarget = target;
        target = Samuel.samuelTran;
        do
        {
            dummy.LookAt(Samuel.samuelTran);
            dummy.localEulerAngles = new Vector3(0, dummy.localEulerAngles.y + 180, 0);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, dummy.rotation, 180 * Time.deltaTime);
            yield return null;
        }
        while (Quaternion.Angle(transform.rotation, dummy.rotation) > 5);
        Samuel.SamDie(SamuelDeathType.Crocodile);

        FMODUnity.RuntimeManager.PlayOneShot(soundClip, Samuel.samuelTran.position);

        // Restores the patrol or retreat goal that was active before the bite.
        target = oldTarget;
        isEating = false;
    }

    Transform dummyTarget;

    /// <summary>
    /// Moves only while more than 2 units from the target and only when the body is within 20
    /// degrees of the desired heading, so it turns in place first; the move keeps its own height,
    /// so only x and z follow the target.
    /// </summary>
    void Follow()
    {
        if (target != null)
        {
            float distance = 2f;
            if (Vector3.Distance(transform.position, target.position) > distance)
            {
                if (Quaternion.Angle(transform.rotation, dummy.rotation) < 20)
                {
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), walkSpeed * Time.deltaTime);
                }
                dummy.LookAt(target);
                // The 180 degree yaw flip with zeroed pitch and roll means the body turns about
                // the vertical axis only.
                dummy.localEulerAngles = new Vector3(0, dummy.localEulerAngles.y + 180, 0);
                transform.rotation = Quaternion.RotateTowards(transform.rotation, dummy.rotation, 90 * Time.deltaTime);
                // walkRotOffset moves at 8*walkRot per second and reverses once past plus or minus
                // walkRot, so with 1.5 it sweeps between -1.5 and 1.5 in a quarter second each way
                // and adds a yaw wobble of 12 degrees per second.
                walkRotOffset += 8 * walkRot * Time.deltaTime;
                if (walkRot > 0 && walkRotOffset > walkRot)
                {
                    walkRot = -walkRot;
                }
                if (walkRot < 0 && walkRotOffset < walkRot)
                {
                    walkRot = -walkRot;
                }
                transform.Rotate(new Vector3(0, 8 * walkRot * Time.deltaTime, 0));
            }
            else if (isPatroling)
            {
                // Within 2 units of a waypoint, the next child becomes the target and the index
                // wraps around; with three children, index 2 goes back to 0.
                patrolIndex = (patrolIndex + 1) % patrollingTran.childCount;
                target = patrollingTran.GetChild(patrolIndex);
            }

            // A chase also ends when Samuel's height differs from the crocodile's by more than 1
            // unit.
            if (isChasing)
            {
                if (Mathf.Abs(Samuel.samuelTran.position.y - transform.position.y) > 1f)
                {
                    isChasing = false;
                    target = null;
                }
            }
        }
    }

    /// <summary>
    /// Bobs for as long as isAlive is true: it sinks 0.1 units at a random rate over 1/speed
    /// seconds (about 1.4 to 3.3 s), pauses 1 to 3 s, rises back the same way, then pauses 5 to 10
    /// s.
    /// </summary>
    IEnumerator CrocoFloat()
    {
        while (isAlive)
        {
            float offset = 0;
            float maxOffset = 0.1f;
            float speed = Random.Range(0.3f, 0.7f);
            while (offset < maxOffset)
            {
                offset += speed * maxOffset * Time.deltaTime;
                transform.position += Vector3.down * speed * maxOffset * Time.deltaTime;
                yield return null;
            }
            yield return new WaitForSeconds(Random.Range(1f, 3f));
            offset = 0;
            speed = Random.Range(0.3f, 0.7f);
            while (offset < maxOffset)
            {
                offset += speed * maxOffset * Time.deltaTime;
                transform.position += Vector3.up * speed * maxOffset * Time.deltaTime;
                yield return null;
            }
            yield return new WaitForSeconds(Random.Range(5f, 10f));
        }
    }

    public bool IsBlowing()
    {
        return isBlowing;
    }

    /// <summary>
    /// Stopping all coroutines ends floating, blowing and any bite in progress; a bite in progress
    /// is restarted, and because isAlive is now false, EatSam kills Samuel at once, as
    /// CheckEatingDistance also does if he is already within reach.
    /// </summary>
    public void Die()
    {
        StopAllCoroutines();
        isAlive = false;
        if (isEating)
        {
            StartCoroutine(EatSam());
        }
        else
        {
            CheckEatingDistance();
        }
        // set caged parameter for all FMOD emitters
        FMODUnity.StudioEventEmitter[] FMODemitters = GetComponentsInChildren<FMODUnity.StudioEventEmitter>();
        foreach (var FMODemitter in FMODemitters)
        {
            FMODemitter.SetParameter("Caged", 1);
        }
    }

    /// <summary>
    /// Restores the spawn position, parent, floating, physics and collider; a dead crocodile is
    /// skipped unless resetIfCrocNotAlive is set, and a revived one reruns Start to restart
    /// floating and patrolling.
    /// </summary>
    public void ResetCrocodile()
    {
        if (!isAlive && !resetIfCrocNotAlive)
            return;
        transform.position = startPosition;
        transform.SetParent(startParent);
        GetComponent<FloatingObject>().enabled = true;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponentInChildren<Collider>().enabled = true;
        if (!isAlive)
        {
            isAlive = true;
            Start();
        }
    }

    /// <summary>
    /// Same restore as ResetCrocodile, but without the resetIfCrocNotAlive check.
    /// </summary>
    public void ResetCrocodileImmediate()
    {
        transform.position = startPosition;
        transform.SetParent(startParent);
        GetComponent<FloatingObject>().enabled = true;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponentInChildren<Collider>().enabled = true;
        if (!isAlive)
        {
            isAlive = true;
            Start();
        }
    }

    public bool IsAlive()
    {
        return isAlive;
    }
}
