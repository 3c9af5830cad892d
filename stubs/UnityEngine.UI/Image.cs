// Stand-in for Unity's UnityEngine.UI.Image (no rendering): the sprite shown, its fill amount,
// and SetNativeSize sizing the RectTransform to the sprite.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>The filled share, 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sets the RectTransform's size to the sprite's size in pixels.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }

        public virtual float minWidth { get { return 0f; } }

        /// <summary>The sprite's width, or 0 without a sprite.</summary>
        public virtual float preferredWidth
        {
            get { return m_Sprite != null ? m_Sprite.rect.width : 0f; }
        }

        public virtual float minHeight { get { return 0f; } }

        /// <summary>The sprite's height, or 0 without a sprite.</summary>
        public virtual float preferredHeight
        {
            get { return m_Sprite != null ? m_Sprite.rect.height : 0f; }
        }
    }
}
