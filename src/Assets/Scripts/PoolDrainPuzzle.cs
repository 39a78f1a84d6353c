/*
 * Starts a looping FMOD event in Start with its End parameter at 1. Each switch event moves every
 * buoy in two horizontal legs, first toward buoyMiddleTransform and then toward
 * buoyTargetTransform, with End at 0 while they start and back at 1 halfway through the second
 * leg. The three arrays are matched by index, so the middle and target arrays need at least as
 * many entries as buoyTransform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolDrainPuzzle : Switchable {

	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 1/Water/Water pouring loop";
	public Transform[] buoyTransform;
	public Transform[] buoyMiddleTransform;
	public Transform[] buoyTargetTransform;
	private FMOD.Studio.EventInstance soundEvent;
	private FMOD.Studio.ParameterInstance soundParam;

	void Start () {
		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject (soundEvent, Samuel.samuelTran, Samuel.samuelRigid);
		soundEvent.getParameter ("End", out soundParam);
		soundParam.setValue (1f);
		soundEvent.start ();
	}
		
	/// <summary>
	/// The Switch argument is ignored, and every call starts its own MoveBuoys run.
	/// </summary>
	public override void OnSwitch(Switch newSwitch) {
		StartCoroutine (MoveBuoys ());
	}

	private IEnumerator MoveBuoys() {
		soundParam.setValue (0f);
		yield return new WaitForSeconds (1f);
		Vector3[] startPos = new Vector3[buoyTransform.Length];
		for (int j = 0; j < buoyTransform.Length; j++) {
			startPos [j] = buoyTransform [j].position;
		}
		// i grows by 0.2 per second, so this leg takes about 5 s; y is copied from the buoy's
		// current height each frame, so the Lerp only moves it in x and z.
		for (float i = 0f; i < 1.0f; i += 0.2f * Time.deltaTime) {
			for (int j = 0; j < buoyTransform.Length; j++) {
				Vector3 currentStartPos = startPos [j];
				currentStartPos.y = buoyTransform [j].position.y;
				Vector3 currentTargetPos = buoyMiddleTransform [j].position;
				currentTargetPos.y = buoyTransform [j].position.y;
				buoyTransform [j].position = Vector3.Lerp (currentStartPos, currentTargetPos, i);
			}
			yield return null;
		}
		// Start points are taken again because the loop stops with i just under 1, leaving each
		// buoy where the first leg ended.
		for (int j = 0; j < buoyTransform.Length; j++) {
			startPos [j] = buoyTransform [j].position;
		}
		float speed = 0.2f;
		for (float i = 0f; i < 1.0f; i += speed * Time.deltaTime) {
			for (int j = 0; j < buoyTransform.Length; j++) {
				Vector3 currentStartPos = startPos [j];
				currentStartPos.y = buoyTransform [j].position.y;
				Vector3 currentTargetPos = buoyTargetTransform [j].position;
				currentTargetPos.y = buoyTransform [j].position.y;
				buoyTransform [j].position = Vector3.Lerp (currentStartPos, currentTargetPos, i);
				buoyTransform[j].rotation = Quaternion.RotateTowards (buoyTransform[j].rotation, buoyTargetTransform[j].rotation, 25f * Time.deltaTime);
			}
			// Past the halfway mark the rate halves: about 2.5 s for the first half, then 0.5 /
			// 0.1 = 5 s for the rest, near 7.5 s in all.
			if (i > 0.5f) {
				speed = 0.1f;
				soundParam.setValue (1f);
			}
			yield return null;
		}
	}

	void OnDestroy() {
		if (soundEvent != null) {
			soundEvent.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent.release ();
		}
	}
}
