/*
 * While enabled, checks every half second whether Samuel is inside this stain's sphere or box.
 * When he is, it refreshes the last footstep splatter time in Footsteps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InkStain : MonoBehaviour
{
    public float distance = 10f;
    public InkStainShape inkStainShape;
    public Vector3 dimensions = new Vector3(10f, 2f, 10f);
    public Vector3 offset;
    Bounds inkStainBounds;

    void OnEnable()
    {
        StartCoroutine(CheckDistance());

        if (inkStainShape == InkStainShape.Box)
        {
            // The box is axis-aligned and ignores rotation. It is built once on enable, so moving
            // the stain afterwards leaves the box where it was until the stain is enabled again.
            inkStainBounds = new Bounds(this.transform.position + offset, dimensions);
        }
    }

    IEnumerator CheckDistance()
    {
        yield return null;

        while (true)
        {
            if (CheckSphere() || CheckBox())
            {
                Footsteps.UpdateLastFootstepSplatterTime();
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    bool CheckSphere()
    {
        // Only the sphere centre turns the offset by the stain's rotation. The box uses the offset
        // unrotated.
        return inkStainShape == InkStainShape.Sphere
            && Vector3.Distance(Samuel.samuelTran.position, this.transform.position + this.transform.rotation * offset) < distance;
    }

    bool CheckBox()
    {
        bool inside = inkStainShape == InkStainShape.Box
            && inkStainBounds.Contains(Samuel.samuelTran.position);

        return inside;
    }
}
