/*
 * Shows the player's last arena tier with its reward and offers a jump to the mailbox.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupArenaReward : Popup
{
    [SerializeField]
    private RewardItem _rewardItem;

    [SerializeField]
    private Image _imgLastTier;

    [SerializeField]
    private Text _txtLastTier;

    public void SetData(int tier, int rank, RewardCommonData rewardData)
    {
        _imgLastTier.sprite = MNRes.instance.GetArenaTierIcon(tier);
        _txtLastTier.text = Util.GetTierName(tier);
        if (tier == (int)eArenaTier.Dragon)
        {
            // Only the Dragon tier adds a second line with the rank number.
            _txtLastTier.text = $"{_txtLastTier.text}\nRANK:<color=#FAB603>{rank}</color>";
        }
        _rewardItem.SetData(rewardData);
    }

    public void OnClickOpenMainBox()
    {
        OnClose();
        // The mail list request is queued with a callback that fills the mailbox; then the first
        // queued packet is sent and the mailbox canvas is opened.
        MNNetwork.instance.Protocol_message_list_Req(() =>
        {
            PopupMailbox.instance.Init();
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
        MNUI.instance.OnActiveCanvas(eCanavs.PopupMailbox);
    }
}
