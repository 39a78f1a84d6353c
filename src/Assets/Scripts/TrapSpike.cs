/*
 * Thrusts a spike spikeDistance along its forward axis and pulls it back whenever Kick runs. Kick
 * moves out at rate 4 (about 0.25 s), waits for delay, then returns at rate 2 (about 0.5 s).
 * Collisions push blue spheres and planks, halt the thrust on a blue ramp or cube, and kill
 * Samuel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrapSpike : MonoBehaviour
{
    private GameObject lastKick;

    private Vector3 startPos;
    private Vector3 finalPos;
    public float spikeDistance = 1.0f;

    void Start()
    {
        startPos = transform.position;
        // Both ends are fixed at Start, so moving the spike afterward does not change its path.
        finalPos = startPos + transform.forward * spikeDistance;
    }

    public IEnumerator Kick(float delay)
    {
        // Cleared at each kick, so only a block hit during this kick can stop it.
        lastKick = null;

        Vector3 tStartPos = transform.position;
        float i = 0;
        while (i < 1)
        {
            // A BlueRamp or BlueCube hit stops the thrust where it is, and the retract starts from
            // that spot.
            if (lastKick != null)
                break;

            i += 4 * Time.deltaTime;
            transform.position = Vector3.Lerp(tStartPos, finalPos, i);

            yield return null;
        }

        yield return new WaitForSeconds(delay);

        tStartPos = transform.position;
        i = 0;
        while (i < 1)
        {
            i += 2 * Time.deltaTime;
            transform.position = Vector3.Lerp(tStartPos, startPos, i);

            yield return null;
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag.Equals("BlueSphere"))
        {
            // VelocityChange ignores mass: 3 forward plus a random sideways push of up to 2 either
            // way.
            other.gameObject.GetComponent<Rigidbody>().AddForce(transform.forward * 3 + transform.right * Random.Range(-2.0f, 2.0f), ForceMode.VelocityChange);
        }
        else if (other.gameObject.tag.Equals("BluePlank"))
        {
            other.gameObject.GetComponent<Rigidbody>().AddForce(transform.forward * 3 + transform.right * Random.Range(-2.0f, 2.0f), ForceMode.VelocityChange);
        }
        else if (other.gameObject.tag.Equals("BlueRamp") || other.gameObject.tag.Equals("BlueCube"))
        {
            lastKick = other.gameObject;
        }
        else if (other.gameObject.Equals(Samuel.samuel))
        {
            Samuel.SamDie(SamuelDeathType.Spikes);
        }
    }
}
