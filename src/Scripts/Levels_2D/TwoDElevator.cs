/*
 * A one-shot switch target that switches the elevator paper. After 5.1 seconds it moves Samuel by
 * positionOffset, replaces the elevator paper with the final paper and switches the croc door.
 * ResetPuzzle undoes all of this when asked to go from done to not done, resetting the switch that
 * triggered it and both doors.
 */
using UnityEngine;
using System.Collections;

public class TwoDElevator : Switchable
{
    public Vector3 positionOffset;

    public SwitchableDoor elevatorPaper;
    public GameObject elevatorFinalPaper;

    public SwitchableDoor crocDoor;

    bool isDone;

    public LayerMask elevatorBackgroundCameraLayerMask;
    public Camera elevatorBackgroundCamera;

    void Start()
    {
        elevatorFinalPaper.SetActive(false);
    }

    public override void OnSwitch(Switch newSwitch)
    {
        if (!isDone)
        {
            isDone = true;
            lastSwitch = newSwitch;
            Samuel.samuelController.CanControl(false);
            elevatorPaper.OnSwitch(null);
            StartCoroutine(TeleportSam());
            elevatorBackgroundCamera.cullingMask = elevatorBackgroundCameraLayerMask.value;
        }
    }

    IEnumerator TeleportSam()
    {
        InkedUI.SetCanRestartCheckpoint(false);
        float count = 0;
        // Control is disabled again every frame, so nothing else can hand it back during the 5.1
        // seconds.
        while (count < 5.1f)
        {
            Samuel.samuelController.CanControl(false);
            yield return null;
            count += Time.deltaTime;
        }
        InkedUI.SetCanRestartCheckpoint(true);
        // Translate moves along Samuel's local axes by default.
        Samuel.samuelTran.Translate(positionOffset);
        Samuel.samuelController.CanControl(true);
        elevatorFinalPaper.SetActive(true);
        elevatorPaper.gameObject.SetActive(false);
        crocDoor.OnSwitch(null);
    }

    public void ResetPuzzle(bool newIsDone)
    {
        // Only a change from done to not done does anything; any other combination leaves the
        // state unchanged.
        if (isDone && !newIsDone)
        {
            isDone = false;
            if (lastSwitch != null)
            {
                lastSwitch.ResetSwitch();
            }
            elevatorPaper.gameObject.SetActive(true);
            elevatorPaper.ResetDoor(true);
            crocDoor.ResetDoor(true);
            elevatorFinalPaper.SetActive(false);
        }
    }

    public bool IsDone()
    {
        return isDone;
    }
}
