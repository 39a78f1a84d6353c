// Stand-in for UnityEngine.Input and KeyCode: the keys, mouse buttons and mouse position that a
// test or the start program sets (SetKey, SetMouseButton, mousePosition, mousePresent), read
// with Unity's frame semantics: a press is "down" during the one frame after it is made
// (a press between frames counts in the next Step).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> keyDownFrame = new Dictionary<KeyCode, int>();
        private static readonly bool[] mouseHeld = new bool[3];
        private static readonly int[] mouseDownFrame = { -1, -1, -1 };

        static Input()
        {
            Engine.onReset += Clear;
        }

        // Test-facing: the mouse, in screen pixels from the bottom left.
        public static Vector3 mousePosition { get; set; }

        // Test-facing: whether a mouse is connected.
        public static bool mousePresent { get; set; } = true;

        // Test-facing: presses (true) or releases (false) a key.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keysHeld.Add(key))
            {
                keyDownFrame[key] = Engine.frame + 1;
            }
            else if (!pressed)
            {
                keysHeld.Remove(key);
            }
        }

        // Test-facing: presses (true) or releases (false) a mouse button (0 left, 1 right, 2 middle).
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !mouseHeld[button])
            {
                mouseDownFrame[button] = Engine.frame + 1;
            }
            mouseHeld[button] = pressed;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keyDownFrame.TryGetValue(key, out int frame) && frame == Engine.frame;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < mouseDownFrame.Length && mouseDownFrame[button] == Engine.frame;
        }

        private static void Clear()
        {
            keysHeld.Clear();
            keyDownFrame.Clear();
            for (int i = 0; i < mouseHeld.Length; i++)
            {
                mouseHeld[i] = false;
                mouseDownFrame[i] = -1;
            }
            mousePosition = Vector3.zero;
            mousePresent = true;
        }
    }

    public enum KeyCode
    {
        Tab = 9,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        G = 103,
        H = 104
    }
}
