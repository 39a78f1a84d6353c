/*
 * Fires Kick on every child TrapSpike at once, first after startDelay and then in a loop. Each
 * round waits middleDelay + endDelay + 1 seconds; e.g. 1 and 2 give a 4 second cycle, and the
 * extra second covers the spike's roughly 0.75 seconds of motion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrapSpikeMaster : MonoBehaviour
{
    public float startDelay;
    public float middleDelay;
    public float endDelay;

    private TrapSpike[] trapSpikes;

    void Start()
    {
        trapSpikes = GetComponentsInChildren<TrapSpike>();
        StartCoroutine(NotifyLoop());
    }

    IEnumerator NotifyLoop()
    {
        yield return new WaitForSeconds(startDelay);
        while (true)
        {
            foreach(TrapSpike ts in trapSpikes)
            {
                // The kick coroutines run on this component, not on the spikes.
                StartCoroutine(ts.Kick(middleDelay));
            }

            yield return new WaitForSeconds(middleDelay + endDelay + 1);
        }
    }
}
