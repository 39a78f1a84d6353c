/*
 * Lifts Samuel while he stands over a fountain that has been switched on. Switching on shows the
 * fountain and starts a looping sound that follows the object. Each physics step the trigger box
 * is rebuilt from the current position. If Samuel is inside, he gets a constant acceleration or,
 * with fakePhysics, a scripted flight to a target point. OnEnable and OnDisable set the sound's
 * "End" parameter.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class SwitchableFountain : Switchable
{
	[EventRef] public string soundClip = "event:/Inked/Act 3/Misc/Fountain";
	public Vector3 triggerPosition, triggerDimensions;
	public GameObject fountain;
	public bool isOn;
	public Vector3 fountainForce;
	public bool fakePhysics;
	public Vector3 fakePhysicsTargetPosition;
	Bounds triggerBounds;
	bool isSwitched;
	FMOD.Studio.EventInstance soundEvent;
	bool isFlying;

	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		fountain.SetActive(false);
		if (isOn)
			OnSwitch(null);
	}

	void OnEnable()
	{
		if (soundEvent != null)
			soundEvent.setParameterValue("End", 1);
	}

    void OnDisable()
    {
		isFlying = false;
		if (soundEvent != null)
			soundEvent.setParameterValue("End", 5);
    }

    void FixedUpdate()
	{
		// Rebuilt every step so the box follows a moving fountain.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		if (isSwitched && triggerBounds.Contains(Samuel.samuelTran.position))
		{
			if (fakePhysics)
			{
				// isFlying stops a second flight from starting while one runs.
				if (!isFlying)
				{
					isFlying = true;
					StartCoroutine(SamFly());
				}
			}
			else
				Samuel.samuelRigid.AddForce(fountainForce, ForceMode.Acceleration);
		}
	}

	public override void OnSwitch(Switch newSwitch)
	{
		isSwitched = true;
		fountain.SetActive(true);

		soundEvent = RuntimeManager.CreateInstance(soundClip);
		RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		soundEvent.start();
	}

	void OnDestroy()
	{
		if (soundEvent != null)
		{
			soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent.release();
		}
	}

	IEnumerator SamFly()
	{
		float smoothParam = 0;
		Vector3 startPos = Samuel.samuelTran.position;
		// For one second Samuel follows a curve to the target. His velocity is zeroed each frame
		// so physics does not pull against the motion.
		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);
			Samuel.samuelTran.position = Vector3.Lerp(startPos, transform.position + fakePhysicsTargetPosition, smoothParam);
			Samuel.samuelRigid.velocity = Vector3.zero;
			yield return null;
		}

		// For another half second his horizontal velocity is cleared, so he drops straight down
		// under gravity.
		for (float i = 0; i < 0.5f; i += Time.deltaTime)
		{
			Vector3 newVelocity = Samuel.samuelRigid.velocity;
			newVelocity.x = 0;
			newVelocity.z = 0;
			Samuel.samuelRigid.velocity = newVelocity;
			yield return null;
		}

		isFlying = false;
	}
}
