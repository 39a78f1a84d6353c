/*
 * Inside a trigger box, attaches an icon above the first unfinished Sketch found and follows it.
 * The icon is dropped when the sketch finishes or is destroyed, or when Samuel leaves. Presses are
 * counted while ObjectsScript is adding, and once both counts pass one, the tutorial removes
 * itself.
 */
using UnityEngine;

public class TutorialObjectCreate : MonoBehaviour {
	public GameObject iconPrefab;
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	Bounds triggerBounds;
	GameObject tutorialIcon;
	Transform sketchTransform;
	int drawnCount;
	int cancelCount;

	void Start(){
		triggerBounds = new Bounds (transform.position + triggerPosition, triggerDimensions);
	}

	void Update(){
		// Presses count only while the hint shows and an object is being added, so input elsewhere
		// cannot end the tutorial.
		if (tutorialIcon != null && ObjectsScript.objectsScript.IsAdding() == true) {
			if (InkedInput.CancelButtonDown()) {
				drawnCount++;
			}
			if (InkedInput.DrawButtonDown()) {
				cancelCount++;
			}
		}
		if (triggerBounds.Contains (Samuel.samuelTran.position) == true) {
			if (tutorialIcon != null && sketchTransform != null) {
				tutorialIcon.transform.position = sketchTransform.position + 1.4f * Vector3.up + 10f * CameraFollow.TowardsCamera (sketchTransform.position);
			}
			if (tutorialIcon == null && sketchTransform == null && FindObjectOfType<Sketch> () != null && FindObjectOfType<Sketch>().IsDone() == false) {
				tutorialIcon = Instantiate (iconPrefab);
				tutorialIcon.transform.rotation = iconPrefab.transform.rotation;
				sketchTransform = FindObjectOfType<Sketch> ().transform;
			}
			if (sketchTransform == null && tutorialIcon != null) {
				Destroy (tutorialIcon);
				tutorialIcon = null;
			}
			if (sketchTransform != null && sketchTransform.GetComponent<Sketch>().IsDone() == true) {
				Destroy (tutorialIcon);
				tutorialIcon = null;
				sketchTransform = null;
			}
		} else if (tutorialIcon != null) {
			Destroy (tutorialIcon);
			tutorialIcon = null;
		}
		// Needs two of each press: counts of 2 and 2 end it, while 5 and 1 do not.
		if (drawnCount > 1 && cancelCount > 1) {
			if (tutorialIcon != null) {
				Destroy (tutorialIcon);
				tutorialIcon = null;
			}
			Destroy (gameObject);
		}
	}
}
