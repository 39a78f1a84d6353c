/*
 * Runs a two-step hint once, the first time Samuel.samuelTran comes within radius, checking once
 * per second. Each step first waits until no Tutorial is active; tutorial2 follows tutorial1 and
 * stays for seven seconds.
 */
using System.Collections;
using UnityEngine;

public class TutorialDeleteAll : MonoBehaviour
{
    public Tutorial tutorial1;
    public Tutorial tutorial2;
    public float radius;

    private void Start()
    {
        StartCoroutine(CheckDistance());
    }

    private IEnumerator CheckDistance()
    {
        while (true)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < radius)
            {
                while (Tutorial.isActive)
                {
                    yield return null;
                }
                tutorial1.Show();
                // When DrawnObjects has no children, tutorial1 shows for a fixed three seconds;
                // otherwise it stays until the cancel button is pressed or the child count drops
                // to zero.
                if (DrawnObjects.drawnObjects.transform.childCount == 0)
                {
                    yield return new WaitForSeconds(3f);
                }
                else
                {
                    while (!InkedInput.CancelButtonDown() && DrawnObjects.drawnObjects.transform.childCount != 0)
                    {
                        yield return null;
                    }
                }
                tutorial1.Hide();

                while (Tutorial.isActive)
                {
                    yield return null;
                }

                tutorial2.Show();
                yield return new WaitForSeconds(7f);
                tutorial2.Hide();

                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
