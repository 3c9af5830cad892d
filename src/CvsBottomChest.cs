/// <summary>
/// The bottom chest screen (eCanavs.CvsBottomChest): the wonder-stone and star-stone chests under
/// the lobby and stage screens. It is CvsWstone under the screen's name; CvsBottomChest.instance
/// is CvsWstone.instance.
/// </summary>
public class CvsBottomChest : CvsWstone
{
}
