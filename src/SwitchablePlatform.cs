/*
 * After the first OnSwitch, Update moves the object back and forth indefinitely between its Start
 * position and that position plus finalPosition: out over duration seconds, a 0.5 s pause, back
 * over duration seconds, another 0.5 s pause. Further OnSwitch calls change nothing.
 */
using System.Collections;
using UnityEngine;

public class SwitchablePlatform : Switchable
{
    public float duration = 5f;
    public Vector3 finalPosition;
    private Vector3 startPosition;
    private bool isActive = false;
    /// <summary>
    /// Progress timer shared by all phases: a 0..1 fraction while moving, and seconds while
    /// pausing.
    /// </summary>
    private float i = 0f;
    /// <summary>
    /// 0 moves out, 1 pauses at the far end, 2 moves back, 3 pauses at the start.
    /// </summary>
    private int phase = 0;

    private void Start()
    {
        startPosition = transform.position;
    }

    public override void OnSwitch(Switch newSwitch)
    {
        isActive = true;
    }

    private void Update()
    {
        if(isActive)
        {
            if(phase == 0)
            {
                i += Time.deltaTime / duration;
                transform.position = Vector3.Lerp(startPosition, startPosition + finalPosition, i);
                // Vector3.Lerp clamps, so the frame that passes 1 leaves the platform exactly at
                // the end, and any overshoot of i is dropped; with duration 5 a full cycle takes
                // about 11 s.
                if (i > 1f)
                {
                    phase = 1;
                    i = 0f;
                }
            }
            else if(phase == 1)
            {
                i += Time.deltaTime;
                if (i > 0.5f)
                {
                    phase = 2;
                    i = 0f;
                }
            }
            else if(phase == 2)
            {
                i += Time.deltaTime / duration;
                transform.position = Vector3.Lerp(startPosition + finalPosition, startPosition, i);
                if (i > 1f)
                {
                    phase = 3;
                    i = 0f;
                }
            }
            else if(phase == 3)
            {
                i += Time.deltaTime;
                if (i > 0.5f)
                {
                    phase = 0;
                    i = 0f;
                }
            }
        }
    }

    private IEnumerator MovePlatform()
    {
        float i = 0f;
        while (true)
        {
            i = 0f;
            while (i <= 1f)
            {
                transform.position = Vector3.Lerp(startPosition, startPosition + finalPosition, i);
                i += Time.deltaTime / duration;
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForSeconds(0.5f);
            i = 0f;
            while (i <= 1f)
            {
                transform.position = Vector3.Lerp(startPosition + finalPosition, startPosition, i);
                i += Time.deltaTime / duration;
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
