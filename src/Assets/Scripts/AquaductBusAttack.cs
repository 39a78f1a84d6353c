/*
 * Waits until the Samuel transform enters a box placed relative to this object, then runs one
 * timed sequence: CreatorArms.Stab, a creation projectile from the pen toward a spot beside the
 * second bus slot, and a bus spawned under each slot, driven forward and dissolved in. ResetPuzzle
 * stops that sequence, destroys any spawned buses and rearms the wait unless told the puzzle is
 * done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AquaductBusAttack : MonoBehaviour {

	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Transform[] busesTransforms;
	private Bounds triggerBounds;
	private GameObject[] buses;
	private bool isDone;

	void Start () {
		// Bounds takes a center and a full size, so triggerPosition is an offset from this object
		// and triggerDimensions is the whole box, not half of it.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		buses = new GameObject[busesTransforms.Length];
		StartCoroutine (CheckTrigger ());
	}

	private IEnumerator CheckTrigger() {
		while (!triggerBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}
		CreatorArms.Stab ();
		yield return new WaitForSeconds (0.6f);
		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
		// Index 1 is read with no check, so busesTransforms needs at least two entries.
		Vector3 inkEndPosition = busesTransforms [1].position + new Vector3 (-2f, 0, -2f);
		Vector3 raycastDirection = -CameraFollow.TowardsCamera (inkStartPosition);
		RaycastHit hit;
		// The projectile starts at whatever the ray away from the camera hits; with no hit it
		// starts at the pen itself.
		if (Physics.Raycast (inkStartPosition, raycastDirection, out hit)) {
			inkStartPosition = hit.point;
		}
		GameObject projectile = Instantiate (InkedPrefabs.inkedPrefabs.creationProjectilePrefab) as GameObject;
		projectile.GetComponent<ObjectCreationProjectile> ().Setup (inkStartPosition, inkEndPosition, 0f, false);
		yield return new WaitForSeconds (0.4f);
		for (int i = 0; i < busesTransforms.Length; i++) {
			buses [i] = Instantiate (InkedPrefabs.inkedPrefabs.busPrefab, busesTransforms [i]) as GameObject;
			buses [i].transform.localPosition = Vector3.zero;
			buses [i].transform.localRotation = Quaternion.identity;
			buses [i].GetComponent<Bus> ().busSpeedParam = 0.75f;
			// Each bus heads for a point 30 units ahead along its own forward axis.
			buses [i].GetComponent<Bus> ().StartBus (buses [i].transform.position + 30.0f * buses [i].transform.forward, false);
			InkedUtils.DissolveImmediate (buses [i], 1f);
			StartCoroutine (InkedUtils.Dissolve (buses [i], 0.0f, 0.5f));
		}
		isDone = true;
	}

	public bool IsDone() {
		return isDone;
	}

	public void ResetPuzzle(bool newIsDone) {
		// Stopping CheckTrigger first keeps a half-run sequence from spawning buses after the
		// reset; the null check skips slots never filled.
		StopAllCoroutines ();
		for (int i = 0; i < buses.Length; i++) {
			if (buses [i] != null) {
				GameObject.Destroy (buses [i]);
				buses [i] = null;
			}
		}
		isDone = newIsDone;
		if (!isDone)
			StartCoroutine (CheckTrigger ());
	}
}
