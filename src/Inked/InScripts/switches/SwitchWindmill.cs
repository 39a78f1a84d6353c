/*
 * Turns its own local Euler angles by localEulerOffset over three seconds when blown and calls
 * OnSwitch. With automaticClose it calls OnSwitch again and turns back by the same offset.
 * isTurning rejects new blows from the first blow until the turn, and any return turn, ends. When
 * the first switchable has a SwitchableDoor, rotation pauses while that door's lastBlock is set,
 * and a blow only switches when nothing blocks it. The FMOD event attached to the object gets its
 * "End" parameter set to 1 while turning and 5 afterwards.
 */
using UnityEngine;
using System.Collections;

public class SwitchWindmill : Switch, IBlowable {

    public Vector3 localEulerOffset = new Vector3(180, 0, 0);
    public bool automaticClose;
    public float automaticCloseDelay = 3f;
    private bool isTurning;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Swamp/Gate/Windmill";
    private FMOD.Studio.EventInstance soundEvent;
    private FMOD.Studio.ParameterInstance soundParam;

    private void Start()
    {
        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.getParameter("End", out soundParam);
        soundEvent.start();
        soundParam.setValue(5f);
    }

    /// <summary>
    /// blowerPos and blowerRot are not read; every accepted blow does the same thing.
    /// </summary>
    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        if (isTurning == true)
            return;
		
        // The turn starts even when the checks below skip OnSwitch, but it then waits inside the
        // loop until lastBlock clears.
        StartCoroutine(OnBlowIE());
        
        if (switchables[0].GetComponent<SwitchableDoor>() != null && switchables[0].GetComponent<SwitchableDoor>().lastBlock == null)
        {               
            OnSwitch();
        }
        else if (switchables[0].GetComponent<SwitchableDoor>() == null)
        {                
            OnSwitch();
        }
    }

    public override void ResetSwitch()
    {
        
    }

    public IEnumerator OnBlowIE()
    {
        soundParam.setValue(1f);

        isTurning = true;
        float i = 0f;

        Vector3 startRot = transform.localEulerAngles;
        Vector3 endRot = transform.localEulerAngles + localEulerOffset;

        while (i < 1f)
        {
            // Wait for door to open
            while (switchables[0].GetComponent<SwitchableDoor>() != null && switchables[0].GetComponent<SwitchableDoor>().lastBlock != null)
            {
                yield return null;
            }

            transform.localEulerAngles = Vector3.Lerp(startRot, endRot, i);
            
            // i grows by a third per second, so the turn takes three seconds; at 60 frames per
            // second each frame adds about 0.0056.
            i += 1f/3f * Time.deltaTime;
            yield return null;
        }
        
        if (automaticClose == true)
        {
            // Waits only automaticCloseDelay minus 3 seconds; at the default of 3 or below, the
            // return starts at once.
            if (automaticCloseDelay > 3)
                yield return new WaitForSeconds(automaticCloseDelay - 3);

            OnSwitch();
            StartCoroutine(OnAutomaticCloseIE());
        }
        else
        {
            isTurning = false;
        }

        // Reached right after the return coroutine has run to its first yield, so the idle value
        // is set while the return turn is still moving.
        soundParam.setValue(5f);
    }

    public IEnumerator OnAutomaticCloseIE()
    {
        float i = 0f;

        Vector3 startRot = transform.localEulerAngles;
        // Subtracts the offset from the angles read now, so the return is relative to where the
        // forward turn ended.
        Vector3 endRot = transform.localEulerAngles - localEulerOffset;

        while (i < 1f)
        {
            // Wait for door to close
            while (switchables[0].GetComponent<SwitchableDoor>() != null && switchables[0].GetComponent<SwitchableDoor>().lastBlock != null)
            {
                yield return null;
            }

            transform.localEulerAngles = Vector3.Lerp(startRot, endRot, i);

            i += 1f/3f * Time.deltaTime;
            yield return null;
        }

        // With automaticClose, this is the only place isTurning is cleared, so no new blow is
        // accepted before the return ends.
        isTurning = false;
    }
}
