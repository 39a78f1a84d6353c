/*
 * Fires every listed Switchable when switches.Length calls arrive within maxDelay seconds of each
 * other; each call counts for maxDelay seconds, and the call that completes the set fires the
 * targets and is removed at once.
 */
using System.Collections;
using UnityEngine;

public class SwitchableMultiswitchDelay : Switchable
{
    public Switch[] switches;
    public Switchable[] switchables;
    public float maxDelay = 1f;
    int activeSwitches = 0;

    public override void OnSwitch(Switch newSwitch)
    {
        // Counts calls, not distinct switches; newSwitch is not read.
        activeSwitches = activeSwitches + 1;
        if (activeSwitches == switches.Length)
        {
            foreach (Switchable s in switchables)
            {
                s.OnSwitch(null);
            }
            activeSwitches -= 1;
        }
        else
        {
            StartCoroutine(WaitDelay());
        }
    }

    private IEnumerator WaitDelay()
    {
        yield return new WaitForSeconds(maxDelay);
        activeSwitches -= 1;
    }
}
