/*
 * Button whose click handler only writes a debug log line.
 */
using UnityEngine;


public class ButtonMoveStage : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonMoveStage");
    }
}
