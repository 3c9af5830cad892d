/*
 * Opens the mailbox popup, first fetching the message list from the server when the user data
 * flags a new message.
 */
using UnityEngine;

public class ButtonMailbox : ButtonBase
{
    public override void OnClick()
    {
        if ( MNUserData.instance._new_msg )
        {
            // The popup is initialised only in the callback, after the reply arrives.
            MNNetwork.instance.Protocol_message_list_Req(DoAfterProtocol);
            // 맨 처음 호출하는 곳
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
            MNUI.instance.OnActiveCanvas(eCanavs.PopupMailbox, true, null);
        }
        else
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupMailbox, true, null);
            DoAfterProtocol();
        }
    }

    private void DoAfterProtocol()
    {
        PopupMailbox.instance.Init();
    }
}
