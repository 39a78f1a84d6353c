using UnityEngine;
using System.Collections;

public class Cheats : MonoBehaviour {

	Transform checkpoints;

	GameObject numbers, grid;

	bool isActive = false;

	public static bool useGodMode = false;

	public static bool superJumpCheat = false;

	void Start () 
	{
		checkpoints = GameObject.Find ("Checkpoints").transform;

		numbers = GameObject.Find ("numbers");

		grid = GameObject.Find ("PaperGrid");

		if (numbers != null)
		{
			numbers.SetActive (false);
		}

		if (grid != null)
		{
			grid.SetActive (false);
		}

		useGodMode = false;

		superJumpCheat = false;
	}

	void Update () 
	{
		#if !UNITY_EDITOR
		if (!Debug.isDebugBuild)
		{
			return;
		}
		#endif

		if (Input.GetKeyDown(KeyCode.Tab))
		{
			isActive = !isActive;
		}
	}

	void OnGUI()
	{
		if (!isActive)
		{
			return;
		}

		if (GUI.Button (new Rect (10, 10, 50, 50), "<<"))
		{
			if (CheckPoint.lastCheckpoint == null)
			{
				Samuel.samuelTran.position = checkpoints.GetChild(0).GetChild(0).position;
			}
			else
			{
				var cp = checkpoints.childCount;

				for (int i = 1; i < cp; i++) 
				{
					if (checkpoints.GetChild (i).gameObject.Equals (CheckPoint.lastCheckpoint.gameObject)) 
					{
						Samuel.samuelTran.position = checkpoints.GetChild (i - 1).position + checkpoints.GetChild (i - 1).gameObject.GetComponent<CheckPoint> ().respawnPosition;

						CheckPoint.lastCheckpoint = checkpoints.GetChild (i - 1).gameObject.GetComponent<CheckPoint>();

						Samuel.SetRespawnPosition (checkpoints.GetChild (i - 1).position + checkpoints.GetChild (i - 1).gameObject.GetComponent<CheckPoint> ().respawnPosition);
						InkedSaveLoad.SaveLocal();
						break;
					}
				}
			}
		}

		if (GUI.Button (new Rect (65, 10, 50, 50), ">>"))
		{
			if (CheckPoint.lastCheckpoint == null)
			{
				Samuel.samuelTran.position = checkpoints.GetChild(0).GetChild(0).position;
			}
			else
			{
				var cp = checkpoints.childCount;

				for (int i = 0; i < cp - 1; i++) 
				{
					if (checkpoints.GetChild (i).gameObject.Equals (CheckPoint.lastCheckpoint.gameObject)) 
					{
						Samuel.samuelTran.position = checkpoints.GetChild (i + 1).position + checkpoints.GetChild (i + 1).gameObject.GetComponent<CheckPoint> ().respawnPosition;

						CheckPoint.lastCheckpoint = checkpoints.GetChild (i + 1).gameObject.GetComponent<CheckPoint>();

						Samuel.SetRespawnPosition (checkpoints.GetChild (i + 1).position + checkpoints.GetChild (i + 1).gameObject.GetComponent<CheckPoint> ().respawnPosition);
						InkedSaveLoad.SaveLocal();
						break;
					}
				}
			}
		}

		if (GUI.Button (new Rect (10, 70, 110, 50), "Get all objects"))
		{
			ObjectsScript.objectsScript.DeleteAllBlue ();
			int[] shapesParam = { 3, 1, 1, 0 };
			bool[] wheels = { true, true, true, true, true, true };

			ObjectsScript.objectsScript.LoadObjectsScript (shapesParam, wheels, ObjectsScript.objectsScript.IsBlowerTurbine ());
		}

		string superJumpStr = "Super jump: Off";
		if (superJumpCheat)
		{
			superJumpStr = "Super jump: On";
		}

		if (GUI.Button (new Rect (10, 130, 110, 50), superJumpStr))
		{
			superJumpCheat = !superJumpCheat;

			if (superJumpCheat)
			{
				Samuel.samuelController.jumpSpeed *= 3f;

				useGodMode = true;
			}
			else
			{
				Samuel.samuelController.jumpSpeed /= 3f;
			}
		}

		string speedC = "speed x1";
		if (Time.timeScale == 3f)
		{
			speedC = "speed x3";
		}
		else if (Time.timeScale == 10f)
		{
			speedC = "speed x10";
		}

		if (GUI.Button(new Rect(10, 190, 110, 50), speedC))
		{
			if (Time.timeScale == 1f)
			{
				Time.timeScale = 3f;
			}
			else if (Time.timeScale == 3f)
			{
				Time.timeScale = 10f;
			}
			else
			{
				Time.timeScale = 1f;
			}
		}

		if (numbers != null)
		{
			string numbStr = "Numbers: Off";
			if (numbers.activeInHierarchy)
			{
				numbStr = "Numbers: On";
			}

			if (GUI.Button(new Rect(10, 250, 110, 50), numbStr))
			{
				numbers.SetActive (!numbers.activeInHierarchy);
			}
		}
			
		if (GUI.Button(new Rect(10, 310, 110, 50), "Take screenshot"))
		{
			StartCoroutine(TakeScreenshot());
		}

		string godStr = "God mode: Off";
		if (useGodMode)
		{
			godStr = "God mode: On";
		}

		if (GUI.Button(new Rect(10, 370, 110, 50), godStr))
		{
			useGodMode = !useGodMode;
		}

		string blowerStr = "Green object:\nBlower";
		if (ObjectsScript.objectsScript.IsBlowerTurbine())
		{
			blowerStr = "Green object:\nTurbine";
		}

		if (GUI.Button(new Rect(10, 430, 110, 50), blowerStr))
		{
			ObjectsScript.objectsScript.ActivateTurbineCheats (!ObjectsScript.objectsScript.IsBlowerTurbine());
		}

		if (GUI.Button(new Rect(10, 490, 110, 50), "Collect all\nsecret birds"))
		{
			for (int i = 0; i < 20; i++) 
			{
				RememberGameState.gameState.penhenCollected [i] = true;
			}
			RememberGameState.SaveState ();
		}

		if (GUI.Button(new Rect(10, 550, 110, 50), "Unlock all\nchapters"))
		{
			RememberGameState.gameState.lastVisitedCherry = 35;
			RememberGameState.SaveState ();
		}

		string[] sceneTypes = System.Enum.GetNames(typeof(LoadLevelInBackground.InkedScene));
		for (int i = 0; i < sceneTypes.Length; i++) 
		{
			if (GUI.Button (new Rect (Screen.width - 165, 10 + i * 50, 160, 40), sceneTypes [i])) 
			{
				InkedSaveLoad.SaveGlobal ();
				UnityEngine.SceneManagement.SceneManager.LoadScene (LoadLevelInBackground.inkedSceneNames [i]);
			}
		}

		if (GUI.Button (new Rect (Screen.width - 165, 10 + sceneTypes.Length * 50, 160, 40), "Credits")) 
		{
			InkedSaveLoad.SaveGlobal ();
			InkedUIMenu.turnOnCredits = 1;

			UnityEngine.SceneManagement.SceneManager.LoadScene (LoadLevelInBackground.inkedSceneNames [0]);
		}

		Transform checkpointsTransform = GameObject.Find ("Checkpoints").transform;

		if (checkpointsTransform != null)
		{
			for (int i = 0; i < checkpointsTransform.childCount; i++) 
			{
				if (GUI.Button (new Rect (Screen.width - 290, 10 + i * 25, 110, 20), "Checkpoint " + i))
				{
					GameObject.Find ("Samuel").transform.position = checkpointsTransform.GetChild (i).position + checkpointsTransform.GetChild (i).gameObject.GetComponent<CheckPoint> ().respawnPosition;
					GameObject.Find ("CameraHolder").transform.position = checkpointsTransform.GetChild (i).position + checkpointsTransform.GetChild (i).gameObject.GetComponent<CheckPoint> ().respawnPosition;
				}
			}
		}
	}

	IEnumerator TakeScreenshot()
	{
		yield return null;

		isActive = false;

		yield return null;

		System.DateTime dt = System.DateTime.Now;
		screenshotCount++;
		string timestamp = dt.Day + "." + dt.Month + "." + dt.Year + ". - " + dt.Hour + "." + dt.Minute + "." + dt.Second;

		Application.CaptureScreenshot ("Build/Screenshots/Screenshot " + timestamp + ".png");

		yield return null;

		isActive = true;
	}

	private static int screenshotCount = 0;
}
