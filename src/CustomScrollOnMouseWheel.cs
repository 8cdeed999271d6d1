/*
 * Drives a ScrollRect's vertical position from the mouse wheel and the Up/Down arrow keys, easing
 * toward a target value instead of jumping. Each frame Update does nothing unless the pointer is
 * over the scroll rect and no listed blocker object is active. While a drag is in progress it only
 * copies the live position into the target. Otherwise the keys and wheel move the target, and
 * SmoothDamp pulls the real position toward it, with the velocity kept in a field between frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomScrollOnMouseWheel : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Must be assigned in the Inspector; Awake reads its RectTransform, and every Update reads or
    /// writes its positions.
    /// </summary>
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float scrollSpeed = 1f;
    /// <summary>
    /// Normalized vertical goal in the 0 to 1 range that Update eases toward; in a ScrollRect 1 is
    /// the top, so the default starts the view there.
    /// </summary>
    [SerializeField] private float targetVScrollPosition = 1f;
    [SerializeField] private float targetHScrollPosition = 1f;
    /// <summary>
    /// While any of these objects is active in the hierarchy, Update returns at once, so activating
    /// one suspends all scrolling handled here.
    /// </summary>
    [SerializeField] private List<GameObject> preventFromThisObj = new List<GameObject>();
    /// <summary>
    /// SmoothDamp's running speed; it must persist across frames for the easing to stay continuous.
    /// </summary>
    private float velocity;
    private RectTransform scrollRectTransform;
    private bool isDragging = false;

    private void Awake()
    {
        scrollRectTransform = scrollRect.GetComponent<RectTransform>();
    }

    // Method to set dragging state to true when dragging starts
    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
    }

    // Method to set dragging state to false when dragging ends
    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }
    
    private void Update()
    {
        // Returning here also skips the SmoothDamp step, so an ease still in progress pauses where
        // it is until the pointer comes back over the rect.
        if (!RectTransformUtility.RectangleContainsScreenPoint(scrollRectTransform, Input.mousePosition, Camera.main))
        {
            return;
        }
        foreach (GameObject blocker in preventFromThisObj)
        {
            if (blocker.activeInHierarchy)
            {
                return;
            }
        }

        // If dragging is detected, update target position and return without applying custom scrolling logic
        if (isDragging)
        {
            // Keeps the target equal to where the drag leaves the content; without it, SmoothDamp
            // would pull the view back to the old target once the drag ends.
            targetVScrollPosition = scrollRect.verticalNormalizedPosition;
            return;
        }

        // Both keys may be held at once; each call then sets the target from the same current
        // position, so the down call, made second, wins.
        bool shouldScrollUpByKeyboard = Input.GetKey(KeyCode.UpArrow);
        bool shouldScrollDownByKeyboard = Input.GetKey(KeyCode.DownArrow);

        if (shouldScrollUpByKeyboard)
        {
            ScrollByKeyboardVertical(1); // Scroll up
        }

        if (shouldScrollDownByKeyboard)
        {
            ScrollByKeyboardVertical(-1); // Scroll down
        }

        // Wheel input is added to the target rather than to the current position, so several quick
        // notches add up before the view catches up; scrollSpeed scales each step.
        float mouseWheelDelta = Input.GetAxis("Mouse ScrollWheel");

        if (mouseWheelDelta != 0)
        {
            targetVScrollPosition = Mathf.Clamp01(targetVScrollPosition + (mouseWheelDelta * scrollSpeed));
        }

        // 0.1 is the smoothing time in seconds; SmoothDamp uses Time.deltaTime by default, so the
        // ease does not depend on frame rate.
        scrollRect.verticalNormalizedPosition = Mathf.SmoothDamp(scrollRect.verticalNormalizedPosition,
            targetVScrollPosition, ref velocity, 0.1f);
    }

    private void ScrollByKeyboardVertical(float direction)
    {
        RectTransform contentRectTransform = scrollRect.content;
        RectTransform viewportRectTransform;
        // When the content object is named "Container", its parent is used as the viewport instead
        // of the ScrollRect's viewport field.
        if (contentRectTransform.gameObject.name == "Container")
        {
            viewportRectTransform = contentRectTransform.transform.parent.GetComponent<RectTransform>();
        }
        else
        {
            viewportRectTransform = scrollRect.viewport;
        }

        float contentHeight = contentRectTransform.rect.height;
        float viewportHeight = viewportRectTransform.rect.height;

        // Content that fits in the view has nothing to scroll, and this return also keeps the
        // divisor below from being zero or negative.
        if (contentHeight <= viewportHeight)
            return;

        // Moves 30% of a viewport height, converted to normalized units over the scrollable span;
        // with a 400 high viewport and 1400 high content, 120 / 1000 gives 0.12, added to the
        // current position on every frame the key is held.
        float scrollAmount = (viewportHeight * 0.3f) * direction / (contentHeight - viewportHeight);
        targetVScrollPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition + scrollAmount);
    }

    private void ScrollByKeyboardHorizontal(float direction)
    {
        RectTransform contentRectTransform = scrollRect.content;
        RectTransform viewportRectTransform;
        if (contentRectTransform.gameObject.name == "Container")
        {
            viewportRectTransform = contentRectTransform.transform.parent.GetComponent<RectTransform>();
        }
        else
        {
            viewportRectTransform = scrollRect.viewport;
        }

        float contentWidth = contentRectTransform.rect.width;
        float viewportWidth = viewportRectTransform.rect.width;

        if (contentWidth <= viewportWidth)
            return;

        float scrollAmount = (viewportWidth * 0.3f) * direction / (contentWidth - viewportWidth);
        targetHScrollPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + scrollAmount);
    }

    private void ScrollByMouseVertical(float wheelDelta)
    {
        RectTransform contentRectTransform = scrollRect.content;
        RectTransform viewportRectTransform;
        if (contentRectTransform.gameObject.name == "Container")
        {
            viewportRectTransform = contentRectTransform.transform.parent.GetComponent<RectTransform>();
        }
        else
        {
            viewportRectTransform = scrollRect.viewport;
        }

        float contentHeight = contentRectTransform.rect.height;
        float viewportHeight = viewportRectTransform.rect.height;

        if (contentHeight <= viewportHeight)
            return;

        float scrollAmount = (viewportHeight * 0.15f) * wheelDelta / (contentHeight - viewportHeight);
        targetVScrollPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition + scrollAmount);
    }

    private void ScrollByMouseHorizontal(float wheelDelta)
    {
        RectTransform contentRectTransform = scrollRect.content;
        RectTransform viewportRectTransform;
        if (contentRectTransform.gameObject.name == "Container")
        {
            viewportRectTransform = contentRectTransform.transform.parent.GetComponent<RectTransform>();
        }
        else
        {
            viewportRectTransform = scrollRect.viewport;
        }

        float contentWidth = contentRectTransform.rect.width;
        float viewportWidth = viewportRectTransform.rect.width;

        if (contentWidth <= viewportWidth)
            return;

        float scrollAmount = (viewportWidth * 0.15f) * wheelDelta / (contentWidth - viewportWidth);
        targetHScrollPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + scrollAmount);
    }
}
