/*
 * Opens a three-part gate in sequence from a spinner's progress. part3 moves over the first third,
 * part2 over the middle third and part1 over the last, all along local X. BlockTriggers are polled
 * every frame and their combined result is passed to spinner.SetIsBlocked, with a hit sound when
 * blocking begins. A movement event is unpaused only while progress changes, and a shake, plus a
 * hit sound when pushing further outward, plays near either end.
 */
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(Rigidbody))]
public class SpinnerSlidingGate : MonoBehaviour
{
    public SnapOnSpinner spinner;

    [EventRef]
    public string doorMovementClip = "event:/Inked/Act 1/Gate/Gate opening";
    [EventRef]
    public string doorHitClip = "event:/Inked/Act 1/Gate/Gate hit";

    public Transform part1;
    public Transform part2;
    public Transform part3;

    public BlockTrigger[] blockTriggers;

    /// <summary>
    /// Fixed local X positions. part1 slides outward from -1.75 to -4.25, while parts 2 and 3 close
    /// in from 2.5 to 0.
    /// </summary>
    private Vector3 part1Start = new Vector3(-1.75f, 0f, 0f);
    private Vector3 part2Start = new Vector3(2.5f, 0f, 0f);
    private Vector3 part3Start = new Vector3(2.5f, 0f, 0f);

    private Vector3 part1End = new Vector3(-4.25f, 0f, 0f);
    private Vector3 part2End = new Vector3(0f, 0f, 0f);
    private Vector3 part3End = new Vector3(0f, 0f, 0f);

    private float lastProgress = 0f;

    private FMOD.Studio.EventInstance doorEvent;
    private FMOD.Studio.EventInstance doorHitEvent;

    private bool wasBlocked = false;

    void Start()
    {
        // Sound position is taken once from the gate's position at Start, so the events do not
        // follow the gate if it is moved later.
        FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
        attributes.position.x = transform.position.x;
        attributes.position.y = transform.position.y;
        attributes.position.z = transform.position.z;

        doorEvent = RuntimeManager.CreateInstance(doorMovementClip);
        doorEvent.set3DAttributes(attributes);
        doorEvent.start();
        doorEvent.setPaused(true);


        doorHitEvent = RuntimeManager.CreateInstance(doorHitClip);
        doorHitEvent.set3DAttributes(attributes);

        FMOD.Studio.ParameterInstance param;
        doorHitEvent.getParameter("Force", out param);
        // Sets the hit event's Force parameter to 2 before any hit is played.
        param.setValue(2f);
    }

    void Update()
    {
        float percentage = spinner.GetProgress();

        // Each third rescales progress to 0 to 1 for one part. For example, 0.5 goes to the middle
        // branch with factor 1.5 - 1 = 0.5, placing part2 at 1.25.
        if (percentage < 0.33f)
        {
            part1.localPosition = part1Start;
            part2.localPosition = part2Start;
            part3.localPosition = Vector3.Lerp(part3Start, part3End, percentage * 3f);
        }
        else if (percentage < 0.66f)
        {
            part1.localPosition = part1Start;
            part2.localPosition = Vector3.Lerp(part2Start, part2End, (percentage * 3f) - 1f);
            part3.localPosition = part3End;
        }
        else
        {
            part1.localPosition = Vector3.Lerp(part1Start, part1End, (percentage * 3f) - 2f);
            part2.localPosition = part2End;
            part3.localPosition = part3End;
        }

        bool isBlocked = IsBlocked();

        spinner.SetIsBlocked(isBlocked);

        // The hit sound plays once on the frame blocking begins and again only after blocking has
        // cleared.
        if (wasBlocked == false && isBlocked == true)
        {
            wasBlocked = true;
            doorHitEvent.start();
        }
        else if (wasBlocked == true && isBlocked == false)
        {
            wasBlocked = false;
        }

        if (lastProgress != spinner.GetProgress())
        {
            if (lastProgress < 0.01f || spinner.GetProgress() < 0.01f || lastProgress > 0.99f || spinner.GetProgress() > 0.99f)
            {
                CameraFollow.cameraFollow.SmallShake(0.3f);

                // Plays the hit sound only when progress moves further outward while already below
                // 0.01 or above 0.99, as when pushing against an end stop.
                if ((lastProgress < 0.01f && spinner.GetProgress() < lastProgress) || (lastProgress > 0.99f && spinner.GetProgress() > lastProgress))
                {
                    doorHitEvent.start();
                }
            }

            doorEvent.setPaused(false);
        }
        else
        {
            doorEvent.setPaused(true);
        }

        // Stores the value read at the top of Update for comparison next frame.
        lastProgress = percentage;
    }

    /// <summary>
    /// Reports blocked if any trigger reports blocked. A null array counts as not blocked.
    /// </summary>
    private bool IsBlocked()
    {
        if (blockTriggers == null)
        {
            return false;
        }

        foreach (BlockTrigger blockTrigger in blockTriggers)
        {
            if (blockTrigger.IsBlocked() == true)
            {
                return true;
            }
        }

        return false;
    }

    void OnDestroy()
    {
        if (doorEvent != null)
        {
            doorEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            doorEvent.release();
        }
        if (doorHitEvent != null)
        {
            doorHitEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            doorHitEvent.release();
        }
    }
}
