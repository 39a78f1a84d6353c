/*
 * Keeps a floating object hidden until Samuel first enters a box, then shows it with a rising
 * sound. The box is built once in Start, centred on this object's position plus triggerPosition,
 * with triggerDimensions as its full size. ResetTrigger(false) re-arms the trigger and hides the
 * object at its start position, while ResetTrigger(true) marks it done without showing the object.
 */
using UnityEngine;

public class RiseFloatableTrigger : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public FloatingObject fo;
    private Bounds triggerBounds;
    private bool isDoneTrigger;
    private Vector3 startPos;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Swamp/Box/Box emerge from water";
    
    // Use this for initialization
    void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        startPos = fo.gameObject.transform.position;
        fo.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            fo.floatingOffsetY = -0.2f;
            fo.gameObject.SetActive(true);
            
            FMODUnity.RuntimeManager.PlayOneShot(soundClip, fo.transform.position);
        }
    }

    public bool IsDone()
    {
        return isDoneTrigger;
    }

    public void ResetTrigger(bool newIsDone)
    {
        isDoneTrigger = newIsDone;
        if (!newIsDone)
        {
            fo.floatingOffsetY = -1;
            fo.gameObject.SetActive(false);
            fo.gameObject.transform.position = startPos;
        }
    }
}
