/*
 * Moves the player character with physics. Each physics step turns input into a camera-relative
 * acceleration and applies it to a Rigidbody that gets its own gravity, while a ground raycast, a
 * ceiling probe and animator parameters keep up. FixedUpdate runs a fixed order: direction, ground
 * check, crouch check, rotation, ground or air handling, forces, then animator. Jumps are read in
 * LateUpdate. Other code can force walking, grounded or airborne states, withdraw control, or
 * steer the character with MoveToPosition, which feeds inputMoveOverride while control is off.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CapsuleCollider))]
public class LoveController : MonoBehaviour
{
    public float accelerationSpeed = 20f;
    public float runSpeed = 9f;
    public float walkSpeed = 1f;
    public float airSpeed = 5f;
    public float jumpSpeed = 4.5f;
    public float gravity = 10f;
    public float extraAirGravity = 5f;
    public float groundCheckDistance = 0.2f;
    public float standingTurnSpeed = 720f;
    public float runningTurnSpeed = 720f;
    public float maxSlopeAngle = 30f;
    public float maxSlopeFallSpeed = 10f;

    private Vector3 moveDirection;
    private Vector3 moveDirectionLocal;

    private Rigidbody myRigidbody;
    private Rigidbody parentRigidbody;
    /// <summary>
    /// Compared against squared relative speed, so it limits speed squared. With runSpeed 9,
    /// acceleration stops above about 3 units per second.
    /// </summary>
    private float currentMaxSpeed;

    private float currentGroundCheckDistance;
    private float turnAmount;
    private float forwardAmount;
    private Vector3 groundNormal;
    private Animator myAnimator;
    /// <summary>
    /// Set after one airborne step with near-zero vertical speed. The forward boost in
    /// HandleAirMovement fires only on a later step with this already set.
    /// </summary>
    private bool airVelocityZero;

    /// <summary>
    /// Jump accepts presses up to 0.1 s after this time, even once the character is airborne.
    /// </summary>
    private float lastGroundedTime = 0f;
    private float lastJumpTime = 0f;

    private bool isGrounded;
    private bool isCrouched;
    private CapsuleCollider myCapsule;
    private float myCapsuleHeight;
    private Vector3 myCapsuleCenter;

    private bool forceWalk;
    private bool forceGrounded;
    private bool forceAirborne;
    // Disables any input from user
    private bool canControl;
    // May be set for transition into and out of locked-control input
    private Vector3 inputMoveOverride;
    private bool inputControlled;

    // Use this for initialization
    void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();
        // Rotation is frozen so only HandleRotation turns the body. Built-in gravity is off
        // because Move applies its own gravity every step.
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        myRigidbody.useGravity = false;
        myAnimator = GetComponent<Animator>();

        myCapsule = GetComponent<CapsuleCollider>();
        // Original capsule size, used to restore the capsule after crouching.
        myCapsuleCenter = myCapsule.center;
        myCapsuleHeight = myCapsule.height;

        currentGroundCheckDistance = groundCheckDistance;

        // LoveRedraw reapplies this same value.
        canControl = inputControlled;
    }

    /// <summary>
    /// A press already consumed by an interaction this frame does not jump.
    /// </summary>
    void LateUpdate()
    {
        // Jump at the end of update, to prevent weird bugs if you jump on the same frame you land.
        if (InkedInput.JumpButtonDown()
        && !InkedInput.interactedThisFrame)
            Jump();
    }

    void FixedUpdate()
    {
        // Order matters: rotation needs turnAmount from the direction step, ground handling needs
        // groundNormal and parentRigidbody from the ground check, and speed choice needs the
        // crouch state.
        CalculateMoveDirection();
        CheckIsGrounded();
        CheckIsCrouched();
        HandleRotation();

        if (isGrounded)
            HandleGroundMovement();
        else
            HandleAirMovement();

        Move();
        UpdateAnimator();
    }

    void CalculateMoveDirection()
    {
        // Read inputs
        var moveDirection = InkedInput.GetMoveDirection();
        float h = moveDirection.x;
        float v = moveDirection.y;

        // Calculate movement direction
        Transform cameraTransform = CameraFollow.mainCamera.transform;
        // Camera forward is flattened to the ground plane and renormalised so camera pitch does
        // not shrink forward input.
        Vector3 forward = Vector3.Scale(cameraTransform.forward, new Vector3(1, 0, 1)).normalized;

        this.moveDirection = v * forward + h * cameraTransform.right;
        // With control off, inputMoveOverride replaces player input entirely.
        if (!canControl)
            this.moveDirection = inputMoveOverride;
        // Normalising makes turnAmount the angle to the desired direction in radians and
        // forwardAmount its cosine. Input straight to the right gives Atan2(1, 0) = π/2, and zero
        // input gives 0 for both.
        moveDirectionLocal = transform.InverseTransformDirection(this.moveDirection.normalized);
        turnAmount = Mathf.Atan2(moveDirectionLocal.x, moveDirectionLocal.z);
        forwardAmount = moveDirectionLocal.z;
    }

	void HandleRotation()
	{
        // Lerp clamps its factor to 0..1, so backward input uses standingTurnSpeed. At turnAmount
        // π/2, 720 degrees per second and a 0.02 s step, the body turns about 22.6°, and turning
        // slows as the facing lines up.
        float turnSpeed = Mathf.Lerp(standingTurnSpeed, runningTurnSpeed, forwardAmount);
        transform.Rotate(0, turnAmount * turnSpeed * Time.deltaTime, 0);
	}

    void HandleGroundMovement()
    {
        // Input above half strength runs unless walking is forced. Crouched running drops to 60%
        // of walk speed.
        if (moveDirection.magnitude > 0.5f && !forceWalk)
        {
            if (isCrouched)
                currentMaxSpeed = 0.6f * walkSpeed;
            else
                currentMaxSpeed = runSpeed;
        }
        else
            currentMaxSpeed = walkSpeed;

        // Accelerate Sam
        moveDirection *= accelerationSpeed;

        // Velocities are measured relative to the rigidbody underfoot, so riding a moving body
        // does not count as running.
        Vector3 parentVelocity = Vector3.zero;
        if (parentRigidbody != null)
            parentVelocity = parentRigidbody.velocity;

        // Over the limit, acceleration is dropped. Below twice the limit with no input, the full
        // velocity is damped by 10% per step. Below 0.2 of the limit, with input and ground within
        // 10° of flat, acceleration is doubled for a quicker start.
        if ((myRigidbody.velocity - parentVelocity).sqrMagnitude > currentMaxSpeed)
            moveDirection = Vector3.zero;
        if ((myRigidbody.velocity - parentVelocity).sqrMagnitude < 2f * currentMaxSpeed && moveDirection.sqrMagnitude < 0.1f)
            myRigidbody.velocity *= 0.9f;
        // interpolate speed from starting velocity to be fully facing in the desired direction
        if ((myRigidbody.velocity - parentVelocity).sqrMagnitude < 0.2f * currentMaxSpeed && moveDirection.sqrMagnitude > 0.1f && Vector3.Angle(Vector3.up, groundNormal) < 10f)
            moveDirection *= 2f;

        // Sam slides if the angle is too steep
        if (Vector3.Angle(Vector3.up, groundNormal) > maxSlopeAngle)
        {
            // On a slope steeper than maxSlopeAngle, input is replaced by the horizontal part of
            // the ground normal, which points downhill.
            moveDirection = maxSlopeFallSpeed * groundNormal;
            moveDirection.y = 0;
        }

        // Apply counter-force so Sam doesn't keep drifting in the wrong direction
        Vector3 movementDirection = transform.InverseTransformDirection(myRigidbody.velocity - parentVelocity);
        // In local space, a turn over 0.1 rad at below-run speed removes sideways drift. A turn
        // over 1 rad (about 57°) trims forward speed by 20% per step.
        if (Mathf.Abs(turnAmount) > 0.1f && movementDirection.sqrMagnitude < runSpeed)
            movementDirection.x = 0;
        if (Mathf.Abs(turnAmount) > 1f)
            movementDirection.z *= 0.8f;
        // The corrected local velocity is converted back and the platform velocity is added again.
        myRigidbody.velocity = transform.TransformDirection(movementDirection) + parentVelocity;

        // Touching ground cancels any pending apex boost.
        airVelocityZero = false;
    }

    void HandleAirMovement()
    {
        // Accelerate Sam
        moveDirection *= 0.5f * accelerationSpeed;


        // Give Sam an extra kick downwards
        myRigidbody.AddForce(Vector3.down * extraAirGravity, ForceMode.Acceleration);

        // Air steering stops once horizontal speed squared exceeds airSpeed, about 2.24 units per
        // second with airSpeed 5.
        if (new Vector2(myRigidbody.velocity.x, myRigidbody.velocity.z).sqrMagnitude > airSpeed)
            moveDirection = Vector3.zero;

        if (airVelocityZero)
        {
            // If we're in midair, we try and jump over low obstacles. At the highest point in our jump,
            // we move faster to achieve that jump.
            if (Mathf.Abs(myRigidbody.velocity.y) < 0.01f)
            {
                // Wait a few frames before giving a little movement boost so Sam doesn't
                // ride really long pieces of debris
                myRigidbody.AddForce(transform.forward * accelerationSpeed * 5, ForceMode.Acceleration);
            }
            else
            {
                // Vertical speed changed, so the boost can only arm again after another near-zero
                // step.
                airVelocityZero = false;
            }
        }
        else if (Mathf.Abs(myRigidbody.velocity.y) < 0.01f)
        {
            // Don't provide the jump boost right away, though
            airVelocityZero = true;
        }
    }

    void Move()
    {
        // Giv Sam a direction and gravity
        myRigidbody.AddForce(moveDirection, ForceMode.Acceleration);
        // Gravity also applies on the ground, keeping the body pressed down, since the Rigidbody's
        // own gravity is off.
        myRigidbody.AddForce(Vector3.down * gravity, ForceMode.Acceleration);
    }

    void Jump()
    {
        // A jump needs three things in order: grounded or within 0.1 s of ground, at least 0.5 s
        // since the last accepted press, and control enabled.
        if ((!isGrounded && Time.time - lastGroundedTime > 0.1f))
            return;
        if (Time.time - lastJumpTime < 0.5f)
            return;
        if (!canControl)
            return;

        // The timestamp is set before the slope test, so a press refused on a steep slope still
        // starts the 0.5 s cooldown.
        lastJumpTime = Time.time;

        // Sam slides if the angle is too steep
        if (Vector3.Angle(Vector3.up, groundNormal) > maxSlopeAngle)
            return;
        
        // Only vertical velocity is replaced, so horizontal momentum carries into the jump.
        myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
    }

    /// <summary>
    /// Skips every Jump check: ground, cooldown, control and slope.
    /// </summary>
    public void ForceJump()
    {
        myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
    }

    void UpdateAnimator()
    {
        Vector3 parentVelocity = Vector3.zero;
        if (parentRigidbody != null)
            parentVelocity = parentRigidbody.velocity;

        // Measured relative to the rigidbody underfoot, as in ground movement.
        Vector3 movementDirection = transform.InverseTransformDirection(myRigidbody.velocity - parentVelocity);

        // Sam's animation is too exaggerated if the actual velocity is used.
        float forwardSpeed = movementDirection.z * 0.3f;
        myAnimator.SetFloat("Forward", forwardSpeed, 0.1f, Time.deltaTime);
        myAnimator.SetFloat("Turn", turnAmount * 0.15f, 0.2f, Time.deltaTime);
        myAnimator.SetBool("OnGround", isGrounded);
        myAnimator.SetBool("Crouch", isCrouched);

        if (!isGrounded)
        {
            // Set only while airborne, so the parameter keeps its last airborne value after
            // landing.
            myAnimator.SetFloat("Jump", myRigidbody.velocity.y);
        }
    }

    /// <summary>
    /// Uses the same damp times as UpdateAnimator, which writes Forward and Turn again on every
    /// physics step.
    /// </summary>
    public void UpdateAnimatorOverride(float forwardParam, float turnParam)
    {
        myAnimator.SetFloat("Forward", forwardParam, 0.1f, Time.deltaTime);
        myAnimator.SetFloat("Turn", turnParam, 0.2f, Time.deltaTime);
    }

    void OnAnimatorMove()
    {
        // Animations with Special.Lever_F have root motion applied
        Animator animator = GetComponent<Animator>();
        // Defining OnAnimatorMove stops Unity applying root motion by itself, so only layer 1's
        // Special.Lever_F state moves the character through animation.
        if (animator.GetCurrentAnimatorStateInfo(1).fullPathHash == Animator.StringToHash("Special.Lever_F"))
        {
            animator.ApplyBuiltinRootMotion();
        }
    }

    void CheckIsGrounded()
    {
        // forceAirborne wins over forceGrounded. Forced states reset groundNormal and
        // parentRigidbody and do not refresh lastGroundedTime.
        if (forceAirborne)
        {
            groundNormal = Vector3.up;
            parentRigidbody = null;
            isGrounded = false;
            return;
        }
        else if (forceGrounded)
        {
            groundNormal = Vector3.up;
            parentRigidbody = null;
            isGrounded = true;
            return;
        }

        RaycastHit hit;
        // The ray starts 0.05 above the pivot, so with the default 0.2 distance it reaches 0.15
        // below it. It tests every layer and ignores triggers.
        if (Physics.Raycast(transform.position + Vector3.up * 0.05f, Vector3.down
        , out hit, currentGroundCheckDistance, ~0, QueryTriggerInteraction.Ignore))
        {
            groundNormal = hit.normal;
            // hit.rigidbody is null for colliders without a Rigidbody, which leaves parent
            // velocity at zero.
            parentRigidbody = hit.rigidbody;
            lastGroundedTime = Time.time;
            isGrounded = true;
        }
        else
        {
            groundNormal = Vector3.up;
            parentRigidbody = null;
            isGrounded = false;
        }
    }

    // Detects if Sam is directly under a low hanging ceiling and changes the collider accordingly
    void CheckIsCrouched()
    {
        // +0.5f * Capsule Height * Transform Scale
        Ray heightRay = new Ray(transform.position + Vector3.up * myCapsuleHeight * transform.localScale.y * 0.5f, Vector3.up);
        Debug.DrawRay(transform.position + Vector3.up * myCapsuleHeight * transform.localScale.y * 0.5f, Vector3.up); 

        // A sphere of half the capsule radius is swept one unit up from half the uncrouched
        // height. Because the origin uses the stored height, the probe does not move when the
        // capsule shrinks.
        if (Physics.SphereCast(heightRay, myCapsule.radius / 2f, 1f, ~0, QueryTriggerInteraction.Ignore))
        {
            if (!isCrouched)
            {
                isCrouched = true;
                // Height and centre are scaled from the cached originals, so repeated crouches
                // never compound the 0.8 factor.
                myCapsule.height = myCapsuleHeight * 0.8f;
                myCapsule.center = myCapsuleCenter * 0.8f;
            }
        }
        else
        {
            if (isCrouched)
            {
                isCrouched = false;
                myCapsule.height = myCapsuleHeight;
                myCapsule.center = myCapsuleCenter;
            }
        }
    }

    // When deserialized in Love, this calculates a few things that were skipped due to order of execution
    public void LoveRedraw()
    {
        // Besides restoring the capsule, clears every forced state and resets control.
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
        forceGrounded = newForceGrounded;
    }

    public void ForceAirborne(bool newForceAirborne)
    {
        forceAirborne = newForceAirborne;
    }

    public void CanControl(bool newCanControl)
    {
        canControl = newCanControl;
        // Any override is cleared whether control is granted or removed.
        inputMoveOverride = Vector3.zero;
    }

    private IEnumerator DelayedCanControlIE(float delay, bool newCanControl)
    {
        // Waits in scaled time, then applies CanControl.
        yield return new WaitForSeconds(delay);
        CanControl(newCanControl);
    }

    public void MoveToPosition(Vector3 targetPosition, bool canControlAfter)
    {
        // Steers at half input strength.
        StartCoroutine(MoveToPositionIE(targetPosition, 0.5f, canControlAfter));
    }

    public IEnumerator MoveToPositionIE(Vector3 targetPosition, float speed = 1f, bool canControlAfter = false)
    {
        // Waits one physics step before steering.
        yield return new WaitForFixedUpdate();

        // Starts far away so the first comparison never reads as stuck.
        Vector3 lastPosition = 1000f * Vector3.up;
        // Runs only while control is off and the horizontal distance, ignoring height, exceeds
        // 0.1. Restoring control elsewhere ends the loop early.
        while (!canControl && Vector3.Distance(new Vector3(targetPosition.x, transform.position.y, targetPosition.z), transform.position) > 0.1f)
        {
            // The override passes through CalculateMoveDirection. Speed 0.5 gives magnitude 0.5,
            // which is not above the 0.5 run threshold, so the character walks.
            inputMoveOverride = speed * (targetPosition - transform.position).normalized;
            // Unity's Vector3 equality is approximate. No movement over a physics step counts as
            // stuck, which triggers a hop and reverses the steering for that step.
            if (lastPosition == transform.position)
            {
                myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, jumpSpeed, myRigidbody.velocity.z);
                inputMoveOverride = -inputMoveOverride;
            }

            lastPosition = transform.position;

            yield return new WaitForFixedUpdate();
        }
        // Cleared here as well because the loop can end by distance. CanControl(true) would also
        // clear it.
        inputMoveOverride = Vector3.zero;
        if (canControlAfter)
            CanControl(true);
    }
}
