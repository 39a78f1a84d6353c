/*
 * Switches background music by player distance, with the static currentMusicArea marking the area
 * in charge and MusicSource's shared AudioSource playing the clip. When the player comes in range,
 * an area with a clip runs StartMusic: it stops the previous area, waits for that area to go
 * inactive, fades the source out, then waits 3 s plus startDelay and plays only if it is still
 * active and nothing is playing. An area without a clip just silences the music and clears its own
 * active flag.
 */
using UnityEngine;
using System.Collections;

public class MusicArea : MonoBehaviour
{
	public float range = 10.0f;
	public AudioClip musicClip;
	[Range(0.0f, 60.0f)]
	public float startDelay = 30.0f;
	[Range(1.0f, 60.0f)]
	public float loopDelay = 30.0f;
	public bool isLooping;
	public bool stopLast;

	public static MusicArea currentMusicArea;

	[HideInInspector]
	public bool isMusicAreaActive;

	bool isStopping;

	void Update()
	{
		if (!isMusicAreaActive)
		{			
			if (Vector3.Distance(transform.position, Samuel.samuelTran.position) < range)
			{
				isMusicAreaActive = true;
				isStopping = false;

				if (musicClip != null)
				{
					StartCoroutine(StartMusic());
				}
				else
				{
					if (currentMusicArea != null)
					{
						currentMusicArea.StopMusic(true);
					}
					else
					{
						MusicSource.musicSource.StopMusic();
					}

					currentMusicArea = this;
					isMusicAreaActive = false;
				}
			}
		}
	}

	IEnumerator StartMusic()
	{
		if (currentMusicArea != null && currentMusicArea != this)
		{
			currentMusicArea.StopMusic(stopLast);
			MusicArea oldArea = currentMusicArea;
			currentMusicArea = this;

			yield return new WaitForSeconds(3.0f);

			while (oldArea.isMusicAreaActive)
			{
				yield return new WaitForSeconds(1.0f);
			}
		}
		else
		{
			currentMusicArea = this;
		}

		MusicSource.musicSource.StopMusic();

		yield return new WaitForSeconds(3.0f);

		yield return new WaitForSeconds(startDelay);

		if (isMusicAreaActive && !MusicSource.audioSource.isPlaying)
		{
			StartCoroutine(PlayMusic());
		}
	}

	IEnumerator PlayMusic()
	{
		MusicSource.audioSource.clip = musicClip;
		MusicSource.audioSource.Play();

		yield return new WaitForSeconds(musicClip.length);

		// Each loop waits loopDelay + 1 s after the clip ends. With a 120 s clip and loopDelay 30,
		// plays start at 0, 151 and 302 s. A stop request ends the loop at the next gap and lets
		// the current play finish.
		while (isLooping)
		{
			yield return new WaitForSeconds(loopDelay + 1.0f);

			if (!isStopping)
			{
				MusicSource.audioSource.Play();
			}
			else
			{
				break;
			}

			yield return new WaitForSeconds(musicClip.length);
		}

		isMusicAreaActive = false;
	}

	public void StopMusic(bool stop)
	{
		isStopping = true;

		if (stop)
		{
			isMusicAreaActive = false;
			MusicSource.musicSource.StopMusic();
		}
	}
}
