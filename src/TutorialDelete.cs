/*
 * Polls every half second until Samuel.samuelTran is within radius, then runs ShowTutorial once.
 * tut[0] appears a second later, once no Tutorial is active, and stays until
 * InkedInput.CycleDirection() is nonzero or DrawnObjects has exactly one child, then for one more
 * second. Three seconds later, on non-keyboard input only, tut[1] is shown for ten seconds.
 */
using System.Collections;
using UnityEngine;

public class TutorialDelete : MonoBehaviour
{
    /// <summary>
    /// Needs at least two entries when input is not keyboard; otherwise only tut[0] is used.
    /// </summary>
    public Tutorial[] tut;
    public float radius;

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
                // ShowTutorial runs as its own coroutine and the distance check ends with break,
                // so the sequence runs at most once.
                StartCoroutine(ShowTutorial());
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator ShowTutorial()
    {
        yield return new WaitForSeconds(1f);
        while (Tutorial.isActive)
        {
            yield return null;
        }
        tut[0].Show();
        while(InkedInput.CycleDirection() == 0f && DrawnObjects.drawnObjects.transform.childCount != 1)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        tut[0].Hide();
        yield return new WaitForSeconds(3f);
        // Keyboard input ends the sequence here, so tut[1] is never shown to it.
        if (!InkedInput.IsKeyboard())
        {
            while (Tutorial.isActive)
            {
                yield return null;
            }
            tut[1].Show();
            yield return new WaitForSeconds(10f);
            tut[1].Hide();
        }
    }
}
