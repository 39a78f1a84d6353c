/*
 * Lets a cactus be knocked loose. A blow makes its rigidbody dynamic and starts a short coroutine
 * that pushes it away from the blower. A collision with any moving rigidbody other than Samuel
 * also frees it and plays a hit sound.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class Cactus : MonoBehaviour, IBlowable
{
    [EventRef] public string soundClipHit = "event:/Inked/Act 2/Desert/Cactus/Cactus hit";
	public float blowForce = 100;
	public float blowForceTurbine = 10;

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
		GetComponent<Rigidbody>().isKinematic = false;

        Vector3 direction = Vector3.zero;
        // Brings negative rotation steps into 0 to 3, so -1 becomes 3 and the cactus is pushed
        // right.
        while (blowerRot < 0)
            blowerRot += 4;
		if (blowerRot % 4 == 0)
		{
			direction = Vector3.back;
		}
		else if (blowerRot % 4 == 1)
		{
			direction = Vector3.left;
		}
		else if (blowerRot % 4 == 2)
		{
			direction = Vector3.forward;
		}
		else if (blowerRot % 4 == 3)
		{
			direction = Vector3.right;
		}

		StartCoroutine(BlowerBlow(blowerPos, direction));
    }

	IEnumerator BlowerBlow(Vector3 blowerPosition, Vector3 blowerDirection)
	{
		// i grows by twice the physics step, so the push lasts about half a second. With a 0.02 s
		// step that is 25 steps.
		for (float i = 0; i < 1; i += 2 * Time.fixedDeltaTime)
		{
			float distance = Vector3.Distance(transform.position, blowerPosition);
			// The push applies only while the cactus is within 4 units of the blower, and the
			// turbine check runs again on every step.
			if (distance < 4f)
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

    void OnCollisionEnter(Collision collision)
    {
        // Samuel's own contact never knocks the cactus loose.
        if (collision.gameObject.Equals(Samuel.samuel))
            return;

        if (collision.gameObject.GetComponent<Rigidbody>() != null)            
            if (collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude > 0.2f)
            {
                GetComponent<Rigidbody>().isKinematic = false;
                RuntimeManager.PlayOneShot(soundClipHit, transform.position);
            }
    }
}
