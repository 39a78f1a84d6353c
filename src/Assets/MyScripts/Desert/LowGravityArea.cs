/*
 * Sets global gravity to zero while the area is active and Samuel is inside its box. On entry it
 * also tells his controller and pauses every factory spawner; leaving or deactivating the area
 * undoes all three. isIn makes each change happen once per crossing.
 */
using UnityEngine;

public class LowGravityArea : MonoBehaviour
{
	public Vector3 triggerPosition, triggerDimensions;
	public bool isAreaActive;
	Bounds triggerBounds;
	bool isIn;
	Vector3 originalGravity;

	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		// Gravity is recorded at start and later restored to this value.
		originalGravity = Physics.gravity;
	}

	void Update()
	{
		if (isAreaActive && !isIn && triggerBounds.Contains(Samuel.samuelTran.position))
		{
			isIn = true;
			Physics.gravity = Vector3.zero;
			Samuel.samuelController.IsLowGravity(true);

			foreach (FactoryLineObjectSpawn factory in FindObjectsOfType<FactoryLineObjectSpawn>())
				factory.ToggleWorking(false);
		}
		else if (isIn && (!isAreaActive || !triggerBounds.Contains(Samuel.samuelTran.position)))
		{
			isIn = false;
			Physics.gravity = originalGravity;
			Samuel.samuelController.IsLowGravity(false);

			foreach (FactoryLineObjectSpawn factory in FindObjectsOfType<FactoryLineObjectSpawn>())
				factory.ToggleWorking(true);
		}
	}

	void OnDestroy()
	{
		// Physics.gravity is global, so it is restored here even when the object goes away while
		// Samuel is inside.
		Physics.gravity = originalGravity;
	}
}
