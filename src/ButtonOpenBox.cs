/*
 * Button whose click handler only writes a debug log line.
 */
using UnityEngine;


public class ButtonOpenBox : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonOpenBox");
    }
}
