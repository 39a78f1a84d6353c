/*
 * Checks two press sequences on two sets of lightplates that share one index space. Finishing one
 * set fires switchable1. Finishing both fires switchable2 a little later, lets the glowstone snap
 * on and fires the music switch. Plates report presses through OnLightplateLit with their
 * registration index. A wrong press locks both sequences until OnSwitch resets them, which happens
 * on the first call and every other one after.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class SwitchableDoubleLightplatePuzzle : Switchable
{
    public Lightplate[] lightplates1;
    public Lightplate[] lightplates2;
    public int[] patternIndexes1;
    public int[] patternIndexes2;
    public Switchable switchable1, switchable2;
    public SnapOnGlowstone glowstone;
    public Switchable switchableMusicSwitch;

    int nextIndex1, nextIndex2;
    bool isDone1, isDone2, isDone;
    float lastSwitchTime;

    bool isAtStart = true;

    [FMODUnity.EventRef]
    public string soundClipGood = "event:/Inked/Act 2/Underworld/Floor light/Floor light";
    [FMODUnity.EventRef]
    public string soundClipBad = "event:/Inked/Act 2/Underworld/Floor light/Floor light bad";

    void Start()
    {
        for (int i = 0; i < lightplates1.Length; i++)
        {
            lightplates1[i].RegisterPuzzle(this, i);
        }
        for (int i = 0; i < lightplates2.Length; i++)
        {
            // Second-set plates are numbered after the first set; with 4 plates in set 1 they get
            // 4, 5 and so on.
            lightplates2[i].RegisterPuzzle(this, lightplates1.Length + i);
        }

        // Shifts the second pattern into the same numbering, so {0, 2} becomes {4, 6}; the array
        // is changed in place, so this must run only once.
        for (int i = 0; i < patternIndexes2.Length; i++)
        {
            patternIndexes2[i] += lightplates1.Length;
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        if (isAtStart)
        {
            foreach (Lightplate l in lightplates1)
            {
                l.ResetLightplate();
            }
            foreach (Lightplate l in lightplates2)
            {
                l.ResetLightplate();
            }
            nextIndex1 = 0;
            nextIndex2 = 0;
            // If exactly one half was finished, switchable1 was fired for it, so firing it again
            // undoes that.
            if ((isDone1 && !isDone2) || (!isDone1 && isDone2))
            {
                switchable1.OnSwitch(null);
            }
            isDone1 = false;
            isDone2 = false;
        }
        isAtStart = !isAtStart;
    }

    public void OnLightplateLit(int index)
    {
        if (nextIndex1 == -1 || nextIndex2 == -1 || isDone)
        {
            StartCoroutine(PlaySoundBad());
            return;
        }

        // A press is tried against the first sequence before the second, so a plate expected by
        // both advances only the first.
        if (!isDone1 && index == patternIndexes1[nextIndex1])
        {
            StartCoroutine(PlaySoundGood());
            nextIndex1++;
            if (nextIndex1 == patternIndexes1.Length)
            {
                if (!isDone && isDone2)
                {
                    isDone = true;
                    StartCoroutine(PuzzleFinish());
                    glowstone.canSnapOn = true;
                    switchableMusicSwitch.OnSwitch(null);
                }
                else if (!isDone && !isDone2)
                {
                    switchable1.OnSwitch(null);
                    lastSwitchTime = Time.time;
                }
                isDone1 = true;
            }
        }
        else if (!isDone2 && index == patternIndexes2[nextIndex2])
        {
            StartCoroutine(PlaySoundGood());
            nextIndex2++;
            if (nextIndex2 == patternIndexes2.Length)
            {
                if (!isDone && isDone1)
                {
                    isDone = true;
                    StartCoroutine(PuzzleFinish());
                    glowstone.canSnapOn = true;
                    switchableMusicSwitch.OnSwitch(null);
                }
                else if (!isDone && !isDone1)
                {
                    switchable1.OnSwitch(null);
                    lastSwitchTime = Time.time;
                }
                isDone2 = true;
            }
        }
        else
        {
            StartCoroutine(PlaySoundBad());
            // -1 matches neither pattern check, and the guard above turns every later press into
            // the bad sound until reset.
            nextIndex1 = -1;
            nextIndex2 = -1;
        }
    }

    IEnumerator PlaySoundGood()
    {
        yield return new WaitForSeconds(0.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipGood, transform.position);
    }

    IEnumerator PlaySoundBad()
    {
        yield return new WaitForSeconds(0.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBad, transform.position);
    }

    IEnumerator PuzzleFinish()
    {
        // Aims for about 2 seconds after switchable1 last fired; if that was at t=10 and the
        // second half ends at t=10.5, the wait is 1.5 s.
        yield return new WaitForSeconds(2 - (Time.time - lastSwitchTime));
        switchable2.OnSwitch(null);
    }
}
