/*
 * Switching fires a two-second laser from the first child along its forward, drawn by that child's
 * LineRenderer, and shrinks away the first "Sphere"-tagged object it hits. Afterwards the beam
 * collapses to zero length and the lever is reset so it can fire again.
 */
using System.Collections;
using UnityEngine;

public class LaserPyramidsPuzzle : Switchable
{
    public SwitchLever switchLever;

    void Start()
    {
        // With both points at the emitter, the beam is invisible until fired.
        transform.GetChild(0).gameObject.GetComponent<LineRenderer>().SetPosition(0, transform.GetChild(0).position);
        transform.GetChild(0).gameObject.GetComponent<LineRenderer>().SetPosition(1, transform.GetChild(0).position);
    }

    public override void OnSwitch(Switch newSwitch)
    {
        StartCoroutine(LaserBeam());
    }

    IEnumerator LaserBeam()
    {
        bool isDestroyed = false;

        float i = 0;
        while(i < 2)
        {
            i += Time.deltaTime;

            Vector3 startPos = transform.GetChild(0).position;
            Vector3 dir = transform.GetChild(0).forward;

            RaycastHit rayCastInfo;
            if (Physics.Raycast(startPos, dir, out rayCastInfo))
            {
                transform.GetChild(0).gameObject.GetComponent<LineRenderer>().SetPosition(1, rayCastInfo.point);

                // isDestroyed limits each firing to one DestroyPyramid, even though the beam keeps
                // hitting the target for the rest of the two seconds.
                if (!isDestroyed && rayCastInfo.collider.gameObject.tag.Equals("Sphere"))
                {
                    isDestroyed = true;
                    StartCoroutine(DestroyPyramid(rayCastInfo.collider.gameObject));
                }
            }
            else
            {
                transform.GetChild(0).gameObject.GetComponent<LineRenderer>().SetPosition(1, transform.GetChild(0).position + 100 * Vector3.forward);
            }

            yield return null;
        }

        transform.GetChild(0).gameObject.GetComponent<LineRenderer>().SetPosition(1, transform.GetChild(0).position);
        switchLever.ResetSwitch();
    }

    IEnumerator DestroyPyramid(GameObject pyramid)
    {
        yield return new WaitForSeconds(2);

        var startScale = pyramid.transform.localScale;
        // i rises by 1/2.2 per second, so after the 2 s wait the scale falls linearly to zero over
        // about 2.2 s before the object is destroyed.
        float duration = 1.0f / 2.2f;

        float i = 0;
        while(i < 1.0f)
        {
            i += duration * Time.deltaTime;
            pyramid.transform.localScale = startScale * (1 - i);
            yield return null;
        }

        Destroy(pyramid);
    }
}
