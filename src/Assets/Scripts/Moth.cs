/*
 * Makes a moth rise and drift toward a nearby visible underground light. CheckLights scans
 * UndergroundLight.undergroundLights once a second and passes its choice to SetTarget, which
 * starts GetUp when a target appears while the moth is grounded. While isUp is set, Update follows
 * the target each frame, or starts GetDown once the target is null. isGettingUp blocks a new rise
 * while a rise or descent runs. Gravity is off and Y is frozen while the moth is up, and both are
 * restored after the descent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Moth : MonoBehaviour
{
    public Transform cageBottom;

    private Transform target;
    private bool isUp;
    private bool isGettingUp;

    private float targetHitDistance;

    private bool isCave;

    void Start()
    {
        StartCoroutine(CheckLights());
    }

    void Update()
    {
        if (isUp)
        {
            if (target != null)
            {
                FollowTarget();
            }
            else
            {
                StartCoroutine(GetDown());
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Records the distance at which the moth bumped its target; FollowTarget uses it as the
        // stopping distance, and SetTarget zeroes it for each new target.
        if (collision.transform.Equals(target))
        {
            targetHitDistance = Vector3.Distance(transform.position, target.position);
        }
    }

    void FollowTarget()
    {
        RaycastHit hit;
        // Holds the moth one unit above the ground found 20 units below cageBottom, moving
        // vertically at 1 unit per second at most.
        if (Physics.Raycast(cageBottom.position, Vector3.down, out hit, 20.0f))
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, hit.point.y + 1, transform.position.z), Time.deltaTime);

            Debug.DrawLine(transform.position, hit.point);
        }

        Debug.DrawLine(transform.position, target.position);

        float addDist = 0.1f;
        // Margin added to targetHitDistance before the moth stops approaching: 0.1 normally, 3
        // when isCave is set.
        if (isCave)
            addDist = 3.0f;

        // Approaches horizontally only, keeping its height, at 1 unit per second; e.g. with
        // targetHitDistance 0 it stops within 0.1 of the target.
        if (Vector3.Distance(transform.position, target.position) > targetHitDistance + addDist)
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), Time.deltaTime);
        }

    }

    public void SetTarget(Transform newTarget)
    {
        // Re-selecting the same target while up returns early, so the recorded hit distance
        // survives each scan.
        if (newTarget == target && isUp)
            return;

        target = newTarget;
        targetHitDistance = 0;

        // A target change while already up only swaps the target; GetUp starts only from the
        // ground.
        if (target != null && !isUp && !isGettingUp)
        {
            StartCoroutine(GetUp());
        }
    }

    IEnumerator CheckLights()
    {
        while (true)
        {
            Transform newTarget = null;
            foreach (UndergroundLight ul in UndergroundLight.undergroundLights)
            {
                float lightDistance = Vector3.Distance(transform.position, ul.transform.position);
                bool isLantern = false;
                // Considers lights within 10 units, and a closer candidate replaces the current
                // one. The target becomes the collider the ray hits, provided it has an
                // UndergroundLight in its children, rather than the light's own transform.
                if (lightDistance < 10.0f && !isLantern)
                {

                    // Find out if the GL is in front of anything
                    if (newTarget == null || lightDistance < Vector3.Distance(transform.position, newTarget.position))
                    {
                        RaycastHit hit;
                        if (Physics.Raycast(transform.position, (ul.transform.position - transform.position).normalized, out hit, 20.0f))
                        {
                            if (hit.collider.GetComponentInChildren<UndergroundLight>() != null)
                            {
                                newTarget = hit.collider.transform;
                                isCave = false;
                            }
                        }
                    }
                }
            }

            SetTarget(newTarget);


            yield return new WaitForSeconds(1.0f);
        }
    }

    IEnumerator GetUp()
    {
        isGettingUp = true;
        GetComponent<Rigidbody>().useGravity = false;
        // Y is frozen for physics, so the rise is driven by writing transform.position directly.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;

        float i = 0;
        Vector3 startPos = transform.position;
        // Rises 0.5 units over about one second; GetDown mirrors this downward.
        while (i < 1)
        {
            i += Time.deltaTime;

            transform.position = Vector3.Lerp(startPos, startPos + Vector3.up * 0.5f, i);
            yield return null;
        }
        isUp = true;
        isGettingUp = false;
    }

    IEnumerator GetDown()
    {
        isGettingUp = true;
        isUp = false;
        float i = 0;
        Vector3 startPos = transform.position;
        while (i < 1)
        {
            i += Time.deltaTime;

            transform.position = Vector3.Lerp(startPos, startPos + Vector3.down * 0.5f, i);
            yield return null;
        }
        isGettingUp = false;
        GetComponent<Rigidbody>().useGravity = true;
        // Back to freezing rotation only, so the moth falls under gravity again.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
    }
}
