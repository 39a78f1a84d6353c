/*
 * Runs a surf cutscene that checkpoint loads can rewind. Start puts the real surfboard on the
 * dummy board's pose, records the dummy poses for resets, hides the dummies and starts
 * CheckTrigger. When the Samuel transform enters the start box, control and drawing are switched
 * off, Samuel walks to the recorded spot and is hidden while the dummies play the Animator's
 * Act1Surf animation. Afterwards the real Samuel and board take the dummy poses and are carried
 * along surfDirection until Samuel reaches the end box, where control returns. PlaySurfSound owns
 * an FMOD instance that OnCheckpointLoad and OnDestroy stop and release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FirstSurfCutscene : RememberIsDone {
	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 1/Water/Water idle small";
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Transform dummySamuelMainTransform;
	public Transform dummySurfboardTransform;
	public GameObject[] dummyObjects;
	public float animationDuration;
	public GameObject surfBoard;
	public Vector3 surfDirection;
	public Vector3 endTriggerPosition;
	public Vector3 endTriggerDimensions;
	private Bounds triggerBounds;
	private Bounds endTriggerBounds;
	private FMOD.Studio.EventInstance soundEvent;
	private FMOD.Studio.ParameterInstance soundParamSurf;
	private FMOD.Studio.ParameterInstance soundParamShort;
	private bool isDone;
	private Vector3 startSurfboardPosition;
	private Quaternion startSurfboardRotation;
	private Vector3 startSamPosition;
	private Quaternion startSamRotation;

	void Start () {
		surfBoard.transform.position = dummySurfboardTransform.position;
		surfBoard.transform.rotation = dummySurfboardTransform.rotation;
		startSurfboardPosition = dummySurfboardTransform.position;
		startSurfboardRotation = dummySurfboardTransform.rotation;
		startSamPosition = dummySamuelMainTransform.position;
		startSamRotation = dummySamuelMainTransform.rotation;
		foreach (GameObject go in dummyObjects) {
			go.SetActive (false);
		}
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		endTriggerBounds = new Bounds(transform.position + endTriggerPosition, endTriggerDimensions);
		StartCoroutine (CheckTrigger ());
	}

	private IEnumerator CheckTrigger() {
		yield return new WaitForSeconds(0.1f);
		while (!triggerBounds.Contains (Samuel.samuelTran.position)) {
			yield return null;
		}
		Samuel.samuelController.CanControl (false);
		InkedUI.ToggleCutsceneFade (true);
		InkedUI.SetCanRestartCheckpoint (false);
		DrawnObjects.DeleteAllObjects ();
		Samuel.samuelController.CanDraw (false);
		Vector3 finalSamPos = startSamPosition;
		// The target keeps Samuel's own height so the walk only changes x and z; the height is
		// read again after the walk in case it changed.
		finalSamPos.y = Samuel.samuelTran.position.y;
		yield return StartCoroutine (Samuel.samuelController.MoveToPositionIE (finalSamPos, 1f));
		finalSamPos.y = Samuel.samuelTran.position.y;
		// For half a second Samuel closes any gap at 1 unit per second and turns at 360 degrees
		// per second, so a turn of up to 180 degrees completes in that time.
		for (float t = 0f; t < 0.5f; t += Time.deltaTime) {
			Samuel.samuelTran.position = Vector3.MoveTowards (Samuel.samuelTran.position, finalSamPos, Time.deltaTime);
			Samuel.samuelTran.rotation = Quaternion.RotateTowards (Samuel.samuelTran.rotation, startSamRotation, 360.0f * Time.deltaTime);
			yield return null;
		}
		StartCoroutine (PlaySurfSound ());
		Samuel.CutsceneIdle ();
		yield return new WaitForSeconds(0.5f);
		Samuel.SetSamuelVisible (false);
		surfBoard.SetActive (false);
		foreach (GameObject go in dummyObjects) {
			go.SetActive (true);
		}
		// A CancelAct1Surf trigger left pending by OnCheckpointLoad is cleared before Act1Surf is
		// set.
		GetComponent<Animator> ().ResetTrigger ("CancelAct1Surf");
		GetComponent<Animator> ().SetTrigger ("Act1Surf");
		CameraFollow.cameraFollow.followSpeedParam = 3f;
		// The two waits add up to animationDuration after the trigger, with the surf loop switched
		// on 0.5 s before the end.
		yield return new WaitForSeconds (animationDuration - 0.5f);
		Samuel.ToggleSurfLoop (true);
		yield return new WaitForSeconds (0.5f);
		Samuel.SetSamuelVisible (true);
		Samuel.samuelTran.position = dummySamuelMainTransform.position + (Vector3.down * 0.5284396f);
		Samuel.samuelTran.rotation = dummySamuelMainTransform.rotation;
		surfBoard.SetActive (true);
		surfBoard.transform.position = dummySurfboardTransform.position;
		surfBoard.transform.rotation = dummySurfboardTransform.rotation;
		foreach (GameObject go in dummyObjects) {
			go.SetActive (false);
		}
		// IsDone reports true from here, while the ride to the end box is still going.
		isDone = true;
		Surfboard.CheckAchievement (0);
		CameraFollow.SetTargetOffset (new Vector3(5f, 0f, 5f));
		// The offset is taken once so Samuel rides on the board each frame; zeroing his velocity
		// stops physics from moving him between frames.
		Vector3 samOffset = Samuel.samuelTran.position - surfBoard.transform.position;
		while (!endTriggerBounds.Contains(Samuel.samuelTran.position)) {
			surfBoard.transform.position += surfDirection * Time.deltaTime;
			Samuel.samuelTran.position = surfBoard.transform.position + samOffset;
			Samuel.samuelRigid.velocity = Vector3.zero;
			yield return null;
		}
		Samuel.ToggleSurfLoop (false);
		// The Surf parameter is set separately by PlaySurfSound 10 s after the sound starts,
		// whatever the ride is doing.
		soundParamShort.setValue(1f);
		CameraFollow.cameraFollow.followSpeedParam = 1f;
		InkedUI.ToggleCutsceneFade (false);
		InkedUI.SetCanRestartCheckpoint (true);
		Samuel.samuelController.CanDraw (true);
		// On release Samuel keeps the ride velocity, while the board turns non-kinematic from
		// rest.
		Samuel.samuelRigid.velocity = surfDirection;
		surfBoard.GetComponent<Rigidbody> ().isKinematic = false;
		surfBoard.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		CameraFollow.SetTargetOffset (Vector3.zero);
		// Control returns 1 s after drawing is allowed again.
		yield return new WaitForSeconds (1.0f);
		Samuel.samuelController.CanControl (true);
	}

	private IEnumerator PlaySurfSound() {
		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
		// The instance is attached to Samuel's transform and rigidbody so the sound follows him.
		FMODUnity.RuntimeManager.AttachInstanceToGameObject (soundEvent, Samuel.samuelTran, Samuel.samuelRigid);
		soundEvent.getParameter ("Surf", out soundParamSurf);
		soundEvent.getParameter ("Short", out soundParamShort);
		soundEvent.start ();
		yield return new WaitForSeconds (10.0f);
		soundParamSurf.setValue (1f);
	}

	public override bool IsDone () {
		return isDone;
	}

	public override void OnCheckpointLoad (bool newIsDone) {
		isDone = newIsDone;
		// A true load only records the flag and leaves any running sequence alone; a false load
		// rewinds everything.
		if (!newIsDone) {
			StopAllCoroutines ();
			GetComponent<Animator> ().SetTrigger ("CancelAct1Surf");
			if (soundEvent != null) {
				soundEvent.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
				soundEvent.release ();
			}
			foreach (GameObject go in dummyObjects) {
				go.SetActive (false);
			}
			surfBoard.SetActive (true);
			surfBoard.transform.position = startSurfboardPosition;
			surfBoard.transform.rotation = startSurfboardRotation;
			// The board goes back to kinematic because the end of the ride made it non-kinematic.
			surfBoard.GetComponent<Rigidbody> ().isKinematic = true;
			Samuel.ToggleSurfLoop (false);
			StartCoroutine (CheckTrigger ());
		}
	}

	void OnDestroy() {
		if (soundEvent != null) {
			soundEvent.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent.release ();
		}
	}
}
