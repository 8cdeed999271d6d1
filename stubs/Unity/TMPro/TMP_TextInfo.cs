// Stand-in for TextMesh Pro's text info and link lookup: the <link> tags of a text, and which link lies
// under a point (the visible characters taken as one line spread evenly over the text's rect).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string linkID;
        internal int firstCharacterIndex;
        internal int characterCount;

        public string GetLinkID() { return linkID; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        internal int characterCount;

        /// <summary>Reads the links from the rich text; rich-text tags are not counted as characters.</summary>
        internal static TMP_TextInfo Parse(string richText)
        {
            var info = new TMP_TextInfo();
            var links = new List<TMP_LinkInfo>();
            var visible = new StringBuilder();
            string s = richText ?? "";
            int open = -1;
            string openId = null;
            for (int i = 0; i < s.Length; i++)
            {
                int end = s[i] == '<' ? s.IndexOf('>', i + 1) : -1;
                if (end < 0)
                {
                    visible.Append(s[i]);
                    continue;
                }
                string tag = s.Substring(i + 1, end - i - 1).Trim();
                if (tag.StartsWith("link=") || tag.StartsWith("link ="))
                {
                    openId = tag.Substring(tag.IndexOf('=') + 1).Trim().Trim('"', '\'');
                    open = visible.Length;
                }
                else if (tag == "/link" && openId != null)
                {
                    links.Add(new TMP_LinkInfo { linkID = openId, firstCharacterIndex = open, characterCount = visible.Length - open });
                    openId = null;
                }
                i = end;
            }
            info.linkInfo = links.ToArray();
            info.characterCount = visible.Length;
            return info;
        }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>Index in textInfo.linkInfo of the link under the position, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            if (info.characterCount == 0) return -1;
            var corners = new Vector3[4];
            text.rectTransform.GetWorldCorners(corners);
            float width = corners[2].x - corners[0].x;
            if (width <= 0f || position.x < corners[0].x || position.x > corners[2].x || position.y < corners[0].y || position.y > corners[2].y) return -1;
            int character = Mathf.Min(info.characterCount - 1, (int)((position.x - corners[0].x) / width * info.characterCount));
            for (int i = 0; i < info.linkInfo.Length; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (character >= link.firstCharacterIndex && character < link.firstCharacterIndex + link.characterCount) return i;
            }
            return -1;
        }
    }
}
