/*
 * Runs the end-of-gauntlet cutscene once Samuel is alive, grounded and inside a box offset from
 * this object. The real Samuel, his hat and Love are hidden and replaced by dummy objects driven
 * by this object's Animator. Timed waits line up splatters, voice lines, a silent bridge switch, a
 * dissolve of the falling objects and particles with that animation. It ends by fading to black,
 * setting the sound event's End parameter and starting the background level load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using FMODUnity;

public class GauntletEnd : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public float animationDuration;

    public Transform dummySamuelMainTransform;
    public Transform dummyLoveMainTransform;

    public GameObject[] dummyObjects;

    public LoadLevelInBackground loadLevelInBackground;

    public SwitchableDoor bridge;

    public GameObject splatterPrefab;

    public ParticleSystem gauntletParticleSystem;
    public ParticleSystem gauntletParticleSystem2;

    public GameObject[] dummyObjectsFall;
    public GameObject dissolveObjectsFall;

    private Bounds triggerBounds;

    public StudioEventEmitter eventEmitter;

    public SicknessEvent voiceline;
    public SicknessEvent voiceline2;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        foreach (GameObject go in dummyObjects) {
            go.SetActive(false);
        }

        gauntletParticleSystem.Stop();
        gauntletParticleSystem2.Stop();

        StartCoroutine(CheckTrigger());
    }

    IEnumerator CheckTrigger() {
        // Keeps waiting while any one of the three conditions fails.
        while (!Samuel.isAlive || (!Samuel.samuelController.IsGrounded() || !triggerBounds.Contains(Samuel.samuelTran.position))) {
            yield return null;
        }

        InkedUI.SetCanRestartCheckpoint(false);
        Samuel.samuelController.CanControl(false);
        InkedUI.ToggleCutsceneFade(true);
        Samuel.samuelController.CanDraw(false);
        DrawnObjects.DeleteAllObjects();

        Vector3 finalSamPos = dummySamuelMainTransform.position;
        // Samuel walks to the dummy's spot at his own current height, so only x and z are matched.
        finalSamPos.y = Samuel.samuelTran.position.y;

        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(finalSamPos, 1f));

        // Height is read again because the walk may have changed it. The loop below closes the
        // last gap at one unit a second and turns toward the dummy at 180 degrees a second, for
        // about a second.
        finalSamPos.y = Samuel.samuelTran.position.y;

        for (float t = 0; t < 1f; t += Time.deltaTime) {
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
            Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, dummySamuelMainTransform.rotation, 180*Time.deltaTime);
            yield return null;
        }


        eventEmitter.Play();

        Samuel.CutsceneIdle();

        yield return new WaitForSeconds(0.5f);

        Samuel.SetSamuelVisible(false);
        Samuel.hat.SetActive(false);
        Love.SetLoveVisible(false);

        foreach (GameObject go in dummyObjects) {
            go.SetActive(true);
        }
        GetComponent<Animator>().SetTrigger("Act1End");
        StartCoroutine(PlayVoiceline() );

        yield return new WaitForSeconds(10.6f);

        ((GameObject)Instantiate(splatterPrefab, dummyLoveMainTransform.position + Vector3.up, splatterPrefab.transform.rotation)).GetComponent<SplatterParticle>().decalLifetime = 10f;
        ((GameObject)Instantiate(splatterPrefab, dummyLoveMainTransform.position + Vector3.up, splatterPrefab.transform.rotation)).GetComponent<SplatterParticle>().decalLifetime = 10f;

        
        yield return new WaitForSeconds(1f);


        StartCoroutine(PlayVoiceline2());
        // The three waits after the animation trigger add up to animationDuration minus 9 seconds.
        // With animationDuration 30, this wait is 30 - 20.6 = 9.4 seconds, so animationDuration
        // must be at least 20.6 for it to be non-negative.
        yield return new WaitForSeconds(animationDuration-9f-10.6f-1f);

        bridge.playSound = false;
        bridge.OnSwitch();
        CameraFollow.cameraFollow.SetTarget(dummySamuelMainTransform);

        // Pins Samuel in place with zero velocity every frame for 15 seconds, while the camera
        // follows the dummy and the bridge is switched.
        StartCoroutine(HoldSam());

        yield return new WaitForSeconds(2);



        foreach (GameObject go in dummyObjectsFall) {
            go.SetActive(false);
        }

        MeshRenderer[] myMRs = dissolveObjectsFall.GetComponentsInChildren<MeshRenderer>();


        // Raises _Level from 0 toward 1 over about a second on every material that has that
        // property, then hides the whole object.
        for (float t = 0; t < 1f; t += Time.deltaTime) {
            foreach (MeshRenderer mr in myMRs) {
                foreach (Material m in mr.materials) {
                    if (m.HasProperty("_Level")) {
                        m.SetFloat("_Level", Mathf.Lerp(0, 1f, t));
                    }
                }
            }
            yield return null;
        }
        dissolveObjectsFall.SetActive(false);

        gauntletParticleSystem.Play();
        gauntletParticleSystem2.Play();

        yield return new WaitForSeconds(5f);
        StartCoroutine(FadeOut());

        yield return new WaitForSeconds(4f);
        eventEmitter.SetParameter("End", 1f);
        yield return new WaitForSeconds(3f);

        InkedUI.SetCanRestartCheckpoint(true);
        loadLevelInBackground.ActivateTrigger();
    }

    IEnumerator HoldSam() {
        Vector3 startPosition = Samuel.samuelTran.position;
        for (float t = 0; t < 15f; t += Time.deltaTime) {
            Samuel.samuelRigid.velocity = Vector3.zero;
            Samuel.samuelTran.position = startPosition;
            yield return null;
        }
    }

    IEnumerator PlayVoiceline2() {
        yield return new WaitForSeconds(8f);
        voiceline2.OnSwitch();
    }

    IEnumerator PlayVoiceline() {
        yield return new WaitForSeconds(2);
        voiceline.OnSwitch();
    }

    /// <summary>
    /// Fades the object named Fade to black. Each frame alpha gains the frame time divided by 5, so
    /// it reaches 1 after about five seconds.
    /// </summary>
    IEnumerator FadeOut() {
        Image backgroundImage = GameObject.Find("Fade").GetComponent<Image>();

        float t = 0;
        while (t < 1) {
            t += Time.deltaTime / 5f;
            backgroundImage.color = new Color(0, 0, 0, t);
            yield return null;
        }
    }
}
