/*
 * Plays a one-time plane event when Samuel first enters a box offset from this object. Both doors
 * switch, and for 10.1 seconds Samuel has no control and checkpoint restart is blocked; then both
 * are given back.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class TwoDSteamboat : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public SwitchableDoor planePaper;
    public SwitchableDoor invisibleDoor;

    private Bounds triggerBounds;
    /// <summary>
    /// Set once, so the trigger never fires twice.
    /// </summary>
    private bool isDoneTrigger;

	void Start () {
	    triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);	
	}
	
	void Update () {
        if (!isDoneTrigger && triggerBounds.Contains(Samuel.samuelTran.position)) {
            isDoneTrigger = true;
            StartCoroutine(FlyPlane());
        }
	}

    IEnumerator FlyPlane() {

        InkedUI.SetCanRestartCheckpoint(false);
        Samuel.samuelController.CanControl(false);
        planePaper.OnSwitch();
        invisibleDoor.OnSwitch();
        yield return new WaitForSeconds(10.1f);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanControl(true);
    }

}
