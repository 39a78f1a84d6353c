/*
 * Plays a surfing cutscene when Samuel stands in a box by the board and presses interact, then
 * carries him on the board until he reaches an end box. Update watches the start box and shows the
 * icon. StartSurfing runs the whole sequence: it locks input, swaps Samuel and the board for
 * animated dummy objects, and places Samuel at the dummy's final pose. It then slides the board
 * along surfDirection and finally hands control back. OnCheckpointLoad undoes a run that a loaded
 * checkpoint marks as not done, and each use records a per-board flag toward an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Surfboard : RememberIsDone
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Transform dummySamuelMainTransform;
    public Transform dummySurfboardTransform;
    public GameObject[] dummyObjects;
    public float animationDuration;
    public GameObject surfBoard;
    public Vector3 surfDirection;
    public Vector3 endTriggerPosition;
    public Vector3 endTriggerDimensions;
    public bool isRampRight;
    public int achievementIndex;

    [EventRef]
    public string soundClip = "event:/Inked/Act 1/Water/Water idle small";
    [EventRef]
    public string soundClipLastSurf = "event:/Inked/Music/Act 1/Water Tower Outro Surf";

    /// <summary>
    /// Both boxes are in world space, centred at this object's position plus the offset, with the
    /// given full size.
    /// </summary>
    private Bounds triggerBounds;
    private Bounds endTriggerBounds;
    private InteractIcon interactIcon;
    /// <summary>
    /// Set once the player interacts, so the cutscene can start at most once until a checkpoint
    /// load clears it.
    /// </summary>
    private bool isDone;

    private FMOD.Studio.EventInstance soundEvent;
    private FMOD.Studio.ParameterInstance soundParamSurf;
    private FMOD.Studio.ParameterInstance soundParamShort;

    private Vector3 startSurfboardPosition;
    private Quaternion startSurfboardRotation;
    private Vector3 startSamPosition;
    private Quaternion startSamRotation;

    private void Start()
    {
        GameObject icon = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position+ new Vector3(0, 1f, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = icon.GetComponent<InteractIcon>();
        // The icon follows the real board.
        interactIcon.parentTran = surfBoard.transform;

        surfBoard.transform.position = dummySurfboardTransform.position;
        surfBoard.transform.rotation = dummySurfboardTransform.rotation;

        // Start poses are read before the animation moves the dummies, so OnCheckpointLoad can
        // restore them.
        startSurfboardPosition = dummySurfboardTransform.position;
        startSurfboardRotation = dummySurfboardTransform.rotation;
        startSamPosition = dummySamuelMainTransform.position;
        startSamRotation = dummySamuelMainTransform.rotation;

        foreach (GameObject go in dummyObjects)
        {
            go.SetActive(false);
        }

        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        endTriggerBounds = new Bounds(transform.position + endTriggerPosition, endTriggerDimensions);
    }

    private void Update()
    {
        if (isDone)
        {
            return;
        }

        if (triggerBounds.Contains(Samuel.samuelTran.position))
        {
            interactIcon.EnableIcon(true, true);
            if (InkedInput.InteractButtonDown())
            {
                InkedInput.interactedThisFrame = true;
                interactIcon.EnableIcon(false, true);
                isDone = true;
                StartCoroutine(StartSurfing());
            }
        }
        else
        {
            interactIcon.EnableIcon(false, true);
        }
    }

    private IEnumerator StartSurfing()
    {
        RuntimeManager.PlayOneShotAttached(soundClipLastSurf, gameObject);

        soundEvent = RuntimeManager.CreateInstance(soundClip);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, Samuel.samuelTran, Samuel.samuelRigid);
        soundEvent.getParameter("Surf", out soundParamSurf);
        soundEvent.getParameter("Short", out soundParamShort);
        soundEvent.start();

        Samuel.samuelController.CanControl(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        Samuel.samuelController.CanDraw(false);

        // Samuel is walked toward the dummy's start point horizontally only, keeping his own
        // height. He moves at 6 units and turns at 360 degrees per second for half a second.
        Vector3 finalSamPos = startSamPosition;
        finalSamPos.y = Samuel.samuelTran.position.y;
        for (float i = 0; i < 0.5f; i += Time.deltaTime)
        {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, 6f * Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, startSamRotation, 360f * Time.deltaTime);
            yield return null;
        }

        // Runs alongside the rest and raises the Surf parameter 2 s from now.
        StartCoroutine(WaterSoundParamSurf());

        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);

        Samuel.SetSamuelVisible(false);
        surfBoard.SetActive(false);
        foreach (GameObject go in dummyObjects)
        {
            go.SetActive(true);
        }

        // Cancel triggers left set by an earlier OnCheckpointLoad are cleared first, so they
        // cannot abort this play.
        GetComponent<Animator>().ResetTrigger("CancelAct1SurfLeft");
        GetComponent<Animator>().ResetTrigger("CancelAct1SurfRight");

        if (isRampRight)
        {
            GetComponent<Animator>().SetTrigger("Act1SurfRight");
        }
        else
        {
            GetComponent<Animator>().SetTrigger("Act1SurfLeft");
        }

        // The camera follows faster during the ride and is set back to 1 at the end.
        CameraFollow.cameraFollow.followSpeedParam = 3f;
        // Together with the next wait this covers animationDuration from the animation trigger.
        // The surf loop starts half a second before the swap back.
        yield return new WaitForSeconds(animationDuration - 0.5f);

        Samuel.ToggleSurfLoop(true);
        yield return new WaitForSeconds(0.5f);

        Samuel.SetSamuelVisible(true);
        // The dummies have animated to their end pose, so Samuel and the real board take over from
        // there.
        Samuel.samuelTran.position = dummySamuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = dummySamuelMainTransform.rotation;
        surfBoard.SetActive(true);
        surfBoard.transform.position = dummySurfboardTransform.position;
        surfBoard.transform.rotation = dummySurfboardTransform.rotation;

        foreach (GameObject go in dummyObjects)
        {
            go.SetActive(false);
        }

        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);

        CheckAchievement(achievementIndex);

        // The camera leads 10 units ahead in the surf direction.
        CameraFollow.SetTargetOffset(10f* surfDirection.normalized);

        // Samuel keeps this offset from the board. Zeroing his velocity every frame stops physics
        // from moving him off it, and surfDirection is in units per second. The loop ends only
        // when the end box contains Samuel, or when OnCheckpointLoad stops the coroutine.
        Vector3 samOffset = Samuel.samuelTran.position - surfBoard.transform.position;
        while (!endTriggerBounds.Contains(Samuel.samuelTran.position))
        {
            surfBoard.transform.position += surfDirection * Time.deltaTime;
            Samuel.samuelTran.position = surfBoard.transform.position + samOffset;
            Samuel.samuelRigid.velocity = Vector3.zero;
            yield return null;
        }

        Samuel.ToggleSurfLoop(false);
        soundParamShort.setValue(1f);

        Samuel.samuelController.CanDraw(true);

        CameraFollow.cameraFollow.followSpeedParam = 1f;
        // Samuel leaves with the board's velocity, and the board becomes a free physics body at
        // rest.
        Samuel.samuelRigid.velocity = surfDirection;

        surfBoard.GetComponent<Rigidbody>().isKinematic = false;
        surfBoard.GetComponent<Rigidbody>().velocity = Vector3.zero;
        CameraFollow.SetTargetOffset(Vector3.zero);

        yield return new WaitForSeconds(1f);

        // Control returns one second after drawing does.
        Samuel.samuelController.CanControl(true);
    }

    private IEnumerator WaterSoundParamSurf()
    {
        yield return new WaitForSeconds(2f);
        soundParamSurf.setValue(1f);
    }

    public override bool IsDone()
    {
        return isDone;
    }

    public override void OnCheckpointLoad(bool newIsDone)
    {
        // A done state leaves the scene as it is; only a not-done load rolls the surfing back.
        isDone = newIsDone;

        if (!newIsDone)
        {
            StopAllCoroutines();
            // Both cancel triggers are set because either direction may be playing.
            GetComponent<Animator>().SetTrigger("CancelAct1SurfLeft");
            GetComponent<Animator>().SetTrigger("CancelAct1SurfRight");

            if (soundEvent != null)
            {
                soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                soundEvent.release();
            }

            foreach (GameObject go in dummyObjects)
            {
                go.SetActive(false);
            }
            surfBoard.SetActive(true);
            surfBoard.transform.position = startSurfboardPosition;
            surfBoard.transform.rotation = startSurfboardRotation;
            surfBoard.GetComponent<Rigidbody>().isKinematic = true;

            Samuel.ToggleSurfLoop(false);
        }
    }

    public static void CheckAchievement(int index)
    {
        // Progress is saved before the check, so it persists even when the achievement is not
        // unlocked yet.
        RememberAchievements.achievementsData.surfboardUsed[index] = true;
        RememberAchievements.SaveData();

        // Unlocks only when every board flag is set. For example, flags true, false, true return
        // early.
        foreach (bool used in RememberAchievements.achievementsData.surfboardUsed)
        {
            if (!used)
            {
                return;
            }
        }

        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_SKILL_1);
    }

    /// <summary>
    /// Stops and releases the looping water sound if the object goes away mid-ride.
    /// </summary>
    private void OnDestroy()
    {
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }
    }
}
