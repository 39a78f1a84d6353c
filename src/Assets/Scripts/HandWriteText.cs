/*
 * When it starts, has AdamHand write from the start point to the end point, using the mask
 * transform. Both points are first moved 10 units toward the camera.
 */
using UnityEngine;

public class HandWriteText : MonoBehaviour
{
    public Transform startTran;

    public Transform endTran;
    public Transform maskTran;

    void Start()
    {
        Vector3 startPosition = startTran.position + 10 * CameraFollow.TowardsCamera(startTran.position);
        
        AdamHand.Write(startPosition, endTran.position + 10 * CameraFollow.TowardsCamera(endTran.position), maskTran);
    }

    void Update()
    {
        
    }
}
