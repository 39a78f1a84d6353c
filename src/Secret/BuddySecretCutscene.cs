/*
 * Places Buddy at checkpoint 0 when the player enters the spawn trigger. When the player then
 * reaches the start area, Buddy waves for 4 seconds and walks to checkpoint 1. Buddy stays there
 * afterwards; only a cancel moves it elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddySecretCutscene : MonoBehaviour
{
    public Transform buddyCheckpoints;
    public Vector3 spawnTriggerPosition;
    public Vector3 spawnTriggerDimensions;
    public Vector3 startTriggerPosition;
    public Vector3 startTriggerDimensions;

    private Bounds spawnBounds;
    private Bounds startBounds;
    private bool isDoneTrigger;

    private void Start()
    {
        spawnBounds = new Bounds(transform.position + spawnTriggerPosition, spawnTriggerDimensions);
        startBounds = new Bounds(transform.position + startTriggerPosition, startTriggerDimensions);

        foreach (MeshRenderer renderer in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.enabled = false;
        }
    }

    void Update()
    {
        if (!isDoneTrigger && spawnBounds.Contains(Samuel.samuelTran.position))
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

        // Checked every frame until the player reaches the start area.
        while (!startBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }

        Buddy.Wave();
        yield return new WaitForSeconds(4.0f);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 1.0f));

        // The subscription ends here while Buddy stays at checkpoint 1.
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    void CancelBuddyAction()
    {
        StopAllCoroutines();
        // A cancel here parks Buddy at x 5000.
        Buddy.Teleport(new Vector3(5000, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    void OnDestroy()
    {
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }
}
