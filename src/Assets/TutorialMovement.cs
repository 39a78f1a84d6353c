/*
 * Runs once as a coroutine. If Samuel has moved less than 0.1 units after 7 seconds, an icon
 * follows him until move input arrives and for 3 seconds after that. In either case this object
 * then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class TutorialMovement : MonoBehaviour {
	public GameObject iconPrefab;

	IEnumerator Start(){
		Vector3 samStartPos = Samuel.samuelTran.position;
		yield return new WaitForSeconds (7f);
		if (Vector3.Distance (Samuel.samuelTran.position, samStartPos) < 0.1f) {
			GameObject tutorialIcon = (GameObject) Instantiate (iconPrefab);
			tutorialIcon.transform.rotation = iconPrefab.transform.rotation;
			while( InkedInput.GetMoveDirection() == Vector2.zero ) {
				tutorialIcon.transform.position = Samuel.samuelTran.position + 0.7f * Vector3.down + 10f * CameraFollow.TowardsCamera(Samuel.samuelTran.position);
				yield return null;
			}
			// The 3-second timer starts on the first frame with input, so the hint lingers briefly
			// after the player moves.
			float movementTime = Time.time;
			while (Time.time - movementTime < 3f) {
				tutorialIcon.transform.position = Samuel.samuelTran.position + 0.7f * Vector3.down + 10f * CameraFollow.TowardsCamera(Samuel.samuelTran.position);
				yield return null;
			}
			Destroy (tutorialIcon);
		}
		Destroy (gameObject);
	}
}
