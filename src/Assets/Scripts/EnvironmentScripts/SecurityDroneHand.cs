/*
 * Flies a drone hand that grabs Samuel and carries him back to the last checkpoint he passed near.
 * A static reference set in Awake lets the static MoveSamuel and IsMoving reach the single
 * instance. MoveSamuel starts MoveSamuelIE, which swoops down, holds Samuel, lifts, travels, sets
 * him down and flies away. Update spins the propellers, pins Samuel under the hand while
 * isAttached, cancels the carry if he dies and keeps the checkpoint up to date.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SecurityDroneHand : MonoBehaviour {

    public Transform[] propellers;
    public Transform checkpointsParent;
    public float handDistance = 1f;
    public float handSpeed = 5f;
    public float checkpointRadius = 3f;
    private bool isMoving;
    private bool isAttached;
    /// <summary>
    /// Starts as the first child of checkpointsParent, and CheckCheckpoints replaces it whenever
    /// Samuel is near another.
    /// </summary>
    private Vector3 currentCheckpointPosition;

    private static SecurityDroneHand securityDroneHand;

    void Awake() {
        securityDroneHand = this;
    }

    void Start() {
        currentCheckpointPosition = checkpointsParent.GetChild(0).position;
    }

    void Update() {
        for (int i = 0; i < propellers.Length; i++) {
            // Even-indexed propellers spin at 720 degrees per second one way, and odd ones spin
            // the other way.
            float direction = ((i % 2) == 0) ? 720f : -720f;
            propellers[i].Rotate(0f, 0f, direction * Time.deltaTime);
        }

        if (isAttached) {
            // Zeroing the velocity each frame stops physics from moving Samuel out of the hand
            // while he is carried.
            Samuel.samuelRigid.velocity = Vector3.zero;
            Samuel.samuelTran.position = transform.position + handDistance * Vector3.down;
        }
        // If Samuel dies mid-carry, the hand is parked far off at x = 5000 and checkpoint restart
        // is allowed again.
        if (isMoving && !Samuel.isAlive) {
            StopAllCoroutines();
            isMoving = false;
            isAttached = false;
            transform.position = new Vector3(5000f, 0f, 0f);
            InkedUI.SetCanRestartCheckpoint(true);
        }
        CheckCheckpoints();
    }

    public static void MoveSamuel() {
        InkedUI.SetCanRestartCheckpoint(false);
        securityDroneHand.isMoving = true;
        securityDroneHand.StartCoroutine(securityDroneHand.MoveSamuelIE());
    }
    private IEnumerator MoveSamuelIE() {
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        Vector3 startPos = Samuel.samuelTran.position + 20f * Vector3.up;
        float smoothParam = 0.0f;
        // Dividing deltaTime by 2 makes each of these eased legs last about two seconds.
        for (float i = 0f; i < 1.0f; i += Time.deltaTime / 2.0f) {
            // Control is switched off again on each frame of the descent, not only once before it.
            Samuel.samuelController.CanControl(false);
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, Samuel.samuelTran.position + handDistance * Vector3.up, smoothParam);
            yield return null;
        }
        isAttached = true;
        yield return new WaitForSeconds(0.5f);

        startPos = transform.position;
        Vector3 endPos = startPos + 10f * Vector3.up;
        for (float i = 0f; i < 1.0f; i += Time.deltaTime / 2.0f) {
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, endPos, smoothParam);
            yield return null;
        }

        startPos = transform.position;
        endPos = currentCheckpointPosition + 10f * Vector3.up;
        float distance = Vector3.Distance(startPos, endPos);
        // handSpeed sets the pace of this leg: the parameter rises by handSpeed/distance per
        // second, so a 40-unit trip at speed 5 takes 8 seconds.
        for (float i = 0f; i < 1.0f; i += Time.deltaTime *handSpeed /distance) {
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, endPos, smoothParam);
            yield return null;
        }

        startPos = transform.position;
        endPos = currentCheckpointPosition + handDistance * Vector3.up;
        for (float i = 0f; i < 1.0f; i += Time.deltaTime / 2.0f) {
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, endPos, smoothParam);
            yield return null;
        }
        // The hand stops handDistance above the checkpoint, so Samuel was last pinned at the
        // checkpoint position itself.
        isAttached = false;

        yield return new WaitForSeconds(0.5f);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        
        startPos = transform.position;
        endPos = startPos + 30f * Vector3.up;
        for (float i = 0f; i < 1.0f; i += Time.deltaTime / 2.0f) {
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, endPos, smoothParam);
            yield return null;
        }

        transform.position = new Vector3(5000f, 0f, 0f);
        securityDroneHand.isMoving = false;
    }

    public void CheckCheckpoints() {
        for (int i = 0; i < checkpointsParent.childCount; i++) {
            // Each child within checkpointRadius overwrites the previous pick, so if several are
            // in range the last child wins. If none is in range, the previous checkpoint stays.
            if (Vector3.Distance(Samuel.samuelTran.position, checkpointsParent.GetChild(i).position) < checkpointRadius) {
                currentCheckpointPosition = checkpointsParent.GetChild(i).position;
            }
        }
    }

    public static bool IsMoving() { return securityDroneHand.isMoving; }
}
