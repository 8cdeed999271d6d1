// Stand-in for UnityEngine.UI selectables: Navigation, Selectable (arrow-key neighbours), Button.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
        public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        public Selectable selectOnLeft { get { return m_SelectOnLeft; } set { m_SelectOnLeft = value; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

        internal static Navigation defaultNavigation { get { return new Navigation { m_Mode = Mode.Automatic }; } }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>The target graphic as an Image. One the scene left empty is the object's own Graphic, as Unity
        /// sets it when the component is added; an object without one gets the Image Unity's templates have.</summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>();
                return m_TargetGraphic as Image;
            }
        }

        /// <summary>Interactable, and no parent CanvasGroup forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every CanvasGroup up to the root counts; Unity stops at a group with
            // ignoreParentGroups, which this stub lacks.
            foreach (CanvasGroup g in GetComponentsInParents<CanvasGroup>())
            {
                if (g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        private System.Collections.Generic.IEnumerable<T> GetComponentsInParents<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (T c in t.GetComponents<T>()) yield return c;
            }
        }

        #region Navigation

        internal Selectable FindSelectableOnUp() { return FindInDirection(m_Navigation.selectOnUp, new Vector2(0f, 1f), false); }
        internal Selectable FindSelectableOnDown() { return FindInDirection(m_Navigation.selectOnDown, new Vector2(0f, -1f), false); }
        internal Selectable FindSelectableOnLeft() { return FindInDirection(m_Navigation.selectOnLeft, new Vector2(-1f, 0f), true); }
        internal Selectable FindSelectableOnRight() { return FindInDirection(m_Navigation.selectOnRight, new Vector2(1f, 0f), true); }

        private Selectable FindInDirection(Selectable explicitTarget, Vector2 dir, bool horizontal)
        {
            switch (m_Navigation.mode)
            {
                case Navigation.Mode.Explicit: return explicitTarget;
                case Navigation.Mode.None: return null;
                case Navigation.Mode.Horizontal: return horizontal ? FindSelectable(dir) : null;
                case Navigation.Mode.Vertical: return horizontal ? null : FindSelectable(dir);
                default: return FindSelectable(dir);
            }
        }

        /// <summary>As Unity's automatic navigation: the active interactable Selectable that lies most nearly
        /// in the direction from this one's edge (score = dot / squared distance).</summary>
        private Selectable FindSelectable(Vector2 dir)
        {
            // Rotation and scale are ignored, as points are position plus local rect offsets;
            // Unity maps the edge point and candidate centres through each transform.
            Vector2 from = Center() + new Vector2(dir.x * Size().x * 0.5f, dir.y * Size().y * 0.5f);
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable s in FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.isActiveAndEnabled || !s.IsInteractable() || s.m_Navigation.mode == Navigation.Mode.None) continue;
                Vector2 v = s.Center() - from;
                float dot = dir.x * v.x + dir.y * v.y;
                if (dot <= 0f) continue;
                float score = dot / (v.x * v.x + v.y * v.y);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }

        private Vector2 Center()
        {
            Vector3 p = transform.position;
            if (transform is RectTransform rt)
            {
                Rect r = rt.rect;
                return new Vector2(p.x + r.xMin + r.width * 0.5f, p.y + r.yMin + r.height * 0.5f);
            }
            return new Vector2(p.x, p.y);
        }

        private Vector2 Size()
        {
            return transform is RectTransform rt ? rt.rect.size : Vector2.zero;
        }

        #endregion
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        /// <summary>What a click or a submit does: the listeners run when the button is active and interactable.</summary>
        internal void Press()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }
}
