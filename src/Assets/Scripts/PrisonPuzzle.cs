/*
 * Plays the prison escape cutscene and the bar explosion that follows it. Start swaps Samuel's hat
 * for a copy. If Samuel begins within 5 units, Start also launches StartCutscene, which locks his
 * controls and runs three coroutines in parallel: Buddy's scripted walk that carries TNT to the
 * bars, a bus looping its route until it crashes, and timed music. Update watches the TNT: once it
 * explodes, the bars turn non-kinematic and are pushed away, and while tntFollow is set the TNT
 * rides in front of Buddy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrisonPuzzle : MonoBehaviour {
	public Transform buddyCheckpoints;
	public Tnt tntScript;
	public Rigidbody[] bars;
	public Transform houseTran;
	public Transform busTransform;
	public Transform busCheckpoints;
	public SkinnedMeshRenderer hatSMR;
	public FMODUnity.StudioEventEmitter eventEmitter;
	public FMODUnity.StudioEventEmitter eventEmitter2;
	public IndoorRoom prisonRoom;
	public SecretPenhen secretPenhen;

	private bool isDone;
	private bool tntFollow;
	private bool isInRoom;

	void Start () {
		// Clears any claim on Buddy left at scene start so BuddyDrawTnt can take him.
		Buddy.isBusy = false;

		if (Vector3.Distance(transform.position, Samuel.samuelTran.position) < 5f) {
			StartCoroutine (StartCutscene ());
		}

		// The original hat is hidden, and a clone is placed 0.07 units lower with the mesh and
		// material of hatSMR.
		Samuel.hat.SetActive (false);
		GameObject hat = Instantiate (Samuel.hat, Samuel.hat.transform.parent) as GameObject;
		hat.transform.position = Samuel.hat.transform.position + 0.07f * Vector3.down;
		hat.transform.rotation = Samuel.hat.transform.rotation;
		hat.SetActive(true);
		hat.GetComponent<MeshFilter> ().mesh = hatSMR.sharedMesh;
		hat.GetComponent<MeshRenderer> ().material = hatSMR.material;

		BehindTheWallEffect behindTheWallEffect = Samuel.samuel.GetComponent<BehindTheWallEffect>();
		// The renderer array is copied into one that is longer by one, so the new hat is also
		// handled by BehindTheWallEffect.
		Renderer[] newRenderers = new Renderer[behindTheWallEffect.renderers.Length + 1];
		for (int i = 0; i < behindTheWallEffect.renderers.Length; i++) {
			newRenderers[i] = behindTheWallEffect.renderers[i];
		}
		newRenderers [behindTheWallEffect.renderers.Length] = hat.GetComponent<Renderer> ();
		Samuel.samuel.GetComponent<BehindTheWallEffect>().renderers = newRenderers;
	}

	void Update () {
		// isDone makes the release happen only on the first frame the TNT reports exploded.
		if (!isDone && tntScript.IsExploded()) {
			isDone = true;
			foreach (Rigidbody bar in bars) {
				bar.isKinematic = false;
				StartCoroutine (BlowUpBars ());
			}
		}

		if (tntFollow) {
			// The carried TNT sits 0.5 units ahead of Buddy and 0.25 up, spinning at 180 degrees
			// per second.
			tntScript.transform.position = Buddy.buddyTran.position + 0.5f * Buddy.buddyTran.forward + 0.25f * Vector3.up;
			tntScript.transform.Rotate(0f, 180f * Time.deltaTime, 0f);
		}

		// isInRoom holds the last state, so a dissolve starts only when Samuel crosses the room
		// edge: toward 1 on entering, toward 0 on leaving.
		if (prisonRoom.IsInRoom() && !isInRoom) {
			isInRoom = true;
			StartCoroutine (InkedUtils.Dissolve(secretPenhen.gameObject, 1f, 0.5f));
		} else if (!prisonRoom.IsInRoom() && isInRoom) {
			isInRoom = false;
			StartCoroutine (InkedUtils.Dissolve(secretPenhen.gameObject, 0f, 0.5f));
		}
	}

	IEnumerator StartCutscene () {
		// Control is disabled again every frame, first for about one second and then for as long
		// as the game is paused.
		for (float i = 0f; i < 1f; i += Time.deltaTime) {
			Samuel.samuelController.CanDraw (false);
			Samuel.samuelController.CanControl (false);
			yield return null;
		}

		while (InkedUIMenu.IsPaused ()) {
			Samuel.samuelController.CanDraw (false);
			Samuel.samuelController.CanControl (false);
			yield return null;
		}

		Samuel.samuelController.CanDraw (false);
		Samuel.samuelController.CanControl (false);
		StartCoroutine (BuddyDrawTnt ());
		StartCoroutine (BusMovement ());
		StartCoroutine (PlayMusic ());
	}

	IEnumerator BuddyDrawTnt () {
		InkedUI.ToggleCutsceneFade (true);
		InkedUI.SetCanRestartCheckpoint (false);

		yield return new WaitForSeconds (5f);

		// Waits for Buddy to be free and then claims him; he is released only at the end of the
		// cutscene.
		while (Buddy.isBusy) {
			yield return null;
		}
		Buddy.isBusy = true;
		// Buddy follows the children of buddyCheckpoints by index from 0 to 14, so that object
		// needs at least 15 children.
		Buddy.Teleport (buddyCheckpoints.GetChild (0).position);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (1).position, 5f));
		yield return new WaitForSeconds (2f);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (2).position, 5f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (3).position, 5f));
		yield return new WaitForSeconds (2f);
		Buddy.Summon ();
		yield return new WaitForSeconds (2f);
		Quaternion houseStartRot = houseTran.rotation;
		Quaternion houseEndRot = houseTran.rotation * Quaternion.Euler (0f, 0f, 90f);
		// Rotates the house 90 degrees about its local z axis over about one second while Buddy is
		// summoned.
		for (float i = 0f; i < 1f; i += Time.deltaTime) {
			houseTran.rotation = Quaternion.Lerp (houseStartRot, houseEndRot, i);
			yield return null;
		}
		Buddy.CancelSummon ();
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (4).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (5).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (6).position, 1f));
		yield return new WaitForSeconds (3f);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (7).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (8).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (9).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (10).position, 1f));
		yield return new WaitForSeconds (1f);
		// From here to checkpoint 11 the TNT follows Buddy with its collider off; the collider and
		// the script come back on once it is set down.
		Buddy.SpherePush (true);
		tntFollow = true;
		tntScript.GetComponent<Collider> ().enabled = false;
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (11).position, 0.3f));
		Buddy.SpherePush (false);
		tntScript.enabled = true;
		tntFollow = false;
		tntScript.GetComponent<Collider> ().enabled = true;
		eventEmitter2.SetParameter ("End", 1f);
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (12).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (13).position, 1f));
		yield return StartCoroutine (Buddy.MoveToPosition (buddyCheckpoints.GetChild (14).position, 1f));

		InkedUI.SetCanRestartCheckpoint (true);
		InkedUI.ToggleCutsceneFade (false);
		Samuel.samuelController.CanDraw (true);
		Samuel.samuelController.CanControl (true);
		Buddy.isBusy = false;
	}

	IEnumerator BusMovement() {
		Bus bus = busTransform.GetComponent<Bus>();

		while (!bus.IsCrashed()) {
			for (int i = 0; i < busCheckpoints.childCount; i++) {
				// Each checkpoint is first faced, turning at 90 degrees per second until within 1
				// degree, then driven to at 2 units per second until within 0.1; the whole route
				// repeats until the bus crashes.
				while (!bus.IsCrashed() && Quaternion.Angle(busTransform.rotation, busCheckpoints.GetChild(i).rotation) > 1f) {
					busTransform.rotation = Quaternion.RotateTowards (busTransform.rotation, busCheckpoints.GetChild (i).rotation, 90f * Time.deltaTime);
					yield return null;
				}

				while (!bus.IsCrashed() && Vector3.Distance(busTransform.position, busCheckpoints.GetChild (i).position) > 0.1f) {
					busTransform.position = Vector3.MoveTowards (busTransform.position, busCheckpoints.GetChild (i).position, 2f * Time.deltaTime);
					yield return null;
				}
			}
		}

		// After the crash the colliders are disabled and the bus sinks at 3 units per second for
		// about one second, roughly 3 units in all.
		foreach (Collider col in busTransform.GetComponentsInChildren<Collider>()) {
			col.enabled = false;
		}

		for (float i = 0f; i < 1f; i += Time.deltaTime) {
			busTransform.position += Vector3.down * 3f * Time.deltaTime;
			yield return null;
		}
	}

	public IEnumerator BlowUpBars() {
		for (float i = 0f; i < 1f; i += Time.fixedDeltaTime) {
			foreach (Rigidbody r in bars) {
				if (r != null) {
					float distance = Vector3.Distance(r.transform.position, tntScript.transform.position);
					Vector3 direction = (r.transform.position - tntScript.transform.position).normalized;
					// Force falls off with distance: a bar 2 units from the TNT gets 500 × 3 =
					// 1500 along its direction away from the TNT, applied every fixed step for
					// about one second.
					r.AddForceAtPosition(500f * direction * (5f - distance), tntScript.transform.position, ForceMode.Force);
				}
			}
			yield return new WaitForFixedUpdate();
		}
	}

	IEnumerator PlayMusic () {
		yield return new WaitForSeconds (2f);
		eventEmitter.Play ();
		// The second track plays 17 s after the first, which starts 2 s into the cutscene.
		yield return new WaitForSeconds (17f);
		eventEmitter2.Play ();
	}
}
