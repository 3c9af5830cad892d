// Stand-in for PMT (a debug overlay tool outside the project, global static class), as
// UICamera.cs calls it from its OnGUI. Its only call draws the overlay in Unity's GUI pass; with
// no rendering here there is nothing to draw.
public static class PMT
{
    public static void OnGUI()
    {
    }
}
