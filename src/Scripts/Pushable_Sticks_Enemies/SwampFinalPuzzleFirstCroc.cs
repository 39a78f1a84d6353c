/*
 * Once Samuel enters the trigger area, moves a crocodile toward its cage at 2 units per second for
 * as long as it is alive. IsDone always reports false, so every checkpoint load restarts the wait
 * for Samuel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwampFinalPuzzleFirstCroc : RememberIsDone
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions = new Vector3(10f, 2f, 10f);
	public Crocodile crocodile;
	public CrocCage crocCage;

	private Bounds triggerBounds;
	
	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		StartCoroutine(CheckTrigger());
	}

	IEnumerator CheckTrigger()
	{
		while (!triggerBounds.Contains(Samuel.samuelTran.position))
		{
			yield return null;
		}

		while (crocodile.IsAlive())
		{
			// The crocodile's position is overwritten every frame while it is alive.
			crocodile.transform.position = Vector3.MoveTowards(crocodile.transform.position, crocCage.transform.position, 2f * Time.deltaTime);
			yield return null;
		}
	}

	public override bool IsDone()
	{
		return false;
	}

	public override void OnCheckpointLoad(bool newIsDone)
	{
		StopAllCoroutines();
		StartCoroutine(CheckTrigger());
	}
}
