/*
 * Switches once when Samuel's position is inside a box. The box is checked every 0.1 s after first
 * waiting for the pause menu to close, and unless isStatic is set it follows the transform on each
 * check.
 */
using System.Collections;
using UnityEngine;

public class SwitchAreatrigger : Switch
{
    public Vector3 triggerCenter;
	public Vector3 triggerDimensions;
	public bool isStatic;

    private Bounds bounds;

	void Start()
	{
		bounds = new Bounds(transform.position + triggerCenter, triggerDimensions);

		StartCoroutine(CheckPlayer());
	}

	public override void ResetSwitch()
	{
		ResetSwitch(false);
	}

	IEnumerator CheckPlayer()
	{
		yield return new WaitForSeconds(0.1f);

		while (InkedUIMenu.IsPaused())
		{
			yield return null;
		}

		while (!isSwitched)
		{
			if(!isStatic)
			{
				bounds = new Bounds(transform.position + triggerCenter, triggerDimensions);
			}

			if (!isSwitched && bounds.Contains(Samuel.samuelTran.position))
			{
				isSwitched = true;
				OnSwitch();
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Only false has any effect: it clears the flag and restarts polling. True is ignored.
	/// </summary>
	public void ResetSwitch(bool newIsSwitched)
	{
		if(!newIsSwitched)
		{
			isSwitched = newIsSwitched;
			StopAllCoroutines();
			StartCoroutine(CheckPlayer());
		}
	}
}
