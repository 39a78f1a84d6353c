/*
 * Once a second, counts BluePlank colliders in a box. overrideGlow on the glowbridge is set true
 * each pass and cleared only when at least three are found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlowdoorPuzzle : MonoBehaviour
{
    public Glowbridge glowbridge;
    public Vector3 openingCenter, openingDimensions;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CheckPlayer());
    }

    IEnumerator CheckPlayer()
    {
        while (true)
        {
            Collider[] colliders = Physics.OverlapBox(transform.position + openingCenter, openingDimensions / 2);

            int onePlank = 0;

            glowbridge.overrideGlow = true;
            foreach (Collider col in colliders)
            {
                if (col.gameObject.tag.Equals("BluePlank"))
                {
                    // The third match finds the count at 2 and clears the override. Colliders are
                    // counted, not planks, so one plank with several colliders can count more than
                    // once.
                    if (onePlank == 2)
                    {
                        glowbridge.overrideGlow = false;
                    }
                    else
                    {
                        onePlank++;
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
    }
}
