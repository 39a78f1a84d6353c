/*
 * After startDelay seconds, and once Tutorial.isActive is false, shows the first entry of tut and
 * hides it 5 seconds after the first move input.
 */
using UnityEngine;
using System.Collections;

public class TutorialStart : MonoBehaviour {
	public Tutorial[] tut;
	public float startDelay = 2;

	void Start() {
		StartCoroutine (ShowTutorial ());
	}

	IEnumerator ShowTutorial() {
		yield return new WaitForSeconds ( startDelay );
		while (Tutorial.isActive) {
			yield return null;
		}
		tut [0].Show ();
		while ( InkedInput.GetMoveDirection() == Vector2.zero ) {
			yield return null;
		}
		yield return new WaitForSeconds (5);
		tut [0].Hide ();
		yield return new WaitForSeconds (2);
	}
}
