/*
 * Spreads fire across an object and then burns it down. A coroutine polls an overlap box every
 * burnSpreadDelay seconds. It ignites once enough FireBurning components, plus any drawn fire
 * inside the box, are present. On later passes each active fire spawns a new fire at the nearest
 * free child of "FirePositions". When every position burns, BurnDown shrinks the object and
 * disables its colliders halfway through. It then puts out the fires and, if asked, destroys the
 * object. fireGameObject and isBurning are indexed by the same child order.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class BurnableObject : MonoBehaviour, IBurnable
{
	public Vector3 burnAreaPosition;
	[Range(0.1f, 1)] public float burnSpreadDelay = 0.5f;
	[Range(0.1f, 2)] public float fireGrowDelay = 1;
	public float burnDownDelay = 2;
	public float burnDownTime = 3;
	public float objectHeightOffset = 0.5f;
	public int firesNeededToBurn = 1;
	public bool burnScaleOnlyY = true;
	public Vector3 burnFinalScale = new Vector3(0.8f, 0.2f, 0.8f);
	public Vector3 burnAreaDimensions = Vector3.one;
	public bool showBurnArea = true;
	public bool showFirePositions = true;
	public bool newFireSetParent;
	public bool newFireFallDown = true;
	public bool canDrawFireInsideObject = true;
	public bool newFireMute;
	public bool destroyWhenBurned;
	int firesNumber;
	Transform firesTran;
	bool burnDownStarted;
	Coroutine runningIE;
	/// <summary>
	/// One slot per FirePositions child; a slot is filled as soon as its fire is spawned, before
	/// that fire counts as burning.
	/// </summary>
	[HideInInspector] public GameObject[] fireGameObject;
	/// <summary>
	/// Becomes true for a slot only after fireGrowDelay, and FindNearestFirePosition skips those
	/// slots.
	/// </summary>
	bool[] isBurning;
	int numBurning;
	[HideInInspector] public bool startedBurning;
	[HideInInspector] public bool doneBurning;
	public FMODUnity.StudioEventEmitter burnDownEvent;

	void Start()
	{
		firesTran = transform.Find("FirePositions");
		firesNumber = firesTran.childCount;
		isBurning = new bool[firesNumber];
		fireGameObject = new GameObject[firesNumber];

		// OnEnable runs before Start and has already started a loop, so the old one is stopped to
		// keep exactly one polling loop alive.
		if (runningIE != null) StopCoroutine(runningIE);
		runningIE = StartCoroutine(CheckForFires());

		if (objectHeightOffset != 0 && GetComponent<Rigidbody>() != null)
			Debug.LogError(gameObject.name + ": Variable 'objectHeightOffset' need to be 0f for dynamic objects");
	}

    void OnEnable()
    {
		if (runningIE != null) StopCoroutine(runningIE);
		runningIE = StartCoroutine(CheckForFires());
    }

	public IEnumerator CheckForFires()
	{
		yield return null;
		while (true)
		{
			// OverlapBox takes half extents, so the dimensions are halved here, while the Bounds
			// checks below take the full size.
			Collider[] colliders = Physics.OverlapBox(transform.position + burnAreaPosition, burnAreaDimensions / 2, transform.rotation);
			// Spreading starts only on the pass after ignition, so the igniting pass does nothing
			// but set the flag.
			bool startedBurningThisFrame = false;

			if (!startedBurning)
			{
				int numberOfFires = 0;
				foreach (Collider col in colliders)
					numberOfFires += col.gameObject.GetComponents<FireBurning>().Length;

				Bounds burnAreaBounds = new Bounds(transform.position + burnAreaPosition, burnAreaDimensions);
				if (Fire.DrawnFire() != null && burnAreaBounds.Contains(Fire.DrawnFire().transform.position))
					numberOfFires++;

				if (numberOfFires >= firesNeededToBurn)
				{
					startedBurning = true;
					startedBurningThisFrame = true;
				}
			}

			if (startedBurning && !startedBurningThisFrame)
			{
				foreach (Collider col in colliders)
					foreach (FireBurning fb in col.gameObject.GetComponents<FireBurning>())
						if (fb.canBurn)
						{
							int index = FindNearestFirePosition(fb.transform.position);
							StartCoroutine(StartFire(index));
						}

				// FIX: this is done because the "Fire Drawing" is not on a fire prefab (fire pool),
				// first the fire is instatiated and the trigger event ends (so no "OnTriggerExit"), but after the fire is instatiated, the "OnTriggerEnter" detects the fire
				Bounds burnAreaBounds = new Bounds(transform.position + burnAreaPosition, burnAreaDimensions);
				if (Fire.DrawnFire() != null && burnAreaBounds.Contains(Fire.DrawnFire().transform.position))
				{
					int index = FindNearestFirePosition(Fire.DrawnFire().transform.position);
					StartCoroutine(StartFire(index));
				}

				// The loop ends once every position has finished growing; BurnDown then takes
				// over.
				if (numBurning == firesNumber)
				{
					StartCoroutine(BurnDown());
					break;
				}
			}

			yield return new WaitForSeconds(burnSpreadDelay);
		}
	}

	public IEnumerator StartFire(int index)
	{
		if (index < 0 || index >= firesNumber)
			yield break;

		// A slot that already holds a spawned fire is left alone. Each pass can call this again
		// for the same position while that fire is still growing.
		if (fireGameObject[index] != null)
			yield break;

		fireGameObject[index] = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.desertFirePrefab, firesTran.GetChild(index).position, Quaternion.identity);
		FireBurning fb = fireGameObject[index].GetComponent<FireBurning>();
		fb.fallDown = newFireFallDown;
		if (newFireSetParent)
			fireGameObject[index].transform.SetParent(transform);
		if (newFireMute)
		{
		}

		RaycastHit hitFloor;
		// Drops the fire onto whatever lies below it and lifts it 0.05 units so it sits just above
		// the surface.
		if (Physics.Raycast(fireGameObject[index].transform.position, Vector3.down, out hitFloor))
			fireGameObject[index].transform.position = hitFloor.point + 0.05f * Vector3.up;

		yield return new WaitForSeconds(fireGrowDelay);

		numBurning++;
		isBurning[index] = true;
		// Only a fire that has grown counts as burning and may spread further.
		fireGameObject[index].GetComponent<FireBurning>().canBurn = true;
	}

	public IEnumerator ExtinguishFire(int index)
	{
		if (index < 0 || index >= firesNumber)
			yield break;

		// Emission is turned off first so the particles already alive can fade before the object
		// is destroyed.
		foreach (ParticleSystem ps in fireGameObject[index].GetComponentsInChildren<ParticleSystem>())
		{
			ParticleSystem.EmissionModule psEmission = ps.emission;
            psEmission.enabled = false;
		}

		yield return new WaitForSeconds(1f);

        Destroy(fireGameObject[index]);
	}

	public IEnumerator BurnDown()
	{
		yield return new WaitForSeconds(burnDownDelay);

		burnDownStarted = true;

		// Reached only when numBurning equals firesNumber, so every slot holds a fire here.
		for (int i = 0; i < firesNumber; i++)
			fireGameObject[i].GetComponent<FireBurning>().fallDown = false;

		transform.position += 0.01f * Vector3.up;
		yield return null;
		yield return null;

		Vector3 startScale = transform.localScale;
		Vector3 endScale = burnFinalScale;

		Vector3 startPos = transform.position;
		Vector3 endPos = startPos + Vector3.down * objectHeightOffset;

		bool colliderOn = true;
		// The step is deltaTime / burnDownTime, so the shrink takes about burnDownTime seconds.
		// With 3 s, the halfway point comes at about 1.5 s.
		for (float i = 0; i < 1; i += Time.deltaTime / burnDownTime)
		{
			// burnFinalScale is an absolute local scale, not a factor of the starting scale.
			transform.localScale = Vector3.Lerp(startScale, endScale, i);
			if (objectHeightOffset != 0)
				transform.position = Vector3.Lerp(startPos, endPos, i);

			// Past the halfway point, and only once, the object is marked done, all child
			// colliders are turned off and the burn-down event plays.
			if (colliderOn && i > 0.5f)
			{
				colliderOn = false;
				doneBurning = true;

				foreach (Collider c in GetComponentsInChildren<Collider>())
					c.enabled = false;

				if (burnDownEvent != null) burnDownEvent.Play();
			}

			yield return null;
		}

		ExtinguishAllFires();

		yield return new WaitForSeconds(2);

		if (destroyWhenBurned)
		{
			Destroy(gameObject);
		}
	}

	public void ExtinguishAllFires()
	{
		for (int i = 0; i < isBurning.Length; i++)
			if (isBurning[i])
				StartCoroutine(ExtinguishFire(i));
	}

	public int FindNearestFirePosition(Vector3 pos)
	{
		// Returns -1 when there are no positions or every position burns; StartFire ignores -1.
		if (firesNumber == 0)
			return -1;

		int index = -1;
		float minDist = 99999f;
		for (int i = 0; i < firesNumber; i++)
		{
			if (isBurning[i])
				continue;

			float curDist = Vector3.Distance(pos, firesTran.GetChild(i).position);
			if (curDist < minDist)
			{
				index = i;
				minDist = curDist;
			}
		}

		return index;
	}

	public bool CanDrawFireInsideObject()
	{
		return canDrawFireInsideObject;
	}

	public bool IsAllBurning()
	{
		// An object with no fire positions counts as all burning.
		foreach (bool b in isBurning)
			if (!b)
				return false;

		return true;
	}

	public bool BurnDownStarted()
	{
		return burnDownStarted;
	}

	public bool StartedBurning()
	{
		// True only after ignition and after at least one spawned fire has finished growing.
		return startedBurning && numBurning > 0;
	}
}
