/*
 * Keeps the UI element selected by the EventSystem inside the visible area of one scroll view,
 * every frame while SDKTest.IsAndroidTV() holds. When an EnhancedScroller is assigned it takes
 * precedence, and the selected element's cell is jumped to the scroller's centre. Otherwise a
 * plain ScrollRect is nudged on each enabled axis by the distance the element sticks out past the
 * viewport. Selections outside this component's scroller or content are ignored, so each handler
 * reacts only to its own scroll view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class ScrollFocusHandler : MonoBehaviour
{
    [Header("Enhanced Scroller")]
    [SerializeField] private EnhancedScroller scroller;

    [Header("Default ScrollRect")]
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float scrollPadding;

    void Update()
    {
        if (!SDKTest.IsAndroidTV()) return;

        GameObject selected = EventSystem.current.currentSelectedGameObject;

        if (selected == null) return;
        // IsChildOf is also true for the transform itself, so selecting the scroller or content
        // object itself counts as inside.
        if (!IsSelectedInThisScroll(selected)) return;

        if (scroller != null)
        {
            HandleEnhancedScroller(selected);
        }
        else if (scrollRect != null)
        {
            HandleDefaultScrollRect(selected);
        }
    }

    /// <summary>
    /// Uses the same precedence as Update: with a scroller set, the ScrollRect is never consulted.
    /// </summary>
    bool IsSelectedInThisScroll(GameObject selected)
    {
        Transform t = selected.transform;

        if (scroller != null)
            return t.IsChildOf(scroller.transform);

        if (scrollRect != null && scrollRect.content != null)
            return t.IsChildOf(scrollRect.content);

        return false;
    }

    void HandleEnhancedScroller(GameObject selected)
    {
        var cell = selected.GetComponentInParent<EnhancedScrollerCellView>();
        if (cell != null)
        {
            // The scroller and cell offsets of 0.5 both point at middles, which centres the cell
            // in the scroller.
            scroller.JumpToDataIndex(cell.dataIndex, 0.5f, 0.5f, true);
        }
    }

    void HandleDefaultScrollRect(GameObject selected)
    {
        var viewport = scrollRect.viewport;
        var content = scrollRect.content;

        RectTransform itemRect = selected.GetComponent<RectTransform>();
        if (viewport == null || content == null || itemRect == null) return;

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order. So
        // indices 0 and 1 give the bottom and top y, and indices 0 and 3 give the left and right
        // x.
        Vector3[] itemCorners = new Vector3[4];
        Vector3[] viewportCorners = new Vector3[4];

        itemRect.GetWorldCorners(itemCorners);
        viewport.GetWorldCorners(viewportCorners);

        // The two axes are handled independently, so an item lying off a corner is corrected on
        // both in the same frame.
        if (scrollRect.vertical)
        {
            float itemTop = itemCorners[1].y;
            float itemBottom = itemCorners[0].y;

            float viewTop = viewportCorners[1].y;
            float viewBottom = viewportCorners[0].y;

            // Only the overflowing edge is corrected. An item taller than the viewport is aligned
            // by its top, because this branch is checked first.
            if (itemTop > viewTop)
            {
                float contentSizeWorld = content.rect.height;
                float viewSizeWorld = viewport.rect.height;
                float overflow = itemTop - viewTop;

                // The overflow is taken as a share of the scrollable range, which is the step that
                // just brings the item's edge to the viewport's. With content 1000, viewport 400
                // and overflow 60, t is 0.1.
                float t = overflow / (contentSizeWorld - viewSizeWorld);
                // In ScrollRect a verticalNormalizedPosition of 1 is the top, so overflow above
                // the viewport adds to it. Clamp01 keeps the result within 0 to 1.
                scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition + t);
            }
            else if (itemBottom < viewBottom)
            {
                float contentSizeWorld = content.rect.height;
                float viewSizeWorld = viewport.rect.height;
                float overflow = viewBottom - itemBottom;

                float t = overflow / (contentSizeWorld - viewSizeWorld);
                // Overflow below the viewport lowers the position. With content 1000, viewport 400
                // and overflow 60, a position of 0.5 becomes 0.4.
                scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition - t);
            }
        }

        if (scrollRect.horizontal)
        {
            float itemLeft = itemCorners[0].x;
            float itemRight = itemCorners[3].x;

            float viewLeft = viewportCorners[0].x;
            float viewRight = viewportCorners[3].x;

            if (itemRight > viewRight)
            {
                float contentSizeWorld = content.rect.width;
                float viewSizeWorld = viewport.rect.width;
                float overflow = itemRight - viewRight;

                float t = overflow / (contentSizeWorld - viewSizeWorld);

                // A horizontalNormalizedPosition of 0 is the left end. So an item past the right
                // edge raises the position, and one past the left edge lowers it.
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + t);
            }
            else if (itemLeft < viewLeft)
            {
                float contentSizeWorld = content.rect.width;
                float viewSizeWorld = viewport.rect.width;
                float overflow = viewLeft - itemLeft;

                float t = overflow / (contentSizeWorld - viewSizeWorld);

                scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition - t);
            }
        }
    }

}
