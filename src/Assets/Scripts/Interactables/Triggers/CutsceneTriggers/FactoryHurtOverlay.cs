/*
 * Waits until Samuel enters a trigger box. It then finds the scene object named SamHurt, swaps its
 * sprite for a white damage overlay and sets its blend mode to Normal. The box is built once in
 * Start, and the coroutine ends after this single swap.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BlendModes;

public class FactoryHurtOverlay : MonoBehaviour
{
    public Sprite whiteDamageOverlay;
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;

    private Bounds triggerBounds;

    // Start is called before the first frame update
    void Start()
    {
        triggerBounds = new Bounds(transform.position+triggerPosition, triggerDimensions);
        StartCoroutine(CheckTrigger());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator CheckTrigger()
    {
        while (!triggerBounds.Contains(Samuel.samuelTran.position))
        {
            yield return null;
        }

        var samHurt = GameObject.Find("SamHurt");
        samHurt.GetComponent<Image>().sprite = whiteDamageOverlay;
        samHurt.GetComponent<BlendModeEffect>().BlendMode = BlendMode.Normal;
    }
}
