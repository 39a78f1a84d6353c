/*
 * Bobs an object around the position it had at Start. Each axis advances its own counter by its
 * speed per second. The axis offset is its amplitude times a shared sine curve sampled at that
 * counter.
 */
using UnityEngine;

public class FlyingObject : MonoBehaviour
{

    public float xOffset;
    public float zOffset;

    public float xSpeed;
    public float zSpeed;
    //default values
    public float yOffset = 0.3f;
    public float ySpeed = 0.2f;

    private float xCounter;
    private float yCounter;
    private float zCounter;
    private Vector3 startPos;
    private Vector3 offset;
    void Start()
    {
        startPos = transform.position;
    }

    void Update()
    {
        xCounter += xSpeed * Time.deltaTime;
        yCounter += ySpeed * Time.deltaTime;
        zCounter += zSpeed * Time.deltaTime;

        offset.x = xOffset * InkedCurves.inkedCurves.sinCurve.Evaluate(xCounter);
        offset.y = yOffset * InkedCurves.inkedCurves.sinCurve.Evaluate(yCounter);
        offset.z = zOffset * InkedCurves.inkedCurves.sinCurve.Evaluate(zCounter);

        // The position is rebuilt from startPos every frame, so offsets never accumulate. Any
        // other movement of this transform is overwritten.
        transform.position = startPos + offset;
    }
}
