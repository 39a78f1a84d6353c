/*
 * Plays the lake cutscene once Samuel comes near, then hands control back. Start hides the dummy
 * objects and launches CheckTrigger, which locks input and starts four timed coroutines for
 * guitar, wing flap, bird call and voiceline. While the Animator plays Scene04, it shows the dummy
 * objects in place of the real characters. When the animation ends it sets the flag IsDone
 * reports, puts Samuel and Love at the dummy transforms, walks Love off and teleports her.
 * OnDestroy stops and releases the two stored sound instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrologueLake : RememberIsDone 
{
	/// <summary>
	/// Length in seconds of the Scene04 animation; CheckTrigger waits this long after the trigger
	/// before restoring the characters.
	/// </summary>
	public float animationLakeDuration;

	public Transform dummyLakeSamuelMainTransform;
	public Transform dummyLakeLoveMainTransform;
	public GameObject[] dummyLakeObjects;
	public Transform loveTeleportTransform;
	public SicknessEvent sicknessEvent;

	[FMODUnity.EventRef] public string soundClip = "event:/Inked/General/Global objects and events/Birds/Lake bird wing flap";
	[FMODUnity.EventRef] public string soundClipGuitar = "event:/Inked/Music/Act 1/Sam guitar musings";
	[FMODUnity.EventRef] public string soundClipBird = "event:/Inked/General/Global objects and events/Birds/Bird call";

	/// <summary>
	/// Set when the lake animation finishes; IsDone reports it.
	/// </summary>
	private bool isDone = false;

	private FMOD.Studio.EventInstance soundEvent1;
	private FMOD.Studio.EventInstance soundEvent2;

	private bool isOnLake = false;

	void Start()
	{
		foreach (GameObject go in dummyLakeObjects) 
		{
			go.SetActive(false);
		}

		StartCoroutine(CheckTrigger());
	}

	IEnumerator CheckTrigger()
	{
		//wait for a little before checking, let love move in first
		yield return null;

		yield return null;

		while (Vector3.Distance (Samuel.samuelTran.position, transform.position) > 10) 
		{
			yield return null;
		}

		Samuel.samuelController.CanControl (false);

		InkedUI.SetCanRestartCheckpoint (true);

		InkedUI.SetCanRestartCheckpoint (false);

		// Each coroutine times its cue from this moment. With isOnLake false, the wing flap plays
		// at 3.25 s, the guitar at 7.75 s, the voiceline at 8 s and the bird call at 19 s.
		StartCoroutine (PlayGuitar());

		StartCoroutine (PlayBirdSound());

		StartCoroutine (PlayBirdCall());

		StartCoroutine (PlayVoiceline());

		// isOnLake is false on this first pass, so the scene holds 5 s before fading. The other
		// branch shows the dummies at once and waits only 1.75 s.
		if (!isOnLake) 
		{
			yield return new WaitForSeconds (5);
		} 
		else 
		{
			foreach (GameObject go in dummyLakeObjects) 
			{
				go.SetActive(true);
			}

			Samuel.SetSamuelVisible (false);

			yield return new WaitForSeconds (1.75f);
		}

		isOnLake = true;

		CameraFollow.cameraFollow.SetCameraSize(8);

		InkedUI.ToggleCutsceneFade (true);

		Samuel.CutsceneIdle();
		yield return new WaitForSeconds (0.5f);

		Samuel.SetSamuelVisible (false);
		Love.SetLoveVisible (false);

		foreach (GameObject go in dummyLakeObjects) 
		{
			go.SetActive(true);
		}

		// Clears any pending cancel trigger so only Scene04 is queued on the Animator.
		GetComponent<Animator>().ResetTrigger("CancelScene04");
		GetComponent<Animator>().SetTrigger("Scene04");

		// Together with the 0.5 s wait below, the characters are restored exactly
		// animationLakeDuration after Scene04 was triggered.
		yield return new WaitForSeconds (animationLakeDuration - 0.5f);

		isDone = true;

		Samuel.CutsceneIdle();
		yield return new WaitForSeconds (0.5f);

		Love.SetLoveVisible (true);

		Love.loveTran.position = dummyLakeLoveMainTransform.position;
		Love.loveTran.rotation = dummyLakeLoveMainTransform.rotation;

		Samuel.SetSamuelVisible (true);

		Samuel.samuelController.CanControl (true);

		InkedUI.ToggleCutsceneFade (false);

		InkedUI.SetCanRestartCheckpoint (true);

		// Samuel is placed at the dummy's position, lowered by a fixed offset along world down,
		// and faces the dummy's way.
		Samuel.samuelTran.position = dummyLakeSamuelMainTransform.position + 0.5284396f * Vector3.down;
		Samuel.samuelTran.rotation = dummyLakeSamuelMainTransform.rotation;

		Samuel.pen.SetActive(true);

		foreach (GameObject go in dummyLakeObjects) 
		{
			go.SetActive(false);
		}

		// World-axis offset from where Love now stands: a dummy at (0,0,0) gives a target of
		// (-2,0,13).
		Vector3 finalLovePos = Love.loveTran.position + Vector3.forward * 13 + Vector3.left * 2;

		yield return StartCoroutine (Love.loveController.MoveToPositionIE (finalLovePos, 1, false));

		yield return new WaitForSeconds (1);

		Love.loveTran.position = loveTeleportTransform.position;
		Love.loveTran.rotation = loveTeleportTransform.rotation;

		CameraFollow.cameraFollow.ResetCameraSize();
	}

	IEnumerator PlayGuitar()
	{
		float delay = 0;

		if (isOnLake) 
		{
			delay = 3.25f;
		}

		// Subtracting delay moves the cue earlier: with isOnLake true the guitar would start at
		// 4.5 s instead of 7.75 s.
		yield return new WaitForSeconds (7.75f - delay);

		soundEvent1 = FMODUnity.RuntimeManager.CreateInstance(soundClipGuitar);

		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent1, Samuel.samuelTran, Samuel.samuelRigid);

		soundEvent1.start();
	}

	IEnumerator PlayBirdSound()
	{
		float delay = 0;

		if (isOnLake) 
		{
			delay = 3.25f;
		}

		yield return new WaitForSeconds (3.25f - delay);

		soundEvent2 = FMODUnity.RuntimeManager.CreateInstance(soundClip);

		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent2, Samuel.samuelTran, Samuel.samuelRigid);

		soundEvent2.start();
	}

	IEnumerator PlayBirdCall()
	{
		float delay = 0;

		if (isOnLake) 
		{
			delay = 3.25f;
		}

		yield return new WaitForSeconds (19 - delay);

		FMODUnity.RuntimeManager.PlayOneShot (soundClipBird, transform.position);
	}

	IEnumerator PlayVoiceline()
	{
		float delay = 0;

		if (isOnLake) 
		{
			delay = 3.25f;
		}

		yield return new WaitForSeconds (8 - delay);

		sicknessEvent.OnSwitch (null);
	}

	public override bool IsDone()
	{
		return isDone;
	}

	public override void OnCheckpointLoad (bool newIsDone)
	{
	}

	void OnDestroy()
	{
		// Stops both instances at once and releases them so no cue keeps playing after this object
		// is gone.
		if (soundEvent1 != null)
		{
			soundEvent1.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent1.release();
		}

		if (soundEvent2 != null)
		{
			soundEvent2.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent2.release();
		}
	}
}
