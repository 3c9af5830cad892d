// Stand-in for Unity's UnityEngine.UI.ScrollRect (no rendering, no dragging or inertia): the
// content and viewport, and the vertical scroll position computed from their rects.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        // Serialized in Unity; hidden here so that the engine stand-in, which gives unset
        // serialized component fields blank children, leaves it null: null means this object's
        // own rect is the view. Prefab files and Instantiate still set and copy it.
        [SerializeField, HideInInspector] private RectTransform m_Viewport;

        public RectTransform content
        {
            get { return m_Content; }
        }

        /// <summary>The visible area: the viewport, or this object's own rect without one.</summary>
        public RectTransform viewport
        {
            get { return m_Viewport; }
        }

        private RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        /// <summary>
        /// 0 at the bottom of the content, 1 at its top. A content no taller than the view gives 1
        /// when its bottom is below the view's bottom, else 0.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float viewMin, viewSize, contentMin, contentSize;
                if (!GetVerticalBounds(out viewMin, out viewSize, out contentMin, out contentSize))
                {
                    return 0f;
                }
                if (contentSize <= viewSize)
                {
                    return viewMin > contentMin ? 1f : 0f;
                }
                return (viewMin - contentMin) / (contentSize - viewSize);
            }
            set
            {
                float viewMin, viewSize, contentMin, contentSize;
                if (!GetVerticalBounds(out viewMin, out viewSize, out contentMin, out contentSize))
                {
                    return;
                }
                float hiddenLength = contentSize - viewSize;
                float targetContentMin = viewMin - value * hiddenLength;
                Vector2 position = m_Content.anchoredPosition;
                float newY = position.y + targetContentMin - contentMin;
                if (Mathf.Abs(position.y - newY) > 0.01f)
                {
                    position.y = newY;
                    m_Content.anchoredPosition = position;
                }
            }
        }

        /// <summary>Stops any scrolling that is under way: none here, nothing scrolls on its own.</summary>
        public virtual void StopMovement()
        {
        }

        /// <summary>
        /// The view's and the content's bottom edge and height in the view's space. The content's
        /// offset is its position relative to the view (scale and rotation are not applied).
        /// </summary>
        private bool GetVerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            viewMin = viewSize = contentMin = contentSize = 0f;
            if (m_Content == null)
            {
                return false;
            }
            RectTransform view = viewRect;
            Rect viewBounds = view.rect;
            Rect contentBounds = m_Content.rect;
            viewMin = viewBounds.yMin;
            viewSize = viewBounds.height;
            contentMin = view.InverseTransformPoint(m_Content.position).y + contentBounds.yMin;
            contentSize = contentBounds.height;
            return true;
        }
    }
}
