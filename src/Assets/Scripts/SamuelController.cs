/*
 * Drives the player character through a Rigidbody whose built-in gravity and rotation are switched
 * off. Each physics step reads camera-relative input, or a scripted override while control is off,
 * then checks cliff edges, ground and headroom and turns the body. It then applies ground or air
 * rules that scale and clamp moveDirection before Move adds it and gravity as accelerations. Jumps
 * come from LateUpdate and set vertical velocity directly. Other scripts steer it through the
 * public toggles and the coroutines, and the animator is fed from velocity measured relative to
 * any Rigidbody being stood on.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof (Animator))]
[RequireComponent(typeof (CapsuleCollider))]
public class SamuelController : MonoBehaviour {

    public float accelerationSpeed = 20.0f;
    public float runSpeed = 9.0f;
    public float walkSpeed = 1.0f;
    public float airSpeed = 5.0f;
    public float jumpSpeed = 4.5f;
    public float gravity = 10.0f;
    public float extraAirGravity = 5.0f;
    public float groundCheckDistance = 0.2f;

	public float standingTurnSpeed = 720.0f;

	public float runningTurnSpeed = 720.0f;

	public float maxSlopeAngle = 30.0f;

	public float maxSlopeFallSpeed = 10.0f;

	private Vector3 moveDirection;
    private Vector3 moveDirectionLocal;
    private Rigidbody myRigidbody;
    private Rigidbody parentRigidbody;
    private float currentMaxSpeed;
    private float currentGroundCheckDistance;
    private float turnAmount;
    private float forwardAmount;
    private Vector3 groundNormal;
    private Vector3 groundNormalRaw;
    private Animator myAnimator;
    /// <summary>
    /// Set after one airborne step with near-zero vertical velocity; while set, HandleAirMovement
    /// pushes the body forward each step.
    /// </summary>
    private bool airVelocityZero = false;
    private float lastGroundedTime = 0;
    private float lastJumpTime = 0;
    /// <summary>
    /// Vertical velocity recorded on every airborne step; CheckIsGrounded reads it on landing to
    /// decide hard-fall hurt or death.
    /// </summary>
    private float lastAirVelocityY = 0;
    private float lastAirTime = 0;
    private bool isGrounded;
    private bool isCrouched;
    private CapsuleCollider myCapsule;
    private float myCapsuleHeight;
    private Vector3 myCapsuleCenter;
    private bool forceWalk = false;
    private bool forceGrounded = false;
    private bool forceAirborne = false;
    private bool canControl;
    private bool canDraw;
    private bool inputControlled = true;
    private Vector3 inputMoveOverride = Vector3.zero;
    private bool is2dSection = false;
    private bool isLowGravity = false;
    /// <summary>
    /// Captured in Start so IsLowGravity(false) can restore the inspector value after overwriting
    /// extraAirGravity.
    /// </summary>
    private float startExtraAirGravity = 0;
    private string lastFootstepTag;
    private bool wasGrounded;
    /// <summary>
    /// lastPosition and lastPosition2 hold the two most recent distinct positions seen by
    /// UpdateAnimator, used to detect being moved.
    /// </summary>
    private Vector3 lastPosition;
    private Vector3 lastPosition2;

    void Start() {
        myRigidbody = GetComponent<Rigidbody>();
        // Rotation is frozen because HandleRotation turns the transform itself, and gravity is
        // disabled because Move adds its own gravity every step.
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        myRigidbody.useGravity = false;
        myAnimator = GetComponent<Animator>();
        myCapsule = GetComponent<CapsuleCollider>();
        myCapsuleCenter = myCapsule.center;
        myCapsuleHeight = myCapsule.height;
        currentGroundCheckDistance = groundCheckDistance;
        startExtraAirGravity = extraAirGravity;
        // Both control and drawing start from inputControlled, which SamRedraw also uses as the
        // value to restore.
        canControl = inputControlled;
        canDraw = inputControlled;
    }

    void LateUpdate() {
        // Jump input is polled here rather than in FixedUpdate; the jump is skipped on a frame
        // where the same button was used for an interaction.
        if (InkedInput.JumpButtonDown() && !InkedInput.interactedThisFrame) {
            Jump();
        }
    }

    void FixedUpdate() {
        // CheckCliffEdge runs before CheckIsGrounded, so it sees the grounded state from the
        // previous step; HandleRotation and the movement branch use the freshly computed
        // groundNormal.
        CalculateMoveDirection();
        CheckCliffEdge();
        CheckIsGrounded();
        CheckIsCrouched();
        HandleRotation();
        CheckPhysicsMaterial();
        if (isGrounded) {
            HandleGroundMovement();
        }
        else {
            HandleAirMovement();
        }
        // Move must follow the ground/air handler, because both rewrite moveDirection before it is
        // applied.
        Move();
        UpdateAnimator();
    }

    void CalculateMoveDirection() {
        Vector2 moveDirectionInput = InkedInput.GetMoveDirection();
        float moveHorizontal = moveDirectionInput.x;
        float moveVertical = moveDirectionInput.y;

        // direction relative to camera
        Transform cameraTran = CameraFollow.mainCamera.transform;
        // The camera forward is flattened to the XZ plane and renormalised, so a tilted camera
        // does not reduce forward speed or push into the ground.
        Vector3 flatCameraForward = Vector3.Scale(cameraTran.forward, new Vector3(1, 0, 1)).normalized;
        moveDirection = moveVertical * flatCameraForward + moveHorizontal * cameraTran.right;
        if (!canControl) {
            // The scripted override set by MoveToPositionIE replaces input entirely while control
            // is off.
            moveDirection = inputMoveOverride;
        }
        else if (is2dSection) {
            // In 2D sections only the raw horizontal axis counts, mapped onto world forward and
            // normalised, so the result is length 1 or 0.
            moveDirection = (InkedInput.GetMoveDirectionRaw().x * Vector3.forward).normalized;
        }
        moveDirectionLocal = transform.InverseTransformDirection(moveDirection.normalized);
        // Signed angle in radians between facing and desired direction; input straight behind
        // gives about π, straight right about π/2, and no input gives 0.
        turnAmount = Mathf.Atan2(moveDirectionLocal.x, moveDirectionLocal.z);
        forwardAmount = moveDirectionLocal.z;
    }

    void CheckCliffEdge() {
        // if moving fast into a cliff, stop moving, rotate 180, and move again
        RaycastHit hit;
        // Fires only when grounded, velocity points more than 120° away from the desired
        // direction, and a ray cast down from one unit ahead and one unit up hits something.
        if (isGrounded && Vector3.Angle(moveDirection, myRigidbody.velocity) > 120.0f && Physics.Raycast(transform.position + transform.forward + transform.up, Vector3.down, out hit, 1000.0f, ~0, QueryTriggerInteraction.Ignore)) {
            if (myRigidbody.velocity.magnitude > 1.0f) {
                // A drop of more than one unit below the feet at that point counts as a cliff
                // edge.
                if (Mathf.Abs(transform.position.y - hit.point.y) > 1.0f) {
                    myAnimator.SetTrigger("CliffStop");
                    myRigidbody.velocity = Vector3.zero;
                    CanControl(false);
                    // Control returns after 2 seconds through the coroutine, and CanControl(false)
                    // also clears any scripted override.
                    StartCoroutine(DelayedCanControlIE(2.0f, true));
                    // The turn is negated for one HandleRotation call and then restored, turning
                    // the body opposite to the input for this step only.
                    turnAmount = -turnAmount;
                    HandleRotation();
                    turnAmount = -turnAmount;
                }
            }
        }
    }

    void HandleRotation() {
        // turn Sam 
		if (Vector3.Angle (Vector3.up, groundNormal) > maxSlopeAngle) {
			if (maxSlopeAngle == -1)
			{
				// Mode -1 steers Samuel.samuelTran toward world forward at three times that error,
				// plus the input turn.
				Vector3 groundNormalLocal = Samuel.samuelTran.InverseTransformDirection (Vector3.forward);
				float turnAmount = Mathf.Atan2(groundNormalLocal.x, groundNormalLocal.z);
				Samuel.samuelTran.Rotate(0, (3.0f * turnAmount + this.turnAmount)*360.0f * Time.deltaTime, 0);
			}
			else if (maxSlopeAngle == -2)
			{
				// Mode -2 behaves like flat ground: the turn rate blends from standing to running
				// speed by forwardAmount.
				float turnSpeed = Mathf.Lerp(standingTurnSpeed, runningTurnSpeed, forwardAmount);
                transform.Rotate(0, turnAmount * turnSpeed * Time.deltaTime, 0);
			}
			else
			{
				// On a slope steeper than maxSlopeAngle, the body turns so that it faces along the
				// horizontal part of the slope normal, at 720 degrees per second per radian of
				// error.
				Vector3 groundNormalLocal = Samuel.samuelTran.InverseTransformDirection (groundNormal);
				float turnAmount = Mathf.Atan2(groundNormalLocal.x, groundNormalLocal.z);
				Samuel.samuelTran.Rotate(0, turnAmount * 720.0f * Time.deltaTime, 0);
			}
		}
		else {
			// Example: with forwardAmount 0.5 and turnAmount 1 rad, the body turns by the midpoint
			// of the two turn speeds times deltaTime.
			float turnSpeed = Mathf.Lerp(standingTurnSpeed, runningTurnSpeed, forwardAmount);
			transform.Rotate(0, turnAmount * turnSpeed * Time.deltaTime, 0);
		}
    }

    void HandleGroundMovement() {
        // moveDirection is still unit-length input here and becomes an acceleration from this
        // point on.
        moveDirection *= accelerationSpeed;

        // determine max speed based on whether we are walking or running
        if (forceWalk || (canControl && InkedInput.WalkButton()) || (canControl && (InkedInput.GetMoveDirectionRaw().magnitude < 0.7f))) {
            currentMaxSpeed = walkSpeed;
        }
        else if (isCrouched) {
            currentMaxSpeed = 0.6f * walkSpeed;
        }
        else {
            currentMaxSpeed = runSpeed;
        }
        if (IceArea.IsSamOnIce()) {
            currentMaxSpeed *= 1.5f;
        }

        // don't accelerate past max speed
        Vector3 parentVelocity = Vector3.zero;
        if (parentRigidbody != null) {
            parentVelocity = parentRigidbody.velocity;
        }
        // The squared relative speed is compared with the cap itself; with runSpeed 9, input is
        // dropped once speed relative to the platform exceeds 3.
        if ((myRigidbody.velocity - parentVelocity).sqrMagnitude > currentMaxSpeed) {
            moveDirection = Vector3.zero;
        }

        // don't move if we're over the max speed and trying to move slowly
        // this fixes a problem where continuing to press slow (e.g. Samuel trying to catch up to a train) makes once a high velocity, then repeatedly add a small impulse in the opposite direction (hesistating right and left)
        if ((myRigidbody.velocity - parentVelocity).sqrMagnitude < 2 * currentMaxSpeed && moveDirection.sqrMagnitude < 0.1f) {
            moveDirection = Vector3.zero;
            myRigidbody.velocity *= 0.9f;
        }

        // impulse when transitioning from ice to close to ice (prevents Sam from snapping back when transitioning from ice to non-ice)
        float raycastAngle = Vector3.Angle(Vector3.up, groundNormalRaw);
        // Applies only when almost still relative to the platform, pushing, and the raw ground
        // normal is more than 5° from vertical; the push is doubled, and multiplied by six in
        // total when a one-unit sweep hits nothing.
        if ((myRigidbody.velocity - parentVelocity).sqrMagnitude < 0.2f * currentMaxSpeed && moveDirection.sqrMagnitude > 0.1f && raycastAngle > 5) {
            moveDirection *= 2f;

            // extra boost when making the transition back to non-ice
            if (myRigidbody.SweepTestAll(moveDirection, 1f).Length == 0)
            {
                moveDirection *= 3f;
            }
        }

        // change direction & speed when on slopes
        // note: RaycastHit only gets normal for current collider, not objects in its child (e.g. normal of floor, not table)
        if (Vector3.Angle (Vector3.up, groundNormal) > maxSlopeAngle) {
			if (maxSlopeAngle == -1)
			{
				// Mode -1 keeps input but flattens it and plays the butt slide.
				moveDirection.y = 0;
				Samuel.ToggleSlideOnButt(true);
			}
			else if (maxSlopeAngle == -2)
			{
				// Mode -2 doubles the push on slopes with no slide animation.
				moveDirection *= 2f;
				Samuel.ToggleSlideOnButt(false);
			}
			else
			{
				// Input is replaced by a push along the horizontal part of the slope normal, which
				// points downhill, so the character slides off steep slopes.
				moveDirection = maxSlopeFallSpeed * groundNormal;
				moveDirection.y = 0;
				Samuel.ToggleSlideOnButt(true);
			}
		}
		else {
			Samuel.ToggleSlideOnButt(false);
		}

        // smaller moveDirection on ice
        if (IceArea.IsSamOnIce()) {
            moveDirection *= 0.1f;
        }

		// SET VELOCITY
        Vector3 velocityLocal = transform.InverseTransformDirection(myRigidbody.velocity - parentVelocity);

        // turning on ground (circle Sam around)
        if (Mathf.Abs(turnAmount) > 0.1f && velocityLocal.sqrMagnitude < runSpeed && !IceArea.IsSamOnIce()) {
            // Clearing sideways velocity while turning at low speed makes the body pivot instead
            // of drifting; ice is exempt so sliding is kept.
            velocityLocal.x = 0;
        }

        // dramatic turn on ground (Sam fishtailing when turning)
        if (Mathf.Abs(turnAmount) > 1.0f) {
            // Turns over 1 radian cut forward velocity by 20% each step.
            velocityLocal.z *= 0.8f;
        }

        // if not holding any direction inputs, Sam maintains backwards momentum so just turn around if needed (instead of the default behaviour of trying to stop)
        if (canControl && InkedInput.GetMoveDirectionRaw().magnitude < 0.3f && !IceArea.IsSamOnIce() && !isLowGravity) {
			// Horizontal local velocity is cleared with no stick input, except on steep slopes,
			// where sliding continues; in mode -2 it is always cleared. Vertical velocity is kept
			// either way.
			if (Vector3.Angle (Vector3.up, groundNormal) < maxSlopeAngle || maxSlopeAngle == -2) {
				velocityLocal.x = 0;
				velocityLocal.z = 0;
			}
        }

        // The platform velocity is added back so the character rides along with the Rigidbody it
        // stands on.
        myRigidbody.velocity = transform.TransformDirection(velocityLocal) + parentVelocity;
        airVelocityZero = false;
    }

    void HandleAirMovement() {
        Samuel.ToggleSlideOnButt(false);

        // smaller control and speed in the air
        moveDirection *= 0.5f * accelerationSpeed;

        // higher gravity
        myRigidbody.AddForce(Vector3.down * extraAirGravity, ForceMode.Acceleration);

        // don't accelerate past max speed
        Vector2 velocity2d = new Vector2(myRigidbody.velocity.x, myRigidbody.velocity.z);
        // With airSpeed 5, input is dropped once horizontal speed exceeds about 2.24; in low
        // gravity this cap is replaced by the one below.
        if (velocity2d.sqrMagnitude > airSpeed && !isLowGravity) {
            moveDirection = Vector3.zero;
        }

        if (isLowGravity) {
            moveDirection *= 0.5f;

            // In low gravity, past the cap only input within 90° of the current horizontal motion
            // is removed, so steering against it still works.
            if (velocity2d.sqrMagnitude > airSpeed && isLowGravity && Vector3.Angle(InkedUtils.Vector3XZ(myRigidbody.velocity), moveDirection) < 90f) {
                moveDirection = Vector3.zero;
            }
        }

        // The first airborne step with near-zero vertical speed sets the flag. Later steps keep
        // pushing forward at five times accelerationSpeed until vertical speed picks up or Samuel
        // dies, then the flag clears.
        if (airVelocityZero) {
            // forward force to counteract Unity's friction code setting velocity.z = 0 every frame when airborne
            if (Mathf.Abs(myRigidbody.velocity.y) < 0.01f && Samuel.isAlive) {
                myRigidbody.AddForce(transform.forward * accelerationSpeed * 5.0f, ForceMode.Acceleration);
            }
            else {
                airVelocityZero = false;
            }
        }
        else if (Mathf.Abs(myRigidbody.velocity.y) < 0.01f) {
            airVelocityZero = true;
        }
    }

    void Move() {
        // Both calls use ForceMode.Acceleration, so mass does not affect them; gravity here
        // replaces the disabled built-in gravity.
        myRigidbody.AddForce(moveDirection, ForceMode.Acceleration);
        myRigidbody.AddForce(Vector3.down * gravity, ForceMode.Acceleration);
    }

    void Jump() {
        if (InkedUIMenu.IsPaused()) {
            return;
        }
        // A jump is still allowed up to 0.1 s after leaving the ground.
        if (!isGrounded && Time.time - lastGroundedTime > 0.1f) {
            return;
        }
        // At most one jump attempt every 0.5 s.
        if (Time.time - lastJumpTime < 0.5f) {
            return;
        }
        // In low gravity, the body must have been grounded for at least 1 s since its last
        // airborne step.
        if (isLowGravity && Time.time - lastAirTime < 1f) {
            return;
        }
        if (!canControl) {
            return;
        }
        // The cooldown is stamped before the slope check, so a refused jump on a steep slope still
        // blocks retries for 0.5 s.
        lastJumpTime = Time.time;

        // don't jump if on slope
        if (Vector3.Angle(Vector3.up, groundNormal) > maxSlopeAngle && maxSlopeAngle != -2) {
            return;
        }

        // Only the vertical velocity is replaced; horizontal momentum carries into the jump.
        myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
    }

    void UpdateAnimator() {
        // Animator parameters are left untouched while an object is snapped or a lever is being
        // pulled; only IceSkate is cleared.
        if (SnapOnBase.AnyObjectSnapped() || SwitchLever.isSwitchingAnyLever) {
            myAnimator.SetBool("IceSkate", false);
            return;
        }
        Vector3 parentVelocity = Vector3.zero;
        if (parentRigidbody != null) {
            parentVelocity = parentRigidbody.velocity;
        }
        Vector3 velocityLocal = transform.InverseTransformDirection(myRigidbody.velocity - parentVelocity);
        // With runSpeed 9, full running gives about 5.4, so negative values mean moving backwards.
        float speedParam = velocityLocal.z * 0.6f; // 0.6 scales the forward velocity to be 0 - 1
        // when being pushed by moving objects (e.g. Samuel in the box by locker scene), set small amount of movement so he still animates his leg movement so it looks like he's interacting with the object 
        if (Samuel.samuelTran.position != lastPosition) {
            if (canControl && speedParam < 0.5f) {
                if (InkedInput.GetMoveDirectionRaw().magnitude > 0 && Vector3.Angle(Vector3.up, groundNormal) < 10) {
                    speedParam = 0.5f;
                }
            }
            lastPosition = lastPosition2;
            lastPosition2 = Samuel.samuelTran.position;
        }
        // Only when on ice, with no stick input, forward speed above zero and no active sketch.
        if (IceArea.IsSamOnIce() && InkedInput.GetMoveDirectionRaw() == Vector2.zero && speedParam > 0 && Sketch.ActiveSketch() == null) {
            // force him into ice skate animation in case his velocity from being on slopes changes his velocity meaning the ice skate animation doesn't play
            myAnimator.SetBool("IceSkate", true);
        }
        else {
            myAnimator.SetBool("IceSkate", false);
        }
		myAnimator.SetFloat("Forward", speedParam, 0.2f, Time.deltaTime);
        // Scaled turn: π radians becomes about 0.47; both floats are damped over 0.2 s.
        myAnimator.SetFloat("Turn", turnAmount*0.15f, 0.2f, Time.deltaTime);
        myAnimator.SetBool("OnGround", isGrounded);
        myAnimator.SetBool("Crouch", isCrouched);
        myAnimator.SetBool("IsPrepared", ObjectsScript.objectsScript.IsAdding());
        if (!isGrounded) {
            // Jump is only written while airborne, so it keeps the last airborne vertical speed
            // after landing.
            myAnimator.SetFloat("Jump", myRigidbody.velocity.y);
        }
    }

    public void UpdateAnimatorOverride(float forwardParam, float turnParam) {
        // used for cutscene animations that aren't synced to Samuel's speed
        myAnimator.SetFloat("Forward", forwardParam, 0.1f, Time.deltaTime);
        myAnimator.SetFloat("Turn", turnParam, 0.2f, Time.deltaTime);
    }

    public void UpdateAnimatorOverrideImmediate(float forwardParam, float turnParam) {
        // used for stair climbing where we want the animator to be set immediately
        myAnimator.SetFloat("Forward", forwardParam);
        myAnimator.SetFloat("Turn", turnParam);
    }

    void OnAnimatorMove() {
        // This is a bit of a HACK since this seems to break everywhere except lever pulling.
        // It only gets called when changing animator states e.g. ThirdPersonMovement > Interact.Lever, so we don't need to worry about it messing with animation blending (which is what it is implemented for in the Unity template)
        Animator animator = GetComponent<Animator>();

        // Layer 3 is checked for the Interact states and layer 4 for the Special states.
        AnimatorStateInfo stateInfoStandard = animator.GetCurrentAnimatorStateInfo(3);
        AnimatorStateInfo stateInfoOverride = animator.GetCurrentAnimatorStateInfo(4);
        // Defining OnAnimatorMove stops Unity from applying root motion automatically, so
        // animation moves the body only in the states listed here.
        if (stateInfoStandard.fullPathHash == Animator.StringToHash("Interact.Lever")) { 
            animator.ApplyBuiltinRootMotion();
        }
        else if (stateInfoStandard.fullPathHash == Animator.StringToHash("Interact.Ladder_end")) {
            animator.ApplyBuiltinRootMotion();
        }
        else if (stateInfoOverride.fullPathHash == Animator.StringToHash("Special.GuardedTurn_180")) {
            animator.ApplyBuiltinRootMotion();
        }
        else if (stateInfoOverride.fullPathHash == Animator.StringToHash("Special.CSSwamp_Sam")) {
            animator.ApplyBuiltinRootMotion();
        }
        else if (stateInfoOverride.fullPathHash == Animator.StringToHash("Special.BlackInkAbsorb")) {
            animator.ApplyBuiltinRootMotion();
        }
    }

    void CheckIsGrounded() {
        // more flexible isGrounded calculation
        if (forceAirborne) {
            groundNormal = Vector3.up;
            parentRigidbody = null;
            isGrounded = false;
            return;
        }
        if (forceGrounded) {
            groundNormal = Vector3.up;
            parentRigidbody = null;
            isGrounded = true;
            return;
        }

        RaycastHit hit;
        // The ray starts 0.05 above the pivot, so with the default 0.2 distance it detects ground
        // up to 0.15 below the feet.
        if (Physics.Raycast(transform.position + Vector3.up * 0.05f, Vector3.down, out hit, currentGroundCheckDistance, ~0, QueryTriggerInteraction.Ignore)) {
            groundNormal = hit.normal;
            groundNormalRaw = hit.normal;
            // The hit Rigidbody, if any, is used as the platform whose velocity is subtracted in
            // movement and animation.
            parentRigidbody = hit.rigidbody;
            lastGroundedTime = Time.time;
            // On the first grounded step after falling faster than 11.5 the fall is fatal; in 2D
            // sections it only reaches the hurt threshold of 9.
            if (!isGrounded && lastAirVelocityY < -11.5f && !is2dSection) {
                lastAirVelocityY = 0;
                Samuel.SamDie(SamuelDeathType.HardFall);
            }
            else if (!isGrounded && lastAirVelocityY < -9f) {
                lastAirVelocityY = 0;
                Samuel.SamHurt(SamuelDeathType.HardFall);
            }

            // Floor-tagged colliders report a flat normal, so they are not treated as slopes while
            // maxSlopeAngle is non-negative; groundNormalRaw keeps the real normal for the ice
            // check.
            if (hit.collider.tag == "Floor") {
                groundNormal = Vector3.up;
            }

            isGrounded = true;
            lastFootstepTag = hit.collider.tag;
        }
        else {
            groundNormal = Vector3.up;
            groundNormalRaw = Vector3.up;
            parentRigidbody = null;
            isGrounded = false;

            // Overwritten each airborne step, so the value seen on landing is the vertical
            // velocity of the last step before touchdown.
            lastAirVelocityY = myRigidbody.velocity.y;
            lastAirTime = Time.time;
        }
    }

    void CheckIsCrouched() {
        // shorten collider if underneath an area where we can't stand
        // or reset collider if possible to stand
        Ray ray = new Ray(transform.position + Vector3.up * myCapsuleHeight * transform.localScale.y * 0.5f, Vector3.up); // middle of player
        Debug.DrawRay(transform.position + Vector3.up * myCapsuleHeight * transform.localScale.y * 0.5f, Vector3.up);
        if (Physics.SphereCast(ray, myCapsule.radius/2.0f, 1.0f, ~0, QueryTriggerInteraction.Ignore)) {
            // The capsule is only resized on transitions, so the stored full-height values stay
            // the reference for both shrinking and restoring.
            if (!isCrouched) {
                isCrouched = true;
                myCapsule.height = myCapsuleHeight * 0.8f;
                // The center is scaled with the height so the bottom of the capsule stays roughly
                // at the feet.
                myCapsule.center = myCapsuleCenter * 0.8f;
            }
        }
        else if (isCrouched) {
            isCrouched = false;
            myCapsule.height = myCapsuleHeight;
            myCapsule.center = myCapsuleCenter;
        }
    }

    public void SamRedraw() {
        lastAirVelocityY = 0;
        // Restores the collider, full capsule size and all force flags, then returns control and
        // drawing to their inputControlled values.
        myCapsule.enabled = true;
        myCapsule.isTrigger = false;
        myCapsule.center = myCapsuleCenter;
        myCapsule.height = myCapsuleHeight;
        ForceWalk(false);
        ForceGrounded(false);
        ForceAirborne(false);
        CanControl(inputControlled);
        CanDraw(inputControlled);
    }

    // state handling functions
    public bool IsGrounded() {
        return isGrounded;
    }

    public void ForceWalk(bool newForceWalk) {
        forceWalk = newForceWalk;
    }

    public void ForceGrounded(bool newForceGrounded) {
        forceGrounded = newForceGrounded;
    }

    public void ForceAirborne(bool newForceAirborne) {
        forceAirborne = newForceAirborne;
    }

    public bool CanDraw() {
        return canDraw;
    }

    public void CanDraw(bool newCanDraw) {
        canDraw = newCanDraw;
        // Turning drawing off also cancels any sketch in progress.
        if (!newCanDraw) {
            Sketch.CancelSketch();
        }
    }

    public void CanControl(bool newCanControl) {
        canControl = newCanControl;
        // Any change of control clears the scripted move override, so a leftover override cannot
        // keep moving the body.
        inputMoveOverride = Vector3.zero;
    }

    public bool CanControl() {
        return canControl;
    }

    public IEnumerator DelayedCanControlIE(float delay, bool newCanControl) {
        yield return new WaitForSeconds(delay);
        CanControl(newCanControl);
    }

    public void Is2dSection(bool newIs2dSection) {
        is2dSection = newIs2dSection;
    }

    public bool Is2dSection() {
        return is2dSection;
    }

    public void IsLowGravity(bool newIsLowGravity) {
        isLowGravity = newIsLowGravity;
        if (isLowGravity) {
            // With gravity 10, a negative extra gravity of 7.5 leaves a net downward acceleration
            // of 2.5 while airborne; animations play at half speed.
            extraAirGravity = -7.5f;
            GetComponent<Animator>().speed = 0.5f;
            GetComponent<Animator>().SetFloat("LowGravityParameter", 2);
        }
        else {
            extraAirGravity = startExtraAirGravity;
            GetComponent<Animator>().speed = 1f;
            GetComponent<Animator>().SetFloat("LowGravityParameter", 1);
        }
    }
    
    void CheckPhysicsMaterial() {
        // zero friction physics material to just slide down stairs or when not moving the move keys
        if (isGrounded && !wasGrounded) {
            GetComponent<Collider>().material = InkedPrefabs.inkedPrefabs.samuelPhysicsMaterial;
        }
        else if (!isGrounded && wasGrounded) {
            GetComponent<Collider>().material = InkedPrefabs.inkedPrefabs.zerofrictionPhysicsMaterial;
        }
        wasGrounded = isGrounded;
    }

    public void MoveToPosition(Vector3 targetPosition, bool canControlAfter) {
        // Control must already be off, because the coroutine loop only runs while canControl is
        // false.
        StartCoroutine(MoveToPositionIE(targetPosition, 0.5f, canControlAfter));
    }

    public IEnumerator MoveToPositionIE(Vector3 targetPosition, float speed = 1f, bool canControlAfter = false) {
        yield return new WaitForFixedUpdate();
        // Starts far away so the first iteration is never taken as stuck.
        Vector3 lastPosition = 1000 * Vector3.up;
        while (!canControl && Vector3.Distance(targetPosition, transform.position) > 0.1f) {
            // The target height follows the body, so only horizontal distance is closed; it stops
            // within 0.1 units.
            targetPosition.y = transform.position.y;
            // The override is read by CalculateMoveDirection on the next physics step and scaled
            // into an acceleration there.
            inputMoveOverride = speed * (targetPosition - transform.position).normalized;
            // If the body did not move since the last step, it hops at jumpSpeed and reverses
            // direction for that step to get unstuck.
            if (lastPosition == transform.position) {
                myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
                inputMoveOverride = -inputMoveOverride;
            }
            lastPosition = transform.position;
            yield return new WaitForFixedUpdate();
        }
        inputMoveOverride = Vector3.zero;
        if (canControlAfter) {
            // CanControl(true) also ends the loop condition for any other move or turn coroutine
            // still running.
            CanControl(true);
        }
    }

    public IEnumerator MoveToRotationIE(Quaternion targetRotation, float speed) {
        yield return new WaitForFixedUpdate();
        while (!canControl && Quaternion.Angle(targetRotation, transform.rotation) > 1) {
            // Turns at 360 × speed degrees per second, stopping within 1° or as soon as control
            // returns.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, 360.0f * speed * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }
    }

    public string LastFootstepTag() {
        return lastFootstepTag;
    }
}
