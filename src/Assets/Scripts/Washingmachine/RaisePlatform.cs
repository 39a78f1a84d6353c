/*
 * Once the light sphere check reports IsIn, latches and slides this object's local position to
 * finalPos over about 3.3 seconds, as factor grows 0.3 per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaisePlatform : MonoBehaviour
{
    public LightSphereCheck lightSPhereCheck;
    public Vector3 finalPos;

    bool isPlatformActivated;

    // Update is called once per frame
    void Update()
    {
        if (!isPlatformActivated && lightSPhereCheck.IsIn())
        {
            isPlatformActivated = true;
            StartCoroutine(ActivatePlatforms());
        }
    }

    IEnumerator ActivatePlatforms()
    {
        Vector3 startPos = transform.localPosition;

        float factor = 0;
        // Looping while factor is at most 1 lets the last step pass 1; Lerp clamps, so the
        // platform ends exactly on finalPos.
        while (factor <= 1)
        {
            factor += 0.3f * Time.deltaTime;
            transform.localPosition = Vector3.Lerp(startPos, finalPos, factor);
            yield return new WaitForFixedUpdate();
        }
    }
}
