/*
 * Plays a fixed cutscene when the player enters a box. Control and drawing are removed, the player
 * walks and turns to samTargetTransform, and FMOD events play. After a 12-second wait,
 * ChargeMovement spawns black particles, fades blackCharge and fires a creation projectile at the
 * player. A white circle then expands and the player's texture turns black. Five seconds later the
 * player is teleported, the circle is moved by the same offset, and it fades before control
 * returns. PlayAbsorb runs alongside and sets "Absorb" 13 seconds after it starts, about one
 * second into ChargeMovement, as the blob fade begins.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0219

public class BlackChargeMonolith : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    
    public Transform samTargetTransform;
    public Transform samTeleportTransform;
    public Transform whiteCircle;
    public Transform blackCharge;
    public Transform cameraTarget;
    public FMODUnity.StudioEventEmitter eventEmitter;

    [FMODUnity.EventRef] public string soundClipSpark = "event:/Inked/Act 3/Misc/Black ink spark";
    
    Bounds triggerBounds;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }
    
    private IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
        
        InkedUI.SetCanRestartCheckpoint(false);
        InkedUI.ToggleCutsceneFade(true);
        
        CameraFollow.cameraFollow.SetTarget(cameraTarget);
        CameraFollow.cameraFollow.SetCameraSize(8.0f);
        
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        Samuel.samuelController.ForceWalk(true);
        
        DrawnObjects.DeleteAllObjects();
        
        // Each yield waits for its coroutine to finish, so the rotation starts only after the walk
        // ends.
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(samTargetTransform.position, 1.0f, false));
        yield return StartCoroutine(Samuel.samuelController.MoveToRotationIE(samTargetTransform.rotation, 1.0f));
        
        Samuel.TriggerBlackInkMonolith();
        
        Samuel.samuelController.IsLowGravity(false);
        
        eventEmitter.SetParameter("Animation", 7);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipSpark, transform.position);
        
        // Not awaited, so its 13-second timer overlaps the 12-second wait below.
        StartCoroutine(PlayAbsorb());
        
        yield return new WaitForSeconds(12.0f);

        yield return StartCoroutine(ChargeMovement());
        
        InkedUI.ToggleCutsceneFade(false);
        
        // White circle expands
        Vector3 startScale = Vector3.zero;
        Vector3 endScale = 20.0f * Vector3.one;
        // i grows by 3 per second, so the circle grows from nothing to scale 20 in about a third
        // of a second.
        for (float i = 0.0f; i < 1.0f; i += 3.0f * Time.deltaTime) {
            whiteCircle.transform.localScale = Vector3.Lerp(startScale, endScale, i);
            yield return null;
        }
        
        SamMorph.samMorph.SetTex(SamMorph.SamTextureType.BLACK);
        
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
        
        yield return new WaitForSeconds(5.0f);
        
        // Teleport sam
        whiteCircle.position += (samTeleportTransform.position - Samuel.samuelTran.position);
        Samuel.samuelTran.position = samTeleportTransform.position;
        
        // White circle disappears
        Renderer whiteCircleR = whiteCircle.GetComponent<Renderer>();
        Color startColor = Color.white;
        Color endColor = Color.white;
        endColor.a = 0.0f;
        // At 0.5 per second, the fade to transparent takes about two seconds.
        for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
            whiteCircleR.material.color = Color.Lerp(startColor, endColor, i);
            yield return null;
        }
        
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_12);
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        Samuel.samuelController.ForceWalk(false);
        InkedUI.SetCanRestartCheckpoint(true);
    }
    
    private IEnumerator ChargeMovement() {
        // The first particle sits 10 units toward the camera from the charge, and the second sits
        // 20 units toward it plus a fixed offset. Both have their start colour forced to black.
        GameObject particle1 = Instantiate(InkedPrefabs.inkedPrefabs.inkChargePickupParticlePrefab, blackCharge.position + 10.0f * CameraFollow.TowardsCamera(blackCharge.position), Quaternion.identity);
        particle1.GetComponent<ParticleSystem>().startColor = Color.black;
        
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(FadeOutInkBlob());
        
        yield return new WaitForSeconds(1.0f);
        GameObject particle2 = Instantiate(InkedPrefabs.inkedPrefabs.inkChargePickupLoopParticlePrefab, blackCharge.position + 20.0f * CameraFollow.TowardsCamera(blackCharge.position) + new Vector3(0.4f, 0.0f, 0.5f), Quaternion.identity);
        particle2.GetComponent<ParticleSystem>().startColor = Color.black;
        
        yield return new WaitForSeconds(1.0f);
        GameObject projectile = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
        // The projectile travels from the second particle's position to a point 2.5 units above
        // the player.
        projectile.GetComponent<ObjectCreationProjectile>().Setup(particle2.transform.position, Samuel.samuelTran.position + 2.5f * Vector3.up, 0.0f, false, 3);
        
        yield return new WaitForSeconds(0.5f);
    }
    
    /// <summary>
    /// Runs for about two seconds at 0.5 per second, halving the scale and lowering the alpha. The
    /// object is left in place rather than destroyed.
    /// </summary>
    IEnumerator FadeOutInkBlob() {
        Vector3 startScale = blackCharge.localScale;
        Color color = blackCharge.GetComponent<Renderer>().material.color;
        float i = 0.0f;
        while (i < 1.0f) {
            blackCharge.localScale = (1.0f - i / 2.0f) * startScale;
            color.a = 1.0f - i;
            blackCharge.GetComponent<Renderer>().material.color = color;
            
            yield return null;
            i += 0.5f * Time.deltaTime;
        }
    }
    
    IEnumerator PlayAbsorb() {
        yield return new WaitForSeconds(13.0f);
        eventEmitter.SetParameter("Absorb", 1);
    }
}
