/*
 * Plays a short animation of Samuel and a delayed thunder clap when he enters a trigger area, and
 * forces walking while he is inside a second area. The walk toggle in Update only acts when Samuel
 * crosses the area's edge. CheckTrigger locks the player, steps Samuel toward a look-at point,
 * plays the Animator trigger for animationDuration seconds and then restores control.
 * OnCheckpointLoad re-arms the trigger when the saved state says the scene has not played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class SwampSamuelCutscene : RememberIsDone
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Vector3 walkTriggerPosition;
	public Vector3 walkTriggerDimensions;
	public float animationDuration;
	public Transform lookAtTransform;

	[EventRef]
	public string soundClip = "event:/Inked/Act 2/Swamp/Water/Thunder";

	private Bounds triggerBounds;
	private Bounds walkTriggerBounds;
	private bool isDone;
	private bool isInWalkBounds;

	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		walkTriggerBounds = new Bounds(transform.position + walkTriggerPosition, walkTriggerDimensions);

		StartCoroutine(CheckTrigger());
	}

	void Update()
	{
		// The flag makes ForceWalk fire only on entry and exit, not every frame.
		if (!isInWalkBounds && walkTriggerBounds.Contains(Samuel.samuelTran.position))
		{
			isInWalkBounds = true;
			Samuel.samuelController.ForceWalk(true);
		}
		else if (isInWalkBounds && !walkTriggerBounds.Contains(Samuel.samuelTran.position))
		{
			isInWalkBounds = false;
			Samuel.samuelController.ForceWalk(false);
		}
	}

	IEnumerator CheckTrigger()
	{
		// The 1-second delay before watching the trigger applies on first load and after every
		// re-arm.
		yield return new WaitForSeconds(1f);

		while (!triggerBounds.Contains(Samuel.samuelTran.position))
		{
			yield return null;
		}

		Samuel.samuelController.CanControl(false);
		InkedUI.ToggleCutsceneFade(true);
		InkedUI.SetCanRestartCheckpoint(false);
		DrawnObjects.DeleteAllObjects();
		Samuel.samuelController.CanDraw(false);

		// The target is 2 units from Samuel toward the look-at point. Samuel at (0, 0, 0) with the
		// target transform at (3, 0, 4) gives the direction (0.6, 0, 0.8) and a target of (1.2, 0,
		// 1.6).
		Vector3 targetSamPosition = Samuel.samuelTran.position + 2f * (lookAtTransform.position - Samuel.samuelTran.position).normalized;
		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(targetSamPosition, 1f, false));

		// Clears any pending cancel trigger first, so a stale one cannot stop the animation as
		// soon as it starts.
		Samuel.samuel.GetComponent<Animator>().ResetTrigger("CancelCSSamSwamp");
		Samuel.samuel.GetComponent<Animator>().SetTrigger("CSSamSwamp");
		StartCoroutine(PlayThunder());

		yield return new WaitForSeconds(animationDuration);

		Samuel.samuel.GetComponent<Animator>().SetTrigger("CancelCSSamSwamp");
		Samuel.samuelController.CanControl(true);
		InkedUI.ToggleCutsceneFade(false);
		InkedUI.SetCanRestartCheckpoint(true);
		Samuel.samuelController.CanDraw(true);
		isDone = true;
	}

	public override bool IsDone()
	{
		return isDone;
	}

	public override void OnCheckpointLoad(bool newIsDone)
	{
		isDone = newIsDone;
		if (!newIsDone)
		{
			// Stopping all coroutines also drops a pending thunder clap. The cancel trigger pulls
			// Samuel out of the animation if it was mid-play.
			StopAllCoroutines();
			Samuel.samuel.GetComponent<Animator>().SetTrigger("CancelCSSamSwamp");
			StartCoroutine(CheckTrigger());
		}
	}

	IEnumerator PlayThunder()
	{
		yield return new WaitForSeconds(7f);

		RuntimeManager.PlayOneShot(soundClip, Samuel.samuelTran.position);
	}
}
