/*
 * Runs Buddy past a guarding spider once Samuel enters a trigger box. Update starts BuddyRun a
 * single time. BuddyRun claims Buddy through Buddy.isBusy and walks him between checkpoints while
 * the spider stays inside the danger box; once it leaves, he goes on to ride the cart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpiderBigGuardPuzzle : MonoBehaviour {
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Vector3 spiderDangerPosition;
	public Vector3 spiderDangerDimensions;
	public Transform buddyCheckpoints;
	public Transform spiderTransform;
	public Transform cartTransform;

	private Bounds triggerBounds;
	private Bounds spiderDangerBounds;
	private bool isDoneTrigger;

	void Start () {
		// Both boxes are offsets from this object's position, set once in Start, so later movement
		// of this object does not move them.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		spiderDangerBounds = new Bounds(transform.position + spiderDangerPosition, spiderDangerDimensions);
		// The checkpoint markers are only hidden, because their positions are still used as
		// Buddy's targets.
		foreach (MeshRenderer mr in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>()) {
			mr.enabled = false;
		}
	}

	void Update () {
		if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position)) {
			isDoneTrigger = true;
			StartCoroutine (BuddyRun ());
		}
	}

	IEnumerator BuddyRun() {
		while (Buddy.isBusy) {
			yield return null;
		}
		Buddy.isBusy = true;
		Buddy.Teleport (buddyCheckpoints.GetChild (0).position);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (1).position, 5f));

		while (true) {
			yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (2).position, 3f));
			yield return new WaitForSeconds (2f);
			// Buddy advances through checkpoints 2, 3, 4 and 1, waiting at each. The first check
			// that finds the spider outside the danger box breaks out; if it is still inside after
			// all four, the loop starts over at checkpoint 2.
			if (spiderDangerBounds.Contains (spiderTransform.position)) {
				yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (3).position, 3f));
				yield return new WaitForSeconds (1f);
				if (spiderDangerBounds.Contains (spiderTransform.position)) {
					yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (4).position, 3f));
					yield return new WaitForSeconds (2f);
					if (spiderDangerBounds.Contains (spiderTransform.position)) {
						yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (1).position, 3f));
						yield return new WaitForSeconds (1f);
						if (spiderDangerBounds.Contains (spiderTransform.position)) {
							continue;
						}
					}
				}
			}
			break;
		}

		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (3).position, 3f));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (5).position, 10f));
		// Parenting Buddy to the cart makes him move with it.
		Buddy.SetParent (cartTransform);
		Buddy.isBusy = false;
	}
}
