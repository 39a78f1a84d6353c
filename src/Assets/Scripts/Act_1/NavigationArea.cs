/*
 * Chooses where navigation arrows should point from a set of weighted positions around this
 * object. Each position is an offset from the object with a priority. IsAtPosition tests whether
 * Samuel stands on a priority-0 position. NextPosition and NextPriority run the same scan and
 * return the chosen point or its priority, so the two methods must keep the same selection rule.
 */
using UnityEngine;

public class NavigationArea : MonoBehaviour
{
    [Tooltip("The positions where the arrows will appear.")]
    public NavigationPosition[] navigationPositions;

    public bool IsAtPosition()
    {
        foreach (NavigationPosition navigationPosition in navigationPositions)
        {
            Vector3 posSam = Samuel.samuelTran.position;
            // Heights are zeroed, so only horizontal distance counts against the 0.5-unit radius.
            posSam.y = 0f;
            Vector3 posNav = transform.position + navigationPosition.positionOffset;
            posNav.y = 0f;
            if (navigationPosition.navigationPriority == 0 && Vector3.Distance(posSam, posNav) < 0.5f)
                return true;
        }

        return false;
    }

    public Vector3 NextPosition()
    {
        Vector3 nextPosition = 99999f * Vector3.up;
        int nextPositionPriority = 9999;
        float nextPositionDistance = 9999f;

        foreach (NavigationPosition navigationPosition in navigationPositions)
        {
            Vector3 posSam = Samuel.samuelTran.position;
            Vector3 posNav = transform.position + navigationPosition.positionOffset;
            // The ray starts 0.5 units above Samuel and runs parallel to the line toward the
            // point. Its length is the full distance, so a position counts only if it is in clear
            // sight.
            Ray ray = new Ray(Samuel.samuelTran.position + 0.5f * Vector3.up, transform.position + navigationPosition.positionOffset - Samuel.samuelTran.position);
            float tempNextPositionDistance = Vector3.Distance(posSam, posNav);

            // A candidate must be both closer and of lower priority than the current best, so the
            // result depends on array order. For example, A (distance 3, priority 2) then B
            // (distance 5, priority 1) returns A, because B is not closer. In the reverse order, B
            // is returned.
            if (tempNextPositionDistance < nextPositionDistance && navigationPosition.navigationPriority < nextPositionPriority && !Physics.SphereCast(ray, .1f, tempNextPositionDistance) && !Physics.SphereCast(ray, .2f, tempNextPositionDistance))
            {
                nextPositionDistance = tempNextPositionDistance;
                nextPositionPriority = navigationPosition.navigationPriority;
                nextPosition = posNav;
            }
        }

        // If no position passed, Samuel's own position is returned.
        if (nextPositionPriority == 9999)
        {
            nextPosition = Samuel.samuelTran.position;
            nextPositionPriority = 0;
        }


        return nextPosition;
    }

    public int NextPriority()
    {
        int nextPositionPriority = 9999;
        float nextPositionDistance = 9999f;

        // This loop must match the one in NextPosition, so that the priority returned belongs to
        // the point NextPosition would choose.
        foreach (NavigationPosition navigationPosition in navigationPositions)
        {
            Vector3 posSam = Samuel.samuelTran.position;
            Vector3 posNav = transform.position + navigationPosition.positionOffset;
            Ray ray = new Ray(Samuel.samuelTran.position + 0.5f * Vector3.up, transform.position + navigationPosition.positionOffset - Samuel.samuelTran.position);
            float tempNextPositionDistance = Vector3.Distance(posSam, posNav);

            if (tempNextPositionDistance < nextPositionDistance && navigationPosition.navigationPriority < nextPositionPriority && !Physics.SphereCast(ray, .1f, tempNextPositionDistance) && !Physics.SphereCast(ray, .2f, tempNextPositionDistance))
            {
                nextPositionDistance = tempNextPositionDistance;
                nextPositionPriority = navigationPosition.navigationPriority;
            }
        }

        // If nothing qualifies, 0 is returned, matching the fallback in NextPosition.
        if (nextPositionPriority == 9999)
        {
            nextPositionPriority = 0;
        }

        return nextPositionPriority;
    }

    /// <summary>
    /// Lower priority values win. Priority 0 is the only value IsAtPosition checks.
    /// </summary>
    [System.Serializable]
    public struct NavigationPosition
    {
        public Vector3 positionOffset;
        public int navigationPriority;
    }
}
