/*
 * Turns player 0 of the Rewired input system into static queries: movement snapped to eight
 * directions, button presses, selection on the six-slot object wheel, and whether keyboard or
 * gamepad was used last. Awake stores the instance and the Rewired player, so every static query
 * needs this component to have woken first. Each frame Update clears the interaction flag and
 * drives controller vibration from requests that VibrateJoystick stores per caller.
 * UpdateJoystickLayout switches gamepad maps between the classic and modern layouts from the saved
 * settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class InkedInput : MonoBehaviour {
	
	private static InkedInput inkedInput;
	private static Rewired.Player rewiredPlayer;

    /// <summary>
    /// When true, WheelActive always reports the wheel open and hoverIndex reports no selection.
    /// </summary>
    public static bool overrideWheel;

    /// <summary>
    /// Cleared at the start of each Update of this component; while it is true, InteractButtonDown
    /// returns false, so a press is acted on only once per frame.
    /// </summary>
    public static bool interactedThisFrame;

    void Awake()
    {
		inkedInput = this;
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        interactedThisFrame = false;

        float vibrationStrenght = 0f;

        // Several callers can request vibration at once; the strongest request wins.
        foreach (KeyValuePair<MonoBehaviour, float> pair in vibrationDict)
        {
            if (pair.Value > vibrationStrenght)
            {
                vibrationStrenght = pair.Value;
            }
        }

        // Vibration is forced off in the first 3 seconds after a level loads, on keyboard input,
        // when the setting is off, while paused, or while the wheel is open.
        if (Time.timeSinceLevelLoad < 3 || IsKeyboard() || !RememberGameSettings.gameSettings.useVibration || 
            InkedUIMenu.IsPaused() || WheelActive())
        {
            vibrationStrenght = 0f;
        }

        foreach (Joystick joystick in rewiredPlayer.controllers.Joysticks)
        {
            if (!joystick.supportsVibration) continue;
            // The same strength goes to the first two motors; joysticks without vibration support
            // are skipped.
            if (joystick.vibrationMotorCount > 0) joystick.SetVibration(0, vibrationStrenght);
            if (joystick.vibrationMotorCount > 1) joystick.SetVibration(1, vibrationStrenght);
        }
    }

    public static bool WheelActive()
    {
        if (overrideWheel)
		{
			return true;
		}
        
        if (rewiredPlayer.GetButton("WheelOn"))
		{
			return true;
		}
        // Deflecting the stick past 0.5 on either wheel axis opens the wheel, but not while
        // ObjectsScript is adding an object.
        if (!ObjectsScript.objectsScript.IsAdding())
        {
            if (Mathf.Abs(GetWheelHorizotal()) > 0.5f ||
                Mathf.Abs(GetWheelVertical()) > 0.5f)
            {
                return true;
            }
        }
        return false;
    }

    public static float RotateDirection()
    {
        // If both are pressed in the same frame, left is checked first and -1 is returned.
        if (rewiredPlayer.GetButtonDown("RotateLeft")) return -1f;
        if (rewiredPlayer.GetButtonDown("RotateRight")) return 1f;
        return 0;
    }

    public static float CycleDirection()
    {
        // Cycling right gives -1 and left gives +1, the opposite sign convention to
        // RotateDirection.
        if (rewiredPlayer.GetButtonDown("JoystickObjectCycleRight")) return -1f;
        if (rewiredPlayer.GetButtonDown("JoystickObjectCycleLeft")) return 1f;
        return 0;
    }

    public static float GetWheelHorizotal()
    {
        return rewiredPlayer.GetAxis("Wheel Horizontal");
    }

    public static float GetWheelVertical()
    {
        return rewiredPlayer.GetAxis("Wheel Vertical");
    }

    public static Vector2 GetMoveDirection()
    {
        float x = rewiredPlayer.GetAxis("Move Horizontal");
        float y = rewiredPlayer.GetAxis("Move Vertical");

        // Keyboard reads the raw axes instead of the processed ones.
        if (IsKeyboard())
        {
            x = rewiredPlayer.GetAxisRaw("Move Horizontal");
            y = rewiredPlayer.GetAxisRaw("Move Vertical");
        }

        // Vector2.Angle is unsigned, from 0 to 180, so the sign of y picks the upper or lower half
        // in the branches below.
        float angle = Vector2.Angle(new Vector2(x, y), new Vector2(1, 0));
        float mag = new Vector2(x, y).magnitude;

        // The non-classic keyboard layout measures from (1,1) and subtracts x from y, which turns
        // input 45 degrees clockwise. For example, up alone (0,1) is 45 degrees away with y still
        // 1, giving (0.7,0.7). Right alone makes y -1 and gives (0.7,-0.7). Up plus right is 0
        // degrees and gives (1,0). mag is taken before this change, so only the direction shifts.
        if (IsKeyboard() && !RememberGameSettings.gameSettings.useClassicKeyboardLayout)
        {
            angle = Vector2.Angle(new Vector2(x, y), new Vector2(1, 1));
            y -= x;
        }

        // Magnitude is quantized: below 0.1 means no movement, below 0.9 means half speed, and
        // anything higher means full speed.
        if (mag < 0.1f)
        {
            return new Vector2(0, 0);
        }
        else if (mag < 0.9f)
        {
            mag = 0.5f;
        }
        else
        {
            mag = 1f;
        }

        if (angle < 22.5f)
        {
            return new Vector2(1, 0) * mag;
        }
        else if (angle < 67.5f)
        {
            if (y > 0)
            {
                // Diagonals are scaled by 0.7, close to 1/√2, so their length roughly matches the
                // straight directions.
                return new Vector2(1, 1) * mag * 0.7f;
            }
            return new Vector2(1, -1) * mag * 0.7f;
        }
        else if (angle < 112.5f)
        {
            if (y > 0)
            {
                return new Vector2(0, 1) * mag;
            }
            return new Vector2(0, -1) * mag;
        }
        else if (angle < 157.5f)
        {
            if (y > 0)
            {
                return new Vector2(-1, 1) * mag * 0.7f;
            }
            return new Vector2(-1, -1) * mag * 0.7f;
        }
        return new Vector2(-1, 0) * mag;
    }

    public static Vector2 GetMoveDirectionRaw()
    {
        // Same eight-way snap, but without the dead zone, magnitude steps or keyboard layout turn.
        // The length passes through, so zero input returns a zero vector.
        float x = rewiredPlayer.GetAxis("Move Horizontal");
        float y = rewiredPlayer.GetAxis("Move Vertical");

        if (IsKeyboard())
        {
            x = rewiredPlayer.GetAxisRaw("Move Horizontal");
            y = rewiredPlayer.GetAxisRaw("Move Vertical");
        }

        float angle = Vector2.Angle(new Vector2(x, y), new Vector2(1, 0));
        float mag = new Vector2(x, y).magnitude;
        if (angle < 22.5f)
        {
            return new Vector2(1, 0) * mag;
        }
        else if (angle < 67.5f)
        {
            if (y > 0)
            {
                return new Vector2(1, 1) * mag * 0.7f;
            }
            return new Vector2(1, -1) * mag * 0.7f;
        }
        else if (angle < 112.5f)
        {
            if (y > 0)
            {
                return new Vector2(0, 1) * mag;
            }
            return new Vector2(0, -1) * mag;
        }
        else if (angle < 157.5f)
        {
            if (y > 0)
            {
                return new Vector2(-1, 1) * mag * 0.7f;
            }
            return new Vector2(-1, -1) * mag * 0.7f;
        }
        return new Vector2(-1, 0) * mag;
    }

    public static bool DrawButtonDown()
    {
        if (rewiredPlayer.GetButtonDown("Draw"))
        {
            return true;
        }
        return false;
    }

    public static bool CancelButtonDown()
    {
        if (rewiredPlayer.GetButtonDown("Cancel"))
        {
            return true;
        }
        return false;
    }

    public static bool InteractButtonDown()
    {
        if (interactedThisFrame)
        {
            return false;
        }
        if (rewiredPlayer.GetButtonDown("Interact"))
        {
            return true;
        }
        return false;
    }

    public static bool JumpButtonDown()
    {
        if (rewiredPlayer.GetButtonDown("Jump"))
        {
            return true;
        }
        return false;
    }

    public static bool JumpButtonHold()
    {
        if (rewiredPlayer.GetButton("Jump"))
        {
            return true;
        }
        return false;
    }

    public static bool WalkButton()
    {
        if (rewiredPlayer.GetButton("Walk"))
        {
            return true;
        }
        return false;
    }

    public static bool PauseButtonDown()
    {
        if (rewiredPlayer.GetButtonDown("Pause"))
        {
            return true;
        }
        return false;
    }

    public static bool UIButtonDown()
    {
        // True on a press in either direction of either UI axis.
        if (rewiredPlayer.GetButtonDown("UIHorizontal")
            || rewiredPlayer.GetNegativeButtonDown("UIHorizontal"))
        {
            return true;
        }
        if (rewiredPlayer.GetButtonDown("UIVertical")
            || rewiredPlayer.GetNegativeButtonDown("UIVertical"))
        {
            return true;
        }
        return false;
    }

    public static bool UICancelButtonDown()
    {
        if (rewiredPlayer.GetButtonDown("UICancel"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the hovered wheel slot from 0 to 5, -1 for no selection, and -2 when the angle falls
    /// outside every sector, which happens at exactly 180 degrees.
    /// </summary>
    public static int hoverIndex(Vector3 wheelRootPosition)
    {
        if (overrideWheel) return -1;
        //mouse input selection
        if (IsKeyboard())
        {
            // The mouse counts only when it is closer to the wheel root than the root is to the
            // screen's right edge, and at least 10 pixels away from the root.
            if (Vector2.Distance(wheelRootPosition, Input.mousePosition) > Screen.width - wheelRootPosition.x)
            {
                return -1;
            }
            if (Vector2.Distance(wheelRootPosition, Input.mousePosition) < 10)
            {
                return -1;
            }

            // The vector runs from the mouse to the root, so under 60 degrees means the mouse is
            // left of the wheel. Upper left is 5 and lower left 4, straight above is 0 and below
            // 3, upper right is 1 and lower right 2.
            float angle = Vector2.Angle(wheelRootPosition - Input.mousePosition, new Vector2(1, 0));
            if (angle < 60f)
            {
                if (Input.mousePosition.y > wheelRootPosition.y)
                {
                    return 5;
                }
                return 4;
            }
            else if (angle < 120f)
            {
                if (Input.mousePosition.y > wheelRootPosition.y)
                {
                    return 0;
                }
                return 3;
            }
            else if (angle < 180f)
            {
                if (Input.mousePosition.y > wheelRootPosition.y)
                {
                    return 1;
                }
                return 2;
            }
        }
        else
        {
            // Negating the horizontal axis makes the stick use the same sector layout as the
            // mouse, with stick left giving 5 or 4.
            float angle = Vector2.Angle(new Vector2(-GetWheelHorizotal(), GetWheelVertical()), new Vector2(1, 0));
            if (angle < 60f)
            {
                if (GetWheelVertical() > 0)
                {
                    return 5;
                }
                return 4;
            }
            else if (angle < 120f)
            {
                if (GetWheelVertical() > 0)
                {
                    return 0;
                }
                return 3;
            }
            else if (angle < 180f)
            {
                if (GetWheelVertical() > 0)
                {
                    return 1;
                }
                return 2;
            }
        }
        return -2;
    }

    /// <summary>
    /// Maps each caller to its requested strength; when a timed request ends its entry is set to 0,
    /// not removed.
    /// </summary>
    Dictionary<MonoBehaviour, float> vibrationDict = new Dictionary<MonoBehaviour, float>();

    /// <summary>
    /// Does nothing if no InkedInput has woken. A duration of 0 keeps the strength until the same
    /// caller sends another request.
    /// </summary>
    public static void VibrateJoystick(MonoBehaviour caller, float strenght, float duration = 0)
    {
        if (inkedInput != null)
        {
            inkedInput.StartCoroutine(inkedInput.VibrateJoystickIE(caller, strenght, duration));
        }
    }

	private IEnumerator VibrateJoystickIE(MonoBehaviour caller, float strenght, float duration)
	{
        vibrationDict[caller] = strenght;
        if (duration != 0)
        {
            yield return new WaitForSeconds(duration);
            vibrationDict[caller] = 0;
        }
	}

	public static bool IsKeyboard()
	{
        // No active controller yet counts as keyboard, and so does any type other than joystick.
        if (rewiredPlayer.controllers.GetLastActiveController() == null)
        {
            return true;
        }

        if(rewiredPlayer.controllers.GetLastActiveController().type == Rewired.ControllerType.Joystick)
        {
            return false;
        }

        return true;
    }

    public static void UpdateJoystickLayout()
    {
        // For each joystick, the category 0, layout 0 map is enabled only for the classic layout.
        // The layout 2 map is loaded if missing and enabled only for the modern one, so exactly
        // one of the two is active.
        foreach (Joystick joystick in ReInput.players.GetPlayer(0).controllers.Joysticks)
        {
            //set the enabled states of classic and modern joystick controls
            ReInput.players.GetPlayer(0).controllers.maps.GetMap(Rewired.ControllerType.Joystick, joystick.id, 0, 0).enabled = RememberGameSettings.gameSettings.useClassicJoystickLayout;

            if (ReInput.players.GetPlayer(0).controllers.maps.GetMap(Rewired.ControllerType.Joystick, joystick.id, 0, 2) == null)
            {
                ReInput.players.GetPlayer(0).controllers.maps.LoadMap(Rewired.ControllerType.Joystick, joystick.id, 0, 2, false);
            }
            ReInput.players.GetPlayer(0).controllers.maps.GetMap(Rewired.ControllerType.Joystick, joystick.id, 0, 2).enabled = !RememberGameSettings.gameSettings.useClassicJoystickLayout;
        }
    }
}
