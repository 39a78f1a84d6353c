/*
 * Runs the well sequence for Samuel, in three stages kept apart by two flags. Coming within
 * wellRadius of this object sets isInkeduActive and plays the entrance: a blink, a fall to
 * inAirTransform and a curved descent to finalTransform. Standing near the chair and pressing
 * interact sets isWatching and plays the long TV scene, which ends at exitTransform behind a
 * growing and fading white circle. InkeduEnd then clears both flags and resets the circle, TV and
 * props, so either stage can fire again. Every frame, Update also pauses or resumes the TV movie
 * to match the pause menu.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class DesertInkedu : MonoBehaviour
{
    [Header("Entrance")]
    public float wellRadius;
    public Transform inAirTransform;
    public Transform finalTransform;
    public ParticleSystem fallParticles;
    public StudioEventEmitter ambientEmitter;
    public SnapOnWheel snapOnWheel;

    [Header("Indoor")]
    public Transform chairTransform;
    public float chairRadius;
    public Renderer tvRenderer;

    [Header("Exit")]
    public Transform exitTransform;
    public Transform whiteCircle;
    public NavigationArea navigationArea;
    [EventRef]
    public string fallClip = "event:/Inked/General/Sam/Fall";
    public StudioEventEmitter eventEmitter;

    [Header("Animation")]
    public Animator animatorCutscene;
    public Transform dummySamuelMainTransform;
    /// <summary>
    /// Total length of the watch scene, counted from Samuel's idle call to the end of the hold; the
    /// waits in InkeduWatch are subtracted from it.
    /// </summary>
    public float animationDuration = 78f;
    public GameObject[] dummyObjects;

    private Bounds triggerBounds;
    private bool isInkeduActive;
    private GameObject interactIconGO;
    private InteractIcon interactIcon;
    private bool isWatching;
    /// <summary>
    /// Saved at Start so that InkeduEnd can undo the shift the exit applies to the circle.
    /// </summary>
    private Vector3 whiteCircleStartPos;

    private void Start()
    {
        fallParticles.Stop();
        // The interact icon floats one unit above the chair and is tied to it through parentTran.
        interactIconGO = (GameObject)Instantiate(
            InkedPrefabs.inkedPrefabs.interactIconPrefab, 
            chairTransform.position + new Vector3(0f, 1f, 0f), 
            InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        interactIcon.parentTran = chairTransform;
        whiteCircleStartPos = whiteCircle.position;
        foreach (GameObject dummyObject in dummyObjects)
        {
            dummyObject.SetActive(false);
        }
        tvRenderer.enabled = false;
    }

    private void Update()
    {
        // isInkeduActive stays set until InkeduEnd, so the well cannot fire again during the fall
        // or the watch scene.
        if (Samuel.isAlive && !isInkeduActive)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < wellRadius)
            {
                isInkeduActive = true;
                StartCoroutine(InkeduEntrance());
            }
        }

        if (!isWatching && Vector3.Distance(Samuel.samuelTran.position, chairTransform.position) < chairRadius)
        {
            // The icon shows whenever Samuel is in range. Interaction works only if nothing is
            // picked, nothing is snapped and Samuel is grounded; otherwise the second EnableIcon
            // argument is false.
            if (!Pickable.anyObjectPicked &&  !SnapOnBase.AnyObjectSnapped() && Samuel.samuelController.IsGrounded())
            {
                interactIcon.EnableIcon(true, true);
                if (InkedInput.InteractButtonDown())
                {
                    isWatching = true;
                    // Marks the interact press as used this frame once the watch starts.
                    InkedInput.interactedThisFrame = true;
                    StartCoroutine(InkeduWatch());
                }
            }
            else
            {
                interactIcon.EnableIcon(true, false);
            }
        }
        else
        {
            interactIcon.EnableIcon(false, true);
        }

        // Both branches need the TV renderer on. The movie pauses while the menu is paused and
        // plays again when it is not, so it stays in step with the menu.
        if (InkedUIMenu.IsPaused() && tvRenderer.enabled && ((MovieTexture)tvRenderer.material.mainTexture).isPlaying)
        {
            ((MovieTexture)tvRenderer.material.mainTexture).Pause();
        }
        else if (!InkedUIMenu.IsPaused() && tvRenderer.enabled && !((MovieTexture)tvRenderer.material.mainTexture).isPlaying)
        {
            ((MovieTexture)tvRenderer.material.mainTexture).Play();
        }
    }

    private IEnumerator InkeduEntrance()
    {
        // The entrance switches off control, drawing and checkpoint restarts. Only control and
        // drawing come back at its end; restarts stay off until InkeduWatch finishes.
        ambientEmitter.SetParameter("End", 5f);
        RuntimeManager.PlayOneShot(fallClip, Samuel.samuelTran.position);
        DeathValley.OnWaterDrink();
        Samuel.ReleaseObjects();
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        Samuel.samuel.GetComponent<BehindTheWallEffect>().effectEnabled = false;
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        yield return new WaitForSeconds(1f);
        // A one-second total blink. The teleport below happens while the eyes reopen.
        EyeBlink.CloseEyes(0.5f);
        yield return new WaitForSeconds(0.5f);
        EyeBlink.OpenEyes(0.5f);
        // Very high drag holds the rigidbody almost still, so the scripted fall and descent, not
        // physics, decide where Samuel is.
        Samuel.samuelRigid.drag = 1000f;
        Samuel.samuelTran.position = inAirTransform.position;
        Samuel.ToggleFallingDown(true);
        Samuel.samuel.GetComponent<BehindTheWallEffect>().effectEnabled = true;
        fallParticles.Play();
        CameraFollow.SetTargetOffset(4f * Vector3.down);
        DeathValley.OnDeathValleyExit();
        DeathValley.SetHeatFactorSmooth(0f);

        yield return new WaitForSeconds(6f);

        fallParticles.Stop();
        Samuel.ToggleFallingDown(false);

        // The faster camera follow is kept only for the descent and the old value is put back
        // afterwards.
        float oldParam = CameraFollow.cameraFollow.followSpeedParam;
        CameraFollow.cameraFollow.followSpeedParam = 10f;
        float smoothParam = 0f;
        float i = 0f;
        // Three-second descent (i grows by deltaTime / 3). The curve shapes the blend, so at i =
        // 0.5 Samuel sits wherever the curve's value at 0.5 places him between the two marks.
        while (i < 1f)
        {
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
            Samuel.samuelTran.position = Vector3.Lerp(inAirTransform.position, finalTransform.position, smoothParam);
            
            yield return null;
            i += Time.deltaTime / 3f;
        }
        CameraFollow.cameraFollow.followSpeedParam = oldParam;
        CameraFollow.SetTargetOffset(Vector3.zero);
        // Normal drag comes back with a small downward push, so physics takes over from the
        // scripted descent.
        Samuel.samuelRigid.drag = 0.1f;
        Samuel.samuelRigid.velocity = 2f * Vector3.down;
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        InkedUI.ToggleCutsceneFade(false);
    }

    private IEnumerator InkeduWatch()
    {
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        InkedUI.ToggleCutsceneFade(true);

        // Walks Samuel through the navigation area's positions one at a time until it reports he
        // has arrived.
        while (!navigationArea.IsAtPosition())
        {
            yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(navigationArea.NextPosition(), 1f, false));
        }
        
        CameraFollow.cameraFollow.SetCameraSize(8f);

        Vector3 finalSamPos = dummySamuelMainTransform.position;
        finalSamPos.y = Samuel.samuelTran.position.y;

        float i = 0f;
        // Half-second settle at one unit per second and 360 degrees per second toward the dummy
        // mark, at the height Samuel has after the walk.
        while (i < 0.5f)
        {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation,
                dummySamuelMainTransform.rotation, 360f * Time.deltaTime);

            yield return null;
            i += Time.deltaTime;
        }

        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(false);
        foreach (GameObject dummyObject in dummyObjects)
        {
            dummyObject.SetActive(true);
        }
        animatorCutscene.SetTrigger("Inkedu");

        yield return new WaitForSeconds(4.5f);
        
        // Stop then Play starts the movie from the beginning each time the TV is switched on.
        tvRenderer.enabled = true;
        ((MovieTexture)tvRenderer.material.mainTexture).Stop();
        ((MovieTexture)tvRenderer.material.mainTexture).Play();

        yield return new WaitForSeconds(2f);
        
        eventEmitter.Play();

        // With the default 78, this waits 71 seconds. Adding the 0.5, 4.5 and 2 seconds already
        // waited gives 78 seconds from the idle call to here.
        yield return new WaitForSeconds(animationDuration - 0.5f - 4f - 2f - 0.5f);
        
        InkedUI.ToggleCutsceneFade(false);

        Vector3 startScale = Vector3.zero;
        Vector3 endScale = 25f * Vector3.one;
        i = 0f;
        // The circle grows from nothing to 25 units in about a third of a second, then is set to
        // full size because the loop stops before i reaches 1.
        while (i < 1f)
        {
            whiteCircle.transform.localScale = Vector3.Lerp(startScale, endScale, i);
                    
            yield return null;
            i += 3f * Time.deltaTime;
        }
        whiteCircle.transform.localScale = Vector3.Lerp(startScale, endScale, 1f);
        
        yield return new WaitForSeconds(2f);
        
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_INKEDU);

        // Shifts the circle by Samuel's teleport offset so it stays centred on him relative to his
        // new position.
        whiteCircle.position += exitTransform.position - Samuel.samuelTran.position;
        
        Samuel.SetSamuelVisible(true);

        Samuel.samuelTran.position = exitTransform.position;
        // The camera is snapped to the exit and not panned there, then follows Samuel again at the
        // default size.
        CameraFollow.cameraFollow.transform.position = exitTransform.position;
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
        
        Renderer whiteCircleR = whiteCircle.GetComponent<Renderer>();
        Color startColor = Color.white;
        Color endColor = Color.white;
        endColor.a = 0f;
        i = 0f;
        // The circle fades from opaque white to transparent over about two seconds (i grows by 0.5
        // * deltaTime).
        while (i < 1f)
        {
            whiteCircleR.material.color = Color.Lerp(startColor, endColor, i);
                    
            yield return null;
            i += 0.5f * Time.deltaTime;
        }

        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        InkedUI.SetCanRestartCheckpoint(true);
        DeathValley.OnDeathValleyEnter();
        DeathValley.OnWaterDrink();
        // OnInkeduEnd is called only if the wheel is free or the well angle is at most 150.
        if (snapOnWheel.wheelPhase == SnapOnWheel.WheelPhase.Free || snapOnWheel.WellAngle() <= 150f)
        {
            DeathValley.OnInkeduEnd();
        }
        InkeduEnd();
    }

    /// <summary>
    /// Resets both trigger flags and every visual change from the watch scene, and sets the ambient
    /// End parameter back from 5 to 1.
    /// </summary>
    private void InkeduEnd()
    {
        isWatching = false;
        isInkeduActive = false;
        whiteCircle.position = whiteCircleStartPos;
        whiteCircle.localScale = Vector3.zero;
        whiteCircle.GetComponent<Renderer>().material.color = Color.white;
        tvRenderer.enabled = false;
        ambientEmitter.SetParameter("End", 1f);
        foreach (GameObject dummyObject in dummyObjects)
        {
            dummyObject.SetActive(false);
        }
    }
}
