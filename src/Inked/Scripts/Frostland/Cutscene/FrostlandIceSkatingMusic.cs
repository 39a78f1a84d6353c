/*
 * Starts the first music emitter when Samuel first enters a box-shaped trigger and the second one
 * duration1 seconds later. The isDoneTrigger flag keeps this to once per component.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class FrostlandIceSkatingMusic : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public StudioEventEmitter eventEmitter1;
    public StudioEventEmitter eventEmitter2;
    public float duration1;

    private Bounds triggerBounds;
    private bool isDoneTrigger;

    private void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    private void Update()
    {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            StartCoroutine(PlayMusic());
        }
    }

    /// <summary>
    /// Both emitters are started and never stopped here, so the first keeps running when the second
    /// begins.
    /// </summary>
    private IEnumerator PlayMusic()
    {
        eventEmitter1.Play();
        yield return new WaitForSeconds(duration1);
        eventEmitter2.Play();
    }
}
