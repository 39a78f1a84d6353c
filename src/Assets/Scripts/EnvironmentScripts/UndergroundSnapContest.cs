/*
 * While Samuel is inside a trigger box, only the SnapOnBase nearest to him may snap and the rest
 * are blocked. When he leaves, every listed object may snap again.
 */
using UnityEngine;

public class UndergroundSnapContest : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10.0f, 2.0f, 10.0f);
    public SnapOnBase[] snapOnObjects;
    private Bounds triggerBounds;

    private bool isIn;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    void Update() {
        if (!isIn && triggerBounds.Contains(Samuel.samuelTran.position)) {
            isIn = true;
        } else if (isIn && !triggerBounds.Contains(Samuel.samuelTran.position)) {
            isIn = false;
            foreach (SnapOnBase s in snapOnObjects) {
                s.canSnapOn = true;
            }
        }

        if (isIn) {
            SnapOnBase closest = null;
            // Objects 10000 or more units away are never picked. If none is nearer, closest stays
            // null and the flags are left as they are. On equal distances the earlier array entry
            // wins.
            float closestDist = 10000f;
            foreach (SnapOnBase s in snapOnObjects) {
                if (Vector3.Distance(Samuel.samuelTran.position, s.transform.position) < closestDist) {
                    closest = s;
                    closestDist = Vector3.Distance(Samuel.samuelTran.position, s.transform.position);
                }
            }
            if (closest != null) {
                foreach (SnapOnBase s in snapOnObjects) {
                    if (s != closest) {
                        s.canSnapOn = false;
                    }
                }
                closest.canSnapOn = true;
            }
        }
    }
}
