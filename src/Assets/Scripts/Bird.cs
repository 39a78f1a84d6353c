using System.Collections;
using UnityEngine;

/// <summary>
/// A bird: its Animator's "fly" bool (set by the puzzles) makes it fly ahead at flySpeed unless it is
/// asleep ("sleep"); it sings (calls and its "sing" animation) and shows music notes (its particle system) for a given time.
/// </summary>
[RequireComponent(typeof(Animator))]
public class Bird : MonoBehaviour {

	public float flySpeed = 1f;

	[FMODUnity.EventRef]
	public string birdCallClip = "event:/Inked/General/Global objects and events/Birds/Bird call";

	private Animator myAnimator;
	private ParticleSystem notesParticles;

	void Awake () {
		myAnimator = GetComponent<Animator> ();
		notesParticles = GetComponentInChildren<ParticleSystem> ();
	}

	void Update () {
		if (myAnimator.GetBool ("fly") && !myAnimator.GetBool ("sleep")) {
			transform.position += flySpeed * transform.forward * Time.deltaTime;
		}
	}

	/// <summary>
	/// Sings for the given number of seconds: a call each second, with the singing animation.
	/// </summary>
	public void Sing (int duration) {
		StartCoroutine (SingIE (duration));
	}

	private IEnumerator SingIE (int duration) {
		myAnimator.SetBool ("sing", true);
		for (int i = 0; i < duration; i++) {
			FMODUnity.RuntimeManager.PlayOneShot (birdCallClip, transform.position);
			yield return new WaitForSeconds (1f);
		}
		myAnimator.SetBool ("sing", false);
	}

	/// <summary>
	/// Shows music notes above the bird for the given time.
	/// </summary>
	public IEnumerator SingNotes (float duration) {
		if (notesParticles != null) {
			notesParticles.Play ();
		}
		yield return new WaitForSeconds (duration);
		if (notesParticles != null) {
			notesParticles.Stop ();
		}
	}
}
