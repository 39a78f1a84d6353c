/*
 * Drives a steam machine that takes in an ice cube and then fires its switchables once a red fire
 * reaches it. Update first waits for an IceCube in one box, and CloseHatch lowers the hatch and
 * walks the cube to its final offset. Only then does Update look for RedFire in a second box and
 * start OpenGate. A pointer dial follows the current stage, and with restartAfterDone the cycle
 * can run again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class SteamGateMechanism : MonoBehaviour
{
	//only triggers when isIceCubeIn == false
	public Vector3 iceCubeTriggerPositionOffset;
	/// <summary>
	/// Physics.OverlapBox takes half extents, hence these full dimensions are halved in Update.
	/// </summary>
	public Vector3 iceCubeTriggerDimensions;

	Vector3 startPointerEuler = new Vector3(0, 0, 130);
	Vector3 middlePointerEuler = new Vector3(0, 0, 80);
	Vector3 endPointerEuler = new Vector3(0, 0, -30);

	public Vector3 iceCubeMiddlePositionOffset;
	public Vector3 iceCubeFinalPositionOffset;

	bool isIceCubeIn;
	bool isIceCubeOnPosition;

	public Vector3 fireTriggerPositionOffset;
	public Vector3 fireTriggerDimensions;

	public Transform mechanismHatch;

	public Transform pointerTransform;

	public Switchable[] switchable;
	/// <summary>
	/// Paired by index with switchable, so it needs at least as many entries.
	/// </summary>
	public float[] delay;

	public bool restartAfterDone;

	bool isDone;

	Vector3 hatchStartPosition;

	Transform iceCubeTransform;

	[FMODUnity.EventRef]
	public string soundClipHit = "event:/Inked/Act 2/Frostland/Machinery/Steam machine";
	[FMODUnity.EventRef]
	public string soundClipFire = "event:/Inked/Act 2/Frostland/Machinery/Steam";


    void Update()
	{
		if (!isIceCubeIn)
		{
			Collider[] allColliders = Physics.OverlapBox(transform.position + iceCubeTriggerPositionOffset, iceCubeTriggerDimensions * 0.5f);

			foreach (Collider c in allColliders)
			{
				if (c.tag == "IceCube")
				{
					isIceCubeIn = true;
					// The captured cube is frozen and cannot snap, so only CloseHatch moves it
					// from here.
					c.GetComponent<SnapOnCube>().CancelSnapOn();
					c.GetComponent<SnapOnCube>().canSnapOn = false;
					c.GetComponent<Rigidbody>().isKinematic = true;
					c.GetComponent<BehindTheWallEffect>().effectEnabled = false;
					iceCubeTransform = c.transform;
					StartCoroutine(CloseHatch());
					break;
				}
			}
		}

		if (isIceCubeOnPosition && !isDone)
		{
			Collider[] allColliders = Physics.OverlapBox(transform.position + fireTriggerPositionOffset, fireTriggerDimensions * 0.5f);

			foreach (Collider c in allColliders)
			{
				if (c.tag == "RedFire")
				{
					isDone = true;
					StartCoroutine(OpenGate());
					break;
				}
			}
		}

		if (isDone)
		{
			// The dial turns at 20 degrees per second: 130 to 80 takes 2.5 seconds, and 80 to -30
			// takes 5.5.
			pointerTransform.localRotation = Quaternion.RotateTowards(pointerTransform.localRotation, Quaternion.Euler(endPointerEuler), 20 * Time.deltaTime);
		}
		else if (isIceCubeOnPosition)
		{
			pointerTransform.localRotation = Quaternion.RotateTowards(pointerTransform.localRotation, Quaternion.Euler(middlePointerEuler), 20 * Time.deltaTime);
		}
		else
		{
			pointerTransform.localRotation = Quaternion.RotateTowards(pointerTransform.localRotation, Quaternion.Euler(startPointerEuler), 20 * Time.deltaTime);
		}
	}


	IEnumerator CloseHatch ()
	{
		Vector3 startPos = mechanismHatch.position;
		hatchStartPosition = startPos;
		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			mechanismHatch.position = Vector3.Lerp(startPos, startPos + Vector3.down * 1.06f, i);
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		startPos = iceCubeTransform.position;
		Vector3 iceCubeStartPosition = transform.position + iceCubeMiddlePositionOffset;
		// The first slide keeps the cube's current height, so it moves only sideways over about
		// half a second before settling to the full middle offset over about two.
		iceCubeStartPosition.y = startPos.y;

		for (float i = 0; i < 1; i += 2 * Time.deltaTime)
		{
			iceCubeTransform.position = Vector3.Lerp(startPos, iceCubeStartPosition, i);
			yield return null;
		}


		RuntimeManager.PlayOneShot(soundClipHit, transform.position);

		startPos = iceCubeTransform.position;

		for (float i = 0; i < 1; i += 0.5f * Time.deltaTime)
		{
			iceCubeTransform.position = Vector3.Lerp(startPos, transform.position + iceCubeMiddlePositionOffset, i);
			yield return null;
		}

		RuntimeManager.PlayOneShot(soundClipHit, transform.position);

		for (float i = 0; i < 1; i += 0.5f * Time.deltaTime)
		{
			iceCubeTransform.position = Vector3.Lerp(transform.position + iceCubeMiddlePositionOffset, transform.position + iceCubeFinalPositionOffset, i);
			yield return null;
		}

		RuntimeManager.PlayOneShot(soundClipHit, transform.position);

		// Set last, so the fire check in Update cannot start before the cube reaches its final
		// offset.
		isIceCubeOnPosition = true;
	}


	IEnumerator OpenGate ()
	{
		yield return new WaitForSeconds(2);

		RuntimeManager.PlayOneShot(soundClipFire, transform.position);

		yield return new WaitForSeconds(1);

		for (int i = 0; i < switchable.Length; i++)
		{
			// Passes null as the switch, so an IceGenerator triggered here skips ResetSwitch.
			switchable[i].OnSwitch(null);
			yield return new WaitForSeconds(delay[i]);
		}

		if (restartAfterDone)
		{
			// Returns the hatch at once to where CloseHatch found it and clears the flags so a new
			// cube can be taken; the previous cube is not moved or released.
			mechanismHatch.position = hatchStartPosition;
			isIceCubeIn = false;
			isIceCubeOnPosition = false;
			isDone = false;
		}
	}
}
