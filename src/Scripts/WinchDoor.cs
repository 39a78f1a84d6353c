/*
 * Moves a door from its start position toward start plus finalPosition as winch progress goes from
 * 0 to 1. A movement sound plays only while progress changes between frames, and isPlaying ensures
 * start and stop are each issued once per transition. Its "Gate opened" parameter is set to 1
 * while the winch keeps advancing past 95 percent.
 */
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(Rigidbody))]
public class WinchDoor : MonoBehaviour
{
    public SnapOnWinch winch;

    /// <summary>
    /// Offset from the start position, not an absolute target.
    /// </summary>
    public Vector3 finalPosition;

    private Vector3 startPosition;

    private float lastProgress = 0f;

    [EventRef]
    public string soundClip = "event:/Inked/Act 2/Swamp/Gate/Gate moving ver2";

    private FMOD.Studio.EventInstance soundEvent;

    private bool isPlaying = false;

    void Start()
    {
        startPosition = transform.position;

        soundEvent = RuntimeManager.CreateInstance(soundClip);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.start();
        // Started and then stopped at once so the instance exists but stays silent until movement.
        soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    void Update()
    {
        transform.position = Vector3.Lerp(startPosition, startPosition + finalPosition, winch.WinchProgress());

        if (isPlaying == false)
        {
            if (lastProgress != winch.WinchProgress())
            {
                isPlaying = true;
                // Reset to 0 on each start, so the opened variant applies only after the winch
                // keeps advancing past 95 percent.
                soundEvent.setParameterValue("Gate opened", 0);
                soundEvent.start();
            }
        }
        else
        {
            if (lastProgress == winch.WinchProgress())
            {
                isPlaying = false;
                soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

        // For example, progress going from 0.96 to 0.97 sets the parameter, while 0.96 to 0.95
        // does not.
        if (lastProgress > 0.95f && winch.WinchProgress() > lastProgress)
        {
            soundEvent.setParameterValue("Gate opened", 1);
        }

        lastProgress = winch.WinchProgress();
    }

    void OnDestroy()
    {
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }
}
