/*
 * Drives two burn-triggered block sequences and a winch-driven door. When the small burnable
 * starts burning, the winch's full angle is restored, the door target changes and the small
 * platform tilts. When the large one starts burning down, the platform tilts and the large block
 * moves through three transforms. After the first burn, HandleBlock maps winch progress to the
 * door rotation and cable length every frame.
 */
using UnityEngine;
using System.Collections;

public class EgyptianBlocksPuzzle : MonoBehaviour {
	public BurnableObject bo;
	public BurnableObject burnableObjectLarge;
	public SnapOnWinch winch;
	public WinchDoor door;
	public Transform cable;
	public Transform smallBlockPlatform;
	public Transform largeBlockPlatform;
	public Transform largeBlock;
	public Transform largeBlockStartTranform;
	public Transform largeBlockMiddleTranform;
	public Transform largeBlockEndTransform;
	
	private bool isDoneBridge1;
	private bool isDoneBridgeLarge;
	private float startCableScaleZ;
	/// <summary>
	/// These four thresholds split winch progress into five bands used by HandleBlock.
	/// </summary>
	private float progress1 = 0.1f;
    private float progress2 = 0.2f;
    private float progress3 = 0.8f;
    private float progress4 = 0.9f;

	void Start () {
		// The winch is limited to one sixth of its range until SmallPlatformBurn multiplies it by
		// 6 again.
		winch.winchMaxAngle *= 0.16666667f;
		door.finalPosition = new Vector3 (-1, 0, 0);
		startCableScaleZ = cable.localScale.z;
	}
	
	void Update () {
		if(!isDoneBridge1 && bo.StartedBurning()) {
			isDoneBridge1 = true;
			StartCoroutine(SmallPlatformBurn());
		}
		if(!isDoneBridgeLarge && burnableObjectLarge.BurnDownStarted()) {
			isDoneBridgeLarge = true;
			StartCoroutine(LargeBlockFall());
		}
		HandleBlock();
	}
	
	IEnumerator SmallPlatformBurn() {
		winch.winchMaxAngle *= 6;
		door.finalPosition = new Vector3 (-14, 1.9f, 0);
		yield return new WaitForSeconds (1);
		Vector3 startEuler = smallBlockPlatform.eulerAngles;
		// A step of 0.3 per second makes the 7.5 degree tilt take about 3.3 seconds.
		for (float i = 0; i < 1; i += 0.3f * Time.deltaTime) {
			smallBlockPlatform.eulerAngles = Vector3.Lerp (startEuler, startEuler + 7.5f * Vector3.back, i);
			yield return null;
		}
	}

	IEnumerator LargeBlockFall() {
		Quaternion startPlatformRot = largeBlockPlatform.rotation;
		Quaternion endPlatformRot = startPlatformRot * Quaternion.Euler(0, 0, 15);
		Vector3 startBlockPos = largeBlock.position;
		Quaternion startBlockRot = largeBlock.rotation;
		// This leg lasts burnDownTime seconds. A burnDownTime of zero makes the step infinite, so
		// the body runs only once at t = 0.
		for (float t = 0; t < 1; t += Time.deltaTime / burnableObjectLarge.burnDownTime) {
			largeBlockPlatform.rotation = Quaternion.Lerp (startPlatformRot, endPlatformRot, t);
			largeBlock.position = Vector3.Lerp (startBlockPos, largeBlockStartTranform.position, t);
			largeBlock.rotation = Quaternion.Lerp (startBlockRot, largeBlockStartTranform.rotation, t);
			yield return null;
		}
		// The loop stops before t reaches 1, so both rotations are set to their end values here.
		// The position needs no such step because the next leg starts from
		// largeBlockStartTranform.
		largeBlockPlatform.rotation = Quaternion.Lerp (startPlatformRot, endPlatformRot, 1);
		largeBlock.rotation = Quaternion.Lerp (startBlockRot, largeBlockStartTranform.rotation, 1);
		float smoothParam = 0;
		// The curve shapes each leg: this one lasts 2 s and the next 1 s.
		for (float t = 0; t < 1; t += 0.5f * Time.deltaTime) {
			smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(t);
		    largeBlock.position = Vector3.Lerp (largeBlockStartTranform.position, largeBlockMiddleTranform.position, smoothParam);
			largeBlock.rotation = Quaternion.Lerp (largeBlockStartTranform.rotation, largeBlockMiddleTranform.rotation, smoothParam);
			yield return null;
		}
		for (float t = 0; t < 1; t += Time.deltaTime) {
			smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(t);
		    largeBlock.position = Vector3.Lerp (largeBlockMiddleTranform.position, largeBlockEndTransform.position, smoothParam);
			largeBlock.rotation = Quaternion.Lerp (largeBlockMiddleTranform.rotation, largeBlockEndTransform.rotation, smoothParam);
			yield return null;
		}
	}

	void HandleBlock () {
		if (isDoneBridge1) {
			// Below 0.1 the door eases to identity at 90 degrees per second. From 0.1 to 0.2 it
			// opens linearly to -13 degrees; for example, 0.15 gives (0.15-0.1)/0.1 = 0.5,
			// halfway. It holds until 0.8, closes linearly by 0.9, and then stays shut.
			if (winch.WinchProgress () < progress1) {
				door.transform.rotation = Quaternion.RotateTowards(door.transform.rotation, Quaternion.identity, 90 * Time.deltaTime);
			} else if (winch.WinchProgress () < progress2) {
				door.transform.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0, 0, -13), 1/(progress2 - progress1) * (winch.WinchProgress () - progress1));
			} else if (winch.WinchProgress () < progress3) {
				door.transform.rotation = Quaternion.RotateTowards(door.transform.rotation, Quaternion.Euler(0, 0, -13), 90 * Time.deltaTime);
			} else if (winch.WinchProgress () < progress4) {
				door.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, -13), Quaternion.identity, 1/(progress4 - progress3) * (winch.WinchProgress () - progress3));
			} else {
				door.transform.rotation = Quaternion.RotateTowards(door.transform.rotation, Quaternion.identity, 90 * Time.deltaTime);
			}
			// The cable's z scale shrinks to 10% at full progress; for example, progress 0.5 gives
			// 0.55 of the start. The x and y scales are forced to 1.
			cable.localScale = new Vector3 (1, 1, startCableScaleZ * (1 - 0.9f*winch.WinchProgress()));
		}
	}
}
