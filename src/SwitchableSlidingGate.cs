/*
 * Slides three gate parts between local positions fixed in code, toggled by OnSwitch. Opening
 * moves part3, then part2, then part1; closing runs in reverse starting with part1, and each part
 * takes a third of duration for its full travel. Each part's loop starts from the part's current
 * position, so a reversed motion continues from where the parts are. While closing, any entry in
 * blockTriggers that reports blocked holds the moving part until all are clear. Motion comes with
 * FMOD sounds, camera shake and joystick vibration, and both sound instances are released in
 * OnDestroy.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Unity adds a Rigidbody when this component is added to an object that has none.
/// </summary>
[RequireComponent (typeof (Rigidbody))]
public class SwitchableSlidingGate : Switchable
{
    public Transform part1;
    /// <summary>
    /// Positions are set in code, not in the Inspector: part1 travels 2.5 units toward negative x
    /// when opening, and parts 2 and 3 travel 2.5 units down to local 0.
    /// </summary>
    private Vector3 startPos1 = new Vector3(-1.75f, 0f, 0f);
    private Vector3 endPos1 = new Vector3(-4.25f, 0f, 0f);
    public Transform part2;
    private Vector3 startPos2 = new Vector3(2.5f, 0f, 0f);
    private Vector3 endPos2 = new Vector3(0f, 0f, 0f);
    public Transform part3;
    private Vector3 startPos3 = new Vector3(2.5f, 0f, 0f);
    private Vector3 endPos3 = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Seconds for all three parts together; each part gets duration / 3, so 5 gives about 1.67 s
    /// per part.
    /// </summary>
    public float duration = 5f;
    /// <summary>
    /// Shake settings passed to SmallShake whenever this gate starts or stops moving.
    /// </summary>
    private float shakeDuration = 1f;
    private float shakeAmplitude = 0.1f;
    private float shakeSpeed = 2f;

    public bool canBeBlocked = false;
    public bool closeAfterOpened = false;
    public float closeAfterOpenedDelay = 0f;

    FMOD.Studio.EventInstance doorEvent;
    [FMODUnity.EventRef]
    public string doorMovementClip = "event:/Inked/Act 1/Gate/Gate opening";
    FMOD.Studio.EventInstance doorHitEvent;
    [FMODUnity.EventRef]
    public string doorHitClip = "event:/Inked/Act 1/Gate/Gate hit";

    /// <summary>
    /// True while the last requested state is closed; it flips in OnSwitch, not when the motion
    /// ends.
    /// </summary>
    private bool isAtStart = true;
    public BlockTrigger[] blockTriggers;

    void Start()
    {
        // Every loop divides by duration, so 0 is replaced with 1 before any motion can start.
        if (duration == 0) { duration = 1; }

        FMOD.ATTRIBUTES_3D instanceAttributes = new FMOD.ATTRIBUTES_3D();

        instanceAttributes.position.x = transform.position.x;
        instanceAttributes.position.y = transform.position.y;
        instanceAttributes.position.z = transform.position.z;

        doorEvent = FMODUnity.RuntimeManager.CreateInstance(doorMovementClip);
        doorEvent.set3DAttributes(instanceAttributes);

        doorHitEvent = FMODUnity.RuntimeManager.CreateInstance(doorHitClip);
        doorHitEvent.set3DAttributes(instanceAttributes);

        FMOD.Studio.ParameterInstance iP;
        // The hit event's Force parameter is fixed at 2 for this gate.
        doorHitEvent.getParameter("Force", out iP);
        iP.setValue(2);
    }

    public override void OnSwitch(Switch newSwitch)
    {
        // Both branches cancel the running motion, sound and vibration first, so only one
        // coroutine moves the parts.
        if (isAtStart)
        {
            StopAllCoroutines();
            doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            InkedInput.VibrateJoystick(this, 0, 0);
            StartCoroutine(OpenDoor());
        }
        else
        {
            StopAllCoroutines();
            doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            InkedInput.VibrateJoystick(this, 0, 0);
            StartCoroutine(CloseDoor());
        }
        isAtStart = !isAtStart;

        // A null caller, as from the auto-close, leaves lastSwitch pointing at the switch that
        // opened the gate.
        if (newSwitch != null)
        {
            lastSwitch = newSwitch;
        }
    }

    public IEnumerator OpenDoor()
    {
        // No shake, sound or vibration within the first two seconds of play.
        if (Time.time > 2f)
        {
            CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
        }
        if (Time.time > 2f)
        {
            doorEvent.start();
            InkedInput.VibrateJoystick(this, 0.1f, 0);
        }
        Vector3 currentPos = part3.localPosition;
        // i is seeded from InkedUtils.InverseLerp on the current position rather than 0; if that
        // value is already 1 or more, this part's loop is skipped and the next part starts.
        float i = InkedUtils.InverseLerp(startPos3, endPos3, currentPos);
        while (i < 1f)
        {
            // 3 × deltaTime / duration makes one part's full travel last duration / 3.
            i += 3f * Time.deltaTime / duration;
            part3.localPosition = Vector3.Lerp(startPos3, endPos3, i);
            yield return new WaitForFixedUpdate();
        }
        currentPos = part2.localPosition;
        i = InkedUtils.InverseLerp(startPos2, endPos2, currentPos);
        while (i < 1f)
        {
            i += 3f * Time.deltaTime / duration;
            part2.localPosition = Vector3.Lerp(startPos2, endPos2, i);
            yield return new WaitForFixedUpdate();
        }
        currentPos = part1.localPosition;
        i = InkedUtils.InverseLerp(startPos1, endPos1, currentPos);
        while (i < 1f)
        {
            i += 3f * Time.deltaTime / duration;
            part1.localPosition = Vector3.Lerp(startPos1, endPos1, i);
            yield return new WaitForFixedUpdate();
        }
        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);
        // The hit sound, vibration and shake at the end of opening are left out during the first
        // eight seconds of play.
        if (Time.time > 8f)
        {
            doorHitEvent.start();
            InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
            CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
        }

        if (closeAfterOpened)
        {
            yield return new WaitForSeconds(closeAfterOpenedDelay);
            // Flips the gate to closing, then resets the switch that opened it.
            OnSwitch(null);
            if (lastSwitch != null)
            {
                lastSwitch.ResetSwitch();
            }
        }
    }

    public IEnumerator CloseDoor()
    {
        // Unlike OpenDoor, closing always starts shake, sound and vibration, regardless of play
        // time.
        CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
        doorEvent.start();
        InkedInput.VibrateJoystick(this, 0.1f, 0);
        Vector3 currentPos = part1.localPosition;
        // The ends are swapped here, so i measures progress from the open toward the closed
        // position.
        float i = InkedUtils.InverseLerp(endPos1, startPos1, currentPos);
        while (i < 1f)
        {
            // Checked once per physics step before moving; when blocked, the part is set back
            // slightly and the loop waits.
            if (IsBlocked())
            {
                //0.01f ist eine art 0f, damit close door angestoßen wird
                part1.localPosition = Vector3.Lerp(endPos1, startPos1, i - 0.01f);

                // Only the first part's block also cancels the camera shake.
                CameraFollow.cameraFollow.BigShake(0f, 0f);
                doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                InkedInput.VibrateJoystick(this, 0, 0);
                doorHitEvent.start();
                InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
                // Polls every 0.1 s until no trigger reports blocked, then restarts sound,
                // vibration and shake, and the part continues from the same i.
                while (IsBlocked())
                {
                    yield return new WaitForSeconds(0.1f);
                }
                doorEvent.start();
                InkedInput.VibrateJoystick(this, 0.1f, 0);
                CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
            }
            i += 3f * Time.deltaTime / duration;
            part1.localPosition = Vector3.Lerp(endPos1, startPos1, i);
            yield return new WaitForFixedUpdate();
        }
        currentPos = part2.localPosition;
        i = InkedUtils.InverseLerp(endPos2, startPos2, currentPos);
        while (i < 1f)
        {
            // Same hold-and-wait as for part1, without cancelling the camera shake.
            if (IsBlocked())
            {
                //0.01f ist eine art 0f, damit close door angestoßen wird
                part2.localPosition = Vector3.Lerp(endPos2, startPos2, i - 0.01f);

                doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                InkedInput.VibrateJoystick(this, 0, 0);
                doorHitEvent.start();
                InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
                while (IsBlocked())
                {
                    yield return new WaitForSeconds(0.1f);
                }
                doorEvent.start();
                InkedInput.VibrateJoystick(this, 0.1f, 0);
                CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
            }
            i += 3f * Time.deltaTime / duration;
            part2.localPosition = Vector3.Lerp(endPos2, startPos2, i);
            yield return new WaitForFixedUpdate();
        }
        currentPos = part3.localPosition;
        i = InkedUtils.InverseLerp(endPos3, startPos3, currentPos);
        while (i < 1f)
        {
            // Same hold-and-wait for the last part to close.
            if (IsBlocked())
            {
                //0.01f ist eine art 0f, damit close door angestoßen wird
                part3.localPosition = Vector3.Lerp(endPos3, startPos3, i - 0.01f);

                doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                InkedInput.VibrateJoystick(this, 0, 0);
                doorHitEvent.start();
                InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
                while (IsBlocked())
                {
                    yield return new WaitForSeconds(0.1f);
                }
                doorEvent.start();
                InkedInput.VibrateJoystick(this, 0.1f, 0);
                CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
            }
            i += 3f * Time.deltaTime / duration;
            part3.localPosition = Vector3.Lerp(endPos3, startPos3, i);
            yield return new WaitForFixedUpdate();
        }
        // After part3 reaches its start position, the gate ends closing with the hit sound, a
        // stronger vibration and a shake.
        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);
        doorHitEvent.start();
        InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
        CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
    }

    /// <summary>
    /// Reports the requested state, which can read open while the parts are still moving.
    /// </summary>
    public bool IsOpen()
    {
        return !isAtStart;
    }

    public bool IsAtStart()
    {
        return isAtStart;
    }

    public void ResetDoor(bool newIsAtStart)
    {
        // Moves all three parts straight to the closed or open positions, sets isAtStart directly
        // instead of toggling it, and silences sound and vibration; unlike the coroutines it does
        // not shake the camera.
        StopAllCoroutines();
        isAtStart = newIsAtStart;
        if (isAtStart)
        {
            part1.localPosition = startPos1;
            part2.localPosition = startPos2;
            part3.localPosition = startPos3;
        }
        else
        {
            part1.localPosition = endPos1;
            part2.localPosition = endPos2;
            part3.localPosition = endPos3;
        }
        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);
    }

    private bool IsBlocked()
    {
        // With no array assigned the gate is never blocked; an empty array gives the same result.
        if(blockTriggers == null)
        {
            return false;
        }

        foreach(BlockTrigger blockTrigger in blockTriggers)
        {
            // One blocked trigger is enough to hold the gate.
            if(blockTrigger.IsBlocked())
            {
                return true;
            }
        }
        return false;
    }

    private void OnDestroy()
    {
        // Stops both sound instances without a fade and releases them when the gate object is
        // destroyed.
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
