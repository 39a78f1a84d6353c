/*
 * Moves a cart along a chain of rail segments, either while the character is snapped on or when
 * another caller drives it through SimulateMove. The cart's position is held as a segment index
 * plus a progress value from 0 to 1. Each frame the cart is placed between that segment's start
 * and end offsets, measured from the rail's transform. Start derives the first progress value from
 * where the cart sits, and the per-segment speed is recomputed whenever the segment changes.
 * Hitting another cart sets a forced phase, which IsMoveValid uses to block pushing further that
 * way; an FMOD loop's Speed parameter follows whether the cart is moving.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SnapOnCart : SnapOnBase
{
    /// <summary>
    /// Positive and Negative record the last direction moved. The Force phases are set on hitting
    /// another cart and block movement in the direction that led into it until the player moves the
    /// other way.
    /// </summary>
    public enum MovePhase { Positive, Negative, ForcePositive, ForceNegative }

    public Rail rail;
    public int startRailSegmentIndex;
    public float cartSpeedParam = 0f;
    /// <summary>
    /// Candidate spots for the character while snapped on. SnapOn picks the nearest one, so the
    /// array needs at least one entry.
    /// </summary>
    public Transform[] snappedOnTargetTransforms;

    /// <summary>
    /// Swaps which sign of the input's world z component counts as forward along the rail.
    /// </summary>
    public bool invertMoveDirection = false;

    [FMODUnity.EventRefAttribute]
    public string soundClipMove = "event:/Inked/Act 2/Desert/Mine cart/Mine cart moving";
    [FMODUnity.EventRefAttribute]
    public string soundClipHit = "event:/Inked/Act 2/Desert/Mine cart/Mine cart hit";
    FMOD.Studio.EventInstance soundEvent;
    FMOD.Studio.ParameterInstance soundParam;

    private Vector3 camForward;
    private Vector3 camRight;
    /// <summary>
    /// Fraction along the current segment, nominally 0..1. It can step a little past either end for
    /// one frame, and Vector3.Lerp clamps that when placing the cart.
    /// </summary>
    private float finalPosProgress;
    private int currentRailSegmentIndex;
    /// <summary>
    /// Progress per second on the current segment, so the world speed stays cartSpeedParam whatever
    /// the segment length.
    /// </summary>
    private float cartSpeed;
    
    private MovePhase movePhase = MovePhase.Positive;

    private Transform snappedOnTargetTransform;

    /// <summary>
    /// Time of the last SimulateMove call, used to keep the move sound running briefly while the
    /// cart is driven from outside.
    /// </summary>
    private float lastSimulateMoveTime;

    public override void Start()
    {
        base.Start();

        // Camera forward flattened to the ground plane, so pushing the stick up maps to horizontal
        // movement away from the camera.
        camForward = Vector3.Scale(CameraFollow.mainCamera.transform.forward, new Vector3(1, 0, 1)).normalized;
        camRight = CameraFollow.mainCamera.transform.right;

        currentRailSegmentIndex = startRailSegmentIndex;
        Vector3 startRail = transform.position;
        startRail.y = 0f;
        Vector3 currentrailSegmentPosStart = rail.transform.position + rail.railSegments[currentRailSegmentIndex].start;
        currentrailSegmentPosStart.y = 0f;
        Vector3 currentrailSegmentPosEnd = rail.transform.position + rail.railSegments[currentRailSegmentIndex].end;
        currentrailSegmentPosEnd.y = 0f;

        // Progress is the flat x/z distance from the segment start divided by the segment length,
        // so the cart is assumed to lie on the segment. The distance is unsigned, and start and
        // end must differ in x or z. Example: a cart 3 units from the start of a 4-unit segment
        // gets 0.75.
        finalPosProgress = Vector3.Distance(startRail, currentrailSegmentPosStart) / Vector3.Distance(currentrailSegmentPosStart, currentrailSegmentPosEnd);

        cartSpeed = CalculateCartSpeed();

        soundEvent = FMODUnity.RuntimeManager.CreateInstance(soundClipMove);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.getParameter("Speed", out soundParam);
        soundEvent.start();
    }
    
    public override void Update ()
    {
        base.Update();

        if (isSnappedOn)
        {
            Vector2 moveDir = InkedInput.GetMoveDirection();
            float moveX = moveDir.x;
            float moveY = moveDir.y;
            Vector3 cartMoveDir = moveY * camForward + moveX * camRight;
            Vector3 target = snappedOnTargetTransform.position;
            target.y = Samuel.samuelTran.position.y;
            // Pulls the character toward the chosen target at 5 units per second, keeping the
            // character's own height.
            Samuel.samuelTran.position = Vector3.MoveTowards(Samuel.samuelTran.position, target, 5 * Time.deltaTime);
            Vector3 fwd = snappedOnTargetTransform.forward;
			Vector3 localDir = Samuel.samuelTran.InverseTransformDirection(fwd);
			float angle = Mathf.Atan2(localDir.x, localDir.z);
			// Atan2 gives the remaining heading error in radians. Scaling it by 360 per second
			// turns the character in proportion to that error, easing it toward the target's
			// forward.
			Samuel.samuelTran.Rotate(0f, angle * 360f * Time.deltaTime, 0f);

            // Maps how well the input lines up with the target forward: 1 when parallel, 0 when
            // perpendicular, -1 when opposite. This feeds the push animation.
            float inputSam = 1 - Vector3.Angle(cartMoveDir, fwd) / 90f;
            Samuel.samuelController.UpdateAnimatorOverride(inputSam, 0f);

            if (IsMoveValid(cartMoveDir, true))
            {
                soundParam.setValue(10);
                movePhase = MovePhase.Positive;

                // Advances within the segment. Once progress reaches 1, the next frame moves to
                // the linked next segment at progress 0; if next is -1 the cart stays at the end.
                // Example: cartSpeedParam 2 on a 4-unit segment gives 0.5 progress per second.
                if (finalPosProgress < 1f)
                {
                    finalPosProgress += cartSpeed * Time.deltaTime;
                }
                else
                {
                    if (rail.railSegments[currentRailSegmentIndex].next != -1)
                    {
                        currentRailSegmentIndex = rail.railSegments[currentRailSegmentIndex].next;
                        finalPosProgress = 0f;
                        cartSpeed = CalculateCartSpeed();
                    }
                    
                }
            }
            else if (IsMoveValid(cartMoveDir, false))
            {
                soundParam.setValue(10);
                movePhase = MovePhase.Negative;

                // Mirror of the forward case: at progress 0 it steps to the previous segment at
                // progress 1, or stops when previous is -1.
                if (finalPosProgress > 0f)
                {
                    finalPosProgress -= cartSpeed * Time.deltaTime;
                }
                else
                {
                    if (rail.railSegments[currentRailSegmentIndex].previous != -1)
                    {
                        currentRailSegmentIndex = rail.railSegments[currentRailSegmentIndex].previous;
                        finalPosProgress = 1f;
                        cartSpeed = CalculateCartSpeed();
                    }
                }
                
            }
            else
            {
                soundParam.setValue(0);
            }

            // Segment start and end are offsets from the rail's position, so moving the rail
            // object moves the whole track.
            transform.position = rail.transform.position + Vector3.Lerp(
                rail.railSegments[currentRailSegmentIndex].start,
                rail.railSegments[currentRailSegmentIndex].end,
                finalPosProgress);

            // Checked after the move, so a cart that carried itself out of range or height
            // releases the character.
            if (!CheckSnapOn())
            {
                CancelSnapOn();
            }
        }
        else
        {
            // Silences the loop only when no SimulateMove call happened within the last half
            // second.
            if (Time.time - lastSimulateMoveTime > 0.5f)
            {
                soundParam.setValue(0);
            }
        }
    }

    public override bool CheckSnapOn()
    {
        // Snapping needs the cart within half a unit above or below the character, as well as the
        // distance and enable checks.
        if (transform.position.y - Samuel.samuelTran.position.y < -0.5f)
            return false;
        if (transform.position.y - Samuel.samuelTran.position.y > 0.5f)
            return false;
        return Samuel.isAlive && canSnapOn && Vector3.Distance(Samuel.samuelTran.position, transform.position) < snapDistance;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!isSnappedOn)
            return;

        // Only hits against another cart play the hit sound and flip the phase, which then blocks
        // further pushing into that cart.
        if (collision.gameObject.GetComponent<SnapOnCart>() != null)
        {
            FMODUnity.RuntimeManager.PlayOneShot(soundClipHit, transform.position);
            if (movePhase == MovePhase.Positive)
            {
                movePhase = MovePhase.ForceNegative;
            }else if (movePhase == MovePhase.Negative)
            {
                movePhase = MovePhase.ForcePositive;
            }
        }
    }
    
    /// <summary>
    /// Input counts as forward or backward by the sign of the world z component of the
    /// camera-relative input, swapped by invertMoveDirection. A z component of zero is neither. A
    /// forced phase vetoes the matching direction before that test.
    /// </summary>
    public bool IsMoveValid(Vector3 move, bool greaterThen)
    {
        if (greaterThen && movePhase == MovePhase.ForceNegative)
        {
            return false;
        }

        if (!greaterThen && movePhase == MovePhase.ForcePositive)
        {
            return false;
        }

        if (greaterThen)
        {
            if (move.z > 0 && !invertMoveDirection)
                return true;
            else if (move.z < 0 && invertMoveDirection)
                return true;
        }
        else
        {
            if (move.z < 0 && !invertMoveDirection)
                return true;
            else if (move.z > 0 && invertMoveDirection)
                return true;
        }
        return false;
    }

    public override void SnapOn ()
    {
        base.SnapOn();

        // Starts from the first entry and switches only to a strictly closer one, so ties go to
        // the earlier entry.
        snappedOnTargetTransform = snappedOnTargetTransforms[0];
        foreach (var targetTransform in snappedOnTargetTransforms)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, targetTransform.position) < Vector3.Distance(Samuel.samuelTran.position, snappedOnTargetTransform.position))
                snappedOnTargetTransform = targetTransform;
        }
    }

    public override void CancelSnapOn ()
    {
        base.CancelSnapOn();

        soundParam.setValue(0);
    }

    public float GetProgress()
    {
        return finalPosProgress;
    }

    float DistanceToLine(Ray ray, Vector3 point)
    {
        return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
    }

    float CalculateCartSpeed()
    {
        Vector3 railSegPosStart = rail.transform.position + rail.railSegments[currentRailSegmentIndex].start;
        railSegPosStart.y = 0f;
        Vector3 railSegPosEnd = rail.transform.position + rail.railSegments[currentRailSegmentIndex].end;
        railSegPosEnd.y = 0f;

        // Divides the configured world speed by the flat segment length. Example: 3 divided by a
        // 6-unit segment gives 0.5 progress per second.
        return cartSpeedParam / Vector3.Distance(railSegPosStart, railSegPosEnd);
    }

    /// <summary>
    /// Applies the same rail movement as the snapped Update path, but for input supplied by the
    /// caller. It does not move the character or check snap range.
    /// </summary>
    public void SimulateMove(Vector2 moveDir)
    {
        float moveX = moveDir.x;
        float moveY = moveDir.y;
        Vector3 cartMoveDir = moveY * camForward + moveX * camRight;

        if (IsMoveValid(cartMoveDir, true))
        {
            soundParam.setValue(10);
            movePhase = MovePhase.Positive;

            if (finalPosProgress < 1f)
            {
                finalPosProgress += cartSpeed * Time.deltaTime;
            }
            else
            {
                if (rail.railSegments[currentRailSegmentIndex].next != -1)
                {
                    currentRailSegmentIndex = rail.railSegments[currentRailSegmentIndex].next;
                    finalPosProgress = 0f;
                    cartSpeed = CalculateCartSpeed();
                }

            }
        }
        else if (IsMoveValid(cartMoveDir, false))
        {
            soundParam.setValue(10);
            movePhase = MovePhase.Negative;

            if (finalPosProgress > 0f)
            {
                finalPosProgress -= cartSpeed * Time.deltaTime;
            }
            else
            {
                if (rail.railSegments[currentRailSegmentIndex].previous != -1)
                {
                    currentRailSegmentIndex = rail.railSegments[currentRailSegmentIndex].previous;
                    finalPosProgress = 1f;
                    cartSpeed = CalculateCartSpeed();
                }
            }

        }
        else
        {
            soundParam.setValue(0);
        }

        transform.position = rail.transform.position + Vector3.Lerp(
            rail.railSegments[currentRailSegmentIndex].start,
            rail.railSegments[currentRailSegmentIndex].end,
            finalPosProgress);

        // Recorded so the non-snapped Update keeps the sound playing during external driving.
        lastSimulateMoveTime = Time.time;
    }

    public void RecalculateSpeed()
    {
        // Call after changing cartSpeedParam or the rail so the current segment's rate matches.
        cartSpeed = CalculateCartSpeed();
    }

    public void RecalculateProgress()
    {
        // Resets to the start segment and rederives progress from the current position, as Start
        // does. The result only makes sense if the cart actually sits on that segment.
        currentRailSegmentIndex = startRailSegmentIndex;
        Vector3 startRail = transform.position;
        startRail.y = 0f;
        Vector3 currentrailSegmentPosStart = rail.transform.position + rail.railSegments[currentRailSegmentIndex].start;
        currentrailSegmentPosStart.y = 0f;
        Vector3 currentrailSegmentPosEnd = rail.transform.position + rail.railSegments[currentRailSegmentIndex].end;
        currentrailSegmentPosEnd.y = 0f;

        finalPosProgress = Vector3.Distance(startRail, currentrailSegmentPosStart) / Vector3.Distance(currentrailSegmentPosStart, currentrailSegmentPosEnd);
    }

    public int CurrentRailSegmentIndex()
    {
        return currentRailSegmentIndex;
    }

    public override void OnDestroy()
    {
        // The loop event is stopped at once and released before base cleanup runs.
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundEvent.release();
        }

        base.OnDestroy();
    }
}
