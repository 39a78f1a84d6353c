/*
 * Uses isOn to create one icon when Samuel enters a trigger box and destroy it when he leaves.
 * While it exists, the icon is moved with him every frame.
 */
using UnityEngine;

public class TutorialJump : MonoBehaviour {
	public GameObject iconPrefab;
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	Bounds triggerBounds;
	GameObject tutorialIcon;
	bool isOn;

	void Start(){
		triggerBounds = new Bounds (transform.position + triggerPosition, triggerDimensions);
	}

	void Update(){
		if (isOn == false && triggerBounds.Contains (Samuel.samuelTran.position) == true) {
			isOn = true;
			tutorialIcon = Instantiate (iconPrefab);
			tutorialIcon.transform.rotation = iconPrefab.transform.rotation;
		}else if (isOn == true && triggerBounds.Contains (Samuel.samuelTran.position) == false) {
			isOn = false;
			if (tutorialIcon != null) {
				Destroy (tutorialIcon);
				tutorialIcon = null;
			}
		}
		if (tutorialIcon != null) {
			// Places the icon 0.7 units below Samuel and 10 times along CameraFollow.TowardsCamera
			// from his position.
			tutorialIcon.transform.position = Samuel.samuelTran.position + 0.7f * Vector3.down + 10f * CameraFollow.TowardsCamera(Samuel.samuelTran.position);
		}		
	}
}
