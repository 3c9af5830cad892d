/*
 * Lights the badge when any ad product count in MNSpecData is above zero, otherwise hides it.
 */
using UnityEngine;

public class ShopNotiIcon : NotiIconBase
{
    public override void Refresh()
    {
        foreach (var data in MNSpecData.instance._adsPdtCntDic)
        {
            if(data.Value > 0)
            {
                Init(turnOn: true);
                return;
            }
        }

        Init();
    }

}
