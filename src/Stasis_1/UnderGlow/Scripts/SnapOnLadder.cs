/*
 * Lets the character climb. Snap-on derives a 0..1 progress from her height between the bottom and
 * top points, makes her rigidbody kinematic and forces her grounded. Update changes progress from
 * stick input, places her on the line between the points, faces her along useHandTransform and
 * drives the climb animation. Past 0.99, LadderTop plays a look-up pose, moves her to endPosition
 * and snaps her off. CancelSnapOn refuses for one second after snap-on; CancelSnapOnImmediate and
 * OnDestroy release her without that wait.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnLadder : SnapOnBase {

	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;

	public Vector3 bottomPosition;
	public Vector3 topPosition;
	public Vector3 endPosition;

	public Transform useHandTransform;

	public float progressSpeed = 0.2f;

	private Vector3 camForward;
	private Vector3 camRight;
	private Bounds triggerBounds;

	private float ladderProgress;
	private float ladderHeight;
	private float snapOnTime;

	private bool isAtTop;

	public override void Start() {
		base.Start();
		// init trigger bounds
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

		// Set camera directions
		camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
		camRight = CameraFollow.mainCamera.transform.right;

		// Set override useHand
		OverrideUseHandParent(useHandTransform);

		// Used to turn progress into animation cycles: the animator gets the fractional part of
		// progress times height, so a height of 4 at progress 0.3 gives 1.2, which becomes 0.2.
		ladderHeight = Vector3.Distance(bottomPosition, topPosition);

	}

	public override void Update() {

		base.Update();

		if (isSnappedOn && !isAtTop) {
			
			Vector2 moveDirection = InkedInput.GetMoveDirection();
			float inputX = moveDirection.x;
			float inputY = moveDirection.y;

			Vector3 move = inputY * camForward + inputX * camRight;


			// The world z of camera-relative input stands for up or down. Input is ignored for the
			// first second after snap-on. Progress can pass 1 or 0 by at most one frame's step.
			if (move.z > 0 && ladderProgress < 1f && Time.time > snapOnTime + 1f) {
				ladderProgress += progressSpeed * Time.deltaTime;
			} else if (move.z < 0 && ladderProgress > 0f && Time.time > snapOnTime + 1f) {
				ladderProgress -= progressSpeed * Time.deltaTime;
			}

			Vector3 ladderTargetTransformPosition = Samuel.samuelTran.position;

			// Above 0.99 the target is her current position, so she stops here while LadderTop
			// takes over.
			if (ladderProgress < 0.99f) {
				ladderTargetTransformPosition = transform.position + bottomPosition + (topPosition - bottomPosition) * ladderProgress;
			}

			// set sam position around object
			Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, ladderTargetTransformPosition, 2f * Time.deltaTime);

			Vector3 forward = useHandTransform.forward;

			// set sam rotation to also point towards object
			// Set rotation to Sam rotation (x, y=0, z)
			Vector3 localCross = Samuel.samuelTran.InverseTransformDirection(forward);
			float rotateAngle = Mathf.Atan2(localCross.x, localCross.z);
			Samuel.samuelTran.Rotate(0f, rotateAngle * 360f * Time.deltaTime, 0f);

			// update animation parameters
			Samuel.samuelController.UpdateAnimatorOverrideImmediate(ladderProgress * ladderHeight - Mathf.FloorToInt(ladderProgress * ladderHeight), 0f);

			if (ladderProgress > 0.99f && !isAtTop) {
				isAtTop = true;
				StartCoroutine(LadderTop());
			}
		}

	}

	/// <summary>
	/// Rebuilt on each call so the trigger follows the ladder if it has moved since Start.
	/// </summary>
	public override bool CheckSnapOn() {

		// recreate trigger position
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

		return (Samuel.isAlive && canSnapOn && triggerBounds.Contains(Samuel.samuelTran.position));
	}

	public override void SnapOn() {
		base.SnapOn();

		float offsetFromBottom = Mathf.Abs(Samuel.samuelTran.position.y - (transform.position+bottomPosition).y);
		float offsetFromTop = Mathf.Abs(Samuel.samuelTran.position.y - (transform.position+topPosition).y);

		// Her height as a share of the distance between the ends: 1 above the bottom and 3 below
		// the top gives 0.25.
		ladderProgress = (offsetFromBottom) / (offsetFromBottom + offsetFromTop);

		// set Sam rigidbody to kinematic, so that she does not fall
		Samuel.samuelRigid.isKinematic = true;
		Samuel.samuelController.ForceGrounded(true);

		snapOnTime = Time.time;

		isAtTop = false;

	}

	public override void CancelSnapOn() {

		// not immediately allowed to snapoff
		if (Time.time < snapOnTime + 1f) {
			return;
		}

		base.CancelSnapOn();

		// set Sam rigidbody to not kinematic (again)
		Samuel.samuelRigid.isKinematic = false;
		Samuel.samuelController.ForceGrounded(false);
	}

	public override void CancelSnapOnImmediate() {
		
		base.CancelSnapOn();

		Samuel.samuelRigid.isKinematic = false;
		Samuel.samuelController.ForceGrounded(false);
	}

	IEnumerator LadderTop() {

		snapOnTime = Time.time - 1f; // so that snapoff works

		// override anim / make blue man look up
		Samuel.samuelController.UpdateAnimatorOverrideImmediate(ladderProgress * ladderHeight - Mathf.FloorToInt(ladderProgress * ladderHeight), 1.1f);

		yield return new WaitForSeconds(1.3f);

		StartCoroutine(MoveToEnd());

		// MoveToEnd runs alongside this wait, so she is almost at endPosition when the snap is
		// cancelled.
		yield return new WaitForSeconds(1f);

		CancelSnapOn();

	}

	IEnumerator MoveToEnd() {

		// Using the starting distance as the speed makes her cover it in about the one second the
		// loop runs; 1.5 units away gives 1.5 units per second.
		float speed = Vector3.Distance(Samuel.samuelTran.position, transform.position + endPosition);
		for (float i = 0; i < 1f; i+= Time.deltaTime) {
			// set sam position around object
			Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, transform.position + endPosition, speed * Time.deltaTime);

			yield return null;
		}
	}

	public override void OnDestroy() {
		// clean up
		if (isSnappedOn) {
			// Calls the base directly, so the one-second refusal in this class's CancelSnapOn
			// cannot keep her kinematic after the ladder is gone.
			base.CancelSnapOn();
			// Make sure to release Sam's rigidbody back to normal !
			if (Samuel.samuelRigid != null) {
				Samuel.samuelRigid.isKinematic = false;
			}
			if (Samuel.samuelController != null) {
				Samuel.samuelController.ForceGrounded(false);
			}
		}
		base.OnDestroy();
	}
	
}
