/*
 * Plays the desert hat cutscene once Sam enters a trigger box. The cutscene body and rig start
 * hidden. On entry, the coroutine fades in cutscene mode, clears drawn objects and takes away
 * control, drawing and checkpoint restarts. After one second it moves this object to Sam and swaps
 * the player for the cutscene model while the animation trigger plays. After 12.1 seconds it
 * places Sam where the rig ended and gives everything back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertHatBlowCutscene : MonoBehaviour
{
	public Vector3 triggerPosition;
	public Vector3 triggerDimensions;
	
	public GameObject cutsceneSamuelBody;
    public GameObject cutsceneSamuelRig;
	private Bounds triggerBounds;

	void Start()
	{
		cutsceneSamuelBody.SetActive(false);
		cutsceneSamuelRig.SetActive(false);
		triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
		StartCoroutine(CheckTrigger());
	}

	private IEnumerator CheckTrigger()
	{
		// Polled each frame, so the cutscene starts on the first frame Sam's position is inside
		// the box.
		while (!triggerBounds.Contains(Samuel.samuelTran.position))
		{
			yield return null;
		}

		InkedUI.ToggleCutsceneFade(true);
		InkedUI.SetCanRestartCheckpoint(false);
		DrawnObjects.DeleteAllObjects();
		Samuel.samuelController.CanDraw(false);
		Samuel.samuelController.CanControl(false);
		yield return new WaitForSeconds(1f);

		// Moving this object onto Sam makes the animation play from his current spot.
		transform.position = Samuel.samuelTran.position;
		Samuel.SetSamuelVisible(false);
		cutsceneSamuelBody.SetActive(true);
        cutsceneSamuelRig.SetActive(true);
        GetComponent<Animator>().SetTrigger("Act2DesertWindblow");
        yield return new WaitForSeconds(12.1f);

		// Sam's hat stays hidden once he is visible again.
		Samuel.hat.SetActive(false);
        // Copy cutscene end position x/z to Sam, y from Sam
        Vector3 newPosition = cutsceneSamuelRig.transform.GetChild(0).position;
        // Keeping Sam's own height leaves his vertical placement unchanged while X and Z follow
        // the rig.
        newPosition.y = Samuel.samuelTran.position.y;
        Samuel.samuelTran.position = newPosition;
        Samuel.SetSamuelVisible(true);
		cutsceneSamuelBody.SetActive(false);
        cutsceneSamuelRig.SetActive(false);
		InkedUI.ToggleCutsceneFade(false);
		InkedUI.SetCanRestartCheckpoint(true);
		Samuel.samuelController.CanDraw(true);
		Samuel.samuelController.CanControl(true);
	}
}
