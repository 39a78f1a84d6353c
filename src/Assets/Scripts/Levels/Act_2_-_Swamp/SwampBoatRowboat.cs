/*
 * Player-rowed boat: input gives the same thrust and yaw as the motorboat, without the upright
 * clamp or the engine loop. While there is input, the two paddles swing in mirrored directions
 * through a 0–110 degree stroke. A rowing sound plays once per stroke, and Samuel's animator
 * override receives a movement bonus.
 */
using UnityEngine;

public class SwampBoatRowboat : SwampBoatBase
{
	public Transform paddleL;
	public Transform paddleR;
	/// <summary>
	/// Stroke angle in degrees; paddleDir flips it between rising past 110 and falling below 0.
	/// </summary>
	private float paddleOffset;
	private float paddleDir = 1.0f;
	private bool rowSoundPlayed;

	[FMODUnity.EventRef]
	public string soundClipRowing = "event:/Inked/Act 2/Swamp/Boat/Boat rowing";

	private void FixedUpdate()
	{
		if (!isIn || isEnteringBoat || !Samuel.isAlive)
		{
			return;
		}

		Vector2 inputRaw = InkedInput.GetMoveDirectionRaw();

		float x = inputRaw.x;
		float y = inputRaw.y;

		if (y > 0.1f || y < -0.1f)
		{
			myRigidbody.AddForce(boatSpeed * Mathf.Sign(y) * -transform.forward * Time.deltaTime, ForceMode.Impulse);
		}

		transform.Rotate(0.0f, 60.0f * x * Time.deltaTime, 0.0f);

		float paddleAngleSpeed = 100.0f;

		float charMoveBonus = 0.0f;

		// This 0.2 threshold on the whole input vector is separate from the 0.1 dead zone on
		// thrust, so small inputs can steer or push without rowing.
		if (inputRaw.magnitude > 0.2f)
		{
			paddleL.Rotate(0.0f, -paddleDir * paddleAngleSpeed * Time.deltaTime, 0.0f, Space.Self);
			paddleR.Rotate(0.0f, paddleDir * paddleAngleSpeed * Time.deltaTime, 0.0f, Space.Self);

			paddleOffset += paddleDir * paddleAngleSpeed * Time.deltaTime;

			// At 100 degrees per second, the forward sweep from 0 to 110 takes about 1.1 s and the
			// return takes the same, so one rowing sound plays roughly every 2.2 s of input. The
			// flag resets only at the bottom of the stroke.
			if (paddleOffset > 10.0f && !rowSoundPlayed)
			{
				rowSoundPlayed = true;

				FMODUnity.RuntimeManager.PlayOneShot(soundClipRowing, transform.position);
			}

			if (paddleOffset > 110.0f)
			{
				paddleDir = -1.0f;
			}
			else if (paddleOffset < 0.0f)
			{
				paddleDir = 1.0f;
				rowSoundPlayed = false;
			}

			charMoveBonus += 0.33f;
		}

		// Called every step while aboard: the bonus is 0.33 while rowing and 0 otherwise.
		Samuel.samuelController.UpdateAnimatorOverrideImmediate(0.5f, charMoveBonus);
	}

	public override bool CanExitBoat()
	{
		return true;
	}

	/// <summary>
	/// Resets like the motorboat's version, but there is no cage death and no engine event to
	/// pause.
	/// </summary>
	public override void LoadSwampBoat(Vector3 pos, Quaternion rot, int boatRotationDirection)
	{
		isIn = false;
		SwampBoatBase.currentSwampBoat = null;
		transform.position = pos;
		transform.rotation = rot;
		soundEventSailing.setPaused(true);
		Samuel.ToggleSwampBoat(false);
		Samuel.ToggleProjector(true);
	}
}
