// Stand-in for Rewired (input devices): player 0's actions and axes by name, set by a test or the
// start program through Player.Press / Release / SetAxis, with Unity's frame semantics (a change
// made between frames, or during one, is seen from the next Engine.Step on, and each change is
// seen for at least one frame, so a press and release between two frames is a one-frame tap).
// A keyboard is always there; joysticks only when ReInput.AddJoystick() adds one. The last active
// controller is the one whose input was seen last (the keyboard until a joystick is used).
// Joysticks keep their vibration levels and the player keeps the controller maps loaded for them.
// Everything is cleared on Engine.Reset().
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Joystick = 2
    }

    public class Controller
    {
        internal Controller(ControllerType type, int id)
        {
            this.type = type;
            this.id = id;
        }

        public int id { get; private set; }
        public ControllerType type { get; private set; }
    }

    public class Joystick : Controller
    {
        private readonly float[] motorLevels;

        internal Joystick(int id, int vibrationMotorCount) : base(ControllerType.Joystick, id)
        {
            motorLevels = new float[vibrationMotorCount];
        }

        public bool supportsVibration { get { return motorLevels.Length > 0; } }
        public int vibrationMotorCount { get { return motorLevels.Length; } }

        public void SetVibration(int motorIndex, float motorLevel)
        {
            if (motorIndex >= 0 && motorIndex < motorLevels.Length)
            {
                motorLevels[motorIndex] = Mathf.Clamp01(motorLevel);
            }
        }

        // The level a motor was last set to (test-facing, as in Rewired).
        public float GetVibration(int motorIndex)
        {
            return motorIndex >= 0 && motorIndex < motorLevels.Length ? motorLevels[motorIndex] : 0f;
        }
    }

    public class ControllerMap
    {
        internal ControllerMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId, bool enabled)
        {
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
            this.enabled = enabled;
        }

        internal ControllerType controllerType { get; private set; }
        internal int controllerId { get; private set; }
        internal int categoryId { get; private set; }
        internal int layoutId { get; private set; }

        public bool enabled { get; set; }
    }

    public static class ReInput
    {
        private static readonly PlayerHelper playerHelper = new PlayerHelper();
        internal static readonly Controller keyboard = new Controller(ControllerType.Keyboard, 0);
        internal static readonly List<Joystick> joysticks = new List<Joystick>();

        static ReInput()
        {
            Engine.onReset += () => joysticks.Clear();
        }

        public static PlayerHelper players { get { return playerHelper; } }

        // Connects a joystick (test-facing): it is assigned to player 0, which loads its default
        // map (category 0, layout 0, enabled), as the game's Rewired setup does on connection.
        public static Joystick AddJoystick(int vibrationMotorCount = 2)
        {
            Joystick joystick = new Joystick(joysticks.Count, vibrationMotorCount);
            joysticks.Add(joystick);
            Player.player0.controllers.maps.LoadMap(ControllerType.Joystick, joystick.id, 0, 0, true);
            return joystick;
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            // The game has one player, id 0.
            public Player GetPlayer(int playerId)
            {
                return playerId == 0 ? Player.player0 : null;
            }
        }
    }

    public class Player
    {
        internal static readonly Player player0 = new Player();

        // Each action's value over time: (first frame it is seen in, value), oldest first.
        private static readonly Dictionary<string, List<KeyValuePair<int, float>>> actions = new Dictionary<string, List<KeyValuePair<int, float>>>();
        // The controller of each input change, over time, the same way.
        private static readonly List<KeyValuePair<int, Controller>> activeControllers = new List<KeyValuePair<int, Controller>>();

        private readonly ControllerHelper controllerHelper = new ControllerHelper();

        static Player()
        {
            Engine.onReset += () =>
            {
                actions.Clear();
                activeControllers.Clear();
                player0.controllers.maps.Clear();
            };
        }

        private Player()
        {
        }

        public ControllerHelper controllers { get { return controllerHelper; } }

        // Test-facing: presses a button action of player 0 (from the keyboard, or the joystick given).
        public static void Press(string action, Joystick joystick = null)
        {
            SetAxis(action, 1f, joystick);
        }

        // Test-facing: releases a button action of player 0.
        public static void Release(string action, Joystick joystick = null)
        {
            SetAxis(action, 0f, joystick);
        }

        // Test-facing: sets an axis action of player 0 (-1..1). A positive value holds its button,
        // a negative one its negative button; it is seen from the next frame on.
        public static void SetAxis(string action, float value, Joystick joystick = null)
        {
            if (!actions.TryGetValue(action, out List<KeyValuePair<int, float>> timeline))
            {
                timeline = new List<KeyValuePair<int, float>>();
                actions[action] = timeline;
            }
            // Changes the game can no longer see (older than the previous frame) are dropped.
            while (timeline.Count > 1 && timeline[1].Key < Engine.frame)
            {
                timeline.RemoveAt(0);
            }
            int seenFrame = Engine.frame + 1;
            if (timeline.Count > 0 && timeline[timeline.Count - 1].Key >= seenFrame)
            {
                seenFrame = timeline[timeline.Count - 1].Key + 1;
            }
            timeline.Add(new KeyValuePair<int, float>(seenFrame, Mathf.Clamp(value, -1f, 1f)));
            while (activeControllers.Count > 1 && activeControllers[1].Key <= Engine.frame)
            {
                activeControllers.RemoveAt(0);
            }
            activeControllers.Add(new KeyValuePair<int, Controller>(seenFrame, (Controller)joystick ?? ReInput.keyboard));
        }

        public bool GetButton(string actionName)
        {
            return ValueAt(actionName, Engine.frame) > 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            return ValueAt(actionName, Engine.frame) > 0f && ValueAt(actionName, Engine.frame - 1) <= 0f;
        }

        public bool GetNegativeButtonDown(string actionName)
        {
            return ValueAt(actionName, Engine.frame) < 0f && ValueAt(actionName, Engine.frame - 1) >= 0f;
        }

        /// <summary>
        /// The set value comes back at once, with no sensitivity, gravity or dead zone, where
        /// Rewired's GetAxis applies the action's input behaviour, so a keyboard axis ramps there
        /// instead of jumping.
        /// </summary>
        public float GetAxis(string actionName)
        {
            return ValueAt(actionName, Engine.frame);
        }

        // No smoothing or dead zone here, so the raw value is the value.
        public float GetAxisRaw(string actionName)
        {
            return ValueAt(actionName, Engine.frame);
        }

        private static float ValueAt(string action, int frame)
        {
            float value = 0f;
            if (actions.TryGetValue(action, out List<KeyValuePair<int, float>> timeline))
            {
                foreach (KeyValuePair<int, float> change in timeline)
                {
                    if (change.Key > frame)
                    {
                        break;
                    }
                    value = change.Value;
                }
            }
            return value;
        }

        public sealed class ControllerHelper
        {
            private readonly MapHelper mapHelper = new MapHelper();

            internal ControllerHelper()
            {
            }

            public IList<Joystick> Joysticks { get { return ReInput.joysticks.AsReadOnly(); } }

            public MapHelper maps { get { return mapHelper; } }

            public Controller GetLastActiveController()
            {
                Controller last = ReInput.keyboard;
                foreach (KeyValuePair<int, Controller> change in activeControllers)
                {
                    if (change.Key > Engine.frame)
                    {
                        break;
                    }
                    last = change.Value;
                }
                return last;
            }

            public sealed class MapHelper
            {
                private readonly List<ControllerMap> loaded = new List<ControllerMap>();

                internal MapHelper()
                {
                }

                internal void Clear() { loaded.Clear(); }

                // The map loaded for this controller, category and layout, or null.
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
                {
                    return loaded.Find(m => m.controllerType == controllerType && m.controllerId == controllerId
                        && m.categoryId == categoryId && m.layoutId == layoutId);
                }

                // Loads a map for the controller, replacing one of the same category and layout.
                public void LoadMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId, bool startEnabled)
                {
                    ControllerMap existing = GetMap(controllerType, controllerId, categoryId, layoutId);
                    if (existing != null)
                    {
                        loaded.Remove(existing);
                    }
                    loaded.Add(new ControllerMap(controllerType, controllerId, categoryId, layoutId, startEnabled));
                }
            }
        }
    }
}
