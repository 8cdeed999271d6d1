// Stand-in for UnityEngine.EventSystems.EventSystem with the standalone input module's keyboard part: the
// selected object, select/deselect messages, and each frame OnUpdateSelected, arrow-key navigation and submit.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>The first enabled event system, or null.</summary>
        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        internal bool alreadySelecting { get { return m_SelectionGuard; } }

        private void OnEnable()
        {
            systems.Add(this);
            Engine.FrameUpdate += Process;
        }

        private void OnDisable()
        {
            Engine.FrameUpdate -= Process;
            systems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                var data = new BaseEventData(this);
                Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(data));
                m_CurrentSelected = selected;
                Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(data));
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        /// <summary>Runs once a frame after Update, as the input module does for the keyboard.</summary>
        private void Process()
        {
            if (current != this || !isActiveAndEnabled) return;
            GameObject selected = m_CurrentSelected;
            if (selected == null || !selected.activeInHierarchy) return;

            var data = new BaseEventData(this);
            Execute<IUpdateSelectedHandler>(selected, h => h.OnUpdateSelected(data));
            if (data.used) return;

            Selectable selectable = selected.GetComponent<Selectable>();
            if (selectable != null && selectable.isActiveAndEnabled)
            {
                Selectable next = null;
                bool moved = true;
                // Only a fresh arrow-key press moves; Unity's input module reads the navigation
                // axes and repeats a held direction.
                if (Input.GetKeyDown(KeyCode.UpArrow)) next = selectable.FindSelectableOnUp();
                else if (Input.GetKeyDown(KeyCode.DownArrow)) next = selectable.FindSelectableOnDown();
                else if (Input.GetKeyDown(KeyCode.LeftArrow)) next = selectable.FindSelectableOnLeft();
                else if (Input.GetKeyDown(KeyCode.RightArrow)) next = selectable.FindSelectableOnRight();
                else moved = false;
                if (moved)
                {
                    if (next != null && next.isActiveAndEnabled) SetSelectedGameObject(next.gameObject);
                    return;
                }
            }

            // Submit calls Button.Press directly; Unity sends ISubmitHandler.OnSubmit to the
            // selected object.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                Button button = selected.GetComponent<Button>();
                if (button != null) button.Press();
            }
        }

        /// <summary>Calls the handler on each active and enabled component of the object that implements it.</summary>
        private static void Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
