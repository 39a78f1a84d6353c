/*
 * Grows an ice block's Y scale toward maxY while Freeze is being called and lets it shrink back to
 * its starting scale otherwise. It feeds that progress to the Freeze parameter of a looping sound.
 * Update pulls back at 0.04 units per second and Freeze pushes at 0.6. If Freeze is called once
 * per frame, the net growth is about 0.56 units per second.
 */
using UnityEngine;

public class FreezableFountain : MonoBehaviour, IFreezable {

	public Transform iceBlock;
	public float maxY;
	private Vector3 startIceBlockScale, finalIceBlockScale;

	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 2/Frostland/Water/Fountain";
	FMOD.Studio.EventInstance soundEvent;
	private FMOD.Studio.ParameterInstance soundParam;
	
	// Use this for initialization
	void Start () {
		startIceBlockScale = iceBlock.localScale;
		finalIceBlockScale = iceBlock.localScale;
		// Only Y differs between the two scales, so progress is the Y distance from the start
		// divided by the distance to maxY.
		finalIceBlockScale.y = maxY;
	}
	
	// Update is called once per frame
	void Update () {
		iceBlock.localScale = Vector3.MoveTowards(iceBlock.localScale, startIceBlockScale, 0.04f * Time.deltaTime);

		// The sound instance is created by whichever of Update or Freeze runs first. After that,
		// both only update the parameter.
		if (soundEvent == null) {
			soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
			FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
			soundEvent.getParameter("Freeze", out soundParam);
			soundEvent.start();
		} else {
			float distSoFar = Vector3.Distance(iceBlock.localScale, startIceBlockScale);
			float totalDist = Vector3.Distance(startIceBlockScale, finalIceBlockScale);
			// Example: start Y 1, maxY 3 and current Y 2 give 1 / 2 = 0.5. If maxY equals the
			// start Y, both distances are zero and the float division gives NaN.
			soundParam.setValue(distSoFar / totalDist);
		}
	}

	public void Freeze () {
		iceBlock.localScale = Vector3.MoveTowards(iceBlock.localScale, finalIceBlockScale, 0.6f * Time.deltaTime);

		if (soundEvent == null) {
			soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
			FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
			soundEvent.getParameter("Freeze", out soundParam);
			soundEvent.start();
		} else {
			float distSoFar = Vector3.Distance(iceBlock.localScale, startIceBlockScale);
			float totalDist = Vector3.Distance(startIceBlockScale, finalIceBlockScale);
			soundParam.setValue(distSoFar / totalDist);
		}

	}

	void OnDestroy() {
		if (soundEvent != null) {
			soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent.release();
		}
	}
}
