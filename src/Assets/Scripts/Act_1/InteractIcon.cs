/*
 * Drives a floating hand icon that shows whether Samuel can interact. One coroutine bobs the icon
 * up and down, either following parentTran or moving the icon itself when there is no parent.
 * Update keeps the icon's rotation fixed, or faces it sideways in 2D sections. Other scripts call
 * EnableIcon to show or hide the icon, choose between the normal and crossed-out hand, and pick
 * the joystick hint that matches the saved layout setting.
 */
using System.Collections;
using UnityEngine;

public class InteractIcon : MonoBehaviour
{
    [Tooltip("Hand that signifies you can interact.")]
    public GameObject interactableIcon;
    [Tooltip("Crossed out hand that signifies you can't interact.")]
    public GameObject notInteractableIcon;
    [Tooltip("The object this icon is parented to. If left empty, the object won't move with it.")]
    public Transform parentTran;

    private Vector3 offset;
    private Quaternion startRot;

    private void Start()
    {
        // The coroutine only changes position, so starting it before recording startRot does not
        // affect the rotation that is saved.
        StartCoroutine(MoveHand());

        startRot = transform.rotation;
    }

    private void Update()
    {
        // The saved rotation is restored every frame, so the icon never turns with its parent. The
        // 2D case then replaces it with a fixed 90-degree turn about Y.
        transform.rotation = startRot;

        if(Samuel.samuelController.Is2dSection())
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }
    }

    /// <summary>
    /// The offset rises to 0.5 and falls back to 0 at 0.25 units per second, so one cycle takes
    /// about 4 seconds. Each phase ends only once it has passed its limit, so the offset can
    /// overshoot slightly.
    /// </summary>
    private IEnumerator MoveHand()
    {
        while(true)
        {
            while (offset.y < 0.5f)
            {
                offset += 0.25f * Vector3.up * Time.deltaTime;
                if (parentTran != null)
                {
                    // The icon sits one unit above the parent plus the bob offset, pushed 5 times
                    // the TowardsCamera vector out. In 2D sections that push is dropped.
                    transform.position = parentTran.position + Vector3.up + offset + 5f * CameraFollow.TowardsCamera(parentTran.position + Vector3.up + offset);
                    if(Samuel.samuelController.Is2dSection())
                    {
                        transform.position = parentTran.position + Vector3.up + offset;
                    }
                } 
                else
                {
                    // Without a parent, the icon moves itself by the same step in its own local
                    // space.
                    transform.Translate(0.25f * Vector3.up * Time.deltaTime);
                }
                yield return null;
            }
            while (offset.y > 0f)
            {
                offset += 0.25f * Vector3.down * Time.deltaTime;
                if (parentTran != null)
                {
                    transform.position = parentTran.position + Vector3.up + offset + 5f * CameraFollow.TowardsCamera(parentTran.position + Vector3.up + offset);
                    if (Samuel.samuelController.Is2dSection())
                    {
                        transform.position = parentTran.position + Vector3.up + offset;
                    }
                }
                else
                {
                    transform.Translate(0.25f * Vector3.down * Time.deltaTime);
                }
                yield return null;
            }
        }
        
    }

    public void EnableIcon(bool isIconEnabled, bool isIconInteractable = true)
    {
        // This first loop turns every child renderer on or off, including those of both hand
        // objects.
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = isIconEnabled;
        }

        interactableIcon.SetActive(isIconInteractable);
        notInteractableIcon.SetActive(!isIconInteractable);

        // The joystick hints are only sorted when the icon is shown. Once the icon is hidden, they
        // stay off from the loop above.
        if(isIconEnabled && isIconInteractable)
        {
            foreach (Renderer r in interactableIcon.GetComponentsInChildren<Renderer>())
            {
                // Only one of the two joystick variants is shown, chosen by the classic layout
                // setting.
                if(r.name == "joystickClassic")
                {
                    r.enabled = RememberGameSettings.gameSettings.useClassicJoystickLayout;
                }
                else if (r.name == "joystickAlt")
                {
                    r.enabled = !RememberGameSettings.gameSettings.useClassicJoystickLayout;
                }
            }
        }
        if (isIconEnabled && !isIconInteractable)
        {
            foreach (Renderer r in notInteractableIcon.GetComponentsInChildren<Renderer>())
            {
                if (r.name == "joystickClassic")
                {
                    r.enabled = RememberGameSettings.gameSettings.useClassicJoystickLayout;
                }
                else if (r.name == "joystickAlt")
                {
                    r.enabled = !RememberGameSettings.gameSettings.useClassicJoystickLayout;
                }
            }
        }
    }
}
