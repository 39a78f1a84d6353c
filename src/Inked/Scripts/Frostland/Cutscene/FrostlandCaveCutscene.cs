/*
 * Plays the cave scene once Samuel comes within 10 units, and takes part in checkpoint saving
 * through IsDone and OnCheckpointLoad. The trigger coroutine quiets the wind, hides Samuel and
 * shows the props, waits out any pause, then starts the animation with music a second later. After
 * animationDuration it places Buddy and Samuel on their marks and sets isDone. A checkpoint load
 * that is not done stops all of this, cancels the animation and waits for the trigger again.
 */
using FMODUnity;
using UnityEngine;
using System.Collections;

public class FrostlandCaveCutscene : RememberIsDone
{
    public float animationDuration;
    public Transform samuelMainTransform;
    public Transform buddyMainTransform;
    public GameObject[] cutsceneObjects;
    public StudioEventEmitter eventEmitter;
    public StudioEventEmitter windEmitter;

    /// <summary>
    /// isDone is what checkpoints store. isStarted records whether the scene has ever begun, so a
    /// load knows to move Buddy away.
    /// </summary>
    private bool isDone;
    private bool isStarted;

    private void Start()
    {
        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(false);
        }

        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger()
    {
        while (Vector3.Distance(Samuel.samuelTran.position, transform.position) > 10f)
        {
            yield return null;
        }
        
        yield return new WaitForSeconds(0.1f);
        windEmitter.SetParameter("Intensity", 0f);
        windEmitter.SetParameter("Howling", 0f);
        windEmitter.SetParameter("Indoor", 0f);

        InkedUI.SetCanRestartCheckpoint(false);
        isStarted = true;
        Samuel.SetSamuelVisible(false);
        InkedUI.ToggleCutsceneFade(true);
        DrawnObjects.DeleteAllObjects();
        
        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(true);
        }
        
        CameraFollow.cameraFollow.SetCameraSize(5f);
        
        // The animation and the control lock are held back while the menu is paused. The props are
        // already visible at this point.
        while (InkedUIMenu.IsPaused())
        {
            yield return null;
        }

        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        // Clears any cancel trigger left pending by a checkpoint load, so it cannot stop the new
        // run.
        GetComponent<Animator>().ResetTrigger("CancelAct2FrostlandCave");
        GetComponent<Animator>().SetTrigger("Act2FrostlandCave");

        StartCoroutine(PlayMusic());

        // The three waits sum to animationDuration. For example, 40 gives 30 + 9.5 + 0.5; the wind
        // turns to its indoor setting 10 seconds before the end.
        yield return new WaitForSeconds(animationDuration - 10f);

        CameraFollow.cameraFollow.ResetCameraSize();
        windEmitter.SetParameter("Intensity", 0.5f);
        windEmitter.SetParameter("Howling", 0f);
        windEmitter.SetParameter("Indoor", 1f);

        yield return new WaitForSeconds(9.5f);

        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);

        Buddy.buddyTran.position = buddyMainTransform.position;
        Buddy.buddyTran.rotation = buddyMainTransform.rotation;
        Samuel.SetSamuelVisible(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        Samuel.samuelController.CanDraw(true);
        Samuel.samuelTran.position = samuelMainTransform.position + 0.5284396f * Vector3.down;
        Samuel.samuelTran.rotation = samuelMainTransform.rotation;
        Samuel.pen.SetActive(true);
        foreach (GameObject cutsceneObject in cutsceneObjects)
        {
            cutsceneObject.SetActive(false);
        }
        isDone = true;
        InkedUI.SetCanRestartCheckpoint(true);
    }

    private IEnumerator PlayMusic()
    {
        yield return new WaitForSeconds(1f);
        eventEmitter.Play();
    }

    public override bool IsDone()
    {
        return isDone;
    }

    public override void OnCheckpointLoad(bool newIsDone)
    {
        isDone = newIsDone;
        if (!newIsDone)
        {
            // Stops both the trigger coroutine and a pending PlayMusic before the trigger wait is
            // started again below.
            StopAllCoroutines();
            GetComponent<Animator>().SetTrigger("CancelAct2FrostlandCave");
            eventEmitter.Stop();
            foreach (GameObject cutsceneObject in cutsceneObjects)
            {
                cutsceneObject.SetActive(false);
            }
            if (isStarted)
            {
                // Buddy is moved far away only if the scene had started.
                Buddy.buddyTran.position = 5000f * Vector3.right;
            }

            StartCoroutine(CheckTrigger());
        }
    }
}
