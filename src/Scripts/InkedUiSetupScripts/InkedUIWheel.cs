/*
 * Drives a six-slot wheel in which each slot has an unknown, an inactive and an active icon, each
 * in a normal and a zoomed form. The inactive and active sets hold nine children, and the extra
 * indices let FREEZE, UNDERWATER and TANK icons stand in for the FLAMETHROWER and BOMB slots.
 * Awake caches the children by index and hides them all. Refresh redraws each slot from per-slot
 * flags, the selected index and ObjectsScript state, and it sets a target tint that Update eases
 * wheelBase toward. ActivateObject blinks one active icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InkedUIWheel : MonoBehaviour {

	public static InkedUIWheel wheel;

	public Image wheelBase;

	/// <summary>
	/// Entry i is the i-th child of unknownNormal; the unknown sets cover only the six slots.
	/// </summary>
	private GameObject[] UnknownNormalGUI = new GameObject[6];
	public Transform unknownNormal;
	private GameObject[] UnknownZoomGUI = new GameObject[6];
	public Transform unknownZoom;

	private GameObject[] InactiveNormalGUI = new GameObject[9];
	public Transform inactiveNormal;
	private GameObject[] InactiveZoomGUI = new GameObject[9];
	public Transform inactiveZoom;

	private GameObject[] ActiveNormalGUI = new GameObject[9];
	public Transform activeNormal;
	private GameObject[] ActiveZoomGUI = new GameObject[9];
	public Transform activeZoom;

	private Color wheelBaseColor = Color.white;

	void Awake() {
		wheel = this;
			
		// Each container needs at least six or nine children as iterated, or GetChild throws.
		for (int i = 0; i < 6; i++) {
			UnknownNormalGUI[i] = unknownNormal.GetChild(i).gameObject;
			UnknownZoomGUI[i] = unknownZoom.GetChild(i).gameObject;

			UnknownNormalGUI[i].SetActive(false);
			UnknownZoomGUI[i].SetActive(false);
		}

		for (int i = 0; i < 9; i++) {
			InactiveNormalGUI[i] = inactiveNormal.GetChild(i).gameObject;
			InactiveZoomGUI[i] = inactiveZoom.GetChild(i).gameObject;
			ActiveNormalGUI[i] = activeNormal.GetChild(i).gameObject;
			ActiveZoomGUI[i] = activeZoom.GetChild(i).gameObject;

			InactiveNormalGUI[i].SetActive(false);
			InactiveZoomGUI[i].SetActive(false);
			ActiveNormalGUI[i].SetActive(false);
			ActiveZoomGUI[i].SetActive(false);
		}
	}
	
	void Start () {	
	}

	void Update () {
		// Uses unscaled time so the tint still moves while paused; at 60 fps the factor is about
		// 0.17, closing roughly a sixth of the remaining gap each frame.
		wheelBase.color = Color.Lerp(wheelBase.color, wheelBaseColor, 10*Time.unscaledDeltaTime);
	}

	/// <summary>
	/// wheelObjectsActive needs at least six entries. The default of -1 matches no slot, so every
	/// slot shows its normal icon and the tint keeps its last target.
	/// </summary>
	public static void Refresh(bool[] wheelObjectsActive, bool isTurbine, int selectedIndex = -1) {
		for (int i=0; i<6; i++) {
			wheel.RefreshWheelObject(i, wheelObjectsActive[i], i == (selectedIndex), isTurbine);
		}
	}
	private void RefreshWheelObject(int index, bool isActive, bool isSelected, bool isTurbine) {
		InactiveNormalGUI[index].SetActive(false);
		ActiveNormalGUI[index].SetActive(false);
		UnknownNormalGUI[index].SetActive(false);
		InactiveZoomGUI[index].SetActive(false);
		ActiveZoomGUI[index].SetActive(false);
		UnknownZoomGUI[index].SetActive(false);

		// Alternate icons replace the slot's own icon, so refreshing FLAMETHROWER or BOMB first
		// hides those alternates before one is chosen again.
		if (index == (int)SketchType.FLAMETHROWER) {
			InactiveNormalGUI[(int)SketchType.FREEZE]   .SetActive(false);
			ActiveNormalGUI[(int)SketchType.FREEZE]     .SetActive(false);
			InactiveZoomGUI[(int)SketchType.FREEZE]     .SetActive(false);
			ActiveZoomGUI[(int)SketchType.FREEZE]       .SetActive(false);
			InactiveNormalGUI[(int)SketchType.UNDERWATER].SetActive(false);
			ActiveNormalGUI[(int)SketchType.UNDERWATER] .SetActive(false);
			InactiveZoomGUI[(int)SketchType.UNDERWATER] .SetActive(false);
			ActiveZoomGUI[(int)SketchType.UNDERWATER]   .SetActive(false);
		} else if (index == (int)SketchType.BOMB) {
			InactiveNormalGUI[(int)SketchType.TANK]     .SetActive(false);
			ActiveNormalGUI[(int)SketchType.TANK]       .SetActive(false);
			InactiveZoomGUI[(int)SketchType.TANK]       .SetActive(false);
			ActiveZoomGUI[(int)SketchType.TANK]         .SetActive(false);
		}
		
		// The tint changes only for the selected slot. It is green, red or blue by slot when the
		// slot can be instantiated, and white when it cannot.
		if (isSelected && ObjectsScript.objectsScript.CanInst(index)) {
			if (index == (int)SketchType.FLAMETHROWER) {		//Green
				wheelBaseColor = new Color(0, 1, 0, 0.95555556f);
			} else if (index == (int)SketchType.BOMB) {		//Red
				wheelBaseColor = new Color(1, 0, 0, 0.95555556f);
			} else {												//Blue
				wheelBaseColor = new Color(0, 0, 1, 0.95555556f);
			}
		} else {
			if (isSelected) {
				wheelBaseColor = new Color(1, 1, 1, 0.95555556f);	//White
			}
		}

		if (ObjectsScript.objectsScript.CanInst(index)) {
			// With a turbine, the flamethrower slot shows FREEZE when ChargesLeft(3) is zero and
			// UNDERWATER when it is positive. The bomb slot shows TANK when ChargesLeft(3) is
			// positive. The index changes only to pick which icon is shown.
			if (index == (int)SketchType.FLAMETHROWER && isTurbine && ObjectsScript.ChargesLeft(3) == 0) index = (int)SketchType.FREEZE;
			else if (index == (int)SketchType.FLAMETHROWER && isTurbine && ObjectsScript.ChargesLeft(3) > 0) index = (int)SketchType.UNDERWATER;
			if (index == (int)SketchType.BOMB && ObjectsScript.ChargesLeft(3) > 0) index = (int)SketchType.TANK;
			// A selected slot shows only its zoomed icon, and every other slot shows only its
			// normal icon.
			ActiveNormalGUI[index].SetActive(!isSelected);
			ActiveZoomGUI[index].SetActive(isSelected);
		} else if (isActive) {
			if (index == (int)SketchType.FLAMETHROWER && isTurbine && ObjectsScript.ChargesLeft(3) == 0) index = (int)SketchType.FREEZE;
			else if (index == (int)SketchType.FLAMETHROWER && isTurbine && ObjectsScript.ChargesLeft(3) > 0) index = (int)SketchType.UNDERWATER;
			if (index == (int)SketchType.BOMB && ObjectsScript.ChargesLeft(3) > 0) index = (int)SketchType.TANK;
			InactiveNormalGUI[index].SetActive(!isSelected);
			InactiveZoomGUI[index].SetActive(isSelected);
		} else {
			// Unknown icons have no alternates, so the slot's own index is used.
			UnknownNormalGUI[index].SetActive(!isSelected);
			UnknownZoomGUI[index].SetActive(isSelected);
		}
	}

	/// <summary>
	/// -1 does nothing. Otherwise the icon shows for 0.5 s and hides for 0.5 s, four times (about
	/// four scaled seconds), and is left visible. Each half step re-shows the wheel and blocks
	/// drawing and control, and this coroutine does not restore them itself.
	/// </summary>
	public static IEnumerator ActivateObject(int sketchTypeInt) {
		if (sketchTypeInt == -1) {
			yield break;
		}
		for (int i=0; i < 4; i++) {
			InkedUIWheel.ToggleWheel(true);
			Samuel.samuelController.CanDraw(false);
			Samuel.samuelController.CanControl(false);
			wheel.ActiveNormalGUI[sketchTypeInt].SetActive(true);
			yield return new WaitForSeconds(0.5f);
			InkedUIWheel.ToggleWheel(true);
			Samuel.samuelController.CanDraw(false);
			Samuel.samuelController.CanControl(false);
			wheel.ActiveNormalGUI[sketchTypeInt].SetActive(false);
			yield return new WaitForSeconds(0.5f);
		}
		wheel.ActiveNormalGUI[sketchTypeInt].SetActive(true);
	}

	/// <summary>
	/// Deactivating the GameObject also stops Update, so the tint holds while the wheel is hidden.
	/// </summary>
	public static void ToggleWheel(bool isActive) {
		wheel.gameObject.SetActive(isActive);
	}
}
