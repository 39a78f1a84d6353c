/*
 * A gate slides between its start position and an offset whenever any collider overlaps a trigger
 * box, and this object tips 90 degrees about x once enough fast impacts arrive. CheckGate polls
 * the box each frame and keeps a single tracked slide coroutine, stopping the previous one so two
 * slides never fight over the gate. Each impact either shakes the gate or finishes the puzzle.
 * Finishing sets isDone, which ends CheckGate's loop, disables two BusPortal components, snaps the
 * gate home and starts RotateGate.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using System;

public class BusFightPuzzle: MonoBehaviour
{
    public GameObject busPortal;
    public Transform triggerTran;
    public Transform gate;
    public Vector3 finalGatePos;

    private bool isDone;
    private bool isGateOpen;

    private Vector3 startGatePos;

    private float lastHit;
    private int hitsNumber;

    private Coroutine gateRoutine;

    void Start()
    {
        StartCoroutine(CheckGate());
        startGatePos = gate.position;
        // finalGatePos is entered as an offset from the gate's start and from here on holds the
        // world target, e.g. a start of (2,0,0) plus (0,3,0) gives (2,3,0).
        finalGatePos = gate.position + finalGatePos;
    }

    void OnCollisionEnter(Collision other)
    {
        if(!isDone && other.rigidbody != null)
        {
            if(other.rigidbody.velocity.magnitude > 3 && !other.gameObject.Equals(Samuel.samuel))
            {
                // The puzzle finishes on a hit within 2 s of the previous one, or on the fourth
                // hit. Hits at t=0, 5 and 10 leave hitsNumber at 3, so a hit at t=15 finishes.
                // lastHit starts at zero, so a qualifying hit before t=2 finishes at once.
                if(Time.time - lastHit < 2 || hitsNumber == 3)
                {
                    isDone = true;
                    // Indexes 0 and 1 need busPortal to carry at least two BusPortal components.
                    busPortal.GetComponents<BusPortal>()[0].enabled = false;
                    busPortal.GetComponents<BusPortal>()[1].enabled = false;
                    gate.position = startGatePos;
                    StartCoroutine(RotateGate());
                }
                else
                {
                    lastHit = Time.time;
                    StartCoroutine(FakeRotateGate());
                    hitsNumber++;
                }
            }
        }
    }

    IEnumerator CheckGate()
    {
        while(!isDone)
        {
            // CheckBox takes half extents and no rotation here, so the box is axis aligned.
            if(Physics.CheckBox(triggerTran.position, triggerTran.localScale / 2))
            {
                if(!isGateOpen)
                {
                    isGateOpen = true;
                    if(gateRoutine != null)
                        StopCoroutine(gateRoutine);
                    gateRoutine = StartCoroutine(OpenGate());
                }
            }
            else
            {
                if(isGateOpen)
                {
                    isGateOpen = false;
                    if(gateRoutine != null)
                        StopCoroutine(gateRoutine);
                    gateRoutine = StartCoroutine(CloseGate());
                }
            }
 
            yield return null;
        }
    }

    IEnumerator OpenGate()
    {
        GetComponent<AudioSource>().Play();

        var i = 0.0f;
        var startPos = gate.position;

        while(i < 1.0f)
        {
            i += Time.deltaTime;
            gate.position = Vector3.Lerp(startPos, finalGatePos, i);
            yield return null;
        }
    }

    IEnumerator CloseGate()
    {
        GetComponent<AudioSource>().Play();

        var i = 0.0f;
        var startPos = gate.position;

        while(i < 1.0f)
        {
            i += Time.deltaTime;
            gate.position = Vector3.Lerp(startPos, startGatePos, i);
            yield return null;
        }
    }

    IEnumerator RotateGate()
    {
        var i = 0.0f;
        var startRot = transform.localEulerAngles;
        var dur = 1.0f / 3.0f;

        while(i < 1.0f)
        {
            // The rate is 1/3 per second, doubled past 0.4 and tripled past 0.7. That gives 1.2 s,
            // then 0.45 s, then 0.3 s, about 1.95 s in all, and Lerp clamps any overshoot.
            i += dur * Time.deltaTime;

            if(i > 0.4f)
                i+= dur * Time.deltaTime;
            
            if(i > 0.7f)
                i+= dur * Time.deltaTime;

            transform.localEulerAngles = Vector3.Lerp(startRot, startRot + new Vector3(90.0f, 0.0f, 0.0f), i);
            yield return null;
        }
    }

    IEnumerator FakeRotateGate()
    {
        var i = 0.0f;

        // Shakes the gate along world z at 1 unit per second for about 0.07, 0.07, 0.04 and 0.04
        // s. Each phase ends on the frame that crosses its limit, so the moves need not cancel
        // exactly.
        while(i < 0.07f)
        {
            i += 1 * Time.deltaTime;
            gate.position += Vector3.forward * Time.deltaTime;
            yield return null;
        }

        i = 0.0f;

        while(i < 0.07f)
        {
            i += 1 * Time.deltaTime;
            gate.position += Vector3.back * Time.deltaTime;
            yield return null;
        }

        i = 0.0f;

        while(i < 0.04f)
        {
            i += 1 * Time.deltaTime;
            gate.position += Vector3.forward * Time.deltaTime;
            yield return null;
        }

        i = 0.0f;

        while(i < 0.04f)
        {
            i += 1 * Time.deltaTime;
            gate.position += Vector3.back * Time.deltaTime;
            yield return null;
        }
    }
} 
