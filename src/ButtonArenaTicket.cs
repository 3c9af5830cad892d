/*
 * Opens the shop full screen with arena tickets chosen as the goods type. Clicks are ignored while
 * a reward box info popup is the top layer.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ButtonArenaTicket : ButtonBase 
{
    public override void Start()
    {
        base.Start();

        // base.Start has already added a wrapper listener, so clearing it first keeps OnClick from
        // firing twice per click.
        _myBtn.onClick.RemoveAllListeners();
        _myBtn.onClick.AddListener(OnClick);
    }

    public override void OnClick()
	{
		Debug.Log("Button ArenaTicket");

        if (MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
            Debug.Log("RETURN");
            return;
        }

        MNUserData.instance._eGoods = eGoodsType.ArenaTicket;
        MNUI.instance.StackFullScreen(eCanavs.CvsShop);
	}	
}
