// Stand-in for UnityEngine.UI.ScrollRect: content and viewport (made as in Unity's "Scroll View" when the
// scene left them empty) and the normalized scroll positions (kept as values; nothing is laid out).
namespace UnityEngine.UI
{
    public class ScrollRect : Behaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_HorizontalNormalizedPosition;
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public RectTransform viewport
        {
            get
            {
                if (m_Viewport == null) m_Viewport = NewChild("Viewport", transform);
                return m_Viewport;
            }
        }

        public RectTransform content
        {
            get
            {
                if (m_Content == null) m_Content = NewChild("Content", viewport);
                return m_Content;
            }
        }

        public bool horizontal { get { return m_Horizontal; } }
        public bool vertical { get { return m_Vertical; } }

        /// <summary>0 is the left edge, 1 the right.</summary>
        public float horizontalNormalizedPosition { get { return m_HorizontalNormalizedPosition; } set { m_HorizontalNormalizedPosition = value; } }

        /// <summary>1 is the top, 0 the bottom.</summary>
        public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = value; } }

        private RectTransform NewChild(string childName, Transform parent)
        {
            var go = new GameObject(childName, gameObject.isPrefab, null);
            go.transform.SetParent(parent, false);
            return (RectTransform)go.transform;
        }
    }
}
