/*
 * Grows or collapses two box colliders to match the state of two glowstone locks, and pushes a
 * platform while the medium lock is engaged. Update checks each lock every frame and moves the
 * matching collider's size and center toward a full or flat shape. Only the medium lock is
 * registered as a lockable in Start, so isLocked follows that lock through the OnLock and OnUnlock
 * callbacks. While it is set, the platform is pushed out of a 1.5-unit radius around the
 * glowbridge point.
 */
using UnityEngine;
using FMOD;
using FMODUnity;
using FMOD.Studio;

public class UndergroundGlowbridgeTwistPuzzle : MonoBehaviour, IGlowstoneLockable
{
	public Vector3 glowbridgePosition;
	public Transform bluePlatform;

	public BoxCollider smallGlowstoneCollider;
	public BoxCollider mediumGlowstoneCollider;

	public GlowstoneLock smallGlowstoneLock;
	public GlowstoneLock mediumGlowstoneLock;

	private bool isLocked;

	void Start()
	{
		mediumGlowstoneLock.RegisterLockable(this);
	}

	void Update()
	{
		// A collider's enabled state still differing from its lock shows that the lock changed
		// since last frame. Every drawn object's rigidbody is then woken, so resting objects react
		// to the changing collider.
		if (smallGlowstoneCollider.enabled != smallGlowstoneLock.IsLocked()
			|| mediumGlowstoneCollider.enabled != mediumGlowstoneLock.IsLocked())
		{
			foreach (DrawnObject o in FindObjectsOfType<DrawnObject>())
			{
				o.GetComponent<Rigidbody>().WakeUp();
			}
		}

		if (smallGlowstoneLock.IsLocked())
		{
			// While growing, the height rises at 1 unit per second and the center rises at half
			// that rate, so the bottom face stays at local y = -0.5.
			smallGlowstoneCollider.size = Vector3.MoveTowards(smallGlowstoneCollider.size, Vector3.one, Time.deltaTime);
			smallGlowstoneCollider.center = Vector3.MoveTowards(smallGlowstoneCollider.center, Vector3.zero, 0.5f * Time.deltaTime);
			smallGlowstoneCollider.enabled = true;
		}
		else
		{
			smallGlowstoneCollider.size = Vector3.MoveTowards(smallGlowstoneCollider.size, new Vector3(1f, 0f, 1f), 5f * Time.deltaTime);
			smallGlowstoneCollider.center = Vector3.MoveTowards(smallGlowstoneCollider.center, new Vector3(0f, -0.5f, 0f), 5f * Time.deltaTime);
			smallGlowstoneCollider.enabled = false;
		}

		if (mediumGlowstoneLock.IsLocked())
		{
			mediumGlowstoneCollider.size = Vector3.MoveTowards(mediumGlowstoneCollider.size, new Vector3(1f, 2f, 1f), Time.deltaTime);
			mediumGlowstoneCollider.center = Vector3.MoveTowards(mediumGlowstoneCollider.center, Vector3.zero, 0.5f * Time.deltaTime);
			mediumGlowstoneCollider.enabled = true;
		}
		else
		{
			mediumGlowstoneCollider.size = Vector3.MoveTowards(mediumGlowstoneCollider.size, new Vector3(1f, 0f, 1f), 5f * Time.deltaTime);
			// For the medium box, the size shrinks at 5 and the center drops at 2.5, so the bottom
			// face stays at y = -1 while it collapses.
			mediumGlowstoneCollider.center = Vector3.MoveTowards(mediumGlowstoneCollider.center, new Vector3(0f, -1f, 0f), 2.5f * Time.deltaTime);
			mediumGlowstoneCollider.enabled = false;
		}

		if (!isLocked)
			return;

		if (Vector3.Distance(transform.position + glowbridgePosition, bluePlatform.position) < 1.5f)
		{
			// Pushes the platform along z away from the glowbridge point at 2.5 units per second
			// until it is more than 1.5 units away.
			if ((transform.position + glowbridgePosition).z < bluePlatform.position.z)
			{
				bluePlatform.position += Vector3.forward * 2.5f * Time.deltaTime;
			}
			else
			{
				bluePlatform.position += Vector3.back * 2.5f * Time.deltaTime;
			}
		}
	}

	public void OnLock(SnapOnGlowstone.GlowstoneType type)
	{
		isLocked = true;
	}

	public void OnUnlock(SnapOnGlowstone.GlowstoneType type)
	{
		isLocked = false;
	}
}
