using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StatisticsMaster : MonoBehaviour
{
	public static StatisticsMaster statisticsMaster;

	void Awake()
	{
		statisticsMaster = this;
	}

	// The player leaves the level: another scene loads in its place, or the game quits
	void OnDestroy()
	{
		SaveStatistics();
	}
		
	public void SaveStatistics()
	{
		string text = string.Empty;

		// Every child needs a StatisticsPuzzle. Each adds one line preceded by a newline, so the
		// text starts with an empty line.
		for (int i = 0, count = transform.childCount; i < count; i++)
		{
			string info = transform.GetChild(i).GetComponent<StatisticsPuzzle>().GetInfo();
			text = text + System.Environment.NewLine + info;
		}

		// One file per scene name, overwritten on every save.
		File.WriteAllText(Application.persistentDataPath + "/statistics - " + SceneManager.GetActiveScene().name + ".txt", text);
	}
}
