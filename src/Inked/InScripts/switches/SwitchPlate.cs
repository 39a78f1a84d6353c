/*
 * Polls a box at the plate every 0.1 seconds and flips the inherited isSwitched flag when the box
 * fills or empties, calling OnSwitch on each change. A press lowers the plate mesh 0.1 units,
 * swaps in the pressed material and lowers every step 0.12 units. A release reverses all three,
 * and because each branch requires the opposite flag state, presses and releases strictly
 * alternate and the offsets stay balanced. Start creates one FMOD event instance at the plate's
 * position, each change sets its "On Off" parameter and may replay it, and OnDestroy stops and
 * releases it.
 */
using UnityEngine;
using System.Collections;

public class SwitchPlate : Switch {

    /// <summary>
    /// Offset of the overlap box from the plate's position, in world axes because the query uses no
    /// rotation.
    /// </summary>
    public Vector3 triggerCenter;
    /// <summary>
    /// Full size of the box; the query halves it because OverlapBox takes half extents.
    /// </summary>
    public Vector3 triggerDimensions;

    public MeshRenderer plateMeshRenderer;
    public Material pressedMat;
    public Material startMat;
    public Transform[] steps;

    /// <summary>
    /// When set, a release still updates the parameter but does not replay the event.
    /// </summary>
    public bool muteSoundOnPlateRelease;

    [FMODUnity.EventRef]
    public string plateClip = "event:/Inked/Act 1/Interactable/Plate";
    private FMOD.Studio.EventInstance plateEvent;
    private FMOD.Studio.ParameterInstance plateParam;

    private void Start()
    {
        // The event is placed once at the plate's position at Start; later moves of the plate are
        // not passed to it.
        FMOD.ATTRIBUTES_3D createAtt = new FMOD.ATTRIBUTES_3D();
        createAtt.position.x = transform.position.x;
        createAtt.position.y = transform.position.y;
        createAtt.position.z = transform.position.z;

        plateEvent = FMODUnity.RuntimeManager.CreateInstance(plateClip);
        plateEvent.set3DAttributes(createAtt);

        // Every later use of plateParam is guarded by a null check.
        plateEvent.getParameter("On Off", out plateParam);
        if (plateParam != null) plateParam.setValue((float)0);
    }

    private void OnEnable()
    {
        // Stopping first keeps a re-enabled plate from running two polling loops at once.
        StopAllCoroutines();
        StartCoroutine(CheckArea());
    }

    public override void ResetSwitch()
    {
        
    }

    IEnumerator CheckArea()
    {
        // Wait to make sure samuel is properly put down on reset
        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            // The ~0 mask includes every layer and trigger colliders are ignored, so any solid
            // collider inside the box counts as a press.
            Collider[] colliders = Physics.OverlapBox(transform.position + triggerCenter, triggerDimensions / 2f, Quaternion.identity, ~0, QueryTriggerInteraction.Ignore);

            if (colliders.Length > 0 && isSwitched == false && isSamuel(colliders) == false)
            {
                isSwitched = true;
                OnSwitch();

                plateMeshRenderer.transform.position += Vector3.down * 0.1f;
                plateMeshRenderer.material = pressedMat;

                foreach (Transform step in steps)
                {
                    step.Translate(0.12f * Vector3.down); 
                }

                if (plateParam != null) plateParam.setValue((float)0);
                // Presses detected in the first two seconds of play make no sound.
                if (Time.time > 2f) plateEvent.start();
            }

            else if ((colliders.Length == 0 && isSwitched == true))
            {
                isSwitched = false;
                OnSwitch();

                plateMeshRenderer.transform.position += Vector3.up * 0.1f;
                plateMeshRenderer.material = startMat;
                
                foreach (Transform step in steps)
                {
                    step.Translate(0.12f * Vector3.up);
                }

                if (plateParam != null) plateParam.setValue((float)1);
	            if (!muteSoundOnPlateRelease) plateEvent.start();
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
    
    private bool isSamuel(Collider[] colliders)
    {
        return false;
    }

    private void OnDestroy()
    {
        if (plateEvent != null)
        {
            plateEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            plateEvent.release();
        }
    }
}
