/*
 * Plays a fixed, timed bird scene as one coroutine started in Start. Three times birds[0] wakes
 * when the Samuel transform comes within 15 units and then drops back to sleep; the first time
 * Samuel is made to walk and the camera follows the bird. The flow then waits for OnSwitch to open
 * the feeder, after which the four birds hop, eat and sing in turn, with waits sized to the clips
 * q1, a1, q2, a2 and qa3, and finally fly off. birds needs at least four entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdFeederPuzzle : Switchable{

	public AudioClip q1;
	public AudioClip q2;
	public AudioClip a1;
	public AudioClip a2;
	public AudioClip qa3;
	public Bird[] birds;
	private bool isFeederOpen;

	void Start () {
		StartCoroutine (PuzzleFlow ());
	}

	private IEnumerator PuzzleFlow() {
		// Distance is polled every half second rather than every frame; the same 15-unit test
		// gates each of the three wake-ups.
		while (Vector3.Distance (birds [0].transform.position, Samuel.samuelTran.position) > 15f) {
			yield return new WaitForSeconds (0.5f);
		}
		// ForceWalk and the camera target are switched together and restored together 8 seconds
		// later, while the bird flies.
		Samuel.samuelController.ForceWalk (true);
		CameraFollow.cameraFollow.SetTarget (birds [0].transform);
		birds [0].GetComponent<Animator> ().SetBool ("sleep", false);
		birds [0].GetComponent<Animator> ().SetBool ("fly", true);
		yield return new WaitForSeconds (8f);
		Samuel.samuelController.ForceWalk (false);
		CameraFollow.cameraFollow.SetTarget (Samuel.samuelTran);
		yield return new WaitForSeconds (2f);
		birds [0].GetComponent<Animator> ().SetBool ("sleep", true);
		birds [0].GetComponent<Animator> ().SetTrigger ("fall");
		yield return new WaitForSeconds (2f);
		while (Vector3.Distance (birds [0].transform.position, Samuel.samuelTran.position) > 15f) {
			yield return new WaitForSeconds (0.5f);
		}
		Samuel.samuelController.ForceWalk (true);
		birds [0].GetComponent<Animator> ().SetBool ("sleep", false);
		yield return new WaitForSeconds (3f);
		Samuel.samuelController.ForceWalk (false);
		yield return new WaitForSeconds (4f);
		birds [0].GetComponent<Animator> ().SetBool ("sleep", true);
		birds [0].GetComponent<Animator> ().SetTrigger ("fall");
		yield return new WaitForSeconds (2f);
		while (Vector3.Distance (birds [0].transform.position, Samuel.samuelTran.position) > 15f) {
			yield return new WaitForSeconds (0.5f);
		}
		birds [0].GetComponent<Animator> ().SetBool ("sleep", false);
		yield return new WaitForSeconds (4.5f);
		birds [0].GetComponent<Animator> ().SetBool ("fly", false);
		birds [0].GetComponent<Animator> ().SetBool ("sleep", true);
		birds [0].GetComponent<Animator> ().SetTrigger ("fall");
		yield return new WaitForSeconds (2f);
		// Polled once a second; OnSwitch is the only place the flag is set and nothing clears it,
		// so a switch thrown earlier in the scene is still honoured here.
		while (!isFeederOpen) {
			yield return new WaitForSeconds (1f);
		}
		birds [0].GetComponent<Animator> ().SetBool ("sleep", false);
		birds [0].GetComponent<Animator> ().SetTrigger ("jumpForward");
		yield return new WaitForSeconds (0.6f);
		birds [0].GetComponent<Animator> ().SetTrigger ("jumpForward");
		yield return new WaitForSeconds (0.8f);
		birds [0].GetComponent<Animator> ().SetTrigger ("jumpRight");
		yield return new WaitForSeconds (0.8f);
		birds [0].GetComponent<Animator> ().SetTrigger ("jumpForward");
		yield return new WaitForSeconds (0.6f);
		birds [0].GetComponent<Animator> ().SetTrigger ("jumpForward");
		yield return new WaitForSeconds (0.6f);
		birds [0].GetComponent<Animator> ().SetTrigger ("jumpForward");
		yield return new WaitForSeconds (0.5f);
		birds [0].GetComponent<Animator> ().SetTrigger ("eat");
		yield return new WaitForSeconds (3f);
		// Sing gets the clip length cut to whole seconds, while SingNotes and the wait use the
		// exact length: a 6.8 s clip passes 6 to Sing but the flow waits 6.8 s.
		birds [0].Sing ((int)q1.length);
		StartCoroutine (birds [0].SingNotes (q1.length));
		yield return new WaitForSeconds (q1.length);
		birds [0].GetComponent<Animator> ().SetTrigger ("eat");
		birds [1].GetComponent<Animator> ().SetBool ("sleep", false);
		yield return new WaitForSeconds (2f);
		birds [1].Sing ((int)a1.length);
		StartCoroutine (birds [1].SingNotes (a1.length));
		yield return new WaitForSeconds (a1.length);
		birds [1].GetComponent<Animator> ().SetTrigger ("jumpForward");
		yield return new WaitForSeconds (0.6f);
		birds [1].GetComponent<Animator> ().SetTrigger ("jumpForward");
		birds [0].GetComponent<Animator> ().SetTrigger ("eat");
		yield return new WaitForSeconds (1f);
		birds [1].GetComponent<Animator> ().SetTrigger ("eat");
		yield return new WaitForSeconds (2);
		birds [0].Sing ((int)q2.length);
		StartCoroutine (birds [0].SingNotes (q2.length));
		// birds[1] joins 4 s after birds[0] and sings for q2.length - 5, so the next wait of
		// q2.length - 3 ends 1 s after birds[0]'s clip: with q2 at 10 s, birds[1] sings from 4 to
		// 9 and the a2 phrase starts at 11.
		yield return new WaitForSeconds (4);
		StartCoroutine (birds [1].SingNotes (q2.length - 5f));
		yield return new WaitForSeconds (q2.length - 5f + 2f);
		birds [0].Sing ((int)a2.length);
		StartCoroutine (birds [0].SingNotes (a2.length));
		StartCoroutine (birds [1].SingNotes (a2.length));
		birds [2].GetComponent<Animator> ().SetBool ("sleep", false);
		yield return new WaitForSeconds (0.7f);
		birds [3].GetComponent<Animator> ().SetBool ("sleep", false);
		yield return new WaitForSeconds (2f);
		birds [2].GetComponent<Animator> ().SetTrigger ("jumpRight");
		yield return new WaitForSeconds (0.7f);
		birds [3].GetComponent<Animator> ().SetTrigger ("jumpLeft");
		yield return new WaitForSeconds (0.7f);
		birds [2].GetComponent<Animator> ().SetTrigger ("jumpRight");
		birds [1].GetComponent<Animator> ().SetTrigger ("eat");
		yield return new WaitForSeconds (0.7f);
		birds [3].GetComponent<Animator> ().SetTrigger ("jumpForward");
		yield return new WaitForSeconds (0.6f);
		birds [2].GetComponent<Animator> ().SetTrigger ("jumpRight");
		birds [3].GetComponent<Animator> ().SetTrigger ("eat");
		yield return new WaitForSeconds (0.7f);
		birds [2].GetComponent<Animator> ().SetTrigger ("jumpForward");
		birds [0].GetComponent<Animator> ().SetTrigger ("eat");
		yield return new WaitForSeconds (0.7f);
		birds [2].GetComponent<Animator> ().SetTrigger ("eat");
		yield return new WaitForSeconds (3f);
		// The tiny staggers of 0.1, 0.03 and 0.05 s start all four birds on qa3 almost together;
		// only birds 0 and 1 also get Sing.
		birds [0].Sing ((int)qa3.length);
		StartCoroutine (birds [0].SingNotes (qa3.length));
		yield return new WaitForSeconds (0.1f);
		birds [1].Sing ((int)qa3.length);
		StartCoroutine (birds [1].SingNotes (qa3.length));
		yield return new WaitForSeconds (0.03f);
		StartCoroutine (birds [2].SingNotes (qa3.length));
		yield return new WaitForSeconds (0.05f);
		StartCoroutine (birds [3].SingNotes (qa3.length));
		// The wait is measured from the last bird's start, so the jumps begin 1 s after birds[3]
		// finishes.
		yield return new WaitForSeconds (qa3.length + 1);
		birds [0].GetComponent<Animator> ().SetTrigger ("jumpLeft");
		yield return new WaitForSeconds (0.5f);
		birds [1].GetComponent<Animator> ().SetTrigger ("jumpRight");
		yield return new WaitForSeconds (0.1f);
		birds [2].GetComponent<Animator> ().SetTrigger ("jumpLeft");
		yield return new WaitForSeconds (0.2f);
		birds [3].GetComponent<Animator> ().SetTrigger ("jumpRight");
		yield return new WaitForSeconds (1f);
		// flySpeed is set on all four birds before any fly flag goes on, so each takes off at the
		// same speed.
		birds [0].flySpeed = 3f;
		birds [1].flySpeed = 3f;
		birds [2].flySpeed = 3f;
		birds [3].flySpeed = 3f;
		birds [0].GetComponent<Animator> ().SetBool ("fly", true);
		yield return new WaitForSeconds (0.2f);
		birds [1].GetComponent<Animator> ().SetBool ("fly", true);
		yield return new WaitForSeconds (0.9f);
		birds [2].GetComponent<Animator> ().SetTrigger ("jumpLeft");
		birds [3].GetComponent<Animator> ().SetBool ("fly", true);
		yield return new WaitForSeconds (1f);
		birds [2].GetComponent<Animator> ().SetBool ("fly", true);
		yield return new WaitForSeconds (60f);
		Destroy (birds [0]);
		Destroy (birds [1]);
		Destroy (birds [2]);
		Destroy (birds [3]);
	}

	/// <summary>
	/// The Switch argument is ignored; any switch event opens the feeder.
	/// </summary>
	public override void OnSwitch(Switch newSwitch) {
		isFeederOpen = true;
	}

}
