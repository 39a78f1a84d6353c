/*
 * Hides the house floors above the one Samuel stands on while he is inside its ground footprint,
 * and shows every floor otherwise. Start builds the footprint once, and Update checks Samuel's
 * position against it each frame.
 */
using UnityEngine;

public class HouseOld : MonoBehaviour
{
    public int groundFloorY;
    public int floorHeight;
    public Vector2 houseDimensions;
    public GameObject[] floors;

    private Rect houseRect;

    private void Start()
    {
        // The footprint is centred on the transform's X/Z. For example, position (10, 0, 20) and
        // dimensions (4, 6) give x 8–12 and z 17–23 (the Rect's y is world z).
        houseRect = new Rect(new Vector2 (transform.position.x, transform.position.z) - houseDimensions/2, houseDimensions);
    }

    private void Update()
    {
        if (Samuel.samuelTran.position.x > houseRect.xMin && Samuel.samuelTran.position.x < houseRect.xMax && Samuel.samuelTran.position.z > houseRect.yMin && Samuel.samuelTran.position.z < houseRect.yMax)
        {
            // The cast truncates, so y 7, ground 0 and height 3 give floor 2.
            int currentFloor = (int)(Samuel.samuelTran.position.y - groundFloorY) / floorHeight;

            for (int i = 0; i < floors.Length; i++)
            {
                if (i > currentFloor)
                    floors[i].SetActive(false);
                else
                    floors[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < floors.Length; i++)
            {
                floors[i].SetActive(true);
            }
        }
    }
}
