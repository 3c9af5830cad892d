/*
 * In-battle pause menu that stops game time while open and lets the player toggle sound effects
 * and music or give up. The toggles store 1 or 0 in PlayerPrefEx, treating a missing key as on,
 * and RefreshUI redraws both buttons from those stored values. Giving up resumes time. In
 * Challenge mode it waits for the round-exit reply before switching to the challenge canvas; other
 * modes switch to the stage canvas at once. Both paths run BattleEndProcess, which tears down the
 * battle and loads the Lobby scene.
 */
using ClientData;
using UnityEngine;
using UnityEngine.Events;
using MovementEffects;
using DG.Tweening;

public partial class PopupGameExit : Popup
{
	public override void Awake()
	{
		base.Awake();
		_btnSound.onClick.AddListener(OnClickSound);
		_btnBgm.onClick.AddListener(OnClickBgm);
		_btnYes.onClick.AddListener(OnClickYes);
		_btnNo.onClick.AddListener(OnClickNo);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		Time.timeScale = 0;
		MGSound.instance.playEff("tws_sfx_lobby_click");
		RefreshUI();

		// Shows only the give-up panel that matches the current game type.
		if (MNUserData.instance.InGameType == ClientEnums.eInGameType.Challenge)
		{
			_giveupSingleObj.SetActive(false);
			_giveupChallengeObj.SetActive(true);
		}
		else
		{
			_giveupSingleObj.SetActive(true);
			_giveupChallengeObj.SetActive(false);
		}
	}

	public void OnClickYes() 
	{
		MGSound.instance.playEff("tws_sfx_lobby_click");
		Time.timeScale = 1;

		if (MNUserData.instance.InGameType == ClientEnums.eInGameType.Challenge)
		{
			MNNetwork.instance.Protocol_challenge_round_exit_Req(() => {
				MNUI.instance.OnActiveCanvas(eCanavs.CvsChallenge);

				BattleEndProcess();

				CvsChallenge.instance.IsReStarted = true;
				CvsChallenge.instance.OnCompleteRcvChallengeInfo();
			});
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
		}
		else
		{
			MNUI.instance.OnActiveCanvas(eCanavs.CvsStage);
			BattleEndProcess();
		}
	}

	void BattleEndProcess()
    {
		MNUserData.instance.bDQAllReport = true;
		MNUserData.instance.OverrapFromTempDeck();
		// Coroutines and tweens are stopped before MNBattle.End, and KillAll(true) completes
		// tweens before killing them; coroutines are killed again after the popup is hidden.
		Timing.KillCoroutines();
		DOTween.KillAll(true);
		MNBattle.instance.End();
		SetActive(false);
		Timing.KillCoroutines();
		MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, false);
		MNScene.instance.LoadScene("Lobby");
	}

    public void OnClickBgm()
	{
		if (PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 1) == 0)
		{
			PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), 1);
			MGSound.instance.BgmActive(true);
		}
		else
		{
			PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), 0);
			MGSound.instance.BgmActive(false);
		}
		RefreshUI();
	}

	public void OnClickSound() 
	{
		if (PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1) == 0)
		{
			PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 1);
			MGSound.instance.EffActive(true);
		}
		else
		{
			PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 0);
			MGSound.instance.EffActive(false);
		}
		RefreshUI();
	}

	public void RefreshUI() 
	{
		if (PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1) == 0)
		{
			_soundIcon.sprite = _soundOff;
			_btnSound.image.sprite = _btnOff;
			Debug.Log("효과음 오프");
		}
		else
		{
			_soundIcon.sprite = _soundOn;
			_btnSound.image.sprite = _btnOn;
			Debug.Log("효과음 온");
		}

		if (PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 1) == 0)
		{
			_bgmIcon.sprite = _bgmOff;
			_btnBgm.image.sprite = _btnOff;
			Debug.Log("배경음 오프");
		}
		else
		{
			_bgmIcon.sprite = _bgmOn;
			_btnBgm.image.sprite = _btnOn;
			Debug.Log("배경음 온");
		}

	}

	public void OnClickNo() 
	{
		Time.timeScale = 1;
		SetActive(false);
		CvsBattle.instance.RefreshGameSpeedUI();
	}

	/// <summary>
	/// Routes every close through OnClickNo, so Time.timeScale goes back to 1.
	/// </summary>
	public override void OnClose()
	{
		OnClickNo();
		base.OnClose();
		CvsBattle.instance.RefreshGameSpeedUI();
	}
}
