/*
 * Lights the badge when any deck slot card or the general meets the upgrade condition, or new
 * cards exist, and rechecks whenever the MNNetwork card data callback fires.
 */
using UnityEngine;
using DG.Tweening;

public class DeckNotiIcon : NotiIconBase
{
    protected override void Awake()
    {
        base.Awake();

        MNNetwork.instance.CardDataUpdateCallback += Refresh;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the singleton from calling Refresh on a destroyed badge.
        MNNetwork.instance.CardDataUpdateCallback -= Refresh;
    }

    public override void Refresh()
    {
        bool flag = false;

        for (int i = 0; i < MNUserData.instance.GetUserDeckData().slotList.Count; i++)
        {
            if (GameUtils.CheckUpgradeCondition(MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().slotList[i])))
            {
                flag = true;
                break;
            }
        }

        if (flag == false && GameUtils.CheckUpgradeCondition(MNUserData.instance.GetUserCardData(MNUserData.instance.GetUserDeckData().general_idx)))
        {
            flag = true;
        }
        else if (flag == false && MNUserData.instance.newCardList.Count > 0)
        {
            flag = true;
        }

        Init(flag);
    }

    /// <summary>
    /// Matches the callback's signature; the card argument is ignored and every deck card is
    /// rechecked.
    /// </summary>
    public void Refresh(UserCardData cardData)
    {
        Refresh();
    }
}
