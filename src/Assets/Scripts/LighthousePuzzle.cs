/*
 * Runs a staged lighthouse puzzle from per-frame checks in Update. A burning coal chunk placed
 * near a target point lights three fires. A lever switch then raises the burn platform once the
 * water door is nearly open. Fifteen seconds later, with the big fire fully burning, a boat sails
 * in and carries Samuel away. The flags isCoalChunkDone, isLightHouseDone and isBoatDone advance
 * in that order, each stage testing the one before it, and ResetPuzzle lets outside code roll back
 * the lever stage.
 */
using UnityEngine;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;

public class LighthousePuzzle : Switchable {
	public CoalChunk coalChunk;
	public Vector3 coalChunkFinalPosition;
	public BurnableObject b1;
	public BurnableObject b2;
	public BurnableObject b3;
	public GameObject smokePS;
	public SnapOnDoor waterDoor;
	public SwitchableDoor burnPlatform;
	public SwitchableDoor burnPlatformDoor;
	public BurnableObject bigFire;
	public Transform boat;
	public float boatRadius;
	public ParticleSystem boatParticles;
	public ParticleSystem particleSys;
	public SwitchLever switchLever;
	/// <summary>
	/// FMOD event paths, played as one-shots at Samuel's position by the sound coroutines.
	/// </summary>
	[EventRef] public string soundClip1 = "event:/Inked/Act 2/Desert/Desert boat/Desert boat bell";
	[EventRef] public string soundClip2 = "event:/Inked/Act 2/Desert/Desert boat/Desert boat horn";

	private bool isCoalChunkDone;
	private bool isLightHouseDone;
	private bool isBoatDone;
	private Vector3 startPlatformPos;
	private float platformStartTime;

	void Start() {
		startPlatformPos = burnPlatform.transform.position;
		boatParticles.Stop();
		smokePS.SetActive(false);
	}

	void Update() {
		if (!isCoalChunkDone && coalChunk.IsBurning() &&
		    Vector3.Distance(coalChunk.transform.position, transform.position + coalChunkFinalPosition) < 2f) {
			isCoalChunkDone = true;
			b1.startedBurning = true;
			b2.startedBurning = true;
			b3.startedBurning = true;
			smokePS.SetActive (true);
		}

		if (!isLightHouseDone && isCoalChunkDone && waterDoor.GetProgress() > 0.95f) {
			// Until the lever is pulled, the platform creeps up at 0.1 units per second and snaps
			// back after rising 0.1, a one-second loop that repeats while the conditions hold.
			burnPlatform.transform.position += 0.1f * Vector3.up * Time.deltaTime;
			if (burnPlatform.transform.position.y > startPlatformPos.y + 0.1f) {
				burnPlatform.transform.position = startPlatformPos;
			}
		}

		// platformStartTime is set in OnSwitch, so the boat waits at least 15 s after the lever
		// stage.
		if (!isBoatDone && isLightHouseDone && bigFire.IsAllBurning() && Time.time - platformStartTime > 15f) {
			isBoatDone = true;
			StartCoroutine(BoatMovement());
			StartCoroutine(PlaySound());
		}

		// Turns off the emission that OnSwitch turned on, whenever more than 15 s have passed
		// since platformStartTime.
		if (Time.time - platformStartTime > 15f) {
			var em = particleSys.emission;
			em.enabled = false;
		}
	}

	public override void OnSwitch(Switch newSwitch) {
		if (isLightHouseDone) {
			return;
		}

		if (isCoalChunkDone && waterDoor.GetProgress() > 0.95f) {
			isLightHouseDone = true;
			burnPlatformDoor.OnSwitch (null);
			burnPlatform.OnSwitch (null);
			platformStartTime = Time.time;
			var em = particleSys.emission;
			em.enabled = true;
		} else {
			// When the conditions are not met, the lever is sent back so the player can try again.
			newSwitch.ResetSwitch();
		}
	}

	IEnumerator ToggleRestartCheckpoint() {
		InkedUI.SetCanRestartCheckpoint(false);
		yield return new WaitForSeconds(burnPlatform.openDuration);
		InkedUI.SetCanRestartCheckpoint(true);
	}

	IEnumerator BoatMovement() {
		Vector3 startPos = boat.position;
		Vector3 endPos = startPos + 45f * Vector3.right;
		// i grows by 0.08 per second, so this leg takes about 12.5 s to cover 45 units along the
		// curve.
		for (float i = 0f; i < 1f; i += 0.08f * Time.deltaTime) {
			boat.position = Vector3.Lerp(startPos, endPos, InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i));
			yield return null;
		}
		// The boat then waits for Samuel to come within boatRadius before the cutscene begins.
		while (Vector3.Distance (Samuel.samuelTran.position, boat.position) > boatRadius) {
			yield return null;
		}

		SteamStatsAndAchievements.UnlockAchievement (InkedAchievement.ACH_PROGRESSION_9);

		InkedUI.ToggleCutsceneFade(true);
		InkedUI.SetCanRestartCheckpoint(false);
		DrawnObjects.DeleteAllObjects ();
		Samuel.samuelController.CanControl (false);
		Samuel.samuelController.CanDraw (false);
		Samuel.samuelTran.position = boat.position;
		StartCoroutine (PlaySound2 ());
		StartCoroutine (TurnBoat ());
		startPos = boat.position;
		endPos = boat.position + 80f * Vector3.forward;
		// At 0.05 per second this 80-unit leg lasts about 20 s, while TurnBoat rotates the boat
		// -90 degrees over about 5 s.
		for (float i = 0f; i < 1f; i += 0.05f * Time.deltaTime) {
			boat.position = Vector3.Lerp(startPos, endPos, InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i));
			yield return null;
		}
	}

	IEnumerator TurnBoat() {
		Quaternion startRot = boat.rotation;
		Quaternion endRot = boat.rotation * Quaternion.Euler (0f, -90f, 0f);
		for (float i = 0f; i < 1f; i += 0.2f * Time.deltaTime) {
			boat.rotation = Quaternion.Lerp (startRot, endRot, InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i));
			yield return null;
		}
		yield return new WaitForSeconds (2f);
		boatParticles.Play ();
	}

	IEnumerator PlaySound () {
		yield return new WaitForSeconds (2f);
		RuntimeManager.PlayOneShot (soundClip2, Samuel.samuelTran.position);
	}

	IEnumerator PlaySound2 () {
		yield return new WaitForSeconds (1f);
		RuntimeManager.PlayOneShot (soundClip2, Samuel.samuelTran.position);
		yield return new WaitForSeconds (4f);
		RuntimeManager.PlayOneShot (soundClip1, Samuel.samuelTran.position);
	}

	public bool IsDone() {
		return isLightHouseDone;
	}

	public void ResetPuzzle(bool newIsDone) {
		// Only a reset to not-done has any effect; passing true leaves everything as it is.
		if (!newIsDone) {
			isLightHouseDone = newIsDone;
			burnPlatform.ResetDoor(true);
			burnPlatformDoor.ResetDoor(true);
			switchLever.ResetSwitch();
			var em = particleSys.emission;
			em.enabled = false;
		}
	}
}
