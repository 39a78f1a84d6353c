/*
 * Plays a one-time arena cutscene. When the player enters the trigger, Buddy is placed at
 * checkpoint 0. Once the player reaches the start area and a delay passes, movement and drawing
 * are locked while MoveWall coroutines slide the doors into place under an FMOD gate sound.
 * BuddyRun runs it all, and CancelBuddyAction can stop it through the cancelBuddyAction
 * subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddyArenaCutscene : MonoBehaviour
{
    public Transform buddyCheckpoints;
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Vector3 startPosition;
    public Vector3 startDimensions;
    public Transform[] doors;
    public NewCharge newCharge;

    private Bounds triggerBounds;
    private Bounds startBounds;
    private bool isDoneTrigger;
    /// <summary>
    /// Created once in Start at this object's position; only BuddyRun starts and stops it.
    /// </summary>
    private FMOD.Studio.EventInstance doorEvent;

    [FMODUnity.EventRefAttribute]
    public string doorMovementClip = "event:/Inked/Act 1/Gate/Gate opening";

    private void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        startBounds = new Bounds(transform.position + startPosition, startDimensions);

        foreach (MeshRenderer renderer in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.enabled = false;
        }

        FMOD.ATTRIBUTES_3D attr = new FMOD.ATTRIBUTES_3D();
        attr.position.x = transform.position.x;
        attr.position.y = transform.position.y;
        attr.position.z = transform.position.z;

        doorEvent = FMODUnity.RuntimeManager.CreateInstance(doorMovementClip);
        doorEvent.set3DAttributes(attr);
    }

    void Update()
    {
        // Checked every frame; isDoneTrigger lets the cutscene start at most once.
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            StartCoroutine(BuddyRun());
        }
    }

    IEnumerator BuddyRun()
    {
        Buddy.CancelBuddyAction();
        Buddy.cancelBuddyAction += CancelBuddyAction;
        Buddy.Teleport(buddyCheckpoints.GetChild(0).position);
        Buddy.buddyTran.rotation = buddyCheckpoints.GetChild(0).rotation;

        while (!startBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        newCharge.distance = 50;

        // An uncollected charge adds 3 seconds to the 5-second wait below, 8 in total.
        if (!newCharge.IsCollected())
        {
            yield return new WaitForSeconds(3.0f);
        }

        yield return new WaitForSeconds(5.0f);

        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);

        // Drawn objects are cleared before the walls start to move.
        DrawnObjects.DeleteAllObjects();

        Samuel.samuelController.CanDraw(false);
        Samuel.samuelController.CanControl(false);

        Buddy.Summon();

        doorEvent.start();

        // Door moves overlap. Start times from here are 0 s (doors 0, 1), 1 s (2), 2 s (3), 4 s
        // (4, 6), 5 s (5), 7 s (7, 8) and 10 s (9). Door 9 takes 3 s, so the last move ends as the
        // final wait does at 13 s. doors needs at least ten entries.
        StartCoroutine(MoveWall(doors[0], new Vector3(0, 0, 3), 2));
        StartCoroutine(MoveWall(doors[1], new Vector3(0, 0, -1), 1));
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(MoveWall(doors[2], new Vector3(4, 0, 0), 4));
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(MoveWall(doors[3], new Vector3(-4, 0, 0), 2));
        yield return new WaitForSeconds(2.0f);
        StartCoroutine(MoveWall(doors[4], new Vector3(1, 0, 0), 1));
        StartCoroutine(MoveWall(doors[6], new Vector3(-1, 0, 0), 1));
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(MoveWall(doors[5], new Vector3(0, 0, 8), 5));
        yield return new WaitForSeconds(2.0f);
        StartCoroutine(MoveWall(doors[7], new Vector3(0, 0, 3), 3));
        StartCoroutine(MoveWall(doors[8], new Vector3(0, 0, -7), 4));
        yield return new WaitForSeconds(3.0f);
        // Buddy is parented to door 9 so it slides with it, and is unparented after the move.
        Buddy.SetParent(doors[9]);
        StartCoroutine(MoveWall(doors[9], new Vector3(-10, 0, 0), 3));
        yield return new WaitForSeconds(3.0f);

        doorEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        Buddy.SetParent(null);

        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);

        Samuel.samuelController.CanDraw(true);
        Samuel.samuelController.CanControl(true);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.5f));

        Buddy.Teleport(new Vector3(4500, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    void CancelBuddyAction()
    {
        // Stops BuddyRun and any MoveWall still running, so doors can halt partway.
        StopAllCoroutines();
        Buddy.Teleport(new Vector3(4500, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    void OnDestroy()
    {
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    /// <summary>
    /// Lerps from the wall's position at call time toward position plus offset. i grows by
    /// deltaTime / duration each frame, and the loop ends once i reaches 1 without a step at
    /// exactly 1. Example: duration 2 at 50 frames per second adds 0.01 per frame over about 100
    /// frames.
    /// </summary>
    IEnumerator MoveWall(Transform wall, Vector3 offset, float duration)
    {
        Vector3 startPos = wall.position;
        for (float i = 0; i < 1; i += Time.deltaTime / duration)
        {
            wall.position = Vector3.Lerp(startPos, startPos + offset, i);
            yield return null;
        }
    }
}
