/*
 * Plays the FMOD event in soundClip in several ways from Start. It creates an instance attached to
 * this transform and Rigidbody, sets a parameter to 0 through a ParameterInstance before starting,
 * then to 1 by name after triggering a cue, and also fires a positional and an attached one-shot.
 * OnDestroy stops the instance at once and releases it.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class FmodSoundTemplate : MonoBehaviour
{
	FMOD.Studio.EventInstance soundEvent;
	FMOD.Studio.ParameterInstance soundParam;

	[FMODUnity.EventRefAttribute]
	public string soundClip = "event:/Inked/Act 3/Desert/Bridge/Moving";

	void Start()
	{
		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());

		soundEvent.getParameter("parameterName", out soundParam);
		soundParam.setValue(0.0f);

		soundEvent.start();
		soundEvent.triggerCue();

		soundEvent.setParameterValue("parameterName", 1.0f);

		RuntimeManager.PlayOneShot(soundClip, transform.position);

		RuntimeManager.PlayOneShotAttached(soundClip, gameObject);
	}

	void OnDestroy()
	{
		if (soundEvent != null)
		{
			soundEvent.stop(STOP_MODE.IMMEDIATE);
			soundEvent.release();
		}
	}
}
