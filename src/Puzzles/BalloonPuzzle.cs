/*
 * Checks every frame until burnableFire reports that everything is burning while the player is
 * inside the box, then starts RaiseBalloon once. That switches the balloon, plays the engine sound
 * twice five seconds apart, removes control and checkpoint restart, and unlocks the achievement.
 * After balloon.duration it deactivates balloonDoor's object; control is not restored here.
 */
using UnityEngine;
using System.Collections;

public class BalloonPuzzle : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    
    public BurnableObject burnableFire;
    public SwitchableDoor balloon;
    public Collider balloonDoor;
    
    [FMODUnity.EventRef] public string soundClip = "event:/Inked/Act 2/Frostland/Balloon/Balloon engine";
    
    Bounds triggerBounds;
    /// <summary>
    /// Set before the coroutine starts, so Update launches it only once, and nothing in this class
    /// clears it.
    /// </summary>
    bool isDone;
    
    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    void Update() {
        if (!isDone) {
            // Both conditions must hold in the same frame; burning while the player is outside the
            // box does nothing until they step in.
            if (burnableFire.IsAllBurning() && triggerBounds.Contains(Samuel.samuelTran.position)) {
                isDone = true;
                StartCoroutine(RaiseBalloon());
            }
        }
    }
    
    IEnumerator RaiseBalloon() {
        balloon.OnSwitch(null);
        
        StartCoroutine(PlaySound());
        
        Samuel.samuelController.CanControl(false);
        InkedUI.SetCanRestartCheckpoint(false);
        
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_10);
        
        yield return new WaitForSeconds(balloon.duration);
        balloonDoor.gameObject.SetActive(false);
    }
    
    IEnumerator PlaySound() {
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
        
        yield return new WaitForSeconds(5.0f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
    }
}
