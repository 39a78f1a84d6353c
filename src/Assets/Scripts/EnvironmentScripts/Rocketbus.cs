/*
 * Drives a hovering bus that idles with a slow random spin, turns to face Samuel when he enters
 * its trigger box, then flies at him under physics. It crashes on impact or after a timeout.
 * CheckTrigger runs the whole flight as one coroutine, which OnTriggerEnter and BusCrash can end.
 * BusCrash then hands off to DestroyRocketbus to swap in a crashed model, dissolve and destroy the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Rocketbus : MonoBehaviour {

    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10.0f, 2.0f, 10.0f);
    private Bounds triggerBounds;
    /// <summary>
    /// This is the child named "dummy". It is aimed at Samuel with LookAt, and only its rotation is
    /// used as the steering target.
    /// </summary>
    private Transform dummyTransform;
    private bool isCrashed;
    private Rigidbody myRigidbody;

    public GameObject crashedBusPrefab;

    [EventRef]
    public string busCrashClip = "event:/Inked/Act 1/Bus/Bus crash";
    public GameObject[] invisibleOnCrash;

    private bool canBeDestroyed;

    void Start() {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        dummyTransform = transform.Find("dummy");
        myRigidbody = GetComponent<Rigidbody>();
        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger() {
        Vector3 randomRotation = Random.onUnitSphere;
        while (!triggerBounds.Contains(Samuel.samuelTran.position)) {
            transform.Rotate(randomRotation * 5f * Time.deltaTime);
            yield return null;
        }

        float smoothParam = 0f;
        Quaternion startRotation = transform.rotation;
        // Turns from the idle rotation toward Samuel over about one second, eased by the
        // fadeInSmoothSmooth curve. The aim is redone every frame because Samuel may move.
        for (float i = 0f; i < 1.0f; i += Time.deltaTime) {
            dummyTransform.LookAt(Samuel.samuelTran);
            smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
            transform.rotation = Quaternion.Lerp(startRotation, dummyTransform.rotation, smoothParam);
            yield return null;
        }

        myRigidbody.isKinematic = false;
        // While farther than 5 units, it turns at most 90 degrees per second and adds an
        // acceleration of 3 units per second squared along its nose each physics step.
        while (Vector3.Distance(Samuel.samuelTran.position, transform.position) > 5f) {
            dummyTransform.LookAt(Samuel.samuelTran);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, dummyTransform.rotation, 90 * Time.deltaTime);
            myRigidbody.AddForce(3*transform.forward, ForceMode.Acceleration);
            yield return new WaitForFixedUpdate();
        }
        // Once it has closed in, any collider can break it, and it crashes anyway 10 seconds
        // later.
        canBeDestroyed = true;
        yield return new WaitForSeconds(10f);
        BusCrash();
    }

    void OnTriggerEnter(Collider other) {
        // A kinematic bus is still idling or turning, so contacts are ignored until the chase
        // begins.
        if (isCrashed || myRigidbody.isKinematic) {
            return;
        }
        if (!canBeDestroyed) {
            if (other.gameObject.tag.Equals("Sphere") || other.gameObject.tag.Equals("Leaf") || other.gameObject.GetComponent<DrawnObject>() != null) {
                return;
            }
        }
        if (other.gameObject.tag.Equals("Player")) {
            Samuel.SamDie(SamuelDeathType.HardKick);
        } else if (!other.isTrigger) {
            BusCrash();
        }
    }

    public void BusCrash() {
        if (isCrashed) {
            return;
        }
        RuntimeManager.PlayOneShot(busCrashClip, transform.position);
        isCrashed = true;
        foreach (GameObject g in invisibleOnCrash) {
            g.SetActive(false);
        }
        GameObject newBus = (GameObject)Instantiate(crashedBusPrefab, transform.position, transform.rotation);
        // Parenting the crashed model to this bus means it is destroyed along with it.
        newBus.transform.SetParent(transform);
        StopAllCoroutines();
        StartCoroutine(DestroyRocketbus());
    }

    private IEnumerator DestroyRocketbus() {
        yield return new WaitForSeconds(3f);
        yield return StartCoroutine(InkedUtils.Dissolve(gameObject, 1f, 1f));
        Destroy(gameObject, 1f);
    }
}
