/*
 * Lets the character push a ball with physics while snapped on. Each frame she is eased toward the
 * point behind the ball opposite the input, then pinned at targetDistance from its centre. Force
 * is added only once she is within 0.5 of that point. The snap is released when the ball's centre
 * is less than 0.3 or more than 0.8 above her position.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnSphere : SnapOnBase {

	public float moveForce = 100f;
	public float targetDistance = 1f;

	private Vector3 camForward;
	private Vector3 camRight;

	private Rigidbody myRigidbody;

	public override void Start() {
		base.Start();

		myRigidbody = GetComponent<Rigidbody>();
		// Set screen directions
		camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
		camRight = CameraFollow.mainCamera.transform.right;
	}

	public override void Update() {

		base.Update();

		if (isSnappedOn) {
			
			Vector2 moveDirection = InkedInput.GetMoveDirection();
			float inputX = moveDirection.x;
			float inputY = moveDirection.y;

			Vector3 move = inputY * camForward + inputX * camRight;

			Vector3 targetSamPosition = transform.position - move.normalized * targetDistance;

			// camera adjust
			targetSamPosition.y = Samuel.samuelTran.position.y;

			// The easing speed grows with the ball's speed, plus 0.5 so she still moves when the
			// ball is at rest, letting her keep up with a rolling ball.
			Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, targetSamPosition, Time.deltaTime * 2 * (myRigidbody.velocity.magnitude + 0.5f));

			Vector3 fromSam = (Samuel.samuelTran.position - transform.position).normalized;
			Vector3 targetPosition = transform.position + fromSam * targetDistance;

			targetPosition.y = Samuel.samuelTran.position.y;

			// Pinning her to a circle of radius targetDistance around the ball overrides the
			// easing, so she can only slide around the ball, not drift away.
			Samuel.samuelTran.position = targetPosition;

			// update force on object
			if (Vector3.Distance(Samuel.samuelTran.position, targetSamPosition) < 0.5f) {
				// The 60 * deltaTime factor makes one frame at 60 fps add moveForce; slower frames
				// add proportionally more.
				myRigidbody.AddForce(move * moveForce * 60f * Time.deltaTime, ForceMode.Force);
			}

			if ((transform.position.y - Samuel.samuelTran.position.y < 0.3f)) {
				CancelSnapOn();
			}
			if ((transform.position.y - Samuel.samuelTran.position.y > 0.8f)) {
				CancelSnapOn();
			}
		}
	}

	public override void SnapOn() {

		base.SnapOn();

	}

	public override void CancelSnapOn() {

		base.CancelSnapOn();

	}

}
