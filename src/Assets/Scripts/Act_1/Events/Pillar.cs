/*
 * Raises or lowers a pillar by the difference between the objects resting on its partner and on
 * itself. After one second, CheckForCubes counts tagged colliders above the pillar every 0.1 s. On
 * a change it passes the count to secondPillar and restarts its own MovePillar, and the partner's
 * UpdateCubesNumber restarts the partner's move too. MovePillar waits moveDelay, clamps the
 * difference to minCubes..maxCubes and slerps from the current spot to startPos plus movePerCube
 * times it. StopPillars and StartPillars set the halt flag on both pillars at once.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class Pillar : MonoBehaviour
{
    public float speed = 1f;

    [EventRef]
    public string soundClipLock = "event:/Inked/Act 1/Pillar/Pillar lock";

    [EventRef]
    public string soundClipMoving = "event:/Inked/Act 1/Pillar/Pillar moving";

    public Pillar secondPillar;

    public Vector3 triggerCenter;
    public Vector3 triggerDimensions;
    public Vector3 movePerCube;

    public int minCubes;
    public int maxCubes;

    public float moveDelay;

    private Vector3 startPos;

    private int cubesNumber = 0;
    private int secondCubesNumber = 0;

    private bool isPillarStopped = false;

    private Coroutine moveCoroutine;

    // Use this for initialization
    void Start()
    {
        startPos = transform.position;
        StartCoroutine(CheckForCubes());
    }

    IEnumerator CheckForCubes()
    {
        yield return new WaitForSeconds(1.0f);

        while (true)
        {
            // The box bottom stays put while its top rises one unit per counted object. With 2
            // objects the centre moves up 1 and the half-height grows by 1, so stacked objects
            // keep being counted.
            Collider[] colliders = Physics.OverlapBox(transform.position + triggerCenter + 0.5f * Vector3.up * (float)cubesNumber,
                0.5f * Vector3.up * (float)cubesNumber + (triggerDimensions / 2.0f));

            int curCubesNumber = 0;

            string[] keys = {"Player", "BlueSphere", "BlueCube", "BlueRamp", "Sphere", "Cube", "IceCube"};
            int[] values = {1, 1, 1, 1, 1, 1, 1};

            foreach (Collider c in colliders)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (c.tag.Equals(keys[i]))
                    {
                        curCubesNumber += values[i];
                    }
                }

                if (c.tag.Equals("Player"))
                {
                    // A Player-tagged trigger collider adds 1 above and is taken back here, so
                    // only solid Player colliders count.
                    if (c.isTrigger)
                    {
                        curCubesNumber--;
                    }
                }
            }

            if (curCubesNumber != cubesNumber)
            {
                cubesNumber = curCubesNumber;
                secondPillar.UpdateCubesNumber(cubesNumber);
                if (moveCoroutine != null)
                {
                    StopCoroutine(moveCoroutine);
                }
                moveCoroutine = StartCoroutine(MovePillar());
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void UpdateCubesNumber(int _secondCubesNumber)
    {
        secondCubesNumber = _secondCubesNumber;
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }
        moveCoroutine = StartCoroutine(MovePillar());
    }

    IEnumerator MovePillar()
    {
        yield return new WaitForSeconds(moveDelay);

        // Example: the partner holds 3 and this pillar 1, with limits -2..2. The diff is 2, so the
        // target is startPos + 2 * movePerCube.
        int diff = secondCubesNumber - cubesNumber;

        if (diff < minCubes)
        {
            diff = minCubes;
        }

        if (diff > maxCubes)
        {
            diff = maxCubes;
        }

        Vector3 startPosition = transform.position;
        Vector3 finalPosition = startPos + movePerCube * diff;

        // Sounds are muted during the first two seconds of play and for moves under 0.1.
        if (Vector3.Distance(startPosition, finalPosition) > 0.1f && Time.time > 2f)
        {
            RuntimeManager.PlayOneShot(soundClipMoving, transform.position);
        }

        float i = 0;
        while (i < 1.0f)
        {
            if (isPillarStopped)
            {
                break;
            }

            // Advances once per physics step, so a full move lasts about 1/speed seconds.
            i += speed * Time.fixedDeltaTime;
            transform.position = Vector3.Slerp(startPosition, finalPosition, i);
            yield return new WaitForFixedUpdate();
        }

        if (Vector3.Distance(startPosition, finalPosition) > 0.1f && Time.time > 2f)
        {
            RuntimeManager.PlayOneShot(soundClipLock, transform.position);
        }
    }

    public void StopPillars()
    {
        isPillarStopped = true;
        secondPillar.isPillarStopped = true;
    }

    public void StartPillars()
    {
        isPillarStopped = false;
        secondPillar.isPillarStopped = false;
        // A count is never negative, so -1 forces the next check to see a change and re-send the
        // counts and moves.
        cubesNumber = -1;
    }

    public int CubesNumber()
    {
        return cubesNumber;
    }
}
