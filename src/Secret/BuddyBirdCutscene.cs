using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddyBirdCutscene : MonoBehaviour
{
    public Transform buddyCheckpoints;
    public SecretPenhen secretPenhen;
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public SwitchLever switchLever;
    public SicknessEvent voiceline;

    private bool isDone;
    private Bounds triggerBounds;

    private void Start()
    {
        foreach (MeshRenderer renderer in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.enabled = false;
        }

        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(PlayCutscene());
    }

    IEnumerator PlayCutscene()
    {
        // Polls every second from Start until the trigger is entered.
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return new WaitForSeconds(1.0f);
        }
        Buddy.CancelBuddyAction();
        Buddy.cancelBuddyAction += CancelBuddyAction;
        Buddy.Teleport(buddyCheckpoints.GetChild(0).position);
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.1f));
        while (!secretPenhen.IsDone())
        {
            // Integer Random.Range excludes its upper bound, so this is an even choice between
            // pointing (3 s) and waving (4 s).
            if (Random.Range(0, 2) == 0)
            {
                Buddy.Point(false);
                yield return new WaitForSeconds(3.0f);
            }
            else
            {
                Buddy.Wave();
                yield return new WaitForSeconds(4.0f);
            }

            // Waits 3, 4 or 5 seconds, checking each second so a solved secret ends the wait
            // early.
            int maxWaitTime = Random.Range(3, 6);
            for (int i = 0; i < maxWaitTime; i++)
            {
                yield return new WaitForSeconds(1.0f);
                if (secretPenhen.IsDone())
                {
                    break;
                }
            }
        }
        StartCoroutine(PlayVoiceline());
        yield return new WaitForSeconds(3.0f);
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 0.2f));
        Buddy.PullLever();
        yield return new WaitForSeconds(1.3f);
        // The lever switches 1.3 s after Buddy.PullLever is called.
        switchLever.SimulateLeverSwitch();
        yield return new WaitForSeconds(3.0f);
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(3).position, 1.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(4).position, 0.2f));

        Buddy.Teleport(new Vector3(4500, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    IEnumerator PlayVoiceline()
    {
        yield return new WaitForSeconds(6.0f);
        voiceline.OnSwitch(null);
    }

    void CancelBuddyAction()
    {
        // Also stops PlayVoiceline if it is still waiting.
        StopAllCoroutines();
        Buddy.Teleport(new Vector3(4500, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    void OnDestroy()
    {
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }
}
