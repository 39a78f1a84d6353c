/*
 * Sends the security drone hand for Samuel once he has stayed inside a trigger box for more than a
 * second. The coroutine resets isSafeTime on every frame he is outside. Only an unbroken second
 * inside, while he is alive and the hand is idle, triggers MoveSamuel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SecurityDroneHandArea : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    private Bounds triggerBounds;
    private float isSafeTime;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger() {
        isSafeTime = Time.time;
        while(true) {
            if (Samuel.isAlive && !SecurityDroneHand.IsMoving() && Time.time - isSafeTime > 1f) {
                SecurityDroneHand.MoveSamuel();
            }
            if (!triggerBounds.Contains(Samuel.samuelTran.position)) {
                isSafeTime = Time.time;
            }
            yield return null;
        }
    }
}
