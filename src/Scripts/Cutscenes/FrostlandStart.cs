/*
 * Decides, one tenth of a second after load, whether to play a short arrival scene or to jump
 * straight to its end state. If Samuel is within 10 units of this object, the player is locked
 * out, a horn plays 2 seconds in, and control returns 9 seconds in. Otherwise the boat trigger is
 * marked as switched and the boat door is opened almost instantly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class FrostlandStart : MonoBehaviour
{
	[Header("Skip to end bounds")]
	public SwitchAreatrigger triggerBoat;
	public SwitchableDoor boat;

	[EventRef]
	public string soundClip = "event:/Inked/Act 2/Desert/Desert boat/Desert boat horn";

	void Start()
	{
		StartCoroutine(FrostlandStartIE());
	}

	IEnumerator FrostlandStartIE()
	{
		// The short delay means the distance test reads Samuel's position a few frames after Start
		// rather than at Start itself.
		yield return new WaitForSeconds(0.1f);

		if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < 10f)
		{
			Samuel.samuelController.CanControl(false);
			InkedUI.ToggleCutsceneFade(true);
			InkedUI.SetCanRestartCheckpoint(false);
			DrawnObjects.DeleteAllObjects();

			yield return new WaitForSeconds(2f);

			RuntimeManager.PlayOneShot(soundClip, Samuel.samuelTran.position);

			yield return new WaitForSeconds(7f);

			Samuel.samuelController.CanControl(true);
			InkedUI.ToggleCutsceneFade(false);
			InkedUI.SetCanRestartCheckpoint(true);
		}
		else
		{
			// Skip path: it flags the trigger as already used and shrinks the open time to 0.001
			// seconds, so the door snaps open. No Switch object exists here, so null is passed.
			triggerBoat.isSwitched = true;
			boat.openDuration = 0.001f;
			boat.OnSwitch(null);
		}
	}

}
