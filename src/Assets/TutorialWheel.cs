/*
 * Waits until WheelObjectsActive(0) is true, then 12 seconds more. An icon then floats above
 * Samuel until ObjectsScript reports adding, after which the icon and this object are destroyed.
 */
using UnityEngine;
using System.Collections;

public class TutorialWheel : MonoBehaviour {
	public GameObject iconPrefab;

	IEnumerator Start(){
		while (ObjectsScript.objectsScript.WheelObjectsActive (0) == false) {
			yield return null;		
		}
		yield return new WaitForSeconds (12);
		GameObject tutorialIcon = (GameObject) Instantiate (iconPrefab);
		tutorialIcon.transform.rotation = iconPrefab.transform.rotation;
		while (ObjectsScript.objectsScript.IsAdding() == false) {
			tutorialIcon.transform.position = Samuel.samuelTran.position + 1.6f * Vector3.up + 10f * CameraFollow.TowardsCamera(Samuel.samuelTran.position);
			yield return null;
		}
		Destroy (tutorialIcon);
		Destroy (gameObject);
	}
}
