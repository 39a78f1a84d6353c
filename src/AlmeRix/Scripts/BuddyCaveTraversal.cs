using UnityEngine;

/// <summary>
/// Runs one scripted buddy route the first time the player enters the trigger box. buddyCheckpoints
/// needs at least nine children, and their order is the route order.
/// </summary>
public class BuddyCaveTraversal : MonoBehaviour
{
    // Linking checkpoints to transform
    public Transform buddyCheckpoints;

    // Trigger positions
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    // Stop point positions
    public Vector3 stop1Position;
    public Vector3 stop1Dimensions;
    public Vector3 stop2Position;
    public Vector3 stop2Dimensions;

    // Bounds
    Bounds triggerBounds;
    Bounds stop1Bounds;
    Bounds stop2Bounds;

    // Is done trigger?
    bool isDoneTrigger = false;

    void Start()
    {
        // Trigger bounding box
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        // Stop point bounding boxes
        stop1Bounds = new Bounds(transform.position + stop1Position, stop1Dimensions);
        // The boxes are fixed here from this object's position. Bounds takes the full size, so a
        // dimension of (4,2,4) spans 2 units either side of the centre in x and z.
        stop2Bounds = new Bounds(transform.position + stop2Position, stop2Dimensions);

        // At the start, disable all the renderers for the buddy checkpoints
        var renderers = buddyCheckpoints.GetComponentsInChildren<MeshRenderer>();
        foreach (var r in renderers)
        {
            // Only MeshRenderers are hidden, so the checkpoints stay in the scene as invisible
            // markers.
            r.enabled = false;
        }
    }

    void Update()
    {
        // If we pass the trigger, start the buddy movements
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            // Set before starting the coroutine, so a player standing inside the box does not
            // start a new run every frame.
            isDoneTrigger = true;
            StartCoroutine(BuddyRun());
        }
    }

    // Coroutine that manages all the buddy movement
    System.Collections.IEnumerator BuddyRun()
    {
        // Wait until B√∫ddy stops doing whatever it is doing
        while (Buddy.isBusy)
        {
            yield return null;
        }

        // Make B√∫ddy busy to prevent it from doing something else
        Buddy.isBusy = true;

        // Let's make sure B√∫ddy is located at the first position
        if (Vector3.Distance(Buddy.buddyTran.position, buddyCheckpoints.GetChild(0).position) > 1.0f) // It's a bit far behind, let's teleport it
        {
            // Teleports only when more than 1 unit from child 0. Closer than that, the first move
            // starts from wherever the buddy stands.
            Buddy.Teleport(buddyCheckpoints.GetChild(0).position);
        }

        // Go to the second buddy checkpoint
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 4.0f));

        // Wait until player reaches the stop1 position
        while (!stop1Bounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        
        // Move up the rock gate
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 6.0f));

        // Jump
        Buddy.buddyController.ForceJump();
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(3).position, 4.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(4).position, 4.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(5).position, 4.0f));

        // Wait until player reaches the stop2 position
        while (!stop2Bounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(6).position, 2.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(7).position, 4.0f));
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(8).position, 2.0f));

        // Release control back to the buddy script so it can keep doing its thing
        Buddy.isBusy = false;
    }
}
