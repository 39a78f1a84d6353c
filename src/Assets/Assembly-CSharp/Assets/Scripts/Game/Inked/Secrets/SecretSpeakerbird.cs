/*
 * Polls a cage door once per second and, the first time its progress exceeds 0.9, sets the speaker
 * bird's Animator "fly" bool and plays the freed-bird FMOD cue at this object. IsDone reports
 * whether that has happened.
 */
using UnityEngine;
using System.Collections;

public class SecretSpeakerbird : MonoBehaviour
{
	public Bird speakerBird;
	public SnapOnDoor door;

	bool isDone;

	[FMODUnity.EventRefAttribute]
	public string birdFreeClip = "event:/Inked/General/Global objects and events/Birds/Bird freed from cage";

	void Start()
	{
		StartCoroutine(CheckDoor());
	}

	IEnumerator CheckDoor()
	{
		//Check where door is and that it's not done, else do nothing.
		while (!isDone)
		{
			if (door.GetProgress() > 0.9f)
			{
				isDone = true;

				speakerBird.GetComponent<Animator>().SetBool("fly", true);

				FMODUnity.RuntimeManager.PlayOneShot(birdFreeClip, transform.position);
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	public bool IsDone()
	{
		return isDone;
	}
}
