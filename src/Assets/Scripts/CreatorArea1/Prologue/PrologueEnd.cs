/*
 * Runs the closing cutscene of the prologue and then opens the way onward. Start hides the
 * cutscene props and starts CheckTrigger. CheckTrigger waits for prologueBirds to finish, sends
 * Love along her waypoints with LoveRun, and waits for Samuel to enter a box around this object.
 * It then walks Samuel into place and swaps both characters for dummy objects. Next it fires the
 * Animator's Scene05 trigger and starts timed side coroutines for props, sickness, trails and bird
 * calls. Afterwards it restores the player, sets isDone, and turns on the checkpoint, portal and
 * background load, while OnCheckpointLoad with false undoes all of this and restarts CheckTrigger.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Overrides IsDone and OnCheckpointLoad from RememberIsDone, so checkpoint loading can read and
/// set whether this cutscene has played.
/// </summary>
public class PrologueEnd : RememberIsDone {
    // Components
    public PrologueBirds prologueBirds;
    /// <summary>
    /// Its first three children, taken by index, are Buddy's teleport point and two move targets,
    /// so it needs at least three.
    /// </summary>
    public Transform buddyCheckpoints;
    /// <summary>
    /// LoveRun reads its first four children as Love's start point and three waypoints in order, so
    /// at least four are needed.
    /// </summary>
    public Transform loveCheckpoints;
    // Variables
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Portal portal;
    public LoadLevelInBackground loadLevelInBackground;
    /// <summary>
    /// Seconds from the Scene05 trigger until control returns: 0.5 less is waited first, then 0.5
    /// more after CutsceneIdle, so 40 gives 39.5 + 0.5.
    /// </summary>
    public float animationDuration;
    public Transform dummySamuelMainTransform;
    public Transform dummyLoveMainTransform;
    /// <summary>
    /// Shown only while Scene05 plays, in place of the hidden Samuel and Love.
    /// </summary>
    public GameObject[] dummyObjects;
    public GameObject cutoutPaper;
    public Renderer cutoutWoodMR;
    public SicknessEvent sicknessEvent;
    /// <summary>
    /// MakeCutTrails grows indices 0, 1 and 2, so at least three entries are expected; all start at
    /// zero scale.
    /// </summary>
    public Transform[] cutsTrails;
    public NavigationArea navigationArea;
    public CheckPoint checkpoint;
    // Private
    private Bounds triggerBounds;
    /// <summary>
    /// Becomes true once the Scene05 wait has elapsed, or when a checkpoint load sets it.
    /// </summary>
    private bool isDone;
    /// <summary>
    /// Both instances are created when Scene05 starts and attached to Samuel; they are stopped and
    /// released on a checkpoint reset or on destroy.
    /// </summary>
    private FMOD.Studio.EventInstance soundEvent1;
    private FMOD.Studio.EventInstance soundEvent2;
    [FMODUnity.EventRef]
    public string soundClip1 = "event:/Inked/Animation/Act 1/Love taken/Love taken creator sounds";
    [FMODUnity.EventRef]
    public string soundClip2 = "event:/Inked/Animation/Act 1/Love taken/Love taken birds";
    [FMODUnity.EventRef]
    public string soundClipBirdcall = "event:/Inked/General/Global objects and events/Birds/Bird call";
    
    // INITIALIZATION
    private void Start () {
        // Kept at -1 until the cutscene has played, when CheckTrigger sets it to 10.
        checkpoint.distance = -1f;
        
        // Set checkpoints invisible
        foreach(Renderer childMR in buddyCheckpoints.GetComponentsInChildren<Renderer>())
            childMR.enabled = false;
        foreach(Renderer childMR in loveCheckpoints.GetComponentsInChildren<Renderer>())
            childMR.enabled = false;
        foreach(GameObject go in dummyObjects)
            go.SetActive(false);
        // Zero scale hides each trail until MakeCutTrails grows it.
        foreach(Transform tran in cutsTrails)
            tran.localScale = Vector3.zero;
        
        // The renderer and the child colliders stay off until EnableCutoutTableWood turns them on
        // 25.7 s into the scene.
        cutoutWoodMR.enabled = false;
        foreach(Collider coll in cutoutWoodMR.GetComponentsInChildren<Collider>())
            coll.enabled = false;
        cutoutPaper.SetActive(false);
        
        // Check for end trigger
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        // The box is computed once, from the position at Start, so moving this object later does
        // not move the trigger.
        StartCoroutine(CheckTrigger());
    }
    
    // FUNCTIONALITIES
    private IEnumerator CheckTrigger () {
        // Wait until Birds are done
        while (!prologueBirds.IsDone()) {
            // Polled once per frame; Love does not start running until this returns true.
            yield return null;
        }
        
        // Start Love running
        StartCoroutine(LoveRun());
        
        // Only Samuel's pivot position is tested against the box.
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
        
        // Input, checkpoint restart and drawn objects are all dealt with before any scripted
        // movement, so the player cannot interfere with the walk.
        Samuel.samuelController.CanControl(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        
        // Each navigation move is awaited before the next one starts, until NextPriority reports
        // 0.
        while (navigationArea.NextPriority() != 0) {
            yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(navigationArea.NextPosition()));
        }
        
        // Last position navigation
        Vector3 finalSamPos = dummySamuelMainTransform.position;
        // The target takes Samuel's own height, so the walk is horizontal. The height is read
        // again after the walk because it may have changed on the way.
        finalSamPos.y = Samuel.samuelTran.position.y;
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(finalSamPos));
        finalSamPos.y = Samuel.samuelTran.position.y;
        // Lasts about one second of frames: at 1 unit/s it moves at most about 1 unit, and at 90
        // degrees/s it turns up to about 90 degrees toward the dummy's rotation.
        for (float i = 0f; i < 1f; i += Time.deltaTime) {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, dummySamuelMainTransform.rotation, 90f * Time.deltaTime);
            yield return null;
        }
        
        // Setup scene
        Samuel.CutsceneIdle();
        // This 0.5 s is the same half second subtracted from animationDuration below.
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(false);
        // Samuel and Love are shifted off the cutscene spot while hidden. Samuel's restore later
        // sets an absolute position, so his 10-unit offset does not build up across replays.
        Samuel.samuelTran.position += 10f * Vector3.left;
        Love.SetLoveVisible(false);
        Love.Teleport(5000f * Vector3.right);
        foreach(GameObject go in dummyObjects)
            go.SetActive(true);
        // Clears a CancelScene05 left set by an earlier checkpoint reset, so a pending cancel
        // cannot cut Scene05 short.
        GetComponent<Animator>().ResetTrigger ("CancelScene05");
        GetComponent<Animator>().SetTrigger ("Scene05");
        // These four coroutines start in the same frame as the trigger, so their waits count from
        // Scene05: sickness at 17 s, trails from 19.5 s, paper at 25.5 s, wood at 25.7 s.
        StartCoroutine(EnableCutoutTableWood());
        StartCoroutine(StartSickness());
        StartCoroutine(MakeCutTrails());
        StartCoroutine(PlayBirdcall());
        // Sound
        soundEvent1 = FMODUnity.RuntimeManager.CreateInstance(soundClip1);
        // Attached to Samuel's transform and rigidbody, so the sounds follow his hidden position.
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent1, Samuel.samuelTran, Samuel.samuelRigid);
        soundEvent1.start();
        
        soundEvent2 = FMODUnity.RuntimeManager.CreateInstance(soundClip2);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent2, Samuel.samuelTran, Samuel.samuelRigid);
        soundEvent2.start();
        
        yield return new WaitForSeconds(animationDuration - 0.5f);
        
        // Make animation done
        isDone = true;
        
        // Reset Cutscene Setup
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        // Samuel returns at the dummy's spot, lowered by a fixed amount, and takes the dummy's
        // rotation.
        Samuel.samuelTran.position = dummySamuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = dummySamuelMainTransform.rotation;
        foreach(GameObject go in dummyObjects)
            go.SetActive(false);
        
        // Unlock trophy
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_1);
        
        // Activate Checkpoint
        checkpoint.distance = 10f;
        
        // Activate Portal
        portal.Activate();
        // Turned off again by DeactivateTrigger if a checkpoint reset occurs.
        loadLevelInBackground.ActivateTrigger();
        
        // Buddy Movement
        Buddy.Teleport(buddyCheckpoints.GetChild(0).position);
        // The 2 s pause sits between Buddy's two moves, and each move is awaited.
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.5f));
        yield return new WaitForSeconds(2);
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 1f));
        
        // Checkpoint restart stays blocked until Buddy's last move completes.
        InkedUI.SetCanRestartCheckpoint(true);
    }
    
    // Love's Movement
    private IEnumerator LoveRun () {
        // First teleport her near the players.
        if (Vector3.Distance(Love.loveTran.position, loveCheckpoints.GetChild(0).position) > 5f)
            Love.loveTran.position = loveCheckpoints.GetChild(0).position;
        
        // First Position navigation
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(loveCheckpoints.GetChild(1).position));
        // Love is teleported to child 0 only when she is more than 5 units from it. Waypoints 1 to
        // 3 are then walked in order, each move awaited.
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(loveCheckpoints.GetChild(2).position));
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(loveCheckpoints.GetChild(3).position));
        
        // Last position navigation
        Vector3 finalLovePos = dummyLoveMainTransform.position;
        // The height comes from Samuel, not Love, so Love's final target lies at Samuel's level.
        finalLovePos.y = Samuel.samuelTran.position.y;
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(finalLovePos));
        finalLovePos.y = Samuel.samuelTran.position.y;
        // Love settles the same way as Samuel: about one second, up to about 1 unit of movement,
        // turning at 90 degrees/s.
        for (float i = 0f; i < 1f; i += Time.deltaTime) {
            Love.loveTran.position = Vector3.MoveTowards(Love.loveTran.position, finalLovePos, Time.deltaTime);
            Love.loveTran.rotation = Quaternion.RotateTowards(Love.loveTran.rotation, dummyLoveMainTransform.rotation, 90f * Time.deltaTime);
            yield return null;
        }
    }
    
    /// <summary>
    /// The paper appears 25.5 s in, and the wood renderer and its child colliders follow 0.2 s
    /// later.
    /// </summary>
    private IEnumerator EnableCutoutTableWood () {
        yield return new WaitForSeconds(25.5f);
        cutoutPaper.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        cutoutWoodMR.enabled = true;
        foreach(Collider coll in cutoutWoodMR.GetComponentsInChildren<Collider>())
            coll.enabled = true;
    }
    
    /// <summary>
    /// Calls OnSwitch with a null argument 17 s after Scene05.
    /// </summary>
    private IEnumerator StartSickness () {
        yield return new WaitForSeconds(17f);
        sicknessEvent.OnSwitch(null);
    }
    
    /// <summary>
    /// Each trail scales from (1,0,1) toward one in about 1/3 s, since i advances by 3 × deltaTime.
    /// With gaps of 1.35 s and 0.9 s, trail 0 starts at 19.5 s, trail 1 near 21.2 s and trail 2
    /// near 22.4 s.
    /// </summary>
    private IEnumerator MakeCutTrails () {
        yield return new WaitForSeconds(19.5f);
        
        for (float i = 0f; i < 1f; i += 3f * Time.deltaTime) {
            cutsTrails[0].localScale = Vector3.Lerp(new Vector3(1f,0f,1f), Vector3.one, i);
            yield return null;
        }
        yield return new WaitForSeconds(1.35f);
        for (float i = 0f; i < 1f; i += 3f * Time.deltaTime) {
            cutsTrails[1].localScale = Vector3.Lerp(new Vector3(1f,0f,1f), Vector3.one, i);
            yield return null;
        }
        yield return new WaitForSeconds(0.9f);
        for (float i = 0f; i < 1f; i += 3f * Time.deltaTime) {
            cutsTrails[2].localScale = Vector3.Lerp(new Vector3(1f,0f,1f), Vector3.one, i);
            yield return null;
        }
    }
    
    /// <summary>
    /// Plays ten one-shots at this object's position, at 6.5, 7.5, 9, 13, 16, 18.5, 18.7, 18.8,
    /// 19.1 and 19.3 s after Scene05; the last five form a quick burst.
    /// </summary>
    IEnumerator PlayBirdcall() {
        yield return new WaitForSeconds(6.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(1f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(1.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(4f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(3f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(2.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(0.2f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(0.1f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(0.3f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);

        yield return new WaitForSeconds(0.2f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);
    }
    
    
    // OVERRIDES
    public override bool IsDone () {
        // Returns the flag set near the end of CheckTrigger or by OnCheckpointLoad.
        return isDone;
    }
    
    /// <summary>
    /// With true, only isDone is stored and nothing is reset. With false, the scene is fully reset,
    /// the portal and background load are turned off, and CheckTrigger starts again so the cutscene
    /// can replay.
    /// </summary>
    public override void OnCheckpointLoad (bool newIsDone) {
        isDone = newIsDone;
        if (!newIsDone) {
            // Stops every coroutine this component started. That includes the Samuel, Love and
            // Buddy moves, because they were launched with this object's StartCoroutine.
            StopAllCoroutines();
            if (soundEvent1 != null) {
                soundEvent1.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                soundEvent1.release();
            }
            if (soundEvent2 != null) {
                soundEvent2.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                soundEvent2.release();
            }
                
            // ResetTrigger in CheckTrigger clears this trigger again before the next Scene05.
            GetComponent<Animator>().SetTrigger("CancelScene05");
            
            // Reset stuff
            foreach(Renderer childMR in buddyCheckpoints.GetComponentsInChildren<Renderer>())
                childMR.enabled = false;
            foreach(Renderer childMR in loveCheckpoints.GetComponentsInChildren<Renderer>())
                childMR.enabled = false;
            foreach(GameObject go in dummyObjects)
                go.SetActive(false);
            foreach(Transform tran in cutsTrails)
                tran.localScale = Vector3.zero;
            
            cutoutWoodMR.enabled = false;
            foreach(Collider coll in cutoutWoodMR.GetComponentsInChildren<Collider>())
                coll.enabled = false;
            cutoutPaper.SetActive(false);
            loadLevelInBackground.DeactivateTrigger();
            // The portal's delayed deactivation runs as a coroutine on this component, started
            // after StopAllCoroutines so it is not cut off.
            StartCoroutine(portal.DeactivateDelay());
            
            // Restart check trigger
            StartCoroutine(CheckTrigger());
        }
    }

    /// <summary>
    /// Stops and releases both sound instances if the object is removed mid-scene.
    /// </summary>
    private void OnDestroy() {
        if (soundEvent1 != null) {
            soundEvent1.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent1.release();
        }
        if (soundEvent2 != null) {
            soundEvent2.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent2.release();
        }
    }

}
