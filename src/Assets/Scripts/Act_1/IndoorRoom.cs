/*
 * Switches a house between its outside look and its inside look as Samuel enters or leaves any of
 * several trigger boxes. Start puts everything into the outside state. Update compares the box
 * test with the latched isInRoom flag and swaps states only on a change. Plain objects are
 * switched with SetActive. The Dissolve lists fade with InkedUtils instead, and their colliders
 * are turned on or off at once while the fade is still running.
 */
using UnityEngine;

public class IndoorRoom : MonoBehaviour
{
    [Tooltip("These objects are hidden inside the house. They are hidden when Samuel is outside the house and shown when he is in the house.")]
    public GameObject[] indoorVisibleObjects;
    [Tooltip("These objects are outside the house. They are shown when Samuel is outside the house and hidden when he is in the house.")]
    public GameObject[] indoorInvisibleObjects;
    [Tooltip("These objects are hidden inside the house. They are hidden when Samuel is outside the house and shown when he is in the house.")]
    public GameObject[] indoorVisibleObjectsDissolve;
    [Tooltip("These objects are outside the house. They are shown when Samuel is outside the house and hidden when he is in the house.")]
    public GameObject[] indoorInvisibleObjectsDissolve;
    [Tooltip("The area where Samuel has to be to show the inside of the house.")]
    public RoomSegment[] roomSegments;

    /// <summary>
    /// One box per RoomSegment, built at Start from this object's position at that moment.
    /// </summary>
    private Bounds[] roomBounds;
    /// <summary>
    /// Starts false to match the outside state set in Start, so if Samuel begins inside a box, the
    /// first Update performs the enter swap.
    /// </summary>
    private bool isInRoom;
    private float dissolveDuration;

    private void Start()
    {
        roomBounds = new Bounds[roomSegments.Length];
        for (int i = 0; i < roomSegments.Length; i++)
        {
            roomBounds[i] = new Bounds(transform.position + roomSegments[i].triggerPosition, roomSegments[i].triggerDimensions);
        }
        foreach (GameObject g in indoorVisibleObjects)
        {
            g.SetActive(false);
        }
        foreach (GameObject g in indoorInvisibleObjects)
        {
            g.SetActive(true);
        }
        foreach (GameObject g in indoorVisibleObjectsDissolve)
        {
            // A dissolve value of 1 goes with disabled colliders here, and 0 goes with enabled
            // ones, so 1 is the hidden end and 0 the shown end.
            InkedUtils.DissolveImmediate(g, 1);
            foreach (Collider c in g.GetComponentsInChildren<Collider>())
            {
                c.enabled = false;
            }
        }
        foreach (GameObject g in indoorInvisibleObjectsDissolve)
        {
            InkedUtils.DissolveImmediate(g, 0);
            foreach (Collider c in g.GetComponentsInChildren<Collider>())
            {
                c.enabled = true;
            }
        }
    }

    private void Update()
    {
        bool isSamuelInRoom = IsSamuelInRoom();

        // Entering: the inside objects are shown and fade in to 0, the outside objects are hidden
        // and fade out to 1, and the colliders follow at once.
        if (isSamuelInRoom && !isInRoom)
        {
            isInRoom = true;
            foreach (GameObject g in indoorVisibleObjects)
            {
                g.SetActive(true);
            }
            foreach (GameObject g in indoorInvisibleObjects)
            {
                g.SetActive(false);
            }
            foreach (GameObject g in indoorVisibleObjectsDissolve)
            {
                // Every swap starts new dissolve coroutines on this component, and earlier ones
                // may still be running.
                StartCoroutine(InkedUtils.Dissolve(g, 0f, dissolveDuration));
                foreach (Collider c in g.GetComponentsInChildren<Collider>())
                {
                    c.enabled = true;
                }
            }
            foreach (GameObject g in indoorInvisibleObjectsDissolve)
            {
                StartCoroutine(InkedUtils.Dissolve(g, 1, dissolveDuration));
                foreach (Collider c in g.GetComponentsInChildren<Collider>())
                {
                    c.enabled = false;
                }
            }
        }
        else if (!isSamuelInRoom && isInRoom)
        {
            isInRoom = false;
            foreach (GameObject g in indoorVisibleObjects)
            {
                g.SetActive(false);
            }
            foreach (GameObject g in indoorInvisibleObjects)
            {
                g.SetActive(true);
            }
            foreach (GameObject g in indoorVisibleObjectsDissolve)
            {
                StartCoroutine(InkedUtils.Dissolve(g, 1f, dissolveDuration));
                foreach (Collider c in g.GetComponentsInChildren<Collider>())
                {
                    c.enabled = false;
                }
            }
            foreach (GameObject g in indoorInvisibleObjectsDissolve)
            {
                StartCoroutine(InkedUtils.Dissolve(g, 0, dissolveDuration));
                foreach (Collider c in g.GetComponentsInChildren<Collider>())
                {
                    c.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The boxes form a union, so standing in any one of them counts as inside.
    /// </summary>
    private bool IsSamuelInRoom()
    {
        foreach (Bounds b in roomBounds)
        {
            if (b.Contains(Samuel.samuelTran.position))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Reports the state latched in Update, so it may lag the true position by up to one frame.
    /// </summary>
    public bool IsInRoom()
    {
        return isInRoom;
    }

    /// <summary>
    /// An offset from the object and a box size, edited in the inspector and turned into a Bounds
    /// at Start.
    /// </summary>
    [System.Serializable]
    public struct RoomSegment
    {
        [Tooltip("Where relative to the object Samuel has to be to show the inside of the house.")]
        public Vector3 triggerPosition;
        [Tooltip("The dimensions of the area where Samuel has to be to show the inside of the house.")]
        public Vector3 triggerDimensions;
    }
}
