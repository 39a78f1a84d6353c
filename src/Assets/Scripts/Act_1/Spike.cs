/*
 * Spikes that hurt or kill Samuel and can be flattened by spheres. Both collision callbacks do
 * nothing while Samuel lacks control. Entering always plays the sound, and staying repeats the
 * damage at most once a second. Both callbacks read lastCollisionTime, which every entering
 * collision also stamps.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class Spike : MonoBehaviour
{
    [EventRef]
    public string soundClip = "event:/Inked/Act 1/Grass & Thorns/Thorns";

    public bool instantDeath;
    public bool canBeCrushed = true;
    private float lastCollisionTime = 0.0f;

    IEnumerator LowerSpike()
    {
        // The target is the current scale times (0.9, 0.1, 0.9), approached at 3 units per second
        // each physics step; a unit cube goes to (0.9, 0.1, 0.9).
        Vector3 finalScale = Vector3.Scale(transform.localScale, new Vector3(0.9f, 0.1f, 0.9f));
        while (Vector3.Distance(transform.localScale, new Vector3(0.5f, 0.1f, 0.5f)) > 0.01f)
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, finalScale, 3.0f * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!Samuel.samuelController.CanControl())
        {
            return;
        }

        RuntimeManager.PlayOneShot(soundClip, transform.position);

        if (canBeCrushed)
        {
            if (collision.gameObject.tag.Equals("BlueSphere") || collision.gameObject.tag.Equals("Sphere"))
            {
                StartCoroutine(LowerSpike());
                // With its collider off, a crushed spike stops colliding with anything.
                GetComponent<BoxCollider>().enabled = false;

            }
        }

        // The gate uses the last collision of any object, so a sphere hitting 0.5 s earlier blocks
        // damage to Samuel.
        if (collision.gameObject.Equals(Samuel.samuel) && Time.time - lastCollisionTime > 1.0f)
        {
            if (instantDeath)
            {
                Samuel.SamDie(SamuelDeathType.Spikes);
            }
            else
            {
                Samuel.SamHurt(SamuelDeathType.Spikes);
            }

            Samuel.SamSpike(transform);
        }

        lastCollisionTime = Time.time;
    }

    void OnCollisionStay(Collision collision)
    {
        if (!Samuel.samuelController.CanControl())
        {
            return;
        }

        // Stay damage repeats only after a full second since the last hit or entry.
        if (Time.time - lastCollisionTime < 1.0f)
        {
            return;
        }

        if (canBeCrushed)
        {
            if (collision.gameObject.tag.Equals("BlueSphere") || collision.gameObject.tag.Equals("Sphere"))
            {
                StartCoroutine(LowerSpike());
                GetComponent<BoxCollider>().enabled = false;
            }
        }

        if (collision.gameObject.Equals(Samuel.samuel))
        {
            if (instantDeath)
            {
                Samuel.SamDie(SamuelDeathType.Spikes);
            }
            else
            {
                Samuel.SamHurt(SamuelDeathType.Spikes);
            }

            Samuel.SamSpike(transform);
            lastCollisionTime = Time.time;
        }
    }
}
