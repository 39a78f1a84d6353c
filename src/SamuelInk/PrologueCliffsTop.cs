/*
 * Hides the checkpoint markers, then waits for the logo to be collected. Love is snapped to the
 * first checkpoint if more than 5 units away, and after 12 seconds walks through the middle
 * checkpoints, waiting at each for Samuel to come within 10 units. Love then goes to the last
 * checkpoint and turns to match its rotation.
 */
using System.Collections;
using UnityEngine;

public class PrologueCliffsTop : MonoBehaviour
{
    public PrologueLogoReveal prologueLogoReveal;
    public Transform loveCheckpoints;

    void Start()
    {
        foreach(Renderer renderer in loveCheckpoints.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = false;
        }

        StartCoroutine(CheckTrigger());
    }

    IEnumerator CheckTrigger()
    {
        while(!prologueLogoReveal.IsCollected())
        {
            yield return null;
        }

        if(Vector3.Distance(Love.loveTran.position, loveCheckpoints.GetChild(0).position) > 5)
        {
            Love.loveTran.position = loveCheckpoints.GetChild(0).position;
            Love.loveTran.rotation = loveCheckpoints.GetChild(0).rotation;
        }
        

        yield return new WaitForSeconds(12f);

        // The loop covers children 1 through childCount - 2; child 0 is the start and the last
        // child is handled below. For example, 5 children give 1, 2, 3 here and then 4.
        for(int i = 1; i<loveCheckpoints.childCount -1; i++)
        {
            yield return StartCoroutine(Love.loveController.MoveToPositionIE(loveCheckpoints.GetChild(i).position, 1f, false));

            while(Vector3.Distance(Samuel.samuelTran.position, loveCheckpoints.GetChild(i).position) > 10)
            {
                yield return null;
            }
        }

        yield return StartCoroutine(Love.loveController.MoveToPositionIE(loveCheckpoints.GetChild(loveCheckpoints.childCount - 1).position, 1f, false));

        float t = 0;

        // At 180 degrees per second for about 1 second, Love can reach any target rotation.
        while(t<1)
        {
            Love.loveTran.rotation = Quaternion.RotateTowards(Love.loveTran.rotation, loveCheckpoints.GetChild(loveCheckpoints.childCount - 1).rotation, 180 * Time.deltaTime);
            yield return null;

            t += Time.deltaTime;
        }
    }
}
