/*
 * Once Samuel enters a box offset from this object, hides the Default layer from the main camera
 * and switches to the paperworld camera over 3 seconds. It then leaves the 2D section and stops
 * the corkboard camera follow. Two seconds later it starts loading the level in the background.
 */
using UnityEngine;
using System.Collections;

public class TwoDEnd : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public LoadLevelInBackground loadLevelInBackground;

    bool isDoneTrigger;

    Bounds triggerBounds;

    // Use this for initialization
    void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            StartCoroutine(StartEnd());
        }
    }
    IEnumerator StartEnd()
    {
        InkedUI.SetCanRestartCheckpoint(false);
        CameraFollow.mainCamera.enabled = true;
        // Clears only the Default layer's bit in the culling mask and leaves every other layer as
        // it was.
        CameraFollow.mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Default"));
        yield return InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Paperworld, 3.0f);
        Samuel.samuelController.Is2dSection(false);
        CorkboardCameraFollow.SetIsFollowing(false);
        CameraFollow.mainCamera.enabled = true;
        yield return new WaitForSeconds(2.0f);
        loadLevelInBackground.ActivateTrigger();
    }
}
