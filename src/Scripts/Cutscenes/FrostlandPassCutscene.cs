using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrostlandPassCutscene : MonoBehaviour
{
	public GameObject samRig;
	public GameObject samBody;
	public GameObject buddyRig;
	public GameObject buddyBody;
	public GameObject buddyClothes;
	public GameObject buddyHat;

	void Start()
	{
		samRig.SetActive(false);
		samBody.SetActive(false);
		buddyRig.SetActive(false);
		buddyBody.SetActive(false);
		buddyClothes.SetActive(false);
		buddyHat.SetActive(false);
	}

	/// <summary>
	/// Public entry point. Each call starts a new, independent coroutine, and nothing guards
	/// against a second call while one is running.
	/// </summary>
	public void StartCutscene()
	{
		StartCoroutine(StartCutsceneIE());
	}

	IEnumerator StartCutsceneIE()
	{
		InkedUI.SetCanRestartCheckpoint(false);
		CameraFollow.cameraFollow.SetCameraSize(6f);

		yield return new WaitForSeconds(2f);

		InkedUI.ToggleCutsceneFade(true);
		DrawnObjects.DeleteAllObjects();
		Samuel.samuelController.CanDraw(false);
		Samuel.samuelController.CanControl(false);

		// Moves this object onto Samuel so the animation starts from the spot where the player
		// stood.
		transform.position = Samuel.samuelTran.position;

		Samuel.SetSamuelVisible(false);

		samRig.SetActive(true);
		samBody.SetActive(true);
		buddyRig.SetActive(true);
		buddyBody.SetActive(true);
		buddyClothes.SetActive(true);
		buddyHat.SetActive(true);

		GetComponent<Animator>().SetTrigger("Act2FrostlandPass");

		// Waits for the animation to play out, then closes the eyes for 1 second so the swap back
		// happens while the screen is dark.
		yield return new WaitForSeconds(63.3f);
		EyeBlink.CloseEyes(1f);
		yield return new WaitForSeconds(1f);

		// Samuel takes the horizontal position of the rig's first child but keeps his own height.
		// For example, a child at (12, 3, 0) and Samuel at y = 1 place him at (12, 1, 0).
		Vector3 newPosition = samRig.transform.GetChild(0).position;
		newPosition.y = Samuel.samuelTran.position.y;
		Samuel.samuelTran.position = newPosition;

		Samuel.SetSamuelVisible(true);


		samRig.SetActive(false);
		samBody.SetActive(false);
		buddyRig.SetActive(false);
		buddyBody.SetActive(false);
		buddyClothes.SetActive(false);
		buddyHat.SetActive(false);

		InkedUI.ToggleCutsceneFade(false);
		Samuel.samuelController.CanDraw(true);
		Samuel.SamRedraw();
		EyeBlink.OpenEyes(0.5f);
		InkedUI.SetCanRestartCheckpoint(true);
	}

}
