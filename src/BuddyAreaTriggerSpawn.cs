/*
 * Runs a one-time Buddy scene driven by Samuel's position. Update fires a spawn box, which
 * teleports Buddy to the first child, and then an action box, which starts BuddyActionIE. That
 * coroutine can lock or slow Samuel and point the camera at the first child. It then plays a
 * gesture, walks Buddy through the remaining children in order and releases Samuel. While it runs,
 * CancelBuddyAction is subscribed to Buddy.cancelBuddyAction, so an outside cancel can stop the
 * sequence and restore control and the camera.
 */
using UnityEngine;
using System.Collections;

public class BuddyAreaTriggerSpawn : MonoBehaviour
{
	public enum BuddyAction 
	{
		None,
		PointLeft,
		PointRight,
		Wave
	}

	public enum BuddyMovement
	{
		Stay,
		WalkAway,
		RunAway
	}

	/// <summary>
	/// ForceStop switches CanControl off and back on around the sequence, and ForceWalk switches
	/// ForceWalk the same way.
	/// </summary>
	public enum SamuelMovement
	{
		None,
		ForceStop,
		ForceWalk
	}


	public Vector3 spawnTriggerPosition;
	public Vector3 spawnTriggerDimensions;

	public Vector3 actionTriggerPosition;
	public Vector3 actionTriggerDimensions;

	public BuddyAction buddyAction;
	public BuddyMovement buddyMovement;
	public float movementDelay;
	public float actionDelay;

	public float waypointWaitRadius = 5.0f;

	public SamuelMovement samuelMovement;

	public bool cameraFocusOnSpawnPoint;

	Bounds spawnBounds;
	Bounds actionBounds;
	bool isSpawned;
	bool isActionDone;

	void Start()
	{
		// Both boxes are fixed in world space at Start, and the dimensions are full sizes, not
		// half extents, so moving this object later does not move them.
		spawnBounds = new Bounds(transform.position + spawnTriggerPosition, spawnTriggerDimensions);
		actionBounds = new Bounds(transform.position + actionTriggerPosition, actionTriggerDimensions);

		// Hide waypoints
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).GetComponent<Renderer>().enabled = false;
		}
	}

	void Update()
	{
		if (!isSpawned)
		{
			if(spawnBounds.Contains(Samuel.samuelTran.position))
			{
				isSpawned = true;
				Buddy.Teleport(transform.GetChild(0));
			}
		}
		// This is not an else, so if Samuel stands inside both boxes, spawn and action fire in the
		// same frame.
		if(isSpawned && !isActionDone)
		{
			if(actionBounds.Contains(Samuel.samuelTran.position))
			{
				isActionDone = true;
				StartCoroutine(BuddyActionIE());
			}
		}
	}

	IEnumerator BuddyActionIE()
	{
		Buddy.CancelBuddyAction();
		// The handler is attached only after the call above, so that call does not reach this
		// object's own handler.
		Buddy.cancelBuddyAction += CancelBuddyAction;
		if(samuelMovement == SamuelMovement.ForceStop)
		{
			Samuel.samuelController.CanControl(false);
		}
		else if(samuelMovement == SamuelMovement.ForceWalk)
		{
			Samuel.samuelController.ForceWalk(true);
		}


		if(cameraFocusOnSpawnPoint)
		{
			CameraFollow.cameraFollow.SetTarget(transform.GetChild(0));
		}

		yield return new WaitForSeconds(movementDelay);

		if(buddyAction == BuddyAction.PointRight)
		{
			Buddy.Point(true);
		}
		else if(buddyAction == BuddyAction.PointLeft)
		{
			Buddy.Point(false);
		}
		else if(buddyAction == BuddyAction.Wave)
		{
			Buddy.Wave();
		}

		yield return new WaitForSeconds(actionDelay);

		if(cameraFocusOnSpawnPoint)
		{
			CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
		}

		// Stay and RunAway both move at 1.0, and only WalkAway halves it.
		float movementSpeed = 1.0f;
		if(buddyMovement == BuddyMovement.WalkAway)
		{
			movementSpeed = 0.5f;
		}

		for (int i = 1; i < transform.childCount; i++)
		{
			yield return StartCoroutine(Buddy.MoveToPosition(transform.GetChild(i).position, movementSpeed));

			Vector3 waypointPosition = transform.GetChild(i).position;
			// Buddy waits at each waypoint until Samuel is within waypointWaitRadius, except at
			// the last one; with four children, Buddy walks to 1, waits, walks to 2, waits, then
			// walks to 3 and finishes.
			while(i < transform.childCount - 1 && Vector3.Distance(Samuel.samuelTran.position, waypointPosition) > waypointWaitRadius)
			{
				yield return null;
			}

		}

		

		if(buddyMovement != BuddyMovement.Stay)
		{
			Buddy.Teleport(4000 * Vector3.right);
		}

		if(samuelMovement == SamuelMovement.ForceStop)
		{
			Samuel.samuelController.CanControl(true);
		}
		else if(samuelMovement == SamuelMovement.ForceWalk)
		{
			Samuel.samuelController.ForceWalk(false);
		}

		Buddy.cancelBuddyAction -= CancelBuddyAction;
	}

	/// <summary>
	/// Undoes every change whatever samuelMovement is, re-enabling control and walking and
	/// resetting the camera, while isActionDone stops Update from starting the sequence again.
	/// </summary>
	void CancelBuddyAction()
	{
		StopAllCoroutines();
		isActionDone = true;

		if(buddyMovement == BuddyMovement.Stay)
		{
			Buddy.Teleport(transform.GetChild(transform.childCount - 1));
		}
		else
		{
			Buddy.Teleport(new Vector3(4000, 0, 0));
		}

		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.ForceWalk(false);
		CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
		CameraFollow.cameraFollow.ResetCameraSize();

		Buddy.cancelBuddyAction -= CancelBuddyAction;
	}

	public bool ActionDone()
	{
		return isActionDone;
	}
	public void SetActionDone()
	{
		StopAllCoroutines();
		isActionDone = true;
		isSpawned = true;
	}

	void OnDestroy()
	{
		Buddy.cancelBuddyAction -= CancelBuddyAction;
	}
}
