/*
 * Lets the player change the nickname, limited to 10 characters and prefilled with the current
 * name on each enable. Confirming an unchanged name skips the network, refreshes the top bar and
 * closes. A changed name is sent to the server, and the same refresh and close run from the
 * request's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupEditName : Popup
{
    public Button _btnConfirm;

    public InputField mainInputField;

    public override void Awake()
    {
        base.Awake();
        _btnConfirm.onClick.AddListener(OnClickConfirm);

        mainInputField.onValueChanged.AddListener((str) => { OnValueChanged(); });
        mainInputField.onEndEdit.AddListener((str) => { OnEndEdit(); });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        Refresh();
    }

    public void OnEndEdit()
    {
        Debug.Log("@ OnEndEdit ");
    }

    public void OnValueChanged()
    {
        Debug.Log("Value Changed // " + mainInputField.text.Length);
    }

    public void OnClickConfirm()
    {
        // The comparison is exact, so a name that differs only in letter case still goes to the
        // server.
        if (mainInputField.text == MNUserData.instance.nickname)
        {
            DoAfterProtocol();
        }
        else
        {
            MNNetwork.instance.Protocol_user_set_nickname_Req(mainInputField.text, DoAfterProtocol);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    void DoAfterProtocol()
    {
        CvsTopBar.instance.RefreshNickNameText();
        // The top bar refresh runs before closing, on both the unchanged path and the network
        // path.
        OnClose();
    }

    public void Refresh()
    {
        mainInputField.characterLimit = 10;
        mainInputField.text = MNUserData.instance.nickname;
    }
}
