// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect and Shadow (no rendering): a shadow effect
// on a graphic, holding its colour; the game only switches it on and off.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the effects that change a graphic's mesh (no mesh here).</summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }
}
