using TMPro;
using UnityEngine;

/// <summary>
/// Scrolls its text sideways, looping, when the text is wider than its parent (the masked view);
/// a text that fits stays still. Call UpdateScrollSetup after changing the text.
/// </summary>
public class MarqueeText : MonoBehaviour
{
    [SerializeField] private float scrollSpeed = 50f;
    [SerializeField] private float spacing = 50f;

    private RectTransform textRect;
    private RectTransform viewRect;
    private float startX;
    private bool isScrolling;

    private void Update()
    {
        if (!isScrolling)
        {
            return;
        }

        // Once the text has moved its own width plus the spacing out of view, it starts again
        // from its resting place.
        float x = textRect.anchoredPosition.x - scrollSpeed * Time.deltaTime;
        if (x < startX - textRect.rect.width - spacing)
        {
            x = startX;
        }
        textRect.anchoredPosition = new Vector2(x, textRect.anchoredPosition.y);
    }

    /// <summary>
    /// Puts the text back at its resting place and scrolls it only when it overflows the view.
    /// </summary>
    public void UpdateScrollSetup()
    {
        if (textRect == null)
        {
            textRect = transform as RectTransform;
            if (textRect == null)
            {
                return;
            }
            viewRect = textRect.parent as RectTransform;
            startX = textRect.anchoredPosition.x;
        }

        TMP_Text text = GetComponent<TMP_Text>();
        if (text != null)
        {
            text.ForceMeshUpdate();
        }

        textRect.anchoredPosition = new Vector2(startX, textRect.anchoredPosition.y);
        isScrolling = viewRect != null && textRect.rect.width > viewRect.rect.width;
    }
}
