/*
 * Button whose click handler only writes a debug log line.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPuchase : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonPuchase");
    }
}
