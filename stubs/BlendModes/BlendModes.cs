// Stand-in for the BlendModes package (photoshop-style blend modes for UI and sprites): the
// effect component keeps the blend mode set on it; nothing is rendered.
using UnityEngine;

namespace BlendModes
{
    public enum BlendMode
    {
        Normal
    }

    public class BlendModeEffect : MonoBehaviour
    {
        public BlendMode BlendMode { get; set; }
    }
}
