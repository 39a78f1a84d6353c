/*
 * When Samuel enters a trigger box, this plays the buddy cutscene. It locks control and drawing,
 * clears drawn objects, starts a first voiceline and slides Samuel onto a marker. It then hides
 * him and parks him elsewhere while the cutscene objects and an Animator trigger take over. Three
 * helper coroutines run alongside on their own timers: two dissolve the buses, and one starts the
 * second voiceline. After about cutsceneDuration seconds, Samuel reappears at the marker, control
 * returns and the cutscene objects are hidden.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class FactoryBuddyCutscene : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Transform samuelMainTransform;
    public GameObject[] cutsceneObjects;
    public float cutsceneDuration;
    public string cutsceneName;
    public Transform samTeleportTransform;
    public GameObject bus1;
    public GameObject bus2;
    public float bus1DissolveDelay;
    public float bus2DissolveDelay;
    public SicknessEvent voiceline1;
    public SicknessEvent voiceline2;

    private Bounds triggerBounds;
    [EventRef]
    public string soundClip = "event:/Inked/Animation/Act 3/Buddy death";

    void Start()
    {
        // Cutscene objects start hidden and are shown only while the animation plays.
        foreach (GameObject go in cutsceneObjects)
        {
            go.SetActive(false);
        }
        triggerBounds = new Bounds(transform.position+triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        DrawnObjects.DeleteAllObjects();
        CreatorArms.SmashTable();
        voiceline1.OnSwitch(null);

        Vector3 startSamPos = Samuel.samuelTran.position;
        Vector3 finalSamPos = samuelMainTransform.position;
        float i = 0;
        while (i < 1)
        {
            // i rises by frame time, so the slide lasts about one second, while turning is capped
            // at 360 degrees per second.
            Samuel.samuelTran.position = Vector3.Lerp(startSamPos, finalSamPos, i);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, samuelMainTransform.rotation, 360*Time.deltaTime);
            yield return null;
            i += Time.deltaTime;
        }

        Samuel.SetSamuelVisible(false);
        // Teleport Samuel
        Samuel.samuelTran.position = samTeleportTransform.position;
        Samuel.samuelRigid.velocity = Vector3.zero;
        // Zoom out cam
        CameraFollow.cameraFollow.SetCameraSize(8);
        foreach (GameObject go in cutsceneObjects)
        {
            go.SetActive(true);
        }
        GetComponent<Animator>().SetTrigger(cutsceneName);
        StartCoroutine(DissolveBus1());
        StartCoroutine(DissolveBus2());
        StartCoroutine(PlayVoiceline2());
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);

        // The two waits add up to cutsceneDuration. CutsceneIdle is called half a second before
        // Samuel is shown again, so the idle pose is set by the time he reappears.
        yield return new WaitForSeconds(cutsceneDuration-0.5f);
        Samuel.CutsceneIdle();
        yield return new WaitForSeconds(0.5f);

        Samuel.SetSamuelVisible(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanDraw(true);
        // The same fixed downward offset from the marker is used by the other cutscene triggers
        // when putting Samuel back.
        Samuel.samuelTran.position = samuelMainTransform.position + 0.5284396f*Vector3.down;
        Samuel.samuelTran.rotation = samuelMainTransform.rotation;
        foreach (GameObject go in cutsceneObjects)
        {
            go.SetActive(false);
        }
        CameraFollow.cameraFollow.ResetCameraSize();
    }

    IEnumerator DissolveBus1()
    {
        yield return new WaitForSeconds(bus1DissolveDelay);
        StartCoroutine(InkedUtils.Dissolve(bus1, 1, 1));
    }

    IEnumerator DissolveBus2()
    {
        yield return new WaitForSeconds(bus2DissolveDelay);
        StartCoroutine(InkedUtils.Dissolve(bus2, 1, 1));
        // Two seconds after the second bus starts dissolving, the camera goes from the cutscene's
        // size 8 to size 6.
        yield return new WaitForSeconds(2);
        CameraFollow.cameraFollow.SetCameraSize(6);
    }

    IEnumerator PlayVoiceline2()
    {
        // Both waits start when the cutscene starts, so voiceline two plays one second after the
        // second bus begins to dissolve.
        yield return new WaitForSeconds(bus2DissolveDelay);
        yield return new WaitForSeconds(1);
        voiceline2.OnSwitch(null);
    }
}
