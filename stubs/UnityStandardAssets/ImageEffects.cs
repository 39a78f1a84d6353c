// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera
// components that keep the settings the game sets; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class CameraMotionBlur : MonoBehaviour
    {
    }

    public class DepthOfField : MonoBehaviour
    {
        public float focalLength = 10.0f;
        public float aperture = 0.5f;
    }

    public class Fisheye : MonoBehaviour
    {
        public float strengthX = 0.05f;
        public float strengthY = 0.05f;
    }

    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float chromaticAberration = 0.2f;
    }
}
