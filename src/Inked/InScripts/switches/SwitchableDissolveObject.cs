/*
 * Sets a dissolve level at Start and, on each OnSwitch, animates it to finalLevel over duration
 * through InkedUtils. A level of 1 goes with an inactive object: the object is hidden at Start
 * when startLevel is 1, reactivated before the animation, and hidden again after it when
 * finalLevel is 1.
 */
using System.Collections;
using UnityEngine;

public class SwitchableDissolveObject : Switchable
{
	public float finalLevel;
	public float startLevel = 1f;
    public float duration = 1f;
	
	void Start()
	{
		InkedUtils.DissolveImmediate(gameObject, startLevel);

        if (startLevel == 1f)
        {
            gameObject.SetActive(false);
        }
	}

    public override void OnSwitch(Switch newSwitch)
    {
        if (startLevel == 1f)
        {
            // Activated first because coroutines cannot start on an inactive object.
            gameObject.SetActive(true);
        }

        StartCoroutine(DissolveThenHide());
    }

    private IEnumerator DissolveThenHide()
    {
        // Yielding on the nested coroutine waits for the dissolve to finish before deciding
        // whether to hide.
        yield return StartCoroutine(InkedUtils.Dissolve(gameObject, finalLevel, duration));

        if (finalLevel == 1f)
        {
            gameObject.SetActive(false);
        }
    }
}
