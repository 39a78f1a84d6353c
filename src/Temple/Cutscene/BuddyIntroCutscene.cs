/*
 * Plays Buddy's intro walk once, when the player enters the trigger. Instead of the
 * cancelBuddyAction subscription, it uses Buddy.isBusy as a lock. It waits each frame until Buddy
 * is free and holds the flag through the walk to checkpoints 0, 1, 0 and 2. The flag is cleared
 * only after Buddy is teleported to checkpoint 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BuddyIntroCutscene : MonoBehaviour
{
    public Transform buddyCheckpoints;
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    private Bounds triggerBounds;
    private bool isDone;

    private void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        foreach (MeshRenderer renderer in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.enabled = false;
        }
    }

    private void Update()
    {
        if (!isDone)
        {
            if (triggerBounds.Contains(Samuel.samuelTran.position))
            {
                isDone = true;
                StartCoroutine(PlayCutscene());
            }
        }
    }

    IEnumerator PlayCutscene()
    {
        // If another action holds isBusy, the cutscene is delayed, not skipped.
        while (Buddy.isBusy)
        {
            yield return null;
        }

        Buddy.isBusy = true;

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(0).position, 1.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.5f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(0).position, 1.0f));
        yield return new WaitForSeconds(1.0f);
        // buddyCheckpoints needs at least four children.
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 10.0f));
        yield return new WaitForSeconds(2.0f);
        Buddy.Teleport(buddyCheckpoints.GetChild(3).position);

        Buddy.isBusy = false;
    }
}
