using System.Collections;
using UnityEngine;

/// <summary>
/// This is the logic class for the first wave (the one with black explosives)
/// </summary>
public class FinalFightFirstTower : MonoBehaviour {
	// Audio and subtitles
	public AudioClip wrong1Clip;
	public AudioClip wrong2Clip;
	public AudioClip goodClip;
	public Subtitle wrongSubtitle1;
	public Subtitle wrongSubtitle2;
	public Subtitle goodSubtitle;
	/// <summary>
	/// Flips on each wind object, so the two wrong clips alternate.
	/// </summary>
	private bool wrongClipPlayed;

	// The trigger for the second wave
	public FinalFightSecondTower finalFightSecondTower;
	// The attack of Creator's arm holding the scalpel
	public GameObject scalpel;
	public GameObject dummyScalpel;

	// The position of the Black (Explosive) charge
	public Vector3 blackChargePosition;
	// In the first wave, the monster tower
	public GameObject towerPrefab;

	// Where Samuel is placed before the tower spawns
	public Vector3[] safeStartPosition;
	// Where Samuel is placed before the tower laser is beamed
	public Vector3[] safeLaserStartPosition;

	// Variables for Scalpel attack
	private Vector2 finalFightParam;
	private bool isInProgress;

	// The wave prefab
	private GameObject tower;
	// The black ink charge prefab
	private GameObject blackInkCharge;

	/// <summary>
	/// The 180° turn happens only on the first run. Runs restarted through ResetPuzzle skip it.
	/// </summary>
	private bool isFirstTime = true;

	// Starts the first wave
	public void BeginWave() {
		isInProgress = true;
		InkedSaveLoad.SaveLocal();
		StartCoroutine(WaitForTowerEnd());
	}

	// The actual logic of the first wave
	private IEnumerator WaitForTowerEnd() {
		yield return new WaitForSeconds(0.1f);

		InkedUI.ToggleCutsceneFade(true);
		// Checkpoint restart stays off during the scripted move and the tower spawn, and is turned
		// back on once the player has control.
		InkedUI.SetCanRestartCheckpoint(false);
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		DrawnObjects.DeleteAllObjects();

		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(FindNearestPosition(safeStartPosition), 1f));

		if(isFirstTime) {
			Samuel.GuardedTurn180();
			isFirstTime = false;
		}

		yield return new WaitForSeconds(2f);

		tower = (GameObject) Instantiate(towerPrefab, towerPrefab.transform.position, towerPrefab.transform.rotation);
		tower.SetActive(true);
		// The tower starts fully dissolved at 1 and appears over 2 seconds.
		InkedUtils.DissolveImmediate(tower, 1f);
		yield return StartCoroutine(InkedUtils.Dissolve(tower, 0f, 2f));

		InkedUI.ToggleCutsceneFade(false);
		InkedUI.SetCanRestartCheckpoint(true);
		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.CanDraw(true);

		FinalFightFirstTowerLogic ffftl = tower.GetComponent<FinalFightFirstTowerLogic>();

		while(!ffftl.IsDoneBuses()) {
			// The wave has two phases: the buses first, then the laser.
			yield return null;
		}

		InkedUI.ToggleCutsceneFade(true);
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		DrawnObjects.DeleteAllObjects();

		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(FindNearestPosition(safeLaserStartPosition), 1f));
		yield return new WaitForSeconds(1f);

		InkedUI.ToggleCutsceneFade(false);
		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.CanDraw(true);

		while(!ffftl.IsDone()) {
			yield return null;
		}

		yield return new WaitForSeconds(2f);
		InkedUI.ToggleCutsceneFade(true);
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		DrawnObjects.DeleteAllObjects();

		// Not yielded: control returns after a fixed 3s whether or not the move has finished.
		StartCoroutine(Samuel.samuelController.MoveToPositionIE(FindNearestPosition(safeStartPosition), 1f));

		yield return new WaitForSeconds(3f);
		InkedUI.ToggleCutsceneFade(false);
		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.CanDraw(true);

		// Create black charge (explosive) at the end of the wave
		blackInkCharge = (GameObject) Instantiate(InkedPrefabs.inkedPrefabs.blackInkChargePrefab, transform.position+blackChargePosition, InkedPrefabs.inkedPrefabs.blackInkChargePrefab.transform.rotation);

		// Cleared so ResetPuzzle no longer destroys the finished tower.
		tower = null;

		// Both run together. ScalpelAttack ends in death unless EndWave stops it first.
		StartCoroutine(WaitForBlackObject());
		StartCoroutine(ScalpelAttack());
	}

	// Returns the safe position nearest to where Samuel is now
	private Vector3 FindNearestPosition(Vector3 [] positions) {
		// Starting 5000 units up makes any real position closer. With an empty array this point is
		// returned. Positions are offsets from this transform, and on a tie the earlier entry is
		// kept.
		Vector3 resultPosition = 5000 * Vector3.up;
		for(int i=0;i<positions.Length;i++) {
			if(Vector3.Distance(Samuel.samuelTran.position, transform.position + positions[i]) < Vector3.Distance(Samuel.samuelTran.position, resultPosition)) {
				resultPosition = transform.position + positions[i];
			}
		}

		return resultPosition;
	}

	// The scalpel attack. It will roughly follow Samuel (so he cannot just roll away completely).
	private IEnumerator ScalpelAttack() {
		CreatorArms.FinalFightScalpel(true);
		CreatorArms.SetFinalFightParam(0, 0);
		finalFightParam = new Vector2(1, -1);

		// Three rounds. Each round tracks Samuel for up to 5s, or stabs early once the scalpel is
		// within 0.02 of him while he is standing still (input under 0.1).
		for(int i=0;i<3;i++) {
			for(float j=0;j<5;j+=Time.deltaTime) {
				Vector2 samParam = CalculateFightParam(Samuel.samuelTran.position);
				// The scalpel moves at most 0.3 parameter units per second, so Samuel can outpace
				// it but not escape for long.
				finalFightParam = Vector2.MoveTowards(finalFightParam, samParam, 0.3f*Time.deltaTime);
				CreatorArms.SetFinalFightParam(finalFightParam.x, finalFightParam.y);

				// Stab
				if(Vector2.Distance(finalFightParam, samParam) < 0.02f && InkedInput.GetMoveDirection().magnitude < 0.1f) {
					break;
				}

				yield return null;
			}

			CreatorArms.FinalFightScalpelStab(true);
			yield return new WaitForSeconds(0.2f);
			Vector2 startCutParam = finalFightParam;
			// The cut travels (0.2, -0.4) in about 0.25s, and Samuel dies if the blade passes
			// within 0.02 of him during it.
			Vector2 targetCutParam = finalFightParam + new Vector2(0.2f, -0.4f);

			// Mid stab
			for(float j=0;j<1;j+=4f*Time.deltaTime) {
				Vector2 samParam = CalculateFightParam(Samuel.samuelTran.position);
				finalFightParam = Vector2.Lerp(startCutParam, targetCutParam, j);
				CreatorArms.SetFinalFightParam(finalFightParam.x, finalFightParam.y);
				if(Vector2.Distance(finalFightParam, samParam) < 0.02f) {
					Samuel.SamDie(SamuelDeathType.Spikes);
				}

				yield return null;
			}

			CreatorArms.FinalFightScalpelStab(false);
		}

		CreatorArms.FinalFightScalpel(false);
		// Surviving all three rounds still kills Samuel, so the wave can only be won through
		// EndWave.
		Samuel.SamDie(SamuelDeathType.Spikes);
	}

	// Checks which real object Samuel created from the black charge
	private IEnumerator WaitForBlackObject() {
		while(true) {
			DrawnRealFire drf = FindObjectOfType<DrawnRealFire>();
			if(drf != null && !drf.IsUsed()) {
				// Marking the object as used stops the same object being handled again on the next
				// frame.
				drf.SetIsUsed();
				Vector3 startFirePos = drf.transform.position;
				// 80% across and 20% up; for example, on 1920x1080 that is (1536, 216).
				Vector2 screenPosition = new Vector2(Screen.width * 0.8f, Screen.height * 0.2f);
				for(float i=0;i<1;i+=Time.deltaTime) {
					if(drf.IsActionDone()) {
						break;
					}
					drf.transform.position = Vector3.Lerp(startFirePos, InkedUtils.CalculateWorldPosition(screenPosition), i);
					yield return null;
				}

				CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(goodClip, 1f);
				goodSubtitle.Show();

				EndWave();
			}

			DrawnRealWind drw = FindObjectOfType<DrawnRealWind>();
			if(drw != null && !drw.IsUsed()) {
				drw.SetIsUsed();
				if(!wrongClipPlayed) {
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong1Clip, 1f);
					wrongSubtitle1.Show();
				}
				else {
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong2Clip, 1f);
					wrongSubtitle2.Show();
				}
				wrongClipPlayed = !wrongClipPlayed;
				Vector3 startWindPos = drw.transform.position;
				Vector2 screenPosition = new Vector2(Screen.width * 0.8f, Screen.height * 0.2f);
				for(float i=0;i<1;i+=Time.deltaTime) {
					if(drw.IsActionDone()) {
						break;
					}
					drw.transform.position = Vector3.Lerp(startWindPos, InkedUtils.CalculateWorldPosition(screenPosition), i);
					yield return null;
				}
				break;
			}

			yield return null;
		}
	}

	// This is called after the fire is created from the black charge
	private void EndWave() {
		// Guard so that a second call does nothing once the wave has ended.
		if(!isInProgress) {
			return;
		}

		isInProgress = false;
		// This also stops ScalpelAttack and the WaitForBlackObject that called this. EndWaveIE is
		// started afterwards, so it keeps running.
		StopAllCoroutines();
		StartCoroutine(EndWaveIE());
	}

	// The scalpel burns, then is moved towards the camera before the second wave begins.
	private IEnumerator EndWaveIE() {
		CreatorArms.FinalFightScalpelBurn();
		yield return null;
		yield return null;
		yield return null;
		CreatorArms.FinalFightScalpel(false);
		CreatorArms.FinalFightScalpelStab(false);

		yield return new WaitForSeconds(2f);
		Vector3 scalpelPosition = dummyScalpel.transform.position;
		Vector3 raycastDirection = -CameraFollow.TowardsCamera(scalpelPosition);
		RaycastHit hit;
		// I cannot let the real scalpel disappear from the dummy scalpel direct position otherwise the scalpel is blocked by the wall
		// and cannot be moved
		if(Physics.Raycast(scalpelPosition, raycastDirection, out hit)) {
			scalpelPosition = hit.point;
		}

		scalpel.transform.position = scalpelPosition + 8 * CameraFollow.TowardsCamera(dummyScalpel.transform.position);
		scalpel.transform.rotation = dummyScalpel.transform.rotation;
		// The dummy is hidden for 2 seconds while the real scalpel is placed near its position,
		// then shown again.
		dummyScalpel.GetComponent<Renderer>().enabled = false;
		yield return new WaitForSeconds(2f);
		dummyScalpel.GetComponent<Renderer>().enabled = true;

		finalFightSecondTower.BeginWave();
	}

	// Calculates (for scalpel attack) the screen-space parameter of a world position
	private Vector2 CalculateFightParam(Vector3 worldPosition) {
		Vector3 screenPosition = CameraFollow.mainCamera.WorldToScreenPoint(worldPosition);
		// Maps the screen to -1..1 on each axis. x is then scaled to -1.5..1.5, so the screen
		// centre is (0, 0) and the top-right corner is (1.5, 1).
		float posX = 2*screenPosition.x / Screen.width - 1;
		float posY = 2*screenPosition.y / Screen.height - 1;

		return new Vector2(posX*1.5f, posY);
	}

	// Checking function
	public bool IsInProgress() {
		return isInProgress;
	}

	// Reset
	public void ResetPuzzle(bool newIsInProgress) {
		StopAllCoroutines();
		CreatorArms.FinalFightScalpel(false);
		CreatorArms.FinalFightScalpelStab(false);
		if(tower != null) Destroy(tower);
		if(blackInkCharge != null) Destroy(blackInkCharge);
		// The wave is restarted only when asked. Otherwise the scalpel, tower and charge are
		// simply removed.
		if(newIsInProgress) BeginWave();
	}
}
