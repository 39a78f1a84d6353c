/*
 * Tracks whether Samuel is inside a box offset from this object and tells UndergroundMaskCamera
 * only when that changes.
 */
using UnityEngine;

//This script makes Samuel visible when he is in his underground mask

public class UndergroundSamVisible : MonoBehaviour {
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10.0f, 2.0f, 10.0f);
    private Bounds triggerBounds;
    private bool isIn;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    void Update() {
        // isIn makes this edge-triggered: SetSamuelVisible is called once on entry and once on
        // exit, not every frame.
        if (!isIn && triggerBounds.Contains(Samuel.samuelTran.position)) {
            isIn = true;
            UndergroundMaskCamera.SetSamuelVisible(true);
        } else if (isIn && !triggerBounds.Contains(Samuel.samuelTran.position)) {
            isIn = false;
            UndergroundMaskCamera.SetSamuelVisible(false);
        }
    }
}
