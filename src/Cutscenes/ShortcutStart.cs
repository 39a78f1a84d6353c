using UnityEngine;
using System.Collections;

public class ShortcutStart : RememberIsDone
{
    public float animationDuration;

    public Transform dummySamuelMainTransform;
    public Transform dummyBuddyMainTransform;
    public GameObject[] dummyObjects;
    public Transform buddyTarget;
    
    private bool isDone = false;
    
    void Start() {
        foreach (GameObject go in dummyObjects) {
            go.SetActive(false);
        }
        
        // Checked only once at Start, with no polling. A player further away skips the cutscene
        // unless a checkpoint load calls Start again.
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < 5.0f) {
            StartCoroutine(PlayCutscene());
        }
    }
    
    private IEnumerator PlayCutscene() {
        yield return new WaitForSeconds(0.1f);
        
        InkedUI.SetCanRestartCheckpoint(false);
        Samuel.SetSamuelVisible(false);
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        
        foreach (GameObject go in dummyObjects) {
            go.SetActive(true);
        }
        
        // The fade and animation wait until the game is unpaused.
        while (InkedUIMenu.IsPaused()) {
            yield return null;
        }
        
        InkedUI.ToggleCutsceneFade(true);
        
        DrawnObjects.DeleteAllObjects();
        // Clears a cancel trigger that OnCheckpointLoad may have left set, so it cannot interrupt
        // the new animation.
        GetComponent<Animator>().ResetTrigger("CancelShortcutBuddy");
        GetComponent<Animator>().SetTrigger("ShortcutBuddy");
        
        // If animationDuration is under 0.5, this wait is effectively zero.
        yield return new WaitForSeconds(animationDuration - 0.5f);
        Samuel.CutsceneIdle();
        
        yield return new WaitForSeconds(0.5f);
        
        Samuel.SetSamuelVisible(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        Samuel.samuelController.CanDraw(true);
        
        // Runs after control returns but in the same frame, before the dummies are hidden.
        Samuel.samuelTran.position = dummySamuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = dummySamuelMainTransform.rotation;
        Buddy.buddyTran.position = dummyBuddyMainTransform.position + 0.1958f * Vector3.down;
        Buddy.buddyTran.rotation = dummyBuddyMainTransform.rotation;
        
        foreach (GameObject go in dummyObjects) {
            go.SetActive(false);
        }

        yield return StartCoroutine(Buddy.buddyController.MoveToPositionIE(buddyTarget.position, 1.0f));
        InkedUI.SetCanRestartCheckpoint(true);
        isDone = true;
        
        yield break;
    }

    public override bool IsDone() {
        return isDone;
    }
    
    public override void OnCheckpointLoad(bool newIsDone) {
        // isDone takes the checkpoint value in both cases, but only false resets the scene.
        isDone = newIsDone;
        
        if (!newIsDone) {
            StopAllCoroutines();

            GetComponent<Animator>().SetTrigger("CancelShortcutBuddy");
            
            foreach (GameObject go in dummyObjects) {
                go.SetActive(false);
            }
            
            Start();
        }
    }
}
