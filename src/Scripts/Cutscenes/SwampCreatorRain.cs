/*
 * Raises the water and starts rain and music the first time Samuel enters one box-shaped area.
 * CheckTrigger waits for Samuel and lerps the water up in two stages, and isDone turns true once
 * the first stage ends. A second area, checked in Update, only switches the rain on and marks the
 * sequence as skipped. ResetPuzzle rewinds everything for a checkpoint load unless the sequence
 * counts as done or was skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class SwampCreatorRain : MonoBehaviour
{
	public PrologueRain[] rain;
	public Transform waterTranform;

	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public float middleY;
	public float topY;
	public float middleYSpeed = 0.5f;
	public float topYSpeed = 0.2f;

	[Header("Cherry skip bounds")]
	public Vector3 skipEndTriggerPosition;
	public Vector3 skipEndTriggerDimensions = new Vector3(10f, 2f, 10f);

	public StudioEventEmitter rainEvent;
	public StudioEventEmitter musicEvent;

	private Bounds triggerBounds;
	private Bounds skipToEndBounds;
	private bool isDone;
	private bool isSkipped;
	private Vector3 startWaterPosition;

	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		skipToEndBounds = new Bounds(transform.position + skipEndTriggerPosition, skipEndTriggerDimensions);

		// The resting water height that ResetPuzzle restores.
		startWaterPosition = waterTranform.position;

		StartCoroutine(CheckTrigger());
	}

	void Update()
	{
		if (!isSkipped && skipToEndBounds.Contains(Samuel.samuelTran.position))
		{
			isSkipped = true;

			foreach (PrologueRain r in rain)
			{
				r.ToggleRain(true);
			}

			rainEvent.Play();
		}
	}

	IEnumerator CheckTrigger()
	{
		// Skips one frame before the first bounds test.
		yield return null;

		while (!triggerBounds.Contains(Samuel.samuelTran.position))
		{
			yield return null;
		}

		foreach (PrologueRain r in rain)
		{
			r.ToggleRain(true);
		}

		CreatorArms.SmashTable();

		StartCoroutine(PlayMusic());

		Vector3 startPos = waterTranform.position;
		// Both targets are offsets from the water's height at trigger time. For example, startY 0,
		// middleY 2 and topY 5 give 2 and then 5.
		Vector3 middlePos = startPos + middleY * Vector3.up;
		Vector3 endPos = startPos + topY * Vector3.up;

		// The lerp factor grows by speed × deltaTime, so the default 0.5 takes about 2 seconds and
		// the top stage at 0.2 takes about 5. The last frame stops short of the exact target.
		for (float i = 0f; i < 1f; i += middleYSpeed * Time.deltaTime)
		{
			waterTranform.position = Vector3.Lerp(startPos, middlePos, i);
			yield return null;
		}
		isDone = true;

		for (float i = 0f; i < 1f; i += topYSpeed * Time.deltaTime)
		{
			waterTranform.position = Vector3.Lerp(middlePos, endPos, i);
			yield return null;
		}
		isDone = true;
	}

	IEnumerator PlayMusic()
	{
		rainEvent.Play();

		yield return new WaitForSeconds(1f);

		musicEvent.Play();
	}

	public bool IsDone()
	{
		return isDone;
	}

	public void ResetPuzzle(bool newIsDone)
	{
		// Coroutines are always stopped. When newIsDone is true or the skip area was reached,
		// nothing restarts, so the water stays where it stopped.
		StopAllCoroutines();

		if (!newIsDone && !isSkipped)
		{
			isDone = false;
			StartCoroutine(CheckTrigger());

			waterTranform.position = startWaterPosition;

			foreach (PrologueRain r in rain)
			{
				r.ToggleRain(false);
			}

			rainEvent.Stop();
			musicEvent.Stop();

			CreatorArms.CancelSmashTable();
		}
	}
}
