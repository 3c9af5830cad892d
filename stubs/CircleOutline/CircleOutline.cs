// Stand-in for CircleOutline (a UI text-outline effect script, global class, built on Unity UI's
// Shadow), as CvsDeck.cs and PopupCardInfo.cs use it: they set the outline colour through
// m_EffectColor, which is the effect colour Shadow holds. No rendering here, so no outline is drawn.
using UnityEngine;
using UnityEngine.UI;

public class CircleOutline : Shadow
{
    public Color m_EffectColor
    {
        get { return effectColor; }
        set { effectColor = value; }
    }
}
