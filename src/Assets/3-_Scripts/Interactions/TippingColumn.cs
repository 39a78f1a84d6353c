/*
 * Tips a column over when a living Samuel touches it, or when the previous column in a chain calls
 * TipColumn. The coroutine rotates the rigidbody from its start angles toward finalRotationEuler,
 * tips nextCollumn at 80% and slows down for the rest. ResetColumn snaps the column to either
 * pose.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class TippingColumn : MonoBehaviour
{
    public Vector3 finalRotationEuler;
    public TippingColumn nextCollumn;
    public StudioEventEmitter eventEmitterHit;
    public StudioEventEmitter eventEmitterRubble;

    public float speed = 0.5f;

    /// <summary>
    /// Guard so each column tips only once until reset.
    /// </summary>
    private bool isDone;
    private Vector3 startRot;

    private void Start()
    {
        startRot = transform.eulerAngles;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!isDone && collision.gameObject.Equals(Samuel.samuel) && Samuel.isAlive)
        {
            isDone = true;
            StartCoroutine(TipColumnIE());
        }
    }

    public void TipColumn()
    {
        if (!isDone)
        {
            isDone = true;
            StartCoroutine(TipColumnIE());
        }
    }

    private IEnumerator TipColumnIE()
    {
        eventEmitterRubble.Play();
        // Euler angles are interpolated per component. With speed 0.5 the first 80% takes 1.6 s,
        // and the last 20% at half rate takes 0.8 s.
        for (float i = 0; i < 0.8f; i += speed * Time.deltaTime)
        {
            GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, finalRotationEuler, i)));
            yield return null;
        }

        if (nextCollumn != null)
        {
            // The next column starts falling as this one hits, which makes the chain.
            nextCollumn.TipColumn();
        }

        eventEmitterHit.Play();
        for (float i = 0.8f; i < 1f; i += 0.5f * speed * Time.deltaTime)
        {
            GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, finalRotationEuler, i)));
            yield return null;
        }
    }

    public bool IsDone()
    {
        return isDone;
    }

    public void ResetColumn(bool newIsDone)
    {
        isDone = newIsDone;

        // Stops a running tip before snapping the rotation.
        StopAllCoroutines();
        if (isDone)
        {
            transform.eulerAngles = finalRotationEuler;
        }
        else
        {
            transform.eulerAngles = startRot;
        }
    }
}
