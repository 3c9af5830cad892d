/*
 * Popup that passes box spec data on to its BoxInfoView for display.
 */
using UnityEngine;

public class PopupBoxInfo : Popup
{
    [SerializeField]
    private BoxInfoView _boxInfoView;

    public void SetData(SpecBoxInfo boxInfo)
    {
        _boxInfoView.SetData(boxInfo);
    }
}
