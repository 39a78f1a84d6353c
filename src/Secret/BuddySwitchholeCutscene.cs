/*
 * Has Buddy push a sphere as a short cutscene. The spawn trigger places Buddy at checkpoint 0. The
 * second trigger locks player control, frames the camera on this object and has Buddy push until
 * checkpoint 1, after which the sphere is left to physics. Control, fade, restart and camera come
 * back at the end of BuddyPush; CancelBuddyAction restores only the camera and stops the push.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddySwitchholeCutscene : MonoBehaviour
{
    public Transform buddyCheckpoints;
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Vector3 spawnTriggerPosition;
    public Vector3 spawnTriggerDimensions;
    public Rigidbody sphereRigid;

    Bounds triggerBounds;
    Bounds spawnBounds;
    bool isDoneTrigger;

    private void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        spawnBounds = new Bounds(transform.position + spawnTriggerPosition, spawnTriggerDimensions);

        foreach (MeshRenderer renderer in buddyCheckpoints.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.enabled = false;
        }
    }

    private void Update()
    {
        if (!isDoneTrigger && spawnBounds.Contains(Samuel.samuelTran.position))
        {
            isDoneTrigger = true;
            StartCoroutine(BuddyPush());
        }
    }

    IEnumerator BuddyPush()
    {
        Buddy.CancelBuddyAction();
        Buddy.cancelBuddyAction += CancelBuddyAction;
        Buddy.Teleport(buddyCheckpoints.GetChild(0).position);

        // Checked every frame rather than once per second.
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }
        Samuel.samuelController.CanControl(false);
        Samuel.samuelController.CanDraw(false);
        InkedUI.ToggleCutsceneFade(true);
        InkedUI.SetCanRestartCheckpoint(false);
        // The camera centres on this object at size 9 for the push and returns to Samuel at its
        // default size before Buddy walks off.
        CameraFollow.cameraFollow.SetTarget(transform);
        CameraFollow.cameraFollow.SetCameraSize(9.0f);
        yield return new WaitForSeconds(2.0f);
        Buddy.SpherePush(true);
        // The sphere becomes physics-driven as the push starts and stays that way.
        sphereRigid.isKinematic = false;
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(1).position, 0.2f));
        Buddy.SpherePush(false);
        yield return new WaitForSeconds(2.0f);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
        yield return StartCoroutine(Buddy.MoveToPosition(buddyCheckpoints.GetChild(2).position, 1.0f));

        Buddy.Teleport(new Vector3(5000, 0, 0));
        Buddy.cancelBuddyAction -= CancelBuddyAction;
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        InkedUI.ToggleCutsceneFade(false);
        InkedUI.SetCanRestartCheckpoint(true);
    }

    void CancelBuddyAction()
    {
        StopAllCoroutines();
        Buddy.Teleport(new Vector3(5000, 0, 0));
        Buddy.SpherePush(false);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }

    void OnDestroy()
    {
        Buddy.cancelBuddyAction -= CancelBuddyAction;
    }
}
