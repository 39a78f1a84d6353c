/*
 * Plays a one-time cutscene when the player's position enters a box. It blocks checkpoint
 * restarts, fades to the cutscene, deletes drawn objects, takes away control and drawing, and
 * points the camera at cameraTarget. The player then walks to the nearest of three start points,
 * then to a middle point and an end point, while a paper slides into place. After three seconds
 * the bus objects are shown, dissolved in and moved toward the player until all are within 3
 * units. Then the eyes close, the bus is hidden, and after a pause restarts are allowed again and
 * the background level-load trigger is activated.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class BusToPrisonPuzzle : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Vector3 startPosition1;
    public Vector3 startPosition2;
    public Vector3 startPosition3;
    public Vector3 middlePosition;
    public Vector3 endPosition;
    public GameObject[] bus;
    public LoadLevelInBackground loadLevelInBackground;
    public Transform cameraTarget;

    Bounds triggerBounds;
    bool isDone;
    public Transform paper;

    /// <summary>
    /// EventRef marks the string as an FMOD event path, picked in the inspector.
    /// </summary>
    [EventRef]
    public string handClip = "event:/Inked/General/Creator/Hands/Object paper moving";

    void Start()
    {
        foreach (GameObject go in bus)
        {
            go.SetActive(false);
        }

        // Bounds takes a center and a full size, offset from this object.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        paper.gameObject.SetActive(false);
    }

    void Update()
    {
        if (!isDone)
        {
            if (triggerBounds.Contains(Samuel.samuelTran.position))
            {
                // Set before the coroutine starts so the cutscene runs only once.
                isDone = true;
                StartCoroutine(StartCutscene());
            }
        }
    }

    IEnumerator StartCutscene()
    {
        InkedUI.SetCanRestartCheckpoint(false);
        InkedUI.ToggleCutsceneFade(true);

        DrawnObjects.DeleteAllObjects();

        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);

        CameraFollow.cameraFollow.SetTarget(cameraTarget);
        Vector3 startPosition = startPosition1;
        // Picks the start point nearest the player by testing point 2 and then point 3 against the
        // current best; on a tie the earlier point is kept.
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position + startPosition2) < Vector3.Distance(Samuel.samuelTran.position, transform.position + startPosition))
        {
            startPosition = startPosition2;
        }
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position + startPosition3) < Vector3.Distance(Samuel.samuelTran.position, transform.position + startPosition))
        {
            startPosition = startPosition3;
        }
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(transform.position + startPosition, 1f, false));
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(transform.position + middlePosition, 1f, false));

        // Not awaited, so the paper slides in while the player walks to the end point.
        StartCoroutine(MovePaper());

        Samuel.samuelController.ForceWalk(true);
        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(transform.position + endPosition, 1f, false));
        Samuel.samuelController.ForceWalk(true);

        yield return new WaitForSeconds(3f);

        foreach (GameObject go in bus)
        {
            go.SetActive(true);
            // The dissolve from 1 to 0 over one second is started for each bus object without
            // waiting, so they all fade in together.
            InkedUtils.DissolveImmediate(go, 1f);
            StartCoroutine(InkedUtils.Dissolve(go, 0f, 1f));
        }

        Samuel.GuardedTurn180();

        bool busDone = false;
        // Each frame, every bus object farther than 3 units from the player moves toward the
        // player at 8 units per second; the loop ends only when every object is within 3 units.
        while (!busDone)
        {
            busDone = true;
            foreach (GameObject go in bus)
            {
                if (Vector3.Distance(go.transform.position, Samuel.samuelTran.position) > 3f)
                {
                    go.transform.position = Vector3.MoveTowards(go.transform.position, Samuel.samuelTran.position, 8f * Time.deltaTime);
                    busDone = false;
                }
            }
            yield return null;
        }

        yield return new WaitForSeconds(3f);

        EyeBlink.CloseEyes(2f);

        yield return new WaitForSeconds(1.5f);

        foreach (GameObject go in bus)
        {
            go.SetActive(false);
        }

        yield return new WaitForSeconds(3f);

        InkedUI.SetCanRestartCheckpoint(true);
        // Restarts are allowed again just before the next level's trigger is activated.
        loadLevelInBackground.ActivateTrigger();
    }

    IEnumerator MovePaper()
    {
        yield return new WaitForSeconds(2f);
        // The value from CreatorArms.MovePaper chooses where the paper comes from: 2 starts it at
        // +45 x and −25 z from its resting place, and any other value at +25 x and +25 z.
        int param = CreatorArms.MovePaper();
        RuntimeManager.PlayOneShot(handClip, paper.position);

        Vector3 endPos = paper.position;
        Vector3 startPos;
        if (param == 2)
        {
            startPos = paper.position + new Vector3(45f, 0f, -25f);
        }
        else
        {
            startPos = paper.position + new Vector3(25f, 0f, 25f);
        }
        paper.gameObject.SetActive(true);

        // At 1.5 per second the slide to the resting position takes about two thirds of a second.
        for (float t = 0f; t < 1f; t += 1.5f * Time.deltaTime)
        {
            paper.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }
    }
}
