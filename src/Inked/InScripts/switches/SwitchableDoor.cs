/*
 * Moves a door by its Rigidbody between startPosition and startPosition plus the finalPosition
 * offset, toggled by OnSwitch. OpenDoor and CloseDoor start their lerp parameter from
 * InkedUtils.InverseLerp of the current position, so a switch mid-move continues from where the
 * door is. Both drive FMOD movement and hit sounds, joystick vibration and a small camera shake.
 * With canBeBlocked, a collider whose tag starts with Blue sets isBlocked and lastBlock through
 * OnCollisionStay; a closing door then steps back slightly and holds until lastBlock becomes null.
 * ResetDoor snaps the door to either end without animation.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Rigidbody))]
public class SwitchableDoor : Switchable {

    public Vector3 finalPosition;
    [HideInInspector]
    public Vector3 startPosition;
    public float duration = 5f;
    public float openDuration = 5f;
    public float closeDuration = 5f;
    [HideInInspector]
    public float dur;
    private bool isAtStart = true;
    private float shakeDuration = 1f;
    private float shakeAmplitude = 0.1f;
    private float shakeSpeed = 2f;
    
    [HideInInspector]
    public bool isBlocked;
    public bool canBeBlocked;
    [HideInInspector]
    public GameObject lastBlock;
    public bool slowDownJoystick;
    public bool closeAfterOpened;
    public float closeAfterOpenedDelay;

    Rigidbody myRigidbody;

    [FMODUnity.EventRef]
    public string doorMovementClip = "event:/Inked/Act 1/Gate/Gate opening";
    [FMODUnity.EventRef]
    public string doorHitClip = "event:/Inked/Act 1/Gate/Gate hit";
    public bool playSound = true;
    private FMOD.Studio.EventInstance doorEvent;
    private FMOD.Studio.EventInstance doorHitEvent;

    protected void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();

        startPosition = transform.position;
        
        doorEvent = FMODUnity.RuntimeManager.CreateInstance(doorMovementClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(doorEvent, gameObject.transform, GetComponent<Rigidbody>());
        // Both instances stay idle until a move calls start.
        doorEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        doorHitEvent = FMODUnity.RuntimeManager.CreateInstance(doorHitClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(doorHitEvent, gameObject.transform, GetComponent<Rigidbody>());
        doorHitEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    void OnCollisionStay(Collision collision)
    {
        // Only the first blocking contact is recorded; later ones are ignored until CloseDoor
        // clears isBlocked.
        if (isBlocked == false && canBeBlocked == true)
        {
            // Matches any tag beginning with Blue, such as BluePlank.
            if (collision.gameObject.tag.Substring(0, 4).Equals("Blue") == true)
            {
                isBlocked = true;
                lastBlock = collision.gameObject;
            }
        }
    }
    
    /// <summary>
    /// The default null lets the door toggle itself, as OpenDoor does for closeAfterOpened, without
    /// overwriting lastSwitch.
    /// </summary>
    public override void OnSwitch(Switch newSwitch = null)
    {
        if (isAtStart == true)
        {
            // Any running move is stopped, and its sound and vibration silenced, before the
            // opposite move starts.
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

        // Flipped at call time, so IsOpen reports the target state while the door is still moving.
        isAtStart = !isAtStart;

        // Remember last Switch
        if (newSwitch != null)
        {
            lastSwitch = newSwitch;
        }
    }

    public IEnumerator OpenDoor()
    {
        // No shake, sound or vibration when opening within the first two seconds of play.
        if (openDuration != 0 && Time.time > 2f)
        {
            CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
        }
        if (playSound == true && Time.time > 2f)
        {
            doorEvent.start();
            InkedInput.VibrateJoystick(this, 0.1f, 0f);
        }

        dur = openDuration;
        if (openDuration == 0)
            dur = 1f;
        
        // Because i starts from the current position, a door reopened halfway through closing
        // covers only the remaining part at the same speed.
        float i = InkedUtils.InverseLerp(startPosition, startPosition + finalPosition, transform.position);
        while (i < 1f)
        {
            i += Time.deltaTime / dur;

            myRigidbody.MovePosition(Vector3.Lerp(startPosition, startPosition + finalPosition, i));
            yield return new WaitForFixedUpdate();
        }

        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);

        if (playSound == true)
        {
            doorHitEvent.start();
            InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
            CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
        }

        if (closeAfterOpened == true)
        {
            yield return new WaitForSeconds(closeAfterOpenedDelay);

            // Closes itself by toggling, then calls ResetSwitch on the switch that last opened it,
            // if any.
            OnSwitch(null);
            
            if (lastSwitch != null)
                lastSwitch.ResetSwitch();
        }
    }

    public IEnumerator CloseDoor()
    {
        if (closeDuration != 0)
        {
            CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
        }
        if (playSound == true)
        {
            doorEvent.start();
            InkedInput.VibrateJoystick(this, 0.1f, 0f);
        }

        dur = closeDuration;
        // Adds 3 seconds for non-keyboard input, so closeDuration 5 gives 8; a zero closeDuration
        // still ends up as 1 second below.
        if (slowDownJoystick == true && !InkedInput.IsKeyboard())
            dur += 3f;

        if (closeDuration == 0)
            dur = 1f;
		
		// Cleared so a block recorded earlier, for example while the door stood open, does not
		// halt this close at once.
		isBlocked = false;

        float i = InkedUtils.InverseLerp(startPosition + finalPosition, startPosition, transform.position);
        while (i < 1f)
        {
            if (isBlocked == true)
            {
                // Moves back by 0.01 of the path, for example from i = 0.5 to 0.49, then waits in
                // 0.1-second steps.
                myRigidbody.MovePosition(Vector3.Lerp(startPosition + finalPosition, startPosition, i - 0.01f));

                doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                InkedInput.VibrateJoystick(this, 0, 0);

                if (playSound == true)
                {
                    doorHitEvent.start();
                    InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
                    CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
                }

                while (isBlocked == true)
                {
                    // When lastBlock turns null, the close resumes from the same i.
                    if (lastBlock == null)
                    {
                        // Sam was popped during close down -> continue to close

                        isBlocked = false;

                        if (playSound == true)
                        {
                            doorEvent.start();
                            InkedInput.VibrateJoystick(this, 0.1f, 0f);
                        }

                        if (closeDuration != 0)
                        {
                            CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
                        }
                    }

                    yield return new WaitForSeconds(0.1f);
                }
            }

			i += Time.deltaTime / dur;

            myRigidbody.MovePosition(Vector3.Lerp(startPosition + finalPosition, startPosition, i));
            yield return new WaitForFixedUpdate();
        }

        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);

        if (playSound == true)
        {
            doorHitEvent.start();
            InkedInput.VibrateJoystick(this, 0.3f, 0.2f);
            CameraFollow.cameraFollow.SmallShake(shakeDuration, shakeAmplitude, shakeSpeed);
        }
    }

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
        // Stops any move first so a running coroutine cannot move the door off the snapped
        // position.
        StopAllCoroutines();

        isAtStart = newIsAtStart;

        // Sets the transform directly rather than through MovePosition, so the snap is immediate.
        if (isAtStart == true)
            transform.position = startPosition;
        else
            transform.position = startPosition + finalPosition;

        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        InkedInput.VibrateJoystick(this, 0, 0);
    }

    private void OnDestroy()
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
