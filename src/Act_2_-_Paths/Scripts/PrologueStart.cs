/*
 * Drives the prologue opening. Once the credits counter clears, a player within 10 units gets a
 * voiceline and the paper slides away. Four seconds later a cutscene hides the player behind dummy
 * objects, then places the player at the dummy's pose holding the katana. Three coroutines then
 * run in parallel: land materials ramp up and the water flattens when the land trigger is entered,
 * the path ramps down and back up once its trigger is entered, and a movement hint appears if the
 * player idles. A checkpoint load that is not done resets this state and restarts the opening.
 */
using UnityEngine;
using System.Collections;
using FMOD.Studio;
using FMODUnity;

public class PrologueStart : RememberIsDone
{
	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/General/Menu/Menu beginning";

	public float animationDuration;

	public Transform dummySamuelMainTransform;
	public GameObject[] dummyObjects;
	public GameObject katana;
	public GameObject path;
	public GameObject land;
	public GameObject waters;
	public GameObject landBackCollider;
	public GameObject pathBackCollider;
	public GameObject tutorialIconPrefab;

	public Vector3 pathTriggerPosition;
	public Vector3 pathTriggerDimensions;

	public Vector3 landTriggerPosition;
	public Vector3 landTriggerDimensions;

	public Transform paperTransform;

	public SicknessEvent voiceline;

	private Bounds pathTriggerBounds;
	private Bounds landTriggerBounds;

	private EventInstance soundEvent;

	private bool isDone;

	private GameObject tutorialIcon;

	private Vector3 startPaperPosition;

	private void Start ()
	{
		// This position is saved so a checkpoint reload can put the paper back before MovePaper
		// runs again.
		startPaperPosition = paperTransform.position;

		// calculate trigger bounds
		pathTriggerBounds = new Bounds (transform.position + pathTriggerPosition, pathTriggerDimensions);
		// Each Bounds takes a centre and a full size offset from this object. Both are fixed here,
		// so moving this object later does not move the triggers.
		landTriggerBounds = new Bounds (transform.position + landTriggerPosition, landTriggerDimensions);

		// start levels
		foreach (MeshRenderer mr in path.GetComponentsInChildren<MeshRenderer> ()) {
			if (mr.material.HasProperty ("_Level")) {
				mr.material.SetFloat ("_Level", 1.0f);
			}
		}

		StartCoroutine (MovePaper ());

		// check triggers
		StartCoroutine (StartCutscene ());
	}

	private void Update ()
	{
		// Drawing is switched off again every frame while this component is enabled.
		Samuel.samuelController.CanDraw (false);
	}

	private IEnumerator StartCutscene ()
	{
		// Control is held off each frame until turnOnCredits reaches 0. MovePaper waits on the
		// same condition, so both start together.
		while (InkedUIMenu.turnOnCredits != 0) {
			Samuel.samuelController.CanControl (false);
			yield return null;
		}

		Samuel.samuelController.CanControl (true);
		// The cutscene plays only if the player is within 10 units at this point. Otherwise the
		// dummies are hidden and the trigger coroutines start at once.
		if (Vector3.Distance (Samuel.samuelTran.position, transform.position) < 10) {
			soundEvent = RuntimeManager.CreateInstance (soundClip);
			RuntimeManager.AttachInstanceToGameObject (soundEvent, transform, GetComponent<Rigidbody> ());
			soundEvent.start ();

			Samuel.samuelController.CanControl (false);

			yield return new WaitForSeconds (4);

			// The cutscene start is held until the game is unpaused.
			while (InkedUIMenu.IsPaused ()) {
				yield return null;
			}

			foreach (GameObject go in dummyObjects) {
				go.SetActive (true);
			}

			Samuel.SetSamuelVisible (false);
			Samuel.samuelController.CanControl (false);

			InkedUI.ToggleCutsceneFade (true);
			InkedUI.SetCanRestartCheckpoint (false);
			DrawnObjects.DeleteAllObjects ();
			Samuel.pen.SetActive (false);

			// Animator triggers stay set until consumed. Clearing CancelScene01 first keeps a
			// cancel left from a checkpoint reload from cutting the new scene short.
			GetComponent<Animator> ().ResetTrigger ("CancelScene01");
			GetComponent<Animator> ().SetTrigger ("Scene01");
			yield return new WaitForSeconds (9);
			soundEvent.setParameterValue ("End", 1);
			// The waits add up to animationDuration: 9 s, then the remainder minus 2.5 s, then 2 s
			// after Paper, then 0.5 s after CutsceneIdle. For example, a duration of 20 gives 9 +
			// 8.5 + 2 + 0.5.
			yield return new WaitForSeconds (animationDuration - 9 - 0.5f - 2);

			soundEvent.setParameterValue ("Paper", 1);
			yield return new WaitForSeconds (2);

			Samuel.CutsceneIdle ();

			yield return new WaitForSeconds (0.50f);

			// This is set before control returns, so IsDone reads true as soon as the player can
			// move.
			isDone = true;

			Samuel.SetSamuelVisible (true);
			Samuel.samuelController.CanControl (true);

			InkedUI.ToggleCutsceneFade (false);
			InkedUI.SetCanRestartCheckpoint (true);

			// The player takes the dummy's pose, shifted down by a fixed 0.528 units.
			Samuel.samuelTran.position = dummySamuelMainTransform.position + 0.5284396f * Vector3.down;
			Samuel.samuelTran.rotation = dummySamuelMainTransform.rotation;
			katana.SetActive (true);
			// The katana sits at the pen's parent origin with the pen's rotation, so it moves with
			// whatever carries the pen.
			katana.transform.SetParent (Samuel.pen.transform.parent);
			katana.transform.localPosition = Vector3.zero;
			katana.transform.rotation = Samuel.pen.transform.rotation;

			foreach (GameObject go in dummyObjects) {
				go.SetActive (false);
			}
		} else {
			foreach (GameObject go in dummyObjects) {
				go.SetActive (false);
			}
		}

		StartCoroutine (CheckLand ());
		StartCoroutine (CheckPath ());
		StartCoroutine (ShowTutorial ());
	}

	private IEnumerator CheckLand ()
	{
		// The land trigger is tested against the player's pivot position each frame.
		while (!landTriggerBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}

		landBackCollider.SetActive (true);

		MeshRenderer[] landMRs = land.GetComponentsInChildren<MeshRenderer> ();
		// A step of 0.5 per second makes the ramp take about two seconds. The water's Y scale
		// falls from 1 toward 0 as _Level rises; for example, i = 0.5 gives a scale of (1, 0.5,
		// 1).
		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
			foreach (MeshRenderer mr in landMRs) {
				if (mr.material.HasProperty ("_Level")) {
					mr.material.SetFloat ("_Level", i);
				}
			}
			waters.transform.localScale = Vector3.one - Vector3.up * i;
			yield return null;
		}
	}

	private IEnumerator CheckPath ()
	{
		MeshRenderer[] pathMRs = path.GetComponentsInChildren<MeshRenderer> ();
		// The path first ramps from _Level 1 down to 0 regardless of where the player is. Only
		// then does it wait for the path trigger and ramp back up to 1.
		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
			foreach (MeshRenderer mr in pathMRs) {
				if (mr.material.HasProperty ("_Level")) {
					mr.material.SetFloat ("_Level", 1.0f - i);
				}
			}
			yield return null;
		}

		while (!pathTriggerBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}

		// The back collider is enabled as soon as the player enters the trigger, before the ramp
		// begins.
		pathBackCollider.SetActive (true);

		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
			foreach (MeshRenderer mr in pathMRs) {
				if (mr.material.HasProperty ("_Level")) {
					mr.material.SetFloat ("_Level", i);
				}
			}
			yield return null;
		}
	}

	private IEnumerator ShowTutorial ()
	{
		// The start position is taken when the trigger coroutines begin, which is after any
		// cutscene. The hint shows only if the player moved less than 0.1 units in the next four
		// seconds.
		Vector3 samStartPos = Samuel.samuelTran.position;
		yield return new WaitForSeconds (4);
		if (Vector3.Distance (Samuel.samuelTran.position, samStartPos) < 0.1f) {
			tutorialIcon = Instantiate (tutorialIconPrefab);
			tutorialIcon.transform.rotation = tutorialIconPrefab.transform.rotation;

			// The icon follows the player, 0.7 units below and 10 units toward the camera, until
			// any move input arrives. It then stays for 3 more seconds before being destroyed.
			while (InkedInput.GetMoveDirection () == Vector2.zero) {
				tutorialIcon.transform.position = Samuel.samuelTran.position + 0.7f * Vector3.down + 10 * CameraFollow.TowardsCamera (Samuel.samuelTran.position);
				yield return null;
			}

			float movementTime = Time.time;
			while (Time.time - movementTime < 3) {
				tutorialIcon.transform.position = Samuel.samuelTran.position + 0.7f * Vector3.down + 10 * CameraFollow.TowardsCamera (Samuel.samuelTran.position);
				yield return null;
			}

			Destroy (tutorialIcon);
		}
	}

	private IEnumerator MovePaper ()
	{
		while (InkedUIMenu.turnOnCredits != 0) {
			Samuel.samuelController.CanControl (false);
			yield return null;
		}

		Samuel.samuelController.CanControl (true);

		yield return new WaitForSeconds (1);
		yield return new WaitForSeconds (2);

		while (InkedUIMenu.IsPaused ()) {
			yield return null;
		}

		// The paper moves only for a player within 10 units. In every case it is afterwards parked
		// 1000 units below the world origin.
		if (Vector3.Distance (Samuel.samuelTran.position, transform.position) < 10) {

			voiceline.OnSwitch (null);

			int param = CreatorArms.MovePaper ();
			yield return new WaitForSeconds (0.85f);
			Vector3 startPos = paperTransform.position;
			Vector3 endPos;
			// A return value of 2 sends the paper by (+45, 0, -25); any other value sends it by
			// (+25, 0, +25). The slide starts after 0.85 s and takes about one second.
			if (param == 2) {
				endPos = paperTransform.position + new Vector3 (45.0f, 0.0f, -25.0f); 
			} else {
				endPos = paperTransform.position + new Vector3 (25.0f, 0.0f, 25.0f); 
			}
			for (float i = 0.0f; i < 1.0f; i += Time.deltaTime) {
				paperTransform.position = Vector3.Lerp (startPos, endPos, i);
				yield return null;
			}
		}

		paperTransform.position = 1000.0f * Vector3.down;


	}

	public override bool IsDone ()
	{
		return isDone;
	}

	/// <summary>
	/// A done checkpoint only restores the flag. A not-done one stops all coroutines, removes the
	/// hint, stops and releases the sound, and cancels the cutscene animation. It also resets the
	/// land to _Level 0 with colliders on, the water to full scale and the path to _Level 1, then
	/// restarts the two opening coroutines.
	/// </summary>
	public override void OnCheckpointLoad (bool newIsDone)
	{
		isDone = newIsDone;
		if (!newIsDone) {
			StopAllCoroutines ();
			if (tutorialIcon != null) {
				Destroy (tutorialIcon);
			}
			paperTransform.position = startPaperPosition;
			if (soundEvent != null) {
				soundEvent.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
				soundEvent.release ();
			}
			GetComponent<Animator> ().SetTrigger ("CancelScene01");
			foreach (MeshRenderer mr in land.GetComponentsInChildren<MeshRenderer> ()) {
				if (mr.material.HasProperty ("_Level")) {
					mr.material.SetFloat ("_Level", 0);
				}
			}
			waters.transform.localScale = Vector3.one;
			foreach (Collider c in land.GetComponentsInChildren<Collider> ()) {
				c.enabled = true;
			}
			landBackCollider.SetActive (false);

			foreach (MeshRenderer mr in path.GetComponentsInChildren<MeshRenderer> ()) {
				if (mr.material.HasProperty ("_Level")) {
					mr.material.SetFloat ("_Level", 1);
				}
			}
			pathBackCollider.SetActive (false);

			StartCoroutine (MovePaper ());
			StartCoroutine (StartCutscene ());
		}
	}

	private void OnDestroy ()
	{
		// The FMOD instance is stopped and released along with this object, so the event does not
		// outlive it.
		if (soundEvent != null) {
			soundEvent.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent.release ();
		}
	}
}
