/*
 * Publishes this object and its AudioSource through static fields set in Awake, so callers need
 * Awake to have run first. IEStopMusic fades the volume linearly to zero over 2 s (0.5 per
 * second), stops playback, and restores the old volume for the next clip.
 */
using UnityEngine;
using System.Collections;

public class MusicSource : MonoBehaviour
{
	public static AudioSource audioSource;
	public static MusicSource musicSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		musicSource = this;
	}

	public void StopMusic()
	{
		StartCoroutine(IEStopMusic());
	}

	public static void PauseMusic()
	{
		audioSource.Pause();
	}

	public static void UnpauseMusic()
	{
		audioSource.UnPause();
	}

	IEnumerator IEStopMusic()
	{
		float oldVolume = audioSource.volume;

		float i = 0.0f;
		while (i < 1.0f)
		{
			i += 0.5f * Time.deltaTime;
			audioSource.volume = (1.0f - i) * oldVolume;
			yield return null;
		}

		audioSource.Stop();
		audioSource.volume = oldVolume;
	}
}
