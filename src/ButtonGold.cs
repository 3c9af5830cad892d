/*
 * Opens the shop with gold chosen as the goods type. Clicks are ignored while a reward box info
 * popup is the top layer.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ButtonGold : ButtonBase 
{
    public override void Start()
    {
        base.Start();

        // Replaces the wrapper listener added by base.Start so OnClick runs once per click.
        _myBtn.onClick.RemoveAllListeners();
        _myBtn.onClick.AddListener(OnClick);
    }

    public override void OnClick()
	{
		Debug.Log("ButtonGold");
            
        if(MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
        	Debug.Log("RETURN");
            return;
        }

        MNUserData.instance._eGoods = eGoodsType.Gold;
        MNUI.instance.StackFullScreen(eCanavs.CvsShop);
	}	
}
