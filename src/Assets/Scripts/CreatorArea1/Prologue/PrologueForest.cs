/*
 * Runs the forest part of the prologue as a chain of coroutine stages, each starting the next:
 * CheckTree1, CheckTree2, CheckTree3, CheckCherryTree, then ApartmentAnimation. The stages wait
 * for Samuel to come within 14 units of a tree. The first and fourth stages then walk him into
 * place and play an Animator scene with dummy objects, while the middle stages run Love ahead from
 * tree to tree carrying Samuel's hat. Timed side coroutines start the voice line, music and the
 * apartment clip. isStarted and loveStartPos let OnCheckpointLoad undo Love's movement, and a
 * false load stops the chain and restarts it at CheckTree1.
 */
using UnityEngine;
using System.Collections;

public class PrologueForest : RememberIsDone {
    // Components
    public Transform tree1;
    public Transform tree2;
    public Transform tree3;
    public Transform cherryTree;
    // Variables
    public float animationTreeDuration;
    /// <summary>
    /// CheckCherryTree subtracts 13.5 s from this value: 0.5, plus the 10 s spent before the rain
    /// stops, plus the 3 s after the god-ray fade.
    /// </summary>
    public float animationCherryDuration;
    public Transform dummyTreeSamuelMainTransform;
    public Transform dummyTreeLoveMainTransform;
    public Transform dummyCherrySamuelMainTransform;
    public Transform dummyCherryLoveMainTransform;
    public GameObject[] dummyTreeObjects;
    public GameObject[] dummyCherryObjects;
    /// <summary>
    /// Carried by Love from the end of the first tree scene until the cherry tree scene, while
    /// Samuel.hat is hidden.
    /// </summary>
    public GameObject samHatCarry;
    public PrologueRain prologueRain;
    public GameObject inkStain;
    /// <summary>
    /// Holds the Animator for Scene03b; the first tree scene uses this object's own Animator.
    /// </summary>
    public GameObject CS04;
    public Transform samLakeTeleportTransform;
    public PrologueMemorywall prologueMemorywall;
    public AudioClip secretClip;
    public Subtitle subtitle;
    /// <summary>
    /// The material colour starts clear and fades to opaque white during the cherry scene.
    /// </summary>
    public Renderer godRayRenderer;
    public SicknessEvent voiceline;
    // Variable
    private bool isDone;
    /// <summary>
    /// Set when the first cutscene begins and not cleared here; OnCheckpointLoad uses it to decide
    /// whether Love must be moved back.
    /// </summary>
    private bool isStarted;
    private Vector3 loveStartPos;
    private FMOD.Studio.EventInstance soundEvent1;
    private FMOD.Studio.EventInstance soundEvent2;
    
    [FMODUnity.EventRef]
    public string soundClip1 = "event:/Inked/Music/Act 1/Love torn apart main";
    [FMODUnity.EventRef]
    public string soundClip2 = "event:/Inked/Music/Act 1/Love torn apart end";

    // INITIALIZATION
    private void Start () {
        // Recorded at Start, before any stage can move Love.
        loveStartPos = Love.loveTran.position;
        
        foreach(GameObject go in dummyTreeObjects)
            go.SetActive(false);
        foreach(GameObject go in dummyCherryObjects)
            go.SetActive(false);
        
        // Alpha 0 keeps the god ray invisible until the fade in CheckCherryTree.
        godRayRenderer.material.color = Color.clear;
        StartCoroutine(CheckTree1());
    }
    
    // FUNCTIONALITIES
    private IEnumerator CheckTree1 () {
        // Polled each frame; 14 units is the trigger radius used at every tree.
        while (Vector3.Distance(Samuel.samuelTran.position, tree1.position) > 14f) {
            yield return null;
        }
        
        // Cutscene start
        isStarted = true;
        // Input, checkpoint restart and drawn objects are all dealt with before Samuel is moved.
        Samuel.samuelController.CanControl(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        
        // Last position navigation
        Vector3 finalSamPos = dummyTreeSamuelMainTransform.position;
        // The target takes Samuel's own height so the walk is horizontal, and the height is read
        // again after the walk.
        finalSamPos.y = Samuel.samuelTran.position.y;
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(finalSamPos));
        finalSamPos.y = Samuel.samuelTran.position.y;
        // Settles for about one second: up to about 1 unit at 1 unit/s, turning at 90 degrees/s
        // toward the dummy.
        for (float i = 0f; i < 1f; i += Time.deltaTime) {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, dummyTreeSamuelMainTransform.rotation, 90f * Time.deltaTime);
            yield return null;
        }
        
        // Setup scene
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(false);
        // Samuel's own hat is hidden here and comes back as samHatCarry on Love after the scene.
        Samuel.hat.SetActive(false);
        Love.SetLoveVisible(false);
        foreach(GameObject go in dummyTreeObjects)
            go.SetActive(true);
        // Clears a CancelScene03 left by an earlier checkpoint reset, so it cannot cancel this
        // scene.
        GetComponent<Animator>().ResetTrigger ("CancelScene03");
        GetComponent<Animator>().SetTrigger ("Scene03");
        // Both start in the trigger frame: the voice line plays 5 s after Scene03, the music 12 s
        // after.
        StartCoroutine(PlayMusic1());
        StartCoroutine(PlayVoiceline());
        
        yield return new WaitForSeconds(animationTreeDuration - 0.5f);
        
        // Reset Cutscene Setup
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Love.SetLoveVisible(true);
        // Love reappears where her dummy ended, so she stands in place for CheckTree2.
        Love.loveTran.position = dummyTreeLoveMainTransform.position;
        Love.loveTran.rotation = dummyTreeLoveMainTransform.rotation;
        Samuel.SetSamuelVisible(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelTran.position = dummyTreeSamuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = dummyTreeSamuelMainTransform.rotation;
        
        // Setup Hat
        samHatCarry.SetActive(true);
        samHatCarry.transform.SetParent(Love.loveTran);
        // Parented to Love so the hat follows her, placed 0.5 up and 0.2 ahead of her.
        samHatCarry.transform.position = Love.loveTran.position + 0.5f * Vector3.up + 0.2f * Love.loveTran.forward;
        samHatCarry.transform.rotation = dummyTreeLoveMainTransform.rotation;
        
        foreach(GameObject go in dummyTreeObjects)
            go.SetActive(false);
        StartCoroutine(CheckTree2());
    }
    
    IEnumerator PlayVoiceline () {
        yield return new WaitForSeconds(5f);
        voiceline.OnSwitch(null);
    }
    
    /// <summary>
    /// The music instance is created 12 s after Scene03 and attached to Samuel.
    /// </summary>
    private IEnumerator PlayMusic1 () {
        yield return new WaitForSeconds(12f);
        // Sound
        soundEvent1 = FMODUnity.RuntimeManager.CreateInstance(soundClip1);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent1, Samuel.samuelTran, Samuel.samuelRigid);
        soundEvent1.start();
    }
    
    private IEnumerator CheckTree2 () {
        yield return null;
        
        // Love start running
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(tree2.position + Vector3.right + 0.5f * Vector3.forward, 1f, false));
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(tree2.position + Vector3.right, 1f));
        
        // Love waits here until Samuel comes within 14 units of tree2.
        while (Vector3.Distance(Samuel.samuelTran.position, tree2.position) > 14f) {
            yield return null;
        }
        
        // Love start running
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(tree3.position + Vector3.right + 0.5f * Vector3.forward, 1f, false));
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(tree3.position + Vector3.right, 1f));
        
        StartCoroutine(CheckTree3());
    }
    
    private IEnumerator CheckTree3 () {
        yield return null;
        
        // Love waits here until Samuel comes within 14 units of tree3.
        while (Vector3.Distance(Samuel.samuelTran.position, tree3.position) > 14f) {
            yield return null;
        }
        
        // Last position navigation
        Vector3 finalLovePos = dummyCherryLoveMainTransform.position;
        // The height comes from Love's own position, so only her horizontal placement is driven.
        finalLovePos.y = Love.loveTran.position.y;
        yield return StartCoroutine(Love.loveController.MoveToPositionIE(finalLovePos, 1f));
        // About one second, turning at 180 degrees/s, twice the rate used for Samuel.
        for (float i = 0f; i < 1f; i += Time.deltaTime) {
            Love.loveTran.position = Vector3.MoveTowards(Love.loveTran.position, finalLovePos, Time.deltaTime);
            Love.loveTran.rotation = Quaternion.RotateTowards(Love.loveTran.rotation, dummyCherryLoveMainTransform.rotation, 180f * Time.deltaTime);
            yield return null;
        }
        
        // Transform setup as last pressure
        yield return new WaitForSeconds(1f);
        // After the 1 s pause Love snaps exactly onto the dummy transform, removing any gap left
        // by MoveTowards.
        Love.loveTran.position = dummyCherryLoveMainTransform.position;
        Love.loveTran.rotation = dummyCherryLoveMainTransform.rotation;
        StartCoroutine(CheckCherryTree());
    }
    
    private IEnumerator CheckCherryTree () {
        yield return null;
        
        while (Vector3.Distance(Samuel.samuelTran.position, cherryTree.position) > 14f) {
            yield return null;
        }
        
        // Cutscene start
        Samuel.samuelController.CanControl(false);
        // Same lock-down as at the start of the first tree scene.
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        
        // Last position navigation
        Vector3 finalSamPos = dummyCherrySamuelMainTransform.position;
        finalSamPos.y = Samuel.samuelTran.position.y;
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(finalSamPos));
        
        // Sound
        soundEvent2 = FMODUnity.RuntimeManager.CreateInstance(soundClip2);
        // Starts once Samuel arrives, before his final turn; PlayApartmentSecretClip later sets
        // this instance's Beep parameter.
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent2, Samuel.samuelTran, Samuel.samuelRigid);
        soundEvent2.start();
        
        finalSamPos.y = Samuel.samuelTran.position.y;
        // Settles for about one second, with up to about 1 unit of movement and a 90 degrees/s
        // turn.
        for (float i = 0f; i < 1f; i += Time.deltaTime) {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, dummyCherrySamuelMainTransform.rotation, 90f * Time.deltaTime);
            yield return null;
        }
        
        // Setup scene
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Love.SetLoveVisible(false);
        Samuel.SetSamuelVisible(false);
        Samuel.hat.SetActive(true);
        // The hat is detached from Love before it is hidden, and Samuel's own hat returns.
        samHatCarry.transform.SetParent(null);
        samHatCarry.SetActive(false);
        foreach(GameObject go in dummyCherryObjects)
            go.SetActive(true);
        // Clears a stale CancelScene03b on CS04's Animator before playing Scene03b.
        CS04.GetComponent<Animator>().ResetTrigger("CancelScene03b");
        CS04.GetComponent<Animator>().SetTrigger ("Scene03b");
        
        // Ten seconds after Scene03b: rain off, ink stain hidden, memory wall rain sound stopped,
        // camera size set to 12.
        yield return new WaitForSeconds(10f);
        prologueRain.ToggleRain(false);
        inkStain.SetActive(false);
        prologueMemorywall.StopRainSound();
        CameraFollow.cameraFollow.SetCameraSize(12f);
        
        // With animationCherryDuration 30, this waits 16.5 s, so the fade starts 26.5 s after the
        // trigger, ends near 28.5 s, and the cutscene fade lifts near 31.5 s.
        yield return new WaitForSeconds(animationCherryDuration - 0.5f - 10f - 3f);
        Color colorFade = new Color(1f, 1f, 1f, 0f);
        // i steps by half of deltaTime, so the alpha climbs from 0 toward 1 over about 2 s.
        for (float i = 0f; i < 1f; i += 0.5f * Time.deltaTime) {
            colorFade.a = i;
            godRayRenderer.material.color = colorFade;
            yield return null;
        }
        yield return new WaitForSeconds(3f);
        
        InkedUI.ToggleCutsceneFade(false);
        // ApartmentAnimation runs alongside the rest of this restore.
        StartCoroutine(ApartmentAnimation());
        yield return new WaitForSeconds(2f);
        CameraFollow.cameraFollow.ResetCameraSize();
        
        // Reset Cutscene Setup
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);
        Samuel.SetSamuelVisible(true);
        // Samuel returns at the dummy's spot, lowered by a fixed amount, and Love returns to her
        // cherry dummy transform.
        Samuel.samuelTran.position = dummyCherrySamuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = dummyCherrySamuelMainTransform.rotation;
        Love.SetLoveVisible(true);
        Love.loveTran.position = dummyCherryLoveMainTransform.position;
        Love.loveTran.rotation = dummyCherryLoveMainTransform.rotation;
        foreach(GameObject go in dummyCherryObjects)
            go.SetActive(false);
    }
    
    /// <summary>
    /// One second in, it removes control and hides the creator arms, switches to the Table camera
    /// and starts the apartment animation. isDone turns true 33.5 s later, when Samuel is moved to
    /// samLakeTeleportTransform. After another 7.5 s it returns to Paperworld with the cutscene
    /// fade on and the arms shown.
    /// </summary>
    private IEnumerator ApartmentAnimation () {
        yield return new WaitForSeconds(1f);
        Samuel.samuelController.CanControl(false);
        CreatorArms.ToggleVisibility(false, true);
        yield return InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Table, 0.1f);
        InkedRealworld.PrologueAnimation();
        StartCoroutine(PlayApartmentSecretClip());
        yield return new WaitForSeconds(33.5f);
        isDone = true;
        Samuel.samuelTran.position = samLakeTeleportTransform.position;
        yield return new WaitForSeconds(7.5f);
        yield return InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Paperworld, 0.5f);
        InkedUI.ToggleCutsceneFade(true);
        DrawnObjects.DeleteAllObjects();
        CreatorArms.ToggleVisibility(true, true);
    }
    
    /// <summary>
    /// Sets Beep on soundEvent2 to 1 after 4 s, then 1 s later plays secretClip on the main
    /// camera's AudioSource and shows the subtitle; OnCheckpointLoad stops that source and hides
    /// the subtitle.
    /// </summary>
    private IEnumerator PlayApartmentSecretClip () {
        yield return new WaitForSeconds(4f);
        soundEvent2.setParameterValue("Beep", 1f);
        yield return new WaitForSeconds(1f);
        CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(secretClip);
        subtitle.Show();
    }
    
    
    // OVERRIDES
    public override bool IsDone () {
        // True only after the apartment animation's 33.5 s wait, or after a checkpoint load with
        // true.
        return isDone;
    }
    
    /// <summary>
    /// With true, only isDone is stored. With false, the chain is torn down: both Animators are
    /// cancelled, Love, the hats, the camera, the arms, the subtitle, the sounds and the god ray
    /// are restored, and CheckTree1 restarts.
    /// </summary>
    public override void OnCheckpointLoad (bool newIsDone) {
        isDone = newIsDone;
        if (!newIsDone) {
            // Stops every coroutine on this component, including the Samuel and Love moves and
            // ApartmentAnimation.
            StopAllCoroutines();
            
            GetComponent<Animator>().SetTrigger("CancelScene03");
            CS04.GetComponent<Animator>().SetTrigger("CancelScene03b");
            Love.SetLoveVisible(true);
            // Love is moved back only if a cutscene had begun; before that she has not left her
            // start position.
            if (isStarted) {
                Love.loveTran.position = loveStartPos;
            }
            
            foreach(GameObject go in dummyTreeObjects)
                go.SetActive(false);
            foreach(GameObject go in dummyCherryObjects)
                go.SetActive(false);
                
            CreatorArms.ToggleVisibility(true, true);
            // A duration of 0 returns to the Paperworld camera at once.
            StartCoroutine(InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Paperworld, 0f));
            subtitle.Hide();
            CameraFollow.mainCamera.GetComponent<AudioSource>().Stop();
            Samuel.hat.SetActive(true);
            samHatCarry.SetActive(false);
            
            if (soundEvent1 != null) {
                soundEvent1.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                soundEvent1.release();
            }
            if (soundEvent2 != null) {
                soundEvent2.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                soundEvent2.release();
            }
            // The god ray becomes clear again, and CheckTree1 starts after the reset so the
            // sequence can replay.
            godRayRenderer.material.color = Color.clear;
            StartCoroutine(CheckTree1());
        }
    }

    /// <summary>
    /// Stops and releases both sound instances if the object is removed mid-sequence.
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
