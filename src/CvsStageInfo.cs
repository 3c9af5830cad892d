/*
 * Drives an episode's stage-select screen: Init loads the episode's stages for the chosen
 * difficulty and fills the level balls, and clicking a ball selects a stage, slides the info panel
 * up, and fills its rewards, stars and enemy deck. OnClickBattle asks the server to start the
 * selected stage. When a scene other than "Stage" loads afterwards, the class replays the result:
 * a level-up popup if one is pending, then the clear effect, the stone gains, the next-episode
 * unlock and tutorial hooks. Every panel tween uses this object as its DOTween id, so each
 * DOTween.Kill(this, true) completes the previous animation before a new one starts.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CvsStageInfo : FullScreen
{
	public static CvsStageInfo instance;

	public Text[] _txtStarInfoList;

	public GameObject[] _starList;

	public Text _txtBtnEnergy;

	public Text _txtStageIdx;

	public Text _txtEpisodeName;

	public Text _txtMode;

	private SpecStageReward _selectStage;

	public int _episodeIdx;

	public GameObject _goStageInfo;

	public GameObject _goMyDeck;

	public GameObject _goTouchLock;

	public List<CellStageReward> _cellRewardList = new List<CellStageReward>();

	public List<CellStageDeck> _cellEnemyDeckList = new List<CellStageDeck>();

	public List<CellStageDeck> _cellMyDeckList = new List<CellStageDeck>();

	public Transform _tsBlind;

	public Transform _tsRewardBubble;

	public Transform _tsRewardBubbleBg;

	public Transform _tsStageMoveStartPos;

	public Transform _tsStageMoveEndPos;

	public List<CellStageLevelBall> _cellLevelBallList = new List<CellStageLevelBall>();

	public GameObject[] _goModeIconList;

	public GameObject _btnBattle;

	public GameObject _btnDeck;

	public List<SpecStageReward> _stageDataList = new List<SpecStageReward>();

	public Sprite[] _sprBgList;

	public Image _imgBg;

	public bool _isNextEpisode;

	public int _lastSelectIdx;

	public bool _isNewClear;

	/// <summary>
	/// Indexed by modeIdx - 1; Awake overwrites slots 0, 1 and 3 with localized text, so slot 2
	/// keeps its initializer value.
	/// </summary>
	public string[] _modeNameList = new string[4]
	{
		"SIEGE",
		"BOSS",
		"DEFENSE",
		"ELTE"
	};

	public override void Awake()
	{
		base.Awake();
		instance = this;
		_modeNameList[0] = MNSpecData.instance.GetText("StageInfo_5");
		_modeNameList[1] = MNSpecData.instance.GetText("StageInfo_6");
		_modeNameList[3] = MNSpecData.instance.GetText("StageInfo_7");
		// Unsubscribed in OnDestroy, so the static event does not keep calling into a destroyed
		// canvas.
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
		_goStageInfo.transform.localPosition = _tsStageMoveStartPos.localPosition;
		for (int i = 0; i < _cellLevelBallList.Count; i++)
		{
			// A per-iteration copy, so each listener captures its own index rather than the loop
			// variable's final value.
			int idx = i;
			_cellLevelBallList[i]._btnClick.onClick.AddListener(delegate
			{
				OnClickLevelBall(idx);
			});
		}
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	public override void SetActive(bool active)
	{
		base.SetActive(active);
		// Deactivation also hides the bottom chest canvas and snaps the panel shut without moving
		// the chest, unlike OnClickStageInfoClose.
		if (!active)
		{
			MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomChest, active);
			HideStageInfo();
		}
	}

	public override void OnCanvasEnable()
	{
		OnEnable();
	}

	/// <summary>
	/// Also reached through OnCanvasEnable, so returning to this canvas resets selection, panel
	/// positions and balls the same way as a fresh enable.
	/// </summary>
	private void OnEnable()
	{
		_goTouchLock.SetActive(value: false);
		MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomChest, true);
		RefreshMyDeckList();
		OnClickStageInfoClose();
		ResetUI();
		RefreshLevelBall();
	}

	private void RefreshBg()
	{
		// mapIdx values outside 0–3 leave the current background sprite unchanged.
		if (_stageDataList.Count != 0 && _stageDataList[0].specStageData != null)
		{
			switch (_stageDataList[0].specStageData.mapIdx)
			{
			case 0:
				_imgBg.sprite = _sprBgList[0];
				break;
			case 1:
				_imgBg.sprite = _sprBgList[1];
				break;
			case 2:
				_imgBg.sprite = _sprBgList[2];
				break;
			case 3:
				_imgBg.sprite = _sprBgList[3];
				break;
			}
		}
	}

	/// <summary>
	/// Flies newly earned stones from the last selected ball to the bottom chest, star stones
	/// first. If both counters are non-zero, the plain stone refresh runs inside the star refresh's
	/// completion, and callback is handed to whichever refresh runs last. With neither counter set,
	/// callback runs at once. Each counter is zeroed right after its refresh starts, so a second
	/// call does not replay the same gain.
	/// </summary>
	public void StoneCheck(bool ani, Action callback = null)
	{
		CvsBottomChest.instance.SetStoneWorldStartPos(eWstoneType.Wstone, _cellLevelBallList[_lastSelectIdx].transform.position);
		CvsBottomChest.instance.SetStoneWorldStartPos(eWstoneType.StarWstone, _cellLevelBallList[_lastSelectIdx].transform.position);
		if (MNUserData.instance.add_sw_stone != 0)
		{
			// Back-key input stays locked until the star stone animation's completion runs.
			MNUI.instance._lockBackey = true;
			CvsBottomChest.instance.RefreshWstone(eWstoneType.StarWstone, ani, delegate
			{
				if (MNUserData.instance.add_w_stone != 0)
				{
					CvsBottomChest.instance.RefreshWstone(eWstoneType.Wstone, ani, callback);
					MNUserData.instance.add_w_stone = 0;
				}
				else if (callback != null)
				{
					callback();
				}
				MNUI.instance._lockBackey = false;
			});
			MNUserData.instance.add_sw_stone = 0;
		}
		else if (MNUserData.instance.add_w_stone != 0)
		{
			CvsBottomChest.instance.RefreshWstone(eWstoneType.Wstone, ani, callback);
			MNUserData.instance.add_w_stone = 0;
		}
		else
		{
			callback?.Invoke();
		}
	}

	private void ResetUI()
	{
		_selectStage = null;
		_tsRewardBubble.gameObject.SetActive(value: false);
		_tsBlind.gameObject.SetActive(value: false);
		DOTween.Kill(this, true);
		_goStageInfo.transform.localPosition = _tsStageMoveStartPos.localPosition;
		_goMyDeck.transform.localPosition = _tsStageMoveEndPos.localPosition;
	}

	/// <summary>
	/// Tutorial steps 2–4 load stage 1 of the matching tutorial; 5 and 6 start the chest and deck
	/// tutorials; other steps do nothing.
	/// </summary>
	public void TutorialLevelBallTouchCheck()
	{
		if (TutorialManager.instance != null)
		{
			if (MNUserData.instance.tutorial_step == 2)
			{
				TutorialManager.instance.LoadTutorial(2, 1);
			}
			else if (MNUserData.instance.tutorial_step == 3)
			{
				TutorialManager.instance.LoadTutorial(3, 1);
			}
			else if (MNUserData.instance.tutorial_step == 4)
			{
				TutorialManager.instance.LoadTutorial(4, 1);
			}
			else if (MNUserData.instance.tutorial_step == 5)
			{
				CvsBottomChest.instance._wonderStoneChest.WonderTutorial();
			}
			else if (MNUserData.instance.tutorial_step == 6)
			{
				TutorialManager.instance.DeckForcesing();
			}
		}
	}

	public void Init(int episodeIdx)
	{
		_episodeIdx = episodeIdx;
		_txtEpisodeName.text = MNSpecData.instance.GetText("Episode_" + _episodeIdx);
		// Difficulty comes from the world map dropdown, whose zero-based value is shifted by one.
		_stageDataList = MNSpecData.instance.GetEpisodeStageDataList(episodeIdx, CvsWorldMap.instance._diffDropDown.value + 1);
		_tsBlind.gameObject.SetActive(value: false);
		_tsRewardBubble.gameObject.SetActive(value: false);
		// RefreshUI and RefreshRewardList return early while no stage is selected, so right after
		// OnEnable's ResetUI only the balls and background change.
		RefreshUI();
		RefreshRewardList();
		RefreshLevelBall();
		RefreshBg();
		Debug.Log("_episodeIdx : " + _episodeIdx);
	}

	public void OnClickWorld()
	{
		CvsTopBar.instance.OnClickBackButton();
	}

	/// <summary>
	/// Besides sliding the info panel back down, this bounces the deck panel and the bottom chest
	/// canvas together: first up 40 units past the end position, then settling onto it.
	/// </summary>
	public void OnClickStageInfoClose()
	{
		for (int i = 0; i < _cellLevelBallList.Count; i++)
		{
			_cellLevelBallList[i].OnActiveIdleFx(false);
		}
		_selectStage = null;
		_tsRewardBubble.gameObject.SetActive(value: false);
		_tsBlind.gameObject.SetActive(value: false);
		DOTween.Kill(this, true);
		Sequence sequence = DOTween.Sequence();
		TweenSettingsExtensions.SetId<Sequence>(sequence, this);
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goStageInfo.transform, _tsStageMoveStartPos.localPosition.y, 0.15f, false));
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goMyDeck.transform, _tsStageMoveEndPos.localPosition.y + 40f, 0.2f, false));
		TweenSettingsExtensions.Join(sequence, CvsBottomChest.instance.OnCanvasMoveY(_tsStageMoveEndPos.localPosition.y + 40f, 0.2f));
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goMyDeck.transform, _tsStageMoveEndPos.localPosition.y, 0.1f, false));
		TweenSettingsExtensions.Join(sequence, CvsBottomChest.instance.OnCanvasMoveY(_tsStageMoveEndPos.localPosition.y, 0.1f));
	}

	/// <summary>
	/// Same slide as OnClickStageInfoClose, except the bottom chest canvas is not moved.
	/// </summary>
	public void HideStageInfo()
	{
		for (int i = 0; i < _cellLevelBallList.Count; i++)
		{
			_cellLevelBallList[i].OnActiveIdleFx(false);
		}
		_selectStage = null;
		_tsRewardBubble.gameObject.SetActive(value: false);
		_tsBlind.gameObject.SetActive(value: false);
		DOTween.Kill(this, true);
		Sequence sequence = DOTween.Sequence();
		TweenSettingsExtensions.SetId<Sequence>(sequence, this);
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goStageInfo.transform, _tsStageMoveStartPos.localPosition.y, 0.15f, false));
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goMyDeck.transform, _tsStageMoveEndPos.localPosition.y + 40f, 0.2f, false));
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goMyDeck.transform, _tsStageMoveEndPos.localPosition.y, 0.1f, false));
	}

	private void OnClickLevelBall(int idx)
	{
		// A locked ball always shows the alert; only on the Live server pick does the click stop
		// there, otherwise selection continues.
		if (_cellLevelBallList[idx]._goLockIcon.activeSelf)
		{
			_cellLevelBallList[idx]._lockClick.SetTrigger("Click");
			MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(1661), 1180f);
			if (IRVManager.instance.ServerPick.Equals(eServerPick.Live))
			{
				return;
			}
		}
		// Clicking the already selected stage does nothing, so its animations are not restarted.
		if (_selectStage != null && _selectStage == _stageDataList[idx])
		{
			return;
		}
		_cellLevelBallList[idx].OnActiveIdleFx(true);
		_selectStage = _stageDataList[idx];
		_lastSelectIdx = idx;
		MNSpecData.instance.SetStage(_selectStage);
		DOTween.Kill(this, true);
		// Must run before the slide sequence is built: SetRewardBubble may call DOTween.Kill(this,
		// true), which would otherwise complete the slide instantly.
		SetRewardBubble(idx);
		Sequence sequence = DOTween.Sequence();
		TweenSettingsExtensions.SetId<Sequence>(sequence, this);
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goMyDeck.transform, _tsStageMoveStartPos.localPosition.y, 0.15f, false));
		TweenSettingsExtensions.Join(sequence, CvsBottomChest.instance.OnCanvasMoveY(_tsStageMoveStartPos.localPosition.y, 0.15f));
		// The panel overshoots 30 units above its end position, then settles back.
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goStageInfo.transform, _tsStageMoveEndPos.localPosition.y + 30f, 0.2f, false));
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOLocalMoveY(_goStageInfo.transform, _tsStageMoveEndPos.localPosition.y, 0.15f, false));
		_tsBlind.gameObject.SetActive(value: true);
		// Ordering the blind and then the ball last keeps the selected ball drawn above the blind,
		// which covers the rest.
		_tsBlind.SetAsLastSibling();
		_cellLevelBallList[idx].transform.SetAsLastSibling();
		RefreshEnemyDeckList();
		RefreshUI();
		RefreshRewardList();
		LevelBallTutorialCheck(idx);
	}

	/// <summary>
	/// Keyed on ball index, not tutorial step: ball 1 loads tutorial 2 stage 2, ball 2 loads
	/// tutorial 4 stage 2.
	/// </summary>
	public void LevelBallTutorialCheck(int idx)
	{
		if (TutorialManager.instance != null)
		{
			if (idx == 1)
			{
				TutorialManager.instance.LoadTutorial(2, 2);
			}
			else if (idx == 2)
			{
				TutorialManager.instance.LoadTutorial(4, 2);
			}
		}
	}

	public void SetRewardBubble(int idx)
	{
		// The pop-in scale animation plays only when the bubble was hidden; moving it between
		// balls just repositions it.
		if (!_tsRewardBubble.gameObject.activeSelf)
		{
			_tsRewardBubble.localScale = new Vector3(1f, 0f, 1f);
			DOTween.Kill(this, true);
			Sequence sequence = DOTween.Sequence();
			TweenSettingsExtensions.SetId<Sequence>(sequence, this);
			TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOScaleY(_tsRewardBubble, 1.1f, 0.2f));
			TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOScaleY(_tsRewardBubble, 1f, 0.1f));
		}
		_tsRewardBubble.gameObject.SetActive(value: true);
		// Balls 0–3 get the bubble to their right with a mirrored background, later balls to their
		// left; for example idx 2 puts it 280 units right of the ball.
		if (idx < 4)
		{
			_tsRewardBubbleBg.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			_tsRewardBubbleBg.localScale = new Vector3(1f, 1f, 1f);
		}
		_tsRewardBubble.position = _cellLevelBallList[idx].transform.position;
		_tsRewardBubble.localPosition = new Vector2(_tsRewardBubble.localPosition.x + (float)((idx < 4) ? 280 : (-280)), _tsRewardBubble.localPosition.y);
	}

	private void RefreshLevelBall()
	{
		// Driven by the stage list's length, so the ball list must have at least as many entries.
		for (int i = 0; i < _stageDataList.Count; i++)
		{
			if (_cellLevelBallList[i]._sldLine != null && _stageDataList[i] != null)
			{
				_cellLevelBallList[i]._sldLine.gameObject.SetActive(_stageDataList[i].specStageData != null);
			}
			// A null stage or one without spec data hides its ball; shown balls are numbered from
			// 1.
			if (_stageDataList[i] == null || _stageDataList[i].specStageData == null)
			{
				_cellLevelBallList[i].gameObject.SetActive(value: false);
			}
			else
			{
				_cellLevelBallList[i].Init(_stageDataList[i], i + 1);
			}
		}
	}

	private void RefreshRewardList()
	{
		if (_selectStage == null)
		{
			return;
		}
		UserStage userStageInfo = MNUserData.instance.GetUserStageInfo(_selectStage.Idx);
		for (int i = 0; i < _cellRewardList.Count; i++)
		{
			int num = 0;
			// Clear count picks the reward tier: 0 gives tier 1, 1 gives tier 2, 2 or more gives
			// tier 3, and a negative count leaves every cell at 0.
			if (userStageInfo.clear.Equals(0))
			{
				// Cell 0 is experience, 1 is stones, 2 is gold; any further cells get 0.
				if (i == 0)
				{
					num = _selectStage.RwdExp1;
				}
				if (i == 1)
				{
					num = _selectStage.RwdWs1;
				}
				if (i == 2)
				{
					num = _selectStage.RwdGold1;
				}
			}
			else if (userStageInfo.clear.Equals(1))
			{
				if (i == 0)
				{
					num = _selectStage.RwdExp2;
				}
				if (i == 1)
				{
					num = _selectStage.RwdWs2;
				}
				if (i == 2)
				{
					num = _selectStage.RwdGold2;
				}
			}
			else if (userStageInfo.clear >= 2)
			{
				if (i == 0)
				{
					num = _selectStage.RwdExp3;
				}
				if (i == 1)
				{
					num = _selectStage.RwdWs3;
				}
				if (i == 2)
				{
					num = _selectStage.RwdGold3;
				}
			}
			_cellRewardList[i].Init(num);
		}
	}

	private void RefreshUI()
	{
		if (_selectStage == null)
		{
			return;
		}
		for (int i = 0; i < _goModeIconList.Length; i++)
		{
			// modeIdx is 1-based, so mode 1 lights icon 0 and uses name 0.
			_goModeIconList[i].SetActive(_selectStage.specStageData.modeIdx - 1 == i);
		}
		_txtMode.text = _modeNameList[_selectStage.specStageData.modeIdx - 1];
		// Below tutorial step 5 the button shows 0 energy instead of the stage's cost.
		if (MNUserData.instance.tutorial_step < 5)
		{
			_txtBtnEnergy.text = "0";
		}
		else
		{
			_txtBtnEnergy.text = _selectStage.UseEnergy.ToString();
		}
		// Global stage Idx is mapped to its 1-based position in the episode; if LEVELBALL_CNT were
		// 8, Idx 16 gives 0 and is shown as 8.
		int stageInEpisode = _selectStage.Idx % GameUtils.LEVELBALL_CNT;
		if (stageInEpisode == 0)
		{
			stageInEpisode = GameUtils.LEVELBALL_CNT;
		}
		_txtStageIdx.text = string.Format(MNSpecData.instance.GetText("StageInfo_4"), _episodeIdx, stageInEpisode);
		UserStage userStageInfo = MNUserData.instance.GetUserStageInfo(_selectStage.Idx);
		// Each star counts as earned only when its flag is exactly 1, and its goal text is colored
		// to match.
		_starList[0].SetActive(userStageInfo.star_1 == 1);
		_starList[1].SetActive(userStageInfo.star_2 == 1);
		_starList[2].SetActive(userStageInfo.star_3 == 1);
		_txtStarInfoList[0].color = ((userStageInfo.star_1 != 1) ? MNColor.instance.GetColor(ColorType.FailGoal) : MNColor.instance.GetColor(ColorType.ReachGoal));
		_txtStarInfoList[1].color = ((userStageInfo.star_2 != 1) ? MNColor.instance.GetColor(ColorType.FailGoal) : MNColor.instance.GetColor(ColorType.ReachGoal));
		_txtStarInfoList[2].color = ((userStageInfo.star_3 != 1) ? MNColor.instance.GetColor(ColorType.FailGoal) : MNColor.instance.GetColor(ColorType.ReachGoal));
		string[] starInfoStringList = Util.GetStarInfoStringList(_selectStage.specStageData);
		for (int j = 0; j < _txtStarInfoList.Length; j++)
		{
			_txtStarInfoList[j].text = starInfoStringList[j];
		}
	}

	public void RefreshMyDeckList()
	{
		UserDeckData userDeckData = MNUserData.instance.GetUserDeckData();
		for (int i = 0; i < _cellMyDeckList.Count; i++)
		{
			// Cell 0 shows the general and cell i shows slot i - 1, so cells past the slot count
			// are hidden; with 3 slots, cells 0–3 show and 4 onward hide.
			if (i + 1 > userDeckData.slotList.Count + 1)
			{
				_cellMyDeckList[i].gameObject.SetActive(value: false);
			}
			else if (i == 0)
			{
				if (MNUserData.instance.GetUserCardData(eInGameType.Adventure, userDeckData.general_idx) != null)
				{
					_cellMyDeckList[i].Init(userDeckData.general_idx, MNUserData.instance.GetUserCardData(eInGameType.Adventure, userDeckData.general_idx).level, null, null);
				}
				else
				{
					_cellMyDeckList[i].gameObject.SetActive(value: false);
				}
			}
			else if (MNUserData.instance.GetUserCardData(eInGameType.Adventure, userDeckData.slotList[i - 1]) != null)
			{
				_cellMyDeckList[i].Init(userDeckData.slotList[i - 1], MNUserData.instance.GetUserCardData(eInGameType.Adventure, userDeckData.slotList[i - 1]).level, null, null);
			}
			else
			{
				_cellMyDeckList[i].gameObject.SetActive(value: false);
			}
		}
	}

	private void RefreshEnemyDeckList()
	{
		if (_selectStage == null)
		{
			return;
		}
		for (int i = 0; i < _cellEnemyDeckList.Count; i++)
		{
			if (i + 1 > _selectStage.specStageData.enemyInfoList.Length)
			{
				_cellEnemyDeckList[i].gameObject.SetActive(value: false);
			}
			else if (_selectStage.specStageData.modeIdx == 4 && i == 0)
			{
				_cellEnemyDeckList[i].Init(_selectStage.specStageData.eliteData.idx, _selectStage.specStageData.eliteData.level, null, _selectStage.specStageData.eliteData);
			}
			else
			{
				MapToolCarLvCellData val = _selectStage.specStageData.enemyInfoList[i];
				_cellEnemyDeckList[i].Init((int)val.cardType, val.lv, val, null);
			}
		}
	}

	private bool LevelupCheck()
	{
		// The level-up flag is consumed here by setting it to "N", so the popup opens once per
		// level-up.
		if (!MNUserData.instance.level_up.Equals("Y", StringComparison.Ordinal))
		{
			return false;
		}
		MNUserData.instance.level_up = "N";
		PlayerPrefEx.setBool(MNUserData.instance.cauid + "_levelup", true);
		Popup popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupLevelUp, true) as Popup;
		if (null != popup)
		{
			// NextEpisodeCheck is deferred to popup close, so the clear and stone effects play
			// after the level-up popup.
			popup.CloseCallback = new Action<eCanavs>(OnClosePopupLvUp);
		}
		return true;
	}

	private void OnClosePopupLvUp(eCanavs canvas)
	{
		NextEpisodeCheck();
	}

	private void NextEpisodeCheck()
	{
		// The touch lock blocks input until the effect chain below finishes and clears it.
		_goTouchLock.SetActive(value: true);
		if (_isNewClear)
		{
			// After a new clear, the ball's clear animation runs first, then stone gains, then the
			// episode pop and unlock effect if the next episode was opened.
			_cellLevelBallList[_lastSelectIdx].RefreshClear(delegate
			{
				StoneCheck(ani: true, delegate
				{
					if (_isNextEpisode)
					{
						instance._isNextEpisode = false;
						MNUI.instance.PopFullScreen();
						if (CvsWorldMap.instance != null)
						{
							CvsWorldMap.instance.ShowUnlockFx(-1);
						}
					}
					_goTouchLock.SetActive(value: false);
					// Past tutorial step 6, the next ball is selected automatically unless the
					// last one was index 7.
					if (_lastSelectIdx != 7 && MNUserData.instance.tutorial_step > 6)
					{
						OnClickLevelBall(_lastSelectIdx + 1);
					}
					TutorialLevelBallTouchCheck();
				});
				_isNewClear = false;
			});
		}
		else
		{
			StoneCheck(ani: true, delegate
			{
				_goTouchLock.SetActive(value: false);
				TutorialLevelBallTouchCheck();
			});
		}
	}

	public void OnClickDeck()
	{
		MNUI.instance.StackFullScreen(eCanavs.CvsDeck, null);
	}

	public void OnClickBattle()
	{
		if (_selectStage == null)
		{
			return;
		}
		// Battle needs at least one deck slot and enough energy; a shortfall opens the charge
		// popup instead.
		if (MNUserData.instance.GetUserDeckData().slotList.Count == 0)
		{
			MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(393), 1180f);
			return;
		}
		if (_selectStage.UseEnergy > MNUserData.instance.energy)
		{
			(MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge, true) as PopupGoldJewelCharge).Init(10503);
			return;
		}
		MNSpecData.instance._stageData = _selectStage;
		MNUserData.instance.InGameType = eInGameType.Adventure;
		// The panel closes and the stage scene loads only when the start request completes; the
		// following call sends the queued request.
		MNNetwork.instance.Protocol_game_stage_start_Req(_selectStage.Idx, delegate
		{
			OnClickStageInfoClose();
			MNNetwork.instance.MoveToStageScene();
		});
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
		if (TutorialManager.instance != null)
		{
			TutorialManager.instance.Tuto.ArrowOverlay.SetActive(value: false);
		}
	}

	private void OnLevelFinishedLoading(Scene scene, LoadSceneMode loadMode)
	{
		// Any scene load other than the battle scene, such as returning to this menu, replays the
		// result: a pending level-up popup wins, otherwise the clear and stone effects run now.
		if (!string.Equals(scene.name, "Stage", StringComparison.Ordinal) && !LevelupCheck())
		{
			NextEpisodeCheck();
		}
	}
}
