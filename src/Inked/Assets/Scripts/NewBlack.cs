/*
 * Holds three coroutines for a pickup tied to charge 4. OnPickup points the camera at the object,
 * adds charge 4 and toggles it with the UI wheel, then sinks the object and returns the camera to
 * Samuel. OnSecondPickup only gives charge 4 and sinks the object; OnEmpty turns the collider back
 * on and raises it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewBlack : MonoBehaviour
{

    private bool isCollected;

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator OnPickup() {
        CameraFollow.cameraFollow.SetTarget(transform);
        CameraFollow.cameraFollow.SetCameraSize(9f);

        yield return new WaitForSeconds(1f);
        ObjectsScript.objectsScript.AddCharge(4);
        yield return new WaitForSeconds(1f);
        // Each ChargePlus(4) is paired with showing the wheel and each ChargeMinus(4) with hiding
        // it, half a second apart, and the sequence ends with the charge given after the wheel was
        // last hidden.
        ObjectsScript.objectsScript.ChargePlus(4);

        InkedUIWheel.ToggleWheel(true);

        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargeMinus(4);

        InkedUIWheel.ToggleWheel(false);

        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargePlus(4);

        InkedUIWheel.ToggleWheel(true);

        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargeMinus(4);

        InkedUIWheel.ToggleWheel(false);

        yield return new WaitForSeconds(0.5f);
        ObjectsScript.objectsScript.ChargePlus(4);

        // pomak rises by 0.5 per second, so the sink lasts about 2 s at 0.05 units per second; the
        // collider is turned off only after it ends.
        float pomak = 0f;
        while (pomak < 1f) {
            pomak += 0.5f * Time.deltaTime;
            transform.Translate(0.05f * Vector3.down * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }

        GetComponent<SphereCollider>().enabled = false;

        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);

        CameraFollow.cameraFollow.SetCameraSize(9f);

        yield return null;
    }

    private IEnumerator OnSecondPickup()
    {
        ObjectsScript.objectsScript.ChargePlus(4);

        float pomak = 0f;
        while (pomak < 1f) {
            pomak += 0.5f * Time.deltaTime;
            transform.Translate(0.05f * Vector3.down * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }

        GetComponent<SphereCollider>().enabled = false;
        yield return null;
    }

    private IEnumerator OnEmpty()
    {
        GetComponent<SphereCollider>().enabled = true;

        float pomak = 0f;
        while (pomak < 1f) {
            pomak += 0.5f * Time.deltaTime;
            transform.Translate(0.05f * Vector3.up * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }
}
