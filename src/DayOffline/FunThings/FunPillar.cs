/*
 * Sinks the pillar one unit below its start position when tagged objects, or the player's
 * non-trigger colliders, are in a box offset from it. It holds the pillar down for a second,
 * launches it back, and unlocks an achievement. CheckForCubes polls ten times a second, and
 * isTriggered lets only one MovePillar cycle run at a time.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class FunPillar : MonoBehaviour
{

    public Vector3 triggerCenter;
    public Vector3 triggerDimensions;
    public float catapultSpeed = 10f;

    private Vector3 startPos;
    private bool isTriggered;

    void Start()
    {
        startPos = transform.position;

        StartCoroutine(CheckForCubes());
    }

    IEnumerator CheckForCubes()
    {
        while (true)
        {
            // OverlapBox takes half extents, so triggerDimensions is the full box size.
            Collider[] colliders = Physics.OverlapBox(transform.position + triggerCenter, triggerDimensions / 2);
            int curCubesNumber = 0;

            string[] keys = { "Player", "BlueSphere", "BlueCube", "BlueRamp", "Sphere", "Cube", "IceCube" };
            int[] values = { 1, 1, 1, 1, 1, 1, 1 };
            foreach (Collider c in colliders)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (c.tag.Equals(keys[i]))
                    {
                        curCubesNumber += values[i];
                    }
                }

                // A player trigger collider was counted above and is taken back here, so only the
                // player's non-trigger colliders count. One solid and one trigger collider give 1
                // + 1 - 1 = 1.
                if (c.tag.Equals("Player") && c.isTrigger)
                {
                    curCubesNumber--;
                }
            }

            if (!isTriggered && curCubesNumber != 0)
            {
                isTriggered = true;
                StartCoroutine(MovePillar());
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator MovePillar()
    {
        Vector3 startPosition = transform.position;
        Vector3 finalPosition = startPos + Vector3.down;

        Rigidbody myRigidbody = GetComponent<Rigidbody>();

        for (float t = 0; t < 1f; t += Time.deltaTime)
        {
            myRigidbody.MovePosition(Vector3.Lerp(startPosition, finalPosition, t));
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        // With catapultSpeed 10 the return takes about a tenth of a second. The line after the
        // loop puts the pillar exactly at startPos.
        for (float t = 0; t < 1f; t += catapultSpeed * Time.deltaTime)
        {
            myRigidbody.MovePosition(Vector3.Lerp(finalPosition, startPos, t));
            yield return null;
        }

        myRigidbody.MovePosition(Vector3.Lerp(finalPosition, startPos, 1f));

        yield return new WaitForSeconds(1f);
        SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_SKILL_2);

        isTriggered = false;
    }


}
