/*
 * Fades a bridge in while its collider lies within 7 units of the object tagged YellowLight, or
 * while overrideGlow is set, and fades it out otherwise. Once nearly invisible its collider
 * becomes a trigger and stops blocking. Range is polled once a second while the fade runs every
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Glowbridge : MonoBehaviour {

	private bool isInRange = false;
	public bool overrideGlow = false;
	private Color bridgeColor;
	private Material bridgeMaterial;
	private Collider bridgeCollider;

	void Start() {
		StartCoroutine(UpdateGlowbridge());
		bridgeMaterial = GetComponent<Renderer>().material;
		bridgeCollider = GetComponent<Collider>();
		bridgeColor = bridgeMaterial.color;
		bridgeColor.a = 0f;
		bridgeMaterial.color = bridgeColor;
	}

	private void Update() {
		if (isInRange || overrideGlow) {
			// Alpha changes by 1 per second, so a full fade takes one second.
			bridgeColor.a = Mathf.MoveTowards(bridgeColor.a, 1f, Time.deltaTime);
		} else {
			bridgeColor.a = Mathf.MoveTowards(bridgeColor.a, 0f, Time.deltaTime);
		}

		if (bridgeColor.a < 0.05f) {
			bridgeCollider.isTrigger = true;
		} else {
			bridgeCollider.isTrigger = false;
		}

		bridgeMaterial.color = bridgeColor;
    }

    IEnumerator UpdateGlowbridge() {
		while (true) {
			GameObject go = GameObject.FindGameObjectWithTag("YellowLight");
			if (go != null) {
				Collider[] cols = Physics.OverlapSphere(go.transform.position, 7f);
				bool isIn = false;
				foreach (Collider col in cols) {
					if (col.Equals(bridgeCollider)) {
						isIn = true;
						break;
					}
				}
				isInRange = isIn;
			} else {
				isInRange = false;
			}
			yield return new WaitForSeconds(1f);
		}
	}
}
