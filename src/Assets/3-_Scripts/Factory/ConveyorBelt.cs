/*
 * Carries every body touching it along a fixed world direction. When Samuel steps on or off, it
 * slides the belt itself toward a raised position or back. Collision callbacks keep the list of
 * touching transforms, and FixedUpdate moves them and scrolls the texture. Update advances a
 * splitter timer that switches carrying on and off, and other scripts can stop the belt through
 * isWorking.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class ConveyorBelt : MonoBehaviour
{
    public Vector3 beltDirection = Vector3.forward;
    public bool isWorking;
    public bool isElevator;
    public Vector3 elevatorOffsetPosition;
    public bool isSplitter;
    public float splitterStartDelay;
    public float splitterOnDuration;
    public float splitterOffDuration;
    public Renderer myRenderer;

    public Vector2 textureAnimationOffset = Vector2.right;

    private bool isElevatorUp;
    private bool isElevatorMoving;
    private Vector3 startElevatorPosition;

    private float splitterTime;
    private bool isSplitterWorking;

    /// <summary>
    /// Transforms currently touching the belt. Entries for destroyed objects compare equal to null
    /// and are skipped when moving.
    /// </summary>
    private List<Transform> tranformList = new List<Transform>();

    private void Start()
    {
        startElevatorPosition = transform.position;
        splitterTime = Time.time + splitterStartDelay;
    }

    private void Update()
    {
        UpdateSplitterWorking();
    }

    private void FixedUpdate()
    {
        if (!isWorking)
        {
            return;
        }

        if (!isElevatorMoving)
        {
            // A splitter belt carries only during its on phase.
            if (!isSplitter || (isSplitter && isSplitterWorking))
            {
                if (myRenderer != null)
                {
                    myRenderer.material.mainTextureOffset += textureAnimationOffset * Time.deltaTime;
                }

                foreach (Transform t in tranformList)
                {
                    if (t != null)
                    {
                        // beltDirection is in world units per second.
                        t.Translate(beltDirection * Time.deltaTime, Space.World);
                    }
                }
            }
        }

        // Elevator travel runs at one unit per second, and belt carrying pauses until it arrives.
        // Because of the early return above, it also halts whenever isWorking is false.
        if (isElevatorMoving)
        {
            if (isElevatorUp)
            {
                transform.position = Vector3.MoveTowards(transform.position, startElevatorPosition + elevatorOffsetPosition, Time.deltaTime);
                // Movement counts as finished within 0.01 units of the target.
                if (Vector3.Distance(transform.position, startElevatorPosition + elevatorOffsetPosition) < 0.01f)
                {
                    isElevatorMoving = false;
                }
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, startElevatorPosition, Time.deltaTime);
                if (Vector3.Distance(transform.position, startElevatorPosition) < 0.01f)
                {
                    isElevatorMoving = false;
                }
            }
        }
    }

    public void UpdateSplitterWorking()
    {
        if (!isSplitter)
        {
            return;
        }

        // splitterTime holds the next switch time. Adding durations to it, rather than to
        // Time.time, keeps the schedule from drifting with frame length. With delay 2, on 3 and
        // off 1, the belt is off until t=2, on until 5, off until 6 and on until 9.
        if (Time.time > splitterTime)
        {
            if (isSplitterWorking)
            {
                splitterTime += splitterOffDuration;
            }
            else
            {
                splitterTime += splitterOnDuration;
            }

            isSplitterWorking = !isSplitterWorking;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Every contact is added, Samuel included, so he is carried too.
        tranformList.Add(collision.gameObject.transform);

        if (collision.gameObject.Equals(Samuel.samuel))
        {
            isElevatorMoving = true;
            isElevatorUp = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (tranformList.Contains(collision.gameObject.transform))
        {
            tranformList.Remove(collision.gameObject.transform);
        }

        if (collision.gameObject.Equals(Samuel.samuel))
        {
            isElevatorMoving = true;
            isElevatorUp = false;
        }
    }
}
