/*
 * Moves music forward on the first two switch activations and ignores any later ones. The first
 * sets "End" on the first emitter and starts the second emitter 2 seconds later. The second sets
 * "Strip" on the second emitter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD;
using FMODUnity;
using FMOD.Studio;

public class UndergroundKeyMusicSwitch : Switchable
{
	public StudioEventEmitter eventEmitter1;
	public StudioEventEmitter eventEmitter2;

	private bool isDone1;
	private bool isDone2;

	public override void OnSwitch(Switch newSwitch)
	{
		if (!isDone1)
		{
			isDone1 = true;

			StartCoroutine(PlayMusic1());
		}
		else if (!isDone2)
		{
			isDone2 = true;

			eventEmitter2.SetParameter("Strip", 5f);
		}
	}

	IEnumerator PlayMusic1()
	{
		eventEmitter1.SetParameter("End", 5f);

		yield return new WaitForSeconds(2f);

		eventEmitter2.Play();
	}
}
