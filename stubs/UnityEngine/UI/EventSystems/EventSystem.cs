// Stand-in for the game engine: the UI selection; the current system is the first one enabled.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject currentSelected;

        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set
            {
                // An event system that is not enabled is ignored without a message, while Unity
                // logs an error for it.
                if (systems.Remove(value))
                {
                    systems.Insert(0, value);
                }
            }
        }

        public GameObject firstSelectedGameObject;

        public bool alreadySelecting { get; private set; }

        public GameObject currentSelectedGameObject => currentSelected;

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (firstSelectedGameObject != null && currentSelected == null)
            {
                SetSelectedGameObject(firstSelectedGameObject);
            }
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        /// <summary>Deselects the old object and selects the new one, calling their handlers; a call made from a handler is refused.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selected == currentSelected)
                {
                    return;
                }
                foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(currentSelected))
                {
                    handler.OnDeselect(pointer);
                }
                currentSelected = selected;
                foreach (ISelectHandler handler in Handlers<ISelectHandler>(currentSelected))
                {
                    handler.OnSelect(pointer);
                }
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>The handlers of an active object, enabled behaviours only, as the engine sends events.</summary>
        internal static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            List<T> found = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return found;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    found.Add(handler);
                }
            }
            return found;
        }
    }
}
