/*
 * Works as a pump driven by moving its legs. Update keeps the legs unrotated and counts each time
 * the first leg ends up more than 3 units from where it was last counted. The first count drops
 * five water rigidbodies and plays their sounds one after another. The third count fills the
 * water, fires this switch and slowly grows the aqueduct water. Two FMOD event instances started
 * in Start are updated along the way, then stopped and released in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using FMOD.Studio;

public class Perpendicular : Switch
{
    public Transform[] legs;
    public Transform water;
    public Rigidbody[] waterDrop;
    public Transform aquaductWater;
    public StudioEventEmitter musicEvent;

    [EventRefAttribute]
    public string soundClipTurn = "event:/Inked/Act 1/Water/Water pump/Water pump turning over";
    [EventRefAttribute]
    public string soundClipWaterdrop = "event:/Inked/Act 1/Water/Water pump/Water droplets";
    [EventRefAttribute]
    public string soundClipWaterPouring = "event:/Inked/Act 1/Water/Water pouring loop";

    private Vector3 legStartPos;
    /// <summary>
    /// Counts the 3-unit moves of the first leg. Only the counts 1 and 3 trigger anything, and each
    /// is reached once.
    /// </summary>
    private int moves;
    private EventInstance soundEvent;
    private ParameterInstance soundParam;
    private EventInstance soundEventTurn;
    private ParameterInstance soundParamTurn;

    void Start()
    {
        legStartPos = legs[0].position;

        soundEvent = RuntimeManager.CreateInstance(soundClipWaterPouring);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.getParameter("End", out soundParam);
        soundEvent.start();
        // The End parameter stays at 1 until StartWater sets it to 0.
        soundParam.setValue(1f);

        soundEventTurn = RuntimeManager.CreateInstance(soundClipTurn);
        RuntimeManager.AttachInstanceToGameObject(soundEventTurn, transform, GetComponent<Rigidbody>());
        soundEventTurn.getParameter("Speed", out soundParamTurn);
        soundEventTurn.start();
    }


    void Update()
    {
        foreach (Transform t in legs)
        {
            // Resetting the rotation every frame keeps the legs upright whatever the physics does
            // to them.
            t.rotation = Quaternion.identity;
        }

        // Example: if the leg moves 3.5 units from legStartPos, moves becomes 1 and the reference
        // point jumps to the current position, so the next count needs another 3 units from there.
        if (Vector3.Distance(legStartPos, legs[0].position) > 3f)
        {
            legStartPos = legs[0].position;
            moves++;
            if (moves == 3)
            {
                StartCoroutine(StartWater());
            }

            if (moves == 1)
                StartCoroutine(WaterDrop());
        }

        // The turn sound's Speed follows the body's spin, so an angular speed of 0.5 rad/s gives
        // 10.
        soundParamTurn.setValue(20 * GetComponent<Rigidbody>().angularVelocity.magnitude);
    }

    /// <summary>
    /// Empty, so once pumped this switch has no way back.
    /// </summary>
    public override void ResetSwitch()
    {

    }

    IEnumerator StartWater()
    {
        soundParam.setValue(0);
        musicEvent.SetParameter("1st loop end", 1f);


        // Grows the water from zero to full scale over about one second of frames, before the
        // switch is fired.
        for (float i = 0; i < 1; )
        {
            i += Time.deltaTime;
            water.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, i);
            yield return null;
        }

        OnSwitch();

        yield return new WaitForSeconds(4f);

        Vector3 startScale = aquaductWater.localScale;
        Vector3 finalScale = Vector3.one;

        // A rate of 0.1 × deltaTime makes the aqueduct growth take about ten seconds.
        for (float i = 0; i < 1f; i += 0.1f * Time.deltaTime)
        {
            aquaductWater.localScale = Vector3.Lerp(startScale, finalScale, i);
            yield return null;
        }
    }

    IEnumerator WaterDrop()
    {
        // waterDrop needs at least five entries. The drops are released over 1.9 seconds, then
        // their sounds play in the same order at each drop's current position.
        waterDrop[0].isKinematic = false;

        yield return new WaitForSeconds(0.1f);
        waterDrop[1].isKinematic = false;

        yield return new WaitForSeconds(0.2f);
        waterDrop[2].isKinematic = false;

        yield return new WaitForSeconds(0.6f);
        waterDrop[3].isKinematic = false;

        yield return new WaitForSeconds(1f);
        waterDrop[4].isKinematic = false;

        RuntimeManager.PlayOneShot(soundClipWaterdrop, waterDrop[0].position);
        yield return new WaitForSeconds(0.1f);

        RuntimeManager.PlayOneShot(soundClipWaterdrop, waterDrop[1].position);
        yield return new WaitForSeconds(0.1f);

        RuntimeManager.PlayOneShot(soundClipWaterdrop, waterDrop[2].position);
        yield return new WaitForSeconds(0.5f);

        RuntimeManager.PlayOneShot(soundClipWaterdrop, waterDrop[3].position);
        yield return new WaitForSeconds(0.8f);

        RuntimeManager.PlayOneShot(soundClipWaterdrop, waterDrop[4].position);

    }

    void OnDestroy()
    {
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundEvent.release();
        }
        if (soundEventTurn != null)
        {
            soundEventTurn.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundEventTurn.release();
        }
    }
}
