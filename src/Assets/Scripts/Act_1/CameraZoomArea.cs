/*
 * Changes the camera's size, and optionally its target, while Samuel stands inside a box-shaped
 * area. A coroutine checks Samuel's position once per second and acts only when he crosses the
 * box's edge. The static currentArea field records which area last took control. When a new area
 * takes over, it clears the old area's isIn flag, so the old area does not later reset the camera
 * that the new area has set.
 */
using System.Collections;
using UnityEngine;

public class CameraZoomArea : MonoBehaviour
{
    [Tooltip("How big should the camera be while in the zoom area.")]
    public float cameraSize = 10f;
    [Tooltip("Dimensions of the zoom area.")]
    public Vector3 dimensions;
    [Tooltip("Camera target. If left empty, the camera will follow Samuel.")]
    public Transform cameraTarget;

    public static CameraZoomArea currentArea;

    private bool isIn;
    private Bounds bounds;

    private void OnEnable()
    {
        // The coroutine runs until its first yield before bounds is assigned, and it does not read
        // bounds until after that yield.
        StartCoroutine(CheckPlayer());
        // The box is fixed here, so moving the object afterwards does not move the area.
        bounds = new Bounds(transform.position, dimensions);
    }

    private IEnumerator CheckPlayer()
    {
        yield return null;
        while (true)
        {
            if(!isIn && bounds.Contains(Samuel.samuelTran.position))
            {
                isIn = true;
                CameraFollow.cameraFollow.SetCameraSize(cameraSize);
                if(cameraTarget != null)
                {
                    CameraFollow.cameraFollow.SetTarget(cameraTarget);
                }
                // Clearing the previous area's flag means that area does not see Samuel leave and
                // does not reset the camera size and target.
                if (currentArea != null && currentArea != this)
                {
                    currentArea.ResetIsIn();
                }
                currentArea = this;
            }
            else if(isIn && !bounds.Contains(Samuel.samuelTran.position))
            {
                isIn = false;
                CameraFollow.cameraFollow.ResetCameraSize();
                CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
                // Leaving an area hands the camera back to its default size, with Samuel as the
                // target.
                currentArea = null;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public void ResetIsIn()
    {
        if(isIn)
        {
            isIn = false;
        }
    }
}
