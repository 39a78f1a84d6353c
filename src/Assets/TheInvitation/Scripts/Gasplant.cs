/*
 * Spawns a fixed pool of Gas puffs as children and relaunches them in the pattern set by
 * gasplantType. Each pattern coroutine calls Gas.Reset with the lifetime and a direction, cycling
 * through the pool in turn. The Custom type starts no coroutine here, so its puffs move only when
 * RunCircleOnce is called.
 */
using UnityEngine;
using System.Collections;

public class Gasplant : MonoBehaviour
{
    public enum GasplantType
    {
        Continous,
        Periodic,
        Circle,
        Custom
    }

    public GasplantType gasplantType;

    public GameObject gasPrefab;
    public int maxParticles = 3;

    public float lifetime = 5;
    public float periodicDuration;
    public float periodicDelay;
    public Vector3 periodicDirection;
    public float circleSpeed = 1;

    /// <summary>
    /// Puff pool, sized to maxParticles when Start runs.
    /// </summary>
    private Gas[] gas;

    // Use this for initialization
    void Start()
    {
        gas = new Gas[maxParticles];
        for (int i = 0; i < gas.Length; ++i)
        {
            GameObject newGas = Instantiate(gasPrefab) as GameObject;
            newGas.transform.SetParent(transform);
            newGas.transform.localPosition = Vector3.zero;
            gas[i] = newGas.GetComponent<Gas>();
        }
        if (gasplantType == GasplantType.Continous)
            StartCoroutine(RunContinous());
        else if (gasplantType == GasplantType.Periodic)
            StartCoroutine(RunPeriodic());
        else if (gasplantType == GasplantType.Circle)
            StartCoroutine(RunCircle());
    }

    /// <summary>
    /// Emits one puff every lifetime/maxParticles seconds, so each puff is relaunched just as its
    /// previous lifetime ends; with lifetime 5 and 3 puffs, that is every 1.67 s. Horizontal drift
    /// is at most 0.3 units per second, and an upward speed of 0.1/lifetime lifts each puff 0.1
    /// units over its life.
    /// </summary>
    IEnumerator RunContinous()
    {
        int gasIndex = 0;
        while (true)
        {
            Vector3 moveDirection = Random.onUnitSphere * 0.3f;
            moveDirection.y = 0.1f / lifetime;
            gas[gasIndex].Reset(lifetime, moveDirection);
            gasIndex = (gasIndex + 1) % maxParticles;
            yield return new WaitForSeconds(lifetime / maxParticles);
        }
    }

    /// <summary>
    /// Emits like RunContinous, moving along periodicDirection plus up to 0.1 of horizontal jitter,
    /// and pauses for periodicDelay once periodicDuration has passed; the check runs between
    /// emissions, so a burst lasts at least periodicDuration, rounded up to whole emission
    /// intervals.
    /// </summary>
    IEnumerator RunPeriodic()
    {
        int gasIndex = 0;
        float lastDelay = Time.time;
        while (true)
        {
            if (Time.time - lastDelay > periodicDuration)
            {
                yield return new WaitForSeconds(periodicDelay);
                lastDelay = Time.time;
            }
            Vector3 moveDirection = Random.onUnitSphere * 0.1f;
            moveDirection.y = 0;
            gas[gasIndex].Reset(lifetime, periodicDirection + moveDirection);
            gasIndex = (gasIndex + 1) % maxParticles;
            yield return new WaitForSeconds(lifetime / maxParticles);
        }
    }

    IEnumerator RunCircle()
    {
        yield return null;
        while (true)
        {
            RunCircleOnce(circleSpeed);
            yield return new WaitForSeconds(periodicDelay);
        }
    }

    /// <summary>
    /// Relaunches every puff at once, each moving horizontally outward at speed in a random
    /// direction, which forms an expanding ring.
    /// </summary>
    public void RunCircleOnce(float speed)
    {
        for (int i = 0; i < gas.Length; ++i)
        {
            Vector3 moveDirection = Random.onUnitSphere;
            moveDirection.y = 0;
            moveDirection.Normalize();
            moveDirection *= speed;
            gas[i].Reset(lifetime, moveDirection);
        }
    }
}
