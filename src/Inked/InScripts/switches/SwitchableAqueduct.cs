/*
 * Toggles an aqueduct between its start rotation and finalRotationEuler, shaking the camera during
 * the move, and animates a water mesh in or out. Opening starts the water growing alongside the
 * rotation, while closing drains the water only after the rotation finishes. While on, Update
 * pushes every rigidbody in a box, except Samuel's, along world forward, harder for objects tagged
 * BluePlank. Each OnSwitch stops every running coroutine, including a water animation, before it
 * starts the opposite move.
 */
using UnityEngine;
using System.Collections;

public class SwitchableAqueduct : Switchable {

    public Vector3 finalRotationEuler;
    private Vector3 startRotationEuler;
    public float duration = 5f;
    public float shakeParam = 0.5f;
    private bool isOn;

    public Vector3 waterOnStartPosition;
    public Vector3 waterOffStartPosition;
    public Transform waterTransform;
    public WaterProjector waterProjector;
    private Vector3 waterStartPosition;
    private Vector3 waterStartScale;

    public Vector3 forceAreaPosition;
	public Vector3 forceAreaDimensions;

    void Start()
    {
        // World Euler angles, matching the world eulerAngles that OpenDoor and CloseDoor write.
        startRotationEuler = transform.eulerAngles;
        waterStartPosition = waterTransform.localPosition;
        waterStartScale = waterTransform.localScale;
        // The water starts hidden at zero scale; WaterOn grows it to the scale stored above.
        waterTransform.localScale = Vector3.zero;
    }

    void Update()
    {
        if (isOn == true)
        {
            // Nudge plank on path
            Collider[] cols = Physics.OverlapBox(transform.position + forceAreaPosition, forceAreaDimensions * 0.5f);
            foreach (Collider col in cols)
            {
                if (col.attachedRigidbody != null && col.attachedRigidbody != Samuel.samuelRigid)
                {
                    if (col.tag != "BluePlank")
                    {
                        // ForceMode.Acceleration ignores mass, so at 60 frames per second this
                        // adds an acceleration of 20 along world forward each frame; BluePlank
                        // gets 30.
                        col.attachedRigidbody.AddForce(20 * Vector3.forward * 60 * Time.deltaTime, ForceMode.Acceleration);
                    }
                    else
                    {
                        col.attachedRigidbody.AddForce(30 * Vector3.forward * 60 * Time.deltaTime, ForceMode.Acceleration);
                    }
                }
            }
        }
    }
    
    public override void OnSwitch(Switch newSwitch)
    {
        if (isOn == false)
        {
            StopAllCoroutines();
            CameraFollow.cameraFollow.BigShake(0f, 0f);

            StartCoroutine(OpenDoor());
        }
        else
        {
            StopAllCoroutines();
            CameraFollow.cameraFollow.BigShake(0f, 0f);

            StartCoroutine(CloseDoor());
        }

        // isOn flips even when a move is interrupted, so it tracks the last requested direction,
        // not the actual rotation.
        isOn = !isOn;

        // Remember last Switch
        if (newSwitch != null)
        {
            lastSwitch = newSwitch;
        }
    }

    public IEnumerator OpenDoor()
    {
        StartCoroutine(WaterOn());

        // No shake for zero-duration moves or within the first two seconds of play.
        if (duration != 0 && Time.time > 2f)
            CameraFollow.cameraFollow.BigShake(duration, shakeParam);

        float dur = duration;
        // A zero duration becomes one second, so the move still animates instead of dividing by
        // zero.
        if (duration == 0)
            dur = 1f;

        float i = 0f;

        while (i < 1f)
        {
            // i is advanced before lerping, so the last step can pass 1, and Vector3.Lerp clamps
            // it to the end angle.
            i += Time.deltaTime / dur;
            transform.eulerAngles = Vector3.Lerp(startRotationEuler, finalRotationEuler, i);

            // Steps once per physics step, where Time.deltaTime reads as the fixed step, so the
            // move takes about dur seconds.
            yield return new WaitForFixedUpdate();
        }

        CameraFollow.cameraFollow.BigShake(0f, 0f);
    }

    public IEnumerator CloseDoor()
    {
        // Unlike OpenDoor, this has no two-second startup check.
        if (duration != 0)
            CameraFollow.cameraFollow.BigShake(duration, shakeParam);

        float dur = duration;
        if (duration == 0)
            dur = 1f;

        float i = 0f;

        while (i < 1f)
        {
            i += Time.deltaTime / dur;
            transform.eulerAngles = Vector3.Lerp(finalRotationEuler, startRotationEuler, i);

            yield return new WaitForFixedUpdate();
        }

        CameraFollow.cameraFollow.BigShake(0f, 0f);
        
        // Water drains only after the aqueduct has fully turned back.
        StartCoroutine(WaterOff());
    }

    public IEnumerator WaterOn()
    {
        waterProjector.speed = 5f;

        // Only z is flattened, so the water grows and shrinks along its local z axis.
        Vector3 zeroScale = new Vector3(waterStartScale.x, waterStartScale.y, 0);
        

        float i = 0f;

        while (i < 1f)
        {
            // Water animations always take five seconds, independent of duration.
            i += Time.deltaTime / 5f;
            waterTransform.localPosition = Vector3.Lerp(waterOnStartPosition, waterStartPosition, i);
            waterTransform.localScale = Vector3.Lerp(zeroScale, waterStartScale, i);

            yield return null;
        }
    }

    public IEnumerator WaterOff()
    {
        waterProjector.speed = 0.1f;

        Vector3 zeroScale = new Vector3(waterStartScale.x, waterStartScale.y, 0);

        float i = 0f;

        while (i < 1f)
        {
            i += Time.deltaTime / 5f;
            waterTransform.localPosition = Vector3.Lerp(waterStartPosition, waterOffStartPosition, i);
            waterTransform.localScale = Vector3.Lerp(waterStartScale, zeroScale, i);

            yield return null;
        }
    }
}
