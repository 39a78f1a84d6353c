// Stand-in for Unity's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer,
// TrailRenderer, UnityEngine.Rendering.ShadowCastingMode): nothing is drawn; they keep their
// state (enabled, materials, shadow settings, line points), `material`/`materials` hand out the
// renderer's own instance copies as Unity does, and each frame after LateUpdate a renderer gets
// OnBecameVisible / OnBecameInvisible when it enters or leaves the main camera's view.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Renderers seen by the main camera at the last visibility update.
        private static readonly HashSet<Renderer> visibleRenderers = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);

        // A scene's renderer always has a material: a blank one unless one is assigned.
        private Material[] sharedMaterialSlots = { new Material() };

        static Renderer()
        {
            Engine.onReset += () => visibleRenderers.Clear();
        }

        public bool enabled { get; set; } = true;

        public bool receiveShadows { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        // The first material, made this renderer's own copy on first use (as Unity instantiates it);
        // setting it assigns the given material as it is.
        public Material material
        {
            get
            {
                if (sharedMaterialSlots.Length == 0)
                {
                    return null;
                }
                return OwnMaterial(0);
            }
            set
            {
                if (sharedMaterialSlots.Length == 0)
                {
                    sharedMaterialSlots = new Material[1];
                }
                sharedMaterialSlots[0] = value;
            }
        }

        // All materials, each made this renderer's own copy; setting assigns a copy of the array.
        public Material[] materials
        {
            get
            {
                Material[] result = new Material[sharedMaterialSlots.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = OwnMaterial(i);
                }
                return result;
            }
            set { sharedMaterialSlots = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        private Material OwnMaterial(int index)
        {
            Material current = sharedMaterialSlots[index];
            if (current == null || ReferenceEquals(current.owner, this))
            {
                return current;
            }
            Material copy = new Material(current);
            copy.name = current.name + " (Instance)";
            copy.owner = this;
            sharedMaterialSlots[index] = copy;
            return copy;
        }

        // The rule for what the camera sees: a renderer's bounds are an axis-aligned box centred on
        // its transform's position whose size is the transform's lossyScale (a unit box scaled).
        // It is visible when it is enabled, on an active object, on a layer in the main camera's
        // cullingMask, and that box is not wholly outside one plane of the main camera's view
        // (near, far, left, right, bottom, top). Each change sends OnBecameVisible or
        // OnBecameInvisible to the MonoBehaviours of the renderer's GameObject. A renderer whose
        // object is inactive is dropped from view without a message (inactive objects get none).
        internal Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            return new Bounds(transform.position, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
        }

        // Only an object with a script that takes the visibility messages needs to be watched.
        private static bool HearsVisibility(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour && (Engine.HasMethod(c.GetType(), "OnBecameVisible") || Engine.HasMethod(c.GetType(), "OnBecameInvisible")))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void UpdateVisibility()
        {
            visibleRenderers.RemoveWhere(r => r.isDestroyed);
            Camera camera = Camera.main;
            foreach (GameObject go in Engine.AllGameObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    Renderer r = c as Renderer;
                    if (r == null)
                    {
                        continue;
                    }
                    if (!go.activeInHierarchy || !HearsVisibility(go))
                    {
                        visibleRenderers.Remove(r);
                        continue;
                    }
                    bool seen = r.enabled && camera != null
                        && (camera.cullingMask & (1 << go.layer)) != 0
                        && camera.SeesBox(r.WorldBounds());
                    if (seen && visibleRenderers.Add(r))
                    {
                        go.SendMessage("OnBecameVisible");
                    }
                    else if (!seen && visibleRenderers.Remove(r))
                    {
                        go.SendMessage("OnBecameInvisible");
                    }
                }
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        // Unity's default line has two points.
        private Vector3[] points = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }

        // Test-facing: reads a point back.
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class TrailRenderer : Renderer
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On = 1,
        ShadowsOnly = 3
    }
}
