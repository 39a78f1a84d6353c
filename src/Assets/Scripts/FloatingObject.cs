/*
 * Gives a Rigidbody buoyancy once SetWater has registered a water surface. Each physics step damps
 * fast motion, pushes toward a target height relative to that surface and torques the body back
 * upright. The body leaves the water by itself once it rises far enough above the target, which
 * restores the mass saved in Awake. BlowerBlow separately slides the body along a direction for a
 * few seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class FloatingObject : MonoBehaviour
{

    public float floatingOffsetY = 0f;
    public float underwaterOffsetY = 0f;

    public float gravityMultiplier = 1f;
    public float outsideWaterY = 0.1f;

    public bool affectRotation = true;

    /// <summary>
    /// Mass used while in water. Zero means the normal mass is kept.
    /// </summary>
    public float massInWater = 0f;

    private bool isInWater;
    private Transform waterTran;
    private Rigidbody myRigidbody;

    private float underwaterOffsetYdelta = 0f;

    /// <summary>
    /// Mass captured in Awake, before any SetWater call, and restored on leaving the water.
    /// </summary>
    private float oldMass;

    public float blowerPushSpeed = 1f;

    [FMODUnity.EventRef] public string soundClip = "event:/Inked/Act 2/Swamp/Water/Object dropped in water";

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
        oldMass = myRigidbody.mass;
    }

    void FixedUpdate()
    {
        if (isInWater)
        {
            if (myRigidbody.velocity.magnitude > 1f)
            {
                // Speeds over 1 lose 10% each physics step, which calms splashes without stopping
                // slow drift.
                myRigidbody.velocity *= 0.9f;
            }
            if (myRigidbody.angularVelocity.magnitude > 1f)
            {
                myRigidbody.angularVelocity *= 0.9f;
            }

            //First, check the y
            float offset = transform.position.y - (waterTran.position.y + floatingOffsetY + underwaterOffsetYdelta);
            if (offset > 0 && gravityMultiplier < 0)
            {
                //If we're in a GravityModifier, gravity goes wrong way, so skip y corrections
            }
            else
            {
                // Acceleration is (offset × gravityMultiplier − 0.9) × Physics.gravity. With
                // gravity pointing down and a multiplier of 1, offset −1 gives 1.9 g upward,
                // offset 0 gives 0.9 g upward, and offset 1 gives 0.1 g downward. This acts as a
                // spring around the target height.
                myRigidbody.AddForce((offset * gravityMultiplier - 0.9f) * Physics.gravity, ForceMode.Acceleration);
            }
            if (offset > -0.1f && offset < 0f && gravityMultiplier > 0f)
            {
                // Just below the target height, velocity is cut by 30% so the body settles instead
                // of bobbing.
                myRigidbody.velocity *= 0.7f;
            }


            //Then the rotation
            Vector3 rot = transform.localEulerAngles;
            //angles in eulers between -180 and 180
            while (rot.x > 180)
            {
                rot.x -= 360;
            }
            while (rot.x < -180)
            {
                rot.x += 360;
            }
            while (rot.z > 180)
            {
                rot.z -= 360;
            }
            while (rot.z < -180)
            {
                rot.z += 360;
            }

            if (affectRotation)
            {
                // Torque is stronger beyond 5 degrees of tilt. For example, 20° gives −4 and 3°
                // gives −0.1, so large tilts right quickly and small ones ease in.
                if (Mathf.Abs(rot.x) > 5)
                {
                    myRigidbody.AddRelativeTorque(-rot.x / 5 * Vector3.right, ForceMode.Acceleration);
                }
                else
                {
                    myRigidbody.AddRelativeTorque(-rot.x / 30 * Vector3.right, ForceMode.Acceleration);
                }

                if (Mathf.Abs(rot.z) > 5)
                {
                    myRigidbody.AddRelativeTorque(-rot.z / 5 * Vector3.forward, ForceMode.Acceleration);
                }
                else
                {
                    myRigidbody.AddRelativeTorque(-rot.z / 30 * Vector3.forward, ForceMode.Acceleration);
                }
            }

            // Lowers the next step's target height by up to |underwaterOffsetY| as tilt grows.
            // Twice |rot.x| is clamped to 20, so 10° or more of tilt gives the full amount and 5°
            // gives half.
            underwaterOffsetYdelta = -Mathf.Abs(Mathf.Clamp(Mathf.Abs(rot.x) + Mathf.Abs(rot.x), 0, 20) / 20 * underwaterOffsetY);

            // Above outsideWaterY the body counts as out of the water. That reset lets a later
            // SetWater call register it again.
            if (offset > outsideWaterY)
            {
                isInWater = false;
                myRigidbody.mass = oldMass;
                //We're probably out of the water now
            }
        }
    }

    public void BlowerBlow(Vector3 direction)
    {
        StartCoroutine(Blow(direction));
    }

    IEnumerator Blow(Vector3 direction)
    {
        float coroutineCounter = 0;
        while (coroutineCounter < 1)
        {
            // Each step moves the body by blowerPushSpeed × direction × the fade-out curve at the
            // current progress × the frame time, so the push weakens as the curve falls.
            myRigidbody.MovePosition(transform.position + blowerPushSpeed * direction * InkedCurves.inkedCurves.fadeOutSharpSmooth.Evaluate(coroutineCounter) * Time.deltaTime);
            yield return new WaitForFixedUpdate();
            // Progress grows 0.3 per second of physics time, so a blow lasts about 3.3 seconds.
            // Overlapping calls run separate coroutines whose pushes add up.
            coroutineCounter += (0.3f) * Time.fixedDeltaTime;

        }
    }

    public void SetWater(Transform newWaterTran)
    {
        // Only the first entry counts. Later calls keep the original water transform until the
        // body leaves.
        if (!isInWater)
        {
            isInWater = true;
            //Don't enter in the water water again if already entered
            waterTran = newWaterTran;

            if (massInWater != 0)
            {
                myRigidbody.mass = massInWater;
            }

            // Inside the first second after level load no sound plays, so objects placed in water
            // at start stay silent.
            if (Time.timeSinceLevelLoad > 1) //Check for time for making sure "level load" sounds don't play
            {
                FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
            }
        }
    }

    public bool IsInWater()
    {
        return isInWater;
    }
}
