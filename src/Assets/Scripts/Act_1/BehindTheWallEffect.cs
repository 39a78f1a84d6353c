/*
 * Hides or shows an object depending on whether a ray from the camera side reaches it. Each frame
 * it casts one ray per offset point and checks whether the first solid collider hit belongs to
 * this object. It then changes the render queue of the listed renderers' materials, but only when
 * the result differs from the last frame, which it tracks in isObjectVisible.
 */
using UnityEngine;

public class BehindTheWallEffect : MonoBehaviour
{
    [Tooltip("Point offsets from this game object to check if an object is behind the wall.")]
    public Vector3[] positionOffsets;
    [Tooltip("Renderers in this objects gameobject that will be used to set the render queue.")]
    public Renderer[] renderers;

    [Tooltip("Determines if the effect is working.")]
    public bool effectEnabled = true;

    /// <summary>
    /// Starts true, so nothing is changed until the first frame in which no ray reaches this
    /// object.
    /// </summary>
    private bool isObjectVisible = true;

    private void Update()
    {
        bool isObjectBehindTheWall = false;

        foreach (Vector3 posOffset in positionOffsets)
        {
            // The ray starts 100 times the TowardsCamera vector out from the point, runs back
            // along that vector for 100 units, skips the Ignore Raycast layer and ignores
            // triggers.
            if (Physics.Raycast(transform.position + posOffset + 100 * CameraFollow.TowardsCamera(transform.position + posOffset), -CameraFollow.TowardsCamera(transform.position + posOffset), out RaycastHit info, 100f, -1 - Physics.IgnoreRaycastLayer, QueryTriggerInteraction.Ignore))
            {
                if (info.collider.gameObject.Equals(gameObject) || (info.rigidbody != null && info.rigidbody.gameObject.Equals(gameObject)))
                {
                    isObjectBehindTheWall = true;
                }
            }
        }

        // With the effect off, the object is always treated as seen directly, so the default queue
        // is kept.
        if (!effectEnabled)
        {
            isObjectBehindTheWall = true;
        }

        if (isObjectBehindTheWall && !isObjectVisible)
        {
            foreach (Renderer r in renderers)
            {
                if (r != null && r.material != null)
                {
                    // A render queue of -1 makes each material use its shader's own queue again.
                    r.material.renderQueue = -1;
                }
            }
            isObjectVisible = true;
        }

        else if (!isObjectBehindTheWall && isObjectVisible)
        {
            foreach (Renderer r in renderers)
            {
                if (r != null && r.material != null)
                {
                    // Queue 1 comes before the standard queues, which start at Background (1000),
                    // so this material is drawn before them.
                    r.material.renderQueue = 1;
                }
            }
            isObjectVisible = false;
        }
        
    }
}
