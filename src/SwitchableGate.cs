/*
 * Rotates two rigidbody gate wings between their starting angles and those angles plus
 * finalEulerLeft/finalEulerRight, toggled by OnSwitch. Each OnSwitch cancels the running motion
 * and starts OpenDoor or CloseDoor from the wings' current angles, so a reversal mid-swing
 * continues from where the wings are. While closing, a collision with an object whose tag begins
 * with "Blue" sets isBlocked and lastBlock, which holds CloseDoor until that object is gone.
 * Motion is paired with an FMOD movement sound, a hit sound, camera shake and joystick vibration,
 * and all of them are stopped before any new motion starts.
 */
using System.Collections;
using UnityEngine;

public class SwitchableGate : Switchable
{
    public Rigidbody gateLeft;
    [HideInInspector]
    public bool isBlocked = false;
    public Rigidbody gateRight;
    
    private Vector3 startEulerLeft;
    /// <summary>
    /// Offset added to the starting angles, not an absolute target; the open pose is startEulerLeft
    /// + finalEulerLeft.
    /// </summary>
    public Vector3 finalEulerLeft;
    private Vector3 startEulerRight;
    public Vector3 finalEulerRight;

    /// <summary>
    /// Seconds for a full swing; 0 skips the opening shake, but the swing still takes one second
    /// through dur.
    /// </summary>
    public float duration = 5f;
    public float shakeParam = 0.5f;

    public bool canBeBlocked = false;
    public bool slowDownJoystick = false;
    public bool closeAfterOpened = false;
    /// <summary>
    /// Seconds OpenDoor waits after finishing before it closes again; read only when
    /// closeAfterOpened is set.
    /// </summary>
    public float closeAfterOpenedDelay = 0f;

    [HideInInspector]
    public float dur = 0f;

    FMOD.Studio.EventInstance doorEvent;
    [FMODUnity.EventRef]
    public string doorMovementClip = "event:/Inked/Act 1/Gate/Gate opening";
    FMOD.Studio.EventInstance doorHitEvent;
    [FMODUnity.EventRef]
    public string doorHitClip = "event:/Inked/Act 1/Gate/Gate hit";

    /// <summary>
    /// True while the last requested state is closed; it flips in OnSwitch as soon as the coroutine
    /// is started, not when the motion ends.
    /// </summary>
    private bool isAtStart = true;

    [HideInInspector]
    public GameObject lastBlock;

    void Start()
    {
        // Cached once; every later open and close target is measured from these angles, so the
        // wings must be in the closed pose when Start runs.
        startEulerLeft = gateLeft.transform.eulerAngles;
        startEulerRight = gateRight.transform.eulerAngles;

        FMOD.ATTRIBUTES_3D instanceAttributes = new FMOD.ATTRIBUTES_3D();

        // Both sound instances are placed at the gate's position at Start and not updated
        // afterwards.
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

    private void OnCollisionStay(Collision collision)
    {
        // Only the first blocking contact is recorded; while isBlocked stays true, later contacts
        // do not replace lastBlock.
        if(canBeBlocked && !isBlocked)
        {
            // Prefix check on the tag, so any tag that starts with "Blue" counts.
            if (collision.gameObject.tag.Substring(0, 4).Equals("Blue"))
            {
                isBlocked = true;
                lastBlock = collision.gameObject;
            }
            
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        // Both branches first cancel the running swing, shake, movement sound and vibration, so
        // two coroutines never drive the wings at once.
        if(isAtStart)
        {
            StopAllCoroutines();
            CameraFollow.cameraFollow.BigShake(0f, 0f);
            doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            InkedInput.VibrateJoystick(this, 0, 0);
            StartCoroutine(OpenDoor());
        }
        else
        {
            StopAllCoroutines();
            CameraFollow.cameraFollow.BigShake(0f, 0f);
            doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            InkedInput.VibrateJoystick(this, 0, 0);
            StartCoroutine(CloseDoor());
        }
        isAtStart = !isAtStart;
        
        // A null caller, such as the auto-close in OpenDoor, leaves the previous lastSwitch in
        // place so that switch can still be reset.
        if(newSwitch != null)
        {
            lastSwitch = newSwitch;
        }
    }

    public IEnumerator OpenDoor()
    {
        // Within the first two seconds of play the swing runs without shake, sound or vibration,
        // so gates opened during scene setup move silently.
        if (duration != 0 && Time.time > 2f)
        {
            CameraFollow.cameraFollow.BigShake(duration, shakeParam);
        }
        if (Time.time > 2f)
        {
            doorEvent.start();
            InkedInput.VibrateJoystick(this, 0.1f, 0);
        }
        
        dur = duration;
        if (duration == 0)
        {
            dur = 1;
        }
        // Starting from the current angles lets an interrupted close reverse smoothly; i still
        // restarts at 0, so the reversal always takes the full dur however far the wings had gone.
        Vector3 curLeftStartEuler = gateLeft.transform.eulerAngles;
        Vector3 curRightStartEuler = gateRight.transform.eulerAngles;
        float i = 0f;
        while (i < 1f)
        {
            i += Time.deltaTime / dur;
            // LerpAngle takes the shorter way round on each axis; for example, current y 350 and
            // target y 10 pass through 0 rather than back through 180.
            gateLeft.MoveRotation(Quaternion.Euler(new Vector3(Mathf.LerpAngle(curLeftStartEuler.x, startEulerLeft.x + finalEulerLeft.x, i), Mathf.LerpAngle(curLeftStartEuler.y, startEulerLeft.y + finalEulerLeft.y, i), Mathf.LerpAngle(curLeftStartEuler.z, startEulerLeft.z + finalEulerLeft.z, i))));
            gateRight.MoveRotation(Quaternion.Euler(new Vector3(Mathf.LerpAngle(curRightStartEuler.x, startEulerRight.x + finalEulerRight.x, i), Mathf.LerpAngle(curRightStartEuler.y, startEulerRight.y + finalEulerRight.y, i), Mathf.LerpAngle(curRightStartEuler.z, startEulerRight.z + finalEulerRight.z, i))));
            yield return new WaitForFixedUpdate();
        }
        // When i reaches 1 the swing ends with the hit sound and a stronger short vibration.
        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);
        doorHitEvent.start();
        InkedInput.VibrateJoystick(this, 0.3f, 0.2f);

        if(closeAfterOpened)
        {
            yield return new WaitForSeconds(closeAfterOpenedDelay);
            // Flips the gate to closing; because null does not overwrite lastSwitch, the switch
            // that opened the gate is the one that gets reset.
            OnSwitch(null);
            if (lastSwitch != null)
            {
                lastSwitch.ResetSwitch();
            }
        }
    }

    public IEnumerator CloseDoor()
    {
        if (duration != 0)
        {
            CameraFollow.cameraFollow.BigShake(duration, shakeParam);
        }
        doorEvent.start();
        InkedInput.VibrateJoystick(this, 0.1f, 0);

        // Example: duration 5 with slowDownJoystick on a joystick gives dur 8; duration 0 always
        // ends with dur 1, which also drops the extra 3.
        dur = duration;
        if(slowDownJoystick && !InkedInput.IsKeyboard())
        {
            dur += 3;
        }
        if (duration == 0)
        {
            dur = 1;
        }

        // Cleared before the loop so a contact recorded during an earlier swing does not stop this
        // close at once.
        isBlocked = false;

        Vector3 curLeftStartEuler = gateLeft.transform.eulerAngles;
        Vector3 curRightStartEuler = gateRight.transform.eulerAngles;
        float i = 0f;
        while (i < 1f)
        {
            if(isBlocked)
            {
                //0.01f ist eine art 0f, damit close door angestoßen wird
                gateLeft.MoveRotation(Quaternion.Lerp(Quaternion.Euler(curLeftStartEuler), Quaternion.Euler(startEulerLeft), i - 0.01f));
                gateRight.MoveRotation(Quaternion.Lerp(Quaternion.Euler(curRightStartEuler), Quaternion.Euler(startEulerRight), i - 0.01f));

                CameraFollow.cameraFollow.BigShake(0f, 0f);
                doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                InkedInput.VibrateJoystick(this, 0, 0);
                doorHitEvent.start();
                InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
                // Polls every 0.1 s; only a null lastBlock, which by Unity's equality includes a
                // destroyed object, releases the wings, after which sound, vibration and shake
                // restart and the loop resumes at the same i.
                while (isBlocked)
                {
                    if(lastBlock == null)
                    {
                        isBlocked = false;
                        doorEvent.start();
                        InkedInput.VibrateJoystick(this, 0.1f, 0);
                        if (duration != 0)
                        {
                            CameraFollow.cameraFollow.BigShake(duration, shakeParam);
                        }
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
            i += Time.deltaTime / dur;
            // Quaternion.Lerp is clamped, so the step that pushes i past 1 lands exactly on the
            // starting rotation.
            gateLeft.MoveRotation(Quaternion.Lerp(Quaternion.Euler(curLeftStartEuler), Quaternion.Euler(startEulerLeft), i));
            gateRight.MoveRotation(Quaternion.Lerp(Quaternion.Euler(curRightStartEuler), Quaternion.Euler(startEulerRight), i));
            yield return new WaitForFixedUpdate();
        }
        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);
        doorHitEvent.start();
        InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
        CameraFollow.cameraFollow.BigShake(0f, 0f);
    }

    /// <summary>
    /// Reports the requested state, which flips as soon as OnSwitch runs, so it can read open while
    /// the wings are still moving.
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
        // Snaps the wings straight to the closed or open pose through transform.rotation with no
        // swing, sets isAtStart directly instead of toggling it, and silences sound, vibration and
        // shake.
        StopAllCoroutines();
        isAtStart = newIsAtStart;
        if(isAtStart)
        {
            gateLeft.transform.rotation = Quaternion.Euler(startEulerLeft);
            gateRight.transform.rotation = Quaternion.Euler(startEulerRight);
        }
        else
        {
            gateLeft.transform.rotation = Quaternion.Euler(startEulerLeft + finalEulerLeft);
            gateRight.transform.rotation = Quaternion.Euler(startEulerRight + finalEulerRight);
        }
        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);
        CameraFollow.cameraFollow.BigShake(0f, 0f);
    }
}
