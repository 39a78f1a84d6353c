/*
 * Runs the pickup sequence for an ink charge blob that the player walks into. A looping FMOD
 * absorb sound starts at the blob's position on Start, and Update switches its "Absorption"
 * parameter to 1 once the player comes within `distance`. The OnPickup coroutine then locks
 * checkpoint restarts, player drawing and (optionally) the camera for about 6.5 seconds. During
 * that time it clears all drawn objects, plays coloured particles, adds the charge and saves, and
 * flashes the charge counter. FadeOutInkBlob runs inside that timeline to shrink and fade the blob
 * and then disable its colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Rewired;

public class NewCharge : MonoBehaviour
{
    /// <summary>
    /// Set once on pickup or by RemoveBlob, so the proximity check in Update fires at most once per
    /// blob.
    /// </summary>
    bool isCollected;

    [FMODUnity.EventRef]
    public string absorbClip = "event:/Inked/General/Object creation and absorption/Ink pulse and absorption";
    /// <summary>
    /// Created and started in Start and kept alive until OnDestroy stops and releases it.
    /// </summary>
    FMOD.Studio.EventInstance absorbEvent;
    FMOD.Studio.ParameterInstance absorbParam;

    /// <summary>
    /// Only the first flag in the order green, red counts for colour; blue is the default. isBlue
    /// is read again only to hide the renderer at the end.
    /// </summary>
    public bool isBlue, isRed, isGreen;
    public float distance = 5f;

    public bool zoomOut = true;
    // Start is called before the first frame update
    void Start()
    {
        // The sound is positioned once from the blob's transform, so moving the blob later does
        // not move the sound.
        FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
        attributes.position.x = transform.position.x;
        attributes.position.y = transform.position.y;
        attributes.position.z = transform.position.z;
        absorbEvent = RuntimeManager.CreateInstance(absorbClip);
        absorbEvent.set3DAttributes(attributes);
        absorbEvent.getParameter("Absorption", out absorbParam);
        // Starts at 0 (not absorbed); Update raises it to 1 at the moment of pickup.
        absorbParam.setValue(0);
        absorbEvent.setParameterValue("Vol", 3f);
        absorbEvent.start();
    }

    // Update is called once per frame
    void Update()
    {
        
        if(!isCollected && Vector3.Distance(Samuel.samuelTran.position, transform.position) < distance)
        {
            isCollected = true;
            absorbParam.setValue(1);
            StartCoroutine(OnPickup());
        }
    }

    /// <summary>
    /// Timeline after pickup: 0 s lock and clear, 1 s fade starts, 2 s loop particle plus AddCharge
    /// and save, 3.2 s projectile, and 4.0 to 6.5 s four plus and three minus counter calls before
    /// everything is unlocked.
    /// </summary>
    IEnumerator OnPickup()
    {
        // The same 0/1/2 value is the sketch type index passed to AddCharge, CreateProjectile and
        // the Charge calls. For example, isRed alone gives 2, while isGreen with isRed gives 1.
        int color = 0;

        if (isGreen)
        {
            color = 1;
        }
        else if (isRed)
        {
            color = 2;
        }

        // Checked as a pair with the true call at the end, so a checkpoint restart cannot
        // interrupt the sequence.
        InkedUI.SetCanRestartCheckpoint(false);

        if (zoomOut)
        {
            CameraFollow.cameraFollow.SetTarget(transform);
            CameraFollow.cameraFollow.SetCameraSize(9f);
        }
        Samuel.samuelController.ForceWalk(true);
        Samuel.samuelController.CanDraw(false);
        ObjectsScript.objectsScript.DeleteAllBlue();
        ObjectsScript.objectsScript.DeleteAllGreen();
        ObjectsScript.objectsScript.DeleteAllRed();

        // Placed 10 units toward the camera so it renders in front of the blob; blue keeps the
        // prefab's own colour.
        GameObject particle1 = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.inkChargePickupParticlePrefab, transform.position + 10f * CameraFollow.TowardsCamera(transform.position), Quaternion.identity);

        if(color == 1)
        {
            particle1.GetComponent<ParticleSystem>().startColor = new Color(0f, 0.5f, 0f, 1f);
        }
        else if(color == 2)
        {
            particle1.GetComponent<ParticleSystem>().startColor = new Color(0.5f, 0f, 0f, 1f);
        }

        yield return new WaitForSeconds(1f);
        // Started rather than awaited, so the two-second fade overlaps the waits that follow.
        StartCoroutine(FadeOutInkBlob());

        yield return new WaitForSeconds(1f);
        GameObject particle2 = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.inkChargePickupLoopParticlePrefab, transform.position + 20f * CameraFollow.TowardsCamera(transform.position) + new Vector3(0.4f, 0f, 0.5f), Quaternion.identity);

        if (color == 1)
        {
            particle2.GetComponent<ParticleSystem>().startColor = new Color(0f, 0.5f, 0f, 1f);
        }
        else if (color == 2)
        {
            particle2.GetComponent<ParticleSystem>().startColor = new Color(0.5f, 0f, 0f, 1f);
        }

        ObjectsScript.objectsScript.AddCharge(color);
        InkedSaveLoad.SaveLocal();

        yield return new WaitForSeconds(1.2f);
        // The loop particle may already be destroyed by the time this runs, so the projectile is
        // only launched from it if it still exists.
        if (particle2 != null)
        {
            ObjectCreationProjectile.CreateProjectile(color, particle2.transform.position, false, 0f);
        }

        // The counter is alternately bumped and lowered every 0.5 s so it flashes, ending on a
        // plus call.
        yield return new WaitForSeconds(0.8f);
        ObjectsScript.objectsScript.ChargePlusInstant(color);
        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargeMinus(color);

        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargePlusInstant(color);
        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargeMinus(color);

        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargePlusInstant(color);
        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargeMinus(color);

        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargePlusInstant(color);

        if (zoomOut)
        {
            CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
            CameraFollow.cameraFollow.ResetCameraSize();
        }
        Samuel.samuelController.ForceWalk(false);
        Samuel.samuelController.CanDraw(true);

        if(isBlue)
        {
            // Only blue blobs have their renderer hidden here; the fade has already made every
            // blob transparent.
            GetComponent<Renderer>().enabled = false;
        }
        InkedUI.SetCanRestartCheckpoint(true);
    }

    /// <summary>
    /// pomak grows by 0.5 × deltaTime per step until it reaches 1, about two seconds of accumulated
    /// time. Scale goes from 1× to 0.5× and alpha from 1 to 0; for example, at pomak 0.5 the scale
    /// is 0.75 and alpha is 0.5.
    /// </summary>
    IEnumerator FadeOutInkBlob()
    {
        Vector3 startScale = transform.localScale;
        Color color = GetComponent<Renderer>().material.color;
        float pomak = 0f;
        while (pomak < 1f)
        {
            pomak += 0.5f * Time.deltaTime;
            transform.localScale = (1f - pomak / 2f) * startScale;
            color = new Color(color.r, color.g, color.b, 1f - pomak);
            GetComponent<Renderer>().material.color = color;
            yield return new WaitForFixedUpdate();
        }
        // Colliders are turned off only after the fade completes; the BoxCollider is optional.
        GetComponent<SphereCollider>().enabled = false;
        if (GetComponent<BoxCollider>() != null)
        {
            GetComponent<BoxCollider>().enabled = false;
        }
    }

    public bool IsCollected()
    {
        return isCollected;
    }

    /// <summary>
    /// Marks the blob collected without playing the sequence, nudges it 0.1 units down, and
    /// deactivates it.
    /// </summary>
    public void RemoveBlob()
    {
        isCollected = true;
        transform.Translate(0.05f * Vector3.down * 2f);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if(absorbEvent != null)
        {
            absorbEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            absorbEvent.release();
        }
    }
}
