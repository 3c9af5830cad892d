using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ButtonJewel : ButtonBase 
{
    public override void Start()
    {
        base.Start();

        // Replaces the base listener so OnClick fires only once per click.
        _myBtn.onClick.RemoveAllListeners();
        _myBtn.onClick.AddListener(OnClick);
    }

    public override void OnClick()
	{
        // Blocked while the reward box popup is on top.
        if(MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
        	Debug.Log("RETURN");
            return;
        }

        MNUserData.instance._eGoods = eGoodsType.Jewel;
        MNUI.instance.StackFullScreen(eCanavs.CvsShop);
	}	
}
