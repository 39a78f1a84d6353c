/*
 * Lights a floor plate once something rests on it and reports this to a registered puzzle.
 * OnCollisionStay switches the plate on when a touching object's transform is within 1.9 units,
 * and it stays on until ResetLightplate. Switching restores or zeroes the UndergroundLight range
 * cached in Start, swaps between materialOn and materialOff, and lowers or raises the plate by
 * 0.05. Puzzles register through either RegisterPuzzle overload, which also stores the index
 * reported back when the plate lights.
 */
using UnityEngine;

public class Lightplate : MonoBehaviour
{
    public Material materialOn;
    public Material materialOff;
    private UndergroundLight myLight;
    private Renderer plateRenderer;

    private float startLightRange;

    private bool isLighted;

    private SwitchableLightplatePuzzle lightplatePuzzle;
    private SwitchableDoubleLightplatePuzzle doubleLightplatePuzzle;

    private int indexInPuzzle;

    private Vector3 startPosition;

    void Start()
    {
        plateRenderer = transform.GetChild(0).GetComponent<Renderer>();
        myLight = GetComponent<UndergroundLight>();
        startLightRange = myLight.lightRange;
        // The range is cached before being zeroed, so the plate starts dark and SwitchLightplate
        // can restore it.
        myLight.lightRange = 0;

        startPosition = transform.position;
    }

    void OnCollisionStay(Collision collision)
    {
        // Uses the other object's transform position, not the contact point; e.g. a large body
        // centred 2 units away is ignored.
        if (Vector3.Distance(collision.transform.position, transform.position) > 1.9f)
            return;

        // isLighted makes this run once, so repeated stay events do nothing until a reset.
        if (!isLighted)
        {
            isLighted = true;
            SwitchLightplate(true);
        }
    }


    void SwitchLightplate(bool state)
    {
        if (state)
        {
            myLight.lightRange = startLightRange;
            plateRenderer.material = materialOn;

            // The offset is taken from startPosition, so repeated toggles never drift.
            transform.position = startPosition + Vector3.down * 0.05f;
        }
        else
        {
            myLight.lightRange = 0.0f;
            plateRenderer.material = materialOff;

            transform.position = startPosition;
        }


        // Only lighting is reported to the puzzles; a reset notifies nobody.
        if (state)
        {
            if (lightplatePuzzle != null)
            {
                lightplatePuzzle.OnLightplateLit(indexInPuzzle);
            }
            if (doubleLightplatePuzzle != null)
            {
                doubleLightplatePuzzle.OnLightplateLit(indexInPuzzle);
            }
        }
    }
    public void ResetLightplate()
    {
        if (isLighted)
        {
            isLighted = false;
            SwitchLightplate(isLighted);
        }
    }

    public bool IsLighted()
    {
        return isLighted;
    }

    public void RegisterPuzzle(SwitchableLightplatePuzzle slp, int index)
    {
        lightplatePuzzle = slp;
        indexInPuzzle = index;
    }

    /// <summary>
    /// Both overloads write the same indexInPuzzle, so the most recent registration's index is the
    /// one reported to either puzzle.
    /// </summary>
    public void RegisterPuzzle(SwitchableDoubleLightplatePuzzle slp, int index)
    {
        doubleLightplatePuzzle = slp;
        indexInPuzzle = index;
    }
}
