/*
 * Runs the memory wall cutscene and the land and path that fade in around it. Start hides the
 * dummy objects, sets every _Level material on land and path to 1, flattens the waters, builds
 * four world-space trigger boxes offset from this object, and launches CheckTrigger and CheckLand.
 * CheckTrigger waits for Samuel in the cutscene box and places him. It then plays Scene02 with
 * music, the wall video and CreatorRage, restores Samuel, leaves the katana at the dummy katana's
 * pose and starts CheckPath. CheckLand and CheckPath fade their geometry in and out as Samuel
 * crosses their boxes. OnCheckpointLoad with false undoes this and restarts both watchers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrologueMemorywall :RememberIsDone 
{
	public float animationDuration;

	public Transform dummySamuelMainTransform;
	public GameObject[] dummyObjects;
	public GameObject katana;
	public GameObject dummyKatana;
	public GameObject path;
	public GameObject land;
	public GameObject waters;
	public GameObject landBackCollider;
	public GameObject pathBackCollider;
	/// <summary>
	/// These are offsets from this object's position and full sizes for the boxes built in Start.
	/// Bounds takes the whole size, so a dimension of (4,2,4) spans 2 units each way horizontally.
	/// </summary>
	public Vector3 cutsceneTriggerPosition;
	public Vector3 cutsceneTriggerDimensions;
	public Vector3 landOnTriggerPosition;
	public Vector3 landOnTriggerDimensions;
	public Vector3 landOffTriggerPosition;
	public Vector3 landOffTriggerDimensions;
	public Vector3 pathTriggerPosition;
	public Vector3 pathTriggerDimensions;

	public PrologueRain prologueRain;

	public GameObject inkStain;

	public Renderer memoryWallR;

	[FMODUnity.EventRef] public string soundClip = "event:/Inked/Act 2/Desert/Rain/Desert rain";
	[FMODUnity.EventRef] public string soundClipMusic = "event:/Inked/Animation/Act 1/Memory wall";

	public SicknessEvent voiceline;

	private FMOD.Studio.EventInstance soundEvent;
	private FMOD.Studio.EventInstance memorywallSoundEvent;

	/// <summary>
	/// Handle to the rain event's End parameter; stays null until CreatorRage fetches it.
	/// </summary>
	private FMOD.Studio.ParameterInstance soundParam;

	private Bounds cutsceneTriggerBounds;
	private Bounds landOnTriggerBounds;
	private Bounds landOffTriggerBounds;
	private Bounds pathTriggerBounds;
	private bool isDone = false;

	/// <summary>
	/// Set once Samuel first enters the land-on box and never cleared. A restarted CheckLand
	/// therefore skips its wait, and OnCheckpointLoad uses it to decide whether to turn the rain
	/// off.
	/// </summary>
	private bool isOnMemorywallLand = false;

	void Start()
	{
		foreach (GameObject go in dummyObjects) 
		{
			go.SetActive(false);
		}

		MeshRenderer[] landMRs = land.GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer mr in landMRs) 
		{
			if (mr.material.HasProperty ("_Level"))
			{
				mr.material.SetFloat ("_Level", 1);
			}
		}

		waters.transform.localScale = Vector3.zero;

		MeshRenderer[] pathMRs = path.GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer mr in pathMRs) 
		{
			if (mr.material.HasProperty ("_Level"))
			{
				mr.material.SetFloat ("_Level", 1);
			}
		}

		cutsceneTriggerBounds = new Bounds (transform.position + cutsceneTriggerPosition, cutsceneTriggerDimensions);

		landOnTriggerBounds = new Bounds (transform.position + landOnTriggerPosition, landOnTriggerDimensions);

		landOffTriggerBounds = new Bounds (transform.position + landOffTriggerPosition, landOffTriggerDimensions);

		pathTriggerBounds = new Bounds (transform.position + pathTriggerPosition, pathTriggerDimensions);

		StartCoroutine (CheckTrigger());

		StartCoroutine (CheckLand());

		inkStain.SetActive(false);

		memoryWallR.enabled = false;
	}

	void Update()
	{
		// While the renderer is shown, keeps the wall movie in step with the pause menu: paused
		// when the menu is open, played again when it closes.
		if (InkedUIMenu.IsPaused () && memoryWallR.enabled && ((MovieTexture)memoryWallR.material.mainTexture).isPlaying) 
		{
			((MovieTexture)memoryWallR.material.mainTexture).Pause ();
		} 
		else if (!InkedUIMenu.IsPaused () && memoryWallR.enabled && !((MovieTexture)memoryWallR.material.mainTexture).isPlaying) 
		{
			((MovieTexture)memoryWallR.material.mainTexture).Play ();
		}
	}

	IEnumerator CheckTrigger()
	{
		yield return new WaitForSeconds (0.1f);

		while (!cutsceneTriggerBounds.Contains (Samuel.samuelTran.position)) 
		{
			yield return null;
		}

		Samuel.samuelController.CanControl (false);

		InkedUI.ToggleCutsceneFade (true);

		InkedUI.SetCanRestartCheckpoint (false);

		DrawnObjects.DeleteAllObjects ();

		Vector3 finalSamPos = dummySamuelMainTransform.position;

		// Uses Samuel's own height so the target differs only horizontally.
		finalSamPos.y = Samuel.samuelTran.position.y;

		// Walking is used only beyond 1 unit; the slide below moves at 1 unit per second for about
		// a second, which covers the remaining gap.
		if (Vector3.Distance (Samuel.samuelTran.position, finalSamPos) > 1)
		{
			yield return StartCoroutine (Samuel.samuelController.MoveToPositionIE (finalSamPos, 1, false));
		}

		finalSamPos.y = Samuel.samuelTran.position.y;

		// i sums frame times, so this runs about 1 s and turns Samuel up to about 90 degrees
		// toward the dummy's rotation.
		for (float i = 0; i < 1; )
		{
			Samuel.samuelTran.position = Vector3.MoveTowards (Samuel.samuelTran.position, finalSamPos, Time.deltaTime);

			Samuel.samuelTran.rotation = Quaternion.RotateTowards (Samuel.samuelTran.rotation, dummySamuelMainTransform.rotation, 90 * Time.deltaTime);

			yield return null;

			i += Time.deltaTime;
		}

		Samuel.CutsceneIdle();
		yield return new WaitForSeconds (0.5f);

		Samuel.SetSamuelVisible (false);

		katana.SetActive(false);

		foreach (GameObject go in dummyObjects) 
		{
			go.SetActive(true);
		}

		GetComponent<Animator> ().ResetTrigger ("CancelScene02");
		GetComponent<Animator> ().SetTrigger ("Scene02");

		memorywallSoundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClipMusic);

		FMODUnity.RuntimeManager.AttachInstanceToGameObject(memorywallSoundEvent, Samuel.samuelTran, Samuel.samuelRigid);

		memorywallSoundEvent.start();

		StartCoroutine (CreatorRage());

		StartCoroutine (PlayWallVideo());

		// With the 0.5 s wait below, Samuel is restored animationDuration after Scene02 was
		// triggered.
		yield return new WaitForSeconds (animationDuration - 0.5f);

		isDone = true;

		Samuel.CutsceneIdle();
		yield return new WaitForSeconds (0.5f);

		Samuel.SetSamuelVisible (true);

		Samuel.samuelController.CanControl (true);

		InkedUI.ToggleCutsceneFade (false);

		InkedUI.SetCanRestartCheckpoint (true);

		Samuel.samuelTran.position = dummySamuelMainTransform.position + 0.5284396f * Vector3.down;
		Samuel.samuelTran.rotation = dummySamuelMainTransform.rotation;

		// Unparents the katana so it stays at the dummy katana's pose instead of following its
		// former parent.
		katana.transform.SetParent (null);

		katana.transform.position = dummyKatana.transform.position;
		katana.transform.rotation = dummyKatana.transform.rotation;

		foreach (GameObject go in dummyObjects) 
		{
			go.SetActive(false);
		}

		StartCoroutine (CheckPath());
	}

	IEnumerator PlayWallVideo()
	{
		yield return new WaitForSeconds (8);

		memoryWallR.enabled = true;

		((MovieTexture)memoryWallR.material.mainTexture).Play();
	}

	IEnumerator CheckLand()
	{
		while (!landOnTriggerBounds.Contains (Samuel.samuelTran.position) && !isOnMemorywallLand)
		{
			yield return null;
		}

		isOnMemorywallLand = true;

		MeshRenderer[] landMRs = land.GetComponentsInChildren<MeshRenderer>();

		// Over about 2 s (0.5 per second), _Level goes from 1 to 0 and the waters' y scale grows
		// from 0 to 1; at i = 0.5 the scale is (1, 0.5, 1).
		for (float i = 0; i < 1; )
		{
			foreach (MeshRenderer mr in landMRs) 
			{
				if (mr.material.HasProperty ("_Level"))
				{
					mr.material.SetFloat ("_Level", 1 - i);		
				}
			}

			waters.transform.localScale = Vector3.one - Vector3.up * (1 - i);

			yield return null;

			i += 0.5f * Time.deltaTime;
		}

		while (!landOffTriggerBounds.Contains (Samuel.samuelTran.position))
		{
			yield return null;
		}

		// Runs once Samuel reaches the land-off box after the fade-in; the loop below reverses
		// both changes over another 2 s.
		landBackCollider.SetActive(true);

		memoryWallR.gameObject.SetActive(false);

		landMRs = land.GetComponentsInChildren<MeshRenderer>();

		for (float i = 0; i < 1; )
		{
			foreach (MeshRenderer mr in landMRs) 
			{
				if (mr.material.HasProperty ("_Level"))
				{
					mr.material.SetFloat ("_Level", i);		
				}
			}

			waters.transform.localScale = Vector3.one - Vector3.up * i;

			yield return null;

			i += 0.5f * Time.deltaTime;
		}
	}

	IEnumerator CheckPath()
	{
		MeshRenderer[] pathMRs = path.GetComponentsInChildren<MeshRenderer>();

		// Fades the path in over about 2 s as soon as the cutscene ends, then fades it out once
		// Samuel enters the path box.
		for (float i = 0; i < 1; )
		{
			foreach (MeshRenderer mr in pathMRs) 
			{
				if (mr.material.HasProperty ("_Level"))
				{
					mr.material.SetFloat ("_Level", 1 - i);		
				}
			}

			yield return null;

			i += 0.5f * Time.deltaTime;
		}

		while (!pathTriggerBounds.Contains (Samuel.samuelTran.position)) 
		{
			yield return null;
		}

		pathBackCollider.SetActive(true);

		for (float i = 0; i < 1; )
		{
			foreach (MeshRenderer mr in pathMRs) 
			{
				if (mr.material.HasProperty ("_Level"))
				{
					mr.material.SetFloat ("_Level", i);		
				}
			}

			yield return null;

			i += 0.5f * Time.deltaTime;
		}
	}

	IEnumerator CreatorRage()
	{
		// Counted from the start of Scene02, since CheckTrigger launches this alongside the
		// animation.
		yield return new WaitForSeconds (65);

		CreatorArms.SmashTable ();

		prologueRain.ToggleRain (true);

		inkStain.SetActive (true);

		voiceline.OnSwitch (null);

		yield return new WaitForSeconds (0.5f);

		soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClip);

		FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, Samuel.samuelTran, Samuel.samuelRigid);

		soundEvent.getParameter("End", out soundParam);

		soundEvent.start();
	}

	/// <summary>
	/// Sets the rain event's End parameter to 1; does nothing before CreatorRage has fetched it.
	/// </summary>
	public void StopRainSound()
	{
		if (soundParam != null)
		{
			soundParam.setValue(1);
		}
	}

	public override bool IsDone()
	{
		return isDone;
	}

	/// <summary>
	/// Restores isDone. On false it stops every coroutine of this component, stops and releases
	/// both sounds and cancels Scene02. It hides the dummies, the ink stain and the wall video, and
	/// turns off the rain only if Samuel had reached the land. It resets the path to _Level 1 and
	/// restarts CheckTrigger and CheckLand so the scene can play again.
	/// </summary>
	public override void OnCheckpointLoad (bool newIsDone)
	{
		isDone = newIsDone;

		if (!newIsDone) 
		{
			StopAllCoroutines ();

			if (soundEvent != null)
			{
				soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				soundEvent.release();
			}

			if (memorywallSoundEvent != null)
			{
				memorywallSoundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				memorywallSoundEvent.release();
			}	

			GetComponent<Animator> ().SetTrigger ("CancelScene02");

			if (isOnMemorywallLand)
			{
				prologueRain.ToggleRain (false);
			}

			foreach (GameObject go in dummyObjects) 
			{
				go.SetActive(false);
			}

			MeshRenderer[] pathMRs = path.GetComponentsInChildren<MeshRenderer>();

			foreach (MeshRenderer mr in pathMRs) 
			{
				if (mr.material.HasProperty ("_Level"))
				{
					mr.material.SetFloat ("_Level", 1);
				}
			}

			pathBackCollider.SetActive(false);

			inkStain.SetActive(false);

			memoryWallR.enabled = false;

			memoryWallR.gameObject.SetActive(true);

			((MovieTexture)memoryWallR.material.mainTexture).Stop();

			StartCoroutine (CheckTrigger());

			StartCoroutine (CheckLand());
		}
	}

	void OnDestroy()
	{
		if (soundEvent != null)
		{
			soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			soundEvent.release();
		}

		if (memorywallSoundEvent != null)
		{
			memorywallSoundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			memorywallSoundEvent.release();
		}
	}
}
