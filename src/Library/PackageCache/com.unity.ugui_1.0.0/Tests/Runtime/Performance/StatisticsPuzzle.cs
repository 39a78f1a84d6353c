/*
 * Records how often and how long players spend on a puzzle, in PlayerPrefs keys suffixed with
 * puzzleName. A coroutine waits for a Player-tagged collider in the enter box, then times how long
 * until one reaches the exit box. It then adds one play and the elapsed time to the saved totals.
 * GetInfo formats the totals and counts an exit if it is called mid-puzzle.
 */
using UnityEngine;
using System.Collections;

public class StatisticsPuzzle : MonoBehaviour
{
	public string puzzleName;
	public Vector3 triggerEnterDimensions;
	public Vector3 triggerEnterCenter;
	public Vector3 triggerExitDimensions;
	public Vector3 triggerExitCenter;

	private int playsNumber;
	private float totalTime;
	private float enterTime;

	private bool isEntered;
	private bool isDone;

	private void Start()
	{
		playsNumber = PlayerPrefs.GetInt("StatisticsPuzzlePlays" + puzzleName, 0);
		totalTime = PlayerPrefs.GetFloat("StatisticsPuzzleTime" + puzzleName, 0f);

		StartCoroutine(CheckForPlayer());
	}

	private IEnumerator CheckForPlayer()
	{
		// Both boxes are polled once per second, so a recorded time can be off by up to about a
		// second.
		yield return new WaitForSeconds(1.0f);

		while (!isEntered)
		{
			Collider[] colliders = Physics.OverlapBox(transform.position + triggerEnterCenter, triggerEnterDimensions / 2.0f);
			foreach (Collider c in colliders)
			{
				if (c.tag.Equals("Player"))
				{
					isEntered = true;
				}
			}
			yield return new WaitForSeconds(1.0f);
		}

		enterTime = Time.time;

		while (!isDone)
		{
			Collider[] colliders = Physics.OverlapBox(transform.position + triggerExitCenter, triggerExitDimensions / 2.0f);
			foreach (Collider c in colliders)
			{
				if (c.tag.Equals("Player"))
				{
					isDone = true;
				}
			}
			yield return new WaitForSeconds(1.0f);
		}

		playsNumber++;
		totalTime += Time.time - enterTime;

		PlayerPrefs.SetInt("StatisticsPuzzlePlays" + puzzleName, playsNumber);
		PlayerPrefs.SetFloat("StatisticsPuzzleTime" + puzzleName, totalTime);
		PlayerPrefs.Save();
	}

	public string GetInfo()
	{
		int exitTimes = PlayerPrefs.GetInt("StatisticsPuzzleExit" + puzzleName, 0);

		// Each call made while the puzzle is started but unfinished adds one to the saved exit
		// count.
		if (isEntered && !isDone)
		{
			PlayerPrefs.SetInt("StatisticsPuzzleExit" + puzzleName, exitTimes + 1);
			PlayerPrefs.Save();

			exitTimes++;
		}

		// Keeps the average's division defined. For example, 125.7 total seconds over 3 plays
		// shows an average of 41.
		if (playsNumber == 0)
		{
			playsNumber = 1;
		}

		return puzzleName.PadRight(20) + " - Times played: " + playsNumber.ToString().PadRight(3) + ", Average time to solve: " + ((int)(totalTime / playsNumber)).ToString().PadRight(5) + " s, Total time: " + ((int)(totalTime)).ToString().PadRight(5) + " s, Times exited: " + exitTimes.ToString().PadRight(3);
	}

}
