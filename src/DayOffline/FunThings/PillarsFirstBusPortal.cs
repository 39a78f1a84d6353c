/*
 * Keeps the bus portal off until Samuel comes within distance of this object, then runs a short
 * cutscene. Control, drawing and restart are locked, drawn objects are cleared, and Samuel walks
 * to samTarget and turns around. The portal then starts, and everything is given back 5.5 seconds
 * later with the portal left on.
 */
using UnityEngine;
using System.Collections;

public class PillarsFirstBusPortal : MonoBehaviour {

    public float distance = 10f;

    public BusPortal busPortal;

    public Transform samTarget;

	// Use this for initialization
	void Start () {
        busPortal.ToggleIsWorking(false);

        StartCoroutine(CheckTrigger());
	}
	
    IEnumerator CheckTrigger() {
        while (Vector3.Distance(Samuel.samuelTran.position, transform.position) > distance) {
            yield return null;
        }

        Samuel.samuelController.CanControl(false);
        InkedUI.SetCanRestartCheckpoint(false);
        InkedUI.ToggleCutsceneFade(true);
        DrawnObjects.DeleteAllObjects();
        Samuel.samuelController.CanDraw(false);

        yield return StartCoroutine(Samuel.samuelController.MoveToPositionIE(samTarget.position, 1f));
        Samuel.GuardedTurn180();

        busPortal.ToggleIsWorking(true);
        yield return new WaitForSeconds(5.5f);

        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanDraw(true);

    }
}
