/*
 * Ties the swamp water height to how far a slider has been pushed and adds rain layers as it goes.
 * It ends with a drain sequence once three caught croc cages sit on the elevator. Update keeps the
 * boat, slider platform and logs riding on the water every frame, while slider tracking runs only
 * while rain1 is active and the puzzle isn't done. CheckCages runs only with the slider near its
 * start. Success sets isDone and starts Unplug, which works the plug machinery and drains the
 * water.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwampFinalPuzzle : MonoBehaviour
{
    public Transform slider;
    public Vector3 sliderStartOffset;
    public Vector3 sliderEndOffset;

    public GameObject rain1;
    public GameObject rain2;
    public GameObject rain3;

    public Transform water;

    public Transform elevatorPlatform;
    public Transform sliderPlatform;
    public Transform swampBoat;
    public Transform logs;
    public Vector3 elevatorTriggerOffset;
    public Vector3 elevatorTriggerDimensions;

    public Transform plug;
    public Transform plugElevator;

    public GameObject extraChainOn;
    public GameObject extraChainOff;
    public GameObject walls;

    public FMODUnity.StudioEventEmitter rainEvent;

    Vector3 startWaterPos;
    bool isDone;
    FMOD.Studio.EventInstance soundEvent;
    FMOD.Studio.ParameterInstance soundParam;

    /// <summary>
    /// Floating objects follow the water only above this height, so once the drain pulls the water
    /// below it they stay where they last were.
    /// </summary>
    public float minWaterPositionY = 34;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Swamp/Water/Water idle ambient";

    void Start()
    {
        startWaterPos = water.position;
        walls.SetActive(false);
    }

    void Update()
    {
        if (water.position.y > minWaterPositionY)
        {
            Vector3 pos = swampBoat.position;
            pos.y = water.position.y + 0.2f;

            swampBoat.position = pos;

            pos = sliderPlatform.position;
            pos.y = water.position.y;

            sliderPlatform.position = pos;

            pos = logs.position;
            pos.y = water.position.y + 0.3f;

            logs.position = pos;
        }

        // Nothing below runs while rain1 is inactive or after success; Unplug turns rain1 off as
        // well.
        if (!rain1.activeSelf || isDone)
            return;

        Vector2 posStart = new Vector2(transform.position.x + sliderStartOffset.x, transform.position.z + sliderStartOffset.z);
        Vector2 posEnd = new Vector2(transform.position.x + sliderEndOffset.x, transform.position.z + sliderEndOffset.z);
        Vector2 posSlider = new Vector2(slider.position.x, slider.position.z);

        // Progress is the slider's straight XZ distance from the start point over the start-to-end
        // distance; it is not a projection onto the track, so it can pass 1 if the slider goes
        // beyond the end.
        float totalDistance = Vector2.Distance(posStart, posEnd);
        float distance = Vector2.Distance(posStart, posSlider);

        if (distance / totalDistance > 0.66f)
        {
            rain2.SetActive(true);
            rain3.SetActive(true);
        }
        else if (distance / totalDistance > 0.33f)
        {
            rain2.SetActive(true);
            rain3.SetActive(false);
        }
        else
        {
            rain2.SetActive(false);
            rain3.SetActive(false);
        }

        // Maps progress 0..1 to a water offset of -3..+3 around the starting height; 0.5 gives 0
        // and 0.1 gives -2.4. MoveTowards caps the change at one unit per second, so the water
        // trails the slider.
        float startY = 6 * (distance / totalDistance) - 3;
        water.position = Vector3.MoveTowards(water.position, startWaterPos + startY * Vector3.up, Time.deltaTime);

        if (distance / totalDistance < 0.1f)
        {
            CheckCages();
        }

    }

    void CheckCages()
    {
        Collider[] colliders = Physics.OverlapBox(elevatorPlatform.position + elevatorTriggerOffset,
                                                  elevatorTriggerDimensions * 0.5f);

        // A set, so a cage made of several colliders on one rigidbody counts once toward the three
        // needed.
        HashSet<Rigidbody> rigidbodies = new HashSet<Rigidbody>();

        foreach (Collider col in colliders)
        {
            if (col.attachedRigidbody != null && col.attachedRigidbody.GetComponent<CrocCage>() != null
                && col.attachedRigidbody.GetComponent<CrocCage>().IsCrocCaught())
            {
                rigidbodies.Add(col.attachedRigidbody);
            }
        }
        if (rigidbodies.Count >= 3)
        {
            isDone = true;
            StartCoroutine(Unplug());
        }
    }

    IEnumerator Unplug()
    {
        walls.SetActive(true);

        InkedUtils.DissolveImmediate(walls, 1);
        StartCoroutine(InkedUtils.Dissolve(walls, 0, 1));

        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, Samuel.samuelTran, Samuel.samuelRigid);

        soundEvent.getParameter("Drain", out soundParam);
        soundParam.setValue(1);

        soundEvent.start();

        rain1.SetActive(false);
        rain2.SetActive(false);
        rain3.SetActive(false);

        swampBoat.GetComponent<SwampBoatBase>().canUseBoat = false;

        CameraFollow.cameraFollow.SetCameraSize(17);
        CameraFollow.SetTargetOffset(new Vector3(0, 0, 10));

        yield return new WaitForSeconds(2);

        // Factor rises at 2 per second, so this phase lasts about half a second: the elevator
        // drops about 1 unit, the plug rises about 2 and its elevator drops about 2.
        for (float factor = 0; factor < 1; factor += 2 * Time.deltaTime)
        {
            elevatorPlatform.Translate(2 * Vector3.down * Time.deltaTime);
            plug.Translate(4 * Vector3.up * Time.deltaTime);
            plugElevator.Translate(4 * Vector3.down * Time.deltaTime);
            yield return null;
        }

        extraChainOn.SetActive(true);
        extraChainOff.SetActive(false);

        // About one second: the elevator drops roughly 2 more units while plug and plug elevator
        // move about 1 each, in opposite directions.
        for (float factor = 0; factor < 1; factor += Time.deltaTime)
        {
            elevatorPlatform.Translate(2 * Vector3.down * Time.deltaTime);
            plug.Translate(1 * Vector3.up * Time.deltaTime);
            plugElevator.Translate(1 * Vector3.down * Time.deltaTime);
            yield return null;
        }

        Vector3 startPos = water.position;
        // Lerps the water from wherever it is to 8 units below its starting height over about 6.7
        // seconds (1 / 0.15).
        for (float factor = 0; factor < 1; factor += 0.15f * Time.deltaTime)
        {
            water.position = Vector3.Lerp(startPos, startWaterPos + Vector3.down * 8, factor);
            yield return null;
        }

        rainEvent.SetParameter("End", 5);
        yield return new WaitForSeconds(2);

        CameraFollow.SetTargetOffset(Vector3.zero);
    }

    public bool IsDone()
    {
        return isDone;
    }
}
