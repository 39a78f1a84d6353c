/*
 * Runs the second wave of the final fight as a cycle of coroutines: a gas attack, then a scalpel
 * attack, then gas again. BeginWave starts GasAttack together with WaitForBlackObject, a watcher
 * that polls for newly drawn fire or wind objects and reports back through the blackUsedOnGas and
 * blackUsedOnScalpel flags. GasAttack either repeats itself or hands over to ScalpelAttack, and
 * ScalpelAttack stabs in a loop until the wind flag is set. A drawn fire during the scalpel phase
 * calls EndWave, which starts the third wave. The gasbus pool is built once in Start and hidden by
 * moving it 1000 units down, not by destroying it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalFightSecondWave : MonoBehaviour {

	public Vector3 triggerDimensions;
	/// <summary>
	/// Sizes both the gasbus pool and the array of random drop positions in GasAttack.
	/// </summary>
	int gasbusesNumber = 10;
	/// <summary>
	/// Seconds between successive gas circle waves in GasAttack.
	/// </summary>
	float gasWaveDelay = 9.0f;
	float gasLifetime = 14.0f;
	float gasSpeed = 2.0f;
	int maxGasParticles = 200;
	public GameObject gasbusPrefab;
	public GameObject blackInkChargePrefab;
	public FinalFightThirdWave finalFightThirdWave;
	public GameObject scalpel;
	public GameObject dummyScalpel;
	public FMODUnity.EmitterRef emitterRef;
	public AudioClip wrong1;
	public AudioClip wrong2;
	public AudioClip good;
	public Subtitle wrongSubtitle1;
	public Subtitle wrongSubtitle2;
	public Subtitle goodSubtitle;

	// initial fields
	GameObject[] gasbuses;
	/// <summary>
	/// Set by BeginWave and cleared by EndWave, so EndWave's work runs once per wave; IsInProgress
	/// reads it.
	/// </summary>
	bool isInProgress = false;
	/// <summary>
	/// Scalpel target in screen-like coordinates from CalculateFightParam: x ranges -1.5..1.5 and y
	/// ranges -1..1.
	/// </summary>
	Vector2 finalFightParam;
	
	// gas fields
	bool isGasActive = false;
	
	// scalpel fields
	bool isScalpelActive = false;
	
	// black ink fields
	bool blackUsedOnGas = false;
	/// <summary>
	/// Set by the watcher when wind is drawn during the scalpel phase; ScalpelAttack checks it
	/// after each stab and clears it.
	/// </summary>
	bool blackUsedOnScalpel = false;
	/// <summary>
	/// Flips on each drawn wind, so the wrong1 and wrong2 clips alternate.
	/// </summary>
	bool wrongClipPlayed = false;


	// MonoBehaviour methods
	// ---------------------
	void Start() {
		gasbuses = new GameObject[gasbusesNumber];
		for (int i = 0; i < gasbusesNumber; i++) {
			// Each gasbus is parked far below the arena with a random yaw; GasAttack later moves
			// it into place.
			gasbuses[i] = Instantiate(gasbusPrefab, Vector3.down * 1000.0f, Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f)) as GameObject;
			gasbuses[i].GetComponentInChildren<Gasplant>().gasplantType = Gasplant.GasplantType.Custom;
			gasbuses[i].GetComponentInChildren<Gasplant>().lifetime = gasLifetime;
			gasbuses[i].GetComponentInChildren<Gasplant>().maxParticles = maxGasParticles;
		}
	}


	// public methods
	// --------------
	public void BeginWave() {
		isInProgress = true;
		InkedSaveLoad.SaveLocal();
		
		// Stops any running gas, scalpel or watcher loop, so a restart through ResetPuzzle does
		// not leave two cycles running.
		StopAllCoroutines();
		StartCoroutine(GasAttack());
		StartCoroutine(WaitForBlackObject());
	}


	// private methods
	// ---------------
	void EndWave() {
		if (!isInProgress) {
			return;
		}
		isInProgress = false;
		
		StopAllCoroutines();
		StartCoroutine(EndWaveIE());

		// FMOD music parameter settings
		for (int i = 0; i < emitterRef.Params.Length; ++i) {
			emitterRef.Target.SetParameter(emitterRef.Params[i].Name, emitterRef.Params[i].Value);
		}
	}
	
	IEnumerator EndWaveIE() {
		// enable third wave
		finalFightThirdWave.BeginWave();
		
		// Yields one frame after the burn call before clearing children and hiding the scalpel
		// arms.
		CreatorArms.FinalFightScalpelBurn();
		yield return null;
		
		// destroy previously drawn projectiles
		int childCount = transform.childCount;
		// Children include the black charges parented in CreateBlackCharge, so they are removed
		// here.
		for (int i = childCount - 1; i >= 0; i--) {
			Destroy(transform.GetChild(i).gameObject);
		}
		
		// destroy gasbuses
		for (int i = 0; i < gasbusesNumber; i++) {
			gasbuses[i].transform.position = Vector3.down * 1000.0f;
		}
		
		CreatorArms.FinalFightScalpel(false);
		CreatorArms.FinalFightScalpelStab(false);
		
		yield return new WaitForSeconds(2.0f);

		// calculate ray cast position
		Vector3 scalpelPosition = dummyScalpel.transform.position;
		// Casts away from the camera to find the surface behind the dummy scalpel; on a miss, the
		// dummy position is kept.
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(scalpelPosition);
		
		RaycastHit hit;
		if (Physics.Raycast(scalpelPosition, raycastDirection, out hit)) {
			scalpelPosition = hit.point;
		}
		
		// move the real scalpel object into place
		scalpel.transform.position = scalpelPosition + 8.0f * CameraFollow.TowardsCamera(dummyScalpel.transform.position);
		scalpel.transform.rotation = dummyScalpel.transform.rotation;
		dummyScalpel.GetComponent<Renderer>().enabled = false;

		yield return new WaitForSeconds(2.0f);
		dummyScalpel.GetComponent<Renderer>().enabled = true;
	}
	
	IEnumerator GasAttack() {
		isGasActive = true;
		blackUsedOnGas = false;
		yield return new WaitForSeconds(5.0f);
		dummyScalpel.GetComponent<Renderer>().enabled = true;
		
		// choose random positions for dropping the gas
		Vector3[] finalChargePositions = new Vector3[gasbusesNumber];
		for (int i = 0; i < gasbusesNumber; i++) {
			// Picks random points within the trigger footprint, centred on this object; for
			// example, triggerDimensions.x = 20 gives x in [-10, 10].
			float randomX = UnityEngine.Random.Range(-triggerDimensions.x * 0.5f, triggerDimensions.x * 0.5f);
			float randomZ = UnityEngine.Random.Range(-triggerDimensions.z * 0.5f, triggerDimensions.z * 0.5f);
			
			finalChargePositions[i] = transform.position + new Vector3(randomX, 0.01f, randomZ);
		}
		
		// The gas plants drop only after the ink projectiles have been launched.
		yield return StartCoroutine(CreateProjectiles(finalChargePositions));
		
		// drop the gas plants
		for (int i = 0; i < gasbusesNumber; i++) {
			gasbuses[i].transform.position = finalChargePositions[i] + 0.5f * Vector3.down;
		}
		
		yield return new WaitForSeconds(1.0f);
		
		// start the gas circles
		int wavesNumber = UnityEngine.Random.Range(3, 6);
		for (int i = 0; i < wavesNumber; i++) {
			int gasCirclesNumber = UnityEngine.Random.Range(1, 3);
			for (int j = 0; j < gasCirclesNumber; j++) {
				int gasbusIndex = UnityEngine.Random.Range(0, gasbuses.Length);
				gasbuses[gasbusIndex].GetComponentInChildren<Gasplant>().RunCircleOnce(gasSpeed);
			}
			yield return new WaitForSeconds(gasWaveDelay);
		}
		
		yield return new WaitForSeconds(5.0f);
		
		// move the gasbuses down
		for (int i = 0; i < gasbusesNumber; i++) {
			gasbuses[i].transform.position = Vector3.down * 1000.0f;
		}
		
		yield return new WaitForSeconds(5.0f);
		isGasActive = false;
		
		// The watcher stops itself only after setting blackUsedOnGas, so it is restarted only on
		// this path. On the scalpel path it keeps running.
		if (blackUsedOnGas) {
			blackUsedOnGas = false;
			StartCoroutine(GasAttack());
			StartCoroutine(WaitForBlackObject());
		}
		else {
			StartCoroutine(ScalpelAttack());
		}
	}
	
	IEnumerator ScalpelAttack() {
		yield return new WaitForSeconds(1.0f);
		
		// stab
		CreatorArms.Stab();
		yield return new WaitForSeconds(0.6f);
		
		// calculate ray cast position
		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
		
		RaycastHit hit;
		if (Physics.Raycast(inkStartPosition, raycastDirection, out hit)) {
			inkStartPosition = hit.point;
		}
		
		// create red ink projectile
		GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
		
		// calculate furthest charge
		Vector3 chargePosition = transform.position + new Vector3(triggerDimensions.x * 0.5f, 0.01f, triggerDimensions.z * 0.5f);
		float maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePosition);
		Vector3 chargePositionCandidate;
		
		chargePositionCandidate = transform.position + new Vector3(-triggerDimensions.x * 0.5f, 0.01f, triggerDimensions.z * 0.5f);
		if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance) {
			maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
			chargePosition = chargePositionCandidate;
		}
		
		chargePositionCandidate = transform.position + new Vector3(triggerDimensions.x * 0.5f, 0.01f, -triggerDimensions.z * 0.5f);
		if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance) {
			maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
			chargePosition = chargePositionCandidate;
		}
		
		chargePositionCandidate= transform.position + new Vector3(-triggerDimensions.x * 0.5f, 0.01f, -triggerDimensions.z * 0.5f);
		if (Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate) > maxDistance) {
			maxDistance = Vector3.Distance(Samuel.samuelTran.position, chargePositionCandidate);
			chargePosition = chargePositionCandidate;
		}
		
		// setup projectile
		projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, chargePosition, 0.0f, false, 0);

		// The black charge is spawned only when ChargesLeft(3) returns zero.
		if (ObjectsScript.ChargesLeft(3) == 0) {
			StartCoroutine(CreateBlackCharge(chargePosition));
		}
		
		yield return new WaitForSeconds(1.0f);
		
		// start scalpel attack
		isScalpelActive = true;
		CreatorArms.FinalFightScalpel(true);
		CreatorArms.SetFinalFightParam(0.0f, 0.0f);
		finalFightParam = new Vector2(1.0f, -1.0f);
		
		while (true) {
			// Tracking phase of up to 5 seconds. The target moves at 0.3 units per second toward
			// Samuel's projected position, and ends early once within 0.02 of it while movement
			// input is below 0.1. From (1,-1) to (0,0), a distance of about 1.41, this takes about
			// 4.7 seconds.
			for (float i = 0.0f; i < 5.0f; i += Time.deltaTime) {
				Vector2 samParam = CalculateFightParam(Samuel.samuelTran.position);
				finalFightParam = Vector2.MoveTowards(finalFightParam, samParam, 0.3f * Time.deltaTime);
				CreatorArms.SetFinalFightParam(finalFightParam.x, finalFightParam.y);
				
				if (Vector2.Distance(finalFightParam, samParam) < 0.02f) {
					if (InkedInput.GetMoveDirection().magnitude < 0.1f) {
						break;
					}
				}
				
				yield return null;
			}
			
			// After 0.2 seconds the cut sweeps by (0.2,-0.4) in about 0.25 seconds, because i
			// advances by 4 times deltaTime. Samuel dies on any frame in which the sweep passes
			// within 0.02 of his projection.
			CreatorArms.FinalFightScalpelStab(true);
			yield return new WaitForSeconds(0.2f);
			Vector2 startCutParam = finalFightParam;
			Vector2 targetCutParam = finalFightParam + new Vector2(0.2f, -0.4f);
			
			for (float i = 0.0f; i < 1.0f; i += 4.0f * Time.deltaTime) {
				Vector2 samParam = CalculateFightParam(Samuel.samuelTran.position);
				finalFightParam = Vector2.Lerp(startCutParam, targetCutParam, i);
				CreatorArms.SetFinalFightParam(finalFightParam.x, finalFightParam.y);
				
				if (Vector2.Distance(finalFightParam, samParam) < 0.02f) {
					Samuel.SamDie(SamuelDeathType.Spikes);
				}
				
				yield return null;
			}
			
			CreatorArms.FinalFightScalpelStab(false);
			yield return new WaitForSeconds(2.0f);
			
			// The stab loop exits only after the watcher has reported wind in this phase.
			if (blackUsedOnScalpel) {
				blackUsedOnScalpel = false;
				break;
			}
		}
		
		CreatorArms.FinalFightScalpel(false);
		yield return new WaitForSeconds(3.0f);
		
		isScalpelActive = false;
		
		// The watcher broke out after flagging wind, so it is started again with the new gas
		// attack.
		StartCoroutine(GasAttack());
		StartCoroutine(WaitForBlackObject());
	}


	// helper methods
	// --------------
	IEnumerator CreateProjectiles(Vector3[] finalChargePositions) {
		// stab
		CreatorArms.Stab();
		yield return new WaitForSeconds(0.6f);
		
		// calculate ray cast position
		Vector3 inkStartPosition = CreatorArms.paperworldPenTransform.position;
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(inkStartPosition);
		
		RaycastHit hit;
		if (Physics.Raycast(inkStartPosition, raycastDirection, out hit)) {
			inkStartPosition = hit.point;
		}
		
		// Every projectile starts from the same surface point in the same frame.
		for (int i = 0; i < finalChargePositions.Length; ++i) {
			// create red ink projectile
			GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
			
			// setup projectile
			projectile.GetComponent<ObjectCreationProjectile>().Setup(inkStartPosition, finalChargePositions[i], 0.0f, false, 0);
		}
		
		yield return new WaitForSeconds(0.3f);
	}
	
	/// <summary>
	/// Maps a world point to screen space normalised to -1..1 per axis, with x scaled by 1.5. On a
	/// 1920x1080 screen, the centre gives (0,0) and the right edge gives x = 1.5.
	/// </summary>
	Vector2 CalculateFightParam(Vector3 worldPosition) {
		Vector3 screenPos = CameraFollow.mainCamera.WorldToScreenPoint(worldPosition);
		
		float screenX = 2.0f * ((float) screenPos.x) / ((float) Screen.width) - 1.0f;
		float screenY = 2.0f * ((float) screenPos.y) / ((float) Screen.height) - 1.0f;
		
		return new Vector2(screenX * 1.5f, screenY);
	}
	
	IEnumerator CreateBlackCharge(Vector3 startPosition) {
		GameObject projectile = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);

		// Flattened direction from the start corner toward this object's centre. The charge lands
		// 7 units inward from that corner.
		Vector3 offset = transform.position - startPosition;
		offset.y = 0.0f;
		offset.Normalize();
		
		projectile.GetComponent<ObjectCreationProjectile>().Setup(startPosition, startPosition + 7.0f * offset, 0.0f, false, 3);
		yield return new WaitForSeconds(0.3f);
		
		GameObject blackCharge = Instantiate(blackInkChargePrefab,
		                                     startPosition + 7.0f * offset + 0.01f * Vector3.up,
		                                     blackInkChargePrefab.transform.rotation) as GameObject;
		// Parented so that EndWaveIE and ResetPuzzle destroy it with the other children.
		blackCharge.transform.SetParent(transform);
	}
	
	IEnumerator WaitForBlackObject() {
		while (true) {
			DrawnRealFire drawFire = FindObjectOfType<DrawnRealFire>();
			// Each drawn object is marked used at once, so it is counted only on the frame it is
			// first found.
			if (drawFire != null && !drawFire.IsUsed()) {
				drawFire.SetIsUsed();
				
				if (isGasActive) {
					blackUsedOnGas = true;
					break;
				}
				else if (isScalpelActive) {
					Vector3 startFirePos = drawFire.transform.position;
					// Pulls the drawn object toward the point at 80% width and 20% height of the
					// screen for about a second, or until its action is done.
					Vector2 screenPosition = new Vector2(Screen.width * 0.8f, Screen.height * 0.2f);
					for (float i = 0.0f; i < 1.0f; i += Time.deltaTime) {
						if (drawFire.IsActionDone()) {
							break;
						}
						
						drawFire.transform.position = Vector3.Lerp(startFirePos, CalculateWorldPosition(screenPosition), i);
						yield return null;
					}
					
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(good, 1.0f);
					goodSubtitle.Show();
					
					// EndWave stops all coroutines, this watcher included, and starts EndWaveIE.
					EndWave();
				}
			}
			
			DrawnRealWind drawWind = FindObjectOfType<DrawnRealWind>();
			if (drawWind != null && !drawWind.IsUsed()) {
				drawWind.SetIsUsed();
				
				if (!wrongClipPlayed) {
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong1, 1.0f);
					wrongSubtitle1.Show();
				}
				else {
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong2, 1.0f);
					wrongSubtitle2.Show();
				}
				wrongClipPlayed = !wrongClipPlayed;
				
				// During gas, wind counts the same as fire and makes gas repeat. During the
				// scalpel phase it only ends the stab loop, without ending the wave.
				if (isGasActive) {
					blackUsedOnGas = true;
					break;
				}
				else if (isScalpelActive) {
					Vector3 startWindPos = drawWind.transform.position;
					Vector2 screenPosition = new Vector2(Screen.width * 0.8f, Screen.height * 0.2f);
					
					for (float i = 0.0f; i < 1.0f; i += Time.deltaTime) {
						if (drawWind.IsActionDone()) {
							break;
						}
						
						drawWind.transform.position = Vector3.Lerp(startWindPos, CalculateWorldPosition(screenPosition), i);
						yield return null;
					}
					
					blackUsedOnScalpel = true;
					break;
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns Vector3.zero when the screen ray hits nothing.
	/// </summary>
	Vector3 CalculateWorldPosition(Vector2 screenPosition) {
		Ray ray = CameraFollow.mainCamera.ScreenPointToRay(screenPosition);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit)) {
			return hit.point;
		}
		
		return Vector3.zero;
	}


	// used for ink movement
	// ---------------------
	public bool IsInProgress() {
		return isInProgress;
	}
	
	/// <summary>
	/// Performs the same cleanup as EndWaveIE, but does not start the third wave or move the
	/// scalpel. Passing true restarts the wave through BeginWave, which saves again.
	/// </summary>
	public void ResetPuzzle(bool newIsInProgress) {
		StopAllCoroutines();
		
		// destroy previously drawn projectiles
		int childCount = transform.childCount;
		for (int i = childCount - 1; i >= 0; i--) {
			Destroy(transform.GetChild(i).gameObject);
		}
		
		// destroy gasbuses
		for (int i = 0; i < gasbusesNumber; i++) {
			gasbuses[i].transform.position = Vector3.down * 1000.0f;
		}
		
		CreatorArms.FinalFightScalpel(false);
		CreatorArms.FinalFightScalpelStab(false);
		
		if (newIsInProgress) {
			BeginWave();
		}
	}
}
