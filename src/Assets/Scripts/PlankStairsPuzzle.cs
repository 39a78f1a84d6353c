/*
 * Polls every 0.2 seconds for a BluePlank-tagged object around stopPlank. It stops pillar when a
 * plank appears and starts it again when the plank leaves. blockingColliders are enabled only
 * while no object named sketch_plank(Clone) exists. OnSwitch waits four seconds, then resets the
 * switch that fired it and triggers every door.
 */
using System.Collections;
using UnityEngine;

public class PlankStairsPuzzle : Switchable
{
    public Switchable[] doors;
    public Pillar pillar, pillar2;
    public GameObject stopPlank;
    public GameObject stairs;
    public Collider[] blockingColliders;

    private bool wasPlank;

    void Start()
    {
        StartCoroutine(CheckPlank());
    }

    private IEnumerator CheckPlank()
    {
        while (true)
        {
            // localScale is passed as half extents, so the tested box is twice stopPlank's scale
            // on each axis and is not rotated.
            Collider[] colliders = Physics.OverlapBox(stopPlank.transform.position, stopPlank.transform.localScale);
            bool isPlank = false;

            foreach (Collider c in colliders)
            {
                if (c.gameObject.tag.Equals("BluePlank"))
                    isPlank = true;
            }

            // Only changes act, and wasPlank is updated only then, so the pillars get one call per
            // transition.
            if (!wasPlank && isPlank)
            {
                pillar.StopPillars();
                wasPlank = isPlank;
            }
            else if (wasPlank && !isPlank)
            {
                pillar.StartPillars();
                wasPlank = isPlank;
            }

            if (GameObject.Find("sketch_plank(Clone)") == null)
            {
                foreach(Collider c in blockingColliders)
                {
                    c.enabled = true;
                }
            }
            else
            {
                foreach (Collider c in blockingColliders)
                {
                    c.enabled = false;
                }
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        lastSwitch = newSwitch;
        StartCoroutine(ResetLever());
    }

    /// <summary>
    /// Each OnSwitch starts its own delayed run. Every run reads lastSwitch when it finishes, so
    /// all of them reset the most recent switch.
    /// </summary>
    private IEnumerator ResetLever()
    {
        yield return new WaitForSeconds(4f);
        if (lastSwitch != null)
        {
            lastSwitch.ResetSwitch();
        }
        foreach (Switchable s in doors)
            s.OnSwitch(null);
    }

}
