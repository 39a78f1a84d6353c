/*
 * Keeps this object's colliders off and sets it fully dissolved at Start. Once the player enters
 * the box, it turns the colliders back on and runs InkedUtils.Dissolve with arguments 0 and 1, the
 * reverse of the 1.0 set at Start.
 */
using UnityEngine;
using System.Collections;

public class ShortcutBridgeDoor : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10.0f, 2.0f, 10.0f);
    
    private Bounds triggerBounds;

    void Start() {
        // GetComponents covers only this object's colliders, not its children's.
        foreach (Collider collider in GetComponents<Collider>()) {
            collider.enabled = false;
        }
        InkedUtils.DissolveImmediate(gameObject, 1.0f);
        
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }
    
    void Update() {
    }
    
    private IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
        
        foreach (Collider collider in GetComponents<Collider>()) {
            collider.enabled = true;
        }
        StartCoroutine(InkedUtils.Dissolve(gameObject, 0.0f, 1.0f));
    }
}
