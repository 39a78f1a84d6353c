/*
 * Has Buddy blow open a rubble blockage once the spider is caged. Entering the trigger box starts
 * BuddyDrawTnt. It keeps Buddy pacing until the spider is inside the cage box and the snap-on door
 * is over 95% open, then reveals the TNT and paces again until the TNT has also exploded. Update
 * separately makes the rubble pieces physical on the explosion, and the coroutine then shrinks
 * them before releasing Buddy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpiderBouldersPuzzle : MonoBehaviour {
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Vector3 spiderCagePosition;
	public Vector3 spiderCageDimensions;
	public Transform buddyCheckpoints;
	public Transform spiderTransform;
	public SnapOnDoor snapOnDoor;
	public GameObject tnt;
	public Tnt tntScript;
	public Transform rubbles;

	private Bounds triggerBounds;
	private Bounds spiderCageBounds;
	private bool isDoneTrigger;
	private bool isDoneExplosion;

	void Start () {
		// The TNT stays hidden until Buddy reaches checkpoint 2.
		tnt.SetActive (false);
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		spiderCageBounds = new Bounds(transform.position + spiderCagePosition, spiderCageDimensions);
		foreach (MeshRenderer mr in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>()) {
			mr.enabled = false;
		}
	}

	void Update () {
		if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position)) {
			isDoneTrigger = true;
			StartCoroutine (BuddyDrawTnt ());
		}

		if (!isDoneExplosion && tntScript.IsExploded ()) {
			isDoneExplosion = true;
			// Every child of rubbles needs a Rigidbody; turning kinematic off lets the blast move
			// the pieces.
			for (int i = 0; i < rubbles.childCount; i++) {
				rubbles.GetChild (i).GetComponent<Rigidbody> ().isKinematic = false;
			}
		}
	}

	IEnumerator BuddyDrawTnt() {
		while (Buddy.isBusy) {
			yield return null;
		}
		Buddy.isBusy = true;
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (0).position, 5f));

		// Buddy paces between checkpoints 1 and 0, testing after each two-second wait, so he
		// leaves within one leg of the conditions being met.
		while (true) {
			yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (1).position, 3f));
			yield return new WaitForSeconds (2f);
			if (spiderCageBounds.Contains (spiderTransform.position) && snapOnDoor.GetProgress () > 0.95f) {
				break;
			}
			yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (0).position, 3f));
			yield return new WaitForSeconds (2f);
			if (spiderCageBounds.Contains (spiderTransform.position) && snapOnDoor.GetProgress () > 0.95f) {
				break;
			}
		}
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (2).position, 10f));
		yield return new WaitForSeconds (2f);
		tnt.SetActive (true);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (3).position, 10f));

		while (true) {
			yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (4).position, 3f));
			yield return new WaitForSeconds (2f);
			// The same pacing, now between checkpoints 4 and 3, also requires the TNT to have
			// exploded.
			if (spiderCageBounds.Contains (spiderTransform.position) && snapOnDoor.GetProgress () > 0.95f && tntScript.IsExploded()) {
				break;
			}
			yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (3).position, 3f));
			yield return new WaitForSeconds (2f);
			if (spiderCageBounds.Contains (spiderTransform.position) && snapOnDoor.GetProgress () > 0.95f && tntScript.IsExploded()) {
				break;
			}
		}
		// All pieces are scaled from child 0's starting scale down to half of it over about one
		// second, so every piece ends at the same scale.
		Vector3 startRubbleScale = rubbles.GetChild(0).localScale;
		for (float i = 0f; i < 1f; i += Time.deltaTime) {
			for (int j = 0; j < rubbles.childCount; j++) {
				rubbles.GetChild (j).localScale = Vector3.Lerp (startRubbleScale, startRubbleScale * 0.5f, i);
			}
			yield return null;
		}
		yield return new WaitForSeconds (2f);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (5).position, 3f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (6).position, 10f));
		Buddy.isBusy = false;
	}
}
