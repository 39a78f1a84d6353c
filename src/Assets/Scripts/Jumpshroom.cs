/*
 * Makes a mushroom bounce rigidbodies that land on it and squash when touched. OnTriggerEnter
 * ignores the object named footstepPlaceholder. A body falling faster than 3 units per second gets
 * Jump plus a strong squash, and anything else gets only a light squash. Jump overwrites the
 * body's velocity for 0.1 seconds while the first child's collider is off. With megaSideJump, a
 * sideways push is chosen from the diagonal movement input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Jumpshroom : MonoBehaviour
{
    public bool megaSideJump;

    void OnTriggerEnter(Collider other)
    {
        if (other.name.Equals("footstepPlaceholder"))
            return;

        if (other.attachedRigidbody != null)
        {
            // E.g. a body at y velocity -5 bounces, while one stepping on at -1, or an object
            // without a rigidbody, only triggers the walk squash.
            if (other.attachedRigidbody.velocity.y < -3.0f)
            {
                StartCoroutine(Jump(other.attachedRigidbody));
                StartCoroutine(MushroomJumpScale());
                return;
            }
        }

        StartCoroutine(MushroomWalkScale());
    }

    IEnumerator Jump(Rigidbody rigid)
    {
        // The first child's collider is off during the boost and is re-enabled when it ends.
        transform.GetChild(0).GetComponent<Collider>().enabled = false;

        float i = 0;
        Vector3 bounceVelocity = Vector3.up * 8;
        float jumpVelocityY = 0;
        if (megaSideJump)
        {
            // Only the four diagonal input quadrants add a push; e.g. input (0.5,0.5) gives z 4
            // and y 9, while straight forward (0,0.8) leaves a plain upward bounce of 8.
            if (InkedInput.GetMoveDirection().x > 0.3f && InkedInput.GetMoveDirection().y > 0.3f)
            {
                bounceVelocity.z = 4;
                bounceVelocity.y += 1;
            }
            else if (InkedInput.GetMoveDirection().x < -0.3f && InkedInput.GetMoveDirection().y < -0.3f)
            {
                bounceVelocity.z = -4;
                bounceVelocity.y += 1;
            }
            else if (InkedInput.GetMoveDirection().x > 0.3f && InkedInput.GetMoveDirection().y < -0.3f)
            {
                bounceVelocity.x = 4;
                bounceVelocity.y += 1;
            }
            else if (InkedInput.GetMoveDirection().x < -0.3f && InkedInput.GetMoveDirection().y > 0.3f)
            {
                bounceVelocity.x = -4;
                bounceVelocity.y += 1;
            }
        }

        // Velocity is rewritten every frame for 0.1 seconds, so gravity and contacts cannot reduce
        // it during the boost.
        while (i < 0.1f)
        {
            i += Time.deltaTime;

            // Holding jump raises the plain mushroom's bounce from 8 to 12. Once set, the extra 4
            // stays for the rest of the boost.
            if (InkedInput.JumpButtonHold())
            {
                if (!megaSideJump)
                {
                    jumpVelocityY = 4.0f;
                }

            }

            rigid.velocity = bounceVelocity + jumpVelocityY * Vector3.up;

            yield return null;
        }

        transform.GetChild(0).GetComponent<Collider>().enabled = true;
    }

    IEnumerator MushroomJumpScale()
    {
        Vector3 startScale = transform.localScale;
        // The squash target is an absolute scale, and the second loop returns to the captured
        // start scale. At rate 5, each phase lasts 0.2 seconds; Lerp clamps an overshooting i.
        Vector3 endScale = new Vector3(1.2f, 0.7f, 1.1f);

        float i = 0;
        while (i < 1)
        {
            i += 5 * Time.deltaTime;
            transform.localScale = Vector3.Lerp(startScale, endScale, i);

            yield return null;
        }

        i = 0;
        while (i < 1)
        {
            i += 5 * Time.deltaTime;
            transform.localScale = Vector3.Lerp(endScale, startScale, i);

            yield return null;
        }
    }

    IEnumerator MushroomWalkScale()
    {
        Vector3 startScale = transform.localScale;
        // At rate 4, each phase lasts 0.25 seconds.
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
