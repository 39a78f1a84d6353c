/*
 * Moves a bridge between its start position and an offset when switched, shaking the camera and
 * playing a grinding sound on the way. Afterwards it enables glowstone move bounds picked by the
 * spinner's angle. Each OnSwitch stops the running move and starts the opposite one from wherever
 * the bridge is. A Blue-tagged object touching the bridge can halt closing until that object is
 * destroyed. Both moves end in CheckGlowstoneBounds, which reads isAtStart after OnSwitch has
 * already flipped it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;


public class SwitchableBridgePuzzle : Switchable
{
    public Transform switchableBridgeTransform;
    /// <summary>
    /// Offset from the start position; the open position is startPosition + finalPosition.
    /// </summary>
    public Vector3 finalPosition;
    public float duration = 5;
    public float shakeParam = 0.5f;
    public bool canBeBlocked;
    public bool slowDownJoystick;
    public SnapOnUndergroundSpinner spinner;
    public SnapOnGlowstone[] glowstoneBounds;
    /// <summary>
    /// Needs four entries: 0 and 1 are used after closing, 2 and 3 after opening.
    /// </summary>
    public int[] glowstoneBoundsIndex;

    [HideInInspector]
    public bool isBlocked;
    [HideInInspector]
    public Vector3 startPosition;
    [HideInInspector]
    public float dur;
    [HideInInspector]
    public GameObject lastBlock;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Desert/Door/Stone grind";
    FMOD.Studio.EventInstance soundEvent;

    bool isAtStart = true;
    // Use this for initialization
    void Start()
    {
        startPosition = switchableBridgeTransform.position;

        // One instance is created and attached to the bridge here; both move coroutines restart
        // and stop this same instance.
        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, switchableBridgeTransform, switchableBridgeTransform.GetComponent<Rigidbody>());
        soundEvent.start();
        soundEvent.setParameterValue("Volume", 0.5f);
        soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void OnCollisionStay(Collision collision)
    {
        // Matters only while closing, because CloseDoor clears isBlocked when it begins; lastBlock
        // keeps the object so the wait can end once it is gone.
        if (canBeBlocked && !isBlocked && collision.gameObject.tag.Substring(0, 4).Equals("Blue"))
        {
            isBlocked = true;
            lastBlock = collision.gameObject;
        }
    }
    public override void OnSwitch(Switch newSwitch)
    {
        if (isAtStart)
        {
            StopAllCoroutines();
            CameraFollow.cameraFollow.BigShake(0, 0);
            StartCoroutine(OpenDoor());
        }
        else
        {
            StopAllCoroutines();
            CameraFollow.cameraFollow.BigShake(0, 0);
            StartCoroutine(CloseDoor());
        }
        // Flipped before the started move finishes, so the CheckGlowstoneBounds call at its end
        // sees false after opening and true after closing.
        isAtStart = !isAtStart;

        if (newSwitch != null)
        {
            lastSwitch = newSwitch;
        }
    }

    public IEnumerator OpenDoor()
    {
        if (duration != 0)
        {
            CameraFollow.cameraFollow.BigShake(duration, shakeParam);
        }

        // A duration of 0 still moves, over one second, which also keeps the division below away
        // from zero.
        dur = duration;
        if (duration == 0)
        {
            dur = 1;
        }

        // Each move lerps from the current position, so reversing midway still takes the full dur
        // over the shorter distance; with duration 5, a half-open bridge still takes 5 seconds to
        // close.
        Vector3 curStartPos = switchableBridgeTransform.position;

        soundEvent.start();

        float factor = 0;
        while (factor < 1)
        {
            factor += Time.deltaTime / dur;
            switchableBridgeTransform.position = Vector3.Lerp(curStartPos, startPosition + finalPosition, factor);
            yield return new WaitForFixedUpdate();
        }

        soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        CheckGlowstoneBounds();
    }

    public IEnumerator CloseDoor()
    {
        if (duration != 0)
        {
            CameraFollow.cameraFollow.BigShake(duration, shakeParam);
        }

        dur = duration;
        // Joystick players get 3 extra seconds to close, but the zero check after it wins, so
        // duration 0 still closes in 1 second.
        if (slowDownJoystick && !InkedInput.IsKeyboard())
        {
            dur = dur + 3;
        }
        if (duration == 0)
        {
            dur = 1;
        }

        Vector3 curStartPos = switchableBridgeTransform.position;

        isBlocked = false;
        soundEvent.start();
        float factor = 0;
        while (factor < 1)
        {
            if (isBlocked)
            {
                // Sets the bridge a hair back (factor minus 0.01) and polls every 0.1 s. Only
                // destroying lastBlock ends the wait, not moving it away, and the shake then
                // resumes.
                switchableBridgeTransform.position = Vector3.Lerp(curStartPos, startPosition, factor - 0.01f);

                CameraFollow.cameraFollow.BigShake(0, 0);
                while (isBlocked)
                {
                    if (lastBlock == null)
                    {
                        isBlocked = false;
                        if (duration != 0)
                        {
                            CameraFollow.cameraFollow.BigShake(duration, shakeParam);
                        }
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }

            factor += Time.deltaTime / dur;
            switchableBridgeTransform.position = Vector3.Lerp(curStartPos, startPosition, factor);
            yield return new WaitForFixedUpdate();
        }

        CameraFollow.cameraFollow.BigShake(0, 0);
        soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        CheckGlowstoneBounds();
    }

    public void CheckGlowstoneBounds()
    {
        // Clears every listed slot first, so an angle outside all bands leaves them all off.
        foreach (SnapOnGlowstone g in glowstoneBounds)
        {
            for (int i = 0; i < glowstoneBoundsIndex.Length; i++)
            {
                g.moveBounds[glowstoneBoundsIndex[i]].isActive = false;
            }
        }
        if (isAtStart)
        {
            // After closing: below 5 snaps to 0 and enables slot 0, 85 to 95 snaps to 90 and
            // enables 0 and 1, 175 to 185 snaps to 180 and enables 1.
            if (spinner.GetAngle() < 5)
            {
                spinner.ResetSpinner(0);
                foreach (SnapOnGlowstone g in glowstoneBounds)
                {
                    g.moveBounds[glowstoneBoundsIndex[0]].isActive = true;
                }
            }
            else if (spinner.GetAngle() > 85 && spinner.GetAngle() < 95)
            {
                spinner.ResetSpinner(90);
                foreach (SnapOnGlowstone g in glowstoneBounds)
                {
                    g.moveBounds[glowstoneBoundsIndex[0]].isActive = true;
                    g.moveBounds[glowstoneBoundsIndex[1]].isActive = true;
                }
            }
            else if (spinner.GetAngle() > 175 && spinner.GetAngle() < 185)
            {
                spinner.ResetSpinner(180);
                foreach (SnapOnGlowstone g in glowstoneBounds)
                {
                    g.moveBounds[glowstoneBoundsIndex[1]].isActive = true;
                }
            }
        }
        else
        {
            // After opening: 85 to 95 snaps to 90 and enables slot 2, 175 to 185 snaps to 180 and
            // enables 2 and 3, above 265 snaps to 270 and enables 3.
            if (spinner.GetAngle() > 85 && spinner.GetAngle() < 95)
            {
                spinner.ResetSpinner(90);
                foreach (SnapOnGlowstone g in glowstoneBounds)
                {
                    g.moveBounds[glowstoneBoundsIndex[2]].isActive = true;
                }
            }
            else if (spinner.GetAngle() > 175 && spinner.GetAngle() < 185)
            {
                spinner.ResetSpinner(180);
                foreach (SnapOnGlowstone g in glowstoneBounds)
                {
                    g.moveBounds[glowstoneBoundsIndex[2]].isActive = true;
                    g.moveBounds[glowstoneBoundsIndex[3]].isActive = true;
                }
            }
            else if (spinner.GetAngle() > 265)
            {
                spinner.ResetSpinner(270);
                foreach (SnapOnGlowstone g in glowstoneBounds)
                {
                    g.moveBounds[glowstoneBoundsIndex[3]].isActive = true;
                }
            }
        }
    }
}
