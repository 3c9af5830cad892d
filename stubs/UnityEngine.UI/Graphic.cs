// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic (no rendering): the colour,
// material and raycast flag of a UI element, and its RectTransform.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private RectTransform m_RectTransform;

        /// <summary>The material shared by every graphic that has none of its own.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultUI;
            }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        /// <summary>The own material, or the default one when none is set (never null).</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                m_Material = value;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                m_Color = value;
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null)
                {
                    m_RectTransform = GetComponent<RectTransform>();
                }
                return m_RectTransform;
            }
        }

        /// <summary>Sizes the RectTransform to the content's own size; the base has none.</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    /// <summary>A graphic a mask may clip (nothing is clipped here).</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
