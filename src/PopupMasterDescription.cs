/*
 * Popup whose open and close handlers only defer to the Popup base.
 */
using UnityEngine;

public class PopupMasterDescription : Popup
{
    public override void OnEnable()
    {

        base.OnEnable();
    }
    public override void OnClose()
    {
        base.OnClose();
    }

}
