/*
 * Unlocks a sketch type when the player first comes within `radius`: it maps the first set flag to
 * an index, activates that object or the turbine, and plays a reveal cue. OnPickup then locks
 * control and drawing and holds the camera on the object for five seconds. Except for turbines, it
 * sends the object off with the creator's paper animation, then returns the camera. Finally it
 * shows the UI wheel until InkedUIWheel.ActivateObject finishes with the same index before
 * releasing the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class NewObject : MonoBehaviour
{
    public bool isCube, isSphere, isRamp, isPlank, isBlower, isFire, isTurbine;
    bool isCollected;
    public float radius = 10f;

    [FMODUnity.EventRef]
    public string objectRevealClip = "event:/Inked/General/Cues/Object reveal cue";
    [FMODUnity.EventRef]
    public string handClip = "event:/Inked/General/Creator/Hands/Object paper moving";

    /// <summary>
    /// Stays -1 if no flag is set, in which case nothing is activated but the reveal and pickup
    /// sequence still run.
    /// </summary>
    int sketchTypeInt = -1;

    // Update is called once per frame
    void Update()
    {
        if(!isCollected && Vector3.Distance(Samuel.samuelTran.position, transform.position) < radius)
        {
            isCollected = true;
            if (isCube)
            {
                sketchTypeInt = 0;
                ObjectsScript.objectsScript.ActivateObject(0);
            }
            else if(isSphere)
            {
                sketchTypeInt = 1;
                ObjectsScript.objectsScript.ActivateObject(1);
            }
            else if (isRamp)
            {
                // Ramp maps to 3 and plank to 2, so the flag order here does not match the index
                // order.
                sketchTypeInt = 3;
                ObjectsScript.objectsScript.ActivateObject(3);
            }
            else if (isPlank)
            {
                sketchTypeInt = 2;
                ObjectsScript.objectsScript.ActivateObject(2);
            }
            else if(isBlower)
            {
                sketchTypeInt = 4;
                ObjectsScript.objectsScript.ActivateObject(4);
            }
            else if(isFire)
            {
                sketchTypeInt = 5;
                ObjectsScript.objectsScript.ActivateObject(5);
            }
            else if(isTurbine)
            {
                sketchTypeInt = 6;
                // The turbine uses its own activation call instead of ActivateObject, but still
                // records index 6 for the wheel.
                ObjectsScript.objectsScript.ActivateTurbine(true);
            }
            RuntimeManager.PlayOneShot(objectRevealClip, transform.position);
            StartCoroutine(OnPickup());
        }
    }

    IEnumerator OnPickup()
    {
        InkedUI.SetCanRestartCheckpoint(false);
        CameraFollow.cameraFollow.SetTarget(transform);
        CameraFollow.cameraFollow.SetCameraSize(9f);
        Samuel.samuelController.CanDraw(false);
        Samuel.samuelController.CanControl(false);
        yield return new WaitForSeconds(5f);

        if (!isTurbine)
        {
            // The int returned by CreatorArms.MovePaper picks the paper's exit direction in
            // MovePaper.
            int param = CreatorArms.MovePaper();
            StartCoroutine(MovePaper(param));
        }


        yield return new WaitForSeconds(1f);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();

        yield return new WaitForSeconds(2f);
        InkedUIWheel.ToggleWheel(true);
        // Waits for the wheel's own activation coroutine, so control returns only after it ends.
        yield return StartCoroutine(InkedUIWheel.ActivateObject(sketchTypeInt));
        InkedUIWheel.ToggleWheel(false);
        Samuel.samuelController.CanControl(true);
        Samuel.samuelController.CanDraw(true);
        InkedUI.SetCanRestartCheckpoint(true);
    }

    /// <summary>
    /// After a 0.85 s delay, slides the object by (45, 0, -25) when param is 2 and by (25, 0, 25)
    /// otherwise, over about one second. It then parks the object 1000 units below the origin
    /// instead of destroying it.
    /// </summary>
    IEnumerator MovePaper(float param)
    {
        RuntimeManager.PlayOneShot(handClip, transform.position);

        yield return new WaitForSeconds(0.85f);
        Vector3 startPos = transform.position;
        Vector3 endPos;

        if(param == 2f)
        {
            endPos = transform.position + new Vector3(45f, 0f, -25f);
        }
        else
        {
            endPos = transform.position + new Vector3(25f, 0f, 25f);
        }

        for (float i = 0f; i < 1f; i += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(startPos, endPos, i);
            yield return null;
        }
        transform.position = 1000f * Vector3.down;
    }

    public bool IsCollected()
    {
        return isCollected;
    }

    /// <summary>
    /// Lets other code mark the object collected or reset it, which enables or suppresses the
    /// proximity trigger in Update.
    /// </summary>
    public void SetCollected(bool newIsCollected)
    {
        isCollected = newIsCollected;
    }
}
