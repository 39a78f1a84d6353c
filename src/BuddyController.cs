using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class BuddyController : MonoBehaviour
{
	public float accelerationSpeed = 20.0f;
	
	public float runSpeed = 9.0f;
	
	public float walkSpeed = 1.0f;
	
	public float airSpeed = 5.0f;

	public float jumpSpeed = 4.5f;
	
	public float gravity = 10.0f;
	public float extraAirGravity = 5.0f;
	
	public float groundCheckDistance = 0.2f;
	
	public float standingTurnSpeed = 720f;
	public float runningTurnSpeed = 720f;
	
	public float maxSlopeAngle = 30.0f;
	public float maxSlopeFallSpeed = 10.0f;

	Vector3 moveDirection;
	Vector3 moveDirectionLocal;
	Rigidbody myRigidbody;
	Rigidbody parentRigidbody;
	float currentMaxSpeed;
	float currentGroundCheckDistance;
	
	float turnAmount;
	float forwardAmount;
	Vector3 groundNormal; // Ground normal (current terrain)
	Animator myAnimator;
	
	bool airVelocityZero; // Used to force correct animation when having reached the max height of a jump
	float lastGroundedTime; // Time (since level load) Bubble was last considered grounded.
	float lastJumpTime; // Time (since level load) Bubble last jumped.
	bool isGrounded;
	bool isCrouched;
	
	CapsuleCollider myCapsule;
	float myCapsuleHeight;
	Vector3 myCapsuleCenter;
	bool forceWalk = false;
	bool forceGrounded = false;
	bool forceAirborne = false;

	// Cutscene variables
	bool canControl;
	Vector3 inputMoveOverride;
	bool inputControlled;


	void Start()
	{
		myRigidbody = GetComponent<Rigidbody>();
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		myRigidbody.useGravity = false; // Gravity value is handled in this script

		myAnimator = GetComponent<Animator>();

		myCapsule = GetComponent<CapsuleCollider>();
		myCapsuleCenter = myCapsule.center;
		myCapsuleHeight = myCapsule.height;

		currentGroundCheckDistance = groundCheckDistance;

		canControl = inputControlled;
	}

	void LateUpdate()
	{
		// Ensure buddy doesn't jump after interaction (this fixes interaction skipping)
		if (InkedInput.JumpButtonDown() && !InkedInput.interactedThisFrame)
		{
			Jump();
		}
	}
	
	void FixedUpdate()
	{
		// The order matters: turnAmount and the ground state are needed by the movement step, and
		// Move applies the acceleration that step has just scaled.
		CalculateMoveDirection();
		CheckIsGrounded();
		CheckIsCrouched();

		HandleRotation();

		if (isGrounded)
		{
			HandleGroundMovement();
		}
		else
		{
			HandleAirMovement();
		}

		Move();

		UpdateAnimator();
	}
	
	// Processes keyboard/pad input and applies that to the move direction vector
	void CalculateMoveDirection()
	{
		Vector2 moveDirection2D = InkedInput.GetMoveDirection();
		float horizontalMoveDirection = moveDirection2D.x;
		float verticalMoveDirection = moveDirection2D.y;

		Transform cameraTransform = CameraFollow.mainCamera.transform;
		// The camera forward is flattened and renormalised, so a downward-looking camera does not
		// weaken forward input.
		Vector3 horizontalCameraForward = Vector3.Scale(cameraTransform.forward, new Vector3(1.0f, 0.0f, 1.0f)).normalized;

		moveDirection = verticalMoveDirection * horizontalCameraForward
			+ horizontalMoveDirection * cameraTransform.right;

		// Input is overridden
		if(!canControl)
		{
			// The override replaces input including its magnitude, and HandleGroundMovement picks
			// run or walk from that magnitude.
			moveDirection = inputMoveOverride;
		}


		// Normalising makes the turn independent of input strength. A zero vector gives Atan2(0,0)
		// = 0, so there is no turn.
		moveDirectionLocal = transform.InverseTransformDirection(moveDirection.normalized);
		// In radians, from -π to π; input straight behind gives about ±π.
		turnAmount = Mathf.Atan2(moveDirectionLocal.x, moveDirectionLocal.z);
		forwardAmount = moveDirectionLocal.z;
	}
	
	// Rotates Bubble to face the movement direction
	void HandleRotation()
	{	
		// Lerp clamps forwardAmount to 0..1, so backward input turns at standingTurnSpeed.
		float turnSpeed = Mathf.Lerp(standingTurnSpeed, runningTurnSpeed, forwardAmount);
		transform.Rotate(0, turnAmount * turnSpeed * Time.deltaTime, 0);
	}
	
	// Handles movement while on the ground
	void HandleGroundMovement()
	{
		// Adjust speed
		if(moveDirection.magnitude > 0.5f && forceWalk == false)
		{
			if(isCrouched)
			{
				currentMaxSpeed = 0.6f * walkSpeed;
			}
			else
			{
				currentMaxSpeed = runSpeed;
			}
		}
		else
		{
			currentMaxSpeed = walkSpeed;
		}

		// Change input into acceleration
		moveDirection *= accelerationSpeed;

		// Handle moving platforms
		Vector3 parentVelocity = Vector3.zero;
		if(parentRigidbody != null)
		{
			parentVelocity = parentRigidbody.velocity;
		}

		// Clamp to max speed
		if((myRigidbody.velocity - parentVelocity).sqrMagnitude > currentMaxSpeed)
		{
			moveDirection = Vector3.zero;
		}

		// With no input, velocity decays by 10% per physics step once below sqrt(2 × max).
		if((myRigidbody.velocity - parentVelocity).sqrMagnitude < 2 * currentMaxSpeed && moveDirection.sqrMagnitude < 0.1f)
		{
			// Scale down velocity to stop Bubble faster when required
			myRigidbody.velocity *= 0.9f;
		}

		// Speed boost when starting to move on flat ground
		if((myRigidbody.velocity - parentVelocity).sqrMagnitude < 0.2f * currentMaxSpeed 
			&& moveDirection.sqrMagnitude > 0.1f 
			&& Vector3.Angle(Vector3.up, groundNormal) < 10f)
		{
			moveDirection *= 2.0f;
		}

		// Prevent climbing steep slope
		if(Vector3.Angle(Vector3.up, groundNormal) > maxSlopeAngle)
		{
			// On slopes steeper than maxSlopeAngle, input is replaced by a push along the
			// flattened surface normal, which points downhill.
			moveDirection = maxSlopeFallSpeed * groundNormal;
			moveDirection.y = 0.0f;
		}

		// Maintain momentum
		Vector3 localVelocity = transform.InverseTransformDirection(myRigidbody.velocity - parentVelocity);

		// ^ Drop sideways momentum when turning at low speed
		if (Mathf.Abs(turnAmount) > 0.1f && localVelocity.sqrMagnitude < runSpeed)
		{
			localVelocity.x = 0;
		}

		// ^ Reduce forward momentum on sharp turns
		if (Mathf.Abs(turnAmount) > 1.0f)
		{
			localVelocity.z *= 0.8f;
		}


		// Velocity is rebuilt relative to the platform, then the platform's own velocity is added
		// back.
		myRigidbody.velocity = transform.TransformDirection(localVelocity) + parentVelocity;

		airVelocityZero = false;
	}
	
	// Handles movement while off the ground
	void HandleAirMovement()
	{
		// ^ Reduce acceleration
		moveDirection *= 0.5f * accelerationSpeed;

		// Add extra down gravity to get snappier jumps
		myRigidbody.AddForce(Vector3.down * extraAirGravity, ForceMode.Acceleration);

		// Clamp to max speed
		if(new Vector2(myRigidbody.velocity.x, myRigidbody.velocity.z).sqrMagnitude > airSpeed)
		{
			moveDirection = Vector3.zero;
		}

		// ^ Maintain control momentum at the top of a jump
		if(airVelocityZero)
		{
			if(Mathf.Abs(myRigidbody.velocity.y) < 0.01f)
			{
				myRigidbody.AddForce(transform.forward * accelerationSpeed * 5.0f, ForceMode.Acceleration);
			}
			else
			{
				airVelocityZero = false;
			}
		}
		else if(Mathf.Abs(myRigidbody.velocity.y) < 0.01f)
		{
			airVelocityZero = true;
		}
	}
	
	void Move()
	{
		myRigidbody.AddForce(moveDirection, ForceMode.Acceleration);
		// Applied every step. In the air, extraAirGravity is added on top, giving 15 by default.
		myRigidbody.AddForce(Vector3.down * gravity, ForceMode.Acceleration);
	}
	
	// Make Bubble jump off the ground
	void Jump()
	{
		// Check if within jumping window
		if (!isGrounded && Time.time - lastGroundedTime > 0.1f)
		{
			return;
		}
		if (Time.time - lastJumpTime < 0.5f)
		{
			return;
		}

		if(!canControl)
		{
			return;
		}
		
		// Remember when we last jumped
		lastJumpTime = Time.time;
		
		// Can only jump on valid surfaces
		if (Vector3.Angle(Vector3.up, groundNormal) > maxSlopeAngle)
		{
			return;
		}
		
		// Set our velocity to jump speed
		myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
	}

	// Used for platforming puzzles with other characters
	public void ForceJump()
	{
		// Skips the grace window, the cooldown, the control check and the slope check.
		myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
	}
	
	void UpdateAnimator()
	{
		// Track velocity and grounding
		Vector3 parentVelocity = Vector3.zero;
		if(parentRigidbody != null)
		{
			parentVelocity = parentRigidbody.velocity;
		}

		Vector3 localVelocity = transform.InverseTransformDirection(myRigidbody.velocity - parentVelocity);
		
		float speed = localVelocity.z * 0.3f;
		
		// Update animation parameters
		myAnimator.SetFloat("Forward", speed, 0.1f, Time.deltaTime);
		myAnimator.SetFloat("Turn", turnAmount * 0.15f, 0.2f, Time.deltaTime);
		myAnimator.SetBool("OnGround", isGrounded);
		myAnimator.SetBool("Crouch", isCrouched);
		
		if(!isGrounded)
		{
			myAnimator.SetFloat("Jump", myRigidbody.velocity.y);
		}
	}

	public void UpdateAnimatorOverride(float forwardParam, float turnParam) // Use in Update()
	{
		// Update animation parameters
		myAnimator.SetFloat("Forward", forwardParam, 0.1f, Time.deltaTime);
		myAnimator.SetFloat("Turn", turnParam, 0.2f, Time.deltaTime);
	}

	void OnAnimatorMove()
	{
		Animator anim = GetComponent<Animator>();
		// Ground movement with anims
		if (anim.GetCurrentAnimatorStateInfo(1).fullPathHash == Animator.StringToHash("Special.Lever_F"))
		{
			anim.ApplyBuiltinRootMotion();
		}
	}
	
	// Shoots a ray directly down and then modifies groundNormal to match the surface below
	void CheckIsGrounded()
	{
		// Cutscene behaviours
		if(forceAirborne)
		{
			groundNormal = Vector3.up;
			parentRigidbody = null;
			isGrounded = false;
			return;
		}
		if(forceGrounded)
		{
			groundNormal = Vector3.up;
			parentRigidbody = null;
			isGrounded = true;
			return;
		}

		RaycastHit hitInfo;

		// The ray starts 0.05 above the pivot so ground level with the pivot still hits, leaving
		// 0.15 of reach below it at the default distance. All layers are tested and triggers are
		// ignored.
		if (Physics.Raycast(transform.position + Vector3.up * 0.05f, Vector3.down, out hitInfo, currentGroundCheckDistance, ~0, QueryTriggerInteraction.Ignore))
		{
			groundNormal = hitInfo.normal;
			// Null for static ground, which means no platform velocity is added.
			parentRigidbody = hitInfo.rigidbody;
			lastGroundedTime = Time.time; // Remember when we last hit the ground, used for the jumping window

			if(!isGrounded)
			{
				// Landing after hard fall
				if(myRigidbody.velocity.y < -9)
				{
					myAnimator.SetTrigger("FallToGround");
				}
			}

			isGrounded = true; // Flag that we're grounded
		}
		else
		{
			groundNormal = Vector3.up;
			parentRigidbody = null;
			isGrounded = false; // Flag that we're not grounded
		}
	}

	// Check if there's any obstacles above to see if crouching is required
	void CheckIsCrouched()
	{
		// Cast 1 unit up from the capsule's middle, scaled by localScale.y, with half the capsule
		// radius.
		Ray ray = new Ray(transform.position + Vector3.up * myCapsuleHeight * transform.localScale.y * 0.5f, Vector3.up);
		Debug.DrawRay(transform.position + Vector3.up * myCapsuleHeight * transform.localScale.y * 0.5f, Vector3.up);
		if(Physics.SphereCast(ray, myCapsule.radius/2f, 1f, ~0, QueryTriggerInteraction.Ignore)) // ~0 -> Dynamically assigned layermask value
		{
			// If crouching isn't initiated and a collider is above us, we should crouch
			if(!isCrouched)
			{
				isCrouched = true;
				myCapsule.height = myCapsuleHeight * 0.8f;
				// Scaling the center by the same factor keeps the base in place when the center
				// sits at half height: height 2 with center 1 becomes height 1.6 with center 0.8.
				myCapsule.center = myCapsuleCenter * 0.8f;
			}
		}
		else
		{
			// If we're crouch and nothing is above us, we can probably get up
			if(isCrouched)
			{
				isCrouched = false;
				myCapsule.height = myCapsuleHeight;
				myCapsule.center = myCapsuleCenter;
			}
		}
	}

	/**
	 * Public methods to keep outside script clean
	 */
	public void BuddyRedraw()
	{
		myCapsule.enabled = true;

		myCapsule.center = myCapsuleCenter;
		myCapsule.height = myCapsuleHeight;
		ForceWalk(false);
		ForceGrounded(false);
		ForceAirborne(false);
		CanControl(inputControlled);
	}
	public bool IsGrounded()
	{
		return isGrounded;
	}
	public void ForceWalk(bool newForceWalk)
	{
		forceWalk = newForceWalk;
	}
	public void ForceGrounded(bool newForceGrounded)
	{
		forceGrounded =  newForceGrounded;
	}
	public void ForceAirborne(bool newForceAirborne)
	{
		forceAirborne = newForceAirborne;
	}

	public void CanControl(bool newCanControl)
	{
		canControl = newCanControl;
		// Any pending override is cleared, whichever way control is set.
		inputMoveOverride = Vector3.zero;
	}
	IEnumerator DelayedCanControlIE(float delay, bool newCanControl)
	{
		yield return new WaitForSeconds(delay);
		CanControl(newCanControl);
	}

	// Mostly used for moving through dialogue and tutorial text
	public void MoveToPosition(Vector3 targetPosition, bool canControlAfter)
	{
		StartCoroutine(MoveToPositionIE(targetPosition, 0.5f, canControlAfter));
	}

	public IEnumerator MoveToPositionIE(Vector3 targetPosition, float speed = 1f, bool canControlAfter = false)
	{
		yield return new WaitForFixedUpdate();

		Vector3 lastPosition = 1000 * Vector3.up;
		// Runs only while control is off, so CanControl(true) elsewhere ends it. Height is ignored
		// when measuring distance to the target.
		while (!canControl && Vector3.Distance(new Vector3(targetPosition.x, transform.position.y, targetPosition.z), transform.position) > 0.1f)
		{
			inputMoveOverride = speed * (targetPosition - transform.position).normalized;
			// No movement since the last physics step counts as stuck: Buddy hops and reverses for
			// that step. lastPosition starts 1000 up so the first step never counts.
			if (lastPosition == transform.position)
			{
				myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
				inputMoveOverride = -inputMoveOverride;

			}
			lastPosition = transform.position;

			yield return new WaitForFixedUpdate();
		}
		inputMoveOverride = Vector3.zero;
		if (canControlAfter)
		{
			CanControl(true);
		}

	}
	// Used in some fetch quests
	public void SetInputMoveOverride(Vector3 newInputMoveOverride)
	{
		inputMoveOverride = newInputMoveOverride;
	}
}
