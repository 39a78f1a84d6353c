/*
 * Drives a rigidbody bus toward a target on the ground plane: it flees from fires, charges Samuel
 * when he comes near, and afterwards retreats to the nearest safe spot. Two coroutines poll once
 * per second and assign targetTransform, which is the shared state. Update turns the bus, pushes
 * it, and checks for arrival or a kill against that target. When there is no target and a fire
 * sketch is close, an arrow points away from the fire instead. An FMOD engine loop starts in
 * Awake, its RPM parameter follows the driving state, and the event is released in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BuffaloBus : MonoBehaviour
{
	public Transform safeSpotsParent;
	public GameObject arrowParent;

	/// <summary>
	/// Used both for the physics overlap scan for fires and for the distance check on an active
	/// fire sketch.
	/// </summary>
	public float checkForFireRadius = 15.0f;
	public float samuelDriveRadius = 15.0f;
	public float samuelKillRadius = 3.0f;
	/// <summary>
	/// Also keeps CheckSafeSpot from picking a spot the bus is already within this distance of.
	/// </summary>
	public float targetStopDistance = 2.0f;

	/// <summary>
	/// Null means idle, and Update then only handles the sketch arrow; both coroutines and
	/// SetTarget write this field.
	/// </summary>
	private Transform targetTransform = null;
	/// <summary>
	/// Set only by CheckForFires, and read by Update only while there is no driving target.
	/// </summary>
	private Transform sketchFireTransform = null;

	public float busSpeed = 1.0f;

	private Rigidbody myRigidbody;

	[FMODUnity.EventRef]
	public string busClip = "event:/Inked/Act 2/Desert/Buffalo Bus/Buffalo bus charge";
	FMOD.Studio.EventInstance busEvent;
	FMOD.Studio.ParameterInstance busParam;

	private Vector3 startPosition;

	private void Awake()
	{
		busEvent = FMODUnity.RuntimeManager.CreateInstance(busClip);
		// Attaching makes the 3D sound follow the bus's position and rigidbody velocity.
		FMODUnity.RuntimeManager.AttachInstanceToGameObject(busEvent, transform, GetComponent<Rigidbody>());

		busEvent.getParameter("RPM", out busParam);
		busEvent.start();
	}

	private void Start()
	{
		myRigidbody = GetComponent<Rigidbody>();
		startPosition = transform.position;

		StartCoroutine(CheckForFires());
		StartCoroutine(CheckForSamuel());
	}

	private void Update()
	{
		if (targetTransform != null)
		{
			arrowParent.SetActive(false);
			busParam.setValue(2000.0f);

			// Heights are zeroed so that a target above or below the bus turns it only around the
			// vertical axis.
			Vector3 targetPosXZ = targetTransform.position;
			targetPosXZ.y = 0.0f;
			Vector3 busPosXZ = transform.position;
			busPosXZ.y = 0.0f;
			Quaternion toLookAt = Quaternion.LookRotation(targetPosXZ - busPosXZ);

			float newAngle = Quaternion.Angle(transform.rotation, toLookAt);

			// Turns at up to 360 degrees per second and stops adjusting within 1 degree, so the
			// heading does not jitter.
			if (newAngle > 1.0f)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, toLookAt, 360.0f * Time.deltaTime);
			}

			// Thrust is applied only when within 10 degrees of the target, so the bus turns in
			// place first and then charges.
			if (newAngle < 10.0f)
			{
				myRigidbody.AddForce(500.0f * busSpeed * transform.forward * Time.deltaTime, ForceMode.Impulse);
			}

			// Temporary flee points named buffaloBusTarget are destroyed on arrival; CheckSafeSpot
			// may then pick a new target or leave it null.
			if (Vector3.Distance(transform.position, targetTransform.position) < targetStopDistance)
			{
				if (targetTransform.name == "buffaloBusTarget")
				{
					Destroy(targetTransform.gameObject);
				}

				targetTransform = null;
				CheckSafeSpot();
			}

			// With the defaults, the bus reaches the 3-unit kill radius before the 2-unit stop
			// distance while closing on Samuel.
			if (targetTransform == Samuel.samuelTran && Vector3.Distance(transform.position, targetTransform.position) < samuelKillRadius)
			{
				Samuel.SamDie(SamuelDeathType.HardKick);
				targetTransform = null;
				CheckSafeSpot();
			}
		}
		else if (sketchFireTransform != null)
		{
			arrowParent.SetActive(true);

			Vector3 targetPosXZ = sketchFireTransform.position;
			targetPosXZ.y = 0.0f;
			Vector3 busPosXZ = arrowParent.transform.position;
			busPosXZ.y = 0.0f;
			// The order is reversed compared with the driving branch, so the arrow points from the
			// fire toward the bus, that is, away from the fire.
			Quaternion toLookAt = Quaternion.LookRotation(busPosXZ - targetPosXZ);

			float newAngle = Quaternion.Angle(arrowParent.transform.rotation, toLookAt);

			if (newAngle > 1.0f)
			{
				arrowParent.transform.rotation = Quaternion.RotateTowards(arrowParent.transform.rotation, toLookAt, 360.0f * Time.deltaTime);
			}
		}
		else
		{
			arrowParent.SetActive(false);
			busParam.setValue(500.0f);
		}

		// Dropping more than 3 units below the spawn height, for example off a ledge, removes the
		// bus.
		if (startPosition.y - transform.position.y > 3.0f)
		{
			BusCrash();
		}
	}

	/// <summary>
	/// Picks the closest child of safeSpotsParent; for spots at 5 and 12 units it picks the 5. If
	/// that closest spot is within targetStopDistance, or there are no children, targetTransform is
	/// left as it was.
	/// </summary>
	private void CheckSafeSpot()
	{
		float minDistance = 99999.0f;
		int minIndex = -1;

		for (int i = 0; i < safeSpotsParent.childCount; i++)
		{
			if (Vector3.Distance(transform.position, safeSpotsParent.GetChild(i).position) < minDistance)
			{
				minDistance = Vector3.Distance(transform.position, safeSpotsParent.GetChild(i).position);
				minIndex = i;
			}
		}

		if (minIndex != -1 && minDistance > targetStopDistance)
		{
			targetTransform = safeSpotsParent.GetChild(minIndex);
		}
	}

	public void BusCrash()
	{
		Destroy(gameObject);
	}

	private IEnumerator CheckForFires()
	{
		while (true)
		{
			// Fires are checked only when the bus is idle or chasing Samuel, so fleeing a fire
			// overrides a chase but never another flee or a safe-spot run.
			if (targetTransform == null || targetTransform == Samuel.samuelTran)
			{
				Collider[] colliders = Physics.OverlapSphere(transform.position, checkForFireRadius);
				Transform fireTransform = null;

				foreach (Collider col in colliders)
				{
					// Takes the first overlapping collider that has FireBurning or Fire on itself
					// or a child.
					if (col.gameObject.GetComponentInChildren<FireBurning>() != null || col.gameObject.GetComponentInChildren<Fire>() != null)
					{
						fireTransform = col.transform;
						break;
					}
				}

				if (fireTransform != null)
				{
					GameObject targetObject = new GameObject();
					targetObject.name = "buffaloBusTarget";
					targetTransform = targetObject.transform;

					Vector3 targetPosXZ = fireTransform.position;
					targetPosXZ.y = 0.0f;
					Vector3 busPosXZ = transform.position;
					busPosXZ.y = 0.0f;

					// The flee point lies 20 units away from the fire, measured from the bus. Bus
					// at (0,y,0) and fire at (10,0,0) give (-20,y,0).
					targetTransform.position = transform.position + 20.0f * (busPosXZ - targetPosXZ).normalized;
					// The point lives 3 seconds, while the coroutine waits 4 before choosing a
					// safe spot; during that wait the sketch check below does not run.
					Destroy(targetObject, 3.0f);

					yield return new WaitForSeconds(4.0f);
					CheckSafeSpot();
				}
			}

			Sketch fireSketch = Sketch.ActiveSketch();

			if (fireSketch && fireSketch.sketchType == Sketch.SketchType.Fire && Vector3.Distance(transform.position, fireSketch.transform.position) < checkForFireRadius)
			{
				sketchFireTransform = fireSketch.transform;
			}
			else
			{
				sketchFireTransform = null;
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	private IEnumerator CheckForSamuel()
	{
		// The first second is skipped, giving Start and the fire scan a head start.
		yield return new WaitForSeconds(1.0f);

		while (true)
		{
			// Samuel is claimed only when the bus is idle, so a flee or a safe-spot run is never
			// interrupted.
			if (targetTransform == null && Vector3.Distance(transform.position, Samuel.samuelTran.position) < samuelDriveRadius && Samuel.isAlive)
			{
				targetTransform = Samuel.samuelTran;
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Once cleared, the bus is idle until the next coroutine poll assigns a target again.
	/// </summary>
	public void ResetBuffaloBus()
	{
		targetTransform = null;
		myRigidbody.velocity = Vector3.zero;
	}

	/// <summary>
	/// Any transform is accepted; if it is named buffaloBusTarget, it is destroyed on arrival.
	/// </summary>
	public void SetTarget(Transform newTargetTransform)
	{
		targetTransform = newTargetTransform;
	}

	private void OnDisable()
	{
		if (busParam != null)
		{
			busParam.setValue(500.0f);
		}
	}

	public void StopSound()
	{
		if (busEvent != null)
		{
			busEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
	}

	/// <summary>
	/// The event is stopped before release so the loop does not keep sounding after the bus is
	/// gone.
	/// </summary>
	private void OnDestroy()
	{
		if (busEvent != null)
		{
			busEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			busEvent.release();
		}
	}
}
