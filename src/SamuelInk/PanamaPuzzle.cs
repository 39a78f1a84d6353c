/*
 * A swamp lock puzzle. When Samuel comes within triggerRadius, CloseDoor swings the gates, enables
 * the crocodile and pushes the barrels. After that, until the puzzle is switched, pool1 rises 0.5
 * units for each counted object in a box, up to two objects. The current swamp boat is kept 0.2
 * units above the water. OnSwitch sets isDone, after which pool1 moves toward pool2's height.
 */
using System.Collections;
using UnityEngine;

public class PanamaPuzzle : Switchable
{
    public Transform gate1;
    public Transform gate2;
    public Transform endGate1;
    public Transform endGate2;
    public Crocodile croc;
    public Vector3 triggerPositionOffset;

    public Rigidbody barrel1;
    public Rigidbody barrel2;

    public Transform pool1;
    public Transform pool2;

    private bool isTriggered;
    private bool isDone;


    public Vector3 pool1TriggerPositionOffset;
    public Vector3 pool1TriggerDimensions;
    private Vector3 startWaterPos;

    public float triggerRadius = 4f;

    private void Start()
    {
        startWaterPos = pool1.position;
    }

    void Update()
    {
        if (!isTriggered && Vector3.Distance(Samuel.samuelTran.position, transform.position + triggerPositionOffset) < triggerRadius)
        {
            isTriggered = true;
            StartCoroutine(CloseDoor());
        }

        
        if (isTriggered && !isDone)
        {
            int raftAmount = 0;
            // OverlapBox takes half extents, so pool1TriggerDimensions is the full size of the
            // box.
            Collider[] hitColliders = Physics.OverlapBox(transform.position + pool1TriggerPositionOffset, pool1TriggerDimensions * 0.5f);
            foreach (Collider collider in hitColliders)
            {
                // Every collider is counted except names starting with swamp_boat or Samuel, and
                // names exactly Water or footstepPlaceholder. The length checks keep Substring
                // from throwing on short names.
                if ((collider.name.Length < 10 || collider.name.Substring(0, 10) != "swamp_boat") && collider.name != "Water" && collider.name != "footstepPlaceholder" && (collider.name.Length < 6 || collider.name.Substring(0, 6) != "Samuel"))
                {
                    raftAmount += 1;
                }
            }

            // With the cap at 2 the target is at most 1 unit above the start. For example, three
            // counted colliders give 2, which gives +1.0.
            if (raftAmount > 2)
            {
                raftAmount = 2;
            }

            Vector3 targetPos = startWaterPos + 0.5f * Vector3.up * raftAmount;
            if (targetPos.y < startWaterPos.y)
            {
                targetPos = startWaterPos;
            }
            else if (targetPos.y > startWaterPos.y + 1.5f)
            {
                targetPos.y = startWaterPos.y + 1.5f;
            }
            // The water moves 0.3 units per second, so it also sinks again when objects leave the
            // box.
            pool1.position = Vector3.MoveTowards(pool1.position, targetPos, 0.3f * Time.deltaTime);
        }

        if (isTriggered && SwampBoatBase.currentSwampBoat != null)
        {
            Vector3 boatTargetPos = SwampBoatBase.currentSwampBoat.transform.position;
            // The boat's height is pinned to the water every frame once triggered, including after
            // isDone.
            boatTargetPos.y = pool1.position.y + 0.2f;
            SwampBoatBase.currentSwampBoat.transform.position = boatTargetPos;
        }

        if (isDone)
        {
            // Once switched, the raft block above stops, and pool1 moves only in y toward pool2 at
            // 0.1 units per second.
            pool1.position = Vector3.MoveTowards(pool1.position, new Vector3(pool1.position.x, pool2.position.y, pool1.position.z), 0.1f * Time.deltaTime);
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        isDone = true;
    }

    IEnumerator CloseDoor()
    {
        float t = 0;
        Quaternion startRot1 = gate1.rotation;
        Quaternion startRot2 = gate2.rotation;
        Quaternion endRot1 = endGate1.rotation;
        Quaternion endRot2 = endGate2.rotation;

        // The gates turn over about 4 seconds, stepping once per frame.
        while (t<1)
        {
            gate1.rotation = Quaternion.Lerp(startRot1, endRot1, t);
            gate2.rotation = Quaternion.Lerp(startRot2, endRot2, t);
            t += 0.25f*Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        croc.enabled = true;
        yield return new WaitForSeconds(0.2f);
        // ForceMode.Acceleration ignores mass, and each push is applied in a single call.
        barrel1.AddForce(-600 * Vector3.right + 50 * Vector3.forward, ForceMode.Acceleration);
        yield return new WaitForSeconds(0.1f);
        barrel2.AddForce(-350 * Vector3.right + 50 * Vector3.forward, ForceMode.Acceleration);

        yield return new WaitForSeconds(2f);

        yield return new WaitForSeconds(1f);
    }
}
