/*
 * Shows the badge when the player holds unspent talent points, earned from the unlock level
 * upward.
 */
using UnityEngine;

public class TalentPointNotiIcon : NotiIconBase
{
    public override void Refresh()
    {
        if (MNSpecData.instance.GetOption(eOptionType.TalentMenuOpenLv) == null)
        {
            return;
        }

        int openLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.TalentMenuOpenLv).option_value);
        if (MNUserData.instance.level < openLv)
        {
            Init();
            return;
        }

        // Example: level 10 with unlock level 5 gives 6 points; points of the first talent entries
        // are then subtracted.
        int myPoint = MNUserData.instance.level - openLv + 1;

        int len = CharacteristicManager.characteristicList.Count - openLv + 1;
        for (int i = 0; i < len; i ++ )
        {
            myPoint -= CharacteristicManager.characteristicList[i].point;
        }

        if (myPoint > 0)
            Init(turnOn: true);
        else
            Init();
    }

}
