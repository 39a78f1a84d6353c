/*
 * Pressing H releases a group of leaves in this tree's style and shakes the tree about its
 * vertical axis. Fall emits leaves one after another with a small outward push. Burst throws them
 * out almost at once with a larger, partly vertical push. Save throws smaller leaves that live
 * longer, which a later gust blows away. Each spawn coroutine replaces the leaves array. Shake
 * reads that array in the Save case.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeLeafSpawn : MonoBehaviour
{
    public enum TreeType
    {
        Fall, Burst, Save
    }

    public TreeType treeType;
    public GameObject leaf;
    GameObject[] leaves;

    public GameObject tree;
    public float radius = 2f;

    public float delay = 1f;
    public float duration = 2f;
    public float speed = 50f;

    public float windDelay = 6f;
    public float windDuration = 2f;
    public float windSpeed = 50f;

    public int minLeavesNumber = 20;
    public int maxLeavesNumber = 30;
    public float emissionDuration = 5f;

    void Start()
    {
        
    }

    void Update()
    {
        // Each press starts new coroutines and stops none, so quick presses overlap shakes and
        // leaf groups.
        if (Input.GetKeyDown(KeyCode.H))
        {
            if (treeType == TreeType.Fall)
            {
                StartCoroutine(StartFall());
            }
            else if (treeType == TreeType.Burst)
            {
                StartCoroutine(StartBurst());
            }
            else if (treeType == TreeType.Save)
            {
                StartCoroutine(StartSave());
            }

            StartCoroutine(Shake());
        }
    }

    IEnumerator StartFall()
    {
        // The integer Random.Range excludes its maximum, so the defaults give 20 to 29 leaves.
        int leavesNumber = Random.Range(minLeavesNumber, maxLeavesNumber);
        leaves = new GameObject[leavesNumber];

        for (int i = 0; i < leavesNumber; i++)
        {
            float posX = Random.Range(-radius * 0.5f * (1 + i/leavesNumber), radius * 0.5f * (1 + i / leavesNumber));
            float posZ = Random.Range(-radius * 0.5f * (1 + i / leavesNumber), radius * 0.5f * (1 + i / leavesNumber));

            float rotY = Random.Range(0, 360);
            Vector3 rot = leaf.transform.rotation.eulerAngles + new Vector3(0f, rotY, 0f);
            leaves[i] = Instantiate(leaf, this.transform.position + new Vector3(posX, 0f, posZ), Quaternion.Euler(rot));
            // Fall uses posX and posZ directly as the push, so each leaf is pushed away from the
            // tree centre with no vertical force.
            StartCoroutine(leaves[i].GetComponent<Leaf>().LeafFall(posX, 0f, posZ));
            // Each leaf begins fading 3 to 5 seconds after it spawns.
            StartCoroutine(leaves[i].GetComponent<Leaf>().FadeOut(Random.Range(3f, 5f)));

            // The wait shrinks as i grows. With 20 leaves and emissionDuration 5, the first wait
            // is 5 × 20 / 400 = 0.25 s and the last is 5 × 1 / 400 = 0.0125 s, about 2.6 s in all.
            yield return new WaitForSeconds(emissionDuration * (leavesNumber - i) / (leavesNumber * leavesNumber));
        }
    }

    IEnumerator StartBurst()
    {
        int leavesNumber = Random.Range(minLeavesNumber, maxLeavesNumber);
        leaves = new GameObject[leavesNumber];

        for (int i = 0; i < leavesNumber; i++)
        {
            float posX = Random.Range(-radius * 0.5f * (1 + i / leavesNumber), radius * 0.5f * (1 + i / leavesNumber));
            float posZ = Random.Range(-radius * 0.5f * (1 + i / leavesNumber), radius * 0.5f * (1 + i / leavesNumber));

            float rotY = Random.Range(0, 360);
            Vector3 rot = leaf.transform.rotation.eulerAngles + new Vector3(0f, rotY, 0f);
            leaves[i] = Instantiate(leaf, this.transform.position + new Vector3(posX, 0f, posZ), Quaternion.Euler(rot));
            StartCoroutine(leaves[i].GetComponent<Leaf>().LeafFall(5f * posX, Random.Range(-3f, 10f), 5f * posZ));
            StartCoroutine(leaves[i].GetComponent<Leaf>().FadeOut(Random.Range(3f, 5f)));

            // Spawns about half the leaves in one frame, pauses once for 0.1 s, then spawns the
            // rest.
            if (i == leavesNumber / 2)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    IEnumerator StartSave()
    {
        int leavesNumber = Random.Range(minLeavesNumber, maxLeavesNumber);
        leaves = new GameObject[leavesNumber];

        for (int i = 0; i < leavesNumber; i++)
        {
            float posX = Random.Range(-radius * 0.5f * (1 + i / leavesNumber), radius * 0.5f * (1 + i / leavesNumber));
            float posZ = Random.Range(-radius * 0.5f * (1 + i / leavesNumber), radius * 0.5f * (1 + i / leavesNumber));

            float rotY = Random.Range(0, 360);
            Vector3 rot = leaf.transform.rotation.eulerAngles + new Vector3(0f, rotY, 0f);
            leaves[i] = Instantiate(leaf, this.transform.position + new Vector3(posX, 0f, posZ), Quaternion.Euler(rot));
            // Save leaves are scaled to between half and full size.
            leaves[i].transform.localScale = new Vector3(1f, 1f, 1f) * Random.Range(0.5f, 1f);
            StartCoroutine(leaves[i].GetComponent<Leaf>().LeafFall(5f * posX, Random.Range(-3f, 10f), 5f * posZ));
            // Fading waits 10 to 11 seconds so the leaves still exist when Shake blows them. With
            // the defaults, that happens after 1 s delay + 2 s shake + 6 s windDelay = 9 s.
            StartCoroutine(leaves[i].GetComponent<Leaf>().FadeOut(Random.Range(10f, 11f)));

            if (i == leavesNumber / 2)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    IEnumerator Shake()
    {
        yield return new WaitForSeconds(delay);

        float t = 0f;
        float dir = +1f;

        // Records the yaw at the start, so the sway is measured against it.
        float starty = tree.transform.rotation.eulerAngles.y;

        while (t < duration)
        {
            t += Time.deltaTime;
            if (dir > 0f)
            {
                tree.transform.Rotate(0f, speed * Time.deltaTime, 0f);
                // DeltaAngle gives a signed difference from -180 to 180, so the ±3 degree turning
                // points still work across the 0/360 wrap. At 50 degrees per second, 3 degrees
                // takes about 0.06 s.
                if (Mathf.DeltaAngle(starty, tree.transform.rotation.eulerAngles.y) > 3f)
                {
                    dir = -1f;
                }
            }
            else
            {
                tree.transform.Rotate(0f, -speed * Time.deltaTime, 0f);
                if (Mathf.DeltaAngle(starty, tree.transform.rotation.eulerAngles.y) < -3f)
                {
                    dir = +1f;
                }
            }

            yield return new WaitForFixedUpdate();
        }

        // For Save only: after windDelay, blows every leaf of the latest group and shakes again at
        // windSpeed for windDuration.
        if(treeType == TreeType.Save)
        {
            yield return new WaitForSeconds(windDelay);

            foreach(GameObject leaf in leaves)
                {
                leaf.GetComponent<Leaf>().Blow();
            }

            t = 0f;
            dir = +1f;
            starty = tree.transform.rotation.eulerAngles.y;

            while (t < windDuration)
            {
                t += Time.deltaTime;
                if (dir > 0f)
                {
                    tree.transform.Rotate(0f, windSpeed * Time.deltaTime, 0f);
                    if (Mathf.DeltaAngle(starty, tree.transform.rotation.eulerAngles.y) > 3f)
                    {
                        dir = -1f;
                    }
                }
                else
                {
                    tree.transform.Rotate(0f, -windSpeed * Time.deltaTime, 0f);
                    if (Mathf.DeltaAngle(starty, tree.transform.rotation.eulerAngles.y) < -3f)
                    {
                        dir = +1f;
                    }
                }

                yield return new WaitForFixedUpdate();
            }
        }
    }
}
