/*
 * Toggles the object's local scale between its scale at Start and finalScale. Each move waits
 * startDelay and then lerps over duration seconds from whatever scale the object has at that
 * moment, so a toggle mid-move reverses from the current size.
 */
using UnityEngine;
using System.Collections;

public class SwitchableChangeScale : Switchable {

    public Vector3 finalScale;
    private Vector3 startScale;
    public float duration = 5f;
    private bool isAtStart = true;
    public float startDelay;

    void Start()
    {
        startScale = transform.localScale;
    }

    public override void OnSwitch(Switch newSwitch)
    {
        if (isAtStart == true)
        {
            StopAllCoroutines();
            StartCoroutine(ChangeScale(finalScale));
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(ChangeScale(startScale));
        }

        // The flag flips at call time, before the delay has passed.
        isAtStart = !isAtStart;
        
        if (newSwitch != null)
        {
            lastSwitch = newSwitch;
        }
    }

    public IEnumerator ChangeScale(Vector3 newScale)
    {
        yield return new WaitForSeconds(startDelay);

        Vector3 currentStartScale = transform.localScale;
        float i = 0f;

        while (i < 1f)
        {
            transform.localScale = Vector3.Lerp(currentStartScale, newScale, i);
            
            yield return null;
            // i is raised after the yield, so the first frame writes the current scale unchanged.
            i += Time.deltaTime / duration;
        }
    }
}
