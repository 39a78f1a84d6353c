/*
 * Runs a staged boss wave. It spawns a tower from a prefab and moves the player to safe spots
 * between the tower's stages, then spawns a black ink charge and watches for what the player
 * draws. A drawn fire restarts the tower in repeated mode and plays alternating voice lines. A
 * drawn wind is moved onto the scalpel and ends the wave with a scalpel animation before handing
 * over to FinalFightEnd. BeginWave starts everything and saves, while ResetPuzzle removes spawned
 * objects and, when asked, restores the scalpel and begins again.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class FinalFightSecondTower : MonoBehaviour
{
	public GameObject towerPrefab;
	
	public Vector3[] safeStartPosition;
	public Vector3[] safeBurnerStartPosition;
	
	public StudioEventEmitter eventEmitter;
	
	public AudioClip wrong1Clip;
	public AudioClip wrong2Clip;
	
	public Subtitle wrongSubtitle1;
	public Subtitle wrongSubtitle2;
	
	public FinalFightEnd finalFightEnd;
	
	public GameObject scalpel;
	public GameObject dummyScalpel;
	public Vector3 blackChargePosition;


	/// <summary>
	/// Guards EndWave so its body runs only once per wave.
	/// </summary>
	bool isInProgress;
	
	/// <summary>
	/// Toggles after each drawn fire, so the two wrong lines alternate.
	/// </summary>
	bool wrongClipPlayed;
	
	Vector2 finalFightParam;
	
	GameObject tower;
	GameObject blackInkCharge;
	
	Vector3 startScalpelPosition;
	Quaternion startScalpelRotation;
	
	
	[EventRef]
    public string soundClip = "event:/Inked/Animation/Act 3/Boxcutter launch";


	public void BeginWave()
	{
		// Records the scalpel pose so ResetPuzzle can put it back. When ResetPuzzle calls
		// BeginWave, this records the pose it has just restored.
		startScalpelPosition = scalpel.transform.position;
		startScalpelRotation = scalpel.transform.rotation;
		
		isInProgress = true;
		InkedSaveLoad.SaveLocal();
		StartCoroutine(WaitForTowerEnd(false));
	}
	
	IEnumerator WaitForTowerEnd(bool isRepeated)
	{
		yield return new WaitForSeconds(0.1f);
		
		InkedUI.ToggleCutsceneFade(true);
		
		InkedUI.SetCanRestartCheckpoint(false);
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		DrawnObjects.DeleteAllObjects();
		
		// The player is walked to the nearest safe start while the screen is faded, before the
		// tower exists.
		yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(FindNearestPosition(safeStartPosition) , 1.0f , false));
		
		// The clone uses the prefab's own position and rotation, not this object's. It is made
		// fully dissolved first so it can dissolve in over 2 seconds.
		tower = Instantiate(towerPrefab , towerPrefab.transform.position , towerPrefab.transform.rotation);
		FinalFightSecondTowerLogic ffstl = tower.GetComponent<FinalFightSecondTowerLogic>();
		ffstl.SetRepeated(isRepeated);
		tower.SetActive(true);
		InkedUtils.DissolveImmediate(tower , 1.0f);
		
		yield return StartCoroutine(InkedUtils.Dissolve(tower , 0.0f , 2.0f));
		
		InkedUI.ToggleCutsceneFade(false);
		
		InkedUI.SetCanRestartCheckpoint(true);
		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.CanDraw(true);
		
		// A first run goes through the buzzsaw and burner stages, moving the player between them.
		// A repeated run goes straight to waiting for the tower to finish.
		if (!isRepeated)
		{
			while (!ffstl.IsBuzzsawDone())
			{
				yield return null;
			}
			
			InkedUI.ToggleCutsceneFade(true);
			
			Samuel.samuelController.CanControl(false);
			Samuel.samuelController.CanDraw(false);
			DrawnObjects.DeleteAllObjects();
			
			yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(FindNearestPosition(safeBurnerStartPosition) , 1.0f , false));
			
			yield return new WaitForSeconds(1.0f);
			
			InkedUI.ToggleCutsceneFade(false);
			
			Samuel.samuelController.CanControl(true);
			Samuel.samuelController.CanDraw(true);
			
			while (!ffstl.IsBurnerDone())
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(4.0f);
			
			InkedUI.ToggleCutsceneFade(true);
			
			Samuel.samuelController.CanControl(false);
			Samuel.samuelController.CanDraw(false);
			DrawnObjects.DeleteAllObjects();
			
			yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(FindNearestPosition(safeStartPosition) , 1.0f , false));
			
			yield return new WaitForSeconds(1.0f);
			
			InkedUI.ToggleCutsceneFade(false);
			
			Samuel.samuelController.CanControl(true);
			Samuel.samuelController.CanDraw(true);
		}
		while (!ffstl.IsDone())
		{
			yield return null;
		}
		
		InkedUI.ToggleCutsceneFade(true);
			
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		DrawnObjects.DeleteAllObjects();

		// This move is not awaited; the fixed 3 s wait covers it instead.
		StartCoroutine(Samuel.samuelController.MoveToPositionIE(FindNearestPosition(safeStartPosition) , 1.0f , false));
		
		yield return new WaitForSeconds(3.0f);
		
		InkedUI.ToggleCutsceneFade(false);
		
		Samuel.samuelController.CanControl(true);
		Samuel.samuelController.CanDraw(true);
		
		blackInkCharge = Instantiate(InkedPrefabs.inkedPrefabs.blackInkChargePrefab , transform.position + blackChargePosition , InkedPrefabs.inkedPrefabs.blackInkChargePrefab.transform.rotation);
		
		// Clearing the reference means ResetPuzzle no longer destroys the finished tower.
		tower = null;
		
		StartCoroutine(WaitForBlackObject());
		StartCoroutine(ArmsTaunts());
	}
	
	/// <summary>
	/// The seed point, 5000 units above the world origin, is replaced by any candidate nearer than
	/// it. Offsets are relative to this object. With an empty array, the seed point is returned.
	/// </summary>
	Vector3 FindNearestPosition(Vector3[] positions)
	{
		Vector3 nearestPosition = 5000.0f * Vector3.up;
		
		foreach (Vector3 position in positions)
		{
			if (Vector3.Distance(Samuel.samuelTran.position , transform.position + position) < Vector3.Distance(Samuel.samuelTran.position , nearestPosition))
			{
				nearestPosition = transform.position + position;
			}
		}
		
		return nearestPosition;
	}
	
	IEnumerator ArmsTaunts()
	{	
		yield return new WaitForSeconds(2.0f);

		// Taunts every 6–8 s until a StopAllCoroutines call on this object.
		while (true)
		{
			CreatorArms.FinalFightTaunt();
			yield return new WaitForSeconds(Random.Range(6.0f , 8.0f));
		}
	}
	
	/// <summary>
	/// Polls every frame for an unused drawn fire or wind in the scene. Marking each one used keeps
	/// it from being handled twice.
	/// </summary>
	IEnumerator WaitForBlackObject()
	{
		while (true)
		{
			DrawnRealFire drawnFire = FindObjectOfType<DrawnRealFire>();
			
			if (drawnFire != null && !drawnFire.IsUsed())
			{
				drawnFire.SetIsUsed();
				
				if (!wrongClipPlayed)
				{
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong1Clip, 1.0f);
					wrongSubtitle1.Show();
				}
				else
				{
					CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(wrong2Clip, 1.0f);
					wrongSubtitle2.Show();
				}
				
				wrongClipPlayed = !wrongClipPlayed;
				
				CreatorArms.FinalFightCancelTaunt();
				// RepeatWave stops every coroutine on this object, including the taunts, and
				// restarts the tower in repeated mode.
				RepeatWave();
				
				break;
			}
			
			DrawnRealWind drawnWind = FindObjectOfType<DrawnRealWind>();
			
			if (drawnWind != null && !drawnWind.IsUsed())
			{
				drawnWind.SetIsUsed();
				
				Vector3 startWindPos = drawnWind.transform.position;
				
				// The wind is moved toward the scalpel over about one second and stops early once
				// it reports its action done.
				for (float i = 0.0f; i < 1.0f; i += Time.deltaTime)
				{	
					if (drawnWind.IsActionDone())
					{
						break;
					}
					
					drawnWind.transform.position = Vector3.Lerp(startWindPos , scalpel.transform.position , i);
					yield return null;
				}
				
				// EndWave's isInProgress check makes any later call do nothing.
				EndWave();
			}
			
			yield return null;
		}
	}
	
	void RepeatWave()
	{
		StopAllCoroutines();
		StartCoroutine(WaitForTowerEnd(true));
	}
	
	void EndWave()
	{
		if (!isInProgress)
		{
			return;
		}
		isInProgress = false;
		
		StopAllCoroutines();
		StartCoroutine(EndWaveIE());
		
		// ResetPuzzle sets this emitter parameter back to 0.
		eventEmitter.SetParameter("End" , 1.0f);
	}
	
	IEnumerator EndWaveIE()
	{
		InkedUI.ToggleCutsceneFade(true);
		DrawnObjects.DeleteAllObjects();
		
		InkedUI.SetCanRestartCheckpoint(false);
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		
		CreatorArms.FinalFightCancelTaunt();
		RuntimeManager.PlayOneShot(soundClip, transform.position);
		
		Vector3 startScalpelPos = scalpel.transform.position;
		// The scalpel flies to a point 5 units from the camera and turns to a fixed rotation, then
		// later returns.
		Vector3 endScalpelPos = CameraFollow.mainCamera.transform.position + 5.0f * CameraFollow.TowardsCamera(scalpel.transform.position);
		
		Quaternion startScalpelRot = scalpel.transform.rotation;
		Quaternion endScalpelRot = Quaternion.Euler(310.0f, 10.0f, 40.0f);
		
		for (float i = 0.0f ; i < 1.0f ; i += Time.deltaTime)
		{
			scalpel.transform.position = Vector3.Lerp(startScalpelPos , endScalpelPos , i);
			scalpel.transform.rotation = Quaternion.Lerp(startScalpelRot , endScalpelRot , i);
			yield return null;
		}
		
		// The loop exits just short of i = 1, so the exact end pose is set afterwards.
		scalpel.transform.position = Vector3.Lerp(startScalpelPos , endScalpelPos , 1.0f);
		scalpel.transform.rotation = Quaternion.Lerp(startScalpelRot , endScalpelRot , 1.0f);
		
		yield return new WaitForSeconds(2.0f);
		
		// If the player died during the wait, the sequence stops here, before the hand death and
		// the ending.
		if (!Samuel.isAlive)
		{
			yield break;
		}
		
		CreatorArms.HandDeath(true);
		
		for (float i = 0.0f ; i < 1.0f ; i += Time.deltaTime)
		{
			scalpel.transform.position = Vector3.Lerp(endScalpelPos , startScalpelPos , i);
			scalpel.transform.rotation = Quaternion.Lerp(endScalpelRot , startScalpelRot , i);
			yield return null;
		}
		
		scalpel.transform.position = Vector3.Lerp(endScalpelPos , startScalpelPos , 1.0f);
		scalpel.transform.rotation = Quaternion.Lerp(endScalpelRot , startScalpelRot , 1.0f);
		
		yield return new WaitForSeconds(2.0f);
		
		if (!Samuel.isAlive)
		{
			yield break;
		}
		
		finalFightEnd.BeginEnding();
	}
	
	/// <summary>
	/// Maps a world point to screen space, where on-screen points fall in -1..1 on each axis, then
	/// widens x by 1.5. The screen centre gives (0, 0) and the right edge gives x = 1.5.
	/// </summary>
	Vector2 CalculateFightParam(Vector3 worldPosition)
	{
		Vector3 cameraPos = CameraFollow.mainCamera.WorldToScreenPoint(worldPosition);
	
		float x = 2.0f * cameraPos.x / Screen.width - 1.0f;
		float y = 2.0f * cameraPos.y / Screen.height - 1.0f;
		
		return new Vector2(x * 1.5f , y);
	}
	
	public bool IsInProgress()
	{
		return isInProgress;
	}
	
	/// <summary>
	/// Always stops coroutines, resets the arm states and destroys any tower or black charge still
	/// held. Only with true does it restore the scalpel pose, reset End and call BeginWave, which
	/// saves again.
	/// </summary>
	public void ResetPuzzle(bool newIsInProgress)
	{
		StopAllCoroutines();
		CreatorArms.FinalFightScalpel(false);
		CreatorArms.FinalFightScalpelStab(false);
		CreatorArms.FinalFightCancelTaunt();
		CreatorArms.HandDeath(false);

		if (tower != null)
		{
			Destroy(tower);
		}
		if (blackInkCharge != null)
		{
			Destroy(blackInkCharge);
		}
		
		if (newIsInProgress)
		{
			scalpel.transform.position = startScalpelPosition;
			scalpel.transform.rotation = startScalpelRotation;
			
			eventEmitter.SetParameter("End" , 0.0f);
			
			BeginWave();
		}
	}
}
