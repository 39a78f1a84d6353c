/*
 * While Samuel stands in the trigger box, pressing jump or pushing down switches off the bridge
 * collider once. It also raises the corkboard camera's follow speed and distance for two seconds.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class TwoDTemple : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public Collider bridgeCollider;

    private Bounds triggerBounds;
    private bool isDoneTrigger;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    void Update() {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position)) {
            // Pushing down means a negative raw y move value. A single press in the box is enough.
            if (InkedInput.JumpButtonDown() || InkedInput.GetMoveDirectionRaw().y < 0) {
                isDoneTrigger = true;
                bridgeCollider.enabled = false;
                StartCoroutine(CorkboardCameraSpeed() );
            }
        }
    }

    IEnumerator CorkboardCameraSpeed() {
        CorkboardCameraFollow.corkboardCameraFollow.followSpeedParam = 3f;
        CorkboardCameraFollow.corkboardCameraFollow.followDistanceParam = 1.4f;
        yield return new WaitForSeconds(2f);
        // After two seconds both values go back to 1, not to whatever they were before.
        CorkboardCameraFollow.corkboardCameraFollow.followSpeedParam = 1f;
        CorkboardCameraFollow.corkboardCameraFollow.followDistanceParam = 1f;
    }


}
