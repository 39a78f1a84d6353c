/*
 * Burns the bush once a RedFire-tagged object enters the 2-unit box around it. Three fire copies
 * grow at its first three children, then the bush shrinks and sinks and the fires shrink away. All
 * red objects are deleted and the box collider is turned off, and IsDone reports true after that.
 */
using UnityEngine;
using System.Collections;

public class RedBushBurn : MonoBehaviour
{
	bool isDone;
	bool isBurning;
	public GameObject fireBurning;

	// Update is called once per frame
	void Update ()
	{
		// The box is still checked every frame after burning; isBurning ensures Burn starts only
		// once.
		Collider[] colliders = Physics.OverlapBox (transform.position, Vector3.one);
		foreach (Collider col in colliders) {
			if (!isBurning && col.gameObject.tag.Equals ("RedFire")) {
				isBurning = true;
				StartCoroutine (Burn ());
			}
		}
	}

	private IEnumerator Burn ()
	{
		// This requires at least three children. Their positions are read once and the fires are
		// not parented, so the fires stay put as the bush sinks.
		GameObject fire1 = (GameObject)Instantiate (fireBurning, gameObject.transform.GetChild (0).position, Quaternion.identity);
		GameObject fire2 = (GameObject)Instantiate (fireBurning, gameObject.transform.GetChild (1).position, Quaternion.identity);
		GameObject fire3 = (GameObject)Instantiate (fireBurning, gameObject.transform.GetChild (2).position, Quaternion.identity);
		StartCoroutine (BurnFire (fire1, 1));
		StartCoroutine (BurnFire (fire2, 0.7f));
		StartCoroutine (BurnFire (fire3, 1.2f));
		yield return new WaitForSeconds (0.9f);
		float i = 0;
		// The shrink advances 0.25 per second and takes about four seconds; the 0.5-unit sink then
		// takes about one. Because the loop runs to i <= 1, the last pass can pass 1, and Lerp
		// clamps it.
		while (i <= 1.0f) {
			gameObject.transform.localScale = Vector3.Lerp (Vector3.one, new Vector3 (0.7f, 0.7f, 0.2f), i);
			i += 0.25f * Time.deltaTime;
			yield return new WaitForFixedUpdate ();
		}
		Vector3 startPos = gameObject.transform.position;
		i = 0.0f;
		while (i <= 1.0f) {
			gameObject.transform.position = Vector3.Lerp (startPos, startPos + new Vector3 (0, -0.5f, 0), i);
			i += Time.deltaTime;
			yield return new WaitForFixedUpdate ();
		}

		// Each fire shrinks on its own coroutine while this method continues. Red objects are
		// deleted and the collider disabled right away, before the fires have vanished.
		StartCoroutine (BurnFireOff (fire1, 1));
		StartCoroutine (BurnFireOff (fire2, 0.7f));
		StartCoroutine (BurnFireOff (fire3, 1.2f));

		ObjectsScript.objectsScript.DeleteAllRed ();

		GetComponent<BoxCollider> ().enabled = false;
		isDone = true;
	}

	private IEnumerator BurnFire (GameObject fire, float speed)
	{
		float i = 0.0f;
		while (i <= 1.0f) {
			fire.transform.localScale = Vector3.Lerp (Vector3.zero, Vector3.one, i);
			// speed is progress per second: 1 takes about a second, 0.7 about 1.4 s and 1.2 about
			// 0.83 s.
			i += speed * Time.deltaTime;
			yield return new WaitForFixedUpdate ();
		}
	}

	private IEnumerator BurnFireOff (GameObject fire, float speed)
	{
		float i = 0.0f;
		while (i <= 1.0f) {
			fire.transform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, i);
			i += speed * Time.deltaTime;
			yield return new WaitForFixedUpdate ();
		}
		// The fire copy is destroyed only after its scale reaches zero.
		Destroy (fire);
	}

	public bool IsDone ()
	{
		return isDone;
	}
}
