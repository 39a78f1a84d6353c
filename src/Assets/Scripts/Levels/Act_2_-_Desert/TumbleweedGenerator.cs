/*
 * Every five seconds, counts objects with a Tumbleweed component inside a box and, if there are
 * fewer than minimumTumbleweeds, spawns one prefab at one of two points with a set velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TumbleweedGenerator : MonoBehaviour
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Vector3 tumbleweedSpawnPosition;
	public Vector3 tumbleweedSpawnPosition2;
	public GameObject tumbleweedPrefab;
	public Vector3 spawnVelocity;
	public int minimumTumbleweeds = 1;

	private void Start()
	{
		StartCoroutine(CheckTrigger());
	}

	private IEnumerator CheckTrigger()
	{
		while (true)
		{
			// OverlapBox takes half extents, so triggerDimensions is the full box size.
			Collider[] colliders = Physics.OverlapBox(transform.position + triggerPosition, 0.5f * triggerDimensions, Quaternion.identity);
			int tumbleweedsFound = 0;

			foreach (Collider col in colliders)
			{
				if (col.gameObject.GetComponent<Tumbleweed>() != null)
				{
					tumbleweedsFound += 1;
				}
			}

			// Only one spawns per check: with a minimum of 3 and 1 found, the third arrives five
			// seconds later.
			if (tumbleweedsFound < minimumTumbleweeds)
			{
				GameObject tw = null;

				// Integer Random.Range excludes 2, giving each spawn point an even chance.
				if (Random.Range(0, 2) == 0)
				{
					tw = Instantiate(tumbleweedPrefab, transform.position + tumbleweedSpawnPosition, Quaternion.identity);
				}
				else
				{
					tw = Instantiate(tumbleweedPrefab, transform.position + tumbleweedSpawnPosition2, Quaternion.identity);
				}

				tw.GetComponent<Rigidbody>().velocity = spawnVelocity;
			}

			yield return new WaitForSeconds(5.0f);
		}
	}
}
