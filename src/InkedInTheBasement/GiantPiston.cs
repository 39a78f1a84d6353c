/*
 * Repeatedly drives a piston forward by maxKick in about a third of a second and withdraws it over
 * half a second, pausing delay seconds between strokes after an initial startDelay. Touching
 * Samuel kills him, an object behind halts the withdrawal, and an object in front is flung
 * forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiantPiston : MonoBehaviour {

	public float startDelay = 0f;
	public float delay = 2f;
	private GameObject lastKick;
	public float maxKick = 0.8f;

	void Start () {
		StartCoroutine(Kick());
	}

	IEnumerator Kick() {
		Vector3 startPos = transform.position;
		// Both ends are fixed from the starting pose, so a stroke that began from a halted point
		// still extends to the same place.
		Vector3 finalPos = startPos + transform.forward * maxKick;

		yield return new WaitForSeconds(startDelay);

		while (true) {
			Vector3 trenStartPos = transform.position;
			lastKick = null;

			// Quick kick
			float t = 0f;
			while (t < 1f) {
				t += 3f * Time.deltaTime;
				transform.position = Vector3.Lerp(trenStartPos, finalPos, t);
				yield return null;
			}

			// Slow kick back, or cancel kick back if hit something
			trenStartPos = transform.position;
			t = 0f;
			while (t < 1f) {
				if (lastKick != null) {
					// Stop the return where the blocker was met, nudged half a frame's step back
					// toward the extended end; the next stroke starts from there.
					transform.position = Vector3.Lerp(trenStartPos, startPos, t - Time.deltaTime);
					break;
				}
				t += 2f * Time.deltaTime;
				transform.position = Vector3.Lerp(trenStartPos, startPos, t);
				yield return null;
			}

			// Wait a bit
			yield return new WaitForSeconds(delay);
		}
	}

	void OnCollisionEnter(Collision other) {
		if (other.gameObject.Equals(Samuel.samuel)) {
			// Die if player too close
			Samuel.SamDie(SamuelDeathType.HardKick);
        } else if (Vector3.Distance(transform.position, other.transform.position) < Vector3.Distance(transform.position + 0.1f * transform.forward, other.transform.position)) {
            lastKick = other.gameObject;
        } else {
			// Something's in the way, kick it away
			other.gameObject.GetComponent<Rigidbody>().velocity = transform.forward * 20f;
		}
	}
}
