/*
 * When the player enters the box, and only if bats has not recorded its action, marks that action
 * done. It then teleports the buddy to buddyStartPos, moves it to buddyEndPos over 1 second and
 * starts the delayed deactivation of lastPortal.
 */
using UnityEngine;
using System.Collections;

public class ShortcutBuddyBridge : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10.0f, 2.0f, 10.0f);

    public BuddyAreaTriggerSpawn bats;
    public Vector3 buddyStartPos;
    public Vector3 buddyEndPos;
    public Portal lastPortal;
    
    private Bounds triggerBounds;

    void Start() {    
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }
    
    private IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
        
        if (!bats.ActionDone()) {
            // Marked before any movement, so this branch runs at most once while bats keeps the
            // flag.
            bats.SetActionDone();
        
            // Both buddy offsets are relative to this object's position.
            Buddy.Teleport(transform.position + buddyStartPos);
            StartCoroutine(Buddy.MoveToPosition(transform.position + buddyEndPos, 1.0f));
            
            StartCoroutine(lastPortal.DeactivateDelay());
        }
    }
}
