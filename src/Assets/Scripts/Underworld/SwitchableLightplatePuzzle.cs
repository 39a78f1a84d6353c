/*
 * Checks that lightplates are lit in the order given by patternIndexes and fires every listed
 * switchable once the order is complete. Each plate reports its registration index through
 * OnLightplateLit. A wrong press locks the sequence until OnSwitch resets plates and progress,
 * which happens on the first call and every other one after.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class SwitchableLightplatePuzzle : Switchable
{
    public Lightplate[] lightplates;
    public int[] patternIndexes;
    public Switchable[] switchables;

    int nextIndex;
    /// <summary>
    /// Not cleared by OnSwitch, so after success every press plays the bad sound.
    /// </summary>
    bool isDone;

    bool isAtStart = true;

    [FMODUnity.EventRef]
    public string soundClipGood = "event:/Inked/Act 2/Underworld/Floor light/Floor light";
    [FMODUnity.EventRef]
    public string soundClipBad = "event:/Inked/Act 2/Underworld/Floor light/Floor light bad";

    void Start()
    {
        for (int i = 0; i < lightplates.Length; i++)
        {
            lightplates[i].RegisterPuzzle(this, i);
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        if (isAtStart)
        {
            foreach (Lightplate l in lightplates)
            {
                l.ResetLightplate();
            }
            nextIndex = 0;
        }
        isAtStart = !isAtStart;
    }

    public void OnLightplateLit(int index)
    {
        if (nextIndex == -1 || isDone)
        {
            StartCoroutine(PlaySoundBad());
            return;
        }

        if (index == patternIndexes[nextIndex])
        {
            StartCoroutine(PlaySoundGood());
            nextIndex++;
            if (nextIndex == patternIndexes.Length)
            {
                foreach (Switchable s in switchables)
                {
                    s.OnSwitch(null);
                }
                isDone = true;
            }
        }
        else
        {
            StartCoroutine(PlaySoundBad());
            // -1 trips the guard above, so further presses only play the bad sound until reset.
            nextIndex = -1;
        }
    }

    IEnumerator PlaySoundGood()
    {
        // The sound follows the press by half a second.
        yield return new WaitForSeconds(0.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipGood, transform.position);
    }

    IEnumerator PlaySoundBad()
    {
        yield return new WaitForSeconds(0.5f);
        FMODUnity.RuntimeManager.PlayOneShot(soundClipBad, transform.position);
    }

}
