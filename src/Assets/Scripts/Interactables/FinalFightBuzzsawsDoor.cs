/*
 * Turns a door half a turn about its local Z axis, once, when something blows on it or when a
 * moving physics body hits it. Samuel, his hat and objects named footstepPlaceholder never set it
 * off. Both entry points set isDone before starting RotateDoor, so later triggers are ignored and
 * only one rotation coroutine ever runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalFightBuzzsawsDoor : MonoBehaviour, IBlowable
{
    private bool isDone;

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        if (isDone)
        {
            return;
        }
        isDone = true;
        StartCoroutine(RotateDoor());
    }

    void OnCollisionEnter(Collision collision)
    {
        if (isDone)
        {
            return;
        }
        if (collision.gameObject == Samuel.samuel || collision.gameObject == Samuel.hat || collision.gameObject.name == "footstepPlaceholder")
        {
            return;
        }
        if (collision.rigidbody != null)
        {
            // Only bodies moving faster than 0.05 units per second count, so resting contacts do
            // not open the door.
            if (collision.rigidbody.velocity.magnitude > 0.05f)
            {
                isDone = true;
                StartCoroutine(RotateDoor());
            }
        }
    }

    IEnumerator RotateDoor()
    {
        Quaternion startRotation = transform.localRotation;
        // Multiplying on the right applies the 180 degree turn about the door's own local Z axis
        // rather than its parent's.
        Quaternion endRotation = transform.localRotation * Quaternion.Euler(0, 0, 180);
        float i = 0;
        while (i < 1)
        {
            float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
            transform.localRotation = Quaternion.Lerp(startRotation, endRotation, smoothParam);
            yield return null;
            i += Time.deltaTime;
        }
        // i grows by frame time, so the turn takes about one second; this final assignment puts
        // the door exactly at the end pose if the last frame stopped short.
        transform.localRotation = Quaternion.Lerp(startRotation, endRotation, 1);
    }

    public bool IsDone()
    {
        return isDone;
    }
}
