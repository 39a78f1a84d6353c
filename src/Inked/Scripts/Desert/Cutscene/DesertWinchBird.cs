/*
 * Moves this object along two straight segments as the winch progresses and shortens the cable
 * during the second half.
 */
using UnityEngine;

public class DesertWinchBird : MonoBehaviour
{
    public SnapOnWinch winch;
    public Vector3 middlePosition;
    public Vector3 finalPosition;
    public Transform cableTransform;

    private Vector3 startPosition;
    private float cableStartScaleZ;
    
    private void Start()
    {
        startPosition = transform.position;
        cableStartScaleZ = cableTransform.localScale.z;
    }

    private void Update()
    {
        // Each half of the winch is stretched to a full blend. For example, progress 0.25 sets the
        // blend to 0.5, halfway to the middle point.
        if (winch.WinchProgress() < 0.5f)
        {
            transform.position = Vector3.Lerp(startPosition, startPosition + middlePosition, 2f * winch.WinchProgress());
        }
        else
        {
            transform.position = Vector3.Lerp(startPosition + middlePosition, startPosition + finalPosition, 2f * (winch.WinchProgress() - 0.5f));
            // At progress 0.75, the z scale is the start value times (1 - 1.7 * 0.25) = 0.575. At
            // 1 it is 0.15 of the start value. x and y are set to 1.
            cableTransform.localScale = new Vector3(1, 1, cableStartScaleZ * (1 - 1.7f * (winch.WinchProgress() - 0.5f)));
        }
    }
}
