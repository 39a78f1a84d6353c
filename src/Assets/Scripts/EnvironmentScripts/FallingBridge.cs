/*
 * Drops a bridge's parts one after another once Samuel enters a trigger box, and can restore
 * either the fallen or the intact state on demand. Start records each part's pose and launches a
 * polling coroutine. ResetBridge reuses those poses and restarts the poll. IsDone reports whether
 * the fall has begun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallingBridge : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    private Bounds triggerBounds;
    private bool isDone;

    private Vector3[] fallingPartsStartPosition;
    private Quaternion[] fallingPartsStartRotation;
    public Rigidbody[] fallingParts;
    public float fallingPartsDelay = 0.5f;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());

        fallingPartsStartPosition = new Vector3[fallingParts.Length];
        fallingPartsStartRotation = new Quaternion[fallingParts.Length];
        for (int i = 0; i < fallingParts.Length; i++) {
            fallingPartsStartPosition[i] = fallingParts[i].transform.position;
            fallingPartsStartRotation[i] = fallingParts[i].transform.rotation;
        }
    }

    private IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            // Polls every 0.3 seconds rather than every frame, so the fall may start up to that
            // long after Samuel enters.
            yield return new WaitForSeconds(0.3f);
        }
        isDone = true;
        // Parts are released in array order, fallingPartsDelay apart, and each loses its collider
        // as it turns non-kinematic. With four parts and 0.5 seconds, the last is released 1.5
        // seconds after the first.
        foreach (Rigidbody r in fallingParts) {
            r.isKinematic = false;
            r.GetComponent<Collider>().enabled = false;
            yield return new WaitForSeconds(fallingPartsDelay);
        }
    }

    public bool IsDone() {
        return isDone;
    }

    public void ResetBridge(bool newIsDone) {
        isDone = newIsDone;
        if (isDone) {
            foreach (Rigidbody r in fallingParts) {
                r.isKinematic = false;
                r.GetComponent<Collider>().enabled = false;
            }
        } else {
            foreach (Rigidbody r in fallingParts) {
                r.isKinematic = true;
                r.GetComponent<Collider>().enabled = true;
            }
            // The parts were made kinematic just above, so physics does not pull them away from
            // the restored start poses.
            for (int i = 0; i < fallingParts.Length; i++) {
                fallingParts[i].transform.position = fallingPartsStartPosition[i];
                fallingParts[i].transform.rotation = fallingPartsStartRotation[i];
            }
        }
        // Stops the running poll or fall sequence, so only one CheckTrigger is active after the
        // reset.
        StopAllCoroutines();
        StartCoroutine(CheckTrigger());
    }
}
