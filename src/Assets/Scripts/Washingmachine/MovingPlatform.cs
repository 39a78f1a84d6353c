/*
 * Moves a rigidbody platform through offsets from its start in a loop, pausing delayDuration at
 * each point. Collisions are handled by type: stopOnCollision halts until the thing hit moves off,
 * goBackOnCollision heads for the next point, continueOnCollision ignores hits.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    public float speed = 1;
    public Vector3[] offset;
    public PlatformType platformType;
    public float delayDuration;
    public float randomizeSpeedRange;

    Transform blockTransform;
    float blockDistance;

    float lastBlockTime;

    Vector3 startPos;
    int offsetIndex;

    Rigidbody myRigidbody;

    float moveTime;

    // Use this for initialization
    void Start()
    {
        startPos = transform.position;
        offsetIndex = 0;
        // Randomized once; speed 2 with range 0.5 gives a value in 1.5 to 2.5.
        speed = Random.Range(speed - randomizeSpeedRange, speed + randomizeSpeedRange);

        myRigidbody = GetComponent<Rigidbody>();

        moveTime = Time.time;
    }

    void FixedUpdate()
    {
        if (blockTransform != null)
        {
            // Stays stopped until the blocker is more than 0.1 units farther than at contact.
            if (Vector3.Distance(transform.position, blockTransform.position) > blockDistance + 0.1f)
            {
                blockTransform = null;
            }
        }
        else if (Time.time > moveTime)
        {
            Vector3 newPos = Vector3.MoveTowards(transform.position, startPos + offset[offsetIndex], speed * Time.deltaTime);

            myRigidbody.MovePosition(newPos);

            // MoveTowards returns the exact target once it is within one step, so this compare
            // holds; the index then wraps, so with 3 offsets index 2 goes to 0.
            if (newPos == startPos + offset[offsetIndex])
            {
                offsetIndex = (offsetIndex + 1) % offset.Length;
                moveTime = Time.time + delayDuration;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (platformType == PlatformType.goBackOnCollision)
        {
            // Two hits within 0.1 s stop the platform like stopOnCollision. A single hit sends it
            // to the next point, which with two offsets is back the way it came.
            if (Time.time - lastBlockTime < 0.1f)
            {
                blockTransform = collision.transform;
                blockDistance = Vector3.Distance(transform.position, blockTransform.position);
            }
            else
            {
                offsetIndex = (offsetIndex + 1) % offset.Length;
            }
            lastBlockTime = Time.time;
        }
        else if (platformType == PlatformType.stopOnCollision)
        {
            blockTransform = collision.transform;
            blockDistance = Vector3.Distance(transform.position, blockTransform.position);
        }
    }

    public enum PlatformType
    {
        continueOnCollision,
        stopOnCollision,
        goBackOnCollision
    }
}
