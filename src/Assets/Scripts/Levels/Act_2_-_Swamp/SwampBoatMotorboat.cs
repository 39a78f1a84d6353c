/*
 * Player-driven motorboat: each physics step reads move input to push along the boat's axis and
 * yaw it, while keeping it upright. An engine loop plays only while Samuel is aboard. Cage
 * colliders follow whether any croc cage is hooked. LoadSwampBoat puts the boat back at a saved
 * pose and returns Samuel to foot.
 */
using UnityEngine;

public class SwampBoatMotorboat : SwampBoatBase
{
	private FMOD.Studio.EventInstance soundEvent;
	/// <summary>
	/// Mirrors the engine's paused state so setPaused is called only when isIn changes.
	/// </summary>
	private bool isPlaying;

	[FMODUnity.EventRef]
	public string soundClipEngine = "event:/Inked/Act 2/Swamp/Boat/Motorboat engine";

	private void Start()
	{
		base.Start();

		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClipEngine);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		soundEvent.start();
		// The engine is started and paused at once, so boarding resumes the loop rather than
		// restarting it.
		soundEvent.setPaused(true);
	}

	private void FixedUpdate()
	{
		if (!isPlaying && isIn)
		{
			isPlaying = true;
			soundEvent.setPaused(false);
		}
		else if (isPlaying && !isIn)
		{
			isPlaying = false;
			soundEvent.setPaused(true);
		}

		// Runs before the early return, so cage colliders update even while nobody is aboard.
		transform.Find("CageColliders").gameObject.SetActive(CrocCage.IsAnyHooked());

		if (!isIn || isEnteringBoat || !Samuel.isAlive)
		{
			return;
		}

		Vector2 inputRaw = InkedInput.GetMoveDirectionRaw();

		float x = inputRaw.x;
		float y = inputRaw.y;

		// A dead zone of 0.1; only the sign is used, so any tilt beyond it gives full thrust, and
		// positive input pushes along -forward.
		if (y > 0.1f || y < -0.1f)
		{
			myRigidbody.AddForce(boatSpeed * Mathf.Sign(y) * -transform.forward * Time.deltaTime, ForceMode.Impulse);
		}

		transform.Rotate(0.0f, 60.0f * x * Time.deltaTime, 0.0f);
		// Drops any pitch or roll from physics and keeps only yaw.
		transform.rotation = Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f);
	}

	public override bool CanExitBoat()
	{
		return true;
	}

	public override void LoadSwampBoat(Vector3 pos, Quaternion rot, int boatRotationDirection)
	{
		// A hooked cage's death handling runs before the boat is moved and Samuel leaves it.
		if (CrocCage.currentCage != null)
		{
			CrocCage.currentCage.SamuelDie();
		}

		isIn = false;
		SwampBoatBase.currentSwampBoat = null;
		transform.position = pos;
		transform.rotation = rot;
		soundEventSailing.setPaused(true);
		soundEvent.setPaused(true);
		Samuel.ToggleSwampBoat(false);
		Samuel.ToggleProjector(true);
	}
}
