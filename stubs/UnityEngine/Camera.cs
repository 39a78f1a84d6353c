// Stand-in for Unity's cameras, lights, projectors and render/quality settings (Camera, Light,
// Projector, RenderSettings, QualitySettings): nothing is drawn; they keep what is set. Camera
// projections are plain perspective maths on the Screen (vertical fieldOfView, aspect
// Screen.width / Screen.height, the camera looking along its transform's forward).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // Unity's default clipping planes (not set by the game).
        internal const float nearClipPlane = 0.3f;
        internal const float farClipPlane = 1000f;

        public float fieldOfView { get; set; } = 60f;

        public int cullingMask { get; set; } = -1;

        public RenderTexture targetTexture { get; set; }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllGameObjects())
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera")
                    {
                        continue;
                    }
                    foreach (Component c in go.components)
                    {
                        if (c is Camera camera && camera.enabled && !camera.isDestroyed)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        private float TanHalfFov() { return (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        private static float Aspect() { return (float)Screen.width / Screen.height; }

        // A world point in the camera's own space (x right, y up, z forward).
        private Vector3 ToViewSpace(Vector3 position)
        {
            return Quaternion.Inverse(transform.rotation) * (position - transform.position);
        }

        // x and y from 0 to 1 across the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToViewSpace(position);
            float tan = TanHalfFov();
            return new Vector3(0.5f + 0.5f * v.x / (v.z * tan * Aspect()), 0.5f + 0.5f * v.y / (v.z * tan), v.z);
        }

        // x and y in pixels of the Screen, z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        // The ray from the near plane through a Screen pixel (z ignored).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = TanHalfFov();
            float x = 2f * position.x / Screen.width - 1f;
            float y = 2f * position.y / Screen.height - 1f;
            Vector3 local = new Vector3(x * tan * Aspect(), y * tan, 1f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * nearClipPlane), rotation * local);
        }

        // Whether a world box is in view: false only when all its corners lie outside one plane of
        // the view (near, far, left, right, bottom, top).
        internal bool SeesBox(Bounds bounds)
        {
            float tanY = TanHalfFov();
            float tanX = tanY * Aspect();
            Quaternion toView = Quaternion.Inverse(transform.rotation);
            Vector3 eye = transform.position, min = bounds.min, max = bounds.max;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                corners[i] = toView * (corner - eye);
            }
            bool allNear = true, allFar = true, allLeft = true, allRight = true, allBelow = true, allAbove = true;
            foreach (Vector3 v in corners)
            {
                allNear &= v.z < nearClipPlane;
                allFar &= v.z > farClipPlane;
                allLeft &= v.x < -v.z * tanX;
                allRight &= v.x > v.z * tanX;
                allBelow &= v.y < -v.z * tanY;
                allAbove &= v.y > v.z * tanY;
            }
            return !(allNear || allFar || allLeft || allRight || allBelow || allAbove);
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public int cullingMask { get; set; } = -1;
    }

    public sealed class Projector : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.1f;

        public float farClipPlane { get; set; } = 100f;

        public float fieldOfView { get; set; } = 60f;

        public float aspectRatio { get; set; } = 1f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 10f;

        public Material material { get; set; }

        public int ignoreLayers { get; set; }
    }

    public static class RenderSettings
    {
        static RenderSettings()
        {
            Engine.onReset += () => ambientIntensity = 1f;
        }

        public static float ambientIntensity { get; set; } = 1f;
    }

    public static class QualitySettings
    {
        private static int level;

        static QualitySettings()
        {
            Engine.onReset += () =>
            {
                level = 0;
                vSyncCount = 1;
            };
        }

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return level; }

        // Test-facing: the quality level the player picked (0 unless set).
        public static void SetQualityLevel(int index) { level = index; }
    }
}
