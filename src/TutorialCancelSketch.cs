/*
 * Shows a tutorial once, the first time Samuel.samuelTran comes within radius of this object,
 * checking once per second. It then waits until ObjectsScript.objectsScript.IsAdding() returns
 * true and no Tutorial is active, and shows the tutorial until the cancel button is pressed or the
 * distance grows too large.
 */
using System.Collections;
using UnityEngine;

public class TutorialCancelSketch : MonoBehaviour
{
    public Tutorial tutorial;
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
                while (!ObjectsScript.objectsScript.IsAdding())
                {
                    yield return null;
                }

                while (Tutorial.isActive)
                {
                    yield return null;
                }

                tutorial.Show();
                // Example: with radius 5 the check starts inside 5 units, and the tutorial hides
                // once the distance is 10 or more, even without the cancel button.
                while (!InkedInput.CancelButtonDown() && Vector3.Distance(Samuel.samuelTran.position, transform.position) < 2 * radius)
                {
                    yield return null;
                }
                tutorial.Hide();

                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
