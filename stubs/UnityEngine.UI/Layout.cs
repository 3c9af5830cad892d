// Stand-in for Unity's UnityEngine.UI layout types (no rendering): ILayoutElement, and the layout
// groups. A group computes its preferred size from its active children's preferred sizes when
// its CalculateLayoutInput* methods run; nothing moves the children (no layout pass runs here).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A component that reports the size it wants to a layout group.</summary>
    public interface ILayoutElement
    {
        /// <summary>
        /// Unity's ILayoutElement also declares flexibleWidth, flexibleHeight, layoutPriority and
        /// the two CalculateLayoutInput methods. This stub has only the four sizes.
        /// </summary>
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize;
        private Vector2 m_TotalPreferredSize;
        private RectTransform m_Rect;

        protected RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                {
                    m_Rect = GetComponent<RectTransform>();
                }
                return m_Rect;
            }
        }

        /// <summary>The active child RectTransforms, as of the last CalculateLayoutInputHorizontal.</summary>
        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        /// <summary>Collects the active children; the horizontal pass always runs first.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                RectTransform child = t.GetChild(i) as RectTransform;
                // Unity also skips a child whose layout is ignored, such as one with a
                // LayoutElement that has ignoreLayout set. This stub keeps every active child.
                if (child == null || !child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                m_RectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();

        public virtual float minWidth { get { return m_TotalMinSize.x; } }
        public virtual float preferredWidth { get { return m_TotalPreferredSize.x; } }
        public virtual float minHeight { get { return m_TotalMinSize.y; } }
        public virtual float preferredHeight { get { return m_TotalPreferredSize.y; } }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, int axis)
        {
            if (axis == 0)
            {
                m_TotalMinSize.x = totalMin;
                m_TotalPreferredSize.x = totalPreferred;
            }
            else
            {
                m_TotalMinSize.y = totalMin;
                m_TotalPreferredSize.y = totalPreferred;
            }
        }

        /// <summary>
        /// A child's size along an axis: the largest that its enabled layout elements report.
        /// </summary>
        protected static float GetChildSize(RectTransform child, int axis, bool preferred)
        {
            float size = 0f;
            foreach (Component c in child.GetComponents<Component>())
            {
                ILayoutElement e = c as ILayoutElement;
                Behaviour b = c as Behaviour;
                if (e == null || (b != null && !b.isActiveAndEnabled))
                {
                    continue;
                }
                float v;
                if (axis == 0)
                {
                    v = preferred ? Mathf.Max(e.minWidth, e.preferredWidth) : e.minWidth;
                }
                else
                {
                    v = preferred ? Mathf.Max(e.minHeight, e.preferredHeight) : e.minHeight;
                }
                size = Mathf.Max(size, v);
            }
            return size;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing = 0f;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        /// <summary>
        /// Along the group's axis the children's sizes add up with the spacing between them;
        /// across it the largest child counts.
        /// </summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            bool alongOtherAxis = isVertical ^ (axis == 1);
            float totalMin = 0f;
            float totalPreferred = 0f;
            List<RectTransform> children = rectChildren;
            for (int i = 0; i < children.Count; i++)
            {
                float min = GetChildSize(children[i], axis, false);
                float preferred = GetChildSize(children[i], axis, true);
                if (alongOtherAxis)
                {
                    totalMin = Mathf.Max(totalMin, min);
                    totalPreferred = Mathf.Max(totalPreferred, preferred);
                }
                else
                {
                    totalMin += min + (i > 0 ? spacing : 0f);
                    totalPreferred += preferred + (i > 0 ? spacing : 0f);
                }
            }
            // Unity adds the group's padding to both totals. This stub has no padding, so the
            // totals are the children's sizes and the spacing alone.
            SetLayoutInputForAxis(totalMin, totalPreferred, axis);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, true);
        }
    }

    /// <summary>
    /// A grid of equal cells, as many to a row as the group's width holds (Unity's flexible
    /// constraint).
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int count = rectChildren.Count;
            int preferredColumns = Mathf.CeilToInt(Mathf.Sqrt(count));
            SetLayoutInputForAxis(
                m_CellSize.x,
                preferredColumns * (m_CellSize.x + m_Spacing.x) - m_Spacing.x,
                0);
        }

        public override void CalculateLayoutInputVertical()
        {
            float width = rectTransform.rect.width;
            // Unity subtracts the horizontal padding from the width here and adds the vertical
            // padding to the height. This stub has no padding.
            int columns = Mathf.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            int rows = Mathf.CeilToInt(rectChildren.Count / (float)columns);
            float height = rows * (m_CellSize.y + m_Spacing.y) - m_Spacing.y;
            SetLayoutInputForAxis(height, height, 1);
        }
    }
}
