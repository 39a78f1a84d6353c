/*
 * Runs a bird cutscene once it is switched. Start fires the first animator trigger. OnSwitch
 * starts BirdSong, which enters cutscene mode, blocks checkpoint restarts, clears drawn objects,
 * moves the camera to cameraTarget and fires the second trigger. It also starts two sound
 * coroutines that run alongside it on their own timers. After a total of animationDuration - 3
 * seconds, control, camera and UI are restored and isDone is set, which IsDone reports.
 */
using System.Collections;
using UnityEngine;

public class PrologueBirds : Switchable
{
    public TextDissolve textDissolve;
    public float animationDuration;
    public GameObject cutscene05a1;
    public Transform cameraTarget;
    public SicknessEvent voiceline;
    public SwitchableDoor voiceline2;

    private bool isDone;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/General/Global objects and events/Birds/Bird feeder wing flaps";

    [FMODUnity.EventRef]
    public string soundClipEating = "event:/Inked/General/Global objects and events/Birds/Birds eating";

    [FMODUnity.EventRef]
    public string soundClipBirdcall = "event:/Inked/General/Global objects and events/Birds/Bird call";


    // Start is called before the first frame update
    void Start()
    {
        cutscene05a1.GetComponent<Animator>().SetTrigger("Scene05a1");
    }

    public override void OnSwitch(Switch newSwitch)
    {
        // Nothing guards this call, so each switch starts a fresh BirdSong run.
        StartCoroutine(BirdSong());
    }

    IEnumerator BirdSong()
    {
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);

        DrawnObjects.DeleteAllObjects();
        CameraFollow.cameraFollow.SetTarget(cameraTarget);
        cutscene05a1.GetComponent<Animator>().SetTrigger("Scene05a2");

        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
        StartCoroutine(BirdsEatingSound());
        StartCoroutine(BirdsCallSound());

        yield return new WaitForSeconds(2f);
        // Player control is removed 2 seconds into the cutscene, not at its start.
        Samuel.samuelController.CanControl(false);        

        yield return new WaitForSeconds(1f);

        textDissolve.OnSwitch(null);
        voiceline.OnSwitch(null);
        voiceline2.OnSwitch(null);

        // This wait sits after 3 seconds already spent, so the whole run lasts animationDuration -
        // 3 seconds. For example, animationDuration 10 gives 2 + 1 + 4 = 7 seconds.
        yield return new WaitForSeconds(animationDuration - 6f);

        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);

        isDone = true;
    }

    public IEnumerator BirdsEatingSound()
    {       
        // After a 6 second delay it plays 14 eating sounds spaced 0.3 to 0.6 seconds apart, which
        // spans about 4.2 to 8.4 seconds.
        yield return new WaitForSeconds(6f);
        for (int i=0; i<14; i++)
        {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipEating, transform.position);
            yield return new WaitForSeconds(Random.Range(0.3f,0.6f));
        }
    }

    public IEnumerator BirdsCallSound()
    {

        // The five calls land at 3.5, 6.5, 8, 8.5 and 9.5 seconds after BirdSong starts.
        yield return new WaitForSeconds(3.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);
        yield return new WaitForSeconds(3f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);
        yield return new WaitForSeconds(1.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);
        yield return new WaitForSeconds(0.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);
        yield return new WaitForSeconds(1f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBirdcall, transform.position);
    }

    public bool IsDone()
    {
        return isDone;
    }
}
