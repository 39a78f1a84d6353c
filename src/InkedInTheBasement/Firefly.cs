/*
 * Makes a glowing object bob up and down and, by its type, stay put, loop forever through offsets
 * from its start point, or run that loop only once Samuel comes within 3 units. The bob runs in
 * Update while the travel coroutines set only x and z, so the two motions combine. Each leg either
 * slides across or shrinks to nothing with its child light, jumps, and grows back. ResetFirefly
 * restores the recorded start pose and restarts the matching coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Firefly : MonoBehaviour {

	public FireflyType fireflyType = FireflyType.Static;
	public DestinationPoint[] destinationPoints;
	/// <summary>
	/// Running height from the bob origin; Update reverses once it passes ±0.3, giving about a
	/// 0.6-unit swing at 0.2 units per second.
	/// </summary>
	private float yOffset = 0;
	private Vector3 startPosition;
	private Vector3 startScale;
	private UndergroundLight startLight;
	private float startLightRange;
	private float direction = 1f;

	[Serializable]
	public struct DestinationPoint {
		public Vector3 positionOffset;
		public float waitingTime;
		public bool teleport;
	}

	public enum FireflyType {
		Static = 0,
		Patrolling = 1,
		Follow = 2
	}

	void Start () {
		if (fireflyType == FireflyType.Follow) {
			StartCoroutine(StartFollow());
		} else if (fireflyType == FireflyType.Patrolling) {
			StartCoroutine(StartPatrolling());
		}
		startPosition = transform.position;
		startScale = transform.localScale;
		startLight = GetComponentInChildren<UndergroundLight>();
		if (startLight != null) startLightRange = startLight.lightRange;
		// Random animation speed between 10 and 13, so instances animate out of step.
		GetComponentInChildren<Animator>().SetFloat("speed", 10f * UnityEngine.Random.Range(1f, 1.3f));
	}
	
	void Update () {
		yOffset += direction * Time.deltaTime * 0.2f;
		transform.Translate(Vector3.up * direction * Time.deltaTime * 0.2f);
		if (Mathf.Abs(yOffset) > 0.3f) direction = -direction;
	}

	IEnumerator StartFollow() {
		// StartCoroutine runs the body up to its first yield at once, so this one-frame wait lets
		// Start record startPosition before it is read.
		yield return null;
		while (true) {
			// Polled every half second; once Samuel is near, the whole route plays before the
			// distance is checked again.
			while (Vector3.Distance(Samuel.samuelTran.position, transform.position) > 3f) {
				yield return new WaitForSeconds(0.5f);
			}

			// Cycle through destinations
			for (int i=0; i<destinationPoints.Length; i++) {

				if (destinationPoints[i].teleport) {
					UndergroundLight light = GetComponentInChildren<UndergroundLight>();
					float oldRange = light.lightRange;
					Vector3 oldScale = transform.localScale;
					float t = 0f;
					// t grows by 2 per second, so the fade-out takes about half a second.
					while (t < 1f) {
						light.lightRange = Mathf.Lerp(oldRange, 0f, t);
						transform.localScale = Vector3.Lerp(oldScale, Vector3.zero, t);
						yield return null;
						t += 2f * Time.deltaTime;
					}
					light.lightRange = 0f;
					transform.localScale = Vector3.zero;

					yield return new WaitForSeconds(1f);

					Vector3 endPos = startPosition + destinationPoints[i].positionOffset;
					endPos.y = transform.position.y;
					transform.position = endPos;

					t = 0f;
					while (t < 1f) {
						light.lightRange = Mathf.Lerp(0f, oldRange, t);
						transform.localScale = Vector3.Lerp(Vector3.zero, oldScale, t);
						yield return null;
						t += 2f * Time.deltaTime;
					}
					light.lightRange = oldRange;
					transform.localScale = oldScale;
				} else {
					Vector3 startPos = transform.position;
					Vector3 endPos = startPosition + destinationPoints[i].positionOffset;
					// Keeps travel at 2 units per second whatever the leg length: a 6-unit leg
					// gives speed 1/3 and takes 3 seconds.
					float speed = 2f / Vector3.Distance(startPos, endPos);

					float t = 0f;
					while (t < 1f) {
						// Reading y before the lerp and writing it back keeps the Update bob while
						// x and z follow the path.
						float oldY = transform.position.y;
						transform.position = Vector3.Lerp(startPos, endPos, t);
						transform.position = new Vector3(transform.position.x, oldY, transform.position.z);
						yield return null;
						t += speed * Time.deltaTime;
					}
				}
				
				yield return new WaitForSeconds(destinationPoints[i].waitingTime);
			}
		}
	}

	IEnumerator StartPatrolling() {
		// Same one-frame wait as in StartFollow, so startPosition is set first.
		yield return null;
		while (true) {
			// Cycle through destinations
			for (int i=0; i<destinationPoints.Length; i++) {
				if (destinationPoints[i].teleport) {
					UndergroundLight light = GetComponentInChildren<UndergroundLight>();
					float oldRange = light.lightRange;
					Vector3 oldScale = transform.localScale;
					float t = 0f;
					while (t < 1f) {
						light.lightRange = Mathf.Lerp(oldRange, 0f, t);
						transform.localScale = Vector3.Lerp(oldScale, Vector3.zero, t);
						yield return null;
						t += 2f * Time.deltaTime;
					}
					light.lightRange = 0f;
					transform.localScale = Vector3.zero;

					yield return new WaitForSeconds(1f);

					Vector3 endPos = startPosition + destinationPoints[i].positionOffset;
					endPos.y = transform.position.y;
					transform.position = endPos;

					t = 0f;
					while (t < 1f) {
						light.lightRange = Mathf.Lerp(0f, oldRange, t);
						transform.localScale = Vector3.Lerp(Vector3.zero, oldScale, t);
						yield return null;
						t += 2f * Time.deltaTime;
					}
					light.lightRange = oldRange;
					transform.localScale = oldScale;
				} else {
					Vector3 startPos = transform.position;
					Vector3 endPos = startPosition + destinationPoints[i].positionOffset;
					float speed = 2f / Vector3.Distance(startPos, endPos);

					float t = 0f;
					while (t < 1f) {
						float oldY = transform.position.y;
						transform.position = Vector3.Lerp(startPos, endPos, t);
						transform.position = new Vector3(transform.position.x, oldY, transform.position.z);
						yield return null;
						t += speed * Time.deltaTime;
					}
				}
				
				yield return new WaitForSeconds(destinationPoints[i].waitingTime);
			}
		}
	}

	public void ResetFirefly() {
		// Stopping first halts any fade in progress; the stored range and scale then undo a
		// half-finished teleport.
		StopAllCoroutines();
		transform.position = startPosition;
		transform.localScale = startScale;
		if (startLight != null) startLight.lightRange = startLightRange;
		if (fireflyType == FireflyType.Follow) {
			StartCoroutine(StartFollow());
		} else if (fireflyType == FireflyType.Patrolling) {
			StartCoroutine(StartPatrolling());
		}
	}
}
