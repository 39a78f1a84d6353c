/*
 * Shows either the keyboard or the joystick prompt object, depending on InkedInput.IsKeyboard.
 * Inside the joystick object, it enables the renderer named joystickClassic or joystickAlt to
 * match the saved layout setting. Start applies this once, and Update reapplies it only after the
 * input type or the setting changes.
 */
using UnityEngine;

public class UIKeyboardJoystickSwap : MonoBehaviour {

	public GameObject keyboardObject;
	public GameObject joystickObject;

	private bool isKeyboard = false;
	private bool useClassicJoystickLayout = false;

	void Start () {
		isKeyboard = InkedInput.IsKeyboard();
		// Without loaded settings the flag stays false, so the joystickAlt renderer is the one
		// shown.
		if (RememberGameSettings.gameSettings != null) {
			useClassicJoystickLayout = RememberGameSettings.gameSettings.useClassicJoystickLayout;
		}
		
		keyboardObject.SetActive(isKeyboard);
		joystickObject.SetActive(!isKeyboard);
		foreach(Renderer object3D in joystickObject.GetComponentsInChildren<Renderer>()) {
			if (object3D.name == "joystickClassic") {
				object3D.enabled = useClassicJoystickLayout;
			} else if (object3D.name == "joystickAlt") {
				object3D.enabled = !useClassicJoystickLayout;
			}
		}
	}

	void Update () {
		// Compares against the cached values so the renderer scan runs only on a change, not every
		// frame.
		if (isKeyboard != InkedInput.IsKeyboard() || (RememberGameSettings.gameSettings != null && useClassicJoystickLayout != RememberGameSettings.gameSettings.useClassicJoystickLayout)) {
			isKeyboard = InkedInput.IsKeyboard();
			if (RememberGameSettings.gameSettings != null) {
				useClassicJoystickLayout = RememberGameSettings.gameSettings.useClassicJoystickLayout;
			}

			keyboardObject.SetActive(isKeyboard);
			joystickObject.SetActive(!isKeyboard);
			foreach(Renderer object3D in joystickObject.GetComponentsInChildren<Renderer>()) {
				if (object3D.name == "joystickClassic") {
					object3D.enabled = useClassicJoystickLayout;
				} else if (object3D.name == "joystickAlt") {
					object3D.enabled = !useClassicJoystickLayout;
				}
			}
		}
	}
}
