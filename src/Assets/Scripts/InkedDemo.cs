/*
 * In a demo build, loads the DemoEnd scene when a scene past index 4 of inkedSceneNames starts,
 * and reports the demo flag to other code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InkedDemo : MonoBehaviour
{
	private static InkedDemo inkedDemo;
	
	public bool isDemo;
	
	void Awake()
	{
		inkedDemo = this;
	}
	
	void Start ()
	{
		string currentSceneString = SceneManager.GetActiveScene().name;
		int currentSceneInt = 0;
		
		// Without a break the last matching name wins; an unmatched scene keeps index 0 and so
		// never redirects.
		for (int n =0; n < LoadLevelInBackground.inkedSceneNames.Length; n++) 
		{
			if (currentSceneString == LoadLevelInBackground.inkedSceneNames[n])
			{
				currentSceneInt = n;
			}
		}

		if (isDemo && currentSceneInt > 4)
		{
			SceneManager.LoadScene("DemoEnd");
		}
	}

	public static void LoadDemoEnd()
	{
		SceneManager.LoadScene("DemoEnd");
	}
	
	public static bool IsDemo()
	{
		// Reports false when no instance has woken.
		if (inkedDemo == null)
		{
			return false;
		}
		
		return inkedDemo.isDemo;
	}
}
