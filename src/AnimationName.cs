/// <summary>
/// Spine animation names, compared with TrackEntry.Animation.Name; the same names as eState's.
/// </summary>
public static class AnimationName
{
    public const string Attack_start = "Attack_start";
    public const string Attack2_start = "Attack2_start";
}
