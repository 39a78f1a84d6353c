/*
 * While the character is snapped on, each Update turns stick input into a flat camera-relative
 * direction. It pulls her toward the side of the glowstone chosen at snap-on, turns and animates
 * her, and moves the stone unless a recorded collision blocks that direction.
 * CalculateGlowstoneMove clips each step to the active move bounds, which Start builds once around
 * the start position. OnCollisionEnter records the direction to whatever was hit and takes back
 * one step; Update clears that record once input points away or the other object moves.
 * ResetToStartPosition dissolves the stone out, respawns it at the first free spot among the start
 * position and its offsets, and dissolves it back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnGlowstone : SnapOnBase {

	public enum GlowstoneType {
		Cyan, Magenta, Yellow
	}

	[System.Serializable]
	public struct MoveBounds {
		public Vector3 boundsPosition; // position relative to glowstone
		public Vector3 boundsDimensions; // size of the move bounds
		/// <summary>
		/// Filled in by Start from the two vectors above, so anything typed here in the Inspector
		/// would be overwritten.
		/// </summary>
		[HideInInspector]
		public Bounds bounds; // with position
		public bool isActive; // can this bounds be activated when glowstone is present
	}

	public MoveBounds[] moveBounds;

	public GlowstoneType glowstoneType;

	public float moveSpeed = 2f;
	public float targetDistance = 1f;
	public Vector3 glowstoneDimensions = 0.95f * Vector3.one;

	public bool applyDimensionsFix;

	public Transform useHandOverride;

	private Vector3 camForward;
	private Vector3 camRight;
	private Vector3 samPositionOffset;

	private Vector3 moveOnCollision;
	private Vector3 positionOnCollision;
	private Vector3 currentMove;

	private Vector3 moveOnGlowstoneCollision;
	private Vector3 positionOnGlowstoneCollision;

	private Transform transformOnCollision;
	private Transform transformOnGlowstoneCollision;

	public Vector3 startPosition;
	public Vector3[] respawnPositionOffsets;

	private void Awake () {

		// Captured in Awake, before any Start runs, so it is the placed position and also the
		// centre reference for every move bound.
		startPosition = transform.position;

	}

	public override void Start() {

		base.Start();

		// Flattened to the ground plane and renormalised, so pushing the stick up moves along the
		// floor however steeply the camera looks down.
		camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
		camRight = CameraFollow.mainCamera.transform.right;

		// Set move bound bounds
		
		for (int i=0; i<moveBounds.Length; i++) {
			// The size is shrunk by the stone's own size because Contains only tests the stone's
			// centre; a (5,2,5) bound with 0.95 dimensions becomes (4.05,1.05,4.05), keeping the
			// whole stone inside.
			moveBounds[i].bounds = new Bounds(transform.position + moveBounds[i].boundsPosition, moveBounds[i].boundsDimensions - glowstoneDimensions);
		}

		// Set override useHand
		if (useHandOverride != null) {
			OverrideUseHandParent(useHandOverride);
		}

	}

	public override void Update() {

		base.Update();

		if (isSnappedOn) {

			Vector2 move = InkedInput.GetMoveDirection();
			float controlsX = move.x;
			float controlsY = move.y;

			Vector3 moveJoystick = controlsY * camForward + controlsX * camRight;

			currentMove = moveJoystick;

			// samPositionOffset is a unit axis from CalculateSamPositionOffset, so this target
			// sits targetDistance away on that fixed side.
			Vector3 targetSamPosition = transform.position + samPositionOffset * targetDistance;

			// camera adjust
			targetSamPosition.y = Samuel.samuelTran.position.y;

			Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetSamPosition, Time.deltaTime * 2);

			Vector3 fromSam = transform.position - Samuel.samuelTran.position;

			// Rotating the stone direction 90° about Y gives a sideways reference, so angle is 0
			// for input along the side and 90 for input straight toward or away from the stone.
			Vector3 forward = Quaternion.Euler(0, 90f, 0) * fromSam;

			float angle = Vector3.Angle(moveJoystick, forward);

			Vector3 localCross = Samuel.samuelTran.InverseTransformDirection(Quaternion.Euler(0, 90f - angle, 0) * fromSam);
			// Atan2 of the local x and z gives the signed angle in radians to the wanted heading;
			// scaling by 360 * deltaTime turns her quickly toward it without snapping.
			float rotateAngle = Mathf.Atan2(localCross.x, localCross.z);
			Samuel.samuelTran.Rotate(0f, rotateAngle * 360f * Time.deltaTime, 0f);

			// Update animation values
			float sideValue = 1 - (angle / 90f);
			// 1 when pushing straight away from her, toward the stone, and -1 when pulling back
			// toward her.
			float forwardValue = 1 - Vector3.Angle(moveJoystick, fromSam) / 90f;

			// Smoothly set Animator values
			Samuel.samuelController.UpdateAnimatorOverride(forwardValue, 2.5f * sideValue);



			// check for direction and collision
			bool moveOnCollisionCheck = moveOnCollision == Vector3.zero || Vector3.Distance(moveOnCollision, moveJoystick.normalized) > 1.4f;
			// Two unit vectors more than 1.4 apart differ by more than about 89°, so a block is
			// only released when input points away from the blocker; no input gives distance 1 and
			// keeps it.
			bool moveOnGlowstoneCollisionCheck = moveOnGlowstoneCollision == Vector3.zero || Vector3.Distance(moveOnGlowstoneCollision, moveJoystick.normalized) > 1.4f;
			if (moveOnCollisionCheck && moveOnGlowstoneCollisionCheck) {
				// move glowstone

				transform.position += CalculateGlowstoneMove(moveSpeed * moveJoystick) * Time.deltaTime;

				// Leaving a blocker adds a second step this frame, matching the step
				// OnCollisionEnter took back.
				if (moveOnCollision != Vector3.zero) {
					transform.position += CalculateGlowstoneMove(moveSpeed * moveJoystick) * Time.deltaTime;
					moveOnCollision = Vector3.zero;
				}
				if (moveOnGlowstoneCollision != Vector3.zero) {
					moveOnGlowstoneCollision = Vector3.zero;
				}
			}

		}

		if (transformOnGlowstoneCollision != null) {
			if (positionOnGlowstoneCollision != transformOnGlowstoneCollision.position) {
				moveOnGlowstoneCollision = Vector3.zero;
			}
		}

		// Also clears every frame while nothing is recorded, or once the blocker is destroyed or
		// has moved more than 0.1 units since the hit.
		if (transformOnCollision == null || (transformOnCollision != null && Vector3.Distance(positionOnCollision, transformOnCollision.position) > 0.1f)) {
			moveOnCollision = Vector3.zero;
		}

	}

	/// <summary>
	/// Only the first hit is recorded until it is cleared; hits while not snapped on, with her, or
	/// with BluePlank-tagged objects are ignored. Other glowstones are tracked in their own fields.
	/// </summary>
	void OnCollisionEnter(Collision collision) {

		if (!isSnappedOn) {
			return;
		}

		if (collision.gameObject.Equals(Samuel.samuel)) {
			return;
		}

		if (collision.gameObject.tag.Equals("BluePlank")) {
			return;
		}

		if (collision.gameObject.GetComponentInChildren<SnapOnGlowstone>() != null) {
			// check if already contains
			if (moveOnGlowstoneCollision == Vector3.zero) {
				
				moveOnGlowstoneCollision = (collision.transform.position - transform.position).normalized;

				positionOnGlowstoneCollision = collision.transform.position;
				transformOnGlowstoneCollision = collision.transform;

				// Undoes this frame's push so the stones stop overlapping.
				transform.position -= CalculateGlowstoneMove(moveSpeed * currentMove) * Time.deltaTime;
			}

			return;
		}

		// check if already contains
		if (moveOnCollision == Vector3.zero) {
			moveOnCollision = (collision.transform.position - transform.position).normalized;
			transform.position -= CalculateGlowstoneMove(moveSpeed * currentMove) * Time.deltaTime;

			positionOnCollision = collision.transform.position;
			transformOnCollision = collision.transform;
		}
		

	}



	public override void SnapOn() {

		base.SnapOn();

		// The side is chosen once here and kept for the whole snap.
		samPositionOffset = CalculateSamPositionOffset();

	}

	public override void CancelSnapOn() {
		base.CancelSnapOn();

	}

	/// <summary>
	/// Picks the dominant horizontal axis from stone to her. For example, an offset of (2, 0, -3)
	/// gives |2| &lt; |3| and negative z, so the result is back. Ties go to the x branch.
	/// </summary>
	private Vector3 CalculateSamPositionOffset() {

		float offsetX = Samuel.samuelTran.position.x - transform.position.x;
		float offsetZ = Samuel.samuelTran.position.z - transform.position.z;

		if (Mathf.Abs(offsetX) < Mathf.Abs(offsetZ)) {
			if (offsetZ > 0) {
				return Vector3.forward;
			} else {
				return Vector3.back;
			}
		} else {
			if (offsetX > 0) {
				return Vector3.right;
			} else {
				return Vector3.left;
			}
		}
	}

	/// <summary>
	/// Tests one frame's step against each active bound. If the full step stays inside any bound,
	/// it is returned whole. Otherwise only the x or z part that alone stays inside is kept. These
	/// parts can come from different bounds. Example: a move of (2,0,2) at the bound's max x edge
	/// keeps only z, giving (0,0,2).
	/// </summary>
	private Vector3 CalculateGlowstoneMove(Vector3 move) {

		move.y = 0f; // we dont need the y direction

		Vector3 actualMove = Vector3.zero;

		foreach (MoveBounds moveBound in moveBounds) {

			if (moveBound.isActive && moveBound.bounds.Contains(transform.position + move * Time.deltaTime)) {
				
				return move;
			} else if (moveBound.isActive && moveBound.bounds.Contains(transform.position + new Vector3(move.x, 0, 0) * Time.deltaTime)) {
				
				actualMove.x = move.x;
			} else if (moveBound.isActive && moveBound.bounds.Contains(transform.position + new Vector3(0, 0, move.z) * Time.deltaTime)) {

				actualMove.z = move.z;
			}
		}

		return actualMove;

	}

	/// <summary>
	/// Returns the first bound holding the stone's centre whether or not it is active, or -1 when
	/// none does.
	/// </summary>
	public int CurrentGlowstoneBoundsIndex() {
		for (int i=0; i<moveBounds.Length; i++) {
			if (moveBounds[i].bounds.Contains(transform.position)) {
				return i;
			}
		}

		return -1;
	}

	public void ResetToStartPosition() {

		StartCoroutine(ResetToStartPositionIE());

	}

	/// <summary>
	/// Zeroes snapDistance and the light range while the stone fades out, then restores both after
	/// it has been moved.
	/// </summary>
	IEnumerator ResetToStartPositionIE() {

		if (isSnappedOn) {
			CancelSnapOn();
		}

		float oldsnapDistance = snapDistance;
		snapDistance = 0f;

		float oldRange = GetComponent<UndergroundLight>().lightRange;
		GetComponent<UndergroundLight>().lightRange = 0f;

		yield return StartCoroutine(InkedUtils.Dissolve(gameObject, 1f, 1f));

		// calculate position offset from startPosition
		transform.position = CalculateRespawnPosition();

		GetComponent<UndergroundLight>().lightRange = oldRange;

		snapDistance = oldsnapDistance;

		yield return StartCoroutine(InkedUtils.Dissolve(gameObject, 0, 1f));
	}

	/// <summary>
	/// Each candidate is tested with a box of half extents 0.4, so 0.8 units wide, centred 0.5
	/// above the spot. The start position is tried first, then the offsets in array order. If all
	/// are occupied, it falls back to the start position.
	/// </summary>
	public Vector3 CalculateRespawnPosition() {
		if (!Physics.CheckBox(startPosition + 0.5f * Vector3.up, 0.4f * Vector3.one)) {
			return startPosition;
		} else {

			foreach (Vector3 respawnPositionOffset in respawnPositionOffsets) {
				if (!Physics.CheckBox(startPosition + respawnPositionOffset + 0.5f * Vector3.up, 0.4f * Vector3.one)) {
					return startPosition + respawnPositionOffset;
				}
			}

			return startPosition;
		}
	}

}
