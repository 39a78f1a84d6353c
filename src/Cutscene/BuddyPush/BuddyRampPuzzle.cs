/*
 * Drives Buddy through a two-ramp puzzle. Buddy carries a sphere along the children of
 * buddyCheckpoints, and at each ramp point it waits until the player has placed a BlueRamp-tagged
 * object there with the right yaw. BuddyPush is the one coroutine that runs the sequence. It sets
 * isCarryingSphere and isSphereMoving, which Update reads each frame to hold the sphere in front
 * of Buddy and spin it. OnCheckpointLoad resets the sphere and reruns the sequence when a reload
 * marks the puzzle as unfinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddyRampPuzzle : RememberIsDone
{
    /// <summary>
    /// Children are waypoints read by index 0 through 10, so it needs at least eleven children.
    /// Their meshes are hidden in Start.
    /// </summary>
    public Transform buddyCheckpoints;
    public Transform sphere;
    public Vector3 buddyTriggerPosition;
    public Vector3 buddyTriggerDimensions;
    public Vector3 startTriggerPosition;
    public Vector3 startTriggerDimensions;
    public Vector3 rampPosition;
    public Vector3 ramp2Position;

    /// <summary>
    /// Built once in Start from the offsets relative to this object's position at that moment, so
    /// moving the object later does not move the triggers.
    /// </summary>
    private Bounds buddyTriggerBounds;
    private Bounds startTriggerBounds;
    private bool isDoneBuddyTrigger;
    private bool isDone;
    private bool isSphereMoving;
    private bool isCarryingSphere;
    private Vector3 startSpherePos;

    private void Start()
    {
        foreach (MeshRenderer renderer in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.enabled = false;
        }

        buddyTriggerBounds = new Bounds(transform.position + buddyTriggerPosition, buddyTriggerDimensions);
        startTriggerBounds = new Bounds(transform.position + startTriggerPosition, startTriggerDimensions);
        startSpherePos = sphere.position;

        StartCoroutine(BuddyPush());
    }

    private void Update()
    {
        if (isDoneBuddyTrigger && !isDone)
        {
            if (isCarryingSphere)
            {
                // The target point is one unit ahead of Buddy and half a unit up. If the sphere is
                // already within one unit of that height it keeps its own height; otherwise it
                // snaps. Example: Buddy at y 2 gives 2.5, so a sphere at 2.1 stays at 2.1 and one
                // at 0.5 jumps to 2.5.
                Vector3 pos = Buddy.buddyTran.position + Buddy.buddyTran.forward + 0.5f * Vector3.up;
                if (Mathf.Abs(pos.y - sphere.transform.position.y) < 1.0f)
                {
                    pos.y = sphere.transform.position.y;
                }
                sphere.transform.position = pos;
            }

            if (isSphereMoving)
            {
                sphere.Rotate(Buddy.buddyTran.right * 200 * Time.deltaTime);
            }
        }
    }

    IEnumerator BuddyPush()
    {
        // Polls once per second until the player enters the first trigger.
        while (!buddyTriggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return new WaitForSeconds(1.0f);
        }
        // Clears any other Buddy action before this component subscribes its own cancel handler.
        Buddy.CancelBuddyAction();
        Buddy.cancelBuddyAction += CancelBuddyAction;
        isDoneBuddyTrigger = true;
        isCarryingSphere = true;

        Buddy.Teleport(buddyCheckpoints.GetChild(0).position);

        while (!startTriggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return new WaitForSeconds(1.0f);
        }
        isSphereMoving = true;
        Buddy.SpherePush(true);
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.1f));
        isSphereMoving = false;
        bool rampFound = false;
        GameObject buddyRamp = null;
        while (!rampFound)
        {
            yield return new WaitForSeconds(1.0f);
            GameObject[] ramps = GameObject.FindGameObjectsWithTag("BlueRamp");
            foreach (GameObject ramp in ramps)
            {
                // A ramp counts only within 0.5 units of rampPosition, relative to this object,
                // with a yaw between 85 and 95 degrees. All tagged ramps are rechecked every
                // second until one matches.
                if (Vector3.Distance(ramp.transform.position, transform.position + rampPosition) < 0.5f)
                {
                    if (ramp.transform.eulerAngles.y > 85.0f && ramp.transform.eulerAngles.y < 95.0f)
                    {
                        rampFound = true;
                        buddyRamp = ramp;
                        // The matched ramp drops its tag while Buddy crosses to checkpoint 2, so
                        // tag lookups do not find it then; the tag comes back right after.
                        buddyRamp.tag = "Untagged";
                    }
                }
            }
        }
        isSphereMoving = true;
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 0.3f));
        buddyRamp.tag = "BlueRamp";
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(3).position, 0.1f));
        Buddy.SpherePush(false);
        isSphereMoving = false;
        isCarryingSphere = false;

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(4).position, 0.3f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(5).position, 0.3f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(6).position, 0.3f));

        isCarryingSphere = true;
        Buddy.SpherePush(true);
        isSphereMoving = true;

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(7).position, 0.1f));
        isSphereMoving = false;
        rampFound = false;
        while (!rampFound)
        {
            yield return new WaitForSeconds(1.0f);
            GameObject[] ramps = GameObject.FindGameObjectsWithTag("BlueRamp");
            foreach (GameObject ramp in ramps)
            {
                if (Vector3.Distance(ramp.transform.position, transform.position + ramp2Position) < 0.5f)
                {
                    // eulerAngles.y lies in 0 to 360, so this accepts a yaw within 5 degrees of
                    // zero, for example 358 or 3.
                    if (ramp.transform.eulerAngles.y < 5.0f || ramp.transform.eulerAngles.y > 355.0f)
                    {
                        rampFound = true;
                        buddyRamp = ramp;
                        buddyRamp.tag = "Untagged";
                    }
                }
            }
        }
        isSphereMoving = true;
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(8).position, 0.3f));
        buddyRamp.tag = "BlueRamp";
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(9).position, 0.3f));
        isSphereMoving = false;
        isCarryingSphere = false;
        // Set before the exit walk, so IsDone reports success even if that walk is later
        // cancelled.
        isDone = true;
        Buddy.SpherePush(false);
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(10).position, 1.0f));

        Buddy.Teleport(new Vector3(4500, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    /// <summary>
    /// Stops BuddyPush mid-sequence and releases the sphere. isDone is left as it is, so an
    /// interrupted puzzle stays unfinished.
    /// </summary>
    void CancelBuddyAction()
    {
        StopAllCoroutines();
        Buddy.Teleport(new Vector3(4500, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
        isCarryingSphere = false;
        isSphereMoving = false;
        Buddy.SpherePush(false);
    }

    public override bool IsDone()
    {
        return isDone;
    }

    /// <summary>
    /// Only a reload into an unfinished state after the first trigger fired needs work. Before that
    /// trigger, BuddyPush is still polling from Start, and a done state is left alone.
    /// </summary>
    public override void OnCheckpointLoad(bool newIsDone)
    {
        if (!newIsDone)
        {
            if (isDoneBuddyTrigger)
            {
                CancelBuddyAction();
                isDone = false;
                isDoneBuddyTrigger = false;
                sphere.position = startSpherePos;
                // The sphere is stopped, given drag again and made non-kinematic before the
                // sequence reruns.
                sphere.GetComponent<Rigidbody>().velocity = Vector4.zero;
                sphere.GetComponent<Rigidbody>().drag = 1.0f;
                sphere.GetComponent<Rigidbody>().angularDrag = 1.0f;
                sphere.GetComponent<Rigidbody>().isKinematic = false;
                StartCoroutine(BuddyPush());
            }
        }
    }

    void OnDestroy()
    {
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }
}
