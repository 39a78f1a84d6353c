/*
 * Plays a camera flyover once Samuel enters a box offset from this object, using a separate
 * demo-sized box in the demo. Control, drawing and restart are locked, and a quick eye blink hides
 * the camera's jump to targetTransform. After five seconds the camera slides back to Samuel and
 * everything is handed back. In the demo, the eyes then close and the demo end loads.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class GauntletFlyover : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    public Transform targetTransform;

    private Bounds triggerBounds;

    public Vector3 triggerDimensionsDemo = new Vector3(50f, 3f, 35f);

	// Use this for initialization
	void Start() {
        if (InkedDemo.IsDemo()) {
            triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensionsDemo);
        }
        else {
            triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        }

        StartCoroutine(CheckTrigger());
	}
	
    IEnumerator CheckTrigger() {
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            yield return null;
        }

        CameraFollow.cameraFollow.ToggleFollow(false);
        Samuel.samuelController.CanControl(false);

        InkedUI.SetCanRestartCheckpoint(false);
        InkedUI.ToggleCutsceneFade(true);

        DrawnObjects.DeleteAllObjects();
        Samuel.samuelController.CanDraw(false);

        Love.CryingOnFloor(true);

        yield return new WaitForSeconds(1);

        EyeBlink.CloseEyes(0.05f);

        yield return new WaitForSeconds(0.05f);

        CameraFollow.cameraFollow.transform.position = targetTransform.position;

        EyeBlink.OpenEyes(0.2f);



        yield return new WaitForSeconds(5f);

        while (Vector3.Distance(Samuel.samuelTran.position, CameraFollow.cameraFollow.transform.position) > 1) {

            // Moves at 50 units per second of smoothed frame time until the camera is within one
            // unit of Samuel; following then resumes from there.
            CameraFollow.cameraFollow.transform.position = Vector3.MoveTowards(CameraFollow.cameraFollow.transform.position, Samuel.samuelTran.position, 50f*Time.smoothDeltaTime);

            yield return null;
        }

        CameraFollow.cameraFollow.ToggleFollow(true);
        Samuel.samuelController.CanControl(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
        Samuel.samuelController.CanDraw(true);

        if (InkedDemo.IsDemo()) {
            // In the demo, control is taken away again right after being given, two seconds before
            // the eyes close and the demo end loads.
            Samuel.samuelController.CanControl(false);
            Samuel.samuelController.CanDraw(false);
            InkedUI.SetCanRestartCheckpoint(false);
            yield return new WaitForSeconds(2);

            EyeBlink.CloseEyes(0.2f);
            yield return new WaitForSeconds(0.5f);

            InkedDemo.LoadDemoEnd();
        }
    }
}
