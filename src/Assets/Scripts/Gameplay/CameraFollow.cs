/*
 * Moves the object this script sits on toward a target every LateUpdate, and layers zoom, shake
 * and camera roll on top of that motion. The follow step and every shake coroutine add to the same
 * transform.position, so a shake rides on the follow motion instead of replacing it. Zoom and roll
 * act on the main camera instead, zoom through its local position and roll through RotateCamera.
 * The static helpers go through the instance stored in Awake, so Awake must run before any of them
 * is called.
 */
using UnityEngine;
using System.Collections;

public class CameraFollow : MonoBehaviour {

	private Transform targetTransform;

	public float distance = 5f;	//distance from target

	public float followSpeedParam = 1f;

	public AnimationCurve followSpeedCurve;

	private bool isFollowing = true;

	/// <summary>
	/// Set in Awake; SetTargetOffset and the Rotate helpers dereference it.
	/// </summary>
	public static CameraFollow cameraFollow;

	public static Camera mainCamera;

	/// <summary>
	/// LateUpdate pulls the camera back according to cameraZoom, and ResetCameraSize restores this
	/// value of 10.
	/// </summary>
	private float defaultCameraZoom = 10f;
	private float cameraZoom = 10f;

	private Vector3 startCameraEulerAngles;
	/// <summary>
	/// The angles the next RotateCamera lerp starts from; they change only when a rotation
	/// finishes.
	/// </summary>
	Vector3 currentCameraEulerAngles;

	Vector3 cameraStartLocalPosition;

	Vector3 targetOffset = Vector3.zero;

	/// <summary>
	/// Captured in Awake so SetTarget can restore the follow distance when the target is
	/// Samuel.samuelTran again.
	/// </summary>
	float startTargetDistance;

	void Awake () 
	{
		cameraFollow = this;
		mainCamera = Camera.main;
		startCameraEulerAngles = mainCamera.transform.eulerAngles;
		currentCameraEulerAngles = startCameraEulerAngles;

		if (QualitySettings.GetQualityLevel() == 7)
		{
			Application.targetFrameRate = 100;
			QualitySettings.vSyncCount = 0;  // VSync must be disabled
		}

		cameraStartLocalPosition = mainCamera.transform.localPosition;

		startTargetDistance = distance;
	}

	void Start()
	{
		// LateUpdate reads this every frame, so it must be non-null while following is on.
		targetTransform = Samuel.samuelTran;
	}

	void LateUpdate () 
	{
		if (!isFollowing)
		{
			return;
		}

		float currentDistance = Vector3.Distance (transform.position, targetTransform.position + targetOffset);	//distance to target

		// Beyond 40 units the transform jumps straight onto the target instead of easing across
		// the gap.
		if (currentDistance > 40f)
		{
			transform.position = targetTransform.position + targetOffset;
		}

		// While paused, the transform drifts to a point offset by (-3, 0, -3) from the target. It
		// uses unscaled time, so it moves whatever Time.timeScale is. The distance is clamped to
		// 0..3 before it reaches the curve, so curve keys past 3 are never read, and the base
		// speed is 4 units per second times the curve value.
		if (InkedUIMenu.IsPaused())
		{
			if (targetTransform != transform)
			{
				float distanceParam = Vector3.Distance (transform.position, targetTransform.position + new Vector3(-3f, 0f, -3f));

				distanceParam = Mathf.Clamp (distanceParam, 0f, 3f);

				transform.position = Vector3.MoveTowards (transform.position, targetTransform.position + new Vector3(-3f, 0f, -3f), 4f * followSpeedCurve.Evaluate(distanceParam) * Time.unscaledDeltaTime);
			}
		}
		else if (currentDistance > distance) 
		{
			// The transform moves only while it is farther than distance, and the curve is read at
			// the excess. With distance 5 and the target 7 away, the speed is followSpeedParam *
			// curve(2). When distance is 0 it closes all the way onto the target.
			transform.position = Vector3.MoveTowards (transform.position, targetTransform.position + targetOffset, followSpeedParam * followSpeedCurve.Evaluate(currentDistance - distance) * Time.deltaTime);
		}

		// The camera pulls back 10 units along its forward axis for each zoom unit above 8. Zoom
		// 10 places it 20 units behind its start local position, zoom 8 returns it to that
		// position, and values below 8 push it forward.
		Vector3 localPosition = cameraStartLocalPosition - 10f * mainCamera.transform.forward * (cameraZoom - 8f);

		// The camera eases toward that spot at 7 units per second, so a size change glides instead
		// of snapping.
		mainCamera.transform.localPosition = Vector3.MoveTowards (mainCamera.transform.localPosition, localPosition, 7f * Time.deltaTime);
	}

	public void SetCameraSize(float newSize)
	{
		cameraZoom = newSize;
	}

	public void ResetCameraSize()
	{
		cameraZoom = defaultCameraZoom;
	}

	public void SetTarget(Transform newTarget)
	{
		targetTransform = newTarget;

		// The stored distance is restored only for Samuel.samuelTran. Any other target gets 0, so
		// following settles exactly on it.
		if (newTarget == Samuel.samuelTran)
		{
			distance = startTargetDistance;
		}
		else
		{
			distance = 0f;
		}
	}

	public Transform GetTarget()
	{
		return targetTransform;
	}

	public static void SetTargetOffset(Vector3 newTargetOffset)
	{
		cameraFollow.targetOffset = newTargetOffset;
	}

	public void ToggleFollow(bool newIsFollowing)
	{
		isFollowing = newIsFollowing;
	}

	public void SmallShake(float duration = 0f)
	{
		StartCoroutine(StartSmallShake (duration));
	}

	public void SmallShake(float duration, float amplitude, float speed)
	{
		StartCoroutine (CameraSmallShake (duration, amplitude, speed));
	}

	public void BigShake(float duration, float maxRangeParam = 0.5f)
	{
		// meaning it should be turned off - just in case
		if (maxRangeParam == 0f)
		{
			// This stops every coroutine on this component, including a RotateCamera that is still
			// running.
			StopAllCoroutines ();

			return;
		}

		// Durations under 2 seconds fall back to a small shake of random 0.8–1.2 s length, because
		// StartBigShake spends 2 seconds on its fade-out.
		if (duration < 2f)
		{
			SmallShake (0f);

			return;
		}

		StartCoroutine(StartBigShake (duration, maxRangeParam));
	}

	public void ObjectCreationShake()
	{
		StartCoroutine (StartObjectCreationShake ());
	}

	/// <summary>
	/// A short, weak form of the swing shake in StartSmallShake: it lasts 0.1 s with maxRange 0.02,
	/// and no random factor is applied to each swing speed.
	/// </summary>
	private IEnumerator StartObjectCreationShake()
	{
		float duration = 0.1f;
		float maxRange = 0.02f;
		float range1 = 0f;
		float speed1 = Random.Range (0f, 0.1f);
		float direction1 = 1f;
		float delta1 = 0f;
		float range2 = 0f;
		float speed2 = Random.Range (0f, 0.1f);
		float direction2 = 1f;
		float delta2 = 0f;

		float i = 0;
		float param;

		while (i < duration)
		{
			// A triangle envelope that rises from 0 to 1 at mid-duration and falls back to 0. With
			// duration 0.1 and i at 0.025, it gives 2*(0.05-0.025)/0.1 = 0.5.
			param = 2f * ((duration / 2) - Mathf.Abs(i - (duration / 2))) / duration;

			i += Time.deltaTime;

			// axis 1
			if ((delta1 < range1 && direction1 < 0) || (delta1 > range1 && direction1 > 0))
			{
				direction1 = -1f * direction1;
				range1 = param * maxRange * direction1;
				speed1 = direction1 * (0.5f + (Mathf.Abs (range1) / maxRange));
			}

			// axis 2
			if ((delta2 < range2 && direction2 < 0) || (delta2 > range2 && direction2 > 0))
			{
				direction2 = -1f * direction2;
				range2 = param * maxRange * direction2;
				speed2 = direction2 * (0.5f + (Mathf.Abs (range2) / maxRange));
			}

			delta1 += speed1 * Time.deltaTime;
			delta2 += speed2 * Time.deltaTime;

			transform.position += new Vector3 (speed1, speed2, 0f) * Time.deltaTime;

			yield return new WaitForFixedUpdate ();
		}
	}

	/// <summary>
	/// Moves an offset toward random points on a sphere of radius amplitude, picking a new point
	/// whenever the current one is reached. Only the change in offset is added to the position, so
	/// following keeps working underneath.
	/// </summary>
	private IEnumerator CameraSmallShake(float duration, float amplitude, float speed)
	{
		Vector3 offset = Vector3.zero;
		Vector3 targetOffset = Vector3.zero;

		float i = 0;

		while (i < duration)
		{
			if (offset == targetOffset)
			{
				targetOffset = amplitude * Random.onUnitSphere;
			}

			Vector3 newOffset = Vector3.MoveTowards(offset, targetOffset, speed * InkedCurves.inkedCurves.fadeOutSharpSmooth.Evaluate(i / duration) * Time.deltaTime);

			transform.position += newOffset - offset;
			offset = newOffset;

			yield return null;

			i += Time.deltaTime;
		}

		// Once time runs out, the remaining offset is walked back to zero, so the shake leaves no
		// net displacement.
		while (offset != Vector3.zero)
		{
			Vector3 newOffset = Vector3.MoveTowards(offset, Vector3.zero, speed * InkedCurves.inkedCurves.fadeOutSharpSmooth.Evaluate(0.9f) * Time.deltaTime);

			transform.position += newOffset - offset;
			offset = newOffset;

			yield return null;
		}
	}

	private IEnumerator StartSmallShake(float duration)
	{
		// A duration of zero means a random length of 0.8–1.2 s.
		if (duration == 0f)
		{
			duration = Random.Range (0.8f, 1.2f);
		}

		float maxRange = 0.08f;
		float range1 = 0f;
		float speed1 = 2f + Random.Range(0f, 1f);
		float direction1 = 1f;
		float delta1 = 0f;
		float range2 = 0f;
		float speed2 = 2f + Random.Range(0f, 1f);
		float direction2 = 1f;
		float delta2 = 0f;

		float i = 0;
		float param;

		// Each axis swings back and forth. delta accumulates movement, and once it passes range in
		// the current direction, the direction flips and the new range becomes the envelope times
		// maxRange on the other side. Because range starts at 0, the first flip happens after one
		// step.
		while (i < duration)
		{
			param = 2f * ((duration / 2) - Mathf.Abs(i - (duration / 2))) / duration;

			i += Time.deltaTime;

			// axis 1
			if ((delta1 < range1 && direction1 < 0) || (delta1 > range1 && direction1 > 0))
			{
				direction1 = -1f * direction1;
				range1 = param * maxRange * direction1;
				// The swing speed is direction × a random factor of 1–2 × (0.5 +
				// |range|/maxRange). At the envelope peak, where |range| equals maxRange, that
				// gives 1.5–3 units per second.
				speed1 = direction1 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range1) / maxRange));
			}

			// axis 2
			if ((delta2 < range2 && direction2 < 0) || (delta2 > range2 && direction2 > 0))
			{
				direction2 = -1f * direction2;
				range2 = param * maxRange * direction2;
				speed2 = direction2 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range2) / maxRange));
			}

			delta1 += speed1 * Time.deltaTime;
			delta2 += speed2 * Time.deltaTime;

			transform.position += new Vector3 (speed1, speed2, 0f) * Time.deltaTime;

			yield return new WaitForFixedUpdate ();
		}
	}

	/// <summary>
	/// Runs in three phases: a ramp-up over a random 0.8–1.2 s, a hold at full range, and a 2 s
	/// ramp-down. All ranges are scaled by maxRangeParam.
	/// </summary>
	private IEnumerator StartBigShake(float duration, float maxRangeParam)
	{
		float duration1 = Random.Range (0.8f, 1.2f);
		float maxRange = 0.08f;
		float range1 = 0f;
		float speed1 = 2f + Random.Range(0f, 1f);
		float direction1 = 1f;
		float delta1 = 0f;
		float range2 = 0f;
		float speed2 = 2f + Random.Range(0f, 1f);
		float direction2 = 1f;
		float delta2 = 0f;

		float i = 0;
		float param;

		while (i < duration1)
		{
			param = i / duration1;

			i += Time.deltaTime;

			// axis 1
			if ((delta1 < range1 && direction1 < 0) || (delta1 > range1 && direction1 > 0))
			{
				direction1 = -1f * direction1;
				range1 = param * maxRange * maxRangeParam * direction1;
				speed1 = direction1 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range1) / maxRange));
			}

			// axis 2
			if ((delta2 < range2 && direction2 < 0) || (delta2 > range2 && direction2 > 0))
			{
				direction2 = -1f * direction2;
				range2 = param * maxRange * maxRangeParam * direction2;
				speed2 = direction2 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range2) / maxRange));
			}

			delta1 += speed1 * Time.deltaTime;
			delta2 += speed2 * Time.deltaTime;

			transform.position += new Vector3 (speed1, speed2, 0f) * Time.deltaTime;

			yield return new WaitForFixedUpdate ();
		}

		// The hold lasts whatever remains after both ramps. For example, duration 5 with a 1.0 s
		// ramp-up leaves 5 - 1 - 2 = 2 s. If the result is negative, the hold loop does not run.
		duration -= duration1;
		duration1 = 2f;

		duration -= duration1;

		i = 0;

		while (i < duration)
		{
			param = 1f;
			i += Time.deltaTime;

			// axis 1
			if ((delta1 < range1 && direction1 < 0) || (delta1 > range1 && direction1 > 0))
			{
				direction1 = -1f * direction1;
				range1 = param * maxRange * maxRangeParam * direction1;
				speed1 = direction1 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range1) / maxRange));
			}

			// axis 2
			if ((delta2 < range2 && direction2 < 0) || (delta2 > range2 && direction2 > 0))
			{
				direction2 = -1f * direction2;
				range2 = param * maxRange * maxRangeParam * direction2;
				speed2 = direction2 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range2) / maxRange));
			}

			delta1 += speed1 * Time.deltaTime;
			delta2 += speed2 * Time.deltaTime;

			transform.position += new Vector3 (speed1, speed2, 0f) * Time.deltaTime;

			yield return new WaitForFixedUpdate ();
		}

		// The fade-out reuses duration1, now 2 s, with param falling from 1 to 0.
		i = 0;

		while (i < duration1)
		{
			param = 1f - (i / duration1);

			i += Time.deltaTime;

			// axis 1
			if ((delta1 < range1 && direction1 < 0) || (delta1 > range1 && direction1 > 0))
			{
				direction1 = -1f * direction1;
				range1 = param * maxRange * maxRangeParam * direction1;
				speed1 = direction1 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range1) / maxRange));
			}

			// axis 2
			if ((delta2 < range2 && direction2 < 0) || (delta2 > range2 && direction2 > 0))
			{
				direction2 = -1f * direction2;
				range2 = param * maxRange * maxRangeParam * direction2;
				speed2 = direction2 * (1f + Random.Range(0f, 1f)) * (0.5f + (Mathf.Abs (range2) / maxRange));
			}

			delta1 += speed1 * Time.deltaTime;
			delta2 += speed2 * Time.deltaTime;

			transform.position += new Vector3 (speed1, speed2, 0f) * Time.deltaTime;

			yield return new WaitForFixedUpdate ();
		}
	}

	public static void RotateToNormal()
	{
		cameraFollow.StartCoroutine (cameraFollow.RotateCamera (cameraFollow.startCameraEulerAngles));
	}

	public static void RotateToUphill()
	{
        // Vector3.back adds -20 degrees on z, a roll. RotateToDownhill rolls +30 the other way.
        cameraFollow.StartCoroutine(cameraFollow.RotateCamera(cameraFollow.startCameraEulerAngles + 20 * Vector3.back));
	}

	public static void RotateToDownhill()
	{
        cameraFollow.StartCoroutine(cameraFollow.RotateCamera(cameraFollow.startCameraEulerAngles + 30 * Vector3.forward));
	}

	private IEnumerator RotateCamera(Vector3 finalEulerAngles)
	{
		// Waits one second before turning, then lerps the Euler angles component by component over
		// about one second of game time.
		yield return new WaitForSeconds (1f);

		float i = 0;

		while (i < 1)
		{
			// Each turn starts from currentCameraEulerAngles, which is updated only at the end. A
			// second call made during a turn therefore also starts from the last finished angles.
			mainCamera.transform.eulerAngles = Vector3.Lerp (currentCameraEulerAngles, finalEulerAngles, i);

			yield return null;

			i += Time.deltaTime;
		}

		// The last lerp inside the loop used an i below 1, so the exact final angles are set here.
		mainCamera.transform.eulerAngles = finalEulerAngles;
		currentCameraEulerAngles = finalEulerAngles;
	}

	public static Vector3 TowardsCamera(Vector3 worldPosition)
	{
		// Projects the point to the screen and casts the camera ray back through it. Negating the
		// ray direction gives a unit vector from the point toward the camera, and under
		// perspective each point gets its own direction.
		Vector3 screenPosition = CameraFollow.mainCamera.WorldToScreenPoint (worldPosition);

		return -CameraFollow.mainCamera.ScreenPointToRay (screenPosition).direction;
	}
}
