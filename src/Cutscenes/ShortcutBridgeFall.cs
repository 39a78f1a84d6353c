/*
 * When the player enters the box, removes control and drawing, deletes drawn objects, plays the
 * fall particles and dissolves the bridge. It then switches the player into the falling state and
 * hands the music to ShortcutBridgeFallMusic. The particles stop after three seconds, and after
 * seven the background level load is triggered.
 */
using UnityEngine;
using System.Collections;

public class ShortcutBridgeFall : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    
    public ParticleSystem fallParticles;
    public LoadLevelInBackground loadLevelInBackground;
    public GameObject bridge;
    
    public ShortcutBridgeFallMusic sbfm;

    private Bounds triggerBounds;

    void Start() {    
        fallParticles.Stop();
        
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }
    
    private IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
        
        InkedUI.ToggleSecret(false);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
        // High linear drag damps the player's rigidbody velocity for the rest of the fall.
        Samuel.samuelRigid.drag = 10.0f;
        
        Samuel.samuelController.CanControl(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        
        DrawnObjects.DeleteAllObjects();
        Samuel.samuelController.CanDraw(false);
        
        fallParticles.Play();
        StartCoroutine(InkedUtils.Dissolve(bridge, 1.0f, 1.0f));
        
        Samuel.ToggleFallingDown(true);
        sbfm.PlayMusic();
        
        yield return new WaitForSeconds(3.0f);
        fallParticles.Stop();
        
        yield return new WaitForSeconds(4.0f);
        
        // Control, drawing and checkpoint restart are not restored in this file, so the sequence
        // ends with the level load.
        loadLevelInBackground.ActivateTrigger();
    }
}
