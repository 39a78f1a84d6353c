/*
 * Shows an interact icon while Samuel is within pushDistance and can be controlled. On the
 * interact press it turns him toward this object for half a second and then applies an impulse
 * pointing from him to the object. Control is taken from Samuel for the push and handed back when
 * the push ends, or from OnDestroy if the object is removed mid-push.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody))]
public class Pushable : MonoBehaviour {

    private GameObject interactIconGO;
    private InteractIcon interactIcon;

    public float pushDistance = 2f;
    public float pushForce = 500f;

    private float lastPush;

    void Start() {
		interactIconGO = (GameObject) Instantiate (InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0f, 1f, 0f), InkedPrefabs.inkedPrefabs.interactIconPrefab.transform.rotation);
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        interactIcon.parentTran = transform;

        interactIcon.EnableIcon(false, true);
    }

    void Update() {
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < pushDistance && Samuel.samuelController.CanControl()) {
            interactIcon.EnableIcon(true, true);
            if (InkedInput.InteractButtonDown()) {
                StartCoroutine(Push());
            }
        } else {
            interactIcon.EnableIcon(false, true);
        }
    }

    IEnumerator Push() {
        // Presses within 1 s of the previous push are ignored.
        if(Time.time - lastPush < 1f) {
            yield break;
        }

        Samuel.samuelController.CanControl(false);
        Samuel.PushObject();
        lastPush = Time.time;
        float i = 0.0f;
        while (i < 0.5f) {
            //Turn Samuel towards the point
            Vector3 towardSnapOn = transform.position - Samuel.samuelTran.position;
            Vector3 towardSnapOnLocal = Samuel.samuelTran.InverseTransformDirection(towardSnapOn);
            // Atan2 of the local x and z gives the signed yaw to the object in radians, so he
            // turns faster the further off-axis the object is; e.g. 0.5 rad at 60 fps rotates 3
            // degrees in that frame.
            float turnAmount = Mathf.Atan2(towardSnapOnLocal.x, towardSnapOnLocal.z);
            Samuel.samuelTran.Rotate(0, turnAmount * 360 * Time.deltaTime, 0);

            yield return null;
            i += Time.deltaTime;
        }

        // Range is checked again because Samuel or the object may have moved during the turn.
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < pushDistance) {
            GetComponent<Rigidbody>().AddForce(pushForce * ((transform.position - Samuel.samuelTran.position).normalized), ForceMode.Impulse);
        }

        Samuel.samuelController.CanControl(true);
    }

    void OnDestroy() {
        Destroy(interactIconGO);
        // Destroying the object ends the Push coroutine before it restores control, so control is
        // returned here when a push began within the last 0.55 s, which covers the 0.5 s turn.
        if(Time.time - lastPush < .55f) {
            Samuel.samuelController.CanControl(true);
        }
    }


}
