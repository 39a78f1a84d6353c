/*
 * Shows or hides a bridge depending on how many GlowstoneLocks hold a glowstone of glowType. Start
 * registers with every lock in glowstoneLocks, and numberOfLocked counts the matching OnLock and
 * OnUnlock calls. Reaching the lock count turns the bridge on, and any count below it turns the
 * bridge off. A toggle flips move bounds on chosen glowstones, sets the FMOD "End" parameter,
 * swaps light between the bridge's child lights and the separate glowbridgeCrystals, and dissolves
 * the bridge in or out while switching its collider. Light ranges are cached in Start so they can
 * be restored later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlowstoneLockableBridge : MonoBehaviour, IGlowstoneLockable
{
    public bool isOn;
    public GlowstoneLock[] glowstoneLocks;
    public SnapOnGlowstone.GlowstoneType glowType;

    /// <summary>
    /// Parallel to bridgingGlowstonesBoundsIndex: entry i there picks which element of
    /// bridgingGlowstones[i].moveBounds this bridge switches, so both arrays need the same length.
    /// </summary>
    public SnapOnGlowstone[] bridgingGlowstones;
    public int[] bridgingGlowstonesBoundsIndex;

    public UndergroundLight[] glowbridgeCrystals;

    private UndergroundLight[] myLights;
    private float[] startLightRange;
    private float[] startGlowbridgeCrystalsRange;

    /// <summary>
    /// Number of locks currently holding a glowstone of glowType, compared against
    /// glowstoneLocks.Length.
    /// </summary>
    private int numberOfLocked;

    private Collider bridgeCollider;

    // SOUND
    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Underworld/Glowbridge/Glowbridge";
    private FMOD.Studio.EventInstance soundEvent;
    private FMOD.Studio.ParameterInstance soundParam;

    void Start()
    {
        // sound
        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        // "End" is set to 1 while the bridge is off and to 0 while it is on, both here and in
        // ToggleLight.
        soundEvent.getParameter("End", out soundParam);
        soundEvent.start();
        if (!isOn)
            soundParam.setValue(1);

        // Ranges are cached before anything below zeroes them, because ToggleLight restores from
        // these arrays.
        myLights = GetComponentsInChildren<UndergroundLight>();
        startLightRange = new float[myLights.Length];
        for (int i = 0; i < myLights.Length; i++)
        {
            startLightRange[i] = myLights[i].lightRange;
        }

        startGlowbridgeCrystalsRange = new float[glowbridgeCrystals.Length];
        for (int i = 0; i < glowbridgeCrystals.Length; i++)
        {
            startGlowbridgeCrystalsRange[i] = glowbridgeCrystals[i].lightRange;
        }

        bridgeCollider = GetComponentInChildren<Collider>();
        // An initially off bridge has dark child lights, is fully dissolved and has no collider.
        // An on bridge darkens the crystals instead, so only one of the two light sets starts lit.
        if (!isOn)
        {
            for (int i = 0; i < myLights.Length; i++)
            {
                myLights[i].lightRange = 0;
            }

            InkedUtils.DissolveImmediate(gameObject, 1.0f);
            bridgeCollider.enabled = false;
        }
        else
        {
            for (int i = 0; i < glowbridgeCrystals.Length; i++)
            {
                glowbridgeCrystals[i].lightRange = 0;
            }
        }

        foreach (GlowstoneLock g in glowstoneLocks)
        {
            g.RegisterLockable(this);
        }
    }

    public void OnLock(SnapOnGlowstone.GlowstoneType type)
    {
        if (type != glowType)
            return;

        numberOfLocked++;
        // Equality fires the on toggle once, when the count crosses the total; e.g. with 3 locks,
        // the third matching lock turns the bridge on.
        if (numberOfLocked == glowstoneLocks.Length)
        {
            StartCoroutine(ToggleLight(true));
        }
    }

    public void OnUnlock(SnapOnGlowstone.GlowstoneType type)
    {
        if (type != glowType)
            return;

        numberOfLocked--;
        // Fires on every matching unlock below the total, so with 3 locks, dropping from 3 to 2 to
        // 1 runs the off toggle twice.
        if (numberOfLocked < glowstoneLocks.Length)
        {
            StartCoroutine(ToggleLight(false));
        }
    }

    IEnumerator ToggleLight(bool turnOn)
    {
        for (int i = 0; i < bridgingGlowstones.Length; i++)
        {
            // Sets that bound active or inactive. A glowstone whose CurrentGlowstoneBoundsIndex
            // equals that bound is sent back with ResetToStartPosition.
            bridgingGlowstones[i].moveBounds[bridgingGlowstonesBoundsIndex[i]].isActive = turnOn;
            if (bridgingGlowstones[i].CurrentGlowstoneBoundsIndex() == bridgingGlowstonesBoundsIndex[i])
            {
                bridgingGlowstones[i].ResetToStartPosition();
            }
        }

        if (turnOn)
        {
            soundParam.setValue(0);
        }
        else
        {
            soundParam.setValue(1);
        }

        // The sound parameter changes at once, while the lights and the dissolve follow after one
        // second.
        yield return new WaitForSeconds(1.0f);


        if (turnOn)
        {
            for (int i = 0; i < myLights.Length; i++)
            {
                myLights[i].lightRange = startLightRange[i];
            }

            for (int i = 0; i < glowbridgeCrystals.Length; i++)
            {
                glowbridgeCrystals[i].lightRange = 0;
            }
        }
        else
        {
            for (int i = 0; i < myLights.Length; i++)
            {
                myLights[i].lightRange = 0;
            }

            for (int i = 0; i < glowbridgeCrystals.Length; i++)
            {
                glowbridgeCrystals[i].lightRange = startGlowbridgeCrystalsRange[i];
            }
        }

        float endLevel = 1.0f;
        if (turnOn)
        {
            endLevel = 0.0f;
            // The collider is enabled before dissolving in but disabled only after dissolving out
            // finishes, so it is present whenever the bridge is partly visible.
            bridgeCollider.enabled = true;
        }
        yield return StartCoroutine(InkedUtils.Dissolve(gameObject, endLevel, 1.0f));

        if (!turnOn)
            bridgeCollider.enabled = false;
    }

    void OnDestroy()
    {
        // Stops and releases the FMOD instance created in Start.
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }
}
