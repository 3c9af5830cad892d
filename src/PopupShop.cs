/*
 * Shop popup that adds nothing to the base Popup's enable and close behaviour.
 */
using UnityEngine;

public class PopupShop : Popup
{
    #region Override

    public override void OnEnable()
    {
        base.OnEnable();

    }
    public override void OnClose()
    {
        base.OnClose();
    }
    #endregion
}
