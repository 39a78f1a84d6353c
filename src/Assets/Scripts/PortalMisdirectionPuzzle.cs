/*
 * Shows the portal and starts the background level load the first time Samuel's position enters a
 * box. The box is centred at this object's position plus triggerPosition, with full size
 * triggerDimensions.
 */
using UnityEngine;

public class PortalMisdirectionPuzzle : MonoBehaviour
{
    public Vector3 triggerPosition;
    public Vector3 triggerDimensions;
    public GameObject portal;
    public LoadLevelInBackground loadLevelInBackground;

    Bounds triggerBounds;
    bool isDone;

    // Use this for initialization
    void Start()
    {
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);

        portal.SetActive(false);
    }

    void Update()
    {
        if (!isDone && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isDone = true;
            portal.SetActive(true);
            loadLevelInBackground.ActivateTrigger();
        }
    }


}
