using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    // Update is called once per frame
    private void Update()
    {
        // Re-aimed every frame so the forward axis keeps pointing at the main camera.
        transform.LookAt(CameraFollow.mainCamera.transform);
    }
}
