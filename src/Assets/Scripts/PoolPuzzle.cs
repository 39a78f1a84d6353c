/*
 * Counts hits by objects moving faster than 0.2 units/s and ignores hits while a water-spread
 * animation runs. Hits one and two shift this object by hitOffset and spread the water for one
 * second while lowering the first switchable. The third hit shifts it by ten times hitOffset,
 * spreads the water for 15 seconds and fires the switch.
 */
using UnityEngine;
using System.Collections;

public class PoolPuzzle : Switch
{
    public Transform water;
    public Vector3 hitOffset;
    public Vector3 waterSpread;

    bool coolDown;
    int hits;
    GameObject lastHitObject;

    void OnCollisionEnter(Collision other)
    {
        if (!coolDown)
        {
            if (other.rigidbody.velocity.magnitude > 0.2f)
            {
                coolDown = true;
                hits++;
                if (hits == 3)
                {
                    transform.localPosition += 10 * hitOffset;
                    lastHitObject = other.gameObject;
                    StartCoroutine(WaterSpread(15f));
                    OnSwitch();
                }
                else
                {
                    transform.localPosition += hitOffset;
                    StartCoroutine(WaterSpread(1f));
                }
            }    
        }
    }

    public override void ResetSwitch()
    {

    }

    private IEnumerator WaterSpread(float dur)
    {
        float i = 0f;
        Vector3 waterScale = water.localScale;

        while (i < dur)
        {
            // The scale grows by waterSpread per second from its starting value, so after 15 s it
            // is waterScale + 15 × waterSpread.
            water.localScale = waterScale + i * waterSpread;

            if (dur == 1f)
            {
                switchables[0].gameObject.transform.position += 0.1f * Vector3.down * Time.deltaTime;
            }

            // If the third hitting object is destroyed during the spread, the door's dur becomes 5
            // and the spread ends at 10 s. dur is then no longer 15, so this runs once.
            if (dur == 15)
            {
                if (lastHitObject == null)
                {
                    switchables[0].GetComponent<SwitchableDoor>().dur = 5f;
                    dur = 10f;
                }
            }

            i += Time.deltaTime;
            yield return null;
        }

        coolDown = false;

    }
}
