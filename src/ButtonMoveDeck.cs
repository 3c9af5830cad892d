/*
 * Button whose click handler only writes a debug log line.
 */
using UnityEngine;


public class ButtonMoveDeck : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonMoveDeck");
    }
}
