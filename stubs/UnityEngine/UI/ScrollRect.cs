// Stand-in for UnityEngine.UI.ScrollRect: keeps content, viewport, sensitivity, velocity and the
// vertical position as set; nothing scrolls or is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        RectTransform m_Content;
        RectTransform m_Viewport;
        float m_ScrollSensitivity = 1f;
        // 1 is the top of the content.
        float m_VerticalNormalizedPosition = 1f;
        [System.NonSerialized] Vector2 m_Velocity;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public float scrollSensitivity
        {
            get => m_ScrollSensitivity;
            set => m_ScrollSensitivity = value;
        }

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        public float verticalNormalizedPosition
        {
            get => m_VerticalNormalizedPosition;
            set => m_VerticalNormalizedPosition = value;
        }
    }
}
