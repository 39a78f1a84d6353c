/*
 * While the linked glowstone is not snapped on, this slides it each frame toward the nearest
 * half-unit grid point in X and Z at 0.5 units per second, keeping its height. For example, x =
 * 2.3 gives Round(2.8) - 0.5 = 2.5.
 */
using UnityEngine;

public class StaticMidairMushroom : MonoBehaviour
{
    public SnapOnGlowstone snapOnPlatform;

    void Update()
    {
        if (snapOnPlatform.IsSnappedOn() == false)
        {
            Vector3 finalPosition = snapOnPlatform.transform.position;
            finalPosition.x = Mathf.Round(snapOnPlatform.transform.position.x+0.5f)-0.5f;
            finalPosition.z = Mathf.Round(snapOnPlatform.transform.position.z+0.5f)-0.5f;
            snapOnPlatform.transform.position = Vector3.MoveTowards(snapOnPlatform.transform.position, finalPosition, 0.5f*Time.deltaTime);
        }
    }
}
