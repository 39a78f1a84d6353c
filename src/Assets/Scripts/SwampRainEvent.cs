/*
 * Turns on the first rain layer the first time Samuel enters a box, then keeps all three rain
 * objects 40 units above him every frame.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;


public class SwampRainEvent : MonoBehaviour
{
    public GameObject rain1;
    public GameObject rain2;
    public GameObject rain3;

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    Bounds triggerBounds;

    bool isDoneTrigger;

    void Start()
    {
        // The box is built once from the start position and full size, so moving this object later
        // does not move the trigger.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        rain1.SetActive(false);
        rain2.SetActive(false);
        rain3.SetActive(false);
    }

    void Update()
    {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            rain1.SetActive(true);

        }
        // All three follow, active or not, so a layer switched on later already appears in place.
        if (isDoneTrigger)
        {
            rain1.transform.position = Samuel.samuelTran.position + 40 * Vector3.up;
            rain2.transform.position = Samuel.samuelTran.position + 40 * Vector3.up;
            rain3.transform.position = Samuel.samuelTran.position + 40 * Vector3.up;
        }
    }
}
