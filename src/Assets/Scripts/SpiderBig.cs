/*
 * Checks once a second until the assigned CoalChunk is burning within distance. Before that, it
 * fires a single-step animation trigger each time a different fire object appears in its box.
 * After that, it turns toward the coal and walks until it is within 5 units. Fire scanning stops
 * once coalFound is set, but CheckCoal keeps running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpiderBig : MonoBehaviour
{
    public CoalChunk coalChunk;
    public float distance = 10;
    private GameObject lastFire;
    private bool coalFound;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CheckFire());
        StartCoroutine(CheckCoal());

    }

    // Update is called once per frame
    void Update()
    {
        if(coalFound)
        {
            if(Vector3.Distance(coalChunk.transform.position, transform.position) > 5)
            {
                GetComponent<Animator>().SetBool("isWalking", true);


                // It turns at twice the signed angle per second, so turning slows as it aligns. It
                // stops turning under 5 doubled degrees and walks only under 60, i.e. within 30
                // degrees of the coal.
                float angle = 2 * GetAngle();
                if(Mathf.Abs(angle) > 5)
                {
                    transform.Rotate(new Vector3(0, angle * Time.deltaTime, 0));
                }
                if (Mathf.Abs(angle) < 60)
                {
                    transform.Translate(transform.forward * Time.deltaTime, Space.World);
                }
            }
            else
            {
                GetComponent<Animator>().SetBool("isWalking", false);
            }
        }
    }

    IEnumerator CheckFire()
    {
        while(!coalFound)
        {
            GameObject newFire = null;
            // OverlapBox takes half extents, so the box spans 2*distance per side, while CheckCoal
            // uses a radius of distance. If several fires match, the last one in the results wins.
            Collider[] colliders = Physics.OverlapBox(transform.position, distance * Vector3.one);
            foreach (Collider col in colliders)
            {
                if (col.GetComponent<Fire>() != null || col.GetComponent<FireBurning>() != null)
                {

                    newFire = col.gameObject;
                }
            }
            if (newFire != null && !newFire.Equals(lastFire))
            {
                GetComponent<Animator>().SetTrigger("isOneStep");
                lastFire = newFire;
            }
            yield return new WaitForSeconds(1);
        }

    }

    IEnumerator CheckCoal()
    {
        while(true)
        {
            if(Vector3.Distance(coalChunk.transform.position, transform.position)<distance && coalChunk.IsBurning())
            {
                coalFound = true;
            }
            yield return new WaitForSeconds(1);
        }
    }

    float GetAngle()
    {
        // The y sign of the cross product is positive when the coal is to the right. That turns
        // Vector3.Angle into a signed yaw that matches Rotate about y.
        float angle = Vector3.Cross(transform.forward, coalChunk.transform.position - transform.position).y;
        angle = Mathf.Sign(angle) * Vector3.Angle(transform.forward, coalChunk.transform.position - transform.position);
        return angle;
    }
}
