/// <summary>
/// Game-wide constants.
/// </summary>
public static class GlobalNew
{
    /// <summary>
    /// Unit slots of a deck (slot_1 to slot_5); a full challenge deck holds MAX_SLOT_CNT + 1 cards
    /// with the general.
    /// </summary>
    public const int MAX_SLOT_CNT = 5;

    /// <summary>
    /// Tween id that DOTween.KillAll spares (like CvsDeck.ID_DECK_TWEEN).
    /// </summary>
    public const string TWEEN_DO_NOT_KILL = "TWEEN_DO_NOT_KILL";

    /// <summary>
    /// Map sizes are in canvas pixels, which are also hundredths of a world unit. The small map
    /// is one 1280-pixel screen wide: its scroll content is not widened and never scrolls.
    /// </summary>
    public const float SMALL_MAP_SIZE = 1280f;

    /// <summary>
    /// Space behind each base that the camera shows besides the map, in the same units.
    /// </summary>
    public const float BASE_BACK_AREA = 200f;

    /// <summary>
    /// Height of flying units above the ground line, in world units; a Wyvern's bomb falls this
    /// far to reach the ground.
    /// </summary>
    public const float FLY_UNIT_POS_Y = 1.5f;

    // Per unit size, indexed by (int)eMapSize (CharEntity._eUnitSize); index 0 is None and unused.
    // Middle is the base: 1.5 is also HpBar's width when none is given, and CharSkillCC scales
    // effects at the unit centre 0.8 / 1.0 / 1.3 for small / middle / large.

    /// <summary>
    /// Width scale of the hp bar.
    /// </summary>
    public static readonly float[] hpBarSizeX = { 0f, 1.0f, 1.5f, 2.0f };

    /// <summary>
    /// Body radius in world units, added to attack ranges and hit tests.
    /// </summary>
    public static readonly float[] hitRange = { 0f, 0.5f, 1.0f, 1.5f };

    /// <summary>
    /// Scale of the unit's centre object (where hit and status effects attach).
    /// </summary>
    public static readonly float[] unitCenterScale = { 0f, 0.8f, 1.0f, 1.3f };
}
