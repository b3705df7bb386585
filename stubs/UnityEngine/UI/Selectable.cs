// Stand-in for the game engine: a UI control that can be selected, made non-interactable and navigated from by moves.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler, IMoveHandler
    {
        private static readonly List<Selectable> enabledSelectables = new List<Selectable>();

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        public bool interactable { get; set; } = true;

        /// <summary>Interactable unless a parent canvas group (up to one that ignores its parents) says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform current = transform; current != null; current = current.parent)
            {
                foreach (CanvasGroup group in current.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSelectables.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSelectables.Remove(this);
            base.OnDisable();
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

        /// <summary>
        /// Selecting a control changes nothing about how it looks here, while Unity's Selectable
        /// moves to its selected state and applies its colour, sprite or animation transition.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }

        /// <summary>Selects the neighbour in the move's direction, if there is one.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = eventData.moveDir switch
            {
                MoveDirection.Up => FindSelectableOnUp(),
                MoveDirection.Down => FindSelectableOnDown(),
                MoveDirection.Left => FindSelectableOnLeft(),
                MoveDirection.Right => FindSelectableOnRight(),
                _ => null,
            };
            if (next != null && next.isActiveAndEnabled)
            {
                next.Select();
            }
        }

        public virtual Selectable FindSelectableOnUp() => FindOn(navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);

        public virtual Selectable FindSelectableOnDown() => FindOn(navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);

        public virtual Selectable FindSelectableOnLeft() => FindOn(navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);

        public virtual Selectable FindSelectableOnRight() => FindOn(navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);

        /// <summary>The explicit target; in an automatic mode, the nearest interactable selectable towards the direction.</summary>
        private Selectable FindOn(Selectable explicitTarget, Navigation.Mode axis, Vector3 direction)
        {
            Navigation.Mode mode = navigation.mode;
            if (mode == Navigation.Mode.Explicit)
            {
                return explicitTarget;
            }
            if ((mode & axis) == 0)
            {
                return null;
            }
            // Distances are measured between transform positions along the world axes. Unity turns
            // the direction by this control's rotation and measures from the edge of its rect, so
            // the neighbour found can differ for rotated or large controls.
            Vector3 from = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable other in enabledSelectables)
            {
                if (other == this || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 toOther = other.transform.position - from;
                float along = Vector3.Dot(direction, toOther);
                if (along <= 0f)
                {
                    continue;
                }
                float score = along / toOther.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }
    }
}
