/*
 * Has Buddy lower a ladder once the spider falls through a trapdoor. Entering the trigger box
 * starts BuddyLowerLadder a single time. It claims Buddy through Buddy.isBusy and paces him
 * between two checkpoints until the spider drops more than 1 unit below its height at Start. It
 * then walks him onward and slides the ladder 4 units down before releasing him.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpiderTrapdoorPuzzle : MonoBehaviour {
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Transform buddyCheckpoints;
	public Transform spiderTransform;
	public Transform ladderTransform;

	private Bounds triggerBounds;
	private float startSpiderY;
	private bool isDone;

	void Start () {
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		foreach (MeshRenderer mr in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>()) {
			mr.enabled = false;
		}
		// The spider's starting height is captured once as the baseline for the drop test.
		startSpiderY = spiderTransform.position.y;
	}

	void Update () {
		if (!isDone && triggerBounds.Contains(Samuel.samuelTran.position)) {
			isDone = true;
			StartCoroutine (BuddyLowerLadder ());
		}
	}

	IEnumerator BuddyLowerLadder () {
		while (Buddy.isBusy) {
			yield return null;
		}
		Buddy.isBusy = true;
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (0).position, 5f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (1).position, 3f));

		while (true) {
			yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (2).position, 3f));
			yield return new WaitForSeconds (2f);
			// This is checked after each two-second wait at either end of the pacing; for example,
			// a spider starting at y 3 passes once it is below y 2.
			if (startSpiderY - spiderTransform.position.y > 1f) {
				break;
			}
			yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (1).position, 3f));
			yield return new WaitForSeconds (2f);
			if (startSpiderY - spiderTransform.position.y > 1f) {
				break;
			}
		}
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (3).position, 3f));
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (4).position, 1f));
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (5).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (6).position, 5f));
		yield return new WaitForSeconds (2f);
		Vector3 startPos = ladderTransform.position;
		for (float i = 0f; i < 1f; i += Time.deltaTime) {
			// The lerp runs over about one second; the loop stops before i reaches 1, so the next
			// line places the ladder exactly 4 units down.
			ladderTransform.transform.position = Vector3.Lerp (startPos, startPos + 4f * Vector3.down, i);
			yield return null;
		}
		ladderTransform.transform.position = startPos + 4f * Vector3.down;
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (7).position, 5f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (8).position, 5f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (9).position, 5f));
		// Releasing Buddy lets other puzzles that are waiting on Buddy.isBusy take him.
		Buddy.isBusy = false;
	}
}
