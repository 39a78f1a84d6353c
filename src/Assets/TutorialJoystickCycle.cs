/*
 * While Samuel stands inside a trigger box, keeps up to two icons hovering over the first two
 * children of the drawn-objects container, one icon per object. Each frame the icons follow their
 * objects. An icon is destroyed when its object is gone, and new icons are made as objects appear.
 * Leaving the box destroys both icons and forgets both tracked objects.
 */
using UnityEngine;

public class TutorialJoystickCycle : MonoBehaviour {
	public GameObject iconPrefab;
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	Bounds triggerBounds;
	GameObject tutorialIcon1;
	GameObject tutorialIcon2;
	Transform drawnTransform1;
	Transform drawnTransform2;

	void Start(){
		// The box is centred on this object's position plus the offset and is fixed at Start, so
		// moving the object later does not move the trigger.
		triggerBounds = new Bounds (transform.position + triggerPosition, triggerDimensions);
	}

	void Update(){
		if (triggerBounds.Contains (Samuel.samuelTran.position) == true) {
			if (tutorialIcon1 != null && drawnTransform1 != null) {
				tutorialIcon1.transform.position = drawnTransform1.position + 1.2f * Vector3.up + 10f * CameraFollow.TowardsCamera (drawnTransform1.position);
			}
			if (tutorialIcon2 != null && drawnTransform2 != null) {
				tutorialIcon2.transform.position = drawnTransform2.position + 1.2f * Vector3.up + 10f * CameraFollow.TowardsCamera (drawnTransform2.position);
			}

			if (drawnTransform2 == null && tutorialIcon2 != null) {
				Destroy (tutorialIcon2);
				tutorialIcon2 = null;
			}
			// When the first object is gone, the second icon and object shift into the first slot,
			// so the remaining object keeps its icon.
			if (drawnTransform1 == null && tutorialIcon1 != null){
				Destroy (tutorialIcon1);
				tutorialIcon1 = tutorialIcon2;
				drawnTransform1 = drawnTransform2;
			}
			// A slot is filled only when both its icon and object are empty, and slot two also
			// needs exactly two children.
			if (tutorialIcon1 == null && drawnTransform1 == null && DrawnObjects.drawnObjects.transform.childCount >= 1) {
				tutorialIcon1 = Instantiate (iconPrefab);
				tutorialIcon1.transform.rotation = iconPrefab.transform.rotation;
				drawnTransform1 = DrawnObjects.drawnObjects.transform.GetChild (0);
			}
			if (tutorialIcon2 == null && drawnTransform2 == null && DrawnObjects.drawnObjects.transform.childCount == 2) {
				tutorialIcon2 = Instantiate (iconPrefab);
				tutorialIcon2.transform.rotation = iconPrefab.transform.rotation;
				drawnTransform2 = DrawnObjects.drawnObjects.transform.GetChild (1);
			}
		} else {
			if (tutorialIcon2 != null){
				Destroy (tutorialIcon2);
				tutorialIcon2 = null;
				drawnTransform2 = null;
			}
			if (tutorialIcon1 != null) {
				Destroy (tutorialIcon1);
				tutorialIcon1 = null;
				drawnTransform1 = null;
			}
		}
	}
}
