using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuffaloHerdPuzzle : MonoBehaviour
{
public Vector3 triggerPosition;
	public Vector3 triggerDimensions;

	public Transform buffaloHerdParent;
	public Transform buffaloHerdTarget;

	public CoalChunk coalChunk;

	private Bounds triggerBounds;
	private bool isDone = false;

	void Start()
	{
		// Bounds takes a centre and a full size, so triggerDimensions is the whole box, centred on
		// this object's position plus triggerPosition.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		StartCoroutine(CheckTrigger());
	}

	private IEnumerator CheckTrigger()
	{
		// Wait sam or buddy comes in and lights up coal
		while (!triggerBounds.Contains(coalChunk.transform.position) || !coalChunk.IsBurning())
		{
			yield return null;
		}

		// Make buffaloes run away
		foreach (BuffaloBus bb in buffaloHerdParent.GetComponentsInChildren<BuffaloBus>())
		{
			bb.SetTarget(buffaloHerdTarget);
		}

		// Wait for some time for Buddy to climb up
		yield return new WaitForSeconds(6f);

		// Inkedify herd
		foreach (BuffaloBus bb in buffaloHerdParent.GetComponentsInChildren<BuffaloBus>())
		{
			bb.BusCrash();
		}

		// This is set only after every buffalo has crashed. DesertBuddyBuffalo2 polls IsDone and
		// waits for it.
		isDone = true;
	}

	public bool IsDone()
	{
		return isDone;
	}
}
