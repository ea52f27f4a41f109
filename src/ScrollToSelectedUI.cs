/*
 * Keeps the selected control of a vertical ScrollRect in view while MousePointerManager reports
 * the pointer as locked. Each frame it checks whether the selection lies inside the content. If it
 * does, it compares the control's world-space top and bottom, plus padding, with the viewport's
 * edges and moves the scroll position toward the control.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollToSelectedUI : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    float scrollSpeed = 3000f;
    [SerializeField]
    [Tooltip("選択中のSelectableの上側にどれだけ余裕を持ってScrollするか")]
    float topPadding = 1f;
    [SerializeField]
    [Tooltip("選択中のSelectableの下側にどれだけ余裕を持ってScrollするか")]
    float bottomPadding = 1f;
    ScrollRect scrollRect;
    RectTransform scrollRectTransform;
    RectTransform contentPanel;
    RectTransform lastSelected;
    RectTransform viewport;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        scrollRectTransform = scrollRect.GetComponent<RectTransform>();
        contentPanel = scrollRect.content;
        viewport = scrollRect.viewport;
        // Falls back to the ScrollRect's own rect when no viewport is assigned.
        if ( viewport == null )
        {
            viewport = scrollRectTransform;
        }
    }

    void Update()
    {
        if ( !MousePointerManager.isLock )
        {
            return;
        }

        GameObject selectedObj = EventSystem.current.currentSelectedGameObject;
        if ( selectedObj == null )
        {
            return;
        }
        // Selections outside this list's content are ignored.
        if ( !selectedObj.transform.IsChildOf( contentPanel ) )
        {
            lastSelected = null;
            return;
        }
        RectTransform currentSelected = selectedObj.GetComponent<RectTransform>();
        ScrollToTarget( currentSelected );
        lastSelected = currentSelected;
    }

    void ScrollToTarget( RectTransform target)
    {
        float contentHeight = contentPanel.rect.height;
        Vector3[] viewportCorners = new Vector3[4];
        viewport.GetWorldCorners(viewportCorners);
        Vector3[] targetCorners = new Vector3[4];
        target.GetWorldCorners(targetCorners);
        // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order,
        // so index 1 is a top corner and index 0 a bottom corner.
        float topViewport = viewportCorners[1].y;
        float bottomViewport = viewportCorners[0].y;
        float top = targetCorners[1].y + topPadding;
        float bottom = targetCorners[0].y - bottomPadding;
        float currentVer = scrollRect.verticalNormalizedPosition;
        float delta = 0f;
        // Overflow at the top is checked first, so a control taller than the viewport is pulled
        // toward its top edge.
        if ( top > topViewport )
        {
            delta = top - topViewport;
        }
        else if ( bottom < bottomViewport )
        {
            delta = bottom - bottomViewport;
        }
        // For example, a control 5 units above the viewport in content 1000 high gives 0.005. At
        // scrollSpeed 3000 and a 1/60 s frame, that moves the position by 0.25 in one frame.
        float deltaNormalized = delta / contentHeight;
        // Uses unscaled time, so scrolling still works while the time scale is zero or reduced.
        float newVer = Mathf.Clamp01(currentVer + deltaNormalized * Time.unscaledDeltaTime * scrollSpeed);
        scrollRect.verticalNormalizedPosition = newVer;
    }
}
