// Stand-in for UnityEngine.UI selectables: Selectable, Button.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }
}
