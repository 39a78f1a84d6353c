/*
 * Forces Samuel to walk while he is inside an area. In Bounds mode, a box that follows this object
 * is tested, and ForceWalk is called only when Samuel enters or leaves it. In Collision mode,
 * physical contact is recorded in OnCollisionStay, and Update sets ForceWalk from how recent that
 * contact is.
 */
using UnityEngine;

public class WalkArea : MonoBehaviour
{
    public enum AreaType { Bounds, Collision }
    public AreaType areaType;

    [Tooltip("Where the trigger should be relative to the object that walk.")]
    public Vector3 triggerPosition;
    [Tooltip("The dimensions of the trigger.")]
    public Vector3 triggerDimensions;

    private bool isIn;
    private float lastCollision;

    private void Update()
    {
        if(areaType == AreaType.Bounds)
        {
            // The box is rebuilt every frame, so it moves with the object.
            Bounds triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

            if (!isIn && triggerBounds.Contains(Samuel.samuelTran.position))
            {
                isIn = true;
                Samuel.samuelController.ForceWalk(true);
            }
            else if (isIn && !triggerBounds.Contains(Samuel.samuelTran.position))
            {
                isIn = false;
                Samuel.samuelController.ForceWalk(false);
            }
        } 
        else
        {
            // Walking stays forced for up to 0.1 s after the last contact. ForceWalk is called
            // every frame in this mode, with true or false.
            if(Time.time - lastCollision < 0.1f)
            {
                Samuel.samuelController.ForceWalk(true);
            } 
            else
            {
                Samuel.samuelController.ForceWalk(false);
            } 
        }

    }

    private void OnCollisionStay(Collision collision)
    {
        if(collision.gameObject.Equals(Samuel.samuel))
        {
            lastCollision = Time.time;
        }
    }
}
