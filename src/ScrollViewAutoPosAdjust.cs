/*
 * Scrolls the parent ScrollRect so that the group this component sits on comes into view when one
 * of its direct children is selected and the pointer is locked. It derives a normalized target
 * from the group's anchored offset and height, measured against a fixed viewport height, and eases
 * toward that target each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollViewAutoPosAdjust : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    float viewportHeight = 300;

    [Header("Status")]
    [SerializeField]
    float targetNormalizedPos; 
    RectTransform rectTf;

    RectTransform contentRectTf;
    ScrollRect scrollRect;

    void Awake() 
    {
        // 親オブジェクトのScrollRectを取る
        scrollRect = GetComponentInParent<ScrollRect>();
        rectTf = GetComponent<RectTransform>();
        // The content is taken to be the direct parent's RectTransform.
        contentRectTf = transform.parent.GetComponent<RectTransform>();
    }

    void Update()
    {
        if ( !MousePointerManager.isLock )
        {
            return;
        }

        if ( EventSystem.current.currentSelectedGameObject == null )
        {
            return;
        }
        if ( EventSystem.current.currentSelectedGameObject.transform.parent != this.transform )
        {
            return;
        }

        // If the group's bottom edge, |y| plus its height, fits within viewportHeight, the target
        // is the top (1).
        if ( Mathf.Abs( rectTf.anchoredPosition.y ) + rectTf.sizeDelta.y <= viewportHeight )
        {
            targetNormalizedPos = 1;
        }
        else
        {
            // Otherwise the overshoot past the viewport is divided by the scrollable range. With y
            // -500, height 100, viewportHeight 300 and content height 1000, that gives
            // (500-300+100)/700 ≈ 0.43, so the target is about 0.57.
            targetNormalizedPos = 1 - Mathf.Clamp01( ( Mathf.Abs( rectTf.anchoredPosition.y ) - viewportHeight + rectTf.sizeDelta.y ) / (contentRectTf.sizeDelta.y - viewportHeight) );
        }
        // Each frame covers 5 times the unscaled frame time of the remaining distance, so the view
        // eases in rather than jumping.
        scrollRect.verticalNormalizedPosition = Mathf.Lerp( scrollRect.verticalNormalizedPosition, targetNormalizedPos, Time.unscaledDeltaTime * 5f );
    }
}
