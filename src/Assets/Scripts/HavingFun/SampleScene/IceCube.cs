/*
 * Melts an ice cube once, either when Melt is called from outside (as Burner's particles do) or
 * when its own per-frame overlap check finds a FireBurning or Fire component. Melting cancels and
 * blocks snapping, then flattens the cube over about five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceCube : MonoBehaviour {

	bool isMelted;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (isMelted) {
			return;
		}
		// Half extents of 2 give a 4 by 4 by 4 box around the cube, rotated with it.
		Collider[] colliders = Physics.OverlapBox(transform.position, Vector3.one * 2f, transform.rotation);
		if (!isMelted) {
			foreach (Collider col in colliders) {
				FireBurning[] fb = col.gameObject.GetComponents<FireBurning>();
				Fire[] fi = col.gameObject.GetComponents<Fire>();
				
				if (fb.Length > 0 || fi.Length > 0) {
					Melt();
					return;
				}
			}
		}
	}

	public void Melt () {
		if (isMelted) {
			return;
		}
		isMelted = true;
		GetComponent<SnapOnCube>().CancelSnapOn();
		GetComponent<SnapOnCube>().canSnapOn = false;
		StartCoroutine(MeltIE());
	}

	IEnumerator MeltIE () {
		Vector3 startScale = transform.localScale;
		Vector3 endScale = Vector3.Scale(transform.localScale, new Vector3(0.7f, 0.05f, 0.7f));
		// i grows by 0.2 per second, so the cube reaches 70% width and 5% height in about five
		// seconds.
		for (float i=0f; i<1f; i+=0.2f*Time.deltaTime) {
			transform.localScale = Vector3.Lerp(startScale, endScale, i);
			yield return null;
		}
	}

}
