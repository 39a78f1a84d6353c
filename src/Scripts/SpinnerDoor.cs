/*
 * Slides a door between its start position and start plus finalPosition in step with a spinner's
 * progress. It unpauses a movement sound only on frames where progress changes and shakes the
 * camera when movement touches either end. A collision with a "Blue"-tagged object marks it
 * blocked and reports this through spinner.SetIsBlocked, until that object is destroyed.
 */
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(Rigidbody))]
public class SpinnerDoor : MonoBehaviour
{
    public SnapOnSpinner spinner;

    /// <summary>
    /// Offset from the start position, not an absolute target.
    /// </summary>
    public Vector3 finalPosition;

    public bool useScreenShake = true;

    [EventRef]
    public string doorMovementClip = "event:/Inked/Act 1/Gate/Gate opening";

    private Vector3 startPosition;

    private bool isBlocked = false;
    private GameObject lastBlock;

    private float lastProgress = 0f;

    private FMOD.Studio.EventInstance doorEvent;
    

    void Start()
    {
        startPosition = transform.position;

        doorEvent = RuntimeManager.CreateInstance(doorMovementClip);
        RuntimeManager.AttachInstanceToGameObject(doorEvent, transform, GetComponent<Rigidbody>());
        // Started and then paused at once, so Update only toggles the pause state.
        doorEvent.start();
        doorEvent.setPaused(true);
        doorEvent.setParameterValue("Speed", 20f);
    }

    void Update()
    {
        // Vector3.Lerp clamps its factor, so progress slightly outside 0 to 1 still keeps the door
        // between the two ends.
        transform.position = Vector3.Lerp(startPosition, startPosition + finalPosition, spinner.GetProgress());

        if (isBlocked == true)
        {
            if (lastBlock == null)
            {
                isBlocked = false;
                spinner.SetIsBlocked(false);
            }
        }

        if (lastProgress != spinner.GetProgress())
        {
            // Shakes whenever movement touches the outer 1 percent at either end, repeating each
            // such frame. For example, 0.995 to 1.0 shakes, while 0.5 to 0.51 does not.
            if (lastProgress < 0.01f || spinner.GetProgress() < 0.01f || lastProgress > 0.99f || spinner.GetProgress() > 0.99f)
            {
                if (useScreenShake == true)
                {
                    CameraFollow.cameraFollow.SmallShake(1f, 0.5f, 0.5f);
                }
            }

            doorEvent.setPaused(false);
        }
        else
        {
            doorEvent.setPaused(true);
        }

        lastProgress = spinner.GetProgress();
    }

    void OnCollisionStay(Collision collision)
    {
        if (isBlocked == false)
        {
            // Substring(0,4) throws for tags shorter than four characters.
            if (collision.gameObject.tag.Substring(0,4).Equals("Blue"))
            {
                isBlocked = true;
                lastBlock = collision.gameObject;
                spinner.SetIsBlocked(true);
            }
        }
    }

    void OnDestroy()
    {
        if (doorEvent != null)
        {
            doorEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            doorEvent.release();
        }
    }

}
