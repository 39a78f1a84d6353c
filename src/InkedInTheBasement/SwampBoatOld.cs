/*
 * Lets Samuel board a boat floating in water, then moves it by paddling with move input or by
 * blower pushes that turn it toward the blower's direction and slide it a fixed distance. Boarding
 * and leaving run as coroutines that lock Samuel's control, animate him to or from playerSpotTran
 * and swap his capsule shape, while isEnteringBoat freezes Update. While he is aboard he is
 * snapped to the spot every frame. Leaving is offered only while a SwampBoatExit keeps calling
 * AtExit, and movement spawns expanding, fading wave copies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;

public class SwampBoatOld : Switchable, IBlowable {

	// Class that detect when object is in the water and shows the interaction indicator for boat entering
	// Handles boat movement in water, waves, boat entering and exiting

	public GameObject wave;
	public int boatRotation = 2; // 1 - 90, 2 - 180, 3 - 270, 4 - 0
	/// <summary>
	/// Units travelled along a world axis by one blow, spread over about 8 seconds.
	/// </summary>
	public int distancePerBlow = 10;
	public Transform playerSpotTran;
	public bool isInWater = false;
	public GameObject pickablePaddles;
	public Transform paddleL;
	public Transform paddleR;
	public float paddlesSpeed = 1.5f;
	public bool isMotorboat = false;

	private bool isIn = false;
	private bool isMoving = false;
	/// <summary>
	/// Set by OnTriggerEnter and cleared when a blow starts; a hit ends the blow's slide early.
	/// </summary>
	private bool isCollision = false;
	private float nextWave = 0f;
	/// <summary>
	/// Written through AtExit; Update offers leaving only within 0.1 s of the last call, so the
	/// exit must report every frame.
	/// </summary>
	private float lastExitTime = 0f;
	private SwampBoatExit lastExit;
	private GameObject interactIconGO;
	private InteractIcon interactIcon;
	public bool havePaddles = false;
	private float paddleDirL = 1f;
	private float paddleDirR = -1f;
	private float paddleOffsetL = 0f;
	private float paddleOffsetR = 0f;
	/// <summary>
	/// Samuel's own capsule, captured so ExitBoat can undo the shrink made in EnterBoat.
	/// </summary>
	private Vector3 startCapsuleCenter;
	private float startCapsuleHeight;
	[FMODUnity.EventRef]
	public string soundClipSailing = "event:/Inked/Act 2/Swamp/Boat/Boat coasting";
	[FMODUnity.EventRef]
	public string soundClipRowing = "event:/Inked/Act 2/Swamp/Boat/Boat rowing";
	[FMODUnity.EventRef]
	public string soundClipHit = "event:/Inked/Act 2/Swamp/Boat/Boat hit";
	private FMOD.Studio.EventInstance soundEvent;
	private bool isSailingSoundPlaying = false;

	public static SwampBoatOld currentBoat;

	/// <summary>
	/// True from the accepted press through EnterBoat or ExitBoat, so no second transition can
	/// start meanwhile.
	/// </summary>
	private bool isEnteringBoat = false;

	void Start() {
		startCapsuleCenter = Samuel.samuel.GetComponent<CapsuleCollider>().center;
		startCapsuleHeight = Samuel.samuel.GetComponent<CapsuleCollider>().height;

		interactIconGO = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0, 1f, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
		interactIcon = interactIconGO.GetComponent<InteractIcon>();
		interactIcon.parentTran = transform;
		interactIcon.EnableIcon(false);

		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClipSailing);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		// Created stopped; it is started by paddling, blowing, or boarding a motorboat.
		soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
	}

	void Update() {
		if (isEnteringBoat) return;

		if (isInWater) {
			if (!isIn) {
				// Out of boat, in water - activate icon when samuel can get in
				if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < 3f) {
					interactIcon.EnableIcon(true);
					if (InkedInput.InteractButtonDown()) {
						// Marks the press as handled this frame in the shared input state.
						InkedInput.interactedThisFrame = true;
						isEnteringBoat = true;
						isIn = true;
						currentBoat = this;
						// Kinematic so physics does not push him while coroutines and the
						// per-frame snap place him.
						Samuel.samuelRigid.isKinematic = true;
						Samuel.samuelController.CanControl(false);
						if (havePaddles || isMotorboat) Samuel.samuelController.CanDraw(false);

						// Carrying the matching paddle pickup consumes it and equips the boat for
						// good, saved through RememberSwampBoat.
						if (!havePaddles && Pickable.anyObjectPicked && pickablePaddles != null && Pickable.picked.Equals(pickablePaddles)) {
							Destroy(Pickable.picked);
							paddleL.gameObject.SetActive(true);
							paddleR.gameObject.SetActive(true);
							havePaddles = true;
							GetComponent<RememberSwampBoat>().Save();
						}

						StartCoroutine(EnterBoat());
						interactIcon.EnableIcon(false);
						return;
					}

				} else {
					interactIcon.EnableIcon(false);
				}
			} else {
				// Inside boat - activate icon when leaving the boat
				if (Time.time - lastExitTime < 0.1f && !isMoving) {
					interactIcon.EnableIcon(true);
					if (InkedInput.InteractButtonDown()) {
						isIn = false;
						isEnteringBoat = true;
						currentBoat = null;

						soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

						// The boat moves to the exit's docking pose, keeping its water height,
						// before Samuel walks off.
						Vector3 targetPos = lastExit.boatTransform.position;
						targetPos.y = transform.position.y;
						transform.position = targetPos;
						transform.rotation = lastExit.boatTransform.rotation;

						Samuel.samuelTran.position = playerSpotTran.position;
						Samuel.samuelTran.rotation = playerSpotTran.rotation;

						StartCoroutine(ExitBoat());
					}
				} else {
					interactIcon.EnableIcon(false);
				}
			}
		} else {
			interactIcon.EnableIcon(false);
		}

		// Returns at once unless Samuel is aboard with paddles and no blow is moving the boat.
		BoatMovement();

		// Make sure Samuel stays in boat spot (otherwise moving boat will push Samuel aside)
		if (isIn) {
			Samuel.samuelTran.position = playerSpotTran.position;
			Samuel.samuelTran.rotation = playerSpotTran.rotation;
		}
    }

	// Make boat drop in water at loading
	public override void OnSwitch(Switch newSwitch) {
		StartCoroutine(Fall());
	}

	// Remember collisions for boat blowing
	void OnTriggerEnter(Collider collision) {
		if (collision.isTrigger) return;
		// Only untagged solids count as obstacles, excluding the boat's own BoatColliders children
		// and the footstep placeholder.
		if (collision.gameObject.tag == "Untagged" && (collision.transform.parent == null || collision.transform.parent.name != "BoatColliders") && collision.gameObject.name != "footstepPlaceholder") {
			isCollision = true;
			FMODUnity.RuntimeManager.PlayOneShot(soundClipHit, transform.position);
		}
	}

	public void AtExit (float newLastExitTime, SwampBoatExit newLastExit) {
		lastExit = newLastExit;
		lastExitTime = newLastExitTime;
	}

	public void OnBlow(Vector3 blowerPos, int blowerRot) {
        StartCoroutine(OnBlowIE(blowerPos, blowerRot));
    }

    IEnumerator OnBlowIE(Vector3 blowerPos, int blowerRot) {

		while (blowerRot < 0) blowerRot += 4;
		while (boatRotation < 0) boatRotation += 4;

		// Make boat rotate and blow it if Samuel is in boat
		if (isIn && !isMoving) {
			if (blowerRot % 4 != boatRotation % 4) {
                StartCoroutine(RotateBoat(blowerRot));
			}
            StartCoroutine(BlowBoat(blowerRot));
        }

        yield return null;
    }

	IEnumerator RotateBoat(int rot) {
		float duration = 1f;
		Vector3 direction;
		// Examples: blower 3 and boat 1 differ by 2, a 180° turn over 2 s; blower 3 and boat 0
		// turn -90° to -1, wrapped to 3 on the next blow; blower 2 and boat 1 turn +90°.
		if (Mathf.Abs(rot % 4 - boatRotation % 4) == 2) {
			direction = new Vector3(0f, 180f, 0f);
			boatRotation += 2;
			duration = 2f;
		} else if (rot % 4 == 3 && boatRotation % 4 == 0) {
			direction = new Vector3(0f, -90f, 0f);
			boatRotation -= 1;
		} else if (rot % 4 > boatRotation % 4) {
			direction = new Vector3(0f, 90f, 0f);
			boatRotation += 1;
		} else if (rot % 4 == 0 && boatRotation % 4 == 3) {
			direction = new Vector3(0f, 90f, 0f);
			boatRotation += 1;
		} else {
			direction = new Vector3(0f, -90f, 0f);
			boatRotation -= 1;
		}

        StartCoroutine(MakeWave());

        float i = 0f;
		while (i < duration) {
			// Turns by direction/duration per second for duration seconds, so the total is about
			// the full angle.
			transform.Rotate(direction * (1f / duration) * Time.deltaTime);
			i += Time.deltaTime;
			yield return null;
		}

        StartCoroutine(MakeWave());
	}

    IEnumerator BlowBoat(int rot) {
		soundEvent.start();
        isMoving = true;
        isCollision = false;
        Vector3 direction;

		// Maps blower rotation to a world push: 0 → -z, 1 → -x, 2 → +z, 3 → +x.
		if (rot % 4 == 1) {
			direction = new Vector3(-1f, 0f, 0f);
		} else if (rot % 4 == 2) {
			direction = new Vector3(0f, 0f, 1f);
		} else if (rot % 4 == 3) {
			direction = new Vector3(1f, 0f, 0f);
		} else {
			direction = new Vector3(0f, 0f, -1f);
		}

        StartCoroutine(MakeWave());
		FMODUnity.RuntimeManager.PlayOneShot(soundClipSailing, transform.position);

        Vector3 startPos = transform.position;
		float r = 0.05f; // wave delay
        float smoothParam = 0f;
		float i = 0f;
		// i grows by 1/8 per second, so an uninterrupted blow lasts 8 seconds, shaped by the
		// curve.
		while (i < 1f) {
            // A collision, or LoadTransform clearing isMoving, leaves the boat where it is.
            if (!isCollision && isMoving) {
                smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);
                transform.position = Vector3.Lerp(startPos, startPos + distancePerBlow * direction, smoothParam);
				if (i > r) {
					// Next wave after 0.025–0.0625 of i, which is every 0.2–0.5 seconds.
					r = i + Random.Range(0.2f, 0.5f) / 8f; // time between blow and wave
					StartCoroutine(MakeWave());
				}
				yield return null;
				i += (Time.deltaTime / 8f);
			} else {
				break;
			}
		}

		isMoving = false;
		soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
	}

	IEnumerator Fall() {
		Vector3 startPos = transform.position;
		float i = 0f;
		float offset = 0f;
		// The first second accelerates: offset grows about as i², reaching roughly 1 unit.
		while (i < 1f) {
			i += Time.deltaTime;
			offset += 2f * i * Time.deltaTime;
			transform.position = startPos + offset * Vector3.down;
			yield return null;
		}

		// Then 2 units per second until 2 units down; the line after snaps to exactly 2.
		while (offset < 2f) {
			offset += 2f * Time.deltaTime;
			transform.position = startPos + offset * Vector3.down;
			yield return null;
		}

		transform.position = startPos + 2f * Vector3.down;
		isInWater = true;

		for (int j = 0; j < 5; j++) {
			StartCoroutine(MakeWave());
			yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
		}
	}

	IEnumerator MakeWave() {
		// Copies the wave object at its own pose, grows it by 1 over one second, then by 2 more
		// over two seconds while alpha falls from 1 to 0, then destroys it.
		GameObject w = Instantiate(wave, wave.transform.position, wave.transform.rotation) as GameObject;
		Vector3 startScale = w.transform.localScale;
		float i = 0f;
		while (i < 1f) {
			i += Time.deltaTime;
			w.transform.localScale = startScale + Vector3.one * i;
			yield return null;
		}

		startScale = w.transform.localScale;
		i = 0f;
		var mr = w.GetComponent<MeshRenderer>();
		while (i < 2f) {
			i += Time.deltaTime;
			w.transform.localScale = startScale + Vector3.one * i;
			mr.material.color = new Color(mr.material.color.r, mr.material.color.g, mr.material.color.b, (2f - i) / 2f);
			yield return null;
		}

		Destroy(w);
	}

	void BoatMovement() {
		if (!havePaddles || isMoving || !isIn) return;

		var vector = InkedInput.GetMoveDirection();
		float inputH = vector.x;
		float inputV = vector.y;

		// 0.1 dead zone; the flag keeps start and stop from being called every frame.
		if (isSailingSoundPlaying && vector.magnitude < 0.1f) {
			soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			isSailingSoundPlaying = false;
		} else if (!isSailingSoundPlaying && vector.magnitude > 0.1f) {
			soundEvent.start();
			isSailingSoundPlaying = true;
		}

        float offsetF = paddlesSpeed * inputV;

		// Vertical input moves the boat along -forward at paddlesSpeed units per second;
		// horizontal input yaws it at up to 60° per second.
		transform.position += offsetF * -transform.forward * Time.deltaTime;
		transform.Rotate(0, 60f * inputH * Time.deltaTime, 0);

		float paddleSpeed = 180f;
		float armHeight = 0f;
		// The left paddle swings between 0 and 110° at 180° per second on forward, backward or
		// right-turn input; the right paddle mirrors this on left-turn input.
		if (inputV > 0.5f || inputV < -0.5f || inputH > 0.5f) {
			paddleL.Rotate(0, paddleDirL * paddleSpeed * Time.deltaTime, 0, Space.Self);
			paddleOffsetL += paddleDirL * paddleSpeed * Time.deltaTime;
			// The rowing one-shot plays once per left stroke, at its turnaround.
			if (paddleOffsetL > 110f) {
				paddleDirL = -1f;
				if (!isMotorboat) {
					FMODUnity.RuntimeManager.PlayOneShot(soundClipRowing, transform.position);
				}
			} else if (paddleOffsetL < 0f) {
				paddleDirL = 1f;
			}
			armHeight += 0.33f;
		}
		if (inputV > 0.5f || inputV < -0.5f || inputH < -0.5f) {
			paddleR.Rotate(0, paddleDirR * paddleSpeed * Time.deltaTime, 0, Space.Self);
			paddleOffsetR += paddleDirR * paddleSpeed * Time.deltaTime;
			if (paddleOffsetR < -110f) {
				paddleDirR = 1f;
			} else if (paddleOffsetR > 0) {
				paddleDirR = -1f;
			}
			// armHeight ends as 0, 0.33, 0.66 or 0.99, depending on which paddles move, and drives
			// the animator override.
			armHeight += 0.66f;
		}

		if (!isMotorboat) Samuel.samuelController.UpdateAnimatorOverrideImmediate(0.5f, armHeight);

		if (inputH != 0 || inputV != 0) {
			// While there is any input, a wave every 1 to 3 seconds.
			if (Time.time > nextWave) {
				nextWave = Time.time + Random.Range(1f, 3f);
				StartCoroutine(MakeWave());
			}
		}
	}

	IEnumerator EnterBoat() {
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.ForceGrounded(true);

		// Turn Samuel towards the boat
		float t = 0f;
		while (t < 0.3f) {
			Vector3 towardSnapOn = playerSpotTran.position - Samuel.samuelTran.position;
			Vector3 towardSnapOnLocal = Samuel.samuelTran.InverseTransformDirection(towardSnapOn);
			// Turn rate is proportional to the remaining angle in radians, times 720, for 0.3 s.
			var turnAmount = Mathf.Atan2(towardSnapOnLocal.x, towardSnapOnLocal.z);
			Samuel.samuelTran.Rotate(0.0f, (turnAmount * 720f) * Time.deltaTime, 0.0f);
			yield return null;
			t += Time.deltaTime;
		}

		Samuel.ToggleSwampBoat(true);

		// Animator value picks the pose: 0 without paddles, 0.5 rowing, 1 motorboat.
		if (!havePaddles) Samuel.samuelController.UpdateAnimatorOverrideImmediate(0f, 0f);
		else if (!isMotorboat) Samuel.samuelController.UpdateAnimatorOverrideImmediate(0.5f, 0f);
		else if (isMotorboat) Samuel.samuelController.UpdateAnimatorOverrideImmediate(1f, 0f);
		yield return new WaitForSeconds(0.2f);

		// Move Samuel to the boat spot
		Vector3 samStartPos = Samuel.samuelTran.position;
		Vector3 samTargetPos = playerSpotTran.position;
		t = 0f;
		while (t < 1f) {
			Samuel.samuelTran.position = Vector3.Lerp(samStartPos, samTargetPos, t);
			yield return null;
			t += Time.deltaTime;
		}

		if (isMotorboat) {
			soundEvent.start();
		}

		// Rotate Samuel to the boat
		t = 0f;
		while (t < 1f) {
			Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, playerSpotTran.rotation, 360f * Time.deltaTime);
			yield return null;
			t += Time.deltaTime;
		}

		Samuel.samuelController.ForceGrounded(false);
		// Raised, shortened capsule while aboard; control stays off until ExitBoat.
		Samuel.samuel.GetComponent<CapsuleCollider>().center = startCapsuleCenter + Vector3.up;
		Samuel.samuel.GetComponent<CapsuleCollider>().height = 0.6f;
		isEnteringBoat = false;
	}

	IEnumerator ExitBoat() {
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.ForceGrounded(true);

		// The target is the exit's respawnPosition, offset from the exit object.
		Vector3 samTargetPosition = lastExit.gameObject.transform.position + lastExit.respawnPosition;
		Samuel.ToggleSwampBoat(false);

		// Turn Samuel from the boat
		float t = 0f;
		while (t < 0.3f) {
			Vector3 towardSnapOn = samTargetPosition - Samuel.samuelTran.position;
			Vector3 towardSnapOnLocal = Samuel.samuelTran.InverseTransformDirection(towardSnapOn);
			var turnAmount = Mathf.Atan2(towardSnapOnLocal.x, towardSnapOnLocal.z);
			Samuel.samuelTran.Rotate(0.0f, (turnAmount * 720f) * Time.deltaTime, 0.0f);

			yield return null;
			t += Time.deltaTime;
		}

		yield return new WaitForSeconds(0.3f);

		// Move Samuel from the boat
		Vector3 samStartPos = Samuel.samuelTran.position;
		t = 0f;
		while (t < 1f) {
			Samuel.samuelTran.position = Vector3.Lerp(samStartPos, samTargetPosition, t);
			yield return null;
			t += Time.deltaTime;
		}

		Samuel.samuelController.ForceGrounded(false);
		// Physics, capsule, control and drawing come back only after the walk-off finishes.
		Samuel.samuelRigid.isKinematic = false;

		Samuel.samuel.GetComponent<CapsuleCollider>().center = startCapsuleCenter;
		Samuel.samuel.GetComponent<CapsuleCollider>().height = startCapsuleHeight;
		
		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.CanDraw(true);
		isEnteringBoat = false;
	}

	public void LoadPaddles() {
		paddleL.gameObject.SetActive(true);
		paddleR.gameObject.SetActive(true);
	}

	/// <summary>
	/// Places the boat for a load and clears aboard and moving state, which also ends any running
	/// blow slide.
	/// </summary>
	public void LoadTransform(Vector3 pos, Quaternion rot) {
		isIn = false;
		isMoving = false;
		currentBoat = null;
		transform.position = pos;
		transform.rotation = rot;
		soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		Samuel.ToggleSwampBoat(false);
	}

    void OnDestroy() {
        // The icon was instantiated on its own, so it is removed with the boat.
        Destroy(interactIconGO);
    }
}
