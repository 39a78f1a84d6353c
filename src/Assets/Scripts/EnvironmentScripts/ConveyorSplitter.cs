/*
 * Builds a world-space box offset from this object and starts a coroutine that polls each frame
 * until Samuel's position lies inside it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConveyorSplitter : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    private Bounds triggerBounds;
    
    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    void Update() {
        
    }

    private IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
    }
}
