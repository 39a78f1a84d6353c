/*
 * Runs a water-rise sequence after a switch. The pipes rise and open, then the water climbs toward
 * waterFinalPosition only while all three cube spots are plugged. Afterwards the pipes close and
 * the water drains back before the triggering switch is reset. Start records the water, pipe and
 * pipe-child state that ResetPuzzle restores. It also starts a looping sound attached to Samuel
 * whose End parameter is 0 while the pipes pour and 1 otherwise.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using FMOD.Studio;

public class SwitchableWaterrise : Switchable
{
    public Transform cubeTransform1;
    public Transform cubeTransform2;
    public Transform cubeTransform3;
    public Transform waterTransform;
    public Transform pipesTransform;
    public Transform pipesTransform2;
    public Vector3 waterFinalPosition;
    /// <summary>
    /// Sets the length of the rise phase: at 0.3 it lasts about 1 / (0.5 × 0.3) ≈ 6.7 seconds.
    /// </summary>
    public float speed = 0.3f;

    [EventRefAttribute]
    public string soundClip = "event:/Inked/Act 1/Water/Water pouring loop";
    private EventInstance soundEvent;
    private ParameterInstance soundParam;

    private Vector3 waterStartPosition;
    private Vector3 pipesStartPosition;
    private Vector3 pipes2StartScale;

    private void Start()
    {
        waterStartPosition = waterTransform.localPosition;
        pipesStartPosition = pipesTransform.position;
        // Only child 0's scale is stored, and it is reused for all three children of
        // pipesTransform2.
        pipes2StartScale = pipesTransform2.GetChild(0).localScale;

        soundEvent = RuntimeManager.CreateInstance(soundClip);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, Samuel.samuelTran, Samuel.samuelRigid);
        soundEvent.getParameter("End", out soundParam);
        soundParam.setValue(1f);
        soundEvent.start();

    }

    public override void OnSwitch(Switch newSwitch)
    {
        lastSwitch = newSwitch;
        StartCoroutine(OnWaterSwitch());
    }

    private IEnumerator OnWaterSwitch()
    {
        yield return new WaitForSeconds(1f);
        soundParam.setValue(0);
        float i;
        Vector3 pipes1StartPosition = pipesTransform.position;

        // Raises the pipes 0.08 units at a rate of 4 × deltaTime per step.
        for (i = 0; i <= 1f; )
        {
            pipesTransform.position = Vector3.Lerp(pipes1StartPosition, pipes1StartPosition + Vector3.up * 0.08f, i);
            i += 4 * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        for (i = 0; i <= 1f; )
        {
            // Opens the second pipe by growing its x scale from 0 to 1.
            pipesTransform2.localScale = Vector3.Lerp(new Vector3(0f, 1f, 1f), new Vector3(1f, 1f, 1f), i);
            i += 4 * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        // Water start raising up
        Vector3 startPos = waterTransform.localPosition;

        for (i = 0f; i <= 1f; )
        {
            // The water rises only while every hole is plugged. It moves at 0.2 units/s in the
            // first half of the phase and 1 unit/s in the second.
            if (HolePlugged())
            {
                float pluggedSpeed = 0.2f;
                if (i > 0.5f)
                    pluggedSpeed = 1f;

                waterTransform.localPosition = Vector3.MoveTowards(waterTransform.localPosition, waterFinalPosition, pluggedSpeed * Time.deltaTime);
            }
            else if (waterTransform.localPosition.y < startPos.y + 0.2f)
            {
                waterTransform.localPosition = Vector3.MoveTowards(waterTransform.localPosition, startPos + 0.2f * Vector3.up, 0.1f * Time.deltaTime);
            }
            else
            {
                waterTransform.localPosition = Vector3.MoveTowards(waterTransform.localPosition, startPos + 0.2f * Vector3.up, 0.5f * Time.deltaTime);
            }
            i += 0.5f * speed * Time.deltaTime;
            yield return null;

        }

        yield return StartCoroutine(PipesWaterStop());

        // Holds the water near start + 0.2 until any hole is unplugged. i here only counts time.
        for (i = 0f; HolePlugged(); i += Time.deltaTime)
        {
            waterTransform.localPosition = Vector3.MoveTowards(waterTransform.localPosition, startPos + 0.2f * Vector3.up, 0.1f * Time.deltaTime);
            yield return null;
        }

        // Drains at 0.8 units/s until within 0.01 of the start, then resets the switch so it can
        // be used again.
        while (Vector3.Distance(waterTransform.localPosition, startPos) > 0.01f)
        {
            waterTransform.localPosition = Vector3.MoveTowards(waterTransform.localPosition, startPos, 0.8f * Time.deltaTime);
            yield return null;
        }

        if (lastSwitch != null)
        {
            lastSwitch.ResetSwitch();
        }
    }

    private bool HolePlugged()
    {
        // Half extents of 0.3 give a 0.6-unit box at each cube. A spot counts as plugged by any
        // non-trigger collider off the Water layer, and checking stops at the first open spot.
        Vector3 cubeSize = Vector3.one * 0.3f;
        bool blocked = false;

        Collider[] colliders = Physics.OverlapBox(cubeTransform1.position, cubeSize);
        foreach (Collider c in colliders)
        {
            if (c.gameObject.layer != LayerMask.NameToLayer("Water") && !c.isTrigger)
            {
                blocked = true;
            }
        }
        if (!blocked)
        {
            return false;
        }

        blocked = false;
        colliders = Physics.OverlapBox(cubeTransform2.position, cubeSize);
        foreach (Collider c in colliders)
        {
            if (c.gameObject.layer != LayerMask.NameToLayer("Water") && !c.isTrigger)
            {
                blocked = true;
            }
        }

        if (!blocked)
        {
            return false;
        }

        blocked = false;
        colliders = Physics.OverlapBox(cubeTransform3.position, cubeSize);
        foreach (Collider c in colliders)
        {
            if (c.gameObject.layer != LayerMask.NameToLayer("Water") && !c.isTrigger)
            {
                blocked = true;
            }
        }

        if (!blocked)
        {
            return false;
        }

        return true;
    }

    private IEnumerator PipesWaterStop()
    {
        soundParam.setValue(1);
        Vector3 pipes2Scale = pipesTransform2.GetChild(0).localScale;
        Vector3 pipes1StartPosition = pipesTransform.position;

        for (float i = 0f; i <= 1f; )
        {
            pipesTransform.position = Vector3.Lerp(pipes1StartPosition, pipes1StartPosition + Vector3.down * 0.08f, i);
            // The three children are flattened to zero depth while the pipes drop the 0.08 they
            // rose, so pipesTransform2 needs at least three children.
            pipesTransform2.GetChild(0).localScale = Vector3.Lerp(pipes2Scale, new Vector3(pipes2Scale.x, pipes2Scale.y, 0f), i);
            pipesTransform2.GetChild(1).localScale = Vector3.Lerp(pipes2Scale, new Vector3(pipes2Scale.x, pipes2Scale.y, 0f), i);
            pipesTransform2.GetChild(2).localScale = Vector3.Lerp(pipes2Scale, new Vector3(pipes2Scale.x, pipes2Scale.y, 0f), i);
            i += 2 * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        // Afterwards the pipe is hidden by setting its x scale to 0 and the children are restored,
        // ready for the next run.
        pipesTransform2.localScale = new Vector3(0f, 1f, 1f);
        pipesTransform2.GetChild(0).localScale = pipes2Scale;
        pipesTransform2.GetChild(1).localScale = pipes2Scale;
        pipesTransform2.GetChild(2).localScale = pipes2Scale;

        
    }

    /// <summary>
    /// Stops every running coroutine, restores the state saved in Start, then resets the triggering
    /// switch.
    /// </summary>
    public void ResetPuzzle()
    {
        StopAllCoroutines();
        soundParam.setValue(1);
        waterTransform.localPosition = waterStartPosition;
        pipesTransform.position = pipesStartPosition;
        pipesTransform2.localScale = new Vector3(0f, 1f, 1f);
        pipesTransform2.GetChild(0).localScale = pipes2StartScale;
        pipesTransform2.GetChild(1).localScale = pipes2StartScale;
        pipesTransform2.GetChild(2).localScale = pipes2StartScale;
        if (lastSwitch != null)
        {
            lastSwitch.ResetSwitch();
        }
    }

    void OnDestroy()
    {
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundEvent.release();
        }
    }
}
