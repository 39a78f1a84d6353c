/*
 * Burns a bush once a collider tagged RedFire overlaps it. Burn spawns three fires at the bush's
 * first three children and grows them at different speeds. After 0.9 seconds it starts dropping
 * the seed, then squashes the bush and sinks it. Finally it shrinks and destroys the fires,
 * deletes all red objects and sets isDone, which TreeGrow polls through IsDone.
 */
using System.Collections;
using UnityEngine;

public class BushBurn : MonoBehaviour {

    private bool isDone;
    private bool isBurning;
    public GameObject fireBurning;
    public GameObject seed;

    void Update () {
        // OverlapBox takes half extents, so Vector3.one gives a 2 x 2 x 2 box centred on the bush.
        Collider[] hitColliders = Physics.OverlapBox(transform.position, Vector3.one);
        foreach (var hitCollider in hitColliders)
        {
            // isBurning is never cleared, so only the first matching collider ever starts Burn,
            // even across frames.
            if(!isBurning && hitCollider.gameObject.tag.Equals("RedFire"))
            {
                isBurning = true;
                StartCoroutine(Burn());
            }                        
        }
    }

    IEnumerator Burn()
    {
        // The bush needs at least three children to mark where the fires go.
        GameObject fire1 = Instantiate(fireBurning, gameObject.transform.GetChild(0).position, Quaternion.identity);
        GameObject fire2 = Instantiate(fireBurning, gameObject.transform.GetChild(1).position, Quaternion.identity);
        GameObject fire3 = Instantiate(fireBurning, gameObject.transform.GetChild(2).position, Quaternion.identity);
        StartCoroutine(BurnFire(fire1, 1f));
        StartCoroutine(BurnFire(fire2, 0.7f));
        StartCoroutine(BurnFire(fire3, 1.2f));

        yield return new WaitForSeconds(0.9f);
        StartCoroutine(SeedDrop());

        float t = 0;
        while(t<=1)
        {
            gameObject.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.8f, 0.2f, 0.8f), t);

            // At 0.25 per second the squash toward (0.8, 0.2, 0.8) takes about 4 seconds; the sink
            // after it takes about 1 second.
            t += 0.25f* Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        Vector3 startPos = gameObject.transform.position;
        t = 0;
        while (t <= 1)
        {
            gameObject.transform.position = Vector3.Lerp(startPos, startPos + new Vector3(0, -0.2f, 0), t);

            t += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        // These are the same speeds as the grow step, so the fires fade over about 1, 1.43 and
        // 0.83 seconds, and each one destroys itself when its fade ends.
        StartCoroutine(BurnFireOff(fire1, 1f));
        StartCoroutine(BurnFireOff(fire2, 0.7f));
        StartCoroutine(BurnFireOff(fire3, 1.2f));

        // This runs at once, before the fires have finished fading.
        ObjectsScript.objectsScript.DeleteAllRed();

        isDone = true;
    }

    IEnumerator BurnFire(GameObject fire, float speed)
    {
        // speed is progress per second, so speed 0.7 scales the fire from zero to one in about
        // 1.43 seconds.
        float t = 0;
        while (t <= 1)
        {
            fire.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);

            t += speed * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator BurnFireOff(GameObject fire, float speed)
    {
        float t = 0;
        while (t <= 1)
        {
            fire.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);

            t += speed * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
        Destroy(fire);
    }

    IEnumerator SeedDrop()
    {
        float t = 0;
        Vector3 startPos = seed.transform.position;
        while (t <= 1)
        {
            // The seed drops 0.8 units below wherever it was when SeedDrop started, over about 1
            // second.
            seed.transform.position = Vector3.Lerp(startPos, startPos + new Vector3(0, -0.8f, 0), t);

            t += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    public bool IsDone()
    {
        return isDone;
    }
}
