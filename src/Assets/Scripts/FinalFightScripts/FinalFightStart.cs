/*
 * Waits for Samuel to enter a box, then plays the opening of the final fight and starts the first
 * tower's wave. Control, drawing and checkpoint restarts are disabled, and drawn objects are
 * deleted. Samuel is then walked along the navigation area, the camera zoom areas swap, and three
 * wall groups switch off in timed steps. Finally the old scenery fades out and the arena fades in
 * through the shaders' _Level property. Control returns only after both fades finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalFightStart : MonoBehaviour {

	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public GameObject walls1;
	public GameObject walls2;
	public GameObject walls3;
	public GameObject[] ssgDisappear;
	public GameObject[] arenaAppear;
	public FinalFightFirstTower finalFightFirstTower;
	public FinalFightSecondTower finalFightSecondTower;
	
	public CameraZoomArea cameraZoomArea1;
	public CameraZoomArea cameraZoomArea2;
	public NavigationArea navigationArea;
	
	
	// initial fields
	Bounds triggerBounds;
	
	
	// MonoBehaviour methods
	// ---------------------
	void Start() {
		// The box is centred at this object's position plus triggerPosition and is polled every
		// frame.
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		
		StartCoroutine(CheckTrigger());
	}
	
	
	// private methods
	// ---------------
	IEnumerator CheckTrigger() {
		while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
			yield return null;
		}
		
		Samuel.samuelController.CanControl(false);
		Samuel.samuelController.CanDraw(false);
		InkedUI.ToggleCutsceneFade(true);
		InkedUI.SetCanRestartCheckpoint(false);
		
		DrawnObjects.DeleteAllObjects();
		
		// move sam to new waiting position
		while (navigationArea.NextPriority() != 0) {
			yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(navigationArea.NextPosition(), 1.0f, false));
		}
		
		cameraZoomArea1.gameObject.SetActive(false);
		cameraZoomArea2.gameObject.SetActive(true);
		CameraFollow.cameraFollow.distance = 1.0f;
		
		CreatorArms.MapConjure();
		yield return new WaitForSeconds(1.0f);
		
		Switchable[] walls1Switchables = walls1.GetComponentsInChildren<Switchable>();
		foreach (Switchable sw in walls1Switchables) {
			sw.OnSwitch(null);
			// Colliders are disabled so the switched walls stop blocking.
			sw.GetComponent<Collider>().enabled = false;
		}
		
		yield return new WaitForSeconds(2.0f);
		Switchable[] walls2Switchables = walls2.GetComponentsInChildren<Switchable>();
		foreach (Switchable sw in walls2Switchables) {
			sw.OnSwitch(null);
			sw.GetComponent<Collider>().enabled = false;
		}
		
		yield return new WaitForSeconds(1.0f);
		Switchable[] walls3Switchables = walls3.GetComponentsInChildren<Switchable>();
		foreach (Switchable sw in walls3Switchables) {
			sw.OnSwitch(null);
			sw.GetComponent<Collider>().enabled = false;
		}
		
		// change the background
		yield return StartCoroutine(SSGDisappear());
		foreach (GameObject go in ssgDisappear) {
			go.SetActive(false);
		}
		foreach (GameObject go in arenaAppear) {
			go.SetActive(true);
		}
		yield return StartCoroutine(ArenaAppear());
		
		Samuel.samuelController.CanControl(true);
		InkedUI.ToggleCutsceneFade(false);
		InkedUI.SetCanRestartCheckpoint(true);
		Samuel.samuelController.CanDraw(true);

		finalFightFirstTower.BeginWave();
	}

	IEnumerator SSGDisappear() {
		// i grows by 0.5 per second, so each fade lasts about 2 seconds. _Level rises toward 1
		// here and falls toward 0 in ArenaAppear. Only materials that have a _Level property are
		// changed.
		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
			foreach (GameObject go in ssgDisappear) {
				Renderer[] childRenderers = go.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in childRenderers) {
					foreach (Material m in r.materials) {
						if (m.HasProperty("_Level")) {
							m.SetFloat("_Level", i);
						}
					}
				}
			}

			yield return null;
		}
	}
	
	IEnumerator ArenaAppear() {
		foreach (GameObject go in arenaAppear) {
			go.SetActive(true);
		}
		for (float i = 0.0f; i < 1.0f; i += 0.5f * Time.deltaTime) {
			foreach (GameObject go in arenaAppear) {
				Renderer[] childRenderers = go.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in childRenderers) {
					foreach (Material m in r.materials) {
						if (m.HasProperty("_Level")) {
							m.SetFloat("_Level", 1.0f - i);
						}
					}
				}
			}

			yield return null;
		}
	}
}
