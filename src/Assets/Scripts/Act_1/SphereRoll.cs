/*
 * Feeds the sphere's speed to a looping rolling sound and slowly damps slow rolling on level
 * ground. It also plays hit sounds scaled by impact speed and frees the sound when destroyed.
 */
using UnityEngine;
using FMOD;
using FMOD.Studio;
using FMODUnity;

public class SphereRoll : MonoBehaviour
{
    public InkedUtils.ObjectHitSoundType objectHitSoundType;

    private Rigidbody myRigidbody;

    [EventRef]
    public string sphereClip = "event:/Inked/Act 1/Sphere/Rolling";

    private EventInstance sphereEvent;
    private ParameterInstance sphereRollParam;

    // Use this for initialization
    void Start()
    {
        sphereEvent = RuntimeManager.CreateInstance(sphereClip);
        // Attached to the transform and rigidbody so the sound follows the sphere.
        RuntimeManager.AttachInstanceToGameObject(sphereEvent, transform, GetComponent<Rigidbody>());
        sphereEvent.getParameter("Speed", out sphereRollParam);
        sphereEvent.start();

        myRigidbody = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        sphereRollParam.setValue(myRigidbody.velocity.magnitude);

        if (Mathf.Abs(myRigidbody.velocity.y) < 0.01f)
        {
            if (myRigidbody.velocity.magnitude < 1.0f)
            {
                // Below 1 unit/s with no vertical motion, speed drops by 0.1 per second along the
                // motion; at 60 fps that is about 0.0017 a frame.
                myRigidbody.velocity -= myRigidbody.velocity.normalized * 0.1f * Time.deltaTime;
                myRigidbody.angularVelocity -= myRigidbody.angularVelocity.normalized * 0.1f * Time.deltaTime;
            }
        }
    }

    void OnDestroy()
    {
        if (sphereEvent != null)
        {
            sphereEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            sphereEvent.release();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Hit strength is a tenth of the impact speed, e.g. an impact speed of 5 gives 0.5.
        InkedUtils.PlayObjectHitSound(transform, myRigidbody, 0.1f * collision.relativeVelocity.magnitude, objectHitSoundType);
    }
}
