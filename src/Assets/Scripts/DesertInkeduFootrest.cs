/*
 * Reacts to trigger contacts by squashing its own scale. If the entering rigidbody falls faster
 * than 1 unit per second, it also bounces that body upward. Colliders named footstepPlaceholder
 * are ignored. Each contact starts its own scale coroutine, so squashes from several contacts can
 * overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesertInkeduFootrest : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.name.Equals("footstepPlaceholder"))
        {
            return;
        }
        if(other.attachedRigidbody != null)
        {
            if(other.attachedRigidbody.velocity.y < -1)
            {
                // The squash and the bounce start together.
                StartCoroutine(Jump(other.attachedRigidbody));

                StartCoroutine(MushroomJumpScale());
            }
            else
            {
                StartCoroutine(MushroomWalkScale());
            }
        }
        else
        {
            StartCoroutine(MushroomWalkScale());
        }
    }

    IEnumerator Jump(Rigidbody rigid)
    {
        // The collider is disabled while the bounce runs, so the rising body cannot enter the
        // trigger again.
        GetComponent<Collider>().enabled = false;
        float i = 0;
        // For 0.1 s the velocity is forced every frame to 6 up, or 8 up once the jump button has
        // been held. This also clears any horizontal velocity.
        Vector3 bounceVelocity = 6 * Vector3.up;
        Vector3 jumpVelocity = Vector3.zero;
        while (i < 0.1f)
        {
            i += Time.deltaTime;
            if(InkedInput.JumpButtonHold())
            {
                jumpVelocity = 2 * Vector3.up;
            }
            rigid.velocity = bounceVelocity + jumpVelocity;
            yield return null;
        }
        GetComponent<Collider>().enabled = true;
    }

    IEnumerator MushroomJumpScale()
    {
        Vector3 startScale = transform.localScale;
        Vector3 endScale = new Vector3(1.2f, 0.7f, 1.1f);
        float i = 0;
        while (i < 1)
        {
            // Each half takes about 0.2 s. Lerp clamps i, so an overshoot lands exactly on the end
            // scale.
            i += 5 * Time.deltaTime;
            transform.localScale = Vector3.Lerp(startScale, endScale, i);
            yield return null;
        }
        i = 0;
        while(i<1)
        {
            i += 5 * Time.deltaTime;
            transform.localScale = Vector3.Lerp(endScale, startScale, i);
            yield return null;
        }
    }

    IEnumerator MushroomWalkScale()
    {
        Vector3 startScale = transform.localScale;
        // The same two-phase squash as the jump, but with a smaller change and 0.25 s per half.
        Vector3 endScale = new Vector3(1.05f, 0.95f, 1.05f);
        float i = 0;
        while (i < 1)
        {
            i += 4 * Time.deltaTime;
            transform.localScale = Vector3.Lerp(startScale, endScale, i);
            yield return null;
        }
        i = 0;
        while (i < 1)
        {
            i += 4 * Time.deltaTime;
            transform.localScale = Vector3.Lerp(endScale, startScale, i);
            yield return null;
        }
    }
}
