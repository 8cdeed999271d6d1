// Stand-in for UnityEngine.UI.Slider: a value kept within its range (from Unity's default minimum 0) that reports
// its changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float maxValue { get { return m_MaxValue; } }
        public float value { get { return m_Value; } set { Set(value); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }

        private void Set(float input)
        {
            // No wholeNumbers rounding here, unlike Unity's Slider.
            float newValue = Mathf.Clamp(input, 0f, m_MaxValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
