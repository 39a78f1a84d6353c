/*
 * Once a second, checks a box around this object for anything tagged BluePlank. While one is
 * there, it turns on one chosen move bound on each listed glowstone, and otherwise turns them off.
 * The loop is a coroutine started in Start that never ends, so the bounds can trail the plank by
 * up to a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlowstonePlankPuzzle : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public SnapOnGlowstone[] glowstones;
    /// <summary>
    /// Parallel to glowstones: entry i picks which moveBounds slot of glowstones[i] is toggled, so
    /// it needs at least as many entries as glowstones.
    /// </summary>
    public int[] boundsIndex;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CheckPlank());
    }

    IEnumerator CheckPlank()
    {
        while (true)
        {
            // OverlapBox takes half extents, hence halving the full box size.
            Collider[] colliders = Physics.OverlapBox(transform.position + triggerPosition, triggerDimensions / 2);

            bool plankFound = false;
            foreach (Collider c in colliders)
            {
                if (c.tag.Equals("BluePlank"))
                {
                    plankFound = true;
                }
            }
            if (plankFound)
            {
                for (int i = 0; i < glowstones.Length; i++)
                {
                    glowstones[i].moveBounds[boundsIndex[i]].isActive = true;
                }
            }
            else
            {
                for (int i = 0; i < glowstones.Length; i++)
                {
                    glowstones[i].moveBounds[boundsIndex[i]].isActive = false;
                }
            }
            yield return new WaitForSeconds(1);
        }
    }
}
