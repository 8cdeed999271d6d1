using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Opens what is registered for a &lt;link="id"&gt; when that link in the text is clicked.
/// </summary>
public class TextClickHandler : MonoBehaviour, IPointerClickHandler
{
    private static readonly Dictionary<string, Action> linkActions = new Dictionary<string, Action>();

    [SerializeField] private TMP_Text text;

    public static void Register(string linkId, Action action)
    {
        // The table is static and shared by every handler; registering an id again replaces its
        // action.
        linkActions[linkId] = action;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A null camera suits a Screen Space Overlay canvas; -1 means the click hit no link.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, eventData.position, null);
        if (linkIndex != -1)
        {
            OpenLink(text.textInfo.linkInfo[linkIndex].GetLinkID());
        }
    }

    public void OpenLink(string linkId)
    {
        // A link with no registered action is ignored.
        if (linkActions.TryGetValue(linkId, out Action action))
        {
            action?.Invoke();
        }
    }
}
