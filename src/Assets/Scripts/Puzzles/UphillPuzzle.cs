/*
 * Runs the uphill boulder section while Sam is inside it. FixedUpdate tracks entry and exit with
 * two boxes, tilts the camera and paper, and disables slope walking. While Sam is inside, it
 * pushes loose rigidbodies and Sam backwards, spawns boulders on timers, and caps Sam's horizontal
 * speed. Update makes Sam slide back when the stick is near rest. On checkpoint load, boulders are
 * moved far away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Sam does not want to get dusted by the boulders
public class UphillPuzzle: RememberIsDone 
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	/// <summary>
	/// Entry uses triggerBounds but exit uses triggerOffBounds, so Sam stays "in" until he leaves
	/// the off box, even after leaving the entry box.
	/// </summary>
	public Vector3 triggerOffPosition;
	public Vector3 triggerOffDimensions;
	public Vector3 forceAreaPosition;
	public Vector3 forceAreaDimensions;

	public GameObject rubblePrefab;
	public GameObject spherePrefab;
	[FMODUnity.EventRef] public string rubbleClip = "event:/Inked/Act 1/Boulder/Boulder rubble";

	private Bounds triggerBounds;
	private Bounds triggerOffBounds;
	private bool isIn = false;
	/// <summary>
	/// Both timers start at 0, so once Time.time is past 5 and 2 seconds, boulders spawn on the
	/// first frame Sam is inside.
	/// </summary>
	private float lastSamBoulderTime = 0f;
	private float lastSideBoulderTime = 0f;
	private float startMaxSlopeAngle;

	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		triggerOffBounds = new Bounds(transform.position + triggerOffPosition, triggerOffDimensions);
		// The original slope angle is kept to restore it when Sam leaves.
		startMaxSlopeAngle = Samuel.samuelController.maxSlopeAngle;
	}

	void FixedUpdate()
	{
		if (!isIn && triggerBounds.Contains(Samuel.samuelTran.position))
		{
			isIn = true;
			CameraFollow.RotateToUphill();
			if (Samuel.isAlive)
			{
				CreatorArms.PaperTiltCCW();
			}
			Samuel.samuelController.maxSlopeAngle = -2f;
		}
		else if (isIn && !triggerOffBounds.Contains(Samuel.samuelTran.position))
		{
			isIn = false;
			CameraFollow.RotateToNormal();
			if (Samuel.isAlive)
			{
				CreatorArms.PaperTiltCW();
			}
			Samuel.samuelController.maxSlopeAngle = startMaxSlopeAngle;
		}

		if (isIn)
		{
			// OverlapBox takes half extents, hence the factor of 0.5 on the full dimensions.
			Collider[] colliders = Physics.OverlapBox(transform.position + forceAreaPosition, forceAreaDimensions * 0.5f);
			foreach (Collider col in colliders)
			{
				// Every rigidbody except Sam's in the force box is accelerated 10 units per second
				// squared backwards. BlueRamp and BlueCube objects are pushed down instead.
				if (col.attachedRigidbody != null && col.attachedRigidbody != Samuel.samuelRigid)
				{
					if (col.tag != "BlueRamp" && col.tag != "BlueCube")
					{
						col.attachedRigidbody.AddForce(10f * Vector3.back, ForceMode.Acceleration);
					}
					else
					{
						col.attachedRigidbody.AddForce(10f * Vector3.down, ForceMode.Acceleration);
					}
				}
			}

			if (Samuel.samuelController.IsGrounded())
			{
				// Dividing by timeScale keeps the push steady in slow motion. At a time scale of
				// 0.5, the grounded push becomes 20.
				Samuel.samuelRigid.AddForce(10f * Vector3.back / Time.timeScale, ForceMode.Acceleration);
			}
			else
			{
				Samuel.samuelRigid.AddForce(2f * Vector3.back / Time.timeScale, ForceMode.Acceleration);
			}

			// One boulder falls in Sam's path every 5 seconds. Side boulders come every 2 seconds,
			// 7 units left or right. The int Range excludes 2, so the pick is 0 or 1.
			if (Time.time - lastSamBoulderTime > 5f)
			{
				lastSamBoulderTime = Time.time;
				StartCoroutine(SpawnBoulder(Vector3.zero));
			}

			if (Time.time - lastSideBoulderTime > 2f)
			{
				lastSideBoulderTime = Time.time;
				if (Random.Range(0, 2) == 0)
				{
					StartCoroutine(SpawnBoulder(7f * Vector3.right));
				}
				else
				{
					StartCoroutine(SpawnBoulder(7f * Vector3.left));
				}
			}

			// Speed limit
			Vector3 horizontalVel = InkedUtils.Vector3XZ(Samuel.samuelRigid.velocity);
			if (horizontalVel.magnitude > 2f)
			{
				// Horizontal speed is capped at 2 while vertical speed is kept. For example, (3,
				// y, 4) has magnitude 5 and becomes (1.2, y, 1.6).
				Samuel.samuelRigid.velocity = horizontalVel.normalized * 2f + Samuel.samuelRigid.velocity.y * Vector3.up;
			}
		}
	}

	void Update()
	{
		// Sam slides down if the stick is not moved
		if (isIn && InkedInput.GetMoveDirectionRaw().magnitude < 0.2f)
		{
			// Below a stick magnitude of 0.2, Sam is moved back 1 unit per second directly on the
			// transform, outside physics.
			Samuel.samuelTran.position += (1f * Vector3.back) * Time.deltaTime;
			Samuel.ToggleUphillSlide(true);
		}
		else
		{
			Samuel.ToggleUphillSlide(false);
		}
	}

	public override bool IsDone()
	{
		// Returns false regardless of state, so this area never reports itself as done.
		return false;
	}

	public override void OnCheckpointLoad(bool newIsDone)
	{
		// Each Boulder in the scene is moved 9999 units to the right rather than destroyed.
		Boulder[] boulders = FindObjectsOfType<Boulder>();
		foreach (Boulder boulder in boulders)
		{
			boulder.transform.position = 9999f * Vector3.right;
		}
	}

	private IEnumerator SpawnBoulder(Vector3 offset)
	{
		// Both positions use Sam's position when the spawn starts. Rubble appears 20 units ahead
		// at once with its sound, and the sphere appears 30 units ahead two seconds later. Each
		// object is destroyed after 7 seconds.
		Vector3 spawnPosition = Samuel.samuelTran.position + 30f * Vector3.forward + 2f * Vector3.up + offset;
		GameObject rubble = Instantiate(rubblePrefab, Samuel.samuelTran.position + 20f * Vector3.forward + 2f * Vector3.up + offset, rubblePrefab.transform.rotation);
		Destroy(rubble, 7f);

		FMODUnity.RuntimeManager.PlayOneShot(rubbleClip, Samuel.samuelTran.position);
		yield return new WaitForSeconds(2f);
		GameObject sphere = Instantiate(spherePrefab, spawnPosition, spherePrefab.transform.rotation);
		Destroy(sphere, 7f);
	}
}
