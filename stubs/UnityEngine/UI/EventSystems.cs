// Stand-in for UnityEngine.EventSystems: the EventSystem keeps the selected object and, as
// Unity's does, sends OnDeselect to the old one's and OnSelect to the new one's enabled
// IDeselectHandler/ISelectHandler components. EventSystem.current is the first enabled one.
// No pointer raycasting: pointer handlers are called by whoever plays the pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// EventSystem.current is the first system in a static list that enabled systems join and
    /// disabled ones leave. Selecting sends deselect and select events to the enabled handler
    /// components, and nested selects are refused.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject selected;
        private bool selecting;

        static EventSystem()
        {
            Engine.onReset += () => systems.Clear();
        }

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public GameObject currentSelectedGameObject { get { return selected; } }

        internal bool alreadySelecting { get { return selecting; } }

        private void OnEnable()
        {
            systems.Add(this);
        }

        private void OnDisable()
        {
            systems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            selecting = true;
            try
            {
                if (selected == this.selected)
                {
                    return;
                }
                BaseEventData eventData = new BaseEventData(this);
                foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(this.selected))
                {
                    handler.OnDeselect(eventData);
                }
                this.selected = selected;
                foreach (ISelectHandler handler in Handlers<ISelectHandler>(selected))
                {
                    handler.OnSelect(eventData);
                }
            }
            finally
            {
                selecting = false;
            }
        }

        // The object's components that take the event: active and enabled ones only.
        private static List<T> Handlers<T>(GameObject target) where T : class
        {
            List<T> found = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return found;
            }
            foreach (Component c in target.GetComponents<Component>())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    found.Add(handler);
                }
            }
            return found;
        }
    }

    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        public GameObject selectedObject { get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; } }
    }

    /// <summary>
    /// Carries only eligibleForClick, unlike Unity's pointer data with its position, button and
    /// hover fields.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public bool eligibleForClick { get; set; }
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
