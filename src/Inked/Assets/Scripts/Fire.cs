/*
 * Keeps a drawn fire floating yOffset above the ground found by a downward raycast, shrinks it to
 * nothing after four seconds, and then removes it. Removal runs only while the tag is RedFire: it
 * sends a red projectile, calls ChargePlus(2), plays the extinguish sound and destroys the object.
 * The most recently started fire is kept in a static slot that DrawnFire returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Fire : MonoBehaviour, IBlowable
{
    private bool isDestroying;
    private static Fire drawnFire;

    [EventRef]
    public string soundClip = "event:/Inked/General/Global objects and events/Fire/Fire extinguish";

    private float yOffset = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        drawnFire = this;
        StartCoroutine(TurnOff());
    }

    void Update()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit))
        {
            // MoveTowards at 2 units per second makes the fire glide rather than snap, and yOffset
            // shrinks with the scale so it settles onto the hit point.
            transform.position = Vector3.MoveTowards(transform.position, hit.point + yOffset * Vector3.up, 2f * Time.deltaTime);
        }
    }

    public void OnBecameInvisible()
    {
        if(!isDestroying && gameObject.activeInHierarchy && gameObject.tag == "RedFire")
        {
            isDestroying = true;
            gameObject.tag = "Untagged";

            ObjectCreationProjectile.CreateProjectile(Colour.RedColour, transform.position, false);//projectile
            ObjectsScript.objectsScript.ChargePlus(2);

            RuntimeManager.PlayOneShot(soundClip, transform.position);
            Destroy(gameObject);
        }
    }

    private IEnumerator TurnOff() {
        yield return new WaitForSeconds(4f);
        Vector3 startScale = transform.localScale;
        float i = 0;
        while (i < 1f)
        {
            transform.localScale = Vector3.Lerp(startScale, Vector3.zero, i);
            yOffset = Mathf.Lerp(0.5f, 0f, i);
            yield return null;
            // A step of 0.5 per second makes the shrink last about 2 s.
            i += 0.5f * Time.deltaTime;
        }
        OnBecameInvisible();
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {

    }

    public static Fire DrawnFire()
    {
        return drawnFire;
    }
}
