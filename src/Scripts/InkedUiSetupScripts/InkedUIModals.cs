/*
 * Runs a single confirmation dialog that shows one message for starting a new game, exiting,
 * quitting to desktop, or keeping a new resolution, and fades its CanvasGroup in and out. The
 * static ShowModal goes through the instance registered in Awake, records the modal type and
 * enables only that type's message. The yes and no handlers later branch on the recorded type. For
 * a resolution change, a realtime countdown calls ModalButtonNo if the player does not answer,
 * which restores the size stored in InkedUIMenu. Awake must run before any static call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FMODUnity;

public class InkedUIModals : MonoBehaviour {

	public enum ModalType {NEW_GAME, EXIT, EXIT_TO_DESKTOP, RESOLUTION}
	/// <summary>
	/// Written only by ShowModal and read by both button handlers to decide what confirming or
	/// cancelling does.
	/// </summary>
	private ModalType lastModalType;
	/// <summary>
	/// Cleared by both handlers, and ModalButtonNo returns early while it is false, so a cancel
	/// arriving after the dialog closed is ignored.
	/// </summary>
	private bool isModalActive = false;

	public GameObject newGameText;
	public GameObject exitText;
	public GameObject exitToDesktopText;
	public GameObject resolutionText;
	public GameObject resolutionCounter;

	public Button newGameButton;
	public Button exitButton;
	public Button exitToDesktopButton;
	public Button resolutionButton;

	public Text counterTextPrefix;
	public Text counterText;
	private Coroutine counterCoroutine;

	public Text currentResolutionText;

	//SOUND
	[EventRef] string soundClipSelect = "event:/Inked/General/Menu/Menu select";
	[EventRef] string soundClipCancel = "event:/Inked/General/Menu/Menu exit";

	public static InkedUIModals inkedUIModals;

	void Awake() {
		// Each Awake overwrites the static, so with two instances the static methods act on the
		// one that woke last.
		inkedUIModals = this;
	}
	
	public static void ShowModal (ModalType modalType) {
		inkedUIModals.isModalActive = true;
		inkedUIModals.lastModalType = modalType;
		// Hides every message object first, so only the one enabled below stays visible even when
		// a different modal was open before.
		inkedUIModals.newGameText.SetActive(false);
		inkedUIModals.exitText.SetActive(false);
		inkedUIModals.exitToDesktopText.SetActive(false);
		inkedUIModals.resolutionText.SetActive(false);
		inkedUIModals.resolutionCounter.SetActive(false);
		if (modalType == ModalType.NEW_GAME) {
			inkedUIModals.newGameText.SetActive(true);
		} else if (modalType == ModalType.EXIT) {
			inkedUIModals.exitText.SetActive(true);
		} else if (modalType == ModalType.EXIT_TO_DESKTOP) {
			inkedUIModals.exitToDesktopText.SetActive(true);
		} else if (modalType == ModalType.RESOLUTION) {
			inkedUIModals.resolutionText.SetActive(true);
			inkedUIModals.resolutionCounter.SetActive(true);
			// The handle is kept so that either button can stop the countdown before it forces a
			// revert.
			inkedUIModals.counterCoroutine = inkedUIModals.StartCoroutine(InkedUIModals.inkedUIModals.ResolutionModalCounter());
		}

		// Fades in over 0.2 seconds; both handlers fade out with the same duration but pass false
		// and DESELECT.
		inkedUIModals.StartCoroutine(InkedUI.FadeCanvasGroup(inkedUIModals.GetComponent<CanvasGroup>(), 0.2f, true, 1, 0, InkedUI.FirstSelectableAction.SELECT));
	}
	public static bool IsModalActive() {
		return inkedUIModals.isModalActive;
	}

	public void ModalButtonYes() {
		isModalActive = false;
		RuntimeManager.PlayOneShot(soundClipSelect, this.transform.position);
		if (lastModalType == ModalType.NEW_GAME) {
			// The file is deleted only when it exists, so a missing save does not throw before
			// InkedSaveLoad.DeleteGame runs.
			if (System.IO.File.Exists(Application.persistentDataPath + "/savedGames.gd")) {
				System.IO.File.Delete(Application.persistentDataPath + "/savedGames.gd");
			}
			InkedSaveLoad.DeleteGame();
			InkedUIMenu.isChapterSelect = true;
			SceneManager.LoadScene("Loading");
		} else if (lastModalType == ModalType.EXIT) {
			SceneManager.LoadScene("Loading");
		} else if (lastModalType == ModalType.EXIT_TO_DESKTOP) {
			Application.Quit();
		} else if (lastModalType == ModalType.RESOLUTION) {
			inkedUIModals.StartCoroutine(InkedUI.FadeCanvasGroup(inkedUIModals.GetComponent<CanvasGroup>(), 0.2f, false, 0, 0, InkedUI.FirstSelectableAction.DESELECT));
			resolutionButton.Select();
			counterText.text = string.Empty;
			if (counterCoroutine != null) {
				StopCoroutine(counterCoroutine);
			}
			// The screen already runs at the new size here, so the label reads it back from Screen
			// rather than from InkedUIMenu.
			currentResolutionText.text = Screen.width + "x" + Screen.height;
		}
	}
	public void ModalButtonNo() {
		if (!isModalActive) return;
		isModalActive = false;
		RuntimeManager.PlayOneShot(soundClipCancel, this.transform.position);

		inkedUIModals.StartCoroutine(InkedUI.FadeCanvasGroup(inkedUIModals.GetComponent<CanvasGroup>(), 0.2f, false, 0, 0, InkedUI.FirstSelectableAction.DESELECT));
		if (lastModalType == ModalType.NEW_GAME) {
			newGameButton.Select();
		} else if (lastModalType == ModalType.EXIT) {
			exitButton.Select();
		} else if (lastModalType == ModalType.EXIT_TO_DESKTOP) {
			exitToDesktopButton.Select();
		} else if (lastModalType == ModalType.RESOLUTION) {
			// Returns to the width and height stored before the change and keeps the current
			// fullscreen flag.
			Screen.SetResolution(InkedUIMenu.lastResolutionWidth, InkedUIMenu.lastResolutionHeight, Screen.fullScreen);
			resolutionButton.Select();
			counterText.text = string.Empty;
			if (counterCoroutine != null) {
				StopCoroutine(counterCoroutine);
			}
			currentResolutionText.text = InkedUIMenu.lastResolutionWidth + "x" +  InkedUIMenu.lastResolutionHeight;
		}
	}

	/// <summary>
	/// Starts at 10, shows the prefix and the number, then waits one real second, which still
	/// passes when Time.timeScale is 0. After "1" and its wait, about ten seconds in, it cancels
	/// through ModalButtonNo.
	/// </summary>
	private IEnumerator ResolutionModalCounter() {
		int counter = 10;
		while (counter > 0) {
			counterText.text = counterTextPrefix.text + " " + counter;
			yield return new WaitForSecondsRealtime(1);
			counter--;
		}
		ModalButtonNo();
	}
}
