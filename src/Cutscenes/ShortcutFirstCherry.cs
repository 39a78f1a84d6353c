/*
 * Waits for the player to enter the box, then starts lastPortal's delayed deactivation if the
 * portal is still active.
 */
using UnityEngine;
using System.Collections;

public class ShortcutFirstCherry : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10.0f, 2.0f, 10.0f);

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
        
        // Skipping inactive portals avoids starting DeactivateDelay on a portal that is already
        // off.
        if (lastPortal.isActive) {
            StartCoroutine(lastPortal.DeactivateDelay());
        }
    }
}
