/*
 * Sets penhenDoor.canSnapOn once bus is destroyed or at least 15 units from the door, checking
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AquaductBusPenhen : MonoBehaviour {

	public GameObject bus;
	public SnapOnDoor penhenDoor;

	void Start () {
		StartCoroutine (CheckBus ());
	}

	private IEnumerator CheckBus() {
		while (bus != null && Vector3.Distance (bus.transform.position, penhenDoor.transform.position) < 15.0f) {
			yield return null;
		}
		penhenDoor.canSnapOn = true;
	}
}
