/*
 * Records each rope Transform's child count in Start and treats any later change as that rope
 * breaking. A broken rope is marked -1 so it counts only once. Each break except the last eases
 * the object by middlePosition toward middleRotation over one second. The last break moves it by
 * finalPosition to finalRotation over two seconds and sets the flag IsBurnedDown returns. Both
 * moves are eased by InkedCurves.inkedCurves.fadeInSmoothSharp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RopeHeld : MonoBehaviour
{
    public Transform[] ropes;
    private int[] ropeSizes;
    private int ropesDestroyed;

    public float onRopeDestroyMovement;
    public Vector3 middlePosition;
    public Vector3 finalPosition;
    public Vector3 middleRotation;
    public Vector3 finalRotation;

    private bool isBurnedDown;

    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Desert/Bridge/Bridge hit";

    [FMODUnity.EventRef]
    public string soundClipRope = "event:/Inked/Act 2/Swamp/Gate/Rope snap";

    // Use this for initialization
    void Start ()
    {
        ropeSizes = new int[ropes.Length];
        for(int i=0; i < ropes.Length; i++)
        {
            ropeSizes[i] = ropes[i].childCount;
        }


    }
	
	// Update is called once per frame
	void Update ()
    {
		for(int i=0; i< ropes.Length; i++)
        {
            if(ropeSizes[i] != -1 && ropeSizes[i] != ropes[i].childCount)
            {
                ropeSizes[i] = -1;
                ropesDestroyed += 1;
                if (ropesDestroyed == ropes.Length)
                {
                    // This ends any middle move still running, so it does not compete with the
                    // fall for the transform.
                    StopAllCoroutines();
                    StartCoroutine(OnBridgeFall());
                }
                else
                {
                    StartCoroutine(OnRopeDestroyMovement());
                }
                FMODUnity.RuntimeManager.PlayOneShot(soundClipRope, Samuel.samuelTran.position);
            }
        }
	}

    public bool IsBurnedDown()
    {
        return isBurnedDown;
    }

    IEnumerator OnBridgeFall()
    {
        isBurnedDown = true;
        Quaternion startRot = transform.rotation;
        Quaternion endRot = Quaternion.Euler(finalRotation);
        Vector3 startPos = transform.position;
        Vector3 endPos = transform.position + finalPosition;
        float smoothParam = 0;
        float i = 0;

        while(i<1)
        {
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, endPos, smoothParam);
            transform.rotation = Quaternion.Lerp(startRot, endRot, smoothParam);
            yield return null;
            // The loop ends before the curve is evaluated at 1, so the rotation is set to endRot
            // afterward.
            i += Time.deltaTime/2;
        }
        transform.rotation = endRot;
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
    }

    IEnumerator OnRopeDestroyMovement()
    {
        Quaternion startRot = transform.rotation;
        Quaternion endRot = Quaternion.Euler(middleRotation);
        Vector3 startPos = transform.position;
        // The end position is relative to where the object is when the move starts, so each break
        // adds middlePosition again. The rotation target is an absolute world rotation.
        Vector3 endPos = transform.position + middlePosition;
        float smoothParam = 0;
        float i = 0;

        while (i < 1)
        {
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSharp.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, endPos, smoothParam);
            transform.rotation = Quaternion.Lerp(startRot, endRot, smoothParam);
            yield return null;
            i += Time.deltaTime;
        }
    }
}
