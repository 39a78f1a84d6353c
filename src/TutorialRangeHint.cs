/*
 * Shows the tutorial once, for duration seconds, the first time Samuel.samuelTran is within radius
 * of this object, checked once per second.
 */
using System.Collections;
using UnityEngine;

public class TutorialRangeHint : MonoBehaviour
{
    public Tutorial tutorial;
    public float radius;
    public float duration;

    private void Start()
    {
        StartCoroutine(CheckDistance());
    }

    private IEnumerator CheckDistance()
    {
        while(true)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < radius)
            {
                // Tutorial.isActive is a static flag, so this waits on a state shared by every
                // tutorial before showing this one.
                while (Tutorial.isActive)
                {
                    yield return null;
                }
                tutorial.Show();
                yield return new WaitForSeconds(duration);
                tutorial.Hide();
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
