/*
 * Runs the "pay jewels to continue" popup shown during a battle. Init stops the player's base,
 * shows the current price, and starts an 11-second countdown coroutine with a matching gauge
 * tween; for the enemy team it skips straight to the result screen. OnClickOk checks the jewel
 * balance and queues a continue request, and OnContinue revives the base and restarts the battle.
 * OnClickNo, or the countdown running out, closes the popup and opens CvsResult. The _continue and
 * _bBtnCheck flags make sure only one of these outcomes takes effect.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupBattleContinue : Popup
{
    public static PopupBattleContinue instance;
    public Text _txtTime;
    public Text _txtGemCnt;
    public Button _btnOk;
    public Button _btnNo;

    /// <summary>
    /// Seconds left on the countdown; Init sets it to 11, so the first tick shows 10.
    /// </summary>
    int _time;
    eTeamType _teamType;
    /// <summary>
    /// Set once the popup has resolved through OnContinue or OnClickNo; Init clears it.
    /// </summary>
    bool _bBtnCheck;
    /// <summary>
    /// True once Ok has passed the jewel check; it ends the countdown loop and makes OnClickNo do
    /// nothing.
    /// </summary>
    bool _continue;

    /// <summary>
    /// Number of continues already bought, which raises the price: with base 10 and add 5, the
    /// third attempt (count 2) costs 10 + 5 * 2 = 20.
    /// </summary>
    public int _continueCnt;

    public Image _imgGauge;

    public override void OnEnable()
    {
        base.OnEnable();
        
        int  _basePayent = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewel).option_value);
        int  _addPayment = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewelAdd).option_value);        
        // Only greys out Ok when the price exceeds the balance; the button stays clickable and
        // OnClickOk checks the price again.
        if( _basePayent + (_addPayment * _continueCnt) > MNUserData.instance.jewel)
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
        MNBattle.instance._myBaseChar._stop = true;
        _continue = false;

        // Restores normal game speed while the popup is open; the countdown waits in real time, so
        // it does not depend on this.
        Time.timeScale = 1.0f;

        
        int _basePayent = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewel).option_value);
        int _addPayment = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewelAdd).option_value);
        _txtGemCnt.text = (_basePayent + (_addPayment * _continueCnt)).ToString();
        // Cleared before the enemy-team branch so that OnClickNo below is not blocked by an
        // earlier resolution.
        _bBtnCheck = false;
        _teamType = teame;
        if( teame == eTeamType.Enemy)
        {
            OnClickNo();
            return;
        }
        // The gauge fills over the same 11 seconds that the counter counts down.
        _time = 11;
        StartCoroutine(UpdateTime());

        _imgGauge.fillAmount = 0.0f;
        // Kills any gauge tween left from an earlier Init on this instance, so two fills never run
        // at once.
        DOTween.Kill("TIMER" + GetInstanceID(), false);
        _imgGauge.DOFillAmount(1.0f, 11.0f).SetEase(Ease.Linear).SetId("TIMER" + GetInstanceID());
    }

    IEnumerator UpdateTime()
    {
        // Each pass lowers the counter, shows it, then waits one unscaled second; the loop stops
        // at zero or once Ok is accepted.
        while (_time > 0 && _continue == false )
        {
            _time--;
            UpdateText();

            if (_time < 0)
            {
                StopCoroutine(UpdateTime());
                OnClickNo();
            }
            yield return new WaitForSecondsRealtime(1.0f);
        }
        // Reached both on timeout and after Ok; in the second case OnClickNo returns at once
        // because _continue is set.
        OnClickNo();
    }

    void UpdateText() 
    {
        _txtTime.text = _time.ToString();
        MGSound.instance.playEff("tws_sfx_ingame_continue", _volume: 1);
    }

    public void OnClickOk()
    {
        int basePayment = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewel).option_value);
        int addPayment = int.Parse(MNSpecData.instance.GetOption(eOptionType.ContinueJewelAdd).option_value);
        if( (basePayment + (addPayment * _continueCnt)) > MNUserData.instance.jewel)
        {
            MNRes.instance.ShowSimpleAlert( MNSpecData.instance.GetText(112), 1180);
            return;
        }
        _btnOk.image.material = null;
        // Set once the popup has resolved, so a late click after OnContinue or OnClickNo is
        // ignored; while an accepted Ok's request is in flight a further click is ignored too,
        // but after a failed request Ok may be pressed again.
        if (_bBtnCheck || (_continue && MNNetwork.instance.IsNetWorking()))
        {
            return;
        }
        _continue = true;
        // Compares remaining hp with _beforeHp against StarValue as a percentage and sends 0 or 1:
        // hp 30 of 100 is 0.3, and with StarValue 50 the threshold is 0.5, so 0 is sent.
        float f = (float)MNBattle.instance._myBaseChar._myStats.hp / (float)MNBattle.instance._myBaseChar._beforeHp;
        if (f < MNSpecData.instance._stageData.StarValue * 0.01f)
        {
            f = 0.0f;
        }
        else
        {
            f = 1.0f;
        }
        // Whole seconds left from StarTime: StarTime 120 and _uiTime 45.7 give 120 - 45 = 75.
        int time = MNSpecData.instance._stageData.StarTime - (int)System.Math.Truncate(MNBattle.instance._uiTime);
        MNNetwork.instance.Protocol_game_stage_continue_Req(0,(int)f,time, 2);

        // The request is only queued above; this sends it.
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnContinue()
    {

        // Raises the next continue's price by one ContinueJewelAdd step.
        _continueCnt++;
        _bBtnCheck = true;
        MNBattle.instance.End();
        MNUI.instance.OnActiveCanvas(_eCanvasType, false, null);

        MNBattle.instance._myBaseChar.BaseEnd(false);
        
        MNBattle.instance._myBaseChar._isDeath = false;
        // Revives the base with the hp it had before, which is also the denominator of the ratio
        // in OnClickOk.
        MNBattle.instance._myBaseChar._myStats.hp = MNBattle.instance._myBaseChar._beforeHp;
        MNBattle.instance._myBaseChar.UpdateHp(true);

        MNBattle.instance.BaseSetting();
        HeroCameraZoom.instance.ZoomEnd(null);

        MNBattle.instance.StarGame(true);
        // StarGame runs before this, so the base starts out held; only mode 4 releases it below.
        MNBattle.instance._myBaseChar._stop = true;

        // In mode 4 the enemy base is idled, moved back to its spawn x with its y kept, given zero
        // move speed and reactivated, and both bases are released.
        if (MNSpecData.instance._stageData.specStageData.modeIdx == 4)
        {
            MNBattle.instance._enemyBaseChar.SetAnimation(eState.Idle);
            MNBattle.instance._enemyBaseChar._transform.position = new Vector2(MNBattle.instance._enemySpawnPos.position.x, MNBattle.instance._enemyBaseChar._transform.position.y);
            MNBattle.instance._enemyBaseChar._stop = false;

            MNBattle.instance._enemyBaseChar._myStats.moveSpeed = 0;

            MNBattle.instance._myBaseChar._stop = false;

            MNBattle.instance._enemyBaseChar.gameObject.SetActive(true);
        }

        CvsBattle.instance.RefreshGameSpeedUI();
    }

    public void OnClickNo()
    {
        // After Ok has been accepted, neither the countdown nor a No click may open the result
        // screen.
        if (_continue == true)
        {
            return;
        }

        if (_bBtnCheck)
        {
            return;
        }
        // Marks the popup resolved so later clicks or timer ends do nothing.
        _bBtnCheck = true;
        MNUI.instance.OnActiveCanvas(_eCanvasType, false, null);
        MNUI.instance.OnActiveCanvas(eCanavs.CvsResult, true, null);
        CvsResult.instance.Init(_teamType);
        HeroCameraZoom.instance.ZoomEnd(null);
    }


}
