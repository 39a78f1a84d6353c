/*
 * Triggers a one-time reveal when Samuel first comes within radius of the zoom target. Update sets
 * isCollected, plays the cue and starts OnPickup. OnPickup frames the target, walks Samuel beside
 * Love, fades the material's _Level from 1 to 0, then returns control and fades it back up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrologueLogoReveal :MonoBehaviour
{
	public float radius = 10;

	public Transform zoomTargetTransform;

	[FMODUnity.EventRef] public string secretRevealClip = "event:/Inked/General/Cues/Secret cue";

	private bool isCollected = false;

	void Update()
	{
		if (!isCollected && Vector3.Distance (Samuel.samuelTran.position, zoomTargetTransform.position) < radius) 
		{
			isCollected = true;

			FMODUnity.RuntimeManager.PlayOneShot (secretRevealClip, zoomTargetTransform.position);

			StartCoroutine (OnPickup());
		}
	}

	IEnumerator OnPickup()
	{
		CameraFollow.cameraFollow.SetTarget(zoomTargetTransform);

		CameraFollow.cameraFollow.SetCameraSize (12);

		InkedUI.ToggleCutsceneFade (true);

		InkedUI.SetCanRestartCheckpoint (false);

		DrawnObjects.DeleteAllObjects ();

		Samuel.samuelController.CanControl (false);

		Samuel.samuelController.ForceWalk (true);

		yield return new WaitForSeconds (0.1f);

		// Samuel stops 0.75 units from Love along negative x.
		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE (Love.loveTran.position + new Vector3(-0.75f, 0, 0), 0.5f, false));

		yield return new WaitForSeconds (1f);

		Renderer r = GetComponent<Renderer>();

		// i grows by 0.2 per second, so this fade takes about 5 s; the second fade, at 0.5 per
		// second, takes about 2 s.
		for (float i = 0; i < 1; )
		{
			r.material.SetFloat("_Level", 1 - i);

			yield return null;

			i += 0.2f * Time.deltaTime;
		}

		yield return new WaitForSeconds (4);

		CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);

		CameraFollow.cameraFollow.ResetCameraSize();

		InkedUI.ToggleCutsceneFade (false);

		InkedUI.SetCanRestartCheckpoint (true);

		Samuel.samuelController.CanControl (true);

		Samuel.samuelController.ForceWalk (false);

		for (float i = 0; i < 1; )
		{
			r.material.SetFloat("_Level", i);

			yield return null;

			i += 0.5f * Time.deltaTime;
		}
	}

	public bool IsCollected()
	{
		return isCollected;
	}
}
