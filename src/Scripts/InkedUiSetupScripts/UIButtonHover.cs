/*
 * Colours a button's child Text and plays a hover sound on pointer enter and on selection. It
 * tracks selection so that moving the pointer off a selected button keeps its highlight. Pointer
 * up, and pointer exit when no press is eligible for a click, clear the EventSystem selection,
 * which fires OnDeselect and restores the normal colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FMODUnity;

public class UIButtonHover : MonoBehaviour, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler, ISelectHandler, IDeselectHandler {

    private bool isSelected;

	public Color normalColor = new Color(20/255f, 29/255f, 162/255f, 1f);
	public Color hoverColor = Color.white;

	/// <summary>
	/// Same RGB as the default normalColor; the fade variant differs only in alpha 0.7.
	/// </summary>
	public static Color inkedBlueColor = new Color(20/255f, 29/255f, 162/255f, 1f);
	public static Color inkedBlueColorFade = new Color(20/255f, 29/255f, 162/255f, 0.7f);

	//SOUND
	[EventRef] string soundClipHover = "event:/Inked/General/Menu/Menu scroll";

	public void OnPointerEnter(PointerEventData eventData)
    {
        // Highlights and plays the sound only when the press is not eligible for a click or
        // nothing is selected.
        if (!eventData.eligibleForClick || eventData.selectedObject == null)
        {
            GetComponentInChildren<Text>().color = hoverColor;
			RuntimeManager.PlayOneShot(soundClipHover, this.transform.position);
		}
    }

	public void OnPointerExit(PointerEventData eventData)
    {
        // Prevent deselection.
        // If deselection is permitted, this will cause the selected item to deselect.
        // See: OnDeselect(eventData)
        if (!isSelected)
        {
            GetComponentInChildren<Text>().color = normalColor;
        }

        if (!eventData.eligibleForClick)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
	}

	public void OnPointerUp(PointerEventData eventData) {
		// Clearing the selection after a click deselects this button, so it goes back to
		// normalColor instead of staying highlighted.
		EventSystem.current.SetSelectedGameObject(null);
	}

    public void OnSelect(BaseEventData eventData) {
        GetComponentInChildren<Text>().color = hoverColor;
		isSelected = true;
		RuntimeManager.PlayOneShot(soundClipHover, this.transform.position);
	}

    public void OnDeselect(BaseEventData eventData) {
        GetComponentInChildren<Text>().color = normalColor;
		isSelected = false;
	}

    public bool IsSelected() {
        return isSelected;
    }

}
