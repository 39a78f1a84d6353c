/*
 * Steers a spider toward a target transform every frame. Until the spider is active, a RedFire in
 * the bounds box pulls the target to just below that fire. A fire in the platform box activates
 * the spider and sends the target to the platform entrance, then to its end. At the end red
 * objects are deleted and the spider and target are parented to the platform end. Walking starts
 * beyond 1.5 units and stops under 1, so it does not flicker near the target.
 */
using UnityEngine;
using System.Collections;

public class Spider : MonoBehaviour
{
	public Transform target;
	public Transform bounds;

	public Transform platform;
	public Transform platformEntrance;
	public Transform platformEnd;

	bool isWalking;
	bool isOnPlatform;
	bool isActive;

	// Update is called once per frame
	void Update ()
	{
		if (!isActive) {
			CheckFire ();
		}
		Walk ();
	}

	private void CheckFire ()
	{
		// OverlapBox takes half extents, so half the scale matches a unit cube scaled by that
		// transform, with its rotation ignored.
		Collider[] colliders = Physics.OverlapBox (bounds.position, bounds.localScale / 2);
		foreach (Collider col in colliders) {
			if (col.gameObject.tag.Equals ("RedFire")) {
				target.position = col.gameObject.transform.position - Vector3.up * 0.5f;
			}
		}
		colliders = Physics.OverlapBox (platform.position, platform.localScale / 2);
		foreach (Collider col in colliders) {
			if (col.gameObject.tag.Equals ("RedFire")) {
				isActive = true;
				target.position = platformEntrance.position;
				StartCoroutine (FollowFire ());
			}
		}
	}

	private IEnumerator FollowFire ()
	{
		// Each leg waits until the spider is within 1.5 units; Walk does the actual moving.
		while (Vector3.Distance (target.position, transform.position) > 1.5f) {
			yield return new WaitForFixedUpdate ();
		}
		target.position = platformEnd.position;
		while (Vector3.Distance (target.position, transform.position) > 1.5f) {
			yield return new WaitForFixedUpdate ();
		}
		ObjectsScript.objectsScript.DeleteAllRed ();
		transform.SetParent (platformEnd);
		target.SetParent (platformEnd);
		isOnPlatform = true;
	}

	private void Walk ()
	{
		if (!isWalking && Vector3.Distance (target.position, transform.position) > 1.5f) {
			GetComponent<Animator> ().SetBool ("isWalking", true);
			isWalking = true;
		}
		if (isWalking && Vector3.Distance (target.position, transform.position) < 1) {
			GetComponent<Animator> ().SetBool ("isWalking", false);
			isWalking = false;
		}
		// GetAngle is in signed degrees, and doubling it speeds up turning. For example, a target
		// 30° to the right turns the spider at 60°/s, and under 2.5° no turn is applied.
		float angle = 2 * GetAngle ();
		if (Mathf.Abs (angle) > 5.0f) {
			transform.Rotate (new Vector3 (0, angle * Time.deltaTime, 0));
		}
		// The spider moves forward at 2 units per second only while walking and within 30° of
		// facing the target.
		if (isWalking && Mathf.Abs (angle) < 60.0f) {
			transform.Translate (2 * transform.forward * Time.deltaTime, Space.World);
		}
	}

	float GetAngle ()
	{
		// In Unity's left-handed frame, the Y of the cross product is positive when the target
		// lies to the right. Vector3.Angle supplies the unsigned size of the angle.
		float angle = Vector3.Cross (transform.forward, target.position - transform.position).y;
		angle = Mathf.Sign (angle) * Vector3.Angle (transform.forward, target.position - transform.position);
		return angle;
	}
    
	public bool IsOnPlatform ()
	{
		return isOnPlatform;
	}
}
