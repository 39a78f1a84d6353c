/*
 * Plays a short Buddy run once, the first time Samuel enters a box: Buddy is placed on the first
 * checkpoint child, waits one second, then moves to the second.
 */
using UnityEngine;
using System.Collections;

// Simple buddy run cutscene for broad purposes
public class BuddyCutsceneTemplate : MonoBehaviour
{
	public Transform buddyCheckpoints;
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	
	Bounds triggerBounds;
	bool isDoneTrigger;

	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

		// Hide waypoints
		foreach (MeshRenderer mr in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>())
		{
			mr.enabled = false;
		}
	}

	void Update()
	{
		if (!isDoneTrigger)
		{
			if (triggerBounds.Contains(Samuel.samuelTran.position))
			{
				isDoneTrigger = true;
				StartCoroutine(BuddyRun());
			}
		}
	}

	IEnumerator BuddyRun()
	{
		Buddy.CancelBuddyAction();
		Buddy.cancelBuddyAction += CancelBuddyAction;

		Buddy.Teleport(buddyCheckpoints.GetChild(0).position);

		yield return new WaitForSeconds(1.0f);

		// Only the first two checkpoint children are used, and waiting on the coroutine keeps the
		// unsubscribe below from running until the move ends.
		yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.1f));

		Buddy.cancelBuddyAction -= CancelBuddyAction;
	}

	void CancelBuddyAction()
	{
		// An outside cancel stops the run and moves Buddy to a fixed point rather than leaving it
		// partway along the path.
		StopAllCoroutines();

		Buddy.Teleport(new Vector3(4500, 0, 0));

		Buddy.cancelBuddyAction -= CancelBuddyAction;
	}

	void OnDestroy()
	{
		Buddy.cancelBuddyAction -= CancelBuddyAction;
	}
}
