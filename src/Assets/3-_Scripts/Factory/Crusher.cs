/*
 * Runs a timed press that lowers a floor and three stacked parts, crushes a tagged object, then
 * raises them again. Start lifts everything to its raised pose. CrushLoop then repeats: wait, arm
 * the child KillArea and stop the linked belt, lower, hold, disarm, raise and restart the belt.
 * Collision and trigger callbacks replace a matching object with a short-lived crushed prefab.
 * They are guarded by crushedThisFrame, which the loop clears at the start of each cycle. Each
 * phase plays its own FMOD one-shot.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class Crusher : MonoBehaviour
{
    public ConveyorBelt belt;
    public float startDelay;

    public float crushSpeed = 3f;
    public float returnSpeed = 2f;
    public float crushDelay = 1f;
    public float waitingDelay = 3f;
    /// <summary>
    /// Full travel of the floor and the first part. The second and third parts travel 66% and 33%
    /// of it, so the press telescopes.
    /// </summary>
    public float floorOffsetY = 5.9f;
    public string crushTag = "Cube";
    public Transform part1;
    public Transform part2;
    public Transform part3;
    public Rigidbody floorRigidbody;
    public GameObject crushedPrefab;
    public float crushedLifetime;

    [EventRef]
    public string soundClip1 = "event:/Inked/Act 3/Assembly/Press moving down";
    [EventRef]
    public string soundClip2 = "event:/Inked/Act 3/Assembly/Press hit";
    [EventRef]
    public string soundClip3 = "event:/Inked/Act 3/Assembly/Press moving up";
    [EventRef]
    public string soundClip4 = "event:/Inked/General/Auxilliary/Hits and impacts/Half metal hit";

    /// <summary>
    /// Cleared once per cycle, so at most one object is crushed between clears.
    /// </summary>
    private bool crushedThisFrame;
    private KillArea killArea;

    private void Start()
    {
        killArea = GetComponentInChildren<KillArea>();

        // Lifting here puts every piece at its raised pose above where it sits in the scene; each
        // cycle lowers it back to there.
        floorRigidbody.transform.Translate(Vector3.up * floorOffsetY, Space.World);
        part1.Translate(Vector3.up * floorOffsetY, Space.World);
        part2.Translate(Vector3.up * floorOffsetY * 0.66f, Space.World);
        part3.Translate(Vector3.up * floorOffsetY * 0.33f, Space.World);

        StartCoroutine(CrushLoop());
    }

    private IEnumerator CrushLoop()
    {
        yield return new WaitForSeconds(startDelay);

        // Each wait is shortened by the time already past waitTimeFix, so on the first pass the
        // wait is about waitingDelay.
        float waitTimeFix = Time.time;
        while (true)
        {
            yield return new WaitForSeconds(waitingDelay - (Time.time - waitTimeFix));

            if (killArea != null)
            {
                killArea.enabled = true;
            }
            // Estimated end of this cycle's motion. With crushSpeed 3, returnSpeed 2 and
            // crushDelay 1 this is now + 0.33 + 0.5 + 1 ≈ 1.83 s. If the motion really ends 0.05 s
            // later, the next wait is waitingDelay - 0.05, so cycles stay waitingDelay apart from
            // that estimate.
            waitTimeFix = Time.time + 1f / crushSpeed + 1f / returnSpeed + crushDelay;

            crushedThisFrame = false;
            if (belt != null)
            {
                belt.isWorking = false;
            }
            RuntimeManager.PlayOneShot(soundClip1, transform.position);
            Vector3 floorStartPosition = floorRigidbody.position;
            Vector3 part1StartPosition = part1.position;
            Vector3 part2StartPosition = part2.position;
            Vector3 part3StartPosition = part3.position;
            // End points are taken from the current positions, so every cycle moves by the same
            // offsets.
            Vector3 floorEndPosition = floorRigidbody.position + Vector3.down * floorOffsetY;
            Vector3 part1EndPosition = part1.position + Vector3.down * floorOffsetY;
            Vector3 part2EndPosition = part2.position + Vector3.down * floorOffsetY * 0.66f;
            Vector3 part3EndPosition = part3.position + Vector3.down * floorOffsetY * 0.33f;
            // After WaitForFixedUpdate, Time.deltaTime is the fixed step, so i reaches 1 after
            // about 1/crushSpeed seconds. The floor moves through MovePosition on its rigidbody,
            // while the parts are set directly.
            for (float i = 0f; i < 1f; i += crushSpeed * Time.deltaTime)
            {
                floorRigidbody.MovePosition(Vector3.Lerp(floorStartPosition, floorEndPosition, i));
                part1.position = Vector3.Lerp(part1StartPosition, part1EndPosition, i);
                part2.position = Vector3.Lerp(part2StartPosition, part2EndPosition, i);
                part3.position = Vector3.Lerp(part3StartPosition, part3EndPosition, i);
                yield return new WaitForFixedUpdate();
            }
            // The loop ends with i just under 1, so every piece is snapped to its exact end.
            floorRigidbody.position = Vector3.Lerp(floorStartPosition, floorEndPosition, 1f);
            part1.position = Vector3.Lerp(part1StartPosition, part1EndPosition, 1f);
            part2.position = Vector3.Lerp(part2StartPosition, part2EndPosition, 1f);
            part3.position = Vector3.Lerp(part3StartPosition, part3EndPosition, 1f);

            RuntimeManager.PlayOneShot(soundClip2, transform.position);

            yield return new WaitForSeconds(crushDelay);

            // The kill area is live only during the descent and hold, not while rising.
            if (killArea != null)
            {
                killArea.enabled = false;
            }
            RuntimeManager.PlayOneShot(soundClip3, transform.position);
            for (float i = 0f; i < 1f; i += returnSpeed * Time.deltaTime)
            {
                floorRigidbody.MovePosition(Vector3.Lerp(floorEndPosition, floorStartPosition, i));
                part1.position = Vector3.Lerp(part1EndPosition, part1StartPosition, i);
                part2.position = Vector3.Lerp(part2EndPosition, part2StartPosition, i);
                part3.position = Vector3.Lerp(part3EndPosition, part3StartPosition, i);
                yield return new WaitForFixedUpdate();
            }
            floorRigidbody.position = Vector3.Lerp(floorEndPosition, floorStartPosition, 1f);
            part1.position = Vector3.Lerp(part1EndPosition, part1StartPosition, 1f);
            part2.position = Vector3.Lerp(part2EndPosition, part2StartPosition, 1f);
            part3.position = Vector3.Lerp(part3EndPosition, part3StartPosition, 1f);

            // The belt restarts only once the press is fully raised.
            if (belt != null)
            {
                belt.isWorking = true;
            }

            RuntimeManager.PlayOneShot(soundClip4, transform.position);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (crushedThisFrame)
        {
            return;
        }

        // A match is destroyed at once and replaced by crushedPrefab at its position with identity
        // rotation; the replacement is removed after crushedLifetime seconds.
        if (collision.gameObject.tag == crushTag)
        {
            crushedThisFrame = true;
            GameObject go = Instantiate(crushedPrefab, collision.gameObject.transform.position, Quaternion.identity);
            Destroy(collision.gameObject);
            Destroy(go, crushedLifetime);
        }
    }

    /// <summary>
    /// Same crush for trigger colliders.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (crushedThisFrame)
        {
            return;
        }

        if (other.gameObject.tag == crushTag)
        {
            crushedThisFrame = true;
            GameObject go = Instantiate(crushedPrefab, other.gameObject.transform.position, Quaternion.identity);
            Destroy(other.gameObject);
            Destroy(go, crushedLifetime);
        }
    }
}
