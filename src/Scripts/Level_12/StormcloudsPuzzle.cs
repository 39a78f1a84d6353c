/*
 * Checks once a second, until solved, whether a box holds both a heated and a frozen
 * FrostlandCloud. When it does, RainFall locks the three levers, turns off both cloud generators
 * and the freeze ray, and clears the generators' clouds. Storm clouds are then dissolved in over
 * three seconds, and the water rises 3 units while the buoys move up 2 and right 1 over about ten
 * seconds. Finally the clouds dissolve out and are hidden, and the five stairs are switched in
 * three steps, one second apart.
 */
using System.Collections;
using UnityEngine;

public class StormcloudsPuzzle : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public SwitchLever lever1;
    public SwitchLever lever2;
    public CloudGenerator generator1;
    public CloudGenerator generator2;
    public FreezeRay freezeRay;
    public SwitchLever leverFreezeRay;
    public GameObject stormClouds;
    public Transform water;
    public Transform[] buoys;
    public SwitchableDoor stairs1;
    public SwitchableDoor stairs2;
    public SwitchableDoor stairs3;
    public SwitchableDoor stairs4;
    public SwitchableDoor stairs5;
    bool isDone;

    void Start()
    {
        StartCoroutine(CheckClouds());
    }

    IEnumerator CheckClouds()
    {
        while (!isDone)
        {
            bool iceFound = false;
            bool heatFound = false;
            // OverlapBox reads triggerDimensions as half extents, so the checked box is twice
            // these sizes across.
            Collider[] colliders = Physics.OverlapBox(transform.position + triggerPosition, triggerDimensions);
            foreach (Collider c in colliders)
            {
                // Heat and ice may come from different clouds or from one cloud that reports both.
                if (c.GetComponent<FrostlandCloud>() != null)
                {
                    if (c.GetComponent<FrostlandCloud>().IsHeated())
                    {
                        heatFound = true;
                    }
                    if (c.GetComponent<FrostlandCloud>().IsFrozen())
                    {
                        iceFound = true;
                    }
                }
            }

            if (heatFound && iceFound)
            {
                isDone = true;
                StartCoroutine(RainFall());
            }

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator RainFall()
    {
        lever1.isSwitched = true;
        lever2.isSwitched = true;
        leverFreezeRay.isSwitched = true;

        generator1.isOn = false;
        generator2.isOn = false;

        // The freeze ray is switched only if it is on, so it always ends off.
        if (freezeRay.IsOn())
        {
            freezeRay.OnSwitch(null);
        }

        generator1.RemoveAllClouds(0f);
        generator2.RemoveAllClouds(0f);

        stormClouds.SetActive(true);
        // The dissolve is set to 1 at once, then animated to 0 over three seconds; the reverse is
        // done before the clouds are hidden.
        InkedUtils.DissolveImmediate(stormClouds, 1f);
        yield return StartCoroutine(InkedUtils.Dissolve(stormClouds, 0f, 3f));

        Vector3 startWaterPosition = water.position;
        // Start positions are stored first so each Lerp runs between fixed endpoints instead of
        // drifting from a moving start.
        Vector3[] startBuoyPositions = new Vector3[buoys.Length];
        for (int i = 0; i < buoys.Length; i++)
        {
            startBuoyPositions[i] = buoys[i].position;
        }

        // At 0.1 per second the rise lasts about ten seconds.
        for (float t = 0f; t < 1f; t += 0.1f * Time.deltaTime)
        {
            water.position = Vector3.Lerp(startWaterPosition, startWaterPosition + 3f * Vector3.up, t);
            for (int i = 0; i < buoys.Length; i++)
            {
                buoys[i].position = Vector3.Lerp(startBuoyPositions[i], startBuoyPositions[i] + 2f * Vector3.up + Vector3.right, t);
            }

            yield return null;
        }

        yield return StartCoroutine(InkedUtils.Dissolve(stormClouds, 1f, 3f));
        stormClouds.SetActive(false);

        stairs1.OnSwitch(null);
        yield return new WaitForSeconds(1f);
        stairs2.OnSwitch(null);
        stairs3.OnSwitch(null);
        yield return new WaitForSeconds(1f);
        stairs4.OnSwitch(null);
        stairs5.OnSwitch(null);
    }
}
