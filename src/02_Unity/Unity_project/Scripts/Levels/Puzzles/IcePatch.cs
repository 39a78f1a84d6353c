/*
 * Ice that cracks on contact, breaks once contact lasts past a second, then reforms.
 * OnCollisionStay handles cracking and breaking, and Update handles the timed recovery.
 */
using UnityEngine;

public class IcePatch : MonoBehaviour
{
	public bool isCracking;
	public MeshRenderer crackMR;

	float lastTimeHit;
	bool isCracked;
	bool isDestroyed;


    void Update()
	{
		if (!isCracking)
		{
			return;
		}

		// Five seconds after breaking, the patch reforms still cracked with its timer restarted,
		// so the crack disappears five seconds later.
		if (isDestroyed && Time.time - lastTimeHit > 5)
		{
			isDestroyed = false;
			GetComponent<Collider>().enabled = true;
			GetComponent<MeshRenderer>().enabled = true;
			crackMR.enabled = true;
			lastTimeHit = Time.time;
		}

		if (isCracked && Time.time - lastTimeHit > 5)
		{
			isCracked = false;
			crackMR.enabled = false;
		}
	}


	void OnCollisionStay (Collision collision)
	{
		if (!isCracking)
		{
			return;
		}

		// Objects tagged BluePlank lose their physics material and get mass 200 instead of
		// cracking the ice.
		if (collision.gameObject.tag.Equals("BluePlank"))
		{
			collision.collider.material = null;
			collision.rigidbody.mass = 200;
			return;
		}

		if (!isCracked)
		{
			isCracked = true;
			crackMR.enabled = true;
			lastTimeHit = Time.time;
		}
		else
		{
			// lastTimeHit is not refreshed while cracked, so continued contact breaks the patch
			// once a second has passed since the first crack.
			if (!isDestroyed && Time.time - lastTimeHit > 1)
			{
				isDestroyed = true;
				GetComponent<Collider>().enabled = false;
				GetComponent<MeshRenderer>().enabled = false;
				crackMR.enabled = false;
				lastTimeHit = Time.time;
			}
		}
	}


	public void ResetIcePatch ()
	{
		isDestroyed = false;
		isCracked = false;
		GetComponent<Collider>().enabled = true;
		GetComponent<MeshRenderer>().enabled = true;
		crackMR.enabled = false;
	}
}
