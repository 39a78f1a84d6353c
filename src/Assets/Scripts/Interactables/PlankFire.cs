/*
 * Turns the plank to the fire color while anything with a Fire or FireBurning component overlaps
 * its collider bounds, and keeps it red as long as that overlap is renewed. Update calls OnFire on
 * every frame of overlap, and OnFire starts BurnThePlank only when no burn is already running.
 * While the plank is red, it shrinks and destroys Sphere-tagged objects that hit it, one at a
 * time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlankFire : MonoBehaviour {

	private Color startColor;
	private Color fireCol = new Color (203f/255f, 85f/255f, 65f/255f, 255f/255f);
	private Material mat;

	private bool isOnFire;
	private bool isBurning;
	private bool isRed;
	private bool isBurningSphere;

	// Use this for initialization
	void Start () {
		mat = transform.GetChild (0).gameObject.GetComponent<MeshRenderer> ().material;
		startColor = mat.color;
	}
	
	// Update is called once per frame
	void Update () {
		Bounds bounds = GetComponent<Collider> ().bounds;
		foreach (Collider col in Physics.OverlapBox (bounds.center, bounds.extents)) {
			if (col.gameObject.GetComponent<FireBurning> () != null || col.gameObject.GetComponent<Fire> () != null) {
				OnFire ();
			}
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (isRed && !isBurningSphere && collision.gameObject.tag.Equals ("Sphere")) {
			StartCoroutine (BurnTheSphere (collision.gameObject.transform));
		}
	}

	IEnumerator BurnTheSphere(Transform sphereTransform) {
		isBurningSphere = true;
		// Each scale component drops by 1 per second; from scale (1,1,1) the loop ends near 0.058
		// per axis, after about 0.94 s.
		while (Vector3.Distance(sphereTransform.localScale, new Vector3(0f, 0f, 0f)) > 0.1f) {
			sphereTransform.localScale -= new Vector3 (1f, 1f, 1f) * Time.deltaTime;
			yield return new WaitForFixedUpdate ();
		}
		Destroy (sphereTransform.gameObject);
		isBurningSphere = false;
	}

	IEnumerator BurnThePlank() {
		isBurning = true;
		float i = 0.0f;
		// With rate 1/3, each color fade takes about 3 s.
		float rate = 1f / 3f;
		while (isBurning) {
			i = 0f;
			while (!isRed && i <= 1f) {
				mat.color = Color.Lerp (startColor, fireCol, i);
				i += rate * Time.deltaTime;
				yield return new WaitForFixedUpdate ();
			}
			isRed = true;

			// Update keeps setting isOnFire during overlap, so each 2 s check finds it set again
			// and the plank stays red; the first check that finds it clear ends the loop and
			// starts the fade back. On later passes the inner fade is skipped because isRed is
			// already true.
			if (isOnFire) {
				isOnFire = false;
				yield return new WaitForSeconds (2f);
			} else {
				break;
			}
		}
		i = 0f;
		while (i <= 1f) {
			mat.color = Color.Lerp (fireCol, startColor, i);
			i += rate * Time.deltaTime;
			yield return new WaitForFixedUpdate ();
		}
		isRed = false;
		isBurning = false;
	}

	public void OnFire() {
		isOnFire = true;
		if (!isBurning) {
			StartCoroutine (BurnThePlank());
		}
	}
}
