using UnityEngine;

/// <summary>
/// The box slot bar (eCanavs.CvsBoxSlot): the reward box slots, each a UIBox that keeps its own
/// timer and open button up to date.
/// </summary>
public class CvsBoxSlot : CanvasR
{
    public static CvsBoxSlot instance;

    // One UIBox a slot, in slot order (UIBox.idx).
    public UIBox[] uIBoxes;

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    /// <summary>
    /// Back from a stage (or from the episode reward), the slots may hold other boxes: every
    /// slot shows its box again.
    /// </summary>
    public void DoAfterComeFromStage()
    {
        for (int i = 0; i < uIBoxes.Length; i++)
        {
            uIBoxes[i].RefreshBoxImage();
        }
    }
}
