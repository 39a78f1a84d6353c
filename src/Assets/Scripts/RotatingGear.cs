/*
 * Turns this object by rotationDirection per second of frame time whenever movingTransform has
 * moved. The direction flips when it moves down, and Mathf.Sign(0) treats a flat move as upward.
 */
using UnityEngine;

public class RotatingGear : MonoBehaviour
{
    public Transform movingTransform;
    public Vector3 rotationDirection;

    private Vector3 lastPosition;

    // Use this for initialization
    void Start ()
    {
        lastPosition = movingTransform.position;
	}

    // Update is called once per frame
    void Update()
    {
        if (lastPosition != movingTransform.position)
        {
            transform.Rotate(Mathf.Sign(movingTransform.position.y-lastPosition.y) * rotationDirection * Time.deltaTime, Space.Self);
            lastPosition = movingTransform.position;
        }
    }
}
