/*
 * Plays a scripted scene only when Samuel starts within 5 units of this object. Player control is
 * taken away and the monster slowed, then Buddy walks a fixed route, carrying the glowstone on one
 * leg, before speed and control are restored. Each Buddy move is awaited with yield return
 * StartCoroutine, so the steps run strictly in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroCutscene : MonoBehaviour
{
    public UndergroundMonster monster;
    /// <summary>
    /// Offsets from this object's position; five are read, 0 and 4 as teleport spots and 1 to 3 as
    /// walk targets.
    /// </summary>
    public Vector3[] buddyPositions;
    public Transform glowstoneTransform;

    void Start()
    {
        if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < 5)
        {
            StartCoroutine(StartCutscene());
        }
    }

    IEnumerator StartCutscene()
    {
        yield return null;

        Samuel.samuelController.CanControl(false);

        float oldSpeed = monster.speed;
        monster.speed = 1.5f;

        yield return new WaitForSeconds(9);

        Buddy.Teleport(transform.position + buddyPositions[0]);
        yield return StartCoroutine(Buddy.MoveToPosition(transform.position + buddyPositions[1], 8));

        Transform glowstoneParent = glowstoneTransform.parent;

        // Parenting carries the glowstone with Buddy on the next move; the saved parent lets it be
        // put back afterwards.
        glowstoneTransform.SetParent(Buddy.buddyTran);

        yield return StartCoroutine(Buddy.MoveToPosition(transform.position + buddyPositions[2], 2));

        glowstoneTransform.SetParent(glowstoneParent);

        monster.speed = oldSpeed;

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(Buddy.MoveToPosition(transform.position + buddyPositions[3], 5));
        Buddy.Teleport(transform.position + buddyPositions[4]);

        Samuel.samuelController.CanControl(true);
    }
}
