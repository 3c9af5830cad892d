// Stand-in for Unity's UnityEngine.UI.Slider (no rendering): value clamped to min/max (rounded
// when wholeNumbers), and the fill rect's anchors following the value.
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Slider, this stub has no onValueChanged event and no handle rect: changing
    /// the value only stores it and moves the fill rect's anchors.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom,
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers = false;
        [SerializeField] protected float m_Value;

        public RectTransform fillRect
        {
            get { return m_FillRect; }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        /// <summary>The value as a share of the min-max range, 0 to 1.</summary>
        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(m_MinValue, m_MaxValue))
                {
                    return 0f;
                }
                return Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value);
            UpdateVisuals();
        }

        private float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            return newValue;
        }

        /// <summary>
        /// Unity's Set raises onValueChanged when the clamped value differs from the stored one;
        /// here a change only updates the fill rect, so listeners never hear about it.
        /// </summary>
        protected virtual void Set(float input)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            UpdateVisuals();
        }

        /// <summary>The fill rect spans from the start edge to the value's share of the slider.</summary>
        private void UpdateVisuals()
        {
            if (m_FillRect == null)
            {
                return;
            }
            float share = normalizedValue;
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.one;
            switch (m_Direction)
            {
                case Direction.LeftToRight: anchorMax.x = share; break;
                case Direction.RightToLeft: anchorMin.x = 1f - share; break;
                case Direction.BottomToTop: anchorMax.y = share; break;
                case Direction.TopToBottom: anchorMin.y = 1f - share; break;
            }
            m_FillRect.anchorMin = anchorMin;
            m_FillRect.anchorMax = anchorMax;
        }
    }
}
