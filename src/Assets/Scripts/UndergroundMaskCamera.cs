/*
 * Renders this camera into a screen-sized RenderTexture shown by undergroundOverlay, also in edit
 * mode. Each LateUpdate copies the main camera's position and rotation to this camera and its
 * field of view to this camera and its first child camera. The texture is recreated whenever the
 * screen size changes, and SetSamuelVisible enables or disables the child camera.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UndergroundMaskCamera : MonoBehaviour
{
    public RawImage undergroundOverlay;

    private Transform camTransform;
    private Camera myCamera;

    private Camera samCamera;
    private Camera camCamera;

    public RenderTexture renderTexture;

    void Start()
    {
        // If CameraFollow.mainCamera is missing at Start, both references stay null and the pose
        // and field of view are never copied.
        if (CameraFollow.mainCamera != null)
        {
            camTransform = CameraFollow.mainCamera.transform;
            camCamera = CameraFollow.mainCamera;
        }

        myCamera = GetComponent<Camera>();
        samCamera = transform.GetChild(0).GetComponent<Camera>();


        // 24 is the depth buffer bit count; ARGB32 keeps an alpha channel for the overlay.
        renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        myCamera.targetTexture = renderTexture;
        undergroundOverlay.texture = renderTexture;
    }

    void LateUpdate()
    {
        if (renderTexture.width != Screen.width || renderTexture.height != Screen.height)
        {
            renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
            myCamera.targetTexture = renderTexture;
            undergroundOverlay.texture = renderTexture;
        }

        if (camTransform != null)
        {
            transform.position = camTransform.position;
            transform.rotation = camTransform.rotation;
        }

        if (camCamera != null)
        {
            myCamera.fieldOfView = camCamera.fieldOfView;
            samCamera.fieldOfView = camCamera.fieldOfView;
        }
    }

    public static void SetSamuelVisible(bool isVisible)
    {
        // Does nothing when no instance exists in the scene.
        if (FindObjectOfType<UndergroundMaskCamera>() != null)
        {
            FindObjectOfType<UndergroundMaskCamera>().samCamera.enabled = isVisible;

        }
    }
}
