/*
 * Polls a 30-unit cube around the spider once a second for objects tagged RedFire. A small fire
 * coming into range fires a one-step animation trigger. The first fire wider than 2 units ends the
 * polling and walks the spider along negative Z until it is within 5 units of that fire.
 */
using UnityEngine;
using System.Collections;

public class BigSpider : MonoBehaviour
{
	bool isFireActive;
	Vector3 bigFirePos;

	void Start ()
	{
		StartCoroutine (CheckFire ());
	}

	private IEnumerator CheckFire ()
	{
		while (true) {
			bool isFire = false;
			bool isBigFire = false;
			Collider[] colliders = Physics.OverlapBox (transform.position, 15 * Vector3.one);
			foreach (Collider col in colliders) {
				if (col.gameObject.tag.Equals ("RedFire")) {
					if (col.gameObject.transform.localScale.x > 2) {
						isBigFire = true;
						bigFirePos = col.gameObject.transform.position;
					} else {
						isFire = true;
					}
				}
			}
			// A big fire takes priority. The trigger fires only on the change from no fire to
			// fire, so a fire that stays in range steps the spider once.
			if (!isBigFire && isFire != isFireActive) {
				if (isFire) {
					GetComponent<Animator> ().SetTrigger ("isOneStep");
				}
				isFireActive = isFire;
			}
			if (isBigFire) {
				StartCoroutine (FollowFire ());
				break;
			}
			yield return new WaitForSeconds (1);
		}
	}

	private IEnumerator FollowFire ()
	{
		GetComponent<Animator> ().SetBool ("isWalking", true);

		while (Vector3.Distance (transform.position, bigFirePos) > 5.0f) {
			transform.position += new Vector3 (0, 0, -1) * Time.deltaTime;
			yield return new WaitForFixedUpdate ();
		}

		GetComponent<Animator> ().SetBool ("isWalking", false);
	}
}
