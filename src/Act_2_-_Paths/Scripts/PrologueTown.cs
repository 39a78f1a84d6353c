/*
 * Stages the town prologue. The land starts at _Level 1 with its colliders off and the water at
 * zero scale. Entering the on-trigger ramps the land to 0 and the water to full width, then
 * enables the colliders and the shadowmen's particles. Entering the off-trigger reverses both
 * ramps and disables the colliders again. Separately, each shadowman opens its paired door one
 * second after its patrol index reaches 1.
 */
using UnityEngine;
using System.Collections;

public class PrologueTown : MonoBehaviour
{
	public GameObject land;
	public GameObject waters;
	public GameObject landBackCollider;
	public Vector3 landOnTriggerPosition;
	public Vector3 landOnTriggerDimensions;

	public Vector3 landOffTriggerPosition;
	public Vector3 landOffTriggerDimensions;

	Bounds landOnTriggerBounds;
	Bounds landOffTriggerBounds;

	public GameObject[] shadowmen;

	public Switchable[] door;

	private void Start ()
	{
		// start land levels
		foreach (MeshRenderer mr in land.GetComponentsInChildren<MeshRenderer> ()) {
			if (mr.material.HasProperty ("_Level")) {
				mr.material.SetFloat ("_Level", 1);
			}
		}
		foreach (Collider c in land.GetComponentsInChildren<Collider> ()) {
			c.enabled = false;
		}
		waters.transform.localScale = Vector3.zero;

		// calculate trigger bounds
		landOnTriggerBounds = new Bounds (transform.position + landOnTriggerPosition, landOnTriggerDimensions);
		landOffTriggerBounds = new Bounds (transform.position + landOffTriggerPosition, landOffTriggerDimensions);

		foreach (GameObject go in shadowmen) {
			go.GetComponentInChildren<ParticleSystem> ().Stop ();
		}

		// Shadowmen and doors are paired by index, so door needs at least as many entries as
		// shadowmen.
		for (int i = 0; i < shadowmen.Length; i++) {
			StartCoroutine (CheckShadowmen (shadowmen [i].GetComponent<Shadowmen> (), door [i]));
		}

		StartCoroutine (CheckLand ());
	}

	private IEnumerator CheckLand ()
	{
		while (!landOnTriggerBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}

		MeshRenderer[] landMRs = land.GetComponentsInChildren<MeshRenderer> ();
		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
			foreach (MeshRenderer mr in landMRs) {
				if (mr.material.HasProperty ("_Level")) {
					mr.material.SetFloat ("_Level", 1.0f - i);
				}
			}
			// X scale rises from 0 toward 1 as _Level falls from 1 toward 0, over about two
			// seconds. Y and Z jump to 1 on the first frame, since Start set them to 0; for
			// example, i = 0.5 gives (0.5, 1, 1).
			waters.transform.localScale = Vector3.one - Vector3.right * (1.0f - i);
			yield return null;
		}

		// The land colliders are enabled only after the ramp completes.
		foreach (Collider c in land.GetComponentsInChildren<Collider> ()) {
			c.enabled = true;
		}

		foreach (GameObject go in shadowmen) {
			go.GetComponentInChildren<ParticleSystem> ().Play ();
		}

		while (!landOffTriggerBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}

		// The back collider turns on before the fade, while the land colliders are disabled only
		// after it.
		landBackCollider.SetActive (true);

		landMRs = land.GetComponentsInChildren<MeshRenderer> ();
		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
			foreach (MeshRenderer mr in landMRs) {
				if (mr.material.HasProperty ("_Level")) {
					mr.material.SetFloat ("_Level", i);
				}
			}
			waters.transform.localScale = Vector3.one - Vector3.right * i;
			yield return null;
		}

		foreach (Collider c in land.GetComponentsInChildren<Collider> ()) {
			c.enabled = false;
		}
	}

	private IEnumerator CheckShadowmen (Shadowmen shadowmen, Switchable door)
	{
		// This is polled each frame. The door switches once, one second after the patrol index
		// first reads 1.
		while (shadowmen.PatrolIndex () != 1) {
			yield return null;
		}

		yield return new WaitForSeconds (1);

		door.OnSwitch (null);
	}
}
