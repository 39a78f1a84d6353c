/*
 * Raises thorns as Samuel approaches a target point, once he has entered a trigger box. Entering
 * the box records his distance to the target. After that, the thorns rise in proportion to his
 * closest approach so far, and updates stop once he is within two units.
 */
using UnityEngine;
using FMODUnity;

public class ThornsGrow : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Vector3 maxGrowPosition;

    public Transform thorns;
    public float thornsYOffset;

    private Bounds triggerBounds;
    private bool isDoneTrigger;
    private bool isDone;

    private float startDistance;
    private float minDistance;
    private Vector3 startPos;

    private void Start()
    {
        startPos = thorns.position;
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    private void Update()
    {
        if (isDone)
        {
            return;
        }

        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            startDistance = Vector3.Distance(Samuel.samuelTran.position, transform.position + maxGrowPosition);
            // Until this runs minDistance is 0, so no distance is smaller and the thorns stay put.
            minDistance = startDistance;
        }

        float distance = Vector3.Distance(Samuel.samuelTran.position, transform.position + maxGrowPosition);
        if (distance < minDistance)
        {
            minDistance = distance;
            // Height only grows because minDistance only shrinks. With startDistance 10, a closest
            // approach of 4 lifts by 0.6 * thornsYOffset.
            thorns.position = startPos + (1f - minDistance / startDistance) * thornsYOffset * Vector3.up;
        }

        if (distance < 2f)
        {
            // The thorns keep their last height rather than snapping to full.
            isDone = true;
        }
    }
}
