/*
 * Drives a heat meter for a region. Entry and exit boxes, built in Start relative to this object,
 * switch an in-valley state. While inside, heatFactor rises when Samuel.samuelTran is outside the
 * safe radius of the last water drunk, and faster if the distance to the next water point grew. A
 * smoothed copy of the heat drives camera effects, a UI value and an FMOD parameter. Heat above 1
 * calls Samuel.SamDie and resets. Static methods act through the instance stored in Awake, so
 * water, rain, puzzle and checkpoint events from other scripts can cool or end the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class DeathValley : RememberIsDone
{
    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Desert/Water/Death valley death cue";

    [System.Serializable]
    public struct DeathValeyEnter
    {
        public Vector3 enterPosition;
        public Vector3 dimensions;
    }
    [System.Serializable]
    public struct DeathValeyExit
    {
        public Vector3 exitPosition;
        public Vector3 dimensions;
    }
    [System.Serializable]
    public struct WaterLocation
    {
        public Vector3 waterPosition;
        public int secondsToDeath;
        public float safeZoneRadius;
    }

    public AnimationCurve chromaticAbberationCurve;
    public AnimationCurve depthOfFieldCurve;
    public AnimationCurve fisheyeCurveX;
    public AnimationCurve fisheyeCurveY;

    public WaterLocation[] waterLocations;
    public DeathValeyEnter[] enterLocations;
    public DeathValeyExit[] exitLocations;

    public bool showDesertBounds;

    private VignetteAndChromaticAberration chromaticAberrationScript;
    private DepthOfField depthOfFieldScript;
    private Fisheye fisheyeScript;
    private bool isInValley;

    private int currentWaterLocationIndex;
    private int lastWaterDrinkIndex;

    private float heatFactor;
    private float heatFactorSmooth;

    private float lastDistance;
    private float lastDistanceFactor;

    private Bounds[] deathValeyEnterBounds;
    private Bounds[] deathValeyExitBounds;

    private bool exitValley;

    private bool isDone;

    private FMOD.Studio.EventInstance soundEvent;

    /// <summary>
    /// Assigned in Awake; every static method dereferences it, so none may run before an instance
    /// has awoken.
    /// </summary>
    private static DeathValley deathValley;


    // Use this for initialization
    void Awake()
    {
        deathValley = this;
    }

    // Use this for initialization
    void Start ()
    {
        // Moves the second exit box 100 units up until OnRainFall moves it back. This needs at
        // least two exit locations.
        exitLocations[1].exitPosition += 100*Vector3.up;
        chromaticAberrationScript = CameraFollow.mainCamera.GetComponent<VignetteAndChromaticAberration>();
        depthOfFieldScript = CameraFollow.mainCamera.GetComponent<DepthOfField>();
        fisheyeScript = CameraFollow.mainCamera.GetComponent<Fisheye>();
        deathValeyEnterBounds = new Bounds[enterLocations.Length];
        deathValeyExitBounds = new Bounds[exitLocations.Length];
        for(int i=0; i<enterLocations.Length; i++)
        {
            deathValeyEnterBounds[i] = new Bounds(transform.position + enterLocations[i].enterPosition, enterLocations[i].dimensions);    
        }
        for (int i = 0; i < exitLocations.Length; i++)
        {
            deathValeyExitBounds[i] = new Bounds(transform.position + exitLocations[i].exitPosition, exitLocations[i].dimensions);
        }

        StartCoroutine(CheckNextLocationDistance());
	}

    private void Update()
    {
        if(isInValley)
        {
            if(soundEvent==null)
            {
                soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
                soundEvent.start();
            }
            
            // StartCoroutine runs OnHeatDeath up to its first yield at once. So heatFactor is
            // already 0.2 for the rest of this frame, and the death does not fire again next
            // frame.
            if (heatFactor > 1)
            {
                StartCoroutine(OnHeatDeath());
                Samuel.SamDie(SamuelDeathType.Heat);
                soundEvent.setParameterValue("Death", 1);
            }
            // The smoothed heat moves at most 0.3 per second, so a drop from 1 to 0 takes about
            // 3.3 s to show in the effects.
            heatFactorSmooth = Mathf.MoveTowards(heatFactorSmooth, heatFactor, 0.3f*Time.deltaTime);
            chromaticAberrationScript.chromaticAberration = 2* chromaticAbberationCurve.Evaluate(heatFactorSmooth);
            depthOfFieldScript.focalLength = 5 * depthOfFieldCurve.Evaluate(heatFactorSmooth);
            fisheyeScript.strengthX = 0.5f * fisheyeCurveX.Evaluate(heatFactorSmooth);
            fisheyeScript.strengthY = 0.5f * fisheyeCurveY.Evaluate(heatFactorSmooth);
            InkedUI.SetSamHurtDesert(chromaticAbberationCurve.Evaluate(heatFactorSmooth));
            // Volume stays 0 until the smoothed heat passes 2/3; e.g. 0.8 gives 3*0.8-2 = 0.4, and
            // 1 gives full volume.
            soundEvent.setParameterValue("Volume", Mathf.Clamp(3 * heatFactorSmooth - 2, 0, 1));
            // After an exit, the state is kept until MoveTowards lands exactly on the zeroed heat,
            // so the effects fade out instead of cutting off.
            if(exitValley)
            {
                if(heatFactorSmooth==0)
                {
                    isInValley = false;
                }
            }
            else
            {
                if (heatFactor < 1 && Vector3.Distance(Samuel.samuelTran.position, transform.position + waterLocations[lastWaterDrinkIndex].waterPosition) > waterLocations[lastWaterDrinkIndex].safeZoneRadius)
                {
                    // The rate is 1/secondsToDeath of the target water point, or six times that
                    // while moving away. E.g. 60 gives about 60 s to reach 1 when approaching and
                    // 10 s when retreating.
                    heatFactor += Time.deltaTime * (1 + 5 * lastDistanceFactor) / waterLocations[currentWaterLocationIndex].secondsToDeath;
                }
            }
        }
        // Only exit boxes are tested inside the valley, and only enter boxes outside. Standing in
        // an exit box zeroes heat again every frame.
        if(isInValley)
        {
            foreach(Bounds bound in deathValeyExitBounds)
            {
                if(bound.Contains(Samuel.samuelTran.position))
                {
                    OnDeathValleyExit();
                }
            }
        }
        else
        {
            foreach(Bounds bound in deathValeyEnterBounds)
            {
                if(bound.Contains(Samuel.samuelTran.position))
                {
                    OnDeathValleyEnter();
                }
            }
        }
    }

    public static void OnDeathValleyEnter()
    {
        deathValley.isInValley = true;
        deathValley.exitValley = false;
    }

    public static void OnDeathValleyExit()
    {
        deathValley.exitValley = true;
        deathValley.heatFactor = 0;
    }

    /// <summary>
    /// isDone limits this to one call, undoing Start's 100-unit lift. The Bounds entry is rebuilt
    /// because the array holds its own copies.
    /// </summary>
    public static void OnRainFall()
    {
        if(!deathValley.isDone)
        {
            deathValley.exitLocations[1].exitPosition -= 100 * Vector3.up;
            deathValley.deathValeyExitBounds[1] = new Bounds(deathValley.transform.position + deathValley.exitLocations[1].exitPosition, deathValley.exitLocations[1].dimensions);
        }
        deathValley.isDone = true;
        OnDeathValleyExit();
    }

    /// <summary>
    /// Cools only when heat exceeds both 0.6 and the delta; e.g. 0.7 with delta 0.3 becomes 0.4,
    /// while 0.5 is left unchanged.
    /// </summary>
    public static void OnPuzzleSolved(float heatFactorDelta)
    {
        if(deathValley.heatFactor > heatFactorDelta && deathValley.heatFactor > 0.6f)
        {
            deathValley.heatFactor -= heatFactorDelta;
        }
    }

    /// <summary>
    /// Targets the water point after the nearest one; ties keep the lower index. Drinking at the
    /// last point in the array also triggers the exit.
    /// </summary>
    public static void OnWaterDrink()
    {
        deathValley.heatFactor = 0;
        float minDistance = 9999;
        int minIndex = 0;
        for(int i=0;i< deathValley.waterLocations.Length; i++)
        {
            float currentDistance = Vector3.Distance(deathValley.transform.position + deathValley.waterLocations[i].waterPosition, Samuel.samuelTran.position);
            if (currentDistance < minDistance)
            {
                minDistance = currentDistance;
                minIndex = i;
            }
        }
        if(minIndex+1 != deathValley.waterLocations.Length)
        {
            deathValley.currentWaterLocationIndex = minIndex + 1;
        }
        else
        {
            deathValley.currentWaterLocationIndex = minIndex;
            OnDeathValleyExit();
        }
        deathValley.lastWaterDrinkIndex = minIndex;
    }

    public static void OnInkeduEnd()
    {
        if(deathValley.currentWaterLocationIndex>0)
        {
            deathValley.currentWaterLocationIndex--;
        }
        if(deathValley.lastWaterDrinkIndex>0)
        {
            deathValley.lastWaterDrinkIndex--;
        }
    }

    /// <summary>
    /// Heat restarts at 0.2 immediately. After 3 s the target becomes the water point nearest
    /// Samuel.samuelTran's position at that time, and clearing soundEvent lets Update create a new
    /// event.
    /// </summary>
    IEnumerator OnHeatDeath()
    {
        heatFactor = 0.2f;
        heatFactorSmooth = 0.2f;
        yield return new WaitForSeconds(3);
        float minDistance = 9999;
        int minIndex = 0;
        for (int i = 0; i< waterLocations.Length; i++)
        {
            float currentDistance = Vector3.Distance(transform.position + waterLocations[i].waterPosition, Samuel.samuelTran.position);
            if (currentDistance < minDistance)
            {
                minDistance = currentDistance;
                minIndex = i;
            }
        }
        currentWaterLocationIndex = minIndex;
        soundEvent = null;
    }

    /// <summary>
    /// Each second, lastDistanceFactor becomes 1 only if the distance to the target water grew
    /// since the last sample. The first sample compares against 0, so it counts as moving away.
    /// </summary>
    IEnumerator CheckNextLocationDistance()
    {
        while(true)
        {
            float currentDistance = Vector3.Distance(Samuel.samuelTran.position, transform.position + waterLocations[currentWaterLocationIndex].waterPosition);
            if(currentDistance <= lastDistance)
            {
                lastDistanceFactor = 0;
            }
            else
            {
                lastDistanceFactor = 1;
            }
            lastDistance = currentDistance;
            yield return new WaitForSeconds(1);
        }
    }

    public static void SetHeatFactorSmooth(float newHeatFactorSmooth)
    {
        deathValley.heatFactorSmooth = newHeatFactorSmooth;
    }

    public override bool IsDone()
    {
        return isDone;
    }

    /// <summary>
    /// An unfinished checkpoint restarts at heat 0.3; the flags and water indices are not touched
    /// here.
    /// </summary>
    public override void OnCheckpointLoad(bool newIsDone)
    {
        isDone = newIsDone;
        if(!newIsDone)
        {
            deathValley.heatFactor = 0.3f;
        }
    }

    private void OnDestroy()
    {
        if(soundEvent!=null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }
}
