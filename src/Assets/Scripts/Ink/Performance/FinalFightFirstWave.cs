/*
 * Runs the first wave of the final fight, alternating bus and laser phases until the player ends
 * it. BeginWave saves and starts BusesAttack. That phase sows 20 ink charges at random points in
 * the triggerDimensions rectangle, spawns buses from them for 20 s, and then starts LasersAttack.
 * The laser phase fires six lasers and then waits in WaitForBlackObject. A drawn fire calls
 * EndWave, which starts the second wave. A drawn wind plays a "wrong" clip, and the cycle returns
 * to buses. Everything spawned is parented to this transform, so EndWaveIE and ResetPuzzle clean
 * up by destroying its children.
 */
using System.Collections;
using UnityEngine;

public class FinalFightFirstWave : MonoBehaviour {

	public Vector3 triggerDimensions;
	public GameObject chargePrefab;
	public GameObject blackInkChargePrefab;
	public GameObject busPrefab;
	public GameObject laserPrefab;
	public FinalFightSecondWave finalFightSecondWave;
	public FMODUnity.EmitterRef emitterRef;
	public AudioClip wrong1;
	public AudioClip wrong2;
	public Subtitle wrongSubtitle1;
	public Subtitle wrongSubtitle2;

	/// <summary>
	/// Guards EndWave so that only its first call per run has an effect.
	/// </summary>
	private bool isInProgress;

	/// <summary>
	/// Alternates between the two wrong clips and subtitles on successive wind attempts.
	/// </summary>
	private bool wrongClipPlayed;

	/// <summary>
	/// The local save is written before any coroutine starts.
	/// </summary>
	public void BeginWave() {
		isInProgress = true;

		InkedSaveLoad.SaveLocal();

		StartCoroutine(BusesAttack());
	}

	/// <summary>
	/// StopAllCoroutines comes before StartCoroutine, so the bus and laser phases stop and
	/// EndWaveIE is not cut off by it.
	/// </summary>
	private void EndWave() {
		if (!isInProgress) {
			return;
		}

		isInProgress = false;

		StopAllCoroutines();
		StartCoroutine(EndWaveIE());

		// Pushes each configured parameter name and value of emitterRef onto its target emitter.
		for (int i = 0; i < emitterRef.Params.Length; i++) {
			emitterRef.Target.SetParameter(emitterRef.Params[i].Name, emitterRef.Params[i].Value);
		}
	}

	private IEnumerator EndWaveIE() {
		finalFightSecondWave.BeginWave();

		CreatorArms.FinalFightPenBurn();

		// Children are destroyed one frame after the second wave and the pen burn have started.
		yield return null;

		int children = transform.childCount;
		for (int i = children - 1; i >= 0; i--) {
			Destroy(transform.GetChild(i).gameObject);
		}

		CreatorArms.FinalFightPen(false);
	}

	private IEnumerator BusesAttack() {
		int chargesNumber = 20;
		Vector3[] finalChargePositions = new Vector3[chargesNumber];
		for (int i = 0; i < finalChargePositions.Length; i++) {
			float randomX = Random.Range(-triggerDimensions.x * 0.5f, triggerDimensions.x * 0.5f);
			float randomZ = Random.Range(-triggerDimensions.z * 0.5f, triggerDimensions.z * 0.5f);
			// Each point lies in the rectangle centred on this transform, 0.01 above it. With
			// triggerDimensions (10, 0, 6), x falls in [-5, 5] and z in [-3, 3].
			finalChargePositions[i] = transform.position + new Vector3(randomX, 0.01f, randomZ);
		}

		float duration = 20f;
		float spawnDelay = 1f;
		float lifetime = 10f;

		yield return StartCoroutine(CreateCharges(finalChargePositions, duration));

		float startTime = Time.time;
		int index = 0;
		// Buses come round-robin from the charge points, one per spawnDelay. A point within 5
		// units of Samuel is skipped at the cost of a single frame, so over 20 s at most about 20
		// buses appear.
		while (Time.time - startTime < duration) {
			if (Vector3.Distance(Samuel.samuelTran.position, finalChargePositions[index]) < 5f) {
				index = (index + 1) % finalChargePositions.Length;
				yield return null;
				continue;
			}
			StartCoroutine(CreateBus(finalChargePositions[index], lifetime));
			index = (index + 1) % finalChargePositions.Length;
			yield return new WaitForSeconds(spawnDelay);
		}

		yield return new WaitForSeconds(10f);

		// The laser phase is started rather than awaited, so this coroutine ends here.
		StartCoroutine(LasersAttack());
	}

	private IEnumerator LasersAttack() {
		CreatorArms.FinalFightPen(true);
		CreatorArms.SetFinalFightParam(1f, -1f);

		int laserNumber = 6;
		Vector2[] chargeStartPosition = new Vector2[laserNumber];
		Vector3[] chargeWorldPosition = new Vector3[laserNumber];
		for (int i = 0; i < chargeStartPosition.Length; i++) {
			float randomX = Random.Range(-triggerDimensions.x * 0.5f, triggerDimensions.x * 0.5f);
			float randomZ = Random.Range(-triggerDimensions.z * 0.5f, triggerDimensions.z * 0.5f);
			chargeWorldPosition[i] = transform.position + new Vector3(randomX, 0.01f, randomZ);
			Vector2 randomPos = CalculateFightParam(chargeWorldPosition[i]);
			chargeStartPosition[i] = new Vector2(randomPos.x, randomPos.y);
		}

		GameObject[] lasers = new GameObject[laserNumber];
		for (int i = 0; i < laserNumber; i++) {
			// Each laser needs a pen stab and a 0.5 s wait. The ink start is then pushed along a
			// ray away from the camera onto the first surface hit, and a projectile flies from
			// there to the laser's point.
			CreatorArms.FinalFightPenStab();
			yield return new WaitForSeconds(0.5f);
			Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
			
			Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
			RaycastHit hit;
			if (Physics.Raycast(inkStartPosition, raycastDirection, out hit)) {
				inkStartPosition = hit.point;
			}

			GameObject projectile = Instantiate<GameObject>(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
			projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, chargeWorldPosition[i], 0f, false);

			// laserNumber * 3 / 4 is integer math, 18 / 4 = 4, so this runs on the fifth laser. It
			// fires only when ObjectsScript.ChargesLeft(3) is 0. Of the rectangle's four corners,
			// the one farthest from Samuel is chosen for the black charge.
			if (i == laserNumber * 3 / 4 && ObjectsScript.ChargesLeft(3) == 0) {
				Vector3 chargePosition = transform.position + new Vector3(triggerDimensions.x * 0.5f, 0.01f, triggerDimensions.z * 0.5f);
				float maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePosition);
				Vector3 chargePositionCandidate = transform.position + new Vector3(-triggerDimensions.x * 0.5f, 0.01f, triggerDimensions.z * 0.5f);
				if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance) {
					maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
					chargePosition = chargePositionCandidate;
				}
				chargePositionCandidate = transform.position + new Vector3(triggerDimensions.x * 0.5f, 0.01f, -triggerDimensions.z * 0.5f);
				if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance) {
					maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
					chargePosition = chargePositionCandidate;
				}
				chargePositionCandidate = transform.position + new Vector3(-triggerDimensions.x * 0.5f, 0.01f, -triggerDimensions.z * 0.5f);
				if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance) {
					maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
					chargePosition = chargePositionCandidate;
				}
				StartCoroutine(CreateBlackCharge(chargePosition));
			}

			yield return new WaitForSeconds(0.3f);

			// Each laser is aimed at Samuel, then turned 270 degrees about Y. It starts after 2 s,
			// stays on for 20 s with no off time, and is parented here for cleanup.
			lasers[i] = Instantiate<GameObject>(laserPrefab);
			lasers[i].transform.position = chargeWorldPosition[i];
			lasers[i].transform.LookAt(Samuel.samuelTran.position);
			lasers[i].transform.Rotate(0f, 270f, 0f);
			lasers[i].GetComponent<Laser>().startDelay = 2f;
			lasers[i].GetComponent<Laser>().onDuration = 20f;
			lasers[i].GetComponent<Laser>().offDuration = 0f;
			lasers[i].transform.SetParent(transform);

			StartCoroutine(RotateLaser(lasers[i]));

			yield return new WaitForSeconds(1f);
		}

		// The code below runs only when WaitForBlackObject returns, which its wind branch does by
		// breaking out. The lasers are then removed, and the bus phase starts again after 3 + 3 s.
		yield return StartCoroutine(WaitForBlackObject());

		CreatorArms.FinalFightPen(false);

		yield return new WaitForSeconds(3f);

		for (int i = 0; i < laserNumber; i++) {
			if (lasers[i] != null) {
				Destroy(lasers[i]);
				lasers[i] = null;
			}
		}

		yield return new WaitForSeconds(3f);

		StartCoroutine(BusesAttack());
	}

	/// <summary>
	/// Polls every frame for a DrawnRealFire or DrawnRealWind that is not yet used, and marks it
	/// used so it is handled once. It drags the object for up to one second toward the world point
	/// under 80% width and 20% height of the screen, for example (1536, 216) at 1920x1080. The drag
	/// stops early when the object's action is done.
	/// </summary>
	private IEnumerator WaitForBlackObject() {
		while (true) {
			DrawnRealFire realFire = FindObjectOfType<DrawnRealFire>();
			if (realFire != null && !realFire.IsUsed()) {
				realFire.SetIsUsed();
				Vector3 startFirePos = realFire.transform.position;
				Vector2 screenPosition = new Vector2(Screen.width * 0.8f, Screen.height * 0.2f);
				float i = 0f;
				while (i < 1f) {
					if (realFire.IsActionDone()) {
						break;
					}
					// The target is recomputed every frame and falls back to the world origin when
					// the camera ray hits nothing.
					realFire.transform.position = Vector3.Lerp(startFirePos, CalculateWorldPosition(screenPosition), i);
					yield return null;
					i += Time.deltaTime;
				}
				EndWave();
			}
			DrawnRealWind realWind = FindObjectOfType<DrawnRealWind>();
			if (realWind != null && !realWind.IsUsed()) {
				realWind.SetIsUsed();
				Vector3 startWindPos = realWind.transform.position;
				Vector2 screenPosition = new Vector2(Screen.width * 0.8f, Screen.height * 0.2f);
				float i = 0f;
				while (i < 1f) {
					if (realWind.IsActionDone()) {
						break;
					}
					realWind.transform.position = Vector3.Lerp(startWindPos, CalculateWorldPosition(screenPosition), i);
					yield return null;
					i += Time.deltaTime;
				}

				// The flag flips after every wind attempt, so wrong1 and wrong2 take turns.
				if (!wrongClipPlayed) {
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong1);
					wrongSubtitle1.Show();
				}
				else {
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong2);
					wrongSubtitle2.Show();
				}
				wrongClipPlayed = !wrongClipPlayed;

				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// All charges share one stab and one ink start point. The charges appear 0.3 s after the
	/// projectiles and grow from zero scale at 2 per second, about 0.5 s. Their removal is then
	/// scheduled without waiting.
	/// </summary>
	private IEnumerator CreateCharges(Vector3[] finalChargePositions, float duration) {
		CreatorArms.Stab();
		yield return new WaitForSeconds(0.6f);
		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
			
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
		RaycastHit hit;
		if (Physics.Raycast(inkStartPosition, raycastDirection, out hit)) {
			inkStartPosition = hit.point;
		}

		for (int i = 0; i < finalChargePositions.Length; i++) {
			GameObject projectile = Instantiate<GameObject>(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
			projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, finalChargePositions[i], 0f, false);
		}

		yield return new WaitForSeconds(0.3f);

		GameObject[] inkCharges = new GameObject[finalChargePositions.Length];
		for (int i = 0; i < finalChargePositions.Length; i++) {
			inkCharges[i] = (GameObject)Instantiate(chargePrefab, finalChargePositions[i], chargePrefab.transform.rotation);
			inkCharges[i].transform.SetParent(transform);
		}
		float j = 0f;
		while (j < 1f) {
			for (int i = 0; i < finalChargePositions.Length; i++) {
				inkCharges[i].transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, j);
			}
			yield return null;
			j += 2f * Time.deltaTime;
		}

		StartCoroutine(DestroyCharges(inkCharges, duration));
	}

	/// <summary>
	/// After duration seconds, the alpha of the first charge's material colour is faded to 0 over
	/// about 5 s. The same colour is written to every charge, and then they are all destroyed.
	/// </summary>
	private IEnumerator DestroyCharges(GameObject[] inkCharges, float duration) {
		yield return new WaitForSeconds(duration);
		Color startColor = inkCharges[0].GetComponent<Renderer>().material.color;
		Color endColor = startColor;
		endColor.a = 0f;
		float i = 0f;
		while (i < 1f) {
			Color c = Color.Lerp(startColor, endColor, i);
			for (int j = 0; j < inkCharges.Length; j++) {
				inkCharges[j].GetComponent<Renderer>().material.color = c;
			}
			yield return null;
			i += 0.2f * Time.deltaTime;
		}

		for (int k = 0; k < inkCharges.Length; k++) {
			if (inkCharges[k] != null) {
				Destroy(inkCharges[k]);
				inkCharges[k] = null;
			}
		}
	}

	/// <summary>
	/// The "_Level" float on every child renderer runs from 1 to 0 over about 0.5 s. Then the bus
	/// drives toward a point 60 units ahead, and it is crashed after lifetime seconds if it still
	/// exists.
	/// </summary>
	private IEnumerator CreateBus(Vector3 busPosition, float lifetime) {
		GameObject bus = (GameObject)Instantiate(busPrefab, busPosition, Quaternion.identity);
		bus.transform.SetParent(transform);
		bus.transform.LookAt(Samuel.samuelTran.position);
		float i = 0f;
		while (i < 1f) {
			foreach (Renderer r in bus.GetComponentsInChildren<Renderer>()) {
				r.material.SetFloat("_Level", 1f - i);
			}
			yield return null;
			i += 2f * Time.deltaTime;
		}
		foreach (Renderer r in bus.GetComponentsInChildren<Renderer>()) {
			r.material.SetFloat("_Level", 0f);
		}

		bus.GetComponent<Bus>().StartBus(bus.transform.position + 60f * bus.transform.forward, true);
		yield return new WaitForSeconds(lifetime);
		if (bus != null) {
			bus.GetComponent<Bus>().BusCrash();
			bus = null;
		}
	}

	/// <summary>
	/// A -20 degree offset is applied first, then a 2 degree per second yaw until the laser is
	/// destroyed; that is about 40 degrees over its 20 s on time.
	/// </summary>
	private IEnumerator RotateLaser(GameObject laser) {
		laser.transform.Rotate(0f, -20f, 0f);
		while (laser != null) {
			laser.transform.Rotate(0f, 2f * Time.deltaTime, 0f);
			yield return null;
		}
	}

	private IEnumerator CreateBlackCharge(Vector3 startPosition) {
		GameObject projectile = Instantiate<GameObject>(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
		// offset is the flattened unit vector from the chosen corner toward the wave centre. The
		// black charge lands 7 units inward from the corner and 0.01 above it, 0.3 s after its
		// projectile.
		Vector3 offset = transform.position - startPosition;
		offset.y = 0f;
		offset.Normalize();
		projectile.GetComponent<ObjectCreationProjectile>().Setup(startPosition, startPosition + 7f * offset, 0f, false, 3);
		yield return new WaitForSeconds(0.3f);
		GameObject blackCharge = (GameObject)Instantiate(blackInkChargePrefab, startPosition + 7f * offset + 0.01f * Vector3.up, blackInkChargePrefab.transform.rotation);
		blackCharge.transform.SetParent(transform);
	}

	/// <summary>
	/// Maps a world point to screen space scaled to [-1, 1] on both axes, with x then stretched by
	/// 1.5. The screen centre gives (0, 0) and the right edge gives x = 1.5.
	/// </summary>
	private Vector2 CalculateFightParam(Vector3 worldPosition) {
		Vector3 screenPosition = CameraFollow.mainCamera.WorldToScreenPoint(worldPosition);
		float x = 2f * screenPosition.x / Screen.width - 1f;
		float y = 2f * screenPosition.y / Screen.height - 1f;
		return new Vector2(x * 1.5f, y);
	}

	private Vector3 CalculateWorldPosition(Vector2 screenPosition) {
		Ray cameraRay = CameraFollow.mainCamera.ScreenPointToRay(screenPosition);
		RaycastHit raycastHit;
		if (Physics.Raycast(cameraRay, out raycastHit)) {
			return raycastHit.point;
		}
		return Vector3.zero;
	}

	public bool IsInProgress() {
		return isInProgress;
	}

	/// <summary>
	/// Stops every phase and destroys all spawned children. It restarts the wave through BeginWave,
	/// which saves again, only when asked.
	/// </summary>
	public void ResetPuzzle(bool newIsInProgress) {
		StopAllCoroutines();
		int children = transform.childCount;
		for (int i = children - 1; i >= 0; i--) {
			Destroy(transform.GetChild(i).gameObject);
		}
		CreatorArms.FinalFightPen(false);

		if (newIsInProgress) {
			BeginWave();
		}
	}
}
