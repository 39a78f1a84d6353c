/*
 * Three trigger boxes around this object run a short question scene. Entering the first plays a
 * timed cutscene that shows a question, a voice line and two answers. The first answer box then
 * switches a Switchable once, and the second spawns a bus aimed at the player whenever no bus from
 * it exists. isDoneQuestion, set at the end of ShowQuestion, gates both answer boxes.
 */
using System.Collections;
using UnityEngine;

public class InteractivePuzzle : MonoBehaviour
{
    public Switchable questionText;
    public Switchable answerText1;
    public Switchable answerText2;

    public Vector3 triggerPositionQuestion;
    public Vector3 triggerDimensionsQuestion;

    public Vector3 triggerPositionAnswer1;
    public Vector3 triggerDimensionsAnswer1;

    public Vector3 triggerPositionAnswer2;
    public Vector3 triggerDimensionsAnswer2;

    public Switchable switchable;
    public Switchable voiceline;

    private Bounds triggerBoundsQuestion;
    private Bounds triggerBoundsAnswer1;
    private Bounds triggerBoundsAnswer2;

    private bool isDoneQuestion;
    private bool isDoneAnswer1;
    private bool isDoneTrigger;

    private GameObject currentBus;

    // Use this for initialization
    void Start()
    {
        triggerBoundsQuestion = new Bounds(transform.position + triggerPositionQuestion, triggerDimensionsQuestion);
        triggerBoundsAnswer1 = new Bounds(transform.position + triggerPositionAnswer1, triggerDimensionsAnswer1);
        triggerBoundsAnswer2 = new Bounds(transform.position + triggerPositionAnswer2, triggerDimensionsAnswer2);
    }

    // Update is called once per frame
    void Update()
    {
        if(!isDoneTrigger && triggerBoundsQuestion.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            StartCoroutine(ShowQuestion());
        }

        if(isDoneQuestion && !isDoneAnswer1 && triggerBoundsAnswer1.Contains(Samuel.samuelTran.position))
        {
            isDoneAnswer1 = true;
            switchable.OnSwitch(null);
        }

        // currentBus compares equal to null once the spawned bus is destroyed, so a new bus spawns
        // only after the last one is gone.
        if(isDoneQuestion && currentBus == null && triggerBoundsAnswer2.Contains(Samuel.samuelTran.position))
        {
            // The bus appears at a fixed offset from this object, faces the player and is given
            // the player's position at this moment rather than a moving target.
            var busPos = transform.position + new Vector3(-1,-0.5f, -7);
            currentBus = (GameObject) Instantiate(InkedPrefabs.inkedPrefabs.busPrefab, busPos, Quaternion.LookRotation(Samuel.samuelTran.position - busPos));

            currentBus.GetComponent<Bus>().StartBus(Samuel.samuelTran.position, true);
            
            InkedUtils.DissolveImmediate(currentBus, 1.0f);
            StartCoroutine(InkedUtils.Dissolve(currentBus, 0.0f, 0.5f));
        }
    }

    IEnumerator ShowQuestion()
    {
        // Control and drawing stay off for the whole 8 seconds of waits (1 + 3 + 2 + 2).
        // Checkpoint restarts stay disabled until the end as well.
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);

        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        CameraFollow.cameraFollow.SetTarget(transform);
        CameraFollow.cameraFollow.SetCameraSize(9.0f);

        yield return new WaitForSeconds(1);
        questionText.OnSwitch(null);

        yield return new WaitForSeconds(3);
        voiceline.OnSwitch(null);

        yield return new WaitForSeconds(2);

        answerText1.OnSwitch(null);
        answerText2.OnSwitch(null);
        yield return new WaitForSeconds(2);
        // This is set in the same frame that control returns, so the answer boxes are live as soon
        // as the player can move.
        isDoneQuestion = true;
        
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);

        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
    }
}
