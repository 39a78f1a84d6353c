// Stand-in for Unity's UI components (UnityEngine.UI, and UnityEngine's CanvasGroup and
// HorizontalWrapMode): graphics keep what is set (nothing is drawn), selectables keep their
// interactable state and navigation and select through the EventSystem, a Button raises onClick,
// a Toggle and a Slider raise onValueChanged when their value changes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        private string textValue = string.Empty;

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public float lineSpacing { get; set; } = 1f;

        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
    }

    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }

        public Selectable selectOnDown { get; set; }
    }

    public class Selectable : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        private bool interactableFlag = true;
        private Graphic targetGraphic;

        public Navigation navigation { get; set; }

        // The graphic the selectable tints: the one set, else (as the editor sets it) the
        // object's own graphic.
        public Image image
        {
            get { return (targetGraphic != null ? targetGraphic : GetComponent<Graphic>()) as Image; }
            set { targetGraphic = value; }
        }

        public bool interactable
        {
            get { return interactableFlag; }
            set
            {
                if (interactableFlag == value)
                {
                    return;
                }
                interactableFlag = value;
                EventSystem system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        // Its own flag and those of the enabled CanvasGroups on it and its parents.
        internal bool IsInteractable()
        {
            if (!interactableFlag)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }

        // Selection only changes the selectable's look (its transition), which is not drawn.
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Test-facing: a click or submit on the button, as the input module sends it: raises
        // onClick if the button is active, enabled and interactable (CanvasGroups included).
        public void Click()
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool isOnFlag = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return isOnFlag; }
            set
            {
                if (isOnFlag == value)
                {
                    return;
                }
                isOnFlag = value;
                onValueChanged.Invoke(isOnFlag);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float sliderValue;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // Clamped to the slider's range, Unity's default 0..1.
        public float value
        {
            get { return sliderValue; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (sliderValue == clamped)
                {
                    return;
                }
                sliderValue = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }
}
