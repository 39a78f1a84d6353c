/*
 * When the player enters the box, closes the eyes over 0.3 seconds and multiplies the camera
 * follow speed by ten for one second. It then restores the original speed and opens the eyes over
 * 0.6 seconds. After one more second it fires sicknessEvent, about 2.9 seconds after the trigger.
 */
using UnityEngine;
using System.Collections;

public class ShortcutToStaticTransition : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10.0f, 2.0f, 10.0f);
    
    public SicknessEvent sicknessEvent;
    
    private Bounds triggerBounds;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }
    
    private IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }
        
        EyeBlink.CloseEyes(0.3f);
        yield return new WaitForSeconds(0.3f);
        
        // Saved so the exact original speed can be written back after the fast second.
        float oldParam = CameraFollow.cameraFollow.followSpeedParam;
        // Fast forward the camera speed so the glitchy part is not as long
        CameraFollow.cameraFollow.followSpeedParam = 10.0f * oldParam;
        
        yield return new WaitForSeconds(1.0f);
        
        CameraFollow.cameraFollow.followSpeedParam = oldParam;
        
        EyeBlink.OpenEyes(0.6f);
        yield return new WaitForSeconds(0.6f);
        
        yield return new WaitForSeconds(1.0f);
        sicknessEvent.OnSwitch(null);
    }
}
