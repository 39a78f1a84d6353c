/*
 * Moves the apartment main camera toward a point offset from a target against the target's up
 * axis, and turns it to face the target only once it has arrived. One instance registers itself in
 * Awake so that static setters can toggle following and change the target. Start needs
 * InkedRealworld's apartment camera to exist already, and parents a helper transform to it for
 * computing the look rotation.
 */
using UnityEngine;

public class CorkboardCameraFollow : MonoBehaviour
{
    Transform apartmentCameraTransform;
    public static CorkboardCameraFollow corkboardCameraFollow;
    public float followSpeedParam = 1.0f;
    public float followDistanceParam = 1.0f;
    public bool isFollowing;
    Transform targetTransform;
    Transform dummyTransform;
    // Use this for initialization
    void Awake()
    {
        corkboardCameraFollow = this;
    }

    void Start()
    {
        apartmentCameraTransform = InkedRealworld.inkedRealworld.apartmentMainCamera.transform;
        dummyTransform = new GameObject().transform;
        dummyTransform.SetParent(apartmentCameraTransform);
        dummyTransform.localPosition = Vector3.zero;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (isFollowing && targetTransform != null)
        {
            // The goal point is 0.2 × followDistanceParam along the target's negative up axis,
            // approached at 0.1 × followSpeedParam units per second. With both parameters at 1,
            // the camera moves 0.1 units per second toward a point 0.2 units down.
            apartmentCameraTransform.position = Vector3.MoveTowards(apartmentCameraTransform.position, targetTransform.position - followDistanceParam * 0.2f * targetTransform.up, 0.1f * followSpeedParam * Time.deltaTime);
            if (Vector3.Distance(apartmentCameraTransform.position, targetTransform.position - followDistanceParam * 0.2f * targetTransform.up) < 0.01f)
            {
                // The dummy sits at the camera's position, so its LookAt gives the facing
                // rotation, which the camera turns toward at 20 degrees per second.
                dummyTransform.LookAt(targetTransform);
                apartmentCameraTransform.rotation = Quaternion.RotateTowards(apartmentCameraTransform.rotation, dummyTransform.rotation, 20.0f * Time.deltaTime);
            }
        }
    }

    public static void SetIsFollowing(bool newIsFollowing)
    {
        corkboardCameraFollow.isFollowing = newIsFollowing;
    }

    public static void SetTargetTransform(Transform newTarget)
    {
        corkboardCameraFollow.targetTransform = newTarget;
    }
}
