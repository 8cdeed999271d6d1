// Stand-in for TextMesh Pro's text components: TMP_Text and TextMeshProUGUI (the text is kept, nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value; } }

        /// <summary>What the last layout of the text found: here its links, read from the current text.</summary>
        public TMP_TextInfo textInfo { get { return TMP_TextInfo.Parse(m_text); } }

        /// <summary>Rebuilds the text mesh at once; there is no mesh here.</summary>
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
