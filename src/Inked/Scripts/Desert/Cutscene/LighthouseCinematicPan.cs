/*
 * Plays a one-time camera pan once Samuel enters a box-shaped trigger. The coroutine takes away
 * control, drawing and checkpoint restarts, hides the boat renderers and points the camera at its
 * own transform so it stops following Samuel. It then moves the camera to cameraTarget, holds, and
 * moves it back. At the end it restores control, the camera's normal target and size, and the
 * boats.
 */
using UnityEngine;
using System.Collections;

public class LighthouseCinematicPan : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10f, 2f, 10f);
    public Transform cameraTarget;
    public float newCameraSize;
    public Renderer[] boatRenderers;

    private Bounds triggerBounds;
    
    private void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        InkedUI.SetCanRestartCheckpoint(false);
        // Targeting the camera's own transform stops it from following Samuel. Target and size are
        // set again every frame of all three phases.
        CameraFollow.cameraFollow.SetTarget(CameraFollow.cameraFollow.transform);
        CameraFollow.cameraFollow.SetCameraSize(newCameraSize);
        foreach (var boatRenderer in boatRenderers)
        {
            boatRenderer.enabled = false;
        }

        Vector3 startPosition = CameraFollow.cameraFollow.transform.position;
        float smoothParam = 0f;
        float i = 0f;
        // Six-second move out (i grows by deltaTime / 6), shaped by the curve.
        while (i < 1f)
        {
            smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);

            CameraFollow.cameraFollow.transform.position = Vector3.Lerp(startPosition, cameraTarget.position, smoothParam);
            CameraFollow.cameraFollow.SetTarget(CameraFollow.cameraFollow.transform);
            CameraFollow.cameraFollow.SetCameraSize(newCameraSize);

            yield return null;
            i += Time.deltaTime / 6f;
        }

        // Four-second hold at cameraTarget.
        i = 0f;
        while (i < 1f)
        {
            CameraFollow.cameraFollow.SetTarget(CameraFollow.cameraFollow.transform);
            CameraFollow.cameraFollow.SetCameraSize(newCameraSize);
            
            yield return null;
            i += Time.deltaTime / 4f;
        }

        // Four-second move back from cameraTarget to the starting position, with the same curve.
        i = 0f;
        while (i < 1f)
        {
            smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);

            CameraFollow.cameraFollow.transform.position = Vector3.Lerp(cameraTarget.position, startPosition, smoothParam);
            CameraFollow.cameraFollow.SetTarget(CameraFollow.cameraFollow.transform);
            CameraFollow.cameraFollow.SetCameraSize(newCameraSize);

            yield return null;
            i += Time.deltaTime / 4f;
        }
        
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        InkedUI.SetCanRestartCheckpoint(true);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
        foreach (var boatRenderer in boatRenderers)
        {
            boatRenderer.enabled = true;
        }
    }
}
