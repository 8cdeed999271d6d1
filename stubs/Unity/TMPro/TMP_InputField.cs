// Stand-in for TextMesh Pro's TMP_InputField: its text and events, content type, placeholder and focus
// (selecting the field activates it; leaving it ends the edit).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [System.Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected ContentType m_ContentType = ContentType.Standard;
        [SerializeField] protected bool m_HideMobileInput;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private bool m_AllowInput;

        public string text { get { return m_Text; } set { SetText(value); } }

        /// <summary>The placeholder text; a field the scene left without one gets a "Placeholder" child, as Unity's
        /// input field template has.</summary>
        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null)
                {
                    var go = new GameObject("Placeholder", gameObject.isPrefab, null);
                    go.transform.SetParent(transform, false);
                    m_Placeholder = go.AddComponent<TextMeshProUGUI>();
                    UpdateLabel();
                }
                return m_Placeholder;
            }
        }

        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public bool shouldHideMobileInput { get { return m_HideMobileInput; } set { m_HideMobileInput = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

        private void SetText(string value)
        {
            if (value == null) value = "";
            if (m_Text == value) return;
            m_Text = value;
            m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        /// <summary>Focuses the field for typing; it becomes the selected object.</summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            EventSystem system = EventSystem.current;
            if (system != null && system.currentSelectedGameObject != gameObject && !system.alreadySelecting)
            {
                system.SetSelectedGameObject(gameObject);
            }
            m_AllowInput = true;
        }

        /// <summary>Ends the edit of a focused field: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            UpdateLabel();
            if (IsInteractable()) m_OnEndEdit.Invoke(m_Text);
        }

        public void ForceLabelUpdate() { UpdateLabel(); }

        public void OnSelect(BaseEventData eventData) { ActivateInputField(); }

        public void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }

        private void UpdateLabel()
        {
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
