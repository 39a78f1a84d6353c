/*
 * Shows an extra interact icon while Samuel stands inside a box placed relative to this object.
 * Start creates the icon from the shared prefab, makes it follow this transform and hides it.
 * Update then shows or hides the icon only when Samuel enters or leaves the box.
 */
using UnityEngine;

public class ExtraInteractIcon : MonoBehaviour
{
    [Tooltip("Where relative to the object should the icon appear.")]
    public Vector3 triggerPosition;
    [Tooltip("The dimensions of the area where the icon appears.")]
    public Vector3 triggerDimensions;

    private GameObject interactIconGO;
    private InteractIcon interactIcon;
    private Bounds triggerBounds;
    private bool isIn;

    private void Start()
    {
        // The box is built once at Start, so it stays where the object was at that moment.
        triggerBounds = new Bounds(transform.position + triggerPosition, triggerDimensions);
        interactIconGO = Instantiate(InkedPrefabs.inkedPrefabs.interactIconPrefab, transform.position + new Vector3(0f, 1f, 0f), Quaternion.Euler(0f, 90f, 0f));
        interactIcon = interactIconGO.GetComponent<InteractIcon>();
        // With parentTran set, InteractIcon's bobbing coroutine positions the icon relative to
        // this object.
        interactIcon.parentTran = transform;
        interactIcon.EnableIcon(false, true);
    }

    private void Update()
    {
        if (!isIn && triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isIn = true;
            interactIcon.EnableIcon(true, true);
        }
        else if (isIn && !triggerBounds.Contains(Samuel.samuelTran.position))
        {
            isIn = false;
            interactIcon.EnableIcon(false, true);
        }
    }
}
