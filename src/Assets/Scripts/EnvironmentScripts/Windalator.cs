/*
 * Raises a platform while this fan is blown on, then lets it sink back unless Samuel has ridden it
 * to the top. OnBlow restarts the OnBlowIE coroutine, which drives the platform and the looping
 * sound's RPM parameter. isDone latches once the top is reached with Samuel up there, and
 * ResetWindalator sets or clears that state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Windalator : MonoBehaviour, IBlowable {

    public float platformMoveDuration = 3.0f;
    public float platformMoveUpSpeed = 1.0f;
    public float platformMoveDownSpeed = 0.5f;

    public Transform platformTransform;
    public Vector3 platformTopOffset;
    private Vector3 startPlatformPosition;

    [EventRef]
    public string soundClip = "event:/Inked/Act 2/Swamp/Misc/Wind platform";
    private FMOD.Studio.EventInstance soundEvent;
    private FMOD.Studio.ParameterInstance soundParam;

    private bool isDone;

    void Start() {
        startPlatformPosition = platformTransform.position;
        soundEvent = RuntimeManager.CreateInstance(soundClip);
        // The sound follows the parent object and its Rigidbody rather than this transform.
        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform.parent, transform.parent.GetComponent<Rigidbody>());
        soundEvent.getParameter("RPM", out soundParam);
        soundEvent.start();
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot) {
        // A fresh blow cancels any rise or descent in progress and starts the rise again from
        // wherever the platform is.
        StopAllCoroutines();
        soundParam.setValue(0f);
        if (!isDone) {
            StartCoroutine(OnBlowIE());
        }
    }

    public IEnumerator OnBlowIE() {
        soundParam.setValue(10f);
        // Inside loops that wait for WaitForFixedUpdate, Time.deltaTime is the fixed step, so this
        // runs for about platformMoveDuration seconds. With speed 1 and duration 3, the platform
        // climbs at most 3 units per blow.
        for (float i = 0f; i < platformMoveDuration; i += Time.deltaTime) {
            platformTransform.GetComponent<Rigidbody>().MovePosition(Vector3.MoveTowards(platformTransform.position, startPlatformPosition + platformTopOffset, platformMoveUpSpeed * Time.deltaTime));
            transform.Rotate(0, 360 * Time.deltaTime, 0);
            // Success needs the platform within 0.1 of the top and Samuel no more than 2 units
            // below this fan. The yield break leaves the platform up and skips the RPM reset
            // below.
            if (Vector3.Distance(platformTransform.position, startPlatformPosition + platformTopOffset) < 0.1f && 
                Samuel.samuelTran.position.y + 2f > transform.position.y) {
                isDone = true;
                yield break;
            }
            yield return new WaitForFixedUpdate();
        }
        soundParam.setValue(0f);
        while (Vector3.Distance(platformTransform.position, startPlatformPosition) > 0.1f) {
            platformTransform.position = Vector3.MoveTowards(platformTransform.position, startPlatformPosition, platformMoveDownSpeed * Time.deltaTime);
            transform.Rotate(0, 30 * Time.deltaTime, 0);
            yield return new WaitForFixedUpdate();
        }
    }

    public bool IsDone() {
        return isDone;
    }

    public void ResetWindalator(bool newIsDone) {
        StopAllCoroutines();
        soundParam.setValue(0f);
        isDone = newIsDone;
        if (!isDone) {
            platformTransform.GetComponent<Rigidbody>().MovePosition(startPlatformPosition);
        }
    }
}
