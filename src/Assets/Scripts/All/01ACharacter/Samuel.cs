/*
 * Drives the single player character, publishing itself and its parts through static fields so
 * other code can call its static methods without holding a reference. Awake fills those statics,
 * so every static method depends on Awake having run first. Update sizes the child shadow
 * projector by the distance to the ground and switches the turbine blow force when Sam steps onto
 * or off ice. Damage goes through SamHurt, where a second hit inside the window calls SamDie.
 * SamDie releases whatever Sam holds, snaps to or rides, then picks a death sequence by type, and
 * each sequence ends in SamDieBlackout, which reloads the local save. SamRedraw later revives Sam
 * at respawnPos and points the camera back at him.
 */
using UnityEngine;
using System.Collections;
using System;
using FMODUnity;
using FMOD.Studio;

public class Samuel : MonoBehaviour {

    public GameObject samHat;
    public GameObject samPen;
    public GameObject samRightHand;
    public GameObject deathSplatterPrefab;
    /// <summary>
    /// Child Projector cached in Awake and used by Update; SetSamuelVisible and ToggleProjector
    /// look it up again with GetComponentInChildren instead of using this field.
    /// </summary>
    private Projector projector;

    /// <summary>
    /// These statics come from the one instance in Awake, so a second Samuel in the scene would
    /// overwrite them with its own objects.
    /// </summary>
    public static GameObject samuel;
    public static GameObject hat;
    public static GameObject pen;
    public static GameObject rightHand;
    public static Rigidbody samuelRigid;
    public static Samuel samuelScript;
    /// <summary>
    /// Gate for SamHurt and SamDie. SamDie clears it; Awake and SamRedraw set it again.
    /// </summary>
    public static bool isAlive;

    /// <summary>
    /// Set only through SetRespawnPosition; SamRedraw places Sam on the ground found below this
    /// point.
    /// </summary>
    public static Vector3 respawnPos;

    public static Transform samuelTran;
    public static SamuelController samuelController;

    /// <summary>
    /// The current pickable, snap-on and platform carrier come from Pick, SnapOn and PlatformCarry.
    /// Death, redraw, ReleaseObjects and OnDestroy call their release methods but do not null these
    /// fields here.
    /// </summary>
    private static Pickable pick;
    private static SnapOnBase snapOn;
    private static PlatformCarryObject platformCarryObject;
    /// <summary>
    /// Time of the last first hit. The value -5 lies more than 5 seconds in the past for any
    /// Time.time above zero, so the next SamHurt counts as a new first hit.
    /// </summary>
    private static float lastTimeHurt;
    /// <summary>
    /// BlowableObject turbine force read in Start; Update writes it back when Sam leaves ice.
    /// </summary>
    private float startTurbineBlowForce;

    /// <summary>
    /// Last known ice state, so the blow force is written only when that state changes rather than
    /// every frame.
    /// </summary>
    private bool isOnIce;

    [EventRef]
    public string fallClip = "event:/Inked/General/Sam/Fall";

    [EventRef]
    public string splatClip = "event:/Inked/General/Sam/Splat";

    /// <summary>
    /// Created once in Start and reused: fallEvent by FallInHoleIE, splatEvent by SamDie.
    /// </summary>
    private static EventInstance fallEvent;
    private static EventInstance splatEvent;

	void Awake ()
    {
        samuelScript = this;
        samuel = gameObject;
        samuelTran = gameObject.transform;

        hat = samHat;
        pen = samPen;
        rightHand = samRightHand;

        samuelRigid = GetComponent<Rigidbody>();

        isAlive = true;
        lastTimeHurt = -5;
        samuelController = GetComponent<SamuelController>();

        // The pen trail stays off except during the 0.6 second window opened by CreateObjectIE.
        if (pen.GetComponentInChildren<TrailRenderer>() != null)
        {
            pen.GetComponentInChildren<TrailRenderer>().enabled = false;
        }

        projector = GetComponentInChildren<Projector>();
    }

    void Start()
    {
        fallEvent = RuntimeManager.CreateInstance(fallClip);
        splatEvent = RuntimeManager.CreateInstance(splatClip);

        // Both sounds are placed at the camera's current position, not at Sam. SamDie and
        // FallInHoleIE refresh this position before each start.
        FMOD.ATTRIBUTES_3D attrib = new FMOD.ATTRIBUTES_3D();
        attrib.position.x = CameraFollow.cameraFollow.transform.position.x;
        attrib.position.y = CameraFollow.cameraFollow.transform.position.y;
        attrib.position.z = CameraFollow.cameraFollow.transform.position.z;

        fallEvent.set3DAttributes(attrib);
        splatEvent.set3DAttributes(attrib);

        // Needs a BlowableObject on the same object; without one, GetComponent returns null and
        // this line throws.
        startTurbineBlowForce = GetComponent<BlowableObject>().blowForceTurbine;
    }

    void Update()
    {
        RaycastHit projectorHit;
        // The ray starts 0.1 above the pivot so ground Sam stands on is still hit. It reaches 100
        // units on all layers (-1) and skips triggers.
        if (Physics.Raycast(transform.position + (Vector3.up * 0.1f), Vector3.down, out projectorHit, 100f, -1, QueryTriggerInteraction.Ignore))
        {
            // Example: ground 3 units below gives a far plane of nearClipPlane + 6.5. With no hit,
            // the far plane shrinks to nearClipPlane + 0.5.
            projector.farClipPlane = projector.nearClipPlane + 0.5f + (2f * projectorHit.distance);
        }
        else
        {
            projector.farClipPlane = projector.nearClipPlane + 0.5f;
        }

        // Ice Stuff
        if (!isOnIce && IceArea.IsSamOnIce())
        {
            // On the frame Sam enters ice, the turbine force becomes a fixed 20. The else branch
            // restores the force read in Start when he leaves.
            isOnIce = true;
            GetComponent<BlowableObject>().blowForceTurbine = 20f;
        }
        else
        if (isOnIce && !IceArea.IsSamOnIce())
        {
            isOnIce = false;
            GetComponent<BlowableObject>().blowForceTurbine = startTurbineBlowForce;
        }
    }

    /// <summary>
    /// A first hit starts the hurt overlay. A hit more than 1 and at most 5 seconds later kills. A
    /// hit within 1 second is ignored. Example: hurt at t=10; at t=10.5 nothing happens; at t=12
    /// the gap of 2 is over 1, so Sam dies; at t=16 instead, the gap of 6 is over 5, so it counts
    /// as a new first hit.
    /// </summary>
    public static void SamHurt(SamuelDeathType samuelDeathType)
    {
        if (Cheats.useGodMode)
        {
            return;
        }

        if (!isAlive)
        {
            return;
        }

        if (Time.time - lastTimeHurt > 5)
        {
            lastTimeHurt = Time.time;

            // The coroutine receives this hit's timestamp so it can tell whether a later hit or
            // death has replaced it.
            samuelScript.StartCoroutine(samuelScript.SamHurtCheck(lastTimeHurt));

            InkedInput.VibrateJoystick(samuelScript, 0.5f, 0.2f);

            if (samuelDeathType == SamuelDeathType.Spikes)
            {
                // Spikes and HardFall also play an animation. HardFall removes control for 2.3
                // seconds.
                samuel.GetComponent<Animator>().SetTrigger("RepelSpike");
            }  
            else
            if (samuelDeathType == SamuelDeathType.HardFall)
            {
                samuel.GetComponent<Animator>().SetTrigger("FallToGround");
                samuelController.CanControl(false);
                samuelController.StartCoroutine(samuelController.DelayedCanControlIE(2.3f, true));
            }

            // This is a separate check from the one above: Gasplant shows the swamp overlay and
            // every other type shows the generic one.
            if (samuelDeathType == SamuelDeathType.Gasplant)
            {
                InkedUI.ToggleSamHurtSwamp(true);
            }
            else
            {
                InkedUI.ToggleSamHurt(true);
            }
             
		}
        else
        if (Time.time - lastTimeHurt > 1)
        {
            // Resetting to -5 makes the first hit after respawn a first hit again, not a second
            // one.
            lastTimeHurt = -5f;

            // All four overlay variants are cleared, since any of them may be showing.
            InkedUI.ToggleSamHurt(false);
            InkedUI.ToggleSamHurtSwamp(false);
            InkedUI.ToggleSamHurtDesert(false);
            InkedUI.ToggleSamHurtFrostland(false);

			SamDie(samuelDeathType);

		}
    }

    /// <summary>
    /// After 3 seconds the overlays are cleared only if lastTimeHurt still matches, that is, no
    /// newer first hit and no death reset happened meanwhile. The timestamp stays, so a second hit
    /// 4 seconds in still kills after the overlay is gone.
    /// </summary>
    public IEnumerator SamHurtCheck(float currentLastTimeHurt)
    {
        yield return new WaitForSeconds(3f);

        if (currentLastTimeHurt == lastTimeHurt)
        {
            InkedUI.ToggleSamHurt(false);
            InkedUI.ToggleSamHurtSwamp(false);
            InkedUI.ToggleSamHurtDesert(false);
            InkedUI.ToggleSamHurtFrostland(false);
        }
    }

    public static void SamDie(SamuelDeathType samuelDeathType)
    {
        if (Cheats.useGodMode)
        {
            return;
        }

        if (!isAlive)
        {
            return;
        }

        // Marking Sam dead first stops repeated calls during the death sequence from running it
        // again.
        isAlive = false;

        // Checkpoint restart stays off until the end of SamRedraw.
        InkedUI.SetCanRestartCheckpoint(false);


        if (pick != null)
        {
            pick.DropPickable();
        }

        if (snapOn != null)
        {
            snapOn.CancelSnapOnImmediate();
        }

        if (CrocCage.currentCage != null)
        {
            CrocCage.currentCage.SamuelDie();
        }

        if (platformCarryObject != null)
        {
            platformCarryObject.SamDie();
        }

        if (CameraZoomArea.currentArea != null)
        {
            CameraZoomArea.currentArea.ResetIsIn();
        }

        Sketch.CancelSketch();

        // The enum's zero value takes the falling-in-a-hole path.
        if (samuelDeathType == default(SamuelDeathType))
        {
            FallInHole();
        }
        else
        if (samuelDeathType == SamuelDeathType.Drown || samuelDeathType == SamuelDeathType.DrownOverhead)
        {
            DeathDrown(samuelDeathType);
        }
        else
        if (samuelDeathType == SamuelDeathType.ForestTree)
        {
            DeathForestTree();
        }
        else
        {
            // Every remaining type hides the model, spawns the splatter one unit above Sam's
            // position, starts the blackout and plays the splat sound.
            SetSamuelVisible(false);
            // HARD FALL GROUND CRUSH TO FLAT!, DEFAULT

            Instantiate(samuelScript.deathSplatterPrefab, samuel.transform.position + Vector3.up, samuelScript.deathSplatterPrefab.transform.rotation);

            // Static methods cannot start coroutines, so the blackout runs on the stored instance.
            samuelScript.StartCoroutine(samuelScript.SamDieBlackout());

            // SPLAT SOUND
            FMOD.ATTRIBUTES_3D attrib = new FMOD.ATTRIBUTES_3D();
            attrib.position.x = CameraFollow.cameraFollow.transform.position.x;
            attrib.position.y = CameraFollow.cameraFollow.transform.position.y;
            attrib.position.z = CameraFollow.cameraFollow.transform.position.z;
            splatEvent.set3DAttributes(attrib);
            splatEvent.start();
        }

        if (samuelDeathType == SamuelDeathType.HardKick)
        {
            // HardKick also turns the capsule into a trigger, on top of the sequence chosen above.
            samuel.GetComponent<CapsuleCollider>().isTrigger = true;
        }

        if (samuelDeathType == SamuelDeathType.Drown || samuelDeathType == SamuelDeathType.DrownOverhead)
        {
            // The drown count is saved on every drown. The unlock call is made on each drown once
            // the count reaches 15.
            RememberAchievements.achievementsData.drownCount++;
            RememberAchievements.SaveData();

            if (RememberAchievements.achievementsData.drownCount >= 15)
            {
                SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_SKILL_4);
            }
        }

        InkedInput.VibrateJoystick(samuelScript, 1f, 0.2f);
    }

    /// <summary>
    /// Every death path ends here. It clears drawn objects of all three colours, blocks input,
    /// closes the eyes over 1.5 seconds, waits 2 seconds, reloads the local save, reopens the eyes
    /// and restores input. After another 0.5 seconds it calls CreatorArms.Drawn.
    /// </summary>
    private IEnumerator SamDieBlackout() 
	{
		ObjectsScript.objectsScript.DeleteAllBlue ();
		ObjectsScript.objectsScript.DeleteAllGreen ();
		ObjectsScript.objectsScript.DeleteAllRed ();

        samuelController.CanControl(false);
        EyeBlink.CloseEyes(1.5f);
		yield return new WaitForSeconds (2f);

        InkedSaveLoad.LoadLocal();

		EyeBlink.OpenEyes (1.5f);
        samuelController.CanControl(true);


        yield return new WaitForSeconds(0.5f);
		CreatorArms.Drawn ();

	}

    public static void FallInHole()
    {
        // Sam is forced airborne and input is blocked so he drops without player control.
        samuelController.ForceAirborne(true);
        samuelController.CanControl(false);

        samuelScript.StartCoroutine(samuelScript.FallInHoleIE());
    }

    public IEnumerator FallInHoleIE()
    {
        // Targeting the camera at its own transform freezes it, so Sam falls out of view.
        CameraFollow.cameraFollow.SetTarget(CameraFollow.cameraFollow.transform);

        // FALL SOUND
        FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();

        attributes.position.x = CameraFollow.cameraFollow.transform.position.x;
        attributes.position.y = CameraFollow.cameraFollow.transform.position.y;
        attributes.position.z = CameraFollow.cameraFollow.transform.position.z;

        fallEvent.set3DAttributes(attributes);
        fallEvent.start();

        // Timeline: the fall sound starts at 0 s, the blackout starts at 1 s, and the sound fades
        // out at 2 s while the eyes are closing.
        yield return new WaitForSeconds(1f);
        StartCoroutine(SamDieBlackout());
        yield return new WaitForSeconds(1f);

        fallEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public static void DeathDrown(SamuelDeathType samuelDeathType)
    {
        samuelScript.StartCoroutine(samuelScript.DeathDrownIE(samuelDeathType));
    }

    public IEnumerator DeathDrownIE(SamuelDeathType samuelDeathType)
    {
        samuelController.CanControl(false);
        // Kinematic with zero velocity keeps the body still while the drowning animation plays.
        samuelRigid.isKinematic = true;
        samuelRigid.velocity = Vector3.zero;

        if (samuelDeathType == SamuelDeathType.Drown)
        {
            samuel.GetComponent<Animator>().SetTrigger("DeathDrown");
            RuntimeManager.PlayOneShot(InkedPrefabs.inkedPrefabs.waterHitClip, CameraFollow.cameraFollow.transform.position);
            // The blackout waits 4 seconds for a normal drown and 5 for an overhead drown. Any
            // other type would go straight to the blackout.
            yield return new WaitForSeconds(4f);
        }  
        else
        if (samuelDeathType == SamuelDeathType.DrownOverhead)
        {
            samuel.GetComponent<Animator>().SetTrigger("DeathDrownOverhead");
            RuntimeManager.PlayOneShot(InkedPrefabs.inkedPrefabs.waterHitClip, CameraFollow.cameraFollow.transform.position);
            yield return new WaitForSeconds(5f);
        }

        StartCoroutine(SamDieBlackout());
        yield return new WaitForSeconds(1f);
    }

    public static void DeathForestTree()
    {
        // Turns off the behind-wall effect and the collider; SamRedraw turns the effect back on.
        samuel.GetComponent<BehindTheWallEffect>().effectEnabled = false;
        samuel.GetComponent<CapsuleCollider>().enabled = false;

        samuelController.CanControl(false);

        samuelScript.StartCoroutine(samuelScript.DeathForestTreeIE());        
    }

    public IEnumerator DeathForestTreeIE()
    {
        CameraFollow.cameraFollow.SetTarget(CameraFollow.cameraFollow.transform);

        // The camera is frozen for one second before the blackout starts.
        yield return new WaitForSeconds(1f);

        StartCoroutine(SamDieBlackout());
    }

    /// <summary>
    /// Revives Sam by resetting physics, the controller, scale and position, then runs the same
    /// release steps as SamDie and shows him again.
    /// </summary>
    public static void SamRedraw()
    {
        isAlive = true;

		samuel.GetComponent<Rigidbody> ().isKinematic = false;
        samuel.GetComponent<Rigidbody>().drag = 0.1f;

		samuel.GetComponent<Rigidbody> ().velocity = Vector3.zero;

        samuelController.SamRedraw();

        samuel.transform.localScale = Vector3.one;

        samuel.transform.position = respawnPos;

        // FIND GROUND
        samuel.transform.parent = null;
        // The ray starts 0.05 above respawnPos and reaches 100 down. If nothing is hit, Sam stays
        // at respawnPos itself.
        RaycastHit groundHit;
        if (Physics.Raycast(respawnPos + (Vector3.up * 0.05f), Vector3.down, out groundHit, 100f, -1, QueryTriggerInteraction.Ignore))
        {
            samuel.transform.position = groundHit.point;
        }

        if (pick != null)
        {
            pick.DropPickable();
        }

        if (snapOn != null)
        {
            snapOn.CancelSnapOnImmediate();
        }

        if (CrocCage.currentCage != null)
        {
            CrocCage.currentCage.SamuelDie();
        }

        if (platformCarryObject != null)
        {
            platformCarryObject.SamDie();
        }

        if (CameraZoomArea.currentArea != null)
        {
            CameraZoomArea.currentArea.ResetIsIn();
        }

        // The zoom area is reset once before and once after Sam is shown again.
        SetSamuelVisible(true);

        if (CameraZoomArea.currentArea != null)
        {
            CameraZoomArea.currentArea.ResetIsIn();
        }

        // The camera is retargeted and its size and offset are reset. It then jumps straight to
        // Sam so it does not pan from the death spot.
        CameraFollow.cameraFollow.SetTarget(samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
        CameraFollow.SetTargetOffset(Vector3.zero);
        CameraFollow.cameraFollow.transform.position = samuelTran.position;

        samuel.GetComponent<BehindTheWallEffect>().effectEnabled = true;

        InkedUI.ToggleCutsceneFade(false);

        InkedUI.SetCanRestartCheckpoint(true);
    }

    public static void SetRespawnPosition(Vector3 newRespawnPosition)
    {
        respawnPos = newRespawnPosition;
    }

    public static void SetSamuelVisible(bool isVisible)
    {
        // Pen and hat must each carry a MeshRenderer. Only the first SkinnedMeshRenderer and the
        // first Projector found in the children are toggled.
        pen.GetComponent<MeshRenderer>().enabled = isVisible;
        hat.GetComponent<MeshRenderer>().enabled = isVisible;
        samuel.GetComponentInChildren<SkinnedMeshRenderer>().enabled = isVisible;
        samuel.GetComponentInChildren<Projector>().enabled = isVisible;
    }

    public static void ToggleProjector(bool isEnabled)
    {
        samuel.GetComponentInChildren<Projector>().enabled = isEnabled;

    }

    public static void Pick(Pickable newPickable)
    {
        pick = newPickable;
    }

    /// <summary>
    /// Chooses the animator bool from the snap-on subtype. A wheel sets its own bool only in the
    /// OnWell phase and the generic SnapOn bool otherwise. Passing null clears all five bools, as
    /// long as Sam exists.
    /// </summary>
    public static void SnapOn(SnapOnBase newSnapOn)
    {
        snapOn = newSnapOn;

        if (newSnapOn != null)
        {
            if (newSnapOn is SnapOnSpinner)
            {
                samuel.GetComponent<Animator>().SetBool("SnapOnSpinner", true);
            }
            else
            if (newSnapOn is SnapOnWinch)
            {
                samuel.GetComponent<Animator>().SetBool("SnapOnWinch", true);
            }
            else
            if (newSnapOn is SnapOnLadder)
            {
                samuel.GetComponent<Animator>().SetBool("SnapOnLadder", true);
            }
            else
            if (newSnapOn is SnapOnWheel)
            {
                if (((SnapOnWheel)newSnapOn).wheelPhase == SnapOnWheel.WheelPhase.OnWell)
                {
                    samuel.GetComponent<Animator>().SetBool("SnapOnWheel", true);
                }
                else
                {
                    samuel.GetComponent<Animator>().SetBool("SnapOn", true);
                }
            }
            else
            {
                samuel.GetComponent<Animator>().SetBool("SnapOn", true);
            }

            // Quick Fix - so Sam does not end up not being able to do sketching after SnapOnWheel, or hit Camera Switch Bugs
            Sketch.CancelSketch();
        }
        else
        if (samuel != null)
        {
            samuel.GetComponent<Animator>().SetBool("SnapOn", false);
            samuel.GetComponent<Animator>().SetBool("SnapOnSpinner", false);
            samuel.GetComponent<Animator>().SetBool("SnapOnWinch", false);
            samuel.GetComponent<Animator>().SetBool("SnapOnLadder", false);
            samuel.GetComponent<Animator>().SetBool("SnapOnWheel", false);
        }
    }

    /// <summary>
    /// Drops the held pickable and cancels the snap-on without marking Sam dead.
    /// </summary>
    public static void ReleaseObjects()
    {
        if (pick != null)
        {
            pick.DropPickable();
        }

        if (snapOn != null)
        {
            snapOn.CancelSnapOnImmediate();
        }
    }

    public static void PlatformCarry(PlatformCarryObject newPlatformCarry)
    {
        // The previous carrier is told SamDie before it is replaced, even when the new value is
        // null or the same object.
        if (platformCarryObject != null)
        {
            platformCarryObject.SamDie();
        }

        platformCarryObject = newPlatformCarry;
    }

    public static void CreateObject()
    {   
        samuelScript.StartCoroutine(samuelScript.CreateObjectIE());
    }

    private IEnumerator CreateObjectIE()
    {
        samuel.GetComponent<Animator>().SetTrigger("CreateObject");
        // The integer overload of Random.Range excludes its maximum, so DrawParam gets 0, 1, 2 or
        // 3.
        samuel.GetComponent<Animator>().SetFloat("DrawParam", UnityEngine.Random.Range(0, 4));

        if (pen.GetComponentInChildren<TrailRenderer>() != null)
        {
            pen.GetComponentInChildren<TrailRenderer>().enabled = true;
        }

        // The pen trail shows for 0.6 seconds of the drawing animation.
        yield return new WaitForSeconds(0.6f);

        if (pen.GetComponentInChildren<TrailRenderer>() != null)
        {
            pen.GetComponentInChildren<TrailRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// The methods from here to ToggleUphillSlide only set an animator trigger or bool; any
    /// movement they cause comes from the Animator.
    /// </summary>
    public static void AbsorbObject()
    {
        samuel.GetComponent<Animator>().SetTrigger("AbsorbObject");
    }

    public static void PushObject()
    {
        samuel.GetComponent<Animator>().SetTrigger("Push");
    }

    public static void PullLever()
    {
        samuel.GetComponent<Animator>().SetTrigger("Lever");

    }

    public static void GuardedTurn180()
    { 
        samuel.GetComponent<Animator>().SetTrigger("GuardedTurn180");

    }

    public static void CutsceneIdle()
    {      
        samuel.GetComponent<Animator>().SetTrigger("CutsceneIdle");
    }

    public static void ToggleSurfLoop(bool isSurfing)
    { 
        samuel.GetComponent<Animator>().SetBool("IsSurfing", isSurfing);
    }

    public static void ToggleSlideOnButt(bool isSliding)
    {
        samuel.GetComponent<Animator>().SetBool("SlideOnButt", isSliding);
    }

    public static void ToggleCarryTumbleweed(bool isCarrying)
    {
        samuel.GetComponent<Animator>().SetBool("CarryTumbleweed", isCarrying);
    }

    public static void ToggleSwampBoat(bool isIn)
    {
        samuel.GetComponent<Animator>().SetBool("SwampBoat", isIn);
    }

    public static void ToggleFallingDown(bool isFalling)
    {
        samuel.GetComponent<Animator>().SetBool("FallingDown", isFalling);
    }
   
    public static void TriggerBlackInkMonolith()
    {
        samuel.GetComponent<Animator>().SetTrigger("BlackInkMonolith");
    }

    public static void ToggleQuakeAndFall(bool isQuakeAndFall)
    {
        samuel.GetComponent<Animator>().SetBool("QuakeAndFall", isQuakeAndFall);
    }

    public static void ToggleUphillSlide(bool isUphillSlide)
    {
        samuel.GetComponent<Animator>().SetBool("UphillSlide", isUphillSlide);
               
    }

    /// <summary>
    /// Control is removed for 1 second and Sam is pushed horizontally away from the spike. The
    /// direction is normalized before y is zeroed. Example: an offset of (0,1,1) normalizes to
    /// (0,0.707,0.707), so the push is about 2.12 rather than 3.
    /// </summary>
    public static void SamSpike(Transform spikeTransform)
    {
        samuelController.CanControl(false);
        samuelController.StartCoroutine(samuelController.DelayedCanControlIE(1f, true));

        Vector3 thrustDir = (samuelTran.position - spikeTransform.position).normalized;
        thrustDir.y = 0f;

        samuel.GetComponent<Rigidbody>().AddForce(3f * thrustDir, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Runs the same release steps as SamDie and clears the snap-on bools. The last bool is set
    /// through the static samuel rather than GetComponent.
    /// </summary>
    void OnDestroy()
    {
		if (pick != null) 
		{
            pick.DropPickable();
		}

        if (snapOn != null)
        {
            snapOn.CancelSnapOnImmediate();
        }

        if (CrocCage.currentCage != null)
        {
            CrocCage.currentCage.SamuelDie();
        }

        if (platformCarryObject != null)
        {
            platformCarryObject.SamDie();
        }

        if (CameraZoomArea.currentArea != null)
        {
            CameraZoomArea.currentArea.ResetIsIn();
        }

        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().SetBool("SnapOn", false);
            GetComponent<Animator>().SetBool("SnapOnSpinner", false);
            GetComponent<Animator>().SetBool("SnapOnWinch", false);
            GetComponent<Animator>().SetBool("SnapOnLadder", false);
            samuel.GetComponent<Animator>().SetBool("SnapOnWheel", false);
        }
    }
}
