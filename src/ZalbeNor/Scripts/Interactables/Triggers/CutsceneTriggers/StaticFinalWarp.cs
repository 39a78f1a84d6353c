/*
 * When Samuel enters a trigger box, this disables checkpoint restarts and grows a white circle
 * from zero to 30 times unit scale. It then waits one second and activates the linked background
 * level load.
 */
using System.Collections;
using UnityEngine;

public class StaticFinalWarp : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions = new Vector3(10, 2, 10);
    public LoadLevelInBackground loadLevelInBackground;
    public Transform whiteCircle;

    private Bounds triggerBounds;

    void Start()
    {
        triggerBounds = new Bounds(transform.position+triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }

        InkedUI.SetCanRestartCheckpoint(false);
        Vector3 startScale = Vector3.zero;
        Vector3 endScale = 30*Vector3.one;
        float i = 0;
        while (i < 1)
        {
            whiteCircle.transform.localScale = Vector3.Lerp(startScale, endScale, i);
            yield return null;
            // i rises by three times frame time, so the growth takes about a third of a second;
            // the scale is then set exactly to the end value.
            i += 3*Time.deltaTime;
        }
        whiteCircle.transform.localScale = endScale;
        
        yield return new WaitForSeconds(1);
        loadLevelInBackground.ActivateTrigger();
    }
}
