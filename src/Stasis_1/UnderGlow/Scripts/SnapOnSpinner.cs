/*
 * Lets the character wind a rotor through 0..maxTurnAngle degrees. SnapOn picks the nearest handle
 * transform. Update walks her to it, faces her, and turns input into a direction with
 * SpinnerMoveDirection; winding turns the rotor and gears, vibrates the pad and raises the sound's
 * Speed parameter. After release, if returnBack is set, the rotor unwinds once returnBackDelay has
 * passed, unless a Blue-tagged collision or SetIsBlocked holds it. turnAngle is shared with
 * GetAngle, GetProgress, SimulateSpin and ResetSpinner.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnSpinner : SnapOnBase {

	public Transform[] snappedOnTargetTransforms;

	private Transform snappedOnTargetTransform;
	
	private Vector3 camForward;
	private Vector3 camRight;

	public bool invertMoveDirection;

	public bool returnBack;
	public float returnBackTurnSpeed = 40f;
	public float returnBackDelay;

	public float maxTurnAngle = 270f;

	private float turnAngle;

	public Transform spinnerRotor;

	private float lastSnapOffTime;
	private bool isBlocked;
	private bool isFollowerBlocked;
	private GameObject lastBlock;

	public float minY = -0.3f;
	public float maxY = 0.5f;

	public Transform overrideUseHandParent;

	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 1/Turnstill/Winding";
	private FMOD.Studio.EventInstance soundEvent;
	private FMOD.Studio.ParameterInstance soundParam;

	public Transform[] gearTransforms;
	public Vector3[] gearRotationDirections;

	/// <summary>
	/// The sound instance is started once here and keeps playing; the rest of the class only
	/// changes its Speed parameter between 0 and 15.
	/// </summary>
	public override void Start() {
		base.Start();
		
		// Set camera directions
		camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
		camRight = CameraFollow.mainCamera.transform.right;

		// Set override useHand
		if (overrideUseHandParent != null) {
			OverrideUseHandParent(overrideUseHandParent);
		}

		// set sound effect
		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		soundEvent.getParameter("Speed", out soundParam);
		soundParam.setValue(0f);
		soundEvent.start();
	}

	public override void Update() {

		base.Update();

		if (isSnappedOn) {
			
			Vector2 moveDirection = InkedInput.GetMoveDirection();
			float inputX = moveDirection.x;
			float inputY = moveDirection.y;

			Vector3 move = inputY * camForward + inputX * camRight;

			Vector3 targetSamPosition = snappedOnTargetTransform.position;

			// camera adjust
			targetSamPosition.y = Samuel.samuelTran.position.y;

			Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetSamPosition, Time.deltaTime * 5);

			// The handle's forward decides her facing and is the reference for the animation value
			// below.
			Vector3 forward = snappedOnTargetTransform.forward;

			// Set rotation to Sam rotation (x, y=0, z)
			Vector3 localCross = Samuel.samuelTran.InverseTransformDirection(forward);
			float rotateAngle = Mathf.Atan2(localCross.x, localCross.z);
			Samuel.samuelTran.Rotate(0f, rotateAngle * 360f * Time.deltaTime, 0f);

			// Update animation values
			float forwardValue = 1 - Vector3.Angle(move, forward) / 90f;

			// adjust rounding thing
			if (forwardValue > 0.1f) {
				forwardValue = 1f;
			}
			if (forwardValue < -0.1f) {
				forwardValue = -1f;
			}

			// Smoothly set Animator values
			Samuel.samuelController.UpdateAnimatorOverride(forwardValue, 0f);

			const float newMoveForce = 20f;

			// The sign convention throughout is that a growing turnAngle turns the rotor by a
			// negative angle about world up, and a shrinking one by a positive angle.
			if (SpinnerMoveDirection(move) == 1f) {
				
				// Winding stops at maxTurnAngle and unwinding stops at 0. The last step can
				// overshoot either limit by one frame's amount.
				if (turnAngle < maxTurnAngle) {
					turnAngle += newMoveForce * Time.deltaTime;
					spinnerRotor.Rotate(-newMoveForce * Time.deltaTime * Vector3.up, Space.World);

					InkedInput.VibrateJoystick(this, 0.1f, 0f);

					soundParam.setValue(15f);

					for (int i=0; i<gearTransforms.Length; i++) {
						gearTransforms[i].Rotate(gearRotationDirections[i] * Time.deltaTime, Space.World);
					}
						
				} else {
					InkedInput.VibrateJoystick(this, 0, 0f);

					soundParam.setValue(0f);
				}

			} else if (SpinnerMoveDirection(move) == -1) {
				
				if (turnAngle > 0) {
					turnAngle -= newMoveForce * Time.deltaTime;
					spinnerRotor.Rotate(newMoveForce * Time.deltaTime * Vector3.up, Space.World);

					InkedInput.VibrateJoystick(this, 0.1f, 0f);

					soundParam.setValue(15f);

					for (int i=0; i<gearTransforms.Length; i++) {
						gearTransforms[i].Rotate(-gearRotationDirections[i] * Time.deltaTime, Space.World);
					}
				} else {
					InkedInput.VibrateJoystick(this, 0, 0f);

					soundParam.setValue(0f);
				}
			} else {
				
				InkedInput.VibrateJoystick(this, 0, 0f);

				soundParam.setValue(0f);
			}

			// Heights are measured from the parent, so the spinner needs one; with the defaults
			// she must be between 0.5 below and 0.3 above the parent's height, or the snap is
			// cancelled.
			if ((transform.parent.position.y - Samuel.samuelTran.position.y < minY)) {
				CancelSnapOn();
			}
			if ((transform.parent.position.y - Samuel.samuelTran.position.y > maxY)) {
				CancelSnapOn();
			}

		} else if (returnBack && !isBlocked && !isFollowerBlocked && turnAngle > 0f && Time.time - lastSnapOffTime > returnBackDelay) {
			
			// slowly return back
			turnAngle -= returnBackTurnSpeed * Time.deltaTime;
			// Unwinds by returnBackTurnSpeed degrees per second until turnAngle is no longer above
			// zero.
			spinnerRotor.Rotate(returnBackTurnSpeed * Time.deltaTime * Vector3.up, Space.World);

			for (int i=0; i<gearTransforms.Length; i++) {
				gearTransforms[i].Rotate(-gearRotationDirections[i] * Time.deltaTime, Space.World);
			}

		}

		// Within this class, isBlocked is cleared only here, once the blocking object has been
		// destroyed.
		if (isBlocked) {
			// check if blocker is still valid object, might have been destroyed
			if (lastBlock == null) {
				isBlocked = false;
			}
		}

	}

	public override bool CheckSnapOn() {

		if ((transform.parent.position.y - Samuel.samuelTran.position.y < minY)) {
			return false;
		}
		if ((transform.parent.position.y - Samuel.samuelTran.position.y > maxY)) {
			return false;
		}

		return (Samuel.isAlive && canSnapOn && Vector3.Distance(Samuel.samuelTran.position, transform.position) < snapDistance);
	}

	void OnCollisionStay(Collision collision) {
		
		if (!isBlocked) {

			// Any collider whose tag starts with Blue blocks the return, and only the first such
			// object is remembered.
			if (collision.gameObject.tag.Substring(0, 4).Equals("Blue")) {
				isBlocked = true;
				lastBlock = collision.gameObject;
			}
		}
	}

	public override void SnapOn() {

		base.SnapOn();

		// Starts from the first handle and switches only to a strictly closer one, so ties keep
		// the earlier entry.
		snappedOnTargetTransform = snappedOnTargetTransforms[0];
		foreach (Transform snappedOnTargetTransformCheck in snappedOnTargetTransforms) {
			if (Vector3.Distance(Samuel.samuelTran.position, snappedOnTargetTransformCheck.position) < Vector3.Distance(Samuel.samuelTran.position, snappedOnTargetTransform.position)) {
				snappedOnTargetTransform = snappedOnTargetTransformCheck;
			}
		}

	}

	public override void CancelSnapOn() {

		base.CancelSnapOn();

		lastSnapOffTime = Time.time;

		InkedInput.VibrateJoystick(this, 0, 0f);

		soundParam.setValue(0f);
	}

	// return -1, 0 or 1 if spinner is going forwards, neutral or backwards
	public float SpinnerMoveDirection(Vector3 move) {

		// neutral on no movement
		if (move == Vector3.zero) {
			return 0f;
		}

		// set move direction on same plane as spinner
		Vector3 spinnerWorldDirection = Samuel.samuelTran.position - transform.position;
		spinnerWorldDirection.y = 0f;

		Vector3 projectedMove = move;

		// Check for either clockwise or anti-clockwise movement
		Vector3 clockwiseCheck = Quaternion.Euler(0, -5, 0) * spinnerWorldDirection;
		Vector3 antiClockwiseCheck = Quaternion.Euler(0, 5, 0) * spinnerWorldDirection;

		if (Vector3.Angle(clockwiseCheck, projectedMove) < Vector3.Angle(spinnerWorldDirection, projectedMove)) {
			return 1;
		} else if (Vector3.Angle(antiClockwiseCheck, projectedMove) < Vector3.Angle(spinnerWorldDirection, projectedMove)) {
			return -1;
		}

		return 0;
	}

	public float GetAngle() {
		return turnAngle;
	}

	public float GetProgress() {
		// Fraction of the full wind: 135 of 270 degrees gives 0.5.
		return turnAngle / maxTurnAngle;
	}

	/// <summary>
	/// Positive speeds wind like forward input and negative speeds unwind, within the same limits,
	/// but without vibration or sound changes.
	/// </summary>
	public void SimulateSpin(float turnSpeed) {
		if ((turnSpeed < 0 && turnAngle > 0) || (turnSpeed > 0 && turnAngle < maxTurnAngle)) {
			turnAngle += turnSpeed * Time.deltaTime;
			spinnerRotor.Rotate(-turnSpeed * Time.deltaTime * Vector3.up, Space.World);

			for (int i=0; i<gearTransforms.Length; i++) {
				gearTransforms[i].Rotate((Mathf.Sign(turnSpeed) * gearRotationDirections[i]) * Time.deltaTime, Space.World);
			}
		}

	}

	public void SetIsBlocked(bool newIsBlocked) {
		// Kept apart from the collision block; either one alone stops the return-back.
		isFollowerBlocked = newIsBlocked;
	}

	public void ResetSpinner(float newTurnAngle) {

		// Rotating by the difference matches the sign convention: going from 90 to 0 turns the
		// rotor +90° about world up.
		spinnerRotor.Rotate((turnAngle - newTurnAngle) * Vector3.up, Space.World);
		turnAngle = newTurnAngle;

	}

}
