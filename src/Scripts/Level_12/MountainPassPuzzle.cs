/*
 * Runs a freezing zone. When the player's position enters any enter box, a freeze factor climbs
 * toward 1, and a smoothed copy of it drives the chromatic aberration, depth of field, fisheye and
 * hurt overlay through the curves. The climb rate comes from the targeted safe location's
 * secondsToDeath and doubles while the player has moved away from that location over the last
 * second. The climb pauses while the player stands in any safe box, and a value above 1 kills the
 * player by freezing. On entry, four coroutines track the distance, fires in safe boxes, drawn
 * fires outside them and the end box; exiting stops them and zeroes the factor, and the zone is
 * only left once the smoothed value has eased back to zero.
 */
using System.Collections;
using UnityEngine;


public class MountainPassPuzzle : MonoBehaviour
{
    [System.Serializable]
    public struct MountainPassEnter
    {
        public Vector3 enterPosition;
        public Vector3 dimensions;
    }

    [System.Serializable]
    public struct MountainPassExit
    {
        public Vector3 exitPosition;
        public Vector3 dimensions;
    }

    [System.Serializable]
    public struct SafeLocation
    {
        public Vector3 safePosition;
        public Vector3 safeDimensions;
        public int secondsToDeath;
    }

    public AnimationCurve chromaticAbberationCurve;
    public AnimationCurve depthOfFieldCurve;
    public AnimationCurve fisheyeCurveX;
    public AnimationCurve fisheyeCurveY;

    public SafeLocation[] safeLocations;
    public MountainPassEnter[] enterLocations;
    public MountainPassExit[] exitLocations;
    public bool showMountainBounds;

    public Vector3 endTriggerPosition;
    public Vector3 endTriggerDimensions;
    public CheckPoint endCheckpoint;
    public FrostlandPassCutscene cutscene;

    public WindSnow windSnow;

    UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration chromaticAberrationScript;
    UnityStandardAssets.ImageEffects.DepthOfField depthOfFieldScript;
    UnityStandardAssets.ImageEffects.Fisheye fisheyeScript;

    bool isInMountain;
    int currentFireLocationIndex;

    float freezeFactor;
    float freezeFactorSmooth;

    float lastDistance;
    float lastDistanceFactor;

    Bounds[] mountainPassEnterBounds;
    Bounds[] mountainPassExitBounds;

    bool exitMountain;
    bool isSafe;

    void Start()
    {
        // All three effect components are looked up on the main camera once and then written every
        // frame while in the zone.
        chromaticAberrationScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
        depthOfFieldScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
        fisheyeScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.Fisheye>();

        mountainPassEnterBounds = new Bounds[enterLocations.Length];
        mountainPassExitBounds = new Bounds[exitLocations.Length];
        for (int i = 0; i < enterLocations.Length; i++)
        {
            // Bounds takes a center and a full size; the offsets are relative to this object's
            // position at Start.
            mountainPassEnterBounds[i] = new Bounds(transform.position + enterLocations[i].enterPosition, enterLocations[i].dimensions);
        }
        for (int i = 0; i < exitLocations.Length; i++)
        {
            mountainPassExitBounds[i] = new Bounds(transform.position + exitLocations[i].exitPosition, exitLocations[i].dimensions);
        }
    }

    void Update()
    {
        if (isInMountain)
        {
            // OnFireHeat zeroes the factor before the death call, so the death doesn't fire again
            // on the next frame.
            if (freezeFactor > 1f)
            {
                OnFireHeat();
                Samuel.SamDie(SamuelDeathType.Freeze);
            }

            // The smoothed value moves at most 0.3 per second, so a change from 0 to 1 shows on
            // screen over at least about 3.3 seconds.
            freezeFactorSmooth = Mathf.MoveTowards(freezeFactorSmooth, freezeFactor, 0.3f * Time.deltaTime);

            chromaticAberrationScript.chromaticAberration = 2f * chromaticAbberationCurve.Evaluate(freezeFactorSmooth);
            depthOfFieldScript.focalLength = 6f * depthOfFieldCurve.Evaluate(freezeFactorSmooth);
            fisheyeScript.strengthX = 0.2f * fisheyeCurveX.Evaluate(freezeFactorSmooth);
            fisheyeScript.strengthY = 0.2f * fisheyeCurveY.Evaluate(freezeFactorSmooth);

            InkedUI.SetSamHurtFrostland(chromaticAbberationCurve.Evaluate(freezeFactorSmooth));

            // After an exit, isInMountain stays true until the effects have eased back to zero, so
            // they fade out instead of snapping off.
            if (exitMountain)
            {
                if (freezeFactorSmooth == 0f)
                {
                    isInMountain = false;
                }
            }
            else
            {
                if (freezeFactor < 1f && !isSafe)
                {
                    // Example: with secondsToDeath 20 and lastDistanceFactor 0, the factor gains
                    // 1/20 per second and reaches 1 in 20 seconds; moving away doubles this to 10
                    // seconds.
                    freezeFactor += Time.deltaTime * (1f + lastDistanceFactor) / safeLocations[currentFireLocationIndex].secondsToDeath;
                }
            }


        }

        // Inside the zone only the exit boxes are tested, and outside it only the enter boxes, so
        // entering and exiting can't both fire in one frame.
        if (isInMountain)
        {
            foreach (Bounds b in mountainPassExitBounds)
            {
                if (b.Contains(Samuel.samuelTran.position))
                {
                    OnDeathValleyExit();
                }
            }
        }
        else
        {
            foreach (Bounds b in mountainPassEnterBounds)
            {
                if (b.Contains(Samuel.samuelTran.position))
                {
                    OnDeathValleyEnter();
                }
            }
        }
    }

    public void OnDeathValleyEnter()
    {
        // Entry always targets the first safe location, whatever the player's position.
        currentFireLocationIndex = 0;

        isInMountain = true;
        exitMountain = false;

        // Stopping first keeps a repeated entry from running duplicate watcher coroutines.
        StopAllCoroutines();
        StartCoroutine(CheckNextLocationDistance());
        StartCoroutine(CheckForNearbyFires());
        StartCoroutine(CheckDrawnFire());
        StartCoroutine(CheckEnd());

        // Stronger, denser and smaller snow inside the zone; OnDeathValleyExit sets the calmer
        // values again.
        windSnow.directionStrengthParam = 0.4f;
        windSnow.emissionRateParam = 20f;
        windSnow.GetComponent<ParticleSystem>().startSize = 0.3f;
        windSnow.UpdateMouintainPassSnow();
    }

    public void OnDeathValleyExit()
    {
        // This also stops CheckEnd and the other watchers; freezeFactor drops to 0 at once while
        // the smoothed value eases down in Update.
        StopAllCoroutines();
        exitMountain = true;
        freezeFactor = 0f;

        windSnow.directionStrengthParam = 0.05f;
        windSnow.emissionRateParam = 10f;
        windSnow.GetComponent<ParticleSystem>().startSize = 0.4f;
        windSnow.UpdateMouintainPassSnow();
    }

    /// <summary>
    /// Finds the safe location nearest the player and targets the next one in the array. Example:
    /// with three locations and the nearest at index 1, the target becomes 2; if the nearest is
    /// index 2, the last one, the zone is exited instead.
    /// </summary>
    public void OnFireHeat()
    {
        freezeFactor = 0f;

        // 9999 works as an upper limit; if every location is farther than that, index 0 is kept.
        float minDistance = 9999f;
        int minSafeLocationIndex = 0;

        for (int i = 0; i < safeLocations.Length; i++)
        {
            float distance = Vector3.Distance(transform.position + safeLocations[i].safePosition, Samuel.samuelTran.position);
            if (distance < minDistance)
            {
                minDistance = distance;
                minSafeLocationIndex = i;
            }
        }

        if (minSafeLocationIndex + 1 != safeLocations.Length)
        {
            currentFireLocationIndex = minSafeLocationIndex + 1;
        }
        else
        {
            OnDeathValleyExit();
        }
    }

    IEnumerator CheckNextLocationDistance()
    {
        while (true)
        {
            // Sampled once a second: lastDistanceFactor becomes 1 only if the player is farther
            // from the targeted location than at the previous sample.
            float currentDistance = Vector3.Distance(Samuel.samuelTran.position, transform.position + safeLocations[currentFireLocationIndex].safePosition);

            if (currentDistance <= lastDistance)
            {
                lastDistanceFactor = 0f;
            }
            else
            {
                lastDistanceFactor = 1f;
            }

            lastDistance = currentDistance;

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator CheckForNearbyFires()
    {
        while (true)
        {
            // isSafe is worked out again each second, so the freeze climb in Update pauses or
            // resumes up to a second after the player crosses a safe box's edge.
            isSafe = false;
            Bounds safeBounds = new Bounds();
            foreach (SafeLocation sl in safeLocations)
            {
                // safeBounds keeps the box the player was found in, so below, a fire only counts
                // if it is inside that same box.
                safeBounds = new Bounds(transform.position + sl.safePosition, sl.safeDimensions);
            
                if (safeBounds.Contains(Samuel.samuelTran.position))
                {
                    isSafe = true;
                    break;
                }
            }

            if (isSafe)
            {
                // OverlapBox takes half extents, so this searches a cube 4 units across around the
                // player.
                Collider[] colliders = Physics.OverlapBox(Samuel.samuelTran.position, 2f * Vector3.one);
                foreach (Collider col in colliders)
                {
                    // Any collider carrying FireBurning or Fire counts, and OnFireHeat may run
                    // once for each matching collider in the same pass.
                    if (col.gameObject.GetComponents<FireBurning>().Length > 0 || col.gameObject.GetComponents<Fire>().Length > 0)
                    {
                        if (safeBounds.Contains(col.transform.position))
                        {
                            OnFireHeat();
                        }
                    }
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator CheckDrawnFire()
    {
        while (true)
        {
            foreach (DrawnObject drawnObject in DrawnObjects.drawnObjects.GetComponentsInChildren<DrawnObject>())
            {
                // Drawn fires outside every safe box are shrunk by 0.5 per second for about a
                // second and then deleted.
                if (drawnObject.drawnObjectType == Sketch.SketchType.Fire)
                {
                    bool isFireInSafeLocation = false;
                    foreach (SafeLocation sl in safeLocations)
                    {
                        Bounds safeBounds = new Bounds(transform.position + sl.safePosition, sl.safeDimensions);
                        if (safeBounds.Contains(drawnObject.transform.position))
                        {
                            isFireInSafeLocation = true;
                            break;
                        }
                    }

                    if (!isFireInSafeLocation)
                    {
                        // The shrink runs inside this coroutine, so several such fires are handled
                        // one after another, about a second each.
                        for (float t = 0f; t < 1f; t += Time.deltaTime)
                        {
                            // Unity's == treats a destroyed object as null, so a fire removed
                            // during the shrink ends the loop without an error.
                            if (drawnObject == null)
                            {
                                break;
                            }
                            drawnObject.transform.localScale -= 0.5f * Vector3.one * Time.deltaTime;
                            yield return null;
                        }

                        if (drawnObject != null)
                        {
                            drawnObject.DeleteObject();
                        }
                    }
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator CheckEnd()
    {
        while (true)
        {
            Bounds bounds = new Bounds(transform.position + endTriggerPosition, endTriggerDimensions);
            // At the end box the zone is exited, the respawn point is set to the end checkpoint's
            // position plus its offset, the game is saved and the cutscene starts, and the loop
            // ends.
            if (bounds.Contains(Samuel.samuelTran.position))
            {
                OnDeathValleyExit();
                CheckPoint.lastCheckpoint = endCheckpoint;
                Samuel.SetRespawnPosition(endCheckpoint.transform.position + endCheckpoint.respawnPosition);

                InkedSaveLoad.SaveLocal();

                cutscene.StartCutscene();
                break;
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }
}
