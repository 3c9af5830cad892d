/*
 * Pauses the battle while an exit prompt is shown and, on confirmation, tears the battle down in a
 * way that depends on the current game type. Adventure stages leave for the stage scene, challenge
 * rounds return to the challenge screen after a server reply, and any other type reports an end to
 * the server and then opens the result screen. The same popup also toggles effect sound and
 * background music, which are stored in PlayerPrefEx as 1 or 0. RefreshUI redraws both toggles
 * from those stored values whenever the popup opens and after each toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupGameExit : Popup
{
	/// <summary>
	/// Listeners for these four buttons are attached once in Awake, so they are not added again on
	/// later re-enables.
	/// </summary>
	public Button _btnYes;
	public Button _btnNo;
	public Button _btnSound;
	public Button _btnBgm;

	/// <summary>
	/// RefreshUI assigns these sprites to the sound and music buttons, using _btnOff when the
	/// stored value is 0 and _btnOn otherwise.
	/// </summary>
	public Sprite _btnOn;
	public Sprite _btnOff;

	public GameObject _goSoundOffIcon;
	public GameObject _goBgmOffIcon;

	public override void Awake()
	{
		base.Awake ();

		this._btnSound.onClick.AddListener (this.OnClickSound);
		this._btnBgm.onClick.AddListener (this.OnClickBgm);
		this._btnYes.onClick.AddListener (this.OnClickYes);
		this._btnNo.onClick.AddListener (this.OnClickNo);
	}

	public override void OnEnable ()
	{
		base.OnEnable ();

		// A time scale of 0 stops scaled time for the battle while the prompt is up; OnClickYes
		// sets it back to 1 before any teardown.
		Time.timeScale = 0.0f;
		MGSound.instance.playEff ("tws_sfx_lobby_click");

		RefreshUI();
	}

	public void OnClickYes()
	{
		Time.timeScale = 1.0f;

		// A challenge round is left on the server first, as PopupGameExit.2 does; its reply goes
		// back to the challenge screen (MoveToCvsChallenge), which takes the round again.
		if (MNUserData.instance.InGameType == eInGameType.Challenge)
		{
			// The reply callback activates the challenge canvas first and then calls
			// BattleEndProcess, whose Challenge branch only hides this popup, before it flags the
			// challenge screen as restarted and reloads its data.
			MNNetwork.instance.Protocol_challenge_round_exit_Req(() =>
			{
				MNUI.instance.OnActiveCanvas(eCanavs.CvsChallenge);
				BattleEndProcess();
				CvsChallenge.instance.IsReStarted = true;
				CvsChallenge.instance.OnCompleteRcvChallengeInfo();
			});
			// The request is only put in a queue by the call above; this call sends it, and the
			// callback runs when the reply arrives.
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
			return;
		}

		BattleEndProcess();

		// 튜토리얼
		if (TutorialManager.instance != null && 1 == MNBattle.instance._stageData.specStageData.idx)
		{
			TutorialManager.instance.Step_2_4();
		}
	}



	/// <summary>
	/// Shared teardown for the Yes path: it flags the report, restores the deck from the temporary
	/// copy, stops MovementEffects coroutines and tweens, and ends the battle, then branches on
	/// InGameType.
	/// </summary>
	private void BattleEndProcess()
	{
		MNUserData.instance.bDQAllReport = true;
		MNUserData.instance.OverrapFromTempDeck();
		MovementEffects.Timing.KillCoroutines();
		// With true as the first argument, DOTween completes each tween before killing it; tweens
		// whose id or target matches one of the two listed objects are left running.
		DOTween.KillAll (true, new object[] { GlobalNew.TWEEN_DO_NOT_KILL, CvsDeck.ID_DECK_TWEEN });

		MNBattle.instance.End ();
		MovementEffects.Timing.KillCoroutines();
		if( MNUserData.instance.InGameType == eInGameType.Adventure )
		{
			// For Adventure, a result packet is built only for the level-play end event, with the
			// stage index and a first_reward of 0.
			PacketDataGameStageEndResult tempPacket = new PacketDataGameStageEndResult();
			tempPacket.Index = MNBattle.instance._stageData.Idx;
			tempPacket.first_reward = 0;
			
			//레벨플레이 종료
			MNAppEvent.instance.LevelPlay_END_SendEvent(tempPacket,1);
			
			this.MoveScene();
		}
		else if (MNUserData.instance.InGameType == eInGameType.Challenge)
		{
			this.SetActive(false);
		}
		else
		{
			// For any type other than Adventure or Challenge, the opponent's score and the
			// player's temporary score go to the end request, and the result screen opens only
			// from its reply callback.
			int hisScore = MNUserData.instance._arenaUserData.score;
			int myScore = MNUserData.instance._arenaMyScoreTemp;
			
			MNNetwork.instance.Protocol_pve_end_Req(0, 1, myScore, hisScore, () =>
			{
				MovementEffects.Timing.KillCoroutines();
				StopAllCoroutines ();
				MNBattle.instance.End ();
				MNUI.instance.OnActiveCanvas(eCanavs.CvsResult, true, null);
				CvsResult.instance.Init(eTeamType.My);
			}
			);
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
		}
	}

	private void MoveScene()
	{
		// The tutorial route is taken only when a TutorialManager exists, the stage spec idx is 1
		// and tutorial_step is 2.
		MNUserData.instance.InGameType = eInGameType.Adventure;

		// 튜토리얼 or 노말
		if (TutorialManager.instance != null
		    && 1 == MNSpecData.instance._stageData.specStageData.idx
		    && 2 == MNUserData.instance.tutorial_step)
		{
			MNNetwork.instance.MoveFromStageScene(true);
		}
		else
		{
			MNNetwork.instance.MoveFromStageScene(false);
		}

		this.SetActive(false);
	}


	public void OnClickBgm()
	{
		// A missing key reads as 1, so music counts as on until it has been turned off once; each
		// tap flips the stored value between 0 and 1.
		if(PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 1) == 0)
		{
			PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), 1);
			MGSound.instance.BgmActive (true);
		}
		else
		{
			PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), 0);
			MGSound.instance.BgmActive (false);
		}
		
		RefreshUI();
	}

	public void OnClickSound()
	{
		if(PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1) == 0)
		{
			PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 1);
			MGSound.instance.EffActive (true);
		}
		else
		{
			PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 0);
			MGSound.instance.EffActive (false);
		}
		
		RefreshUI();
	}

	public void RefreshUI()
	{
		// The icon and the sprite are both driven by the same stored value, so a stored 0 shows
		// the off icon together with the _btnOff sprite.
		this._goSoundOffIcon.SetActive (PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1) == 0);
		if(PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1) == 0)
		{
			this._btnSound.image.sprite = this._btnOff;
			Debug.Log("효과음 오프");
		}
		else
		{
			this._btnSound.image.sprite = this._btnOn;
			Debug.Log("효과음 온");
		}
		
		this._goBgmOffIcon.SetActive (PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 1) == 0);
		if(PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 1) == 0)
		{
			this._btnBgm.image.sprite = this._btnOff;
			Debug.Log("배경음 오프");
		}
		else
		{
			this._btnBgm.image.sprite = this._btnOn;
			Debug.Log("배경음 온");
		}
	}
	
	public void OnClickNo()
	{
		this.SetActive (false);
		
		CvsBattle.instance.RefreshGameSpeedUI ();
	}

	/// <summary>
	/// OnClickNo already hides the popup and refreshes the speed UI; base.OnClose then runs, and
	/// the refresh is called a second time afterwards.
	/// </summary>
	public override void OnClose()
	{
		this.OnClickNo ();
		
		base.OnClose ();
		
		CvsBattle.instance.RefreshGameSpeedUI ();
	}
}
