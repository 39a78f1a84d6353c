/*
 * Gates the buffalo pen until the buffaloes are all inside a trigger box, then swings the door
 * shut and marks the puzzle done. CheckTrigger polls every frame: a buffalo inside the box has its
 * BuffaloBus component disabled, and one outside is re-enabled and reset if it had been disabled.
 * Null entries in buffaloBus are skipped, so they never block completion. OnCheckpointLoad with
 * false stops the running check, restores the door and the buffaloes, and starts polling again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BuffaloPenPuzzle : RememberIsDone
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;

	public BuffaloBus[] buffaloBus;
	public Transform doorTransform;

	private Bounds triggerBounds;
	private bool isDone = false;
	private Quaternion startDoorRot;

	void Start()
	{
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

		startDoorRot = doorTransform.rotation;
		StartCoroutine(CheckTrigger());
	}

	private IEnumerator CheckTrigger()
	{
		yield return new WaitForSeconds(0.1f);

		while (true)
		{
			bool allIn = true;
			foreach (BuffaloBus bb in buffaloBus)
			{
				if (bb == null)
				{
					continue;
				}

				if (!triggerBounds.Contains(bb.transform.position))
				{
					allIn = false;

					// A buffalo that was disabled inside the box and has since left it gets its
					// behaviour back and is reset.
					if (!bb.enabled)
					{
						bb.enabled = true;
						bb.ResetBuffaloBus();
					}
				}
				else
				{
					bb.enabled = false;
				}
			}

			if (allIn)
			{
				break;
			}
			yield return null;
		}

		Quaternion startRot = doorTransform.localRotation;
		Quaternion endRot = Quaternion.identity;
		// Timer advances by frame time, so the door lerps from its current local rotation to
		// identity over about one second.
		for(float timer = 0f; timer < 1f; timer += Time.deltaTime)
		{
			doorTransform.localRotation = Quaternion.Lerp(startRot, endRot, timer);
			yield return null;
		}

		isDone = true;
	}

	public override void OnCheckpointLoad(bool newIsDone)
	{
		if (newIsDone == false)
		{
			isDone = false;
			// Stopping first keeps a single CheckTrigger running once the new one starts below.
			StopAllCoroutines();

			// Restores the world rotation captured in Start, undoing the local-rotation lerp of
			// the door.
			doorTransform.rotation = startDoorRot;
			foreach (BuffaloBus bb in buffaloBus)
			{
				if (bb == null)
				{
					continue;
				}

				if (!bb.enabled)
				{
					bb.enabled = true;
				}
				bb.ResetBuffaloBus();
			}

			StartCoroutine(CheckTrigger());
		}
	}

	public override bool IsDone()
	{
		return isDone;
	}
}
