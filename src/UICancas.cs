/*
 * Unity UI buttons share one click path through ButtonBase. Awake caches the Button on the same
 * GameObject, and Start subscribes a listener that plays the lobby click sound and then calls the
 * subclass's OnClick. Subclasses either only log, open a canvas through MNUI, or pass a callback
 * to a network request call and then call SendFirstPacketInProtocolQueue. CanvasR ties showing and
 * hiding a canvas to MNUI's layer stack: activating pushes it and deactivating pops it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class ButtonAds : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonAds");
    }
}

public class ButtonBackKey : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonBackKey");
    }
}

public abstract partial class ButtonBase : MonoBehaviour
{
    public virtual void Awake()
    {
        // _myBtn is set only when a Button component exists on this GameObject, and Start
        // dereferences it, so each subclass object needs a Button beside it.
        if (GetComponent<Button>() != null)
            _myBtn = GetComponent<Button>();
    }

    public virtual void Start()
    {
        // The sound plays before OnClick, so it is heard even when OnClick returns early.
        _myBtn.onClick.AddListener(delegate ()
        {
            PlayClickSound();
            OnClick();
        });
    }

    public void PlayClickSound()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");
    }
}

public class ButtonClose : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonClose");
    }
}

public class ButtonDailyBonus : ButtonBase
{
    public override void OnClick()
    {
        // The callback given here opens the daily bonus popup. The send call below follows the
        // request call, the same pairing ButtonMailbox and ButtonMoveShop use.
        MNNetwork.instance.Protocol_reward_daily_bonus_check_Req(() =>
        {
            Debug.LogWarning("//// 출첵 팝업 뜨나???");
            MNUI.instance.OnActiveCanvas(eCanavs.PopupDailyBonus);
        });

        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }
}

public class ButtonDailyQuest : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonDailyQuest");
    }
}

public class ButtonGold : ButtonBase
{
    public override void Start()
    {
        base.Start();
        // Clears the listeners base.Start just added, so this button runs only OnClick and plays
        // no click sound; ButtonJewel does the same.
        _myBtn.onClick.RemoveAllListeners();
        _myBtn.onClick.AddListener(OnClick);
    }

    public override void OnClick()
    {
        Debug.Log("ButtonGold");
        // When the reward box info popup is the topmost layer, the click is ignored.
        if (MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
            Debug.Log("RETURN");
            return;
        }

        if(PopupGameStart.instance != null)
            PopupGameStart.instance.SetActive(false);
        // The shop type is set before CvsShop.OnEnable is called directly below, so the shop is
        // entered with Gold selected; bottom bar index 0 is the tab this path uses.
        MNUserData.instance._eShopType = eShopItmType.Gold;
        CvsBottomBar.instance.OnClickBottomBtn(0);
        CvsShop.instance.OnEnable();
    }
}

public class ButtonJewel : ButtonBase
{
    public override void Start()
    {
        base.Start();
        _myBtn.onClick.RemoveAllListeners();
        _myBtn.onClick.AddListener(OnClick);
    }

    public override void OnClick()
    {
        if (MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
            Debug.Log("RETURN");
            return;
        }

        if (PopupGameStart.instance != null)
            PopupGameStart.instance.SetActive(false);
        MNUserData.instance._eShopType = eShopItmType.Jewel;
        CvsBottomBar.instance.OnClickBottomBtn(0);
        CvsShop.instance.OnEnable();
    }
}

public class ButtonLevelup : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonLevelup");
    }
}

public class ButtonMailbox : ButtonBase
{
    public override void OnClick()
    {
        MNNetwork.instance.Protocol_message_list_Req(DoAfterProtocol);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    void DoAfterProtocol()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupMailbox);
    }
}

public class ButtonMoveDeck : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonMoveDeck");
    }
}

public class ButtonMoveShop : ButtonBase
{
    public override void OnClick()
    {
        MNNetwork.instance.Protocol_spec_shop_Req(OpenShop);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    void OpenShop()
    {
        // All main canvases are popped before the shop is activated, then its Box tab is selected
        // and filled.
        MNUI.instance.AllPopMainCanvas();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsShop);
        CvsShop.instance.OpenShopTab(eShopItmType.Box);
        CvsShop.instance.MakeCell(eShopItmType.Box);
    }
}

public class ButtonMoveStage : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonMoveStage");
    }
}

public class ButtonNotice : ButtonBase
{
    public override void OnClick()
    {
        // An empty cached notice text sends a check request instead of opening the popup;
        // non-empty text opens PopupNotice at once.
        if (PopupNotice._noticeData.Equals(string.Empty))
        {
            MNNetwork.instance.Protocol_check_notice_Req();
        }
        else
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupNotice);
        }
    }
}

public class ButtonOpenBox : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonOpenBox");
    }
}

public class ButtonProfile : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonProfile");
        if (MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
            Debug.Log("RETURN");
            return;
        }

        MNUI.instance.OnActiveCanvas(eCanavs.PopupSetting);
    }
}

public class ButtonPuchase : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonPuchase");
    }
}

public class ButtonSetting : ButtonBase
{
    public override void OnClick()
    {
        Debug.Log("ButtonSetting");
        MNUI.instance.OnActiveCanvas(eCanavs.PopupSetting);
    }
}

public partial class CanvasR : MonoBehaviour
{
    public virtual void Awake()
    {
        // SetActive falls back to gameObject if it runs before Awake has cached this.
        _gameObject = gameObject;
    }

    public virtual void OnClose()
    {
        SetActive(false);
    }

    public virtual void SetActive(bool active)
    {
        if (_gameObject != null)
        {
            _gameObject.SetActive(active);
        }
        else
        {
            gameObject.SetActive(active);
        }

        // Activating pushes this canvas onto MNUI's layer stack under the main canvas for
        // _eCanvasType; deactivating pops it, so OnClose also removes the layer.
        if (active)
        {
            MNUI.instance.PushLayer(this, Util.GetMainCanvas(_eCanvasType));
        }
        else
        {
            MNUI.instance.PopLayer(this);
        }
    }

    public virtual void OnClickBackKey()
    {

    }
}
