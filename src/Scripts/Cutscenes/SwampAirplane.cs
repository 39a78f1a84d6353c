/*
 * Plays the airplane take-off sequence once Samuel enters a box-shaped trigger. CheckTrigger polls
 * the bounds, locks the player and runs a timed script of sounds, turbine spin-up, turns, camera
 * changes and finally a level load. Once CheckTrigger sets isIn, Update flies the plane forward
 * and pins Samuel to a seat transform every frame. TurbineRotation runs alongside and never ends
 * by itself. OnDestroy stops the looping engine sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD;
using FMODUnity;
using FMOD.Studio;

public class SwampAirplane : MonoBehaviour
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public Transform samTargetTransform;
	public Transform cameraTargetTransform;
	public ParticleSystem airplaneParticle;
	public LoadLevelInBackground loadLevelTrigger;
	public Transform turbine1;
	public Transform turbine2;

	/// <summary>
	/// Computed once in Start from this object's position at load time, so it does not follow the
	/// plane when it moves.
	/// </summary>
	private Bounds triggerBounds;
	private bool isIn;
	/// <summary>
	/// Forward speed in units per second. It grows by 1 each second and stops rising once it
	/// reaches 10 or more, so it tops out at about 10 after roughly 10 seconds of flight.
	/// </summary>
	private float speed;

	private EventInstance soundEvent;
	private ParameterInstance soundParam;

	[EventRef]
	public string soundClip = "event:/Inked/Act 2/Swamp/Airplane/Plane engine idle and steady RPM (2)";

	[EventRef]
	public string soundClipEngineFail = "event:/Inked/Act 2/Swamp/Airplane/Plane engine turning over";

	void Start()
	{
		airplaneParticle.Stop();

		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		StartCoroutine(CheckTrigger());
	}

	void Update()
	{
		if (isIn)
		{
			if (speed < 10f)
				speed += Time.deltaTime;

			// Moves the plane along its own up axis, so the turns made in CheckTrigger change the
			// direction of travel.
			transform.position += speed * transform.up * Time.deltaTime;

			// Snaps Samuel to the seat and clears his velocity every frame so physics cannot pull
			// him off the moving plane.
			Samuel.samuelTran.position = samTargetTransform.position;
			Samuel.samuelTran.rotation = samTargetTransform.rotation;
			Samuel.samuelRigid.velocity = Vector3.zero;
		}
	}

	IEnumerator CheckTrigger()
	{
		while (!triggerBounds.Contains(Samuel.samuelTran.position))
		{
			yield return null;
		}

		SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_PROGRESSION_7);

		InkedUI.SetCanRestartCheckpoint(false);

		// Samuel is made kinematic before being placed, so his rigidbody does not fight the
		// per-frame repositioning.
		Samuel.samuelRigid.isKinematic = true;

		Samuel.samuelController.CanControl(false);

		Samuel.ToggleSwampBoat(true);

		Samuel.samuelTran.position = samTargetTransform.position;
		Samuel.samuelTran.rotation = samTargetTransform.rotation;

		InkedUI.ToggleCutsceneFade(true);
		DrawnObjects.DeleteAllObjects();
		Samuel.samuelController.CanDraw(false);

		CameraFollow.cameraFollow.followSpeedParam = 3f;

		yield return new WaitForSeconds(1f);

		RuntimeManager.PlayOneShot(soundClipEngineFail, transform.position);

		StartCoroutine(TurbineRotation());

		yield return new WaitForSeconds(3f);

		soundEvent = RuntimeManager.CreateInstance(soundClip);
		RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
		// The "Flying" parameter is looked up once here and later set to 1 to change the engine
		// sound for flight.
		soundEvent.getParameter("Flying", out soundParam);
		soundEvent.start();
		
		yield return new WaitForSeconds(1f);

		isIn = true;

		yield return new WaitForSeconds(3f);

		soundParam.setValue(1f);

		yield return new WaitForSeconds(2f);

		// The three loops first roll the plane by about -10 degrees over 1 second, then yaw it at
		// 30 degrees per second for 3 seconds (about 90 degrees), then pitch it by about 10
		// degrees over 1 second.
		for (float i = 0f; i < 1f; i += Time.deltaTime)
		{
			transform.Rotate(0f, 0f, (-10f) * Time.deltaTime);
			yield return null;
		}

		for (float i = 0f; i < 3f; i += Time.deltaTime)
		{
			transform.Rotate(0f, 30f * Time.deltaTime, 0f);
			yield return null;
		}

		yield return new WaitForSeconds(1f);

		for (float i = 0f; i < 1f; i += Time.deltaTime)
		{
			transform.Rotate(10f * Time.deltaTime, 0f, 0f);
			yield return null;
		}

		airplaneParticle.Play();

		yield return new WaitForSeconds(5f);

		CameraFollow.cameraFollow.SetTarget(cameraTargetTransform);
		CameraFollow.cameraFollow.SetCameraSize(12f);

		yield return new WaitForSeconds(9f);

		CreatorArms.Stab();

		yield return new WaitForSeconds(0.6f);

		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
		GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
		// Sends a creation projectile from the pen's current position toward Samuel. The level
		// load fires 0.3 seconds after this.
		projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, Samuel.samuelTran.position, 0f, false, 3);

		yield return new WaitForSeconds(0.3f);

		InkedUI.SetCanRestartCheckpoint(true);
		loadLevelTrigger.ActivateTrigger();
	}

	/// <summary>
	/// Drives both turbines with the same profile. Speed ramps linearly from 0 to 1080 degrees per
	/// second (3 × 360) over 1 second, then back down to 0 over the next second. After a 2-second
	/// pause it ramps up again and then spins at 1080 degrees per second until the object is
	/// destroyed or its coroutines stop.
	/// </summary>
	IEnumerator TurbineRotation()
	{
		for (float i = 0f; i < 1f; i += Time.deltaTime)
		{
			turbine1.Rotate(i * 3f * 360f * Vector3.forward * Time.deltaTime, Space.Self);
			turbine2.Rotate(i * 3f * 360f * Vector3.forward * Time.deltaTime, Space.Self);
			yield return null;
		}

		for (float i = 0f; i < 1f; i += Time.deltaTime)
		{
			turbine1.Rotate((1f - i) * 3f * 360f * Vector3.forward * Time.deltaTime, Space.Self);
			turbine2.Rotate((1f - i) * 3f * 360f * Vector3.forward * Time.deltaTime, Space.Self);
			yield return null;
		}

		yield return new WaitForSeconds(2f);

		for (float i = 0f; i < 1f; i += Time.deltaTime)
		{
			turbine1.Rotate(i * 3f * 360f * Vector3.forward * Time.deltaTime, Space.Self);
			turbine2.Rotate(i * 3f * 360f * Vector3.forward * Time.deltaTime, Space.Self);
			yield return null;
		}

		while(true)
		{
			turbine1.Rotate(1080f * Vector3.forward * Time.deltaTime, Space.Self);
			turbine2.Rotate(1080f * Vector3.forward * Time.deltaTime, Space.Self);

			yield return null;
		}
	}

	void OnDestroy()
	{
		// Stops the engine sound at once and releases the instance, so the loop does not keep
		// playing after the plane is gone.
		if (soundEvent != null)
		{
			soundEvent.stop(STOP_MODE.IMMEDIATE);
			soundEvent.release();
		}
	}
}
