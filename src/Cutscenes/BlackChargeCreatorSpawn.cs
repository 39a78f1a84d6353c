/*
 * Runs a one-time cutscene when the player stands inside a box around this object. CheckTrigger
 * takes away movement and drawing, points the camera at cameraTarget and has the arms stab. A
 * black blob then slides toward the player and an ink charge is granted, after which control
 * returns. With attackWithScalpel set, ScalpelAttack follows: the scalpel tracks the player's
 * screen position and kills them, unless Update first finds a DrawnRealFire placed right of and
 * below it on screen. In that case Update cancels the attack and runs EndAttack instead. isDone
 * backs IsDone, and ResetPuzzle clears the sequence and re-arms the trigger.
 */
using UnityEngine;
using System.Collections;

public class BlackChargeCreatorSpawn : MonoBehaviour
{
    /// <summary>
    /// triggerPosition offsets the box centre from this object's position, and triggerDimensions is
    /// the box's full size, because Bounds takes size rather than extents.
    /// </summary>
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public GameObject inkChargePrefab;
    
    public Transform cameraTarget;
    public SicknessEvent absorbVoiceline;
    public bool attackWithScalpel;
    public GameObject scalpel;
    public GameObject dummyScalpel;
    public AudioClip audioClip1;
    public AudioClip audioClip2;
    public AudioClip audioClip3;
    public Subtitle subtitle1;
    public Subtitle subtitle2;
    public Subtitle subtitle3;

    private Bounds triggerBounds;
    private bool isDone = false;
    /// <summary>
    /// Set only while ScalpelAttack runs, so the fire search in Update costs nothing at other
    /// times.
    /// </summary>
    private bool checkForRealFire = false;
    /// <summary>
    /// Scalpel position in CalculateFightParam space: x spans about -1.5 to 1.5 across the screen,
    /// and y spans -1 to 1 from bottom to top.
    /// </summary>
    private Vector2 finalFightParam;
    private GameObject inkCharge;
    
    void Start() {    
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }
    
    void Update() {
        if (attackWithScalpel && checkForRealFire) {
            // FindObjectOfType returns a single active fire, so only one fire is tested per frame.
            DrawnRealFire fire = FindObjectOfType<DrawnRealFire>();
            if (fire != null) {
                Vector2 rawParameters = CalculateFightParam(fire.transform.position);
                // The fire must lie further right and lower than the scalpel. For example, with
                // the scalpel at (0.2, 0.1), a fire at (0.5, -0.3) passes, while one at (0.5, 0.3)
                // does not.
                if (rawParameters.x > finalFightParam.x && rawParameters.y < finalFightParam.y) {
                    checkForRealFire = false;
                    // This stops ScalpelAttack before it reaches the stab and SamDie, along with
                    // any other coroutine on this component.
                    StopAllCoroutines();
                    StartCoroutine(EndAttack());
                    isDone = true;
                }
            }
        }
    }
    
    private IEnumerator CheckTrigger() {
        yield return new WaitForSeconds(1.0f);
        
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
    
        // Without the scalpel, the cutscene starts only after the player has entered and then left
        // the box again. With it, the cutscene starts on entry.
        if (!attackWithScalpel) {
            while (triggerBounds.Contains(Samuel.samuelTran.position)) {
                yield return null;
            }
        }
        
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.ForceWalk(true);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        
        DrawnObjects.DeleteAllObjects();
        Samuel.samuelController.CanDraw(false);
        
        CameraFollow.cameraFollow.SetTarget(cameraTarget);
        
        //Walk to a target
        if (attackWithScalpel) {
            // The player walks 3 units toward cameraTarget, or 2 units along their facing
            // direction when there is no scalpel.
            Samuel.samuelController.MoveToPosition(Samuel.samuelTran.position + 3.0f * (cameraTarget.position - Samuel.samuelTran.position).normalized, false);
        } else {
            Samuel.samuelController.MoveToPosition(Samuel.samuelTran.position + 2.0f * Samuel.samuelTran.forward, false);
        }
        
        CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(audioClip1);
        if (subtitle1 != null) {
            subtitle1.Show();
        }
        
        yield return new WaitForSeconds(3.0f);
        
        //Stab
        CreatorArms.Stab();
        yield return new WaitForSeconds(0.6f);
        Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
        
        Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition); // Make it not go through floors
        RaycastHit hit;
        // The first hit along the away-from-camera ray replaces the start point. If nothing is
        // hit, the pen position is kept.
        if (Physics.Raycast(inkStartPosition, raycastDirection, out hit)) {
            inkStartPosition = hit.point;
        }
        
        inkCharge = Instantiate(inkChargePrefab, inkStartPosition, inkChargePrefab.transform.rotation);
        inkCharge.GetComponent<Renderer>().material.color = Color.black;
        
        // The blob stops halfway between its start and the player.
        Vector3 inkEndPosition = (Samuel.samuelTran.position + inkStartPosition) / 2.0f;
        
        bool isAbsorbed = false;
        float i = 0.0f;
        // i grows by 0.5 per second, so the slide takes about two seconds. Absorption fires once,
        // when i passes 0.8, about 1.6 seconds in.
        while (i < 1.0f) {
            inkCharge.transform.position = Vector3.Lerp(inkStartPosition + 0.01f * Vector3.up, inkEndPosition + 0.01f * Vector3.up, i);
            
            if (!isAbsorbed && i > 0.8f) {
                isAbsorbed = true;
                Samuel.AbsorbObject();
            }
            
            yield return null;
            i += 0.5f * Time.deltaTime;
        }
        
        if (absorbVoiceline != null) {
            absorbVoiceline.OnSwitch(null);
        }
        
        CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(audioClip2);
        if (subtitle2 != null) {
            subtitle2.Show();
        }
    
        StartCoroutine(FadeOutInkBlob(inkCharge));
        // Charge type 3 gets capacity through AddCharge only when its maximum is zero. Otherwise
        // the existing maximum is kept, and only ChargePlus grants the charge.
        if (ObjectsScript.objectsScript.ChargesMax(3) == 0) {
            ObjectsScript.objectsScript.AddCharge(3);        
        }
        ObjectCreationProjectile.CreateProjectile(3, inkEndPosition, false, 0.0f);
        ObjectsScript.objectsScript.ChargePlus(3);
        
        yield return new WaitForSeconds(2.0f);
        
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.ForceWalk(false);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanDraw(true);
        
        // With the scalpel, isDone is set only by the fire check in Update, so a death from the
        // stab leaves it false.
        if (attackWithScalpel) {
            StartCoroutine(ScalpelAttack());
        } else {
            isDone = true;
        }
    }
    
    /// <summary>
    /// i grows by 4 per second, so the fade takes about a quarter second: the scale halves and the
    /// alpha falls to zero. The object is then destroyed, and the inkCharge field afterwards
    /// compares equal to null under Unity's destroyed-object check.
    /// </summary>
    IEnumerator FadeOutInkBlob(GameObject inkCharge) {
        Vector3 startScale = inkCharge.transform.localScale;
        Color color = inkCharge.GetComponent<Renderer>().material.color;
        float i = 0.0f;
        while (i < 1.0f) {
            inkCharge.transform.localScale = (1.0f - i / 2.0f) * startScale;
            color = new Color(color.r, color.g, color.b, 1.0f - i);
            inkCharge.GetComponent<Renderer>().material.color = color;
            
            yield return null;
            i += 4.0f * Time.deltaTime;
        }
        color = new Color(color.r, color.g, color.b, 0.0f);
        inkCharge.GetComponent<Renderer>().material.color = color;
        Destroy(inkCharge);
    }
    
    private IEnumerator ScalpelAttack() {
        //First stage
        CreatorArms.FinalFightScalpel(true);
        CreatorArms.SetFinalFightParam(0.0f, 0.0f); // Reset scalpel shader
        // Starts at (1, -1), right of centre at the bottom edge of fight space, before any
        // tracking.
        finalFightParam = new Vector2(1.0f, -1.0f);
        CreatorArms.SetFinalFightParam(finalFightParam.x, finalFightParam.y);
        checkForRealFire = true;
        
        yield return new WaitForSeconds(1.0f);
        
        // For up to five seconds, the scalpel moves toward the player's screen position at 0.5
        // units per second. It stops early once it is within 0.02 of the player and move input is
        // below 0.1, that is, when the player is standing still at the scalpel.
        for (float i = 0.0f; i < 5.0f; i += Time.deltaTime) {
            Vector2 samParam = CalculateFightParam(Samuel.samuelTran.position);
            finalFightParam = Vector2.MoveTowards(finalFightParam, samParam, 0.5f * Time.deltaTime);
            CreatorArms.SetFinalFightParam(finalFightParam.x, finalFightParam.y);
            
            if (Vector2.Distance(finalFightParam, samParam) < 0.02f) {
                if (InkedInput.GetMoveDirection().magnitude < 0.1f) {
                    break;
                }
            }
            
            yield return null;
        }
        
        CreatorArms.FinalFightScalpelStab(true);
        yield return new WaitForSeconds(0.2f);
        
        Vector2 startCutParam = finalFightParam;
        // The cut sweeps +0.2 in x and -0.4 in y over about a quarter second, since i grows by 4
        // per second.
        Vector2 targetCutParam = finalFightParam + new Vector2(0.2f, -0.4f);
        for (float i = 0.0f; i < 1.0f; i += 4.0f * Time.deltaTime) {
            finalFightParam = Vector2.Lerp(startCutParam, targetCutParam, i);
            CreatorArms.SetFinalFightParam(finalFightParam.x, finalFightParam.y);
            yield return null;
        }
        CreatorArms.FinalFightScalpelStab(false);
        CreatorArms.FinalFightScalpel(false);
        Samuel.SamDie(SamuelDeathType.Spikes);
    }
    
    /// <summary>
    /// The burn effect, sound and subtitle start first. One frame later the arms' scalpel states
    /// are cleared, and after two seconds the scalpel object is placed.
    /// </summary>
    private IEnumerator EndAttack() {
        CreatorArms.FinalFightScalpelBurn();
        
        CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(audioClip3);
        
        if (subtitle3 != null) {
            subtitle3.Show();
        }
        
        yield return null;
        CreatorArms.FinalFightScalpel(false);
        CreatorArms.FinalFightScalpelStab(false);
        
        yield return new WaitForSeconds(2.0f);
        
        //Place the scalpel
        Vector3 scalpelPosition = dummyScalpel.transform.position;
        Vector3 raycastDirection = -CameraFollow.TowardsCamera(scalpelPosition); // Make it not go through floors
        RaycastHit hit;
        if (Physics.Raycast(scalpelPosition, raycastDirection, out hit)) {
            scalpelPosition = hit.point;
        }
        
        // The scalpel goes to the surface point found below the dummy, pushed 8 units toward the
        // camera.
        scalpel.transform.position = scalpelPosition + 8.0f * CameraFollow.TowardsCamera(dummyScalpel.transform.position);
        scalpel.transform.rotation = dummyScalpel.transform.rotation;
        
        // The dummy is hidden for two seconds, then shown again.
        dummyScalpel.GetComponent<Renderer>().enabled = false;
        yield return new WaitForSeconds(2.0f);
        dummyScalpel.GetComponent<Renderer>().enabled = true;
    }
    
    /// <summary>
    /// Maps screen pixels to -1..1 on each axis, then scales x by 1.5. On a 1920x1080 screen, pixel
    /// (1440, 270) gives x = (2880/1920 - 1) * 1.5 = 0.75 and y = 540/1080 - 1 = -0.5.
    /// </summary>
    private Vector2 CalculateFightParam(Vector3 worldPosition) {    
        Vector3 screenPosition = CameraFollow.mainCamera.WorldToScreenPoint(worldPosition);
        float x = (2.0f * screenPosition.x) / Screen.width - 1.0f;
        float y = (2.0f * screenPosition.y) / Screen.height - 1.0f;
        return new Vector2(x * 1.5f, y); // 1.5f hardcoded camera aspect ratio
    }

    public bool IsDone() {
        return isDone;
    }
    
    /// <summary>
    /// Passing true does nothing. Passing false stops every coroutine, destroys a leftover blob,
    /// parks the scalpel, clears the arms' scalpel states, shows the dummy and restarts the trigger
    /// wait.
    /// </summary>
    public void ResetPuzzle(bool newIsDone) {
        if (!newIsDone) {
            StopAllCoroutines();
            checkForRealFire = false;
            isDone = false;
            
            if (inkCharge != null) {
                Destroy(inkCharge);
            }
            
            if (attackWithScalpel) {
                // Moves the scalpel 5000 units along x, parking it there until EndAttack places it
                // again.
                scalpel.transform.position = 5000.0f * Vector3.right;
            }
            CreatorArms.FinalFightScalpel(false);
            CreatorArms.FinalFightScalpelStab(false);
            
            if (dummyScalpel) {
                dummyScalpel.GetComponent<Renderer>().enabled = true;
            }
            
            StartCoroutine(CheckTrigger());
        }
    }
}
