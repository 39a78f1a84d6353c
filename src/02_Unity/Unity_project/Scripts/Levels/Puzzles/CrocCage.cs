/*
 * Runs a floating cage that can be towed by a hook and traps a crocodile that swims into it.
 * Update watches a sphere for a crocodile; when it finds one, it parents it to the cage, kills it
 * and lowers the door. LateUpdate drags a hooked cage behind the hook until the interact button
 * releases it. Static fields allow only one hooked cage at a time and impose a one-second cooldown
 * after any release. SamuelDie, ResetCrocCage and checkpoint reload undo the hook or the capture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class CrocCage : MonoBehaviour
{
	public Transform handleLeft;
	public Transform handleRight;

	public Transform cageDoor;

	public Vector3 triggerPosition;
	public float triggerRadius = 1;

	public float hookDistance = 15;

	public Collider floor;

	public bool resetOnCheckpointReload;


	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Act 2/Swamp/Cage/Cage close";
	[FMODUnity.EventRef]
	public string soundClipAttach = "event:/Inked/Act 2/Swamp/Boat/Boat hook attach";
	[FMODUnity.EventRef]
	public string soundClipDetach = "event:/Inked/Act 2/Swamp/Boat/Boat hook detach";


    bool isHooked;
	Transform hookTransform;
	float rotationOffset;
	GameObject interactIconGO;
	InteractIcon interactIcon;

	Bounds triggerBounds;

	bool isCrocCaught;

	BoxCollider boxCollider;

	Crocodile caughtCroc;

	Vector3 startCagePosition;
	Quaternion startCageRotation;

	/// <summary>
	/// Set on attach and left in place on release; together with isAnyHooked it tells the other
	/// cages whether a hook is in use.
	/// </summary>
	public static CrocCage currentCage;
	static bool isAnyHooked;

	static float lastHookedTime;


    void Start ()
	{
		interactIconGO = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0, 1, 0), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
		interactIcon = interactIconGO.GetComponent<InteractIcon>();
		interactIcon.parentTran = transform;

		boxCollider = GetComponent<BoxCollider>();

		startCagePosition = transform.position;
		startCageRotation = transform.rotation;

		if (resetOnCheckpointReload)
		{
			InkedSaveLoad.onCheckpointReload += OnCheckpointReload;
		}
	}


	void Update ()
	{
		if (!isCrocCaught)
		{
			Collider[] allColliders = Physics.OverlapSphere(transform.position + triggerPosition, triggerRadius);

			foreach (Collider c in allColliders)
			{
				if (c.attachedRigidbody != null && c.attachedRigidbody.GetComponent<Crocodile>() != null && !c.isTrigger)
				{
					isCrocCaught = true;

					caughtCroc = c.attachedRigidbody.GetComponent<Crocodile>();

					c.attachedRigidbody.transform.SetParent(transform);
					c.attachedRigidbody.transform.localPosition = 0.5f * Vector3.up;

					// The croc is snapped to the cage's facing if it is within 10 degrees of it;
					// otherwise it is turned to face the opposite way.
					if (Quaternion.Angle(c.attachedRigidbody.transform.rotation, transform.rotation) < 10)
					{
						c.attachedRigidbody.transform.rotation = transform.rotation;
					}
					else
					{
						c.attachedRigidbody.transform.rotation = transform.rotation * Quaternion.Euler(0, 180, 0);
					}

					c.attachedRigidbody.GetComponent<Crocodile>().Die();
					c.attachedRigidbody.GetComponent<FloatingObject>().enabled = false;
					c.attachedRigidbody.isKinematic = true;
					c.enabled = false;
					floor.enabled = true;

					RuntimeManager.PlayOneShot(soundClip, transform.position);

					StartCoroutine(LowerCageDoor());
				}
			}
		}

		// Enabled only while some other cage is the hooked one; off when nothing is hooked or when
		// this cage is.
		boxCollider.enabled = isAnyHooked && currentCage != null && currentCage != this;
    }

	void LateUpdate ()
	{
		if (isHooked)
		{
			Vector3 newrotation = transform.eulerAngles;
			newrotation.y = hookTransform.eulerAngles.y + rotationOffset;

			// Turns toward the hook's yaw plus the handle offset at up to 180 degrees per second,
			// and moves toward a point hookDistance ahead of the hook, at its own height, at up to
			// 10 units per second.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(newrotation), 180 * Time.deltaTime);

			Vector3 newPos = transform.position;
			newPos = hookTransform.position + hookDistance * hookTransform.forward;
			newPos.y = transform.position.y;

			transform.position = Vector3.MoveTowards(transform.position, newPos, 10 * Time.deltaTime);

			interactIcon.EnableIcon(true);

			if (InkedInput.InteractButtonDown())
			{
				isHooked = false;
				isAnyHooked = false;
				// Undoes the 25-degree tilt given to the hook on attach.
				hookTransform.eulerAngles += 25 * Vector3.left;
				interactIcon.EnableIcon(false);

				// Starts the one-second cooldown that OnTriggerEnter checks before another hook
				// can attach.
				lastHookedTime = Time.time;

				RuntimeManager.PlayOneShot(soundClipDetach, transform.position);

				GetComponent<Rigidbody>().isKinematic = false;
				foreach (BoxCollider c in GetComponentsInChildren<BoxCollider>())
				{
					c.enabled = true;
				}

				// The floor collider stays on only when a crocodile is inside.
				floor.enabled = isCrocCaught;
			}
		}
		else
		{
			interactIcon.EnableIcon(false);
		}

		interactIconGO.transform.rotation = InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation;
	}


	void OnTriggerEnter (Collider other)
	{
		if (!isAnyHooked && !isHooked && other.name == "hookboat_hook" && Time.time - lastHookedTime > 1)
		{
			hookTransform = other.transform;
			isHooked = true;
	
			RuntimeManager.PlayOneShot(soundClipAttach, transform.position);

			isAnyHooked = true;

			// The offset is 270 when the left handle is nearer the hook, otherwise 90.
			rotationOffset = 90;
			if (Vector3.Distance(handleLeft.position, hookTransform.position) < Vector3.Distance(handleRight.position, hookTransform.position))
			{
				rotationOffset = 270;
			}

			hookTransform.eulerAngles += 25 * Vector3.right;

			currentCage = this;

			// Kinematic and with its child box colliders off, the cage is moved only by LateUpdate
			// while hooked.
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			GetComponent<Rigidbody>().isKinematic = true;
			foreach (BoxCollider c in GetComponentsInChildren<BoxCollider>())
			{
				c.enabled = false;
			}
		}
	}


	public bool IsCrocCaught ()
	{
		return isCrocCaught;
	}


	public void SamuelDie ()
	{
		if (isHooked)
		{
			isHooked = false;

			RuntimeManager.PlayOneShot(soundClipDetach, transform.position);

			isAnyHooked = false;
			hookTransform.eulerAngles += 25 * Vector3.left;
			interactIcon.EnableIcon(false);

			lastHookedTime = Time.time;

			GetComponent<Rigidbody>().isKinematic = false;

			foreach (BoxCollider c in GetComponentsInChildren<BoxCollider>())
			{
				c.enabled = true;
			}

			floor.enabled = isCrocCaught;
		}
	}


	public void ResetCrocCage (bool newIsCrocCaught)
	{
		// Only undoes a capture: passing true, or calling with no croc caught, changes nothing.
		if (isCrocCaught && !newIsCrocCaught)
		{
			caughtCroc.ResetCrocodileImmediate();

			// Stops LowerCageDoor if it is still running, so it cannot move the door after the
			// reset.
			StopAllCoroutines();

			isCrocCaught = false;

			cageDoor.localPosition = 2 * Vector3.up;
			floor.enabled = false;

			foreach (Collider c in cageDoor.GetComponentsInChildren<Collider>())
			{
				c.enabled = true;
			}
		}
	}


	IEnumerator LowerCageDoor ()
	{
		foreach (Collider c in cageDoor.GetComponentsInChildren<Collider>())
		{
			// In a 2D section the door colliders stay enabled while the door lowers.
			if (Samuel.samuelController.Is2dSection())
			{
				continue;
			}

			c.enabled = false;
		}

		Vector3 startPosition = cageDoor.localPosition;
		// Lowers the door 2 units over about one second. While the current swamp boat is within
		// 4.5 units, the cage is pushed away from it at up to 1 unit per second and the boat back
		// at up to 5.
		Vector3 endPosition = startPosition + 2 * Vector3.down;

		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			cageDoor.localPosition = Vector3.Lerp(startPosition, endPosition, i);

			if (SwampBoatBase.currentSwampBoat != null && Vector3.Distance(transform.position, SwampBoatBase.currentSwampBoat.transform.position) < 4.5f)
			{
				Vector3 direction = transform.position - SwampBoatBase.currentSwampBoat.transform.position;

				transform.position = Vector3.MoveTowards(transform.position, transform.position + direction, Time.deltaTime);
				SwampBoatBase.currentSwampBoat.transform.position = Vector3.MoveTowards(SwampBoatBase.currentSwampBoat.transform.position, SwampBoatBase.currentSwampBoat.transform.position - direction, 5 * Time.deltaTime);
			}

			yield return null;
		}

		foreach (Collider c in cageDoor.GetComponentsInChildren<Collider>())
		{
			c.enabled = true;
		}
	}


	public static bool IsAnyHooked ()
	{
		return isAnyHooked;
	}


	void OnCheckpointReload ()
	{
		ResetCrocCage(false);

		transform.position = startCagePosition;
		transform.rotation = startCageRotation;
	}


	void OnDestroy ()
	{
		// Unsubscribes whether or not Start subscribed; removing a handler that was never added
		// does nothing.
		InkedSaveLoad.onCheckpointReload -= OnCheckpointReload;

		if (isHooked)
		{
			// Clears the static flag so other cages can still be hooked if this one is destroyed
			// while hooked.
			isAnyHooked = false;
		}

		Destroy(interactIconGO);
	}
}
