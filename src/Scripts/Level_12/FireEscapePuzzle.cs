/*
 * Watches two boxes each frame until solved: once a RedFire-tagged collider is in the fire box and
 * an IceCube-tagged collider is in the ice box, the cube is melted and StartMelt runs. After three
 * seconds StartMelt grows each water transform's z scale from 0 to 1, one after another. It then
 * stops the fire particles and the burner's emission, waits two more seconds and shrinks each
 * water transform's x scale to 0 in the same order.
 */
using System.Collections;
using UnityEngine;

public class FireEscapePuzzle : MonoBehaviour
{
	public Vector3 fireTriggerPosition;
	public Vector3 fireTriggerDimensions;

	public Vector3 iceCubeTriggerPosition;
	public Vector3 iceCubeTriggerDimensions;

	public Transform[] waterTran;

	public Burner burner;
	public GameObject fireGO;

	bool isDone;

	void Start()
	{
		foreach (Transform t in waterTran)
		{
			// The water starts with zero depth, so it stays invisible until the melt.
			t.localScale = new Vector3(1f, 1f, 0f);
		}
	}

	void Update()
	{
		if (!isDone)
		{
			bool containsFire = false;
			// OverlapBox takes half extents, so the dimensions are halved to be read as full box
			// sizes.
			Collider[] colliders = Physics.OverlapBox(transform.position + fireTriggerPosition, fireTriggerDimensions * 0.5f);
			foreach (Collider c in colliders)
			{
				if (c.tag == "RedFire")
				{
					containsFire = true;
					break;
				}
			}
			if (!containsFire)
			{
				// The ice box is only checked while fire is present, and isDone keeps the melt
				// from starting twice.
				return;
			}

			colliders = Physics.OverlapBox(transform.position + iceCubeTriggerPosition, iceCubeTriggerDimensions * 0.5f);
			foreach (Collider c in colliders)
			{
				if (c.tag == "IceCube")
				{
					isDone = true;
					c.GetComponent<IceCube>().Melt();
					StartCoroutine(StartMelt());
					break;
				}
			}
		}
	}

	IEnumerator StartMelt()
	{
		yield return new WaitForSeconds(3f);

		Vector3 startScale = new Vector3(1f, 1f, 0f);
		Vector3 middleScale = new Vector3(1f, 1f, 1f);
		Vector3 endScale = new Vector3(0f, 1f, 1f);

		foreach (Transform t in waterTran)
		{
			// At 0.5 per second each transform takes about two seconds, and the transforms animate
			// in turn rather than together.
			for (float p = 0f; p < 1f; p += 0.5f * Time.deltaTime)
			{
				t.localScale = Vector3.Lerp(startScale, middleScale, p);
				yield return null;
			}
		}

		foreach (ParticleSystem ps in fireGO.GetComponentsInChildren<ParticleSystem>())
		{
			ps.Stop();
		}

		ParticleSystem.EmissionModule emission = burner.GetComponent<ParticleSystem>().emission;
		emission.enabled = false;

		yield return new WaitForSeconds(2f);

		foreach (Transform t in waterTran)
		{
			for (float p = 0f; p < 1f; p += 0.5f * Time.deltaTime)
			{
				t.localScale = Vector3.Lerp(middleScale, endScale, p);
				yield return null;
			}
		}
	}
}
