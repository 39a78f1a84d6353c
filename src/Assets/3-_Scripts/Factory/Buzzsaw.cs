/*
 * Moves a spinning saw back and forth between its start position and an offset, and cuts objects
 * that touch it. A looping coroutine drives the travel, while Update adds a constant spin. Trigger
 * contacts go through ProcessCollider. It kills Samuel outright and claims at most one ramp,
 * turbine or blue object at a time in cutDrawnObject. While that slot is filled the saw slows
 * down, and DestroyDrawnObject deletes the object and frees the slot after a delay. ResetBuzzsaw
 * cancels all of this and restarts travel from the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Buzzsaw : MonoBehaviour
{
    public float waitTime;
    public float speed = 1f;
    public Vector3 positionOffset;
    public Vector3 rotationOffset;

    private Vector3 startPos;
    /// <summary>
    /// Single cutting slot. It is non-null from the moment an object is claimed until about 1.5 s
    /// later, which blocks any second claim and keeps the saw slow meanwhile.
    /// </summary>
    private GameObject cutDrawnObject;

    private void Start()
    {
        startPos = transform.position;
        StartCoroutine(MoveSaw());
    }

    private void Update()
    {
        // rotationOffset is in degrees per second on each axis, scaled by frame time.
        transform.Rotate(rotationOffset * Time.deltaTime);
    }

    private IEnumerator MoveSaw()
    {
        while (true)
        {
            while (transform.position != startPos + positionOffset)
            {
                float speedParam = 1f;
                if (cutDrawnObject != null)
                {
                    // Multiplying by this cancels speed, so a cutting saw moves 0.1 units per
                    // second. With speed 2 the factor is 0.05 and the step is 2 * 0.05 = 0.1 per
                    // second.
                    speedParam = 0.1f / speed;
                }
                transform.position = Vector3.MoveTowards(transform.position, startPos + positionOffset, speed * speedParam * Time.deltaTime);
                yield return null;
            }

            // Pause at the far end, and below at the start, before reversing.
            yield return new WaitForSeconds(waitTime);
            while (transform.position != startPos)
            {
                float speedParam = 1f;
                if (cutDrawnObject != null)
                {
                    speedParam = 0.1f / speed;
                }
                transform.position = Vector3.MoveTowards(transform.position, startPos, speed * speedParam * Time.deltaTime);
                yield return null;
            }

            yield return new WaitForSeconds(waitTime);
        }
    }

    private IEnumerator DestroyDrawnObject(GameObject go)
    {
        // The object is checked again after the delay because it may have been destroyed
        // meanwhile.
        yield return new WaitForSeconds(0.5f);
        if (go != null && go.tag != "Untagged" && go.GetComponent<DrawnObject>() != null)
        {
            go.GetComponent<DrawnObject>().DeleteObject();
        }
        yield return new WaitForSeconds(1f);
        // The slot stays claimed one more second after deletion, so the slow speed lasts 1.5 s in
        // total.
        cutDrawnObject = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        ProcessCollider(other);
    }

    private void OnTriggerStay(Collider other)
    {
        ProcessCollider(other);
    }

    private void ProcessCollider(Collider other)
    {
        DrawnObject drawnObject = null;
        // Ramps are matched through the collider's parent, turbines below through the collider
        // itself.
        if (other.transform.parent != null)
        {
            drawnObject = other.transform.parent.gameObject.GetComponent<DrawnObject>();
        }

        if (cutDrawnObject == null && drawnObject != null && drawnObject.drawnObjectType == Sketch.SketchType.Ramp)
        {
            cutDrawnObject = drawnObject.gameObject;
            StartCoroutine(DestroyDrawnObject(drawnObject.gameObject));
            return;
        }

        drawnObject = other.GetComponent<DrawnObject>();
        if (cutDrawnObject == null && drawnObject != null && drawnObject.drawnObjectType == Sketch.SketchType.Turbine)
        {
            cutDrawnObject = drawnObject.gameObject;
            StartCoroutine(DestroyDrawnObject(drawnObject.gameObject));
            return;
        }

        // Trigger colliders stop here, so only solid colliders can kill Samuel or be cut as blue
        // objects.
        if (other.isTrigger)
        {
            return;
        }
        if (other.gameObject.Equals(Samuel.samuel))
        {
            // Samuel dies whether or not the saw is already cutting something.
            Samuel.SamDie(SamuelDeathType.Spikes);
            return;
        }

        // The tag must be longer than four characters and start with "Blue", so a tag of exactly
        // "Blue" is rejected.
        if (cutDrawnObject == null && other.gameObject.GetComponent<BlueObject>() != null &&
            other.gameObject.tag.Length > 4 &&
            other.gameObject.tag.Substring(0, 4).Equals("Blue"))
        {
            cutDrawnObject = other.gameObject;
            StartCoroutine(DestroyDrawnObject(other.gameObject));
            return;
        }
    }

    public bool IsCutting()
    {
        return cutDrawnObject != null;
    }

    public void ResetBuzzsaw()
    {
        // This also cancels a pending DestroyDrawnObject, so an object already claimed is left
        // intact.
        StopAllCoroutines();
        cutDrawnObject = null;
        transform.position = startPos;
        StartCoroutine(MoveSaw());
    }
}
