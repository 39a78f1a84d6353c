/*
 * Pushes this rigidbody away from a blower along one of four axes, chosen from the blower's
 * quarter-turn rotation, and plays a hit sound on collisions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BlowableObject : MonoBehaviour, IBlowable
{
    public float blowForce = 100;
	public float blowForceTurbine = 10;

    public InkedUtils.ObjectHitSoundType objectHitSoundType;


    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        Vector3 blowerDirection = Vector3.zero;
        // C# % keeps the sign of the left operand, so negative rotations are raised by 4 first: -3
        // becomes 1, which maps to Vector3.left.
        for (; blowerRot < 0; blowerRot += 4) { }

        if (blowerRot % 4 == 0) { blowerDirection = Vector3.back; }
        else if (blowerRot % 4 == 1) { blowerDirection = Vector3.left; }
        else if (blowerRot % 4 == 2) { blowerDirection = Vector3.forward; }
        else if (blowerRot % 4 == 3) { blowerDirection = Vector3.right; }

        StartCoroutine(BlowerBlow(blowerPos, blowerDirection));
    }

    IEnumerator BlowerBlow(Vector3 blowerPosition, Vector3 blowerDirection)
    {
        // Steps by twice the fixed timestep, so the push lasts about half a second of fixed
        // updates and applies only while within 4 units; the turbine check is repeated on every
        // step.
        for (float i = 0; i < 1; i += 2 * Time.fixedDeltaTime)
        {
            float distance = Vector3.Distance(transform.position, blowerPosition);
            if (distance < 4)
            {
				if (ObjectsScript.objectsScript.IsBlowerTurbine())
				{
					GetComponent<Rigidbody>().AddForce(blowForceTurbine * blowerDirection, ForceMode.Force);
				}
				else
				{
					GetComponent<Rigidbody>().AddForce(blowForce * blowerDirection, ForceMode.Force);
				}
            }
            yield return new WaitForFixedUpdate();
        }
    }


	void OnCollisionEnter (Collision collision)
	{
		// Skips hit sounds during the first second after the level loads.
		if (Time.timeSinceLevelLoad < 1)
		{
			return;
		}

		InkedUtils.PlayObjectHitSound(transform, GetComponent<Rigidbody>(), 1, objectHitSoundType);
	}
}
