/*
 * Waits for lightBox to come inside a box-shaped trigger, then after 20 seconds slides heavyBox
 * backward for about one second.
 */
using UnityEngine;
using System.Collections;

public class DesertTurbineIntro : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public Transform lightBox;
    public Transform heavyBox;

    private Bounds triggerBounds;
    
    private void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        StartCoroutine(CheckTrigger());
    }

    private IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(lightBox.position))
        {
            yield return null;
        }

        yield return new WaitForSeconds(20f);

        float i = 0f;
        // Moves heavyBox at one unit per second until the summed frame time reaches 1, which comes
        // to a little over one unit in total.
        while (i < 1f)
        {
            heavyBox.transform.position += Vector3.back * Time.deltaTime;
            
            yield return null;
            i += Time.deltaTime;
        }
    }
}
