/*
 * Spawns a bus whenever Samuel comes within range, sends it toward a target point and animates a
 * gate open and shut around its departure. Update starts the CreateBus coroutine. isCreating
 * blocks a second spawn until the gate has closed, and currentBus blocks one until the previous
 * bus object is gone. ToggleIsWorking switches spawning off or on, and the getters report the
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class BusPortal : MonoBehaviour {

    public Transform startTran;
    public Transform finalTran;
    public Transform gate;
    public Vector3 finalGatePos;
    public float distance = 10;
    private GameObject currentBus;
    private bool isCreating;
    [EventRef]
    public string soundClipOpening = "event:/Inked/Act 1/Bus/Garage door opening";
    [EventRef]
    public string soundClipClosing = "event:/Inked/Act 1/Bus/Garage door closing";

    public float disableColliderDuration = 1.15f;

    private bool isWorking = true;

    void Update() {
        // All four conditions must hold. A destroyed GameObject compares equal to null in Unity,
        // so a new bus is made only once the last one has been destroyed.
        if (isWorking && !isCreating && currentBus == null && Vector3.Distance(Samuel.samuelTran.position, transform.position) < distance) {
            isCreating = true;
            StartCoroutine(CreateBus());
        }
    }

    private IEnumerator CreateBus() {
        currentBus = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.busPrefab, startTran.position, startTran.rotation);
        // The collider delay runs as a coroutine on the Bus component rather than on this portal.
        currentBus.GetComponent<Bus>().StartCoroutine(currentBus.GetComponent<Bus>().DisableColliders(disableColliderDuration));
        currentBus.GetComponent<Bus>().StartBus(finalTran.position, true);
        RuntimeManager.PlayOneShot(soundClipOpening, transform.position);
        float i = 0f;
        while (i < 1f) {
            i += Time.deltaTime;
            // Squashes the gate's Y scale from 1 to 0 over about one second. Lerp clamps i, so the
            // last frame lands exactly at zero height.
            gate.localScale = Vector3.Lerp(Vector3.one, new Vector3(1f, 0f, 1f), i);
            yield return null;
        }

        // Opening, a two-second hold and closing take about four seconds in total before
        // isCreating is cleared.
        yield return new WaitForSeconds(2f);
        RuntimeManager.PlayOneShot(soundClipClosing, transform.position);

        i = 0f;
        while (i < 1f) {
            i += Time.deltaTime;
            gate.localScale = Vector3.Lerp(new Vector3(1f, 0f, 1f), Vector3.one, i);
            yield return null;
        }
        isCreating = false;
    }

    public void ToggleIsWorking(bool newIsWorking) {
        isWorking = newIsWorking;
    }

    public bool IsWorking() {
        return isWorking;
    }

    public bool IsCreating() {
        return isCreating;
    }

    public GameObject GetCurrentBus() {
        return currentBus;
    }

    /// <summary>
    /// A bus still alive when the portal is removed is made to crash rather than left running.
    /// </summary>
    private void OnDestroy() {
        if (currentBus != null) {
            currentBus.GetComponent<Bus>().BusCrash();
        }
    }
}
