/*
 * While the player stands inside a trigger box, the camera and slope limit switch to a downhill
 * mode, the player is carried forward, loose rigidbodies in a force area are pushed forward, and
 * buses spawn as the player nears each spawn point. FixedUpdate toggles isIn on entry and exit and
 * marks the puzzle done on exit. Update carries the player and spawns buses, and
 * ResetPuzzle(false) clears the spawns so they can happen again.
 */
using UnityEngine;
using Rewired;

public class DownhillPuzzle : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public Vector3 forceAreaPosition;
    public Vector3 forceAreaDimensions;

    public Transform busSpawnTransform;

    private Bounds triggerBounds;

    private bool isIn;
    private bool[] isBusSpawned;
    private bool isDone;

    private GameObject[] buses;

    private float startMaxSlopeAngle;
    private float lastSwitchTime;

    void Start()
    {
        // There is one flag and one bus slot per spawn child, matched by child index. The child
        // count is assumed fixed after Start.
        isBusSpawned = new bool[busSpawnTransform.childCount];
        buses = new GameObject[busSpawnTransform.childCount];
        
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        startMaxSlopeAngle = Samuel.samuelController.maxSlopeAngle;
    }

    void FixedUpdate()
    {
        //check if sam is in
        if(!isIn && triggerBounds.Contains(Samuel.samuelTran.position) && Time.time - lastSwitchTime > 2.0f)
        {
            // Requiring 2 s since lastSwitchTime debounces both entry and exit, so lingering at
            // the edge cannot flip modes every physics step.
            lastSwitchTime = Time.time;
            isIn = true;

            CameraFollow.RotateToDownhill();
            CameraFollow.cameraFollow.followSpeedParam = 3;
            CameraFollow.SetTargetOffset(new Vector3(0.0f, 0.0f, 5.0f));
            Samuel.samuelController.maxSlopeAngle = -1;

            if(Samuel.isAlive)
                CreatorArms.PaperTiltCW();
        }
        else if(isIn && !triggerBounds.Contains(Samuel.samuelTran.position) && Time.time - lastSwitchTime > 2.0f)
        {
            lastSwitchTime = Time.time;
            isIn = false;

            CameraFollow.RotateToNormal();
            CameraFollow.cameraFollow.followSpeedParam = 1;
            CameraFollow.SetTargetOffset(Vector3.zero);
            isDone = true;
            Samuel.samuelController.maxSlopeAngle = startMaxSlopeAngle;

            if(Samuel.isAlive)
                CreatorArms.PaperTiltCCW();
        }

        //check over force area
        if (isIn)
        {
            // OverlapBox takes half extents. Every rigidbody here except the player's and the
            // buses gets 20 units/s² along world z, whatever its mass.
            var hitColliders = Physics.OverlapBox(transform.position + forceAreaPosition, forceAreaDimensions * 0.5f);
            foreach (var hitCollider in hitColliders)
            {
                if (hitCollider.attachedRigidbody != null && hitCollider.attachedRigidbody != Samuel.samuelRigid
                    && hitCollider.attachedRigidbody.GetComponent<Bus>() == null)
                {
                    hitCollider.attachedRigidbody.AddForce(20 * Vector3.forward, ForceMode.Acceleration);
                }
            }
        }
    }

    void Update()
    {
        if(isIn)
        {
            // Moves the transform directly by 5 units/s along world z plus up to 2 units/s
            // sideways from input. For example, full right input at 60 fps adds about 0.083 in z
            // and 0.033 in x per frame.
            Samuel.samuelTran.position += 5 * Vector3.forward * Time.deltaTime + 2 * CalculateMoveDirection() * Time.deltaTime;

            for(int i = 0; i < busSpawnTransform.childCount; i++)
            {
                // Each spawn point fires once, when the player comes within 35 units. The bus is
                // parented to it, zeroed onto it and given a point 30 units along its forward.
                if(!isBusSpawned[i] && Vector3.Distance(Samuel.samuelTran.position, busSpawnTransform.GetChild(i).position) < 35)
                {
                    isBusSpawned[i] = true;
                    buses[i] = (GameObject) Instantiate(InkedPrefabs.inkedPrefabs.busPrefab, busSpawnTransform.GetChild(i));
                    buses[i].transform.localPosition = Vector3.zero;
                    buses[i].transform.localRotation = Quaternion.identity;
                    buses[i].GetComponent<Bus>().StartBus(busSpawnTransform.GetChild(i).transform.position + 30 * busSpawnTransform.GetChild(i).transform.forward, true);
                }
            }
        }
    }

    public bool IsDone()
    {
        return isDone;
    }

    public void ResetPuzzle(bool newIsDone)
    {
        // Passing true changes nothing. isIn and the camera mode are left untouched either way.
        if(!newIsDone)
        {
            isDone = false;
            for(int i = 0; i < isBusSpawned.Length; i++)
            {
                isBusSpawned[i] = false;

                if(buses[i] != null)
                {
                    Destroy(buses[i]);
                    buses[i] = null;
                }
            }
        }
    }

    Vector3 CalculateMoveDirection()
    {
        var dir = InkedInput.GetMoveDirection();
        float horizontal = dir.x; 
        float vertical = dir.y;

        Transform cameraTransform = CameraFollow.mainCamera.transform;
        Vector3 cameraForward = Vector3.Scale(cameraTransform.forward, new Vector3(1, 0, 1)).normalized;
        Vector3 movement = vertical * cameraForward + horizontal * cameraTransform.right;
        // Zeroing y and z after normalizing keeps only the sideways share, at most 1, and zero
        // input stays zero. With the camera facing +z, pure forward input gives (0,0,1) and then
        // zero.
        movement.Normalize();
        movement.y = 0;
        movement.z = 0;

        return movement;
    }
}
