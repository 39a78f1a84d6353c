/*
 * Inside a trigger box, shows an icon above a BlueObject found in the scene and counts cancel
 * presses made while the icon exists. After neededDeleteCount presses (3 by default), the icon and
 * this tutorial are destroyed.
 */
using UnityEngine;

public class TutorialObjectDelete : MonoBehaviour {
	public GameObject iconPrefab;
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	public int neededDeleteCount = 3;
	Bounds triggerBounds;
	GameObject tutorialIcon;
	Transform drawnTransform;
	int deleteCount;
	bool isDone;

	void Start(){
		triggerBounds = new Bounds (transform.position + triggerPosition, triggerDimensions);
	}

	void Update(){
		if (tutorialIcon != null) {
			if (InkedInput.CancelButtonDown()) {
				deleteCount++;
				// The check runs at each press, so isDone is set exactly when the count reaches
				// the target and then stays set.
				if (deleteCount == neededDeleteCount) {
					isDone = true;
				}
			}
		}
		if (triggerBounds.Contains (Samuel.samuelTran.position) == true) {
			if (tutorialIcon != null && drawnTransform != null) {
				tutorialIcon.transform.position = drawnTransform.position + 1.4f * Vector3.up + 10f * CameraFollow.TowardsCamera (drawnTransform.position);
			}
			if (tutorialIcon == null && drawnTransform == null && FindObjectOfType<BlueObject> () != null) {
				tutorialIcon = Instantiate (iconPrefab);
				tutorialIcon.transform.rotation = iconPrefab.transform.rotation;
				drawnTransform = FindObjectOfType<BlueObject> ().transform;
			}
			// Under Unity's equality rules, a destroyed BlueObject compares equal to null, so the
			// icon is removed and a later frame can pick another BlueObject.
			if (drawnTransform == null && tutorialIcon != null) {
				Destroy (tutorialIcon);
				tutorialIcon = null;
			}
		} else if (tutorialIcon != null) {
			Destroy (tutorialIcon);
			tutorialIcon = null;
		}
		if (isDone) {
			if (tutorialIcon != null) {
				Destroy (tutorialIcon);
				tutorialIcon = null;
			}
			Destroy (gameObject);
		}
	}
}
