/*
 * Swings this object's rotation around its rotation at Start as Samuel moves. |x + z| modulo 100
 * sets the position in a four-quarter cycle.
 */
using UnityEngine;

public class RealWorldLightFollow : MonoBehaviour {

    Vector3 startRot;
    Vector3 maxRot = new Vector3(10, 50, 0);
    float cycleDistance = 100;

    // Use this for initialization
    void Start ()
    {
        startRot = transform.rotation.eulerAngles;
	}

    // Update is called once per frame
    void Update ()
    {
        // Each 25-unit quarter goes linearly: from startRot − maxRot to startRot, then to startRot
        // + maxRot, back to startRot, and back to startRot − maxRot.
        float toCycle = Mathf.Abs(Samuel.samuelTran.position.x + Samuel.samuelTran.position.z) % (cycleDistance);
        if (toCycle >= 0 && toCycle < (0.25f * cycleDistance))
        {
            // Example: a toCycle of 12.5 gives startRot − 0.5 × (10, 50, 0) = startRot − (5, 25,
            // 0).
            transform.rotation = Quaternion.Euler(startRot - (maxRot * (1 - (toCycle / (0.25f * cycleDistance)))));
        }
        else if (toCycle >= (0.25f * cycleDistance) && toCycle < (0.5f * cycleDistance))
        {
            transform.rotation = Quaternion.Euler(startRot + (maxRot * ((toCycle - (0.25f * cycleDistance)) / (0.25f * cycleDistance))));
        }
        else if (toCycle >= (0.5f * cycleDistance) && toCycle < (0.75f * cycleDistance))
        {
            transform.rotation = Quaternion.Euler(startRot + (maxRot * (1 - ((toCycle - (0.5f * cycleDistance)) / (0.25f * cycleDistance)))));
        }
        else if (toCycle >= (0.75f * cycleDistance) && toCycle < cycleDistance)
        {
            transform.rotation = Quaternion.Euler(startRot - (maxRot * ((toCycle - (0.75f * cycleDistance)) / (0.25f * cycleDistance))));
        }
    }
}
