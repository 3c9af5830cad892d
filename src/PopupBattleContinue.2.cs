/*
 * Offers the player a paid revive after a loss, priced in jewels by the ContinueJewel option. Init
 * declines at once for an enemy-team result or an early tutorial step; otherwise it starts a
 * real-time countdown that declines when it runs out. Ok checks the jewel balance and sends a
 * continue request, and No opens the result canvas. OnContinue restores the player's base and
 * restarts the battle. The flags _continue and _bBtnCheck keep the accept and decline paths from
 * both taking effect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class PopupBattleContinue : Popup
{
    public PopupBattleContinue() : base() { }
    
    public override void OnEnable()
    {
        base.OnEnable();

        // The price is read again from the option on every enable, and the Ok button is grayed
        // whenever it exceeds the current jewel count.
        int needJewel = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewel).option_value);
        if (needJewel > MNUserData.instance.jewel)
        {
            _btnOk.image.material = MNRes.instance._grayMaterial;
        }
        else
        {
            _btnOk.image.material = null;
        }
    }

    public override void Awake()
    {
        instance = this;
		base.Awake();

        _btnOk.onClick.AddListener(OnClickOk);
        _btnNo.onClick.AddListener(OnClickNo);
    }

    public void Init(eTeamType teame)
    {
        _continue = false;
        Time.timeScale = 1;
        _txtGemCnt.text = MNSpecData.instance.GetOption(eOptionType.ContinueJewel).option_value;
        _bBtnCheck = false;
        _teamType = teame;
        if(teame == eTeamType.Enemy || MNUserData.instance.tutorial_step < 4)
        {
            OnClickNo();
            return;
        }
        // The loop decrements before it displays the value, so starting at 11 shows 10 down to 0,
        // one real second apart.
        _time = 11;
        StartCoroutine(UpdateTime());
    }

    IEnumerator UpdateTime()
    {
        // The loop also stops once Ok sets _continue, and the OnClickNo call after it then returns
        // without doing anything. After showing 0 and waiting one more second, the loop ends and
        // the popup declines.
        while (_time > 0 && _continue == false)
        {
            _time--;
            UpdateText();
            if (_time < 0)
            {
                StopCoroutine(UpdateTime());
                OnClickNo();
            }
            // WaitForSecondsRealtime counts real seconds, so the countdown keeps its pace whatever
            // the time scale is.
            yield return new WaitForSecondsRealtime(1f);
        }
        OnClickNo();
    }

    void UpdateText()
    {
        _txtTime.text = _time.ToString();
        MGSound.instance.playEff("tws_sfx_ingame_continue");
    }

    public void OnClickOk()
    {
        int needJewel = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewel).option_value);
        if (needJewel > MNUserData.instance.jewel)
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(112));
            return;
        }

        _btnOk.image.material = null;
        
        // OnContinue sets _bBtnCheck, so after a revive has started further Ok presses do nothing;
        // while an accepted Ok's request is in flight they do nothing too.
        if (_bBtnCheck || (_continue && MNNetwork.instance.IsNetWorking()))
        {
            return;
        }
        _continue = true;

        // Turns the remaining HP into a 0/1 flag against the stage's starGetHp percent. For
        // example, 30 of 100 HP is 0.3; against starGetHp 50 (0.5) that gives 0.
        float hpPercent = (float)MNBattle.instance._myBaseChar._myStats.hp / MNBattle.instance._myBaseChar._beforeHp;
        if (hpPercent < MNUserData.instance.GetStageData().starGetHp * 0.01f)
        {
            hpPercent = 0;
        }
        else
        {
            hpPercent = 1;
        }
        // Seconds left on the star timer: with starGetTime 120 and _curTime 45.7, this gives 120 -
        // 45 = 75.
        int timeRest = MNUserData.instance.GetStageData().starGetTime - (int)System.Math.Truncate(MNBattle.instance._curTime);

        MNNetwork.instance.Protocol_game_stage_continue_Req(0, (int)hpPercent, timeRest, 2);
        // The request is queued first, and then the front of the protocol queue is sent.
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnContinue()
    {
        // Setting _bBtnCheck first blocks OnClickNo and any further Ok presses once the revive has
        // begun.
        _bBtnCheck = true;
        // The battle is ended before the HP is restored and the death flag cleared. Only then do
        // BaseSetting and StarGame rebuild the battle and start it again.
        MNBattle.instance.End();
        MNUI.instance.OnActiveCanvas(_eCanvasType, false);
        MNBattle.instance._myBaseChar.BaseEnd(false);
        MNBattle.instance._myBaseChar._isDeath            = false;
        MNBattle.instance._myBaseChar._myStats.hp         = MNBattle.instance._myBaseChar._beforeHp;
        MNBattle.instance._myBaseChar.UpdateHp();
        MNBattle.instance.BaseSetting();
        HeroCameraZoom.instance.ZoomEnd(null);
        MNBattle.instance.StarGame(true);
    }

    public void OnClickNo()
    {
        // Declining is ignored once Ok has been accepted, and it runs only once: _bBtnCheck is set
        // before the result canvas opens for the team stored by Init.
        if(_continue == true)
            return;

        if (_bBtnCheck)
        {
            return;
        }
        _bBtnCheck = true;

        MNUI.instance.OnActiveCanvas(_eCanvasType, false);
        MNUI.instance.OnActiveCanvas(eCanavs.CvsResult, true);
        CvsResult.instance.Init(_teamType);
        HeroCameraZoom.instance.ZoomEnd(null);
    }
}
