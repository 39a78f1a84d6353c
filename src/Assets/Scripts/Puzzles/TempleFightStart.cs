/*
 * On load, decides whether to play the temple balloon arrival or skip it. If Sam is within 10
 * units of this object 0.1 seconds after start, the engine sounds play and control and checkpoint
 * restarts are off for the balloon's openDuration. Otherwise the balloon is opened almost at once
 * and its trigger is marked as switched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TempleFightStart : MonoBehaviour
{
	[Header("Skip to end bounds")]
	public SwitchAreatrigger triggerBalloon;
	public SwitchableDoor balloon;

	[FMODUnity.EventRef] public string soundClip = "event:/Inked/Act 2/Frostland/Balloon/Balloon engine";

	void Start()
	{
		StartCoroutine(TempleFightStartIE());
	}

	IEnumerator TempleFightStartIE()
	{
		yield return new WaitForSeconds(0.1f);
		if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < 10f)
		{
			StartCoroutine(PlaySound());
			
			Samuel.samuelController.CanControl(false);
			InkedUI.SetCanRestartCheckpoint(false);
			// The lock lasts exactly as long as the balloon's open duration.
			yield return new WaitForSeconds(balloon.openDuration);
			InkedUI.SetCanRestartCheckpoint(true);
			Samuel.samuelController.CanControl(true);
		}
		else
		{
			// Shortening the duration to 0.1 before switching makes the balloon reach its open
			// state almost instantly.
			balloon.openDuration = 0.1f;
			balloon.OnSwitch(null);
			triggerBalloon.isSwitched = true;
		}
	}

	IEnumerator PlaySound()
	{
		yield return new WaitForSeconds(2f);
		FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
		yield return new WaitForSeconds(4f);
		FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
	}
}
