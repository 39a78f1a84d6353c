/*
 * Moves one leaf through its rigidbody and transform. Blow pushes it for five seconds and then
 * starts FadeOut. OnBlow pushes it away from a blower for one second. LeafFall gives a first push
 * and then rocks the leaf in three swings that alternate direction. FadeOut lowers the alpha of
 * every child renderer and then destroys the leaf. Each call starts a new coroutine, so repeated
 * calls add their forces together. A leaf blown with Blow is destroyed about four seconds after
 * its push ends.
 */
using UnityEngine;
using System.Collections;

public class Leaf : MonoBehaviour, IBlowable
{
    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        StartCoroutine(BlowerBlowIE(blowerPos));
    }

    /// <summary>
    /// With no argument, the leaf is blown toward negative Z.
    /// </summary>
    public void Blow()
    {
        StartCoroutine(BlowIE(new Vector3(0f, 0f, -1f)));
    }

    public void Blow(Vector3 direction)
    {
        StartCoroutine(BlowIE(direction));
    }

    IEnumerator BlowIE(Vector3 direction)
    {
        GetComponent<Rigidbody>().drag = 1f;
        float t = 0f;

        // Adds up to 0.3 of random sideways jitter and 0.1 of lift, then scales by 10. For
        // example, (0,0,-1) with a jitter of 0.2 becomes (2,1,-10).
        direction = (direction + new Vector3(Random.Range(-0.3f, 0.3f), 0.1f, 0f)) * 10f;

        // Pushes on every physics step until five seconds have passed. The same vector is also
        // applied as torque, so the leaf spins as it travels.
        while (t < 5f)
        {
            t += Time.deltaTime;
            GetComponent<Rigidbody>().AddForce(direction * Time.deltaTime);
            GetComponent<Rigidbody>().AddTorque(direction * Time.deltaTime);

            yield return new WaitForFixedUpdate();
        }

        StartCoroutine(FadeOut(1f));
    }

    IEnumerator BlowerBlowIE(Vector3 blowerPos)
    {
        GetComponent<Rigidbody>().drag = 1f;
        float t = 0f;

        Vector3 direction = new Vector3(Random.Range(-0.3f, 0.3f), 0f, -1f) * 10f;

        while (t < 1f)
        {
            t += Time.deltaTime;
            // Applies an explosion force of 5 centred on the blower, fading to nothing at 4 units,
            // for one second. The random sideways, -Z vector is used only as torque.
            GetComponent<Rigidbody>().AddExplosionForce(5f, blowerPos, 4f);
            GetComponent<Rigidbody>().AddTorque(direction * Time.deltaTime);

            yield return new WaitForFixedUpdate();
        }
    }

    public IEnumerator LeafFall(float xPos, float yPos, float zPos)
    {
        float rotationSpeed = 0.01f;

        Vector3 forceDirection = new Vector3(Random.Range(rotationSpeed, rotationSpeed * 2.0f), 0, Random.Range(rotationSpeed, rotationSpeed * 2.0f));
        // The force point is slightly off-centre and half a unit below the leaf. This makes the
        // small first force tip the leaf as well as move it.
        Vector3 forcePosition = transform.position + new Vector3(Random.Range(-0.2f, 0.2f), -0.5f, Random.Range(-0.2f, 0.2f));

        GetComponent<Rigidbody>().AddForceAtPosition(forceDirection, forcePosition);
        GetComponent<Rigidbody>().AddForce(xPos, yPos, zPos);

        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));

        float i = 0f;
        float direction = 1f;
        float duration = Random.Range(0.8f, 1.4f);

        // The first swing picks its direction at random, and each following swing reverses it.
        if (Random.Range(0, 2) == 0)
        {
            direction = -1f;
        }

        // Within a swing, speed rises linearly to the midpoint and then falls back. With a
        // duration of 1 s, the peak at 0.5 s gives 0.5 × 120 = 60 degrees per second. Turning
        // about the Z axis around a point one unit above the leaf makes it sway like a pendulum.
        while (i < duration)
        {
            i += Time.deltaTime;
            float speed = i;
            if (i > duration * 0.5f)
            {
                speed = duration - i;
            }

            transform.RotateAround(transform.position + Vector3.up, new Vector3(0f, 0f, direction), speed * 120f * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }

        i = 0f;
        direction *= -1f;
        duration = Random.Range(0.8f, 1.4f);

        while (i < duration)
        {
            i += Time.deltaTime;
            float speed = i;
            if (i > duration * 0.5f)
            {
                speed = duration - i;
            }

            transform.RotateAround(transform.position + Vector3.up, new Vector3(0f, 0f, direction), speed * 120f * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }

        i = 0f;
        direction *= -1f;
        duration = Random.Range(0.8f, 1.4f);

        while (i < duration)
        {
            i += Time.deltaTime;
            float speed = i;
            if (i > duration * 0.5f)
            {
                speed = duration - i;
            }

            transform.RotateAround(transform.position + Vector3.up, new Vector3(0f, 0f, direction), speed * 120f * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }
    }

    public IEnumerator FadeOut(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The colour comes from the first child renderer. Only its alpha changes, and that colour
        // is written to every child renderer.
        Color color = GetComponentInChildren<Renderer>().material.color;

        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime;
            color.a = 1f - t;

            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                r.material.color = color;
            }

            yield return new WaitForFixedUpdate();
        }

        // Waits two more seconds after full transparency, then destroys the leaf.
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
}
