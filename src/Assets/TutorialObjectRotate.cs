/*
 * Shows an icon above a Ramp or Plank Sketch while Samuel is inside a trigger box. With
 * isConditional set, entry starts a 10-second wait, and any rotate input while inside marks the
 * tutorial done, after which the icon is hidden for good. Without rotation, the icon logic runs
 * only after those 10 seconds.
 */
using UnityEngine;

public class TutorialObjectRotate : MonoBehaviour {
	public GameObject iconPrefab;
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	Bounds triggerBounds;
	GameObject tutorialIcon;
	Transform sketchTransform;
	public bool isConditional;
	bool isIn, isConditionalDone;
	float isInTime;

	void Start(){
		triggerBounds = new Bounds (transform.position + triggerPosition, triggerDimensions);
	}

	void Update(){
		if (triggerBounds.Contains (Samuel.samuelTran.position) == true) {
			if (isConditional == true) {
				if (isIn == false) {
					isIn = true;
					// isIn is never reset, so the 10 seconds count from the first entry only.
					isInTime = Time.time;
				}
				if (isConditionalDone == true) {
					if (tutorialIcon != null) {
						Destroy (tutorialIcon);
						tutorialIcon = null;
					}
					return;
				}
				if ( (isIn == true && InkedInput.RotateDirection() != 0f)) {
					isConditionalDone = true;
					return;
				} else if ((isIn == true && Time.time - isInTime < 10f)) {
					return;
				}
			}
			if (tutorialIcon != null && sketchTransform != null) {
				tutorialIcon.transform.position = sketchTransform.position + 1.2f * Vector3.up + 10f * CameraFollow.TowardsCamera (sketchTransform.position);
			}
			if (tutorialIcon == null && sketchTransform == null && FindObjectOfType<Sketch> () != null) {
				if (FindObjectOfType<Sketch>().sketchType == Sketch.SketchType.Ramp || FindObjectOfType<Sketch>().sketchType == Sketch.SketchType.Plank ) {
					tutorialIcon = Instantiate (iconPrefab);
					tutorialIcon.transform.rotation = iconPrefab.transform.rotation;
					sketchTransform = FindObjectOfType<Sketch> ().transform;
				}
			}
			if (sketchTransform == null && tutorialIcon != null) {
				Destroy (tutorialIcon);
				tutorialIcon = null;
			}
		} else if (tutorialIcon != null) {
			Destroy (tutorialIcon);
			tutorialIcon = null;
		}
	}
}
