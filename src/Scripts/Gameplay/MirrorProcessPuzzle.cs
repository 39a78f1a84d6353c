/*
 * A single coroutine scripts Buddy through waypoints that are the children of buddyCheckpoints,
 * indices 0 to 17, so at least 18 children are needed. It waits in turn for the player to reach a
 * spawn box, then a plate box, then for firstDoor to stay open, firstSpinner to pass 0.7 and
 * samLever to be switched. Between these waits it moves Buddy, pulls levers and spins the second
 * spinner. At the end Buddy is teleported away and the cancel handler is removed; OnDestroy
 * removes it as well.
 */
using System.Collections;
using UnityEngine;

public class MirrorProcessPuzzle : MonoBehaviour
{
    public Transform buddyCheckpoints;
    public Vector3 buddySpawnTriggerPosition;
    public Vector3 buddySpawnTriggerDimensions;

    public Vector3 buddyFirstPlateTriggerPosition;
    public Vector3 buddyFirstPlateTriggerDimensions;

    public SwitchableSlidingGate firstDoor;

    public SwitchLever firstBuddyLever;

    public SnapOnSpinner firstSpinner;
    public SnapOnSpinner secondSpinner;

    public SwitchLever buddyLever;
    public SwitchLever samLever;

    public FMODUnity.StudioEventEmitter eventEmitter;

    private Bounds buddySpawnTriggerBounds;
    private Bounds buddyFirstPlateTriggerBounds;

    private bool isDoneTrigger;

    [FMODUnity.EventRef]
    public string soundClip1 = "event:/Inked/Music/Act 1/Buddy cue";

    // Use this for initialization
    void Start ()
    {
        buddySpawnTriggerBounds = new Bounds(transform.position + buddySpawnTriggerPosition, buddySpawnTriggerDimensions);

        buddyFirstPlateTriggerBounds = new Bounds(transform.position + buddyFirstPlateTriggerPosition, buddyFirstPlateTriggerDimensions);

        // The waypoint markers serve only as positions, so their renderers are hidden.
        var renders = buddyCheckpoints.GetComponentsInChildren<MeshRenderer>();
        foreach(var render in renders)
            render.enabled = false;

        StartCoroutine(BuddyLogic());
    }
    
    IEnumerator BuddyLogic()
    {
        // Because this polls once a second, the sequence may start up to a second after the player
        // enters the box.
        while(!buddySpawnTriggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return new WaitForSeconds(1);
        }

        // This runs before the handler is added on the next line, so this object's handler is not
        // part of that cancel.
        Buddy.CancelBuddyAction();
        Buddy.cancelBuddyAction += CancelBuddyAction;
        
        Buddy.Teleport(buddyCheckpoints.GetChild(0).position);

        while(!buddyFirstPlateTriggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return new WaitForSeconds(1);
        }

        FMODUnity.RuntimeManager.PlayOneShot(soundClip1, transform.position);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.5f));
        Buddy.Wave();

        yield return new WaitForSeconds(3.0f);
        
        while(true)
        {
            // The door must stay open for an unbroken 2.5 s window. If it closes on any frame, the
            // window still runs out and the check restarts. For example, open at t=0 and shut at
            // t=1 means the next try begins after t=2.5.
            if(firstDoor.IsOpen())
            {
                var isOpen = true;
                for(float i = 0.0f; i < 2.5f; i += Time.deltaTime)
                {
                    if(!firstDoor.IsOpen()) 
                        isOpen = false;

                    yield return null;
                }

                if(isOpen)
                    break;
            }

            yield return null;
        }

        eventEmitter.Play();

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 1.0f));
        
        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(3).position, 0.2f));
        
        Buddy.PullLever();
        yield return new WaitForSeconds(1.3f);

        firstBuddyLever.SimulateLeverSwitch();

        yield return new WaitForSeconds(3.0f);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(4).position, 0.5f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(5).position, 0.5f));
        
        // Polled once a second, Buddy waits here until firstSpinner's progress reaches at least
        // 0.7.
        while(firstSpinner.GetProgress() < 0.7f)
        {
            yield return new WaitForSeconds(1);
        }

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(6).position, 1.0f));
        
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(7).position, 0.5f));

        Buddy.Spinner(true, 0.0f);

        yield return new WaitForSeconds(2.0f);

        Buddy.Spinner(true, 1.0f);

        // The leg's length in world units doubles as a time. SimulateSpin runs unawaited beside
        // the move for 0.8 times that many seconds, so a 5-unit leg spins the second spinner for 4
        // s.
        var dur = Vector3.Distance(buddyCheckpoints.GetChild(8).position, buddyCheckpoints.GetChild(7).position);
        StartCoroutine(SimulateSpin(dur));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(8).position, 0.1f));
        
        dur = Vector3.Distance(buddyCheckpoints.GetChild(9).position, buddyCheckpoints.GetChild(8).position);
        StartCoroutine(SimulateSpin(dur));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(9).position, 0.1f));

        dur = Vector3.Distance(buddyCheckpoints.GetChild(10).position, buddyCheckpoints.GetChild(9).position);
        StartCoroutine(SimulateSpin(dur));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(10).position, 0.1f));

        Buddy.Spinner(false, 0.0f);

        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(11).position, 1.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(12).position, 1.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(13).position, 1.0f));
        
        yield return new WaitForSeconds(0.1f);
        Buddy.buddyController.ForceJump();
        
        yield return new WaitForSeconds(0.1f);
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(14).position, 0.5f));
        
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(15).position, 0.2f));

        // Once samLever is switched, Buddy pulls buddyLever only if it is still unswitched. A
        // lever that is already switched is left alone.
        while(!samLever.isSwitched)
        {
            yield return null;
        }
        
        if(!buddyLever.isSwitched)
        {
            Buddy.PullLever();
            yield return new WaitForSeconds(1.3f);

            buddyLever.SimulateLeverSwitch();
        }

        yield return new WaitForSeconds(3.0f);

        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(16).position, 1.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(17).position, 0.2f));
        
        // Buddy is parked far from play at (5000, 0, 0) rather than destroyed.
        Buddy.Teleport(new Vector3(5000.0f, 0.0f, 0.0f));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    void CancelBuddyAction()
    {
    }

    IEnumerator SimulateSpin(float dur)
    {
        for(float i = 0.0f; i < 0.8f * dur; i += Time.deltaTime)
        {
            secondSpinner.SimulateSpin(45);
            yield return null;
        }
    }

    void OnDestroy()
    {
        // Removing a handler that is not subscribed does nothing, so this works whether BuddyLogic
        // never subscribed, is mid-sequence or has already unsubscribed.
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }
}
