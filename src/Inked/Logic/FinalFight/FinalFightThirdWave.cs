/*
 * Runs a three-phase attack inside a box of triggerDimensions centred on this object. BeginWave
 * saves and starts LasersAttack, which chains into GasAttack, which in turn starts BuzzsawAttack
 * together with the WaitForBlackObject watcher. BuzzsawAttack repeats rounds until the watcher
 * sets blackUsed, then restarts itself and a new watcher, so the buzzsaw phase cycles until a
 * drawn wind object reaches the scalpel and calls EndWave. Lasers, buzzsaws and black charges are
 * parented to this transform so EndWave and ResetPuzzle can destroy them as children, while the
 * gas bus pool built in Start is parked far below instead. Start must run before any call that
 * touches that pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalFightThirdWave : MonoBehaviour
{
	// Public variables
	public Vector3 triggerDimensions;
	public GameObject laserPrefab;
	public GameObject gasbusPrefab;
	public GameObject buzzsawPrefab;
	public GameObject chargePrefab;
	public GameObject blackInkChargePrefab;
	public GameObject scalpel;
	[FMODUnity.EventRef]
	public string soundClip = "event:/Inked/Animation/Act 3/Boxcutter launch";
	/// <summary>
	/// Its listed parameter values are pushed onto its target emitter when the wave ends.
	/// </summary>
	public FMODUnity.EmitterRef emitterRef;
	public FinalFightEnd finalFightEnd;
	/// <summary>
	/// Played in alternation, each with its matching subtitle, whenever the watcher finds a drawn
	/// fire object.
	/// </summary>
	public AudioClip wrong1, wrong2;
	public Subtitle wrongSubtitle1, wrongSubtitle2;

	// Private variables
	private GameObject[] gasbuses;
	/// <summary>
	/// Sets both the gas bus pool size and the number of gas target points picked in GasAttack.
	/// </summary>
	private int gasbusesNumber = 10;
	/// <summary>
	/// Seconds waited after each gas wave, so 3 to 5 waves take 27 to 45 seconds.
	/// </summary>
	private float gasWaveDelay = 9.0f;
	/// <summary>
	/// gasLifetime and maxGasParticles are copied into each Gasplant once in Start, while gasSpeed
	/// is passed on every RunCircleOnce call.
	/// </summary>
	private float gasLifetime = 14.0f;
	private float gasSpeed = 2.5f;
	private int maxGasParticles = 200;
	/// <summary>
	/// Set by BeginWave and cleared only by EndWave, whose guard turns a second EndWave call into a
	/// no-op.
	/// </summary>
	private bool isInProgress;
	/// <summary>
	/// Set by the watcher on a fire detection and read by BuzzsawAttack only at the end of a round,
	/// so the current round always finishes first.
	/// </summary>
	private bool blackUsed;
	/// <summary>
	/// Flips on each fire detection and is never reset, so the two wrong clips keep alternating
	/// across rounds.
	/// </summary>
	private bool wrongClipPlayed;


	// Private functions
	private void Start()
	{
		// Each bus is spawned 1000 units below the origin with a random yaw and stays out of play
		// until GasAttack moves it; buses are not parented here, so child cleanup never destroys
		// them.
		gasbuses = new GameObject[gasbusesNumber];
		for (int i = 0; i < gasbusesNumber; i++)
		{
			gasbuses[i] = Instantiate(gasbusPrefab, 1000.0f * Vector3.down, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
			gasbuses[i].GetComponentInChildren<Gasplant>().gasplantType = Gasplant.GasplantType.Custom;
			gasbuses[i].GetComponentInChildren<Gasplant>().lifetime = gasLifetime;
			gasbuses[i].GetComponentInChildren<Gasplant>().maxParticles = maxGasParticles;
		}
	}

	// Public functions
	public void BeginWave()
	{
		isInProgress = true;
		InkedSaveLoad.SaveLocal();
		// LasersAttack is the only entry point; every later phase is started from inside the
		// chain.
		StartCoroutine(LasersAttack());
	}

	private void EndWave()
	{
		if (!isInProgress)
		{
			return;
		}
		isInProgress = false;
		// Stops every phase coroutine, including the watcher that calls this method; EndWaveIE is
		// started after the stop, so it keeps running.
		StopAllCoroutines();
		StartCoroutine(EndWaveIE());
		// Copies each stored parameter value from emitterRef onto its target emitter.
		for (int i = 0; i < emitterRef.Params.Length; i++)
		{
			emitterRef.Target.SetParameter(emitterRef.Params[i].Name, emitterRef.Params[i].Value);
		}
	}

	IEnumerator EndWaveIE()
	{
		// Player control, drawing and checkpoint restarts are switched off before the scalpel
		// sequence, so the player cannot act during it.
		InkedUI.ToggleCutsceneFade(true);
		DrawnObjects.DeleteAllObjects();
		InkedUI.SetCanRestartCheckpoint(false);
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		CreatorArms.FinalFightPen(false);
		int transformsNumber = transform.childCount;
		// Children are destroyed from the last index down, which clears any lasers, buzzsaws and
		// black charges still parented here.
		for (int i = transformsNumber - 1; i >= 0; i--)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		for (int i = 0; i < gasbusesNumber; i++)
		{
			gasbuses[i].transform.position = 1000.0f * Vector3.down;
		}

		// Play scalpel fly & kill
		FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
		Vector3 startScalpelPos = scalpel.transform.position;
		Vector3 endScalpelPos = CameraFollow.mainCamera.transform.position + 5.0f * CameraFollow.TowardsCamera(scalpel.transform.position);
		Quaternion startScalpelRot = scalpel.transform.rotation;
		Quaternion endScalpelRot = Quaternion.Euler(310f, 10f, 40f);
		// t advances by frame time, so each leg takes about one second; the loop stops just short
		// of 1, hence the explicit snap to the end pose afterwards.
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
		{
			scalpel.transform.position = Vector3.Lerp(startScalpelPos, endScalpelPos, t);
			scalpel.transform.rotation = Quaternion.Lerp(startScalpelRot, endScalpelRot, t);
			yield return null;
		}
		scalpel.transform.position = Vector3.Lerp(startScalpelPos, endScalpelPos, 1.0f);
		scalpel.transform.rotation = Quaternion.Lerp(startScalpelRot, endScalpelRot, 1.0f);
		yield return new WaitForSeconds(2.0f);
		// Sits between the outward leg and the return leg, and each leg is followed by a
		// two-second pause, about six seconds in all before BeginEnding.
		CreatorArms.HandDeath(true);
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
		{
			scalpel.transform.position = Vector3.Lerp(endScalpelPos, startScalpelPos, t);
			scalpel.transform.rotation = Quaternion.Lerp(endScalpelRot, startScalpelRot, t);
			yield return null;
		}
		scalpel.transform.position = Vector3.Lerp(endScalpelPos, startScalpelPos, 1.0f);
		scalpel.transform.rotation = Quaternion.Lerp(endScalpelRot, startScalpelRot, 1.0f);
		yield return new WaitForSeconds(2.0f);

		// Start fight end which will revive samuel in the same place
		finalFightEnd.BeginEnding();
	}

	IEnumerator LasersAttack()
	{
		yield return new WaitForSeconds(5.0f);
		CreatorArms.FinalFightPen(true);
		CreatorArms.SetFinalFightParam(1.0f, -1.0f);

		// Create charge start positions
		int laserNumber = 10;
		Vector2[] chargeStartPosition = new Vector2[laserNumber];
		Vector3[] chargeWorldPosition = new Vector3[laserNumber];
		for (int i = 0; i < chargeStartPosition.Length; i++)
		{
			// Samples uniformly within half the box width and depth; for example, a 20 by 10 box
			// gives X in -10..10 and Z in -5..5 around transform.position, 0.01 higher.
			float randomX = UnityEngine.Random.Range(-triggerDimensions.x * 0.5f, triggerDimensions.x * 0.5f);
			float randomZ = UnityEngine.Random.Range(-triggerDimensions.z * 0.5f, triggerDimensions.z * 0.5f);
			chargeWorldPosition[i] = transform.position + new Vector3(randomX, 0.01f, randomZ);

			// Calculate charge screen param
			Vector2 randomPos = CalculateFightParam(chargeWorldPosition[i]);
			chargeStartPosition[i] = new Vector2(randomPos.x, randomPos.y);
		}

		// Create charges
		GameObject[] lasers = new GameObject[laserNumber];
		// Each laser takes 0.5 + 0.3 + 1.0 = 1.8 s, so all ten are placed about 18 s after the pen
		// appears.
		for (int i = 0; i < laserNumber; i++)
		{
			// Create projectile
			CreatorArms.FinalFightPenStab();
			yield return new WaitForSeconds(0.5f);

			// Create creation projectile
			Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
			// The ink projectile starts where a ray along the negated TowardsCamera direction
			// first hits; if nothing is hit, it starts at the pen position.
			Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
			RaycastHit hit;
			if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
			{
				inkStartPosition = hit.point;
			}
			GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
			projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, chargeWorldPosition[i], 0.0f, false, 0);

			// Create laser
			yield return new WaitForSeconds(0.3f);
			lasers[i] = Instantiate(laserPrefab);			
			lasers[i].transform.position = chargeWorldPosition[i];
			// Aimed at Samuel's position at spawn time, then turned 270 degrees about world Y;
			// RotateLaser then adds a further -20 degree offset.
			lasers[i].transform.LookAt(Samuel.samuelTran.position);
			lasers[i].transform.Rotate(0f, 270f, 0f, Space.World);
			lasers[i].GetComponent<Laser>().startDelay = 2.0f;
			lasers[i].GetComponent<Laser>().onDuration = 20.0f;
			lasers[i].GetComponent<Laser>().offDuration = 0.0f;
			// Parenting lets EndWave and ResetPuzzle destroy the laser as a child.
			lasers[i].transform.SetParent(transform);

			// Rotate the laser
			StartCoroutine(RotateLaser(lasers[i]));

			// Wait until end
			yield return new WaitForSeconds(1.0f);
		}
		CreatorArms.FinalFightPen(false);
		yield return new WaitForSeconds(3.0f);
		// Lasers that were already destroyed compare equal to null and are skipped.
		for (int i = 0; i < laserNumber; i++)
		{
			if (lasers[i] != null)
			{
				Destroy(lasers[i]);
				lasers[i] = null;
			}
		}
		yield return new WaitForSeconds(3.0f);
		StartCoroutine(GasAttack());
	}

	IEnumerator GasAttack()
	{
		yield return new WaitForSeconds(5.0f);
		// Create charge end positions
		Vector3[] finalChargePositions = new Vector3[gasbusesNumber];
		for (int i = 0; i < gasbusesNumber; i++)
		{
			float randomX = UnityEngine.Random.Range(-triggerDimensions.x * 0.5f, triggerDimensions.x * 0.5f);
			float randomZ = UnityEngine.Random.Range(-triggerDimensions.z * 0.5f, triggerDimensions.z * 0.5f);
			finalChargePositions[i] = transform.position + new Vector3(randomX, 0.01f, randomZ);
		}

		// Create charges
		yield return StartCoroutine(CreateProjectiles(finalChargePositions));

		// Move gas buses
		for (int i = 0; i < gasbusesNumber; i++)
		{
			// Each bus sits half a unit below its charge point, in the same index order as the
			// projectiles.
			gasbuses[i].transform.position = finalChargePositions[i] + 0.5f * Vector3.down;
		}
		yield return new WaitForSeconds(1.0f);

		// Do multiple charge waves
		int wavesNumber = UnityEngine.Random.Range(3, 6);
		for (int i = 0; i < wavesNumber; i++)
		{
			// Run gas projection randomly
			int gasCirclesNumber = UnityEngine.Random.Range(2, 3);
			for (int j = 0; j < gasCirclesNumber; j++)
			{
				// Indices are drawn independently, so one bus can be picked more than once in a
				// wave.
				int gasbusIndex = UnityEngine.Random.Range(0, gasbuses.Length);
				gasbuses[gasbusIndex].GetComponentInChildren<Gasplant>().RunCircleOnce(gasSpeed);
			}			
			yield return new WaitForSeconds(gasWaveDelay);
		}

		// End wave
		yield return new WaitForSeconds(5.0f);
		for (int i = 0; i < gasbusesNumber; i++)
		{
			gasbuses[i].transform.position = 1000.0f * Vector3.down;
		}
		yield return new WaitForSeconds(5.0f);
		// The watcher and the first buzzsaw run start in the same frame.
		StartCoroutine(WaitForBlackObject());
		StartCoroutine(BuzzsawAttack());
	}

	IEnumerator BuzzsawAttack()
	{
		// Set blackUsed
		blackUsed = false;

		CreatorArms.FinalFightPen(true);
		CreatorArms.SetFinalFightParam(1.0f, -1.0f);

		// index counts rounds within this run and is never reset, so the black charge can only
		// appear on the fourth round.
		int index = 0;
		while (true)
		{
			// Create charge end positions
			Vector3 chargeWorldPosition = Samuel.samuelTran.position;
			while (Vector3.Distance(Samuel.samuelTran.position, chargeWorldPosition) < 5.0f)
			{
				float randomX = UnityEngine.Random.Range(-triggerDimensions.x * 0.5f, triggerDimensions.x * 0.5f);
				float randomZ = UnityEngine.Random.Range(-triggerDimensions.z * 0.5f, triggerDimensions.z * 0.5f);
				chargeWorldPosition = transform.position + new Vector3(randomX, 0.01f, randomZ);
			}

			// Create charge
			CreatorArms.FinalFightPenStab();
			yield return new WaitForSeconds(0.5f);

			// Create creation projectile
			Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
			Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
			RaycastHit hit;
			if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
			{
				inkStartPosition = hit.point;
			}
			GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
			projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, chargeWorldPosition, 0.0f, false, 0);

			// Create black charge
			if (index == 3 && ObjectsScript.ChargesLeft(3) == 0)
			{
				Vector3 chargePosition = transform.position + new Vector3(triggerDimensions.x * 0.5f, 0.01f, triggerDimensions.z * 0.5f);
				float maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePosition);
				Vector3 chargePositionCandidate = transform.position + new Vector3(-triggerDimensions.x * 0.5f, 0.01f, triggerDimensions.z * 0.5f);
				if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance)
				{
					maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
					chargePosition = chargePositionCandidate;
				}
				chargePositionCandidate = transform.position + new Vector3(triggerDimensions.x * 0.5f, 0.01f, -triggerDimensions.z * 0.5f);
				if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance)
				{
					maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
					chargePosition = chargePositionCandidate;
				}
				chargePositionCandidate = transform.position + new Vector3(-triggerDimensions.x * 0.5f, 0.01f, -triggerDimensions.z * 0.5f);
				if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance)
				{
					maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
					chargePosition = chargePositionCandidate;
				}
				StartCoroutine(CreateBlackCharge(chargePosition));
			}

			// Create buzzsaw projectiles
			yield return new WaitForSeconds(0.3f);
			// Eight directions times three parallel lanes 0.5 units apart make 24 buzzsaws per
			// round; the diagonals are not normalised (length about 1.414), so those saws travel
			// about 84.9 units instead of 60.
			Vector3[] directions = new Vector3[] {
				Vector3.forward, Vector3.back, Vector3.left, Vector3.right,
				Vector3.forward + Vector3.right, Vector3.forward + Vector3.left, Vector3.back + Vector3.right, Vector3.back + Vector3.left
			};
			foreach (Vector3 direction in directions)
			{
				Vector3 rightDirection = (Quaternion.Euler(0.0f, 90.0f, 0.0f) * direction).normalized;
				StartCoroutine(CreateBuzzsaws(chargeWorldPosition, direction));
				StartCoroutine(CreateBuzzsaws(chargeWorldPosition + rightDirection * 0.5f, direction));
				StartCoroutine(CreateBuzzsaws(chargeWorldPosition - rightDirection * 0.5f, direction));				
			}
			// A full round lasts 1.8 s, and blackUsed is checked only after it.
			yield return new WaitForSeconds(1.0f);
			index ++;

			if (blackUsed)
			{
				break;
			}
		}

		yield return new WaitForSeconds(3.0f);
		CreatorArms.FinalFightPen(false);
		yield return new WaitForSeconds(3.0f);
		// The watcher exits after a fire detection, so a fresh one is started for each new run.
		StartCoroutine(WaitForBlackObject());
		StartCoroutine(BuzzsawAttack());
	}
	
	/// <summary>
	/// A destroyed GameObject compares equal to null, so the sweep ends with the laser; the first
	/// laser lives about 20 s at 2 degrees per second and ends roughly 20 degrees past its aim.
	/// </summary>
	IEnumerator RotateLaser(GameObject laser)
	{
		laser.transform.Rotate(0f, -20f, 0f, Space.World);
		while (laser != null)
		{
			laser.transform.Rotate(0f, 2.0f * Time.deltaTime, 0f, Space.World);
			yield return null;
		}
	}

	/// <summary>
	/// All projectiles start from one stab point, and the method ends 0.3 s after they launch, so
	/// the caller waits 0.9 s.
	/// </summary>
	IEnumerator CreateProjectiles(Vector3[] finalChargePositions)
	{
		// Create projectile
		CreatorArms.Stab();
		yield return new WaitForSeconds(0.6f);

		// Create creation projectile
		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
		RaycastHit hit;
		if (Physics.Raycast(inkStartPosition, raycastDirection, out hit))
		{
			inkStartPosition = hit.point;
		}
		for (int i = 0; i < finalChargePositions.Length; i++)
		{
			GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
			projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, finalChargePositions[i], 0.0f, false, 0);
		}
		yield return new WaitForSeconds(0.3f);
	}

	/// <summary>
	/// Fades in over 0.5 s as _Level falls from 1 to 0, moves 60 times buzzsawDirection over about
	/// 6.7 s (t grows by 0.15 per second), fades out over 0.5 s, then destroys the saw.
	/// </summary>
	IEnumerator CreateBuzzsaws(Vector3 buzzsawPosition, Vector3 buzzsawDirection)
	{
		GameObject buzzsaw = Instantiate(buzzsawPrefab, buzzsawPosition, Quaternion.LookRotation(buzzsawDirection));
		buzzsaw.transform.SetParent(transform);
		buzzsaw.GetComponent<Buzzsaw>().positionOffset = Vector3.zero;
		buzzsaw.GetComponent<Buzzsaw>().waitTime = 100.0f;
		for (float t = 0.0f; t < 1.0f; t += 2.0f * Time.deltaTime)
		{
			foreach (Renderer r in buzzsaw.GetComponentsInChildren<Renderer>())
			{
				// Reading material gives each renderer its own material instance.
				r.material.SetFloat("_Level", 1.0f - t);
			}
			yield return null;
		}
		Vector3 startPos = buzzsaw.transform.position;
		Vector3 endPos = buzzsaw.transform.position + 60.0f * buzzsawDirection;
		for (float t = 0.0f; t < 1.0f; t += 0.15f * Time.deltaTime)
		{
			buzzsaw.transform.position = Vector3.Lerp(startPos, endPos, t);
			yield return null;
		}
		for (float t = 0.0f; t < 1.0f; t += 2.0f * Time.deltaTime)
		{
			foreach (Renderer r in buzzsaw.GetComponentsInChildren<Renderer>())
			{
				r.material.SetFloat("_Level", t);
			}
			yield return null;
		}
		Destroy(buzzsaw);
	}

	IEnumerator CreateBlackCharge(Vector3 startPosition)
	{
		// Create projectile
		GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);

		// Create start position
		Vector3 offset = transform.position - startPosition;
		offset.y = 0.0f;
		offset.Normalize();
		projectile.GetComponent<ObjectCreationProjectile>().Setup(startPosition, startPosition + 7.0f * offset, 0.0f, false, 3);

		// Create black charge
		yield return new WaitForSeconds(0.3f);
		// Spawned 0.3 s later at the projectile's end point, 0.01 higher, and parented so cleanup
		// destroys it.
		GameObject blackCharge = Instantiate(blackInkChargePrefab, startPosition + 7.0f * offset + 0.01f * Vector3.up, blackInkChargePrefab.transform.rotation);
		blackCharge.transform.SetParent(transform);
	}

	private Vector2 CalculateFightParam(Vector3 worldPosition)
	{
		// Create screen param
		Vector3 screen = CameraFollow.mainCamera.WorldToScreenPoint(worldPosition);

		// Calculate screen param x
		float screenParamX = (2.0f * screen.x / Screen.width) - 1.0f;

		// Calculate screen param y
		float screenParamY = (2.0f * screen.y / Screen.height) - 1.0f;

		// Maps each screen axis to -1..1 and stretches X to -1.5..1.5; for example, x = 1440 on a
		// 1920-wide screen gives 0.5, returned as 0.75, while off-screen points fall outside these
		// ranges.
		return new Vector2(screenParamX * 1.5f, screenParamY);
	}

	IEnumerator WaitForBlackObject()
	{
		while (true)
		{
			// Polls every frame, checking fire before wind; FindObjectOfType returns only one
			// object of each type.
			DrawnRealFire realFire = FindObjectOfType<DrawnRealFire>();
			// Marking the fire as used stops it from triggering again, and the loop ends after
			// this one detection.
			if (realFire != null && !realFire.IsUsed())
			{
				realFire.SetIsUsed();
				blackUsed = true;
				if (!wrongClipPlayed)
				{
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong1, 1.0f);
					wrongSubtitle1.Show();
				}
				else
				{
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong2, 1.0f);
					wrongSubtitle2.Show();
				}
				// For example, the first fire plays wrong1, the second wrong2 and the third wrong1
				// again.
				wrongClipPlayed = !wrongClipPlayed;
				break;
			}

			DrawnRealWind realWind = FindObjectOfType<DrawnRealWind>();
			if (realWind != null && !realWind.IsUsed())
			{
				realWind.SetIsUsed();
				Vector3 startWindPos = realWind.transform.position;
				// Pulls the wind toward the scalpel over about one second, stopping early if it
				// reports its action done; EndWave follows either way.
				for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
				{
					if (realWind.IsActionDone())
					{
						break;
					}
					realWind.transform.position = Vector3.Lerp(startWindPos, scalpel.transform.position, t);
					yield return null;
				}
				EndWave();
			}
			yield return null;
		}
	}

	// Getters
	public bool IsInProgress()
	{
		return isInProgress;
	}

	// Setters
	public void ResetPuzzle(bool newIsInProgress)
	{
		// Does the same cleanup as EndWave, but without the fade, the control lockout or the
		// scalpel sequence.
		StopAllCoroutines();
		CreatorArms.FinalFightPen(false);
		int transformsNumber = transform.childCount;
		for (int i = transformsNumber - 1; i >= 0; i--)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		for (int i = 0; i < gasbusesNumber; i++)
		{
			gasbuses[i].transform.position = 1000.0f * Vector3.down;
		}
		if (newIsInProgress)
		{
			// Restarts from the laser phase through BeginWave, which saves again.
			BeginWave();
		}
	}
}
