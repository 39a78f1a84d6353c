/*
 * Shared logic for boats Samuel can board: the proximity prompt, scripted enter and exit
 * transitions, pinning him to the seat, the sailing sound and wake waves. Update chooses boarding
 * or leaving from isIn and starts EnterBoat or ExitBoat. isEnteringBoat stays true through either
 * transition and blocks Update until the transition ends. Leaving works only if AtExit was called
 * within the last 0.1 seconds, which also supplies the exit point. Subclasses supply steering,
 * CanExitBoat and LoadSwampBoat, and the static currentSwampBoat marks the boat Samuel is in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SwampBoatBase : MonoBehaviour
{
	public enum SwampBoatType
	{
		Sailboat, Rowboat, Motorboat
	}
	public SwampBoatType swampBoatType;

	/// <summary>
	/// True from the interact press that boards until the press that leaves, including both
	/// transitions.
	/// </summary>
	protected bool isIn;
	/// <summary>
	/// Set during both the boarding and the leaving transition. While it is set, Update and the
	/// subclasses' steering do nothing.
	/// </summary>
	protected bool isEnteringBoat;

	public Transform playerSpotTran;

	public float boatSpeed = 1.0f;

	protected Rigidbody myRigidbody;

	[FMODUnity.EventRef]
	public string soundClipSailing = "event:/Inked/Act 2/Swamp/Boat/Boat coasting";
	protected FMOD.Studio.EventInstance soundEventSailing;

	[FMODUnity.EventRef]
	public string soundClipHit = "event:/Inked/Act 2/Swamp/Boat/Boat hit";

	/// <summary>
	/// Time.time after which the next wave may spawn.
	/// </summary>
	private float nextWave;

	/// <summary>
	/// Set by AtExit. An exit is offered only while this time is under 0.1 seconds old.
	/// </summary>
	private float lastExitTime;
	private SwampBoatExit lastExit;

	private GameObject interactIconGO;
	private InteractIcon interactIcon;

	private bool isSailingSoundPlaying;

	public bool canUseBoat = true;

	protected void Start()
	{
		interactIconGO = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0.0f, 1.0f, 0.0f), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
		interactIcon = interactIconGO.GetComponent<InteractIcon>();
		interactIcon.parentTran = transform;
		interactIcon.EnableIcon(false, true);

		soundEventSailing = FMODUnity.RuntimeManager.CreateInstance(soundClipSailing);
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEventSailing, transform, GetComponent<Rigidbody>());
		soundEventSailing.start();
		// The sailing loop is started and then paused at once, so later code only toggles
		// setPaused and never restarts it.
		soundEventSailing.setPaused(true);

		myRigidbody = GetComponent<Rigidbody>();
	}

	protected void Update()
	{
		if (isEnteringBoat || !canUseBoat)
		{
			return;
		}

		if (!isIn)
		{
			if (Samuel.isAlive && Vector3.Distance(Samuel.samuelTran.position, transform.position) < 3.0f)
			{
				interactIcon.EnableIcon(true, true);

				if (InkedInput.InteractButtonDown())
				{
					// Marks the interact press as used this frame.
					InkedInput.interactedThisFrame = true;

					isEnteringBoat = true;
					isIn = true;

					currentSwampBoat = this;

					Samuel.samuelRigid.isKinematic = true;
					Samuel.samuelController.CanControl(false);

					interactIcon.EnableIcon(false, true);

					StartCoroutine(EnterBoat());
					// Rowboats and motorboats also turn off Samuel's drawing here; the sailboat
					// leaves drawing on.
					if (swampBoatType != SwampBoatType.Sailboat)
					{
						Samuel.samuelController.CanDraw(false);
					}
					return;
				}
			}
			else
			{
				interactIcon.EnableIcon(false, true);
			}
		}
		else
		{
			// An exit is available only right after an AtExit call, so the prompt stays up only
			// while AtExit keeps being called.
			if (Time.time - lastExitTime < 0.1f && CanExitBoat())
			{
				interactIcon.EnableIcon(true, true);

				if (InkedInput.InteractButtonDown())
				{
					isIn = false;
					isEnteringBoat = true;

					currentSwampBoat = null;

					Vector3 newExitPos = lastExit.boatTransform.position;
					// The boat moves to the exit's boat point but keeps its own height on the
					// water.
					newExitPos.y = transform.position.y;
					transform.position = newExitPos;
					transform.rotation = lastExit.boatTransform.rotation;

					Samuel.samuelTran.position = playerSpotTran.position;
					Samuel.samuelTran.rotation = playerSpotTran.rotation;

					soundEventSailing.setPaused(true);
					isSailingSoundPlaying = false;

					StartCoroutine(ExitBoat());
				}
			}
			else
			{
				interactIcon.EnableIcon(false, true);
			}
		}

		// Samuel's own control is off, so his position and rotation are copied from the seat every
		// frame while he is aboard.
		if (isIn)
		{
			Samuel.samuelTran.position = playerSpotTran.position;
			Samuel.samuelTran.rotation = playerSpotTran.rotation;

			// The sailing loop pauses below a speed of 0.2 and resumes above it.
			if (isSailingSoundPlaying)
			{
				if (myRigidbody.velocity.magnitude < 0.2f)
				{
					soundEventSailing.setPaused(true);
					isSailingSoundPlaying = false;
				}
			}
			else
			{
				if (myRigidbody.velocity.magnitude > 0.2f)
				{
					soundEventSailing.setPaused(false);
					isSailingSoundPlaying = true;
				}
			}

			// While the boat moves faster than 0.1, a wave spawns every 1 to 3 seconds.
			if (myRigidbody.velocity.magnitude > 0.1f && Time.time > nextWave)
			{
				nextWave = Time.time + UnityEngine.Random.Range(1.0f, 3.0f);
				StartCoroutine(MakeWave());
			}
		}
	}

	private IEnumerator EnterBoat()
	{
		// The boat stays kinematic for the whole transition, so physics does not move it while
		// Samuel boards.
		myRigidbody.isKinematic = true;

		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.ForceGrounded(true);
		
		// Checkpoint restarts are blocked until the transition ends.
		InkedUI.SetCanRestartCheckpoint(false);

		for (float t = 0.0f; t < 0.3f; t += Time.deltaTime)
		{
			Vector3 towardSnapOn = playerSpotTran.position - Samuel.samuelTran.position;
			Vector3 towardSnapOnLocal = Samuel.samuelTran.InverseTransformDirection(towardSnapOn);

			// Atan2 of the local x and z gives the signed yaw to the seat in radians, so the turn
			// is faster for larger angles. For example, a seat straight to the right gives about
			// 1.57, which at 60 fps turns roughly 19 degrees that frame.
			float turnAmount = Mathf.Atan2(towardSnapOnLocal.x, towardSnapOnLocal.z);
			Samuel.samuelTran.Rotate(0.0f, turnAmount * 720.0f * Time.deltaTime, 0.0f);

			yield return null;
		}

		Samuel.ToggleSwampBoat(true);

		if (swampBoatType == SwampBoatType.Sailboat)
		{
			// The animator override value picks a pose by boat type: 0 for the sailboat, 0.5 for
			// the rowboat and 1 for the motorboat.
			Samuel.samuelController.UpdateAnimatorOverrideImmediate(0.0f, 0.0f);
		}
		else if (swampBoatType == SwampBoatType.Rowboat)
		{
			Samuel.samuelController.UpdateAnimatorOverrideImmediate(0.5f, 0.0f);
		}
		else if (swampBoatType == SwampBoatType.Motorboat)
		{
			Samuel.samuelController.UpdateAnimatorOverrideImmediate(1.0f, 0.0f);
		}

		yield return new WaitForSeconds(0.2f);

		Samuel.ToggleProjector(false);

		Vector3 samStartPos = Samuel.samuelTran.position;
		Vector3 samTargetPos = playerSpotTran.position;

		// Moves Samuel onto the seat over about one second. t never reaches exactly 1, and Update
		// closes the remaining gap once isEnteringBoat is cleared.
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
		{
			Samuel.samuelTran.position = Vector3.Lerp(samStartPos, samTargetPos, t);
			yield return null;
		}

		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
		{
			Samuel.samuelTran.rotation = Quaternion.RotateTowards(Samuel.samuelTran.rotation, playerSpotTran.rotation, 360.0f * Time.deltaTime);
			yield return null;
		}

		Samuel.samuelController.ForceGrounded(false);

		// Samuel's capsule becomes a trigger while he is aboard, so it no longer collides with the
		// boat.
		Samuel.samuel.GetComponent<CapsuleCollider>().isTrigger = true;

		InkedUI.SetCanRestartCheckpoint(true);

		// The sailboat stays kinematic after boarding. Rowboats and motorboats return to physics
		// for their force-based steering.
		if (swampBoatType != SwampBoatType.Sailboat)
		{
			myRigidbody.isKinematic = false;
		}

		isEnteringBoat = false;
	}

	private IEnumerator ExitBoat()
	{
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.ForceGrounded(true);

		InkedUI.SetCanRestartCheckpoint(false);

		// The landing point is the exit object's position plus its respawn offset.
		Vector3 samTargetPosition = lastExit.gameObject.transform.position + lastExit.respawnPosition;

		Samuel.ToggleSwampBoat(false);

		for (float t = 0.0f; t < 0.3f; t += Time.deltaTime)
		{
			Vector3 towardSnapOn = samTargetPosition - Samuel.samuelTran.position;
			Vector3 towardSnapOnLocal = Samuel.samuelTran.InverseTransformDirection(towardSnapOn);

			float turnAmount = Mathf.Atan2(towardSnapOnLocal.x, towardSnapOnLocal.z);
			Samuel.samuelTran.Rotate(0.0f, turnAmount * 720.0f * Time.deltaTime, 0.0f);

			yield return null;
		}

		yield return new WaitForSeconds(0.3f);

		Vector3 samStartPos = Samuel.samuelTran.position;

		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
		{
			Samuel.samuelTran.position = Vector3.Lerp(samStartPos, samTargetPosition, t);
			yield return null;
		}

		Samuel.ToggleProjector(true);

		Samuel.samuelController.ForceGrounded(false);
		// Samuel gets his physics back only after he has been moved onto land.
		Samuel.samuelRigid.isKinematic = false;

		Samuel.samuel.GetComponent<SamuelController>().SamRedraw();

		InkedUI.SetCanRestartCheckpoint(true);
		isEnteringBoat = false;
	}

	/// <summary>
	/// Grows a wave under the boat for one second, then keeps it growing for two more seconds while
	/// its alpha fades from 1 to 0, then destroys it. The scale ends about 3 larger than the
	/// prefab's.
	/// </summary>
	protected IEnumerator MakeWave()
	{
		GameObject w = Instantiate(InkedPrefabs.inkedPrefabs.swampBoatWavePrefab, transform.position + 0.3f * Vector3.down, InkedPrefabs.inkedPrefabs.swampBoatWavePrefab.transform.rotation);

		Vector3 startScale = w.transform.localScale;

		float t = 0.0f;
		while (t < 1.0f)
		{
			t += Time.deltaTime;

			w.transform.localScale = startScale + Vector3.one * t;

			float oldy = w.transform.position.y;

			// The wave drifts toward the boat at 0.5 units per second horizontally and keeps its
			// own height.
			Vector3 newPosition = Vector3.MoveTowards(w.transform.position, transform.position, 0.5f * Time.deltaTime);
			newPosition.y = oldy;

			w.transform.position = newPosition;

			yield return null;
		}

		startScale = w.transform.localScale;
		t = 0.0f;
		MeshRenderer mr = w.GetComponent<MeshRenderer>();

		while (t < 2.0f)
		{
			t += Time.deltaTime;

			w.transform.localScale = startScale + Vector3.one * t;

			// Alpha is (2 - t) / 2, for example 0.5 at t = 1. Reading mr.material gives this wave
			// its own material instance.
			mr.material.color = new Color(mr.material.color.r, mr.material.color.g, mr.material.color.b, (2.0f - t) / 2.0f);

			float oldy = w.transform.position.y;

			Vector3 newPosition = Vector3.MoveTowards(w.transform.position, transform.position, 0.5f * Time.deltaTime);
			newPosition.y = oldy;

			w.transform.position = newPosition;

			yield return null;
		}

		Destroy(w);
	}

	public virtual void OnTriggerEnter(Collider collision)
	{
		if (collision.isTrigger)
		{
			return;
		}

		// The hit sound plays only for untagged solid colliders that are not children of an object
		// named BoatColliders and are not named footstepPlaceholder.
		if (collision.gameObject.tag == "Untagged" && (collision.transform.parent == null || collision.transform.parent.name != "BoatColliders") && collision.gameObject.name != "footstepPlaceholder")
		{
			FMODUnity.RuntimeManager.PlayOneShot(soundClipHit, transform.position);
		}
	}

	/// <summary>
	/// Exit points call this with a time. Update uses the stored time and exit to offer the exit
	/// and to carry it out.
	/// </summary>
	public void AtExit(float newLastExitTime, SwampBoatExit newLastExit)
	{
		lastExit = newLastExit;
		lastExitTime = newLastExitTime;
	}

	public bool IsIn()
	{
		return isIn;
	}

	private void OnDestroy()
	{
		// The icon was instantiated as a separate object, so it is destroyed along with the boat.
		Destroy(interactIconGO);
	}

	/// <summary>
	/// The boat Samuel is in, or null. It is set on boarding and cleared on leaving or by
	/// LoadSwampBoat.
	/// </summary>
	public static SwampBoatBase currentSwampBoat;

	public abstract bool CanExitBoat();

	public abstract void LoadSwampBoat(Vector3 pos, Quaternion rot, int boatRotationDirection);
}
