/*
 * Polls once a second for an object carrying SnapOnGlowstone inside a box centred on
 * transform.position + triggerPosition. When one sits within 0.5 units of that point on the XZ
 * plane, it is snapped onto the point and every registered IGlowstoneLockable receives its
 * glowstoneType through OnLock. While locked, only that same transform is watched, and once it
 * drifts more than 0.1 units horizontally, the lockables get OnUnlock and the lock state is
 * cleared. Lockables add themselves through RegisterLockable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlowstoneLock : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = Vector3.one;

    private List<IGlowstoneLockable> lockables = new List<IGlowstoneLockable>();
    private bool isLocked;
    private Transform lockedGlowstoneTransform;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(CheckGlowstone());
    }

    IEnumerator CheckGlowstone()
    {
        // Waits one frame before the first check, so lockables that register in their own Start
        // are already in the list before any OnLock call.
        yield return null;
        while (true)
        {
            if (isLocked)
            {
                // Y is zeroed by Scale, so only X and Z count and lifting the glowstone does not
                // unlock it; e.g. point (2,0,3) and glowstone (2.05,5,3) give 0.05, which stays
                // locked.
                if (Vector3.Distance(Vector3.Scale(lockedGlowstoneTransform.position, new Vector3(1, 0, 1)), Vector3.Scale(transform.position + triggerPosition, new Vector3(1, 0, 1))) > 0.1f)
                {
                    OnUnlock();
                }
            }
            else
            {
                // OverlapBox takes half extents, hence triggerDimensions / 2.
                Collider[] colliders = Physics.OverlapBox(transform.position + triggerPosition, triggerDimensions / 2);
                foreach (Collider c in colliders)
                {
                    if (c.GetComponent<SnapOnGlowstone>() == null)
                        continue;

                    // The capture radius of 0.5 is wider than the release radius of 0.1, which
                    // works because OnLock snaps the object to distance 0. The loop does not stop
                    // after a lock, so a second qualifying glowstone in the same scan also calls
                    // OnLock and becomes the tracked transform.
                    if (Vector3.Distance(Vector3.Scale(c.transform.position, new Vector3(1, 0, 1)), Vector3.Scale(transform.position + triggerPosition, new Vector3(1, 0, 1))) < 0.5f)
                    {
                        OnLock(c.gameObject);
                    }
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    void OnLock(GameObject glowstone)
    {
        Vector3 snappingPosition = transform.position + triggerPosition;
        // Keeps the glowstone's own height and moves only X and Z.
        snappingPosition.y = glowstone.transform.position.y;
        glowstone.transform.position = snappingPosition;

        isLocked = true;
        lockedGlowstoneTransform = glowstone.transform;

        foreach (IGlowstoneLockable l in lockables)
        {
            if (l == null)
                continue;
            l.OnLock(glowstone.GetComponent<SnapOnGlowstone>().glowstoneType);
        }
    }

    void OnUnlock()
    {
        foreach (IGlowstoneLockable l in lockables)
        {
            // The type is read from lockedGlowstoneTransform before it is cleared below, so this
            // loop must run first.
            l.OnUnlock(lockedGlowstoneTransform.GetComponent<SnapOnGlowstone>().glowstoneType);
        }

        isLocked = false;
        lockedGlowstoneTransform = null;
    }

    /// <summary>
    /// Duplicates are not filtered, so a lockable registered twice receives every event twice.
    /// </summary>
    public void RegisterLockable(IGlowstoneLockable newLockable)
    {
        lockables.Add(newLockable);
    }

    public bool IsLocked()
    {
        return isLocked;
    }
}
