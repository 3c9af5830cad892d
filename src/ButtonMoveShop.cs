/// <summary>
/// Button whose OnClick and private OpenShop have empty bodies.
/// </summary>
public class ButtonMoveShop : ButtonBase
{
    public override void OnClick()
    {
    }

    private void OpenShop()
    {
    }
}
