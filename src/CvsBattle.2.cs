/*
 * Runs the battle screen's HUD: camera zoom and map scrolling, the player's card hand, the hero
 * skill and wild point gauges, emojis, and two scripted tutorial stages. StartGame either hands
 * control to a tutorial setup or calls ResetUI, which rebuilds the hand and runs MapSizeSetting
 * before InitCameraZoomSetting, because ZoomOut reads the map size that MapSizeSetting stores.
 * Touch input moves in a fixed order: OnPointerDown selects a card that is off cooldown, OnDrag
 * moves it and, for ranged-summon cards, places preview units, and OnEndDrag either summons
 * through OnUseCard, CreateChar and CreateChar2 or tries CheckMerge, then clears the selection.
 * The hand state is shared by _slotList, _cardListRT and MNBattle._myCardList, and MoveCard treats
 * _slotList and MNBattle._myCardList as having matching indices. _tutorialStep and _tutorialStep2
 * block some inputs during the tutorials and are moved forward only by the Step and Stage2Step
 * methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using TMPro;
using DG.Tweening;
using MNCommonDefine;
using SimpleFramework;
using MoreMountains.NiceVibrations;
using Photon.Pun;
using Spine.Unity;

public partial class CvsBattle : FullScreen, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerClickHandler
{
    /// <summary>
    /// Holds "Large", "Small" or "Middle" once MapSizeSetting has run. ZoomOut reads it to choose
    /// the map width to fit, and any other value leaves that width at 0.
    /// </summary>
    string mapSizeStr = string.Empty;
    /// <summary>
    /// Rect transforms of the cards drawn since the last ResetUI. OnPointerDown hit-tests them to
    /// pick a card, and ResetUI destroys all of them and empties the list.
    /// </summary>
    List<RectTransform> _cardListRT = new List<RectTransform>();
    /// <summary>
    /// Preview units spawned while a ranged-summon card is dragged over the field.
    /// ClearSelectDraging pushes them back to the pool, and CreateChar2 reads their position when
    /// the real unit is placed.
    /// </summary>
    List<CharCharacter> _dragSelectChar = new List<CharCharacter>();
    /// <summary>
    /// Hand slots in screen order. OnDrawCard fills the first slot whose _have flag is false, and
    /// RefreshSlot shifts cards left into gaps.
    /// </summary>
    public List<UICardSlot> _slotList = new List<UICardSlot>();
    /// <summary>
    /// -1 means tutorial 1 is not running. OnTutorialStage1 sets it to 0, and Step1 to Step3 raise
    /// it one at a time. At 1 only a merge is allowed; at 0 and 2 only a summon is allowed.
    /// </summary>
    public int _tutorialStep = -1;
    /// <summary>
    /// Step counter for tutorial 2, where -1 means it is not running. OnTutorialStage2 sets it to
    /// 0, and the Stage2Step methods raise it up to 5. At 4 only a merge is allowed; at 3 merging
    /// is refused.
    /// </summary>
    public int _tutorialStep2 = -1;

    /// <summary>
    /// Toggles the zoom. A stored value of 1 (zoomed out) zooms in, and any other value zooms out.
    /// </summary>
    public void OnClickZoom()
    {
        if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString(), 0) == 1)
        {
            ZoomIn();
        }
        else
        {
            ZoomOut();
        }

        // The preference still holds the old value here, because ZoomIn and ZoomOut write it only
        // when their 0.4 s tween completes. For example, an old value of 0 runs ZoomOut and then
        // shows _zoomIn.
        if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString(), 0) == 0)
        {
            _zoomOut.SetActive(false);
            _zoomIn.SetActive(true);
        }
        else
        {
            _zoomOut.SetActive(true);
            _zoomIn.SetActive(false);
        }
    }

    /// <summary>
    /// Fits the camera to the small-map width, keeps the new state as 0 once the tween ends, snaps
    /// the camera to x 0 and re-enables the scroll rect so the player can pan again.
    /// </summary>
    void ZoomIn()
    {
        // SetUpdate(true) runs the tween on unscaled time, so the zoom keeps its 0.4 s length when
        // Time.timeScale is 0 or 1.5.
        DOTween.To(() => _camInGame.orthographicSize, x => _camInGame.orthographicSize = x, Util.GetCameraSize(GlobalNew.SMALL_MAP_SIZE + GlobalNew.BASE_BACK_AREA), 0.4f).SetUpdate(true).OnComplete(() =>
            {
                PlayerPrefEx.setInt(eLocalData.InGameZoom.ToString(), 0);
            });
        _camInGame.transform.localPosition = new Vector2(0f, _camInGame.transform.localPosition.y);
        _mapScrollRect.enabled = true;
    }

    /// <summary>
    /// Fits the whole map in view. It slides every scroll content back to x 0, tweens the camera
    /// size to the width of the current map plus the back area, and disables the scroll rect so the
    /// zoomed-out view cannot be panned.
    /// </summary>
    void ZoomOut()
    {
        float mapSize = 0f;
        // If mapSizeStr matches none of the three names, mapSize stays 0 and the camera is sized
        // from BASE_BACK_AREA alone.
        if (mapSizeStr == "Large")
        {
            mapSize = GlobalNew.LARGE_MAP_SIZE;
        }
        else if (mapSizeStr == "Small")
        {
            mapSize = GlobalNew.SMALL_MAP_SIZE;
        }
        else if (mapSizeStr == "Middle")
        {
            mapSize = GlobalNew.MIDDLE_MAP_SIZE;
        }

        for (int i = 0; i < _rtScrollContent.Length; i++)
        {
            _rtScrollContent[i].DOLocalMoveX(0f, 0.3f).SetUpdate(true);
        }

        DOTween.To(() => _camInGame.orthographicSize, x => _camInGame.orthographicSize = x, Util.GetCameraSize(mapSize + GlobalNew.BASE_BACK_AREA), 0.4f).SetUpdate(true).OnComplete(() =>
            {
                PlayerPrefEx.setInt(eLocalData.InGameZoom.ToString(), 1);
            });
        // The camera moves over 0.3 s on unscaled time, and each tween step refreshes the parallax
        // layers so they follow the camera.
        _camInGame.transform.DOMoveX(0f, 0.3f).SetUpdate(true).OnUpdate(() =>
            {
                OrthoParallax.instance.MapUpdate();
            });
        _mapScrollRect.enabled = false;
    }

	/// <summary>
	/// Runs every time the canvas is enabled. It empties the cost slider, shows the emoji group
	/// only in PvP and clears the timeout countdown text.
	/// </summary>
	public void OnEnable()
	{
		_costSldier.value = 0;
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            _goEmojiGroup.SetActive(true);
        }
        else
        {
            _goEmojiGroup.SetActive(false);
        }

        _txtTimeOutCount.text = string.Empty;
    }

    /// <summary>
    /// Registers the static instance before base.Awake runs. It clears both AI card panels and
    /// wires the buttons once, so enabling the canvas again does not add duplicate listeners.
    /// </summary>
    public override void Awake()
    {
        instance = this;
        base.Awake();

        ResetCardUiAI();

        _costSldier.value = 0;
        _btnClose.onClick.AddListener(this.OnClickBackKey);
        _btnZoom.onClick.AddListener(this.OnClickZoom);
        _btnGameSpeed.onClick.AddListener(this.OnClickGameSpeed);
        _btnHeroSkill.onClick.AddListener(this.OnClickHeroSkill);
        _btnEmoji.onClick.AddListener(this.OnClickEmoji);
        // The threshold used by WildPointUp and the divisor used by RefreshWildPoint. int.Parse
        // throws FormatException if the option value is not an integer.
        WILD_MAX_POINT = int.Parse(MNSpecData.instance.GetOption(eOptionType.WCard).option_value);

        float size = Util.GetCameraSize(GlobalNew.SMALL_MAP_SIZE + GlobalNew.BASE_BACK_AREA);
        // The finish-effect camera always uses the small-map size, whatever the stage's map size
        // is.
        _goFinishCam.GetComponent<Camera>().orthographicSize = size;
    }

    /// <summary>
    /// Finds the sprite named "Skill_" plus the card enum of the deck's general and puts it on both
    /// hero skill images. It stops at the first match; if no name matches, the images keep their
    /// previous sprite. The general index is read and logged on every pass of the loop.
    /// </summary>
    public void SetHeroSkillImage()
    {
        for (int i = 0; i < _sprHeroSkill.Length; i++)
        {
            int generalIdx = MNUserData.instance.GetUserDeckData().general_idx;
            print(generalIdx);
            if (_sprHeroSkill[i].name == "Skill_" + MNSpecData.instance.GetCardData(generalIdx).eCard.ToString())
            {
                _imgHeroSkillGauge.sprite = _sprHeroSkill[i];
                _imgHeroSkillWhite.sprite = _sprHeroSkill[i];
                break;
            }
        }
    }

    /// <summary>
    /// Returns false when a tutorial stage takes over: stage 1 while tutorial_step is 0, or stage 2
    /// while it is 1 or 2. Otherwise it sets up normal play and returns true. With gameContinue the
    /// current hand is kept instead of rebuilt.
    /// </summary>
    public bool StartGame(bool gameContinue = false)
    {
        ResetEmoji();
        // The AI debug panels are shown only in AITest arena mode.
        _goAIUI.SetActive(MNUserData.instance._eArenaMode == eArenaMode.AITest);
        _myAIRoot.SetActive(MNUserData.instance._eArenaMode == eArenaMode.AITest);

        SettingCostBar();
        // The tutorial checks run only outside PvP, so a PvP match never enters a tutorial.
        if (MNUserData.instance.InGameType != eInGameType.PvP)
        {
            int stageIdx = MNUserData.instance.GetStageData().index;
            if (stageIdx == GlobalNew.TUTORIAL_STAGE_1_IDX)
            {
                if (MNUserData.instance.tutorial_step == 0)
                {
                    // Tutorials show a timer of 0 and skip the rest of the normal setup, including
                    // the close and speed buttons.
                    _txtTime.text = Util.GetReplaceTime3(0);
                    ResetUI();
                    OnTutorialStage1();
                    return false;
                }
            }

            if (stageIdx == GlobalNew.TUTORIAL_STAGE_2_IDX)
            {
                if (MNUserData.instance.tutorial_step == 1 || MNUserData.instance.tutorial_step == 2)
                {
                    _txtTime.text = Util.GetReplaceTime3(0);
                    ResetUI();
                    OnTutorialStage2();
                    return false;
                }
            }
        }
        else
        {
            _goPvpInfo.SetActive(false);
        }
        _goTextTutorial.SetActive(false);


        _btnHeroSkill.gameObject.SetActive(true);
        _goWonderSlot.SetActive(true);
        // The close button is hidden in PvP, and OnClickBackKey also refuses to open the exit
        // popup there.
        _btnClose.gameObject.SetActive(!(MNUserData.instance.InGameType == eInGameType.PvP));
        // The speed button is hidden on the Live server and shown on Dev outside PvP. In every
        // other case its active state is left as it was.
        if (IRVManager.instance.ServerPick.Equals(eServerPick.Live))
        {
            _btnGameSpeed.gameObject.SetActive(false);
        }
        else if (IRVManager.instance.ServerPick.Equals(eServerPick.Dev))
        {
            if (MNUserData.instance.InGameType != eInGameType.PvP)
            {
                _btnGameSpeed.gameObject.SetActive(true);
            }
        }
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            _txtTime.text = Util.GetReplaceTime3(MNBattle.instance._pvpTime);
        }
        else
        {
            _txtTime.text = Util.GetReplaceTime3(MNUserData.instance.GetStageData().starGetTime);
        }

        // A fresh start rebuilds the hand through ResetUI, and ShowSkillFinish(eCard.None) hides
        // every finish effect without starting one.
        if (!gameContinue)
        {
            ResetUI();
            ShowSkillFinish(eCard.None);
        }
        else
        {
            // A continued game keeps the cards, unlocks touch and clears every card's cooldown
            // fill, so the whole hand can be used at once.
            _goTouchLock.SetActive(false);
            for (int i = 0; i < _cardListRT.Count; i++)
            {
                _cardListRT[i].GetComponent<UICard>()._imgCoolTime.fillAmount = 0f;
            }
        }

        _goWarning.SetActive(false);
        // This must come after ResetUI, because ResetUI sets Time.timeScale to 1 through
        // RefreshGameSpeedUI.
        if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
        {
            Time.timeScale = MNUserData.instance._aiTimeScale;
        }

        return true;
    }
    /// <summary>
    /// The float time is truncated to whole seconds, so 59.9 is shown as 59.
    /// </summary>
    public void OnTimeUiUpdate(float time)
    {
        _txtTime.text = Util.GetReplaceTime3((int)time);
    }

    /// <summary>
    /// Reads SkPer3 of the race's hero card as the number of points needed for the hero skill,
    /// truncated to int. Any race other than Human, Undead or Orc gives 0, which makes any point
    /// total count as ready.
    /// </summary>
    int GetHeroSkillCool(eRace race)
    {
        if (race == eRace.Human)
        {
            return (int)MNSpecData.instance.GetCardData(eCard.Randolf).SkPer3;
        }
        else if (race == eRace.Undead)
        {
            return (int)MNSpecData.instance.GetCardData(eCard.Vayne).SkPer3;
        }
        else if (race == eRace.Orc)
        {
            return (int)MNSpecData.instance.GetCardData(eCard.Garon).SkPer3;
        }

        return 0;
    }

    /// <summary>
    /// Returns the screen to its start-of-battle state: no tutorial step, speed x1, an empty hand,
    /// zero hero and wild points, then the map, camera size and saved zoom are applied in that
    /// order.
    /// </summary>
    public void ResetUI()
    {
        _tutorialStep = -1;
        _tutorialStep2 = -1;
        _goHeroEffect.SetActive(false);
        _mapScrollRect.enabled = true;
        // Both cooldowns must be set before RefreshHeroSkillPoint below, which divides by
        // _heroSkillCool.
        MNSpecData.instance._heroSkillCool = GetHeroSkillCool(MNBattle.instance._myBaseChar._myStats.race);
        MNSpecData.instance._aiHeroSkillCool = GetHeroSkillCool(MNBattle.instance._enemyBaseChar._myStats.race);
        _gameSpeed = 0;
        RefreshGameSpeedUI();

        _imgCoolTime = null;

        _drawCard = null;
        // Every drawn card object is destroyed rather than pooled, so OnDrawCard creates the hand
        // again from scratch.
        for (int i = 0; i < _cardListRT.Count; i++)
        {
            Destroy(_cardListRT[i].gameObject);
        }
        _cardListRT.Clear();

        // Emptying every slot makes OnDrawCard's scan for the first free slot start again at index
        // 0.
        for (int i = 0; i < _slotList.Count; i++)
        {
            _slotList[i]._have = false;
            _slotList[i]._uiCard = null;
        }

        _heroSkillPoint = 0;
        RefreshHeroSkillPoint();

        _rtSelectCard = null;

        _goHeroEffect.SetActive(false);
        _goPlayHeroSkill.SetActive(false);

        _wildPoint = 0;

        SetHeroSkillImage();
        // MapSizeSetting has to run before InitCameraZoomSetting, because ZoomOut reads the
        // mapSizeStr it stores. CameraSizeUpdate snaps the camera to the small size, and the zoom
        // tween starts from that size.
        MapSizeSetting();
        CameraSizeUpdate();
        InitCameraZoomSetting();
        RefreshWildPoint(false);

        // On a small stage map, the camera size is set straight to the small-map value after the
        // zoom setup.
        if (MNUserData.instance.InGameType != eInGameType.PvP)
        {
            if (MNUserData.instance.GetStageData().mapSize == "Small")
            {
                _camInGame.orthographicSize = Util.GetCameraSize(GlobalNew.SMALL_MAP_SIZE + GlobalNew.BASE_BACK_AREA);
            }
        }

        _goTextBurningTime.SetActive(false);
        // The slot row's x scale is set to MNSpecData._uiDirection. OnDrawCard and OnPointerDown
        // apply the same factor to each card's x scale.
        _tsUiSlot.localScale = new Vector2(MNSpecData.instance._uiDirection, _tsUiSlot.localScale.y);
    }

    /// <summary>
    /// Applies the saved zoom without toggling it: stored 0 zooms in and any other value zooms out.
    /// It shows one zoom icon and hides the other.
    /// </summary>
    void InitCameraZoomSetting()
    {
        if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString(), 0) == 0)
        {
            _zoomOut.SetActive(false);
            _zoomIn.SetActive(true);
            ZoomIn();
        }
        else
        {
            _zoomOut.SetActive(true);
            _zoomIn.SetActive(false);
            ZoomOut();
        }
    }
    /// <summary>
    /// Sets the camera straight to the small-map size, with no tween and no change to the saved
    /// zoom.
    /// </summary>
    public void CameraSizeUpdate()
    {
        float size = 0f;
        size = Util.GetCameraSize(GlobalNew.SMALL_MAP_SIZE + GlobalNew.BASE_BACK_AREA);
        _camInGame.orthographicSize = size;
    }

    /// <summary>
    /// Plays the wave banner: it slides to minus half its own width over 0.4 s, shows alert text
    /// 132 with its sound, shakes for 1.5 s and then hides. The colour is reset to white on each
    /// call.
    /// </summary>
    public void OnWaveAleart()
    {
        Image imgWaveAleart = _rtWaveAleart.GetComponent<Image>();
        imgWaveAleart.gameObject.SetActive(true);
        imgWaveAleart.color = Color.white;

        Sequence seq = DOTween.Sequence();
        seq.Append(_rtWaveAleart.DOLocalMoveX(-(_rtWaveAleart.sizeDelta.x * 0.5f), 0.4f).SetEase(Ease.Linear));
        seq.AppendCallback(() =>
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(132));
            MGSound.instance.PlaySingleEff("tws_sfx_ingame_wave_notice");
        });
        seq.Append(_rtWaveAleart.DOShakeRotation(1.5f, 40f, 5, 90f, true));
        seq.AppendCallback(() =>
        {
            imgWaveAleart.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Sizes the scrolling map for the stage. PvP always uses "Middle". It sizes each scroll
    /// content, places both bases symmetrically about x 0 and, on Large and Middle maps, pans
    /// content 1 across the battlefield at the start while touch is locked.
    /// </summary>
    public void MapSizeSetting()
    {
        // Both base HP displays are refreshed before the bases are moved.
        MNBattle.instance._myBaseChar.UpdateHp();
        MNBattle.instance._enemyBaseChar.UpdateHp();
        float mapoffset = 0f;
        if (MNUserData.instance.InGameType != eInGameType.PvP)
        {
            mapSizeStr = MNUserData.instance.GetStageData().mapSize;
        }
        else
        {
            mapSizeStr = "Middle";
        }


        if (mapSizeStr == "Large")
        {
            float baseOffset = 510f;
            mapoffset = Util.GetScrollMapSize(GlobalNew.LARGE_MAP_SIZE);
            for (int i = 0; i < _rtScrollContent.Length; i++)
            {
                // The width adds whatever the canvas has beyond 1280. For example, a canvas 1480
                // wide makes each content LARGE_MAP_SIZE + 200 wide.
                _rtScrollContent[i].sizeDelta = new Vector2(GlobalNew.LARGE_MAP_SIZE + (base.GetComponent<RectTransform>().sizeDelta.x - 1280f), _rtScrollContent[i].sizeDelta.y);
            }

            MNBattle.instance._myBaseChar.transform.position = new Vector2(-GlobalNew.LARGE_BASE_POSITION, MNBattle.instance._myBaseChar.transform.position.y);
            MNBattle.instance._enemyBaseChar.transform.position = new Vector2(GlobalNew.LARGE_BASE_POSITION, MNBattle.instance._enemyBaseChar.transform.position.y);

            // posX is 510 plus half of the extra width that GetScrollMapSize reports over the raw
            // map size. If GetScrollMapSize returned LARGE_MAP_SIZE + 100, posX would be 560, the
            // content would start at -560 and it would pan to +560.
            float posX = (baseOffset + (mapoffset - GlobalNew.LARGE_MAP_SIZE) / 2f);
            // Only element 1 of _rtScrollContent is offset, so the array must hold at least two
            // entries.
            _rtScrollContent[1].localPosition = new Vector2(-posX, _rtScrollContent[1].localPosition.y);
            _goTouchLock.SetActive(true);

            // When the saved zoom is 0, the pan starts after 0.85 s, lasts 1.5 s and unlocks touch
            // only when it completes (about 2.35 s). When zoomed out there is no pan, and touch
            // unlocks at once.
            if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString(), 0) == 0)
            {
                _rtScrollContent[1].DOLocalMoveX(posX, 1.5f).SetDelay(0.85f).OnComplete(() =>
                {
                    _goTouchLock.SetActive(false);
                });
            }
            else
            {
                _goTouchLock.SetActive(false);
            }
        }
        else if (mapSizeStr == "Small")
        {
            // A small map uses the raw SMALL_MAP_SIZE width with no extra canvas width added.
            // Content 1 goes back to the origin and there is no opening pan.
            mapoffset = Util.GetScrollMapSize(GlobalNew.SMALL_MAP_SIZE);
            for (int i = 0; i < _rtScrollContent.Length; i++)
            {
                _rtScrollContent[i].sizeDelta = new Vector2(GlobalNew.SMALL_MAP_SIZE, _rtScrollContent[i].sizeDelta.y);
            }

            MNBattle.instance._myBaseChar.transform.position = new Vector2(-GlobalNew.SMALL_BASE_POSITION, MNBattle.instance._myBaseChar.transform.position.y);
            MNBattle.instance._enemyBaseChar.transform.position = new Vector2(GlobalNew.SMALL_BASE_POSITION, MNBattle.instance._enemyBaseChar.transform.position.y);

            _rtScrollContent[1].localPosition = new Vector2(0, 0);
            _goTouchLock.SetActive(false);
        }
        else if (mapSizeStr == "Middle")
        {
            mapoffset = Util.GetScrollMapSize(GlobalNew.MIDDLE_MAP_SIZE);
            // Works like the Large case with a base offset of 360 and a 1 s linear pan. Here touch
            // is locked only when the pan actually runs.
            float baseOffset = 360;
            for (int i = 0; i < _rtScrollContent.Length; i++)
            {
                _rtScrollContent[i].sizeDelta = new Vector2(GlobalNew.MIDDLE_MAP_SIZE + (base.GetComponent<RectTransform>().sizeDelta.x - 1280f), _rtScrollContent[i].sizeDelta.y);
            }

            MNBattle.instance._myBaseChar.transform.position = new Vector2(-GlobalNew.MIDDLE_BASE_POSITION, MNBattle.instance._myBaseChar.transform.position.y);
            MNBattle.instance._enemyBaseChar.transform.position = new Vector2(GlobalNew.MIDDLE_BASE_POSITION, MNBattle.instance._enemyBaseChar.transform.position.y);

            float posX = (baseOffset + (mapoffset - GlobalNew.MIDDLE_MAP_SIZE) / 2f);
            _rtScrollContent[1].localPosition = new Vector2(-posX, _rtScrollContent[1].localPosition.y);

            if (PlayerPrefEx.getInt(eLocalData.InGameZoom.ToString(), 0) == 0)
            {
                _goTouchLock.SetActive(true);
                _rtScrollContent[1].DOLocalMoveX(posX, 1f).SetDelay(0.85f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    _goTouchLock.SetActive(false);
                });
            }
            else
            {
                _goTouchLock.SetActive(false);
            }
        }

        // Only small maps hide the zoom button, because they already fit the view.
        _btnZoom.gameObject.SetActive(mapSizeStr != "Small");
        _camInGame.transform.localPosition = new Vector2(0f, _camInGame.transform.localPosition.y);
        OrthoParallax.instance.Init();
        // The summon-range area starts at the player's base x, and OnPointerDown stretches it from
        // there by the card's summon range.
        MNBattle.instance._myArea.position = new Vector2(MNBattle.instance._myBaseChar._transform.position.x, MNBattle.instance._myArea.position.y);
    }

    /// <summary>
    /// Hides the warning every frame once scroll content 1 has moved right of x -70. Nothing here
    /// turns the warning back on.
    /// </summary>
    void Update()
    {
        if (instance._rtScrollContent[1].localPosition.x > -70)
        {
            _goWarning.SetActive(false);
        }
    }

    /// <summary>
    /// aniIdx 0 to 3 selects Happy, Angry, Derision or Sad; any other index throws
    /// IndexOutOfRangeException. Initialize(true) rebuilds the skeleton so the new skin and
    /// starting animation take effect.
    /// </summary>
    void ShowEmoji(SkeletonGraphic sg, int aniIdx)
    {
        string[] anis = new string[] { "Happy", "Angry", "Derision", "Sad" };
        sg.initialSkinName = "Emoji";
        sg.enabled = true;
        sg.startingAnimation = anis[aniIdx];
        sg.startingLoop = true;
        sg.Initialize(true);
        sg.timeScale = 1f;
    }

    /// <summary>
    /// Collapses the emoji panel, hides both emoji bubbles (a scale of 0 marks a bubble as free in
    /// ShowEnemyEmojiIcon and OnClickEmojiIcon) and picks the Spine assets and icon sprites by
    /// race.
    /// </summary>
    void ResetEmoji()
    {
        // The panel's open height is cached only while the cached value is still 0. The collapse
        // below therefore cannot overwrite it, and OnClickEmoji reopens the panel to this height.
        if (_emojiRootSizeY == 0f)
        {
            _emojiRootSizeY = _emojiRoot.sizeDelta.y;
        }
        _goEmoji.transform.localScale = new Vector3(0f, 0f, 0f);
        _goEnemyEmoji.transform.localScale = new Vector3(0f, 0f, 0f);
        _isEmojiActive = false;
        _emojiRoot.sizeDelta = new Vector2(_emojiRoot.sizeDelta.x, 0f);
        _goEmojiClosePanel.SetActive(false);
        // The player's race sets both the Spine asset (Orc 1, Undead 2, any other race 0) and the
        // icon sprite offset (Orc 4, Undead 8, otherwise 0). With four icons, an Undead player
        // gets sprites 8 to 11.
        int emojiOffset = 0;
        if (MNBattle.instance._myBaseChar._myStats.race == eRace.Orc)
        {
            emojiOffset = 4;
            _sgEmoji.skeletonDataAsset = _spineEmojiList[1];
        }
        else if (MNBattle.instance._myBaseChar._myStats.race == eRace.Undead)
        {
            emojiOffset = 8;
            _sgEmoji.skeletonDataAsset = _spineEmojiList[2];
        }
        else
        {
            _sgEmoji.skeletonDataAsset = _spineEmojiList[0];
        }

        if (MNBattle.instance._enemyBaseChar._myStats.race == eRace.Orc)
        {
            _sgEnemyEmoji.skeletonDataAsset = _spineEmojiList[1];
        }
        else if (MNBattle.instance._enemyBaseChar._myStats.race == eRace.Undead)
        {
            _sgEnemyEmoji.skeletonDataAsset = _spineEmojiList[2];
        }
        else
        {
            _sgEnemyEmoji.skeletonDataAsset = _spineEmojiList[0];
        }

        for (int i = 0; i < _imgEmjiIconList.Length; i++)
        {
            _imgEmjiIconList[i].sprite = _emojiSprList[emojiOffset + i];
        }
    }

    /// <summary>
    /// Ignored after the battle ends, and ignored unless the enemy bubble is fully hidden. It pops
    /// up over 0.2 s and shrinks after 2.5 s over 0.3 s, so another call is ignored for about 2.8
    /// s.
    /// </summary>
    public void ShowEnemyEmojiIcon(int idx)
    {
        if (MNUserData.instance._battleEnd)
        {
            return;
        }
        if (_goEnemyEmoji.transform.localScale == new Vector3(0f, 0f, 0f))
        {
            _goEnemyEmoji.transform.DOScale(1.0f, 0.2f);
            ShowEmoji(_sgEnemyEmoji, idx);
            DOTween.Sequence().InsertCallback(2.5f, () =>
            {
                _goEnemyEmoji.transform.DOScale(0f, 0.3f);
            });
        }
    }

    /// <summary>
    /// Ignored while the panel height is 0. It closes the panel through OnClickEmoji and shows the
    /// chosen emoji only if the player's bubble is fully hidden.
    /// </summary>
    public void OnClickEmojiIcon(int idx)
    {
        if (_emojiRoot.sizeDelta.y == 0f)
        {
            return;
        }
        if (_goEmoji.transform.localScale == new Vector3(0f, 0f, 0f))
        {
            OnClickEmoji();
            _goEmoji.transform.DOScale(1.0f, 0.2f);
            ShowEmoji(_sgEmoji, idx);
            DOTween.Sequence().InsertCallback(2.5f, () =>
            {
                _goEmoji.transform.DOScale(0f, 0.3f);
            });
            // In AI mode, Random.Range(1, 4) returns 1, 2 or 3, so the fake enemy replies one time
            // in three, with a random emoji 0 to 3. For int arguments Random.Range(2, 3) always
            // returns 2, so the reply comes after 2 s. In every other case the emoji is sent
            // through Photon.
            if (MNUserData.instance._eArenaMode == eArenaMode.AI && UnityEngine.Random.Range(1, 4) == 1)
            {
                DOTween.Sequence().InsertCallback(UnityEngine.Random.Range(2, 3), () =>
                {
                    ShowEnemyEmojiIcon(UnityEngine.Random.Range(0, 4));
                });
            }
            else
            {
                MNPhoton.instance.Send_Emoji(idx);
            }
        }
    }

    /// <summary>
    /// Flips the panel state. The close panel follows the new state, and the panel height tweens
    /// over 0.3 s to 0 or to the cached open height.
    /// </summary>
    public void OnClickEmoji()
    {
        _isEmojiActive = !_isEmojiActive;
        _goEmojiClosePanel.SetActive(_isEmojiActive);
        if (!_isEmojiActive)
        {
            _emojiRoot.DOSizeDelta(new Vector2(_emojiRoot.sizeDelta.x, 0f), 0.3f);
        }
        else
        {
            _emojiRoot.DOSizeDelta(new Vector2(_emojiRoot.sizeDelta.x, _emojiRootSizeY), 0.3f);
        }
    }

    /// <summary>
    /// Empties both AI card panels. The loop is bounded by _txtAiCardName.Length, so the other
    /// seven arrays must be at least that long.
    /// </summary>
    public void ResetCardUiAI()
    {
        for (int i = 0; i < _txtAiCardName.Length; i++)
        {
            _imgCoolAI[i].fillAmount = 0f;
            _txtAiCardName[i].text = string.Empty;
            _txtAiStar[i].text = string.Empty;
            _txtAiCardLv[i].text = string.Empty;

            _imgCoolAI2[i].fillAmount = 0f;
            _txtAiCardName2[i].text = string.Empty;
            _txtAiStar2[i].text = string.Empty;
            _txtAiCardLv2[i].text = string.Empty;
        }
    }

    /// <summary>
    /// aiIdx 0 fills the first AI panel and any other value fills the second. Each of
    /// MAX_CARD_COUNT rows shows that AI's deck card at that index, or is cleared when the deck is
    /// shorter.
    /// </summary>
    public void RefreshCardUiAI(int aiIdx)
    {
        for (int i = 0; i < MNBattle.instance.MAX_CARD_COUNT; i++)
        {
            if (i <= MNBattle.instance._aiDeckList[aiIdx].Count - 1)
            {
                CardData cardData = MNBattle.instance._aiDeckList[aiIdx][i];
                // The thumbnail name is the card name plus "_0" plus star minus one, so a 2-star
                // Guard looks up "Guard_01". A missing sprite falls back to the "_00" variant.
                Sprite spr = MNRes.instance.GetThumSprite(cardData._eCard.ToString() + "_0" + (cardData._star - 1));
                if (spr == null)
                {
                    spr = MNRes.instance.GetThumSprite(cardData._eCard.ToString() + "_00");
                }
                if (aiIdx == 0)
                {
                    _imgCoolAI[i].sprite = spr;
                    _imgCoolAI[i].fillAmount = 1f;
                    _txtAiCardName[i].text = cardData._eCard.ToString();
                    _txtAiStar[i].text = "등급 : " + cardData._star;
                    _txtAiCardLv[i].text = "레벨 : " + cardData._lv;
                }
                else
                {
                    _imgCoolAI2[i].sprite = spr;
                    _imgCoolAI2[i].fillAmount = 1f;
                    _txtAiCardName2[i].text = cardData._eCard.ToString();
                    _txtAiStar2[i].text = "등급 : " + cardData._star;
                    _txtAiCardLv2[i].text = "레벨 : " + cardData._lv;
                }

            }
            else
            {
                if (aiIdx == 0)
                {
                    _imgCoolAI[i].fillAmount = 0f;
                    _txtAiCardName[i].text = string.Empty;
                    _txtAiStar[i].text = string.Empty;
                    _txtAiCardLv[i].text = string.Empty;
                }
                else
                {
                    _imgCoolAI2[i].fillAmount = 0f;
                    _txtAiCardName2[i].text = string.Empty;
                    _txtAiStar2[i].text = string.Empty;
                    _txtAiCardLv2[i].text = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Extra width added to the needed-cost highlight so it reaches slightly past the exact cost
    /// mark.
    /// </summary>
    float NEED_COST_PADDING = 10f;
    /// <summary>
    /// PvP only. The highlight width is cost times bar width divided by _maxCost, plus the padding.
    /// For example, a 400 bar with _maxCost 10 and cost 3 gives 120 + 10 = 130. Outside PvP the
    /// highlight is never shown.
    /// </summary>
    public void UpdateNeedCost(int cost)
    {
        if (MNUserData.instance != null)
        {
            if (MNUserData.instance.InGameType == eInGameType.PvP)
            {
                _rtNeedCost.gameObject.SetActive(true);
                float baseValue = _rtBar.sizeDelta.x;
                float costValue = baseValue / MNBattle.instance._maxCost;
                float resultCost = (float)cost * costValue;
                _rtNeedCost.sizeDelta = new Vector2(resultCost + NEED_COST_PADDING, _rtNeedCost.sizeDelta.y);
            }
        }
    }

    /// <summary>
    /// Places _maxCost - 1 copies of the divider template along the bar at i times the bar width
    /// divided by _maxCost. A 400 bar with _maxCost 10 gets dividers at 40, 80 and so on up to 360.
    /// The template itself is left as it is.
    /// </summary>
    public void SettingCostBar()
    {
        for (int i = 1; i < MNBattle.instance._maxCost; i++)
        {
            float baseValue = _rtBar.sizeDelta.x;
            float costValue = baseValue / MNBattle.instance._maxCost;
            float xValue = (float)i * costValue;
            GameObject copyObj = Instantiate(_goCostBar);
            copyObj.transform.SetParent(_goCostBar.transform.parent);
            copyObj.transform.localScale = new Vector3(1f, 1f, 1f);
            copyObj.transform.localPosition = new Vector3(xValue, _goCostBar.transform.localPosition.y, 0f);
            copyObj.SetActive(true);
        }
    }

    /// <summary>
    /// PvP only. It shows both nicknames and comma-grouped scores. AITest replaces both names with
    /// arena AI 1 (the player) and AI 0 (the enemy). AI mode replaces only the enemy name, which is
    /// also written back to MNUserData.
    /// </summary>
    public void SetNickName()
    {
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            _goPvpInfo.SetActive(true);
            _enemyUserNick.text = MNUserData.instance._enemyUserNick;
            _myUserNick.text = MNUserData.instance.nickname;

            _txtMyScore.text = Util.GetThousandCommaText(MNUserData.instance.pvpScore);
            _txtEnemyScore.text = Util.GetThousandCommaText(MNUserData.instance._enemyScore);

            if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
            {
                _myUserNick.text = MNUserData.instance.GetArenaAI(1).AIName;
                MNUserData.instance._enemyUserNick = MNUserData.instance.GetArenaAI(0).AIName;
                _enemyUserNick.text = MNUserData.instance._enemyUserNick;
            }
            else if (MNUserData.instance._eArenaMode == eArenaMode.AI)
            {
                MNUserData.instance._enemyUserNick = MNUserData.instance.GetArenaAI(0).AIName;
                _enemyUserNick.text = MNUserData.instance._enemyUserNick;
            }
        }
    }

    /// <summary>
    /// Hides every finish effect, then shows one for 1.6 s with the finish camera: effect 0 for
    /// Garon or OrcWatchtower, 1 for Randolf or CannonTower, 2 for Vayne or DarkPortal. Any other
    /// card, such as eCard.None, only hides them.
    /// </summary>
    public void ShowSkillFinish(eCard card)
    {
        for (int i = 0; i < _goFinishList.Length; i++)
        {
            _goFinishList[i].SetActive(false);
        }
        _goFinishCam.SetActive(false);
        if (card == eCard.Garon || card == eCard.OrcWatchtower)
        {
            _goFinishCam.SetActive(true);
            _goFinishList[0].SetActive(true);
            DOTween.Sequence().InsertCallback(1.6f, () =>
            {
                _goFinishList[0].SetActive(false);
                _goFinishCam.SetActive(false);
            });
        }
        if (card == eCard.Randolf || card == eCard.CannonTower)
        {
            _goFinishList[1].SetActive(true);
            _goFinishCam.SetActive(true);
            DOTween.Sequence().InsertCallback(1.6f, () =>
            {
                _goFinishList[1].SetActive(false);
                _goFinishCam.SetActive(false);
            });
        }
        if (card == eCard.Vayne || card == eCard.DarkPortal)
        {
            _goFinishList[2].SetActive(true);
            _goFinishCam.SetActive(true);
            DOTween.Sequence().InsertCallback(1.6f, () =>
            {
                _goFinishList[2].SetActive(false);
                _goFinishCam.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Turns off every finish effect and the finish camera.
    /// </summary>
    public void OffFinishSkill()
    {
        for (int i = 0; i < _goFinishList.Length; i++)
        {
            _goFinishList[i].SetActive(false);
            _goFinishCam.SetActive(false);
        }
    }

    /// <summary>
    /// Adds points and, once the total reaches WILD_MAX_POINT, resets it to 0 and draws a wild
    /// card. With a maximum of 30, 28 + 2 triggers a draw and any excess is dropped. The reset
    /// happens even when no slot is free and OnDrawCard adds no card.
    /// </summary>
    public void WildPointUp(int point)
    {
        _wildPoint += point;
        if (WILD_MAX_POINT <= _wildPoint)
        {
            _wildPoint = 0;
            OnDrawCard(false, false, true);
        }
        RefreshWildPoint();
    }

    /// <summary>
    /// The fill is _wildPoint / WILD_MAX_POINT, and the line effect rises 70 units per full gauge.
    /// For example, 15 of 30 gives 0.5 and y 35. With ani false both are set at once instead of
    /// tweened over 0.15 s.
    /// </summary>
    public void RefreshWildPoint(bool ani = true)
    {
        float value = (float)_wildPoint / WILD_MAX_POINT;
        if (ani)
        {
            DOTween.To(() => _imgWonderStone.fillAmount, x => _imgWonderStone.fillAmount = x, value, 0.15f);
            _tsWonderStonLineEffect.DOLocalMoveY(70f * value, 0.15f);
        }
        else
        {
            _imgWonderStone.fillAmount = value;
            _tsWonderStonLineEffect.localPosition = new Vector2(0f, 70f * value);
        }
    }

    /// <summary>
    /// Adds hero points with no upper cap, refreshes the gauge and pops an FX_SoulBoom effect from
    /// the pool, centred on the hero skill button.
    /// </summary>
    public void HeroSkillPointUp(int point)
    {
        _heroSkillPoint += point;
        RefreshHeroSkillPoint();
        GameObject go = MNObjectPool.Instance.PopFromPool("FX_SoulBoom", null);
        Transform fxTs = go.transform;
        fxTs.SetParent(_btnHeroSkill.transform);
        fxTs.localPosition = new Vector3(0f, 0f, 0f);
        fxTs.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Summons a card from the hand. It returns early while a tutorial expects a merge, for a
    /// missing card or card data, while the card is cooling down, or for wild cards, which can only
    /// be merged.
    /// </summary>
    public void OnUseCard(UICard uiCard, bool draging = false)
    {
        if (_tutorialStep == 1 || _tutorialStep2 == 4)
        {
            return;
        }
        if (uiCard == null)
        {
            return;
        }
        if (uiCard._cardData == null)
        {
            return;
        }
        if (uiCard._imgCoolTime.fillAmount > 0f)
        {
            return;
        }
        if (uiCard._cardData._eCard == eCard.WildCard)
        {
            return;
        }
        // In PvP, the card's star count is spent as cost, and the card is not used if UseCost
        // refuses.
        if (MNUserData.instance.InGameType == eInGameType.PvP)
        {
            if (!MNBattle.instance.UseCost(uiCard._cardData._star))
            {
                return;
            }
        }
        MGSound.instance.playEff("tws_sfx_ingame_card_summon_0" + uiCard._cardData._star);
        if (uiCard._cardData._star == 1)
        {
            GameUtils.IncreaseQuestProgress(eDQType.SummonTier1);
        }
        else if (uiCard._cardData._star == 2)
        {
            GameUtils.IncreaseQuestProgress(eDQType.SummonTier2);
        }
        else if (uiCard._cardData._star == 3)
        {
            GameUtils.IncreaseQuestProgress(eDQType.SummonTier3);
        }
        // The card data is copied before RemoveCard, so CreateChar works on its own object rather
        // than the one the removed hand card held. RefreshSlot then closes the gap in the hand.
        CardData cardData = new CardData();
        cardData.CopyData(uiCard._cardData);
        uiCard.RemoveCard();
        RefreshSlot();
        CreateChar(cardData);
    }

    /// <summary>
    /// Returns false once three or more cards of that type are in MNBattle._myCardList. For
    /// example, two Guards in the hand allow another Guard and three do not. The loop returns as
    /// soon as the third one is counted.
    /// </summary>
    bool CheckCardPercent(eCard eCard)
    {
        int num = 0;
        for (int i = 0; i < MNBattle.instance._myCardList.Count; i++)
        {
            if (MNBattle.instance._myCardList[i]._eCard == eCard)
            {
                ++num;
            }
            if (num >= 3)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Draws one star-1 card into the first free slot. init gives a card with no cooldown, ani
    /// flies it in from _tsCardStartPos, wildCard makes it a wild card, and selectCard forces a
    /// specific card type.
    /// </summary>
    public void OnDrawCard(bool init = false, bool ani = false, bool wildCard = false, eCard selectCard = eCard.None)
    {
        int index = 0;
        CardBasic cardBasic = null;

        // Up to 11 random deck slots are tried until CheckCardPercent allows one. After the 11th
        // try the last pick is kept even if three of that card are already in the hand.
        int _overProtect = 0;
        while (true)
        {
            if (_overProtect > 10)
            {
                break;
            }
            index = UnityEngine.Random.Range(0, MNUserData.instance.GetUserDeckData().slotList.Count);
            cardBasic = MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().slotList[index]);

            ++_overProtect;
            if (CheckCardPercent(cardBasic.eCard))
            {
                break;
            }
        }




        CardData cardData = new CardData();
        cardData._eCard = cardBasic.eCard;
        cardData._star = 1;
        cardData._type = cardBasic.type;
        cardData._wildCard = false;

        // The wild quest progress is counted here, before the free-slot check, so it is counted
        // even when the hand is full.
        if (wildCard)
        {
            cardData._wildCard = true;
            cardData._eCard = eCard.WildCard;
            GameUtils.IncreaseQuestProgress(eDQType.WSCreate);
        }

        // A forced card replaces the card type chosen at random, and it also replaces WildCard
        // when both options are given.
        if (selectCard != eCard.None)
        {
            cardData._eCard = selectCard;
            cardData._type = MNSpecData.instance.GetCardData(selectCard).type;
        }

        int slotIndex = 0;

        Transform slotTs = null;
        for (int i = 0; i < _slotList.Count; i++)
        {
            if (!_slotList[i]._have)
            {
                slotTs = _slotList[i].transform;
                _slotList[i]._have = true;
                slotIndex = i;
                break;
            }
        }

        // With every slot full, no card is made. The slot scan above has already marked the chosen
        // slot as taken only when one was free.
        if (slotTs == null)
        {
            return;
        }

        GameObject go = MNObjectPool.Instance.PopFromPool("UICard", null);
        UICard uiCard = go.GetComponent<UICard>();
        Transform ts = go.transform;
        ts.SetParent(_tsCardSlot);
        ts.localScale = new Vector3(MNSpecData.instance._uiDirection, 1f, 1f);
        uiCard.Init(cardData, _slotList[slotIndex]);
        go.transform.position = new Vector2(_slotList[slotIndex]._transform.position.x, _slotList[slotIndex]._transform.position.y);
        // A normal draw starts fully on cooldown and is kept in _imgCoolTime and _drawCard.
        // Initial draws and wild cards start with no cooldown and are not kept there.
        if (!init)
        {
            uiCard._imgCoolTime.fillAmount = 1f;
            if (!wildCard)
            {
                _imgCoolTime = uiCard._imgCoolTime;
                _drawCard = uiCard;
            }
        }
        else
        {
            uiCard._imgCoolTime.fillAmount = 0f;
        }
        if (wildCard)
        {
            uiCard._imgCoolTime.fillAmount = 0f;
        }

        if (ani)
        {
            ts.position = new Vector3(_tsCardStartPos.position.x, _tsCardStartPos.position.y);
            // The card flies to the negated local x of its slot, the same negation ClearSelectCard
            // and GameEndReset use to put a card back on its slot. A scale shake follows the 0.35
            // s move.
            go.transform.DOLocalMoveX(-_slotList[slotIndex]._transform.localPosition.x, .35f).SetEase(Ease.InCubic).OnComplete(() =>
           {
               go.transform.DOShakeScale(0.7f, 0.35f, 10, 90, true).SetEase(Ease.InCubic);
           });
        }

        ts.localPosition = new Vector3(ts.localPosition.x, ts.localPosition.y, 0f);
        // A new card is placed behind its siblings. OnPointerDown moves a selected card to the
        // front.
        ts.SetAsFirstSibling();
        // The order in which cards are added here sets the indices that CheckCardPercent,
        // UpdateSlot and MoveCard work with.
        MNBattle.instance._myCardList.Add(cardData);
        _cardListRT.Add(ts.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Moves every preview unit to the pointer's x. Magic units are pinned at y -3 and other units
    /// keep their own y. Each preview is turned upright, and any preview not idle gets the Move
    /// state and plays its Idle animation on loop.
    /// </summary>
    void OnDragSelectChar(Vector2 pos)
    {
        for (int i = 0; i < _dragSelectChar.Count; i++)
        {
            if (_dragSelectChar[i]._myAnimation != null)
            {
                _dragSelectChar[i]._myAnimation.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                if (_dragSelectChar[i]._myState != eState.Idle)
                {
                    _dragSelectChar[i]._myState = eState.Move;
                    _dragSelectChar[i].SetAnimation(eState.Idle, true);
                }
            }
            if (_dragSelectChar[i]._myStats.type == eUnitType.Magic)
            {
                _dragSelectChar[i]._transform.position = new Vector2(pos.x, -3f);
            }
            else
            {
                _dragSelectChar[i]._transform.position = new Vector2(pos.x, _dragSelectChar[i]._transform.position.y);
            }
        }
    }

    /// <summary>
    /// Spawns one unit of a card from the pool. idx is its place within a multi-unit summon. A
    /// dragging call makes an unsent preview, and rNo and pos, when given, override the unit number
    /// and position.
    /// </summary>
    void CreateChar2(CardData cardData, int idx, bool draging = false, int rNo = -1, Vector3 pos = default(Vector3))
    {
        float addPosY = 0f;
        GameObject go = MNObjectPool.Instance.PopFromPool(cardData._eCard.ToString());
        go.SetActive(true);
        Transform ts = go.transform;
        CharCharacter charChar = ts.GetComponent<CharCharacter>();
        charChar._myStats.star = cardData._star;
        if (charChar._myStats.type == eUnitType.Magic)
        {
            charChar.GetComponent<CharSkill>().SetPhotonTime(-1d);
        }
        // Units are sorted by height: sortingOrder is addPosY times 100, truncated, so an addPosY
        // of 1.234 gives 123. Flying units use their own layer and are shifted by FLY_UNIT_POS_Y
        // before that value is computed.
        addPosY = Util.GetUnitPosY(charChar);
        if (charChar._spineMesh != null)
        {
            if (charChar._myStats.type != eUnitType.Magic)
            {
                if (charChar.GetCardData().summonPos == eSummonPos.Flying)
                {
                    charChar._spineMesh.sortingLayerName = "FlyUnit";
                    addPosY -= GlobalNew.FLY_UNIT_POS_Y;
                }
                else
                {
                    charChar._spineMesh.sortingLayerName = "Unit";
                }
                charChar._spineMesh.sortingOrder = (int)(addPosY * 100f);
            }
        }

        CardBasic spec = MNSpecData.instance.GetCardData(cardData._eCard);

        // A preview takes the position of the matching existing preview while that position is
        // within the card's summon range from the player's base. Otherwise it is clamped to the
        // base x plus that range.
        if (draging && _dragSelectChar.Count - 1 >= idx)
        {
            if (spec.GetSummonRange(eTeamType.My) != 0f)
            {
                if (MNBattle.instance._myBaseChar._transform.position.x + spec.GetSummonRange(eTeamType.My) >= _rangeSummonPos.x)
                {
                    ts.position = _dragSelectChar[idx]._transform.position;
                }
                else
                {
                    ts.position = new Vector2(MNBattle.instance._myBaseChar._transform.position.x + spec.GetSummonRange(eTeamType.My), ts.position.y);
                }
            }
        }
        else
        {
            if (spec.GetSummonRange(eTeamType.My) != 0f)
            {
                // Without a preview, ranged cards go to the drop point in _rangeSummonPos, clamped
                // to the base x plus the range. AITest asks Util for the x instead. Each extra
                // unit is placed 0.3 further left, so idx 2 lands 0.6 left.
                if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
                {
                    ts.position = new Vector3(Util.GetAiUnitPosX(eTeamType.My, spec.GetSummonRange(eTeamType.My)), -addPosY, -3f);
                }
                else
                {
                    if (MNBattle.instance._myBaseChar._transform.position.x + spec.GetSummonRange(eTeamType.My) >= _rangeSummonPos.x)
                    {
                        ts.position = new Vector3(_rangeSummonPos.x - idx * 0.3f, -addPosY, -3f);
                    }
                    else
                    {
                        ts.position = new Vector3(MNBattle.instance._myBaseChar._transform.position.x + spec.GetSummonRange(eTeamType.My) - idx * 0.3f, -addPosY, -3f);
                    }
                }
            }
            else
            {
                // Cards with no summon range appear at the player's spawn point, also 0.3 further
                // left per idx.
                ts.position = new Vector3(MNBattle.instance._mySpawnPos.position.x - idx * 0.3f, -addPosY, -3f);
            }
        }

        charChar._stop = draging;
        charChar.SetTeamType(eTeamType.My);
        charChar._myStats.eCard = cardData._eCard;
        if (rNo != -1)
        {
            charChar._rNo = rNo;
        }
        else
        {
            // A given rNo is used as it is. Otherwise one is taken from the user sequence; in PvP
            // that number is replaced, with the master client taking the next user number and the
            // other client the next enemy number.
            charChar._rNo = MNBattle.instance.GiveUserUnitRno();
            // 기사와 군단장 카드 번호가 겹쳐서 그에 따른 예외처리
            if (MNUserData.instance.InGameType == eInGameType.PvP && PhotonNetwork.IsMasterClient)
            {
                charChar._rNo = MNBattle.instance.GiveUserUnitRno();
            }
            else if (MNUserData.instance.InGameType == eInGameType.PvP && !PhotonNetwork.IsMasterClient)
            {
                charChar._rNo = MNBattle.instance.GiveEnemyUnitRno();
            }
        }
        // Any non-zero pos replaces the position computed above.
        if (pos != Vector3.zero && pos != null)
        {
            ts.position = pos;
        }
        // The unit takes the player's own level for that card when the player owns it; otherwise
        // the pooled object's level is kept.
        UserCardBasic uCard = MNUserData.instance.GetUserCardData(spec.index);
        if (uCard != null)
        {
            charChar._myStats.lv = uCard.level;
        }

        // Only real summons are sent through Photon and initialised. Ranged units are sent with x
        // negated, and others with Vector3.zero. Previews skip both steps.
        if (!draging)
        {
            if (spec.GetSummonRange(eTeamType.My) != 0f)
            {
                MNPhoton.instance.InstantiateChar(charChar._myStats, charChar._rNo, new Vector3(-ts.position.x, ts.position.y, ts.position.z));
            }
            else
            {
                MNPhoton.instance.InstantiateChar(charChar._myStats, charChar._rNo, Vector3.zero);
            }

            charChar.Init();
        }

        if (!draging)
        {
            // Only the first unit of a summon adds wild points (its star count, outside tutorial
            // 1) and moves the tutorial steps forward, so one multi-unit card counts once.
            if (idx == 0)
            {
                if (instance._tutorialStep == -1)
                {
                    instance.WildPointUp(charChar._myStats.star);
                }
                if (_tutorialStep == 0)
                {
                    Step1();
                }
                if (_tutorialStep == 2)
                {
                    Step3();
                }
                if (_tutorialStep2 == 3)
                {
                    Stage2Step4();
                }
            }
        }

        if (draging)
        {
            _dragSelectChar.Add(charChar);
        }
    }

    /// <summary>
    /// Summons a card's units. It restores time scale 1 during the tutorial steps that wait for a
    /// summon.
    /// </summary>
    public void CreateChar(CardData cardData, bool draging = false, int rNo = -1, Vector3 pos = default(Vector3))
    {
        if (_tutorialStep == 0 || _tutorialStep == 2 || _tutorialStep2 == 3)
        {
            Time.timeScale = 1f;
        }
        // A summonCount of 0 counts as 1. Summons with a given rNo and preview drags always make a
        // single unit.
        int count = MNSpecData.instance.GetCardData(cardData._eCard).summonCount;
        count = (count == 0 ? 1 : count);
        Sequence seq = DOTween.Sequence();
        if (rNo != -1)
        {
            count = 1;
        }
        if (draging)
        {
            count = 1;
        }
        if (count == 1)
        {
            CreateChar2(cardData, 0, draging, rNo, pos);
        }
        else
        {
            // Extra units are spaced 0.5 s apart; a count of 3 spawns idx 0, 1 and 2 at 0, 0.5 and
            // 1.0 s. idx is copied into a local so each callback keeps its own value.
            for (int i = 0; i < count; i++)
            {
                int idx = i;
                if (!draging)
                {
                    seq.InsertCallback(i * 0.5f, () =>
                    {
                        CreateChar2(cardData, idx, draging, rNo, pos);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Puts any selected card back on its slot (negated x) and shows it, then hides the summon
    /// range and removes the preview units.
    /// </summary>
    public void GameEndReset()
    {
        if (_rtSelectCard != null)
        {
            _rtSelectCard.localPosition = _rtSelectCard.GetComponent<UICard>()._slot._transform.localPosition;
            _rtSelectCard.localPosition = new Vector3(-_rtSelectCard.localPosition.x, _rtSelectCard.localPosition.y, _rtSelectCard.localPosition.z);
            _rtSelectCard.gameObject.SetActive(true);
        }
        RefreshSummonRange();
        ClearSelectDraging();
    }

    /// <summary>
    /// Hides the cost highlight, returns every preview unit to the pool under its card name and
    /// shows the selected card again, which OnDrag had hidden while previewing.
    /// </summary>
    void ClearSelectDraging()
    {
        _rtNeedCost.gameObject.SetActive(false);
        for (int i = 0; i < _dragSelectChar.Count; i++)
        {
            MNObjectPool.Instance.PushToPool(_dragSelectChar[i]._eCard.ToString(), _dragSelectChar[i].gameObject);
        }

        _dragSelectChar.Clear();
        if (_rtSelectCard != null)
        {
            _rtSelectCard.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With posReset false the selected card snaps back to its slot and is shown again. OnEndDrag
    /// passes CheckMerge's result, so a merged card, already removed, is not put back. The
    /// selection is always cleared, and a light haptic plays when haptics are on.
    /// </summary>
    public void ClearSelectCard(UICard selectUICard, bool posReset = false)
    {
        _rtNeedCost.gameObject.SetActive(false);
        if (_rtSelectCard != null)
        {
            if (!posReset)
            {
                _rtSelectCard.localPosition = selectUICard._slot._transform.localPosition;
                _rtSelectCard.localPosition = new Vector3(-_rtSelectCard.localPosition.x, _rtSelectCard.localPosition.y, _rtSelectCard.localPosition.z);
                _rtSelectCard.gameObject.SetActive(true);
            }
        }
        _rtSelectCard = null;
        _selectCardData = null;
        if (Util.bHapticOnOff)
        {
            MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }
    }

    /// <summary>
    /// One pass from left to right: each empty slot followed by a filled slot takes that slot's
    /// card through SlotSwap. If SlotSwap marks the source slot empty, the gap moves one step right
    /// each iteration; for example, A _ B C becomes A B _ C and then A B C _.
    /// </summary>
    public void RefreshSlot()
    {
        for (int i = 0; i < _slotList.Count; i++)
        {
            if (!_slotList[i]._have)
            {
                if (_slotList.Count > i + 1)
                {
                    if (_slotList[i + 1]._have)
                    {
                        _slotList[i + 1]._uiCard.SlotSwap(_slotList[i], true, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Once the points reach the cooldown, the hero button loses its gray material and shows the
    /// ready effect; below that it is grayed and the effect is hidden.
    /// </summary>
    public void RefreshHeroPoint()
    {
        if (_heroSkillPoint >= MNSpecData.instance._heroSkillCool)
        {
            _btnHeroSkill.image.material = null;
            _goHeroEffect.SetActive(true);
        }
        else
        {
            _btnHeroSkill.image.material = MNRes.instance._grayMaterial;
            _goHeroEffect.SetActive(false);
        }
    }

    /// <summary>
    /// The gauge fill is 1 minus points over cooldown, and the line rises 130 units per full gauge.
    /// For example, 3 of 10 points gives a fill of 0.7 and a line at y 39. The ready look is
    /// refreshed only once the points reach the cooldown.
    /// </summary>
    public void RefreshHeroSkillPoint()
    {
        float fillValue = 1f - (float)_heroSkillPoint / (float)MNSpecData.instance._heroSkillCool;
        instance._imgHeroSkillGauge.fillAmount = fillValue;
        _heroSkillEffecLine.localPosition = new Vector2(0f, 130f * (1f - fillValue));
        if (_heroSkillPoint >= MNSpecData.instance._heroSkillCool)
        {
            instance.RefreshHeroPoint();
        }
    }

    /// <summary>
    /// Clears _rangeSummonCard and hides the summon-range area.
    /// </summary>
    public void RefreshSummonRange()
    {
        _rangeSummonCard = null;
        MNBattle.instance._myArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// _drag is reset so OnPointerClick can tell a tap from a drag. Nothing happens while touch is
    /// locked.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        _drag = false;
        if (_goTouchLock.activeSelf)
        {
            return;
        }
        // 밖에 영역을 드래그 했는지 체크해보자
        if (_rangeSummonCard != null)
        {
            // A touch in the bottom area while a range card is held cancels that range and selects
            // nothing.
            if (RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(Input.mousePosition)))
            {
                RefreshSummonRange();
                return;
            }
        }
        // The first card under the touch that is not cooling down is selected. Its summon range is
        // shown, it is moved to the front, and its tweens are stopped and its scale reset, which
        // cuts short a draw animation still running.
        for (int i = 0; i < _cardListRT.Count; i++)
        {
            if (_cardListRT[i].GetComponent<UICard>()._imgCoolTime.fillAmount != 0f)
            {
                continue;
            }
            if (RectTransformUtility.RectangleContainsScreenPoint(_cardListRT[i], Camera.main.ScreenToWorldPoint(data.position)))
            {
                if (Util.bHapticOnOff)
                {
                    MMVibrationManager.Haptic(HapticTypes.LightImpact);
                }
                _rtSelectCard = _cardListRT[i];
                _selectCardData = _rtSelectCard.GetComponent<UICard>()._cardData;
                CardBasic c = MNSpecData.instance.GetCardData(_selectCardData._eCard);

                // 사정거리 백그라운드 표시
                if (c != null && c.GetSummonRange(eTeamType.My) != 0f)
                {
                    MNBattle.instance._myArea.gameObject.SetActive(true);
                    MNBattle.instance._myArea.localScale = new Vector2(c.GetSummonRange(eTeamType.My), MNBattle.instance._myArea.localScale.y);
                }

                _rtSelectCard.SetAsLastSibling();
                _rtSelectCard.DOKill();
                _rtSelectCard.localScale = new Vector3(MNSpecData.instance._uiDirection, 1f, 1f);
                break;
            }
        }
    }

    /// <summary>
    /// Hides the range area. A tap with no drag puts the selected card back on its slot.
    /// </summary>
    public void OnPointerClick(PointerEventData data)
    {
        MNBattle.instance._myArea.gameObject.SetActive(false);
        if (_rtSelectCard != null)
        {
            if (!_drag)
            {
                UICard cardScript = _rtSelectCard.GetComponent<UICard>();
                ClearSelectCard(cardScript);
            }
        }
    }

    /// <summary>
    /// Reorders the hand while a card hovers over another card that is ready. The cards between are
    /// moved one place at a time. For example, with S at index 1 and the hovered card at index 3,
    /// [a,S,c,d] becomes [a,c,S,d] and then [a,c,d,S].
    /// </summary>
    void UpdateSlot(UICard selectCard)
    {
        for (int i = 0; i < _slotList.Count; i++)
        {
            if (_slotList[i] != selectCard._slot)
            {
                if (_slotList[i]._have)
                {
                    if (_slotList[i]._uiCard != null)
                    {
                        if (_slotList[i]._uiCard._imgCoolTime.fillAmount == 0f)
                        {
                            if (RectTransformUtility.RectangleContainsScreenPoint(_slotList[i]._rectTransform, Camera.main.ScreenToWorldPoint(Input.mousePosition)))
                            {
                                int sourceIdx = MNBattle.instance._myCardList.IndexOf(_slotList[i]._uiCard._cardData);
                                int towIdx = MNBattle.instance._myCardList.IndexOf(selectCard._cardData);

                                if (sourceIdx > towIdx)
                                {
                                    for (int n = towIdx + 1; n <= sourceIdx; n++)
                                    {
                                        MoveCard(n, -1);
                                    }
                                    break;
                                }
                                else if (sourceIdx < towIdx)
                                {
                                    for (int n = towIdx - 1; n >= sourceIdx; n--)
                                    {
                                        MoveCard(n, 1);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Swaps the entries at idx and idx + direction in MNBattle._myCardList and swaps their UI
    /// cards between the two slots. The second card is taken before the first SlotSwap runs, so the
    /// second swap moves the card that was originally there.
    /// </summary>
    void MoveCard(int idx, int direction)
    {
        CardData source = MNBattle.instance._myCardList[idx];
        CardData tow = MNBattle.instance._myCardList[idx + direction];
        MNBattle.instance._myCardList[idx + direction] = source;
        MNBattle.instance._myCardList[idx] = tow;

        UICardSlot sourceSlot = _slotList[idx];
        UICard uiCard = _slotList[idx + direction]._uiCard;
        _slotList[idx]._uiCard.SlotSwap(_slotList[idx + direction], true, true);
        uiCard.SlotSwap(sourceSlot, false, false);
    }

    /// <summary>
    /// Marks the gesture as a drag so OnPointerClick does not also return the card to its slot.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        _drag = true;
        OnDrag(data.position);
    }

    /// <summary>
    /// The card follows the pointer at z -20 and the PvP cost highlight shows its star count.
    /// </summary>
    public void OnDrag(Vector3 dragPosition)
    {
        if (_goTouchLock.activeSelf)
        {
            return;
        }
        if (_rtSelectCard != null)
        {
            UICard uiCard = _rtSelectCard.GetComponent<UICard>();
            _rtSelectCard.position = new Vector3(Camera.main.ScreenToWorldPoint(dragPosition).x, Camera.main.ScreenToWorldPoint(dragPosition).y, -20f);
            _rtSelectCard.SetAsLastSibling();

            eCard eCardType = _selectCardData._eCard;

            CardBasic card = MNSpecData.instance.GetCardData(eCardType);
            UpdateNeedCost(uiCard._cardData._star);
            if (eCardType != eCard.WildCard && card != null && card.GetSummonRange(eTeamType.My) != 0f)
            {
                float rangePos = MNBattle.instance._mySpawnPos.position.x + (MNBattle.instance._enemySpawnPos.position.x - MNBattle.instance._mySpawnPos.position.x) * card.GetSummonRange(eTeamType.My);
                // For ranged cards that are not wild, the in-game camera turns the pointer into
                // the drop point. Outside the bottom area one preview is created if none exists,
                // moved there, and the card is hidden. Back over the bottom area the previews are
                // removed and the card shows again.
                _rangeSummonPos = _camInGame.ScreenToWorldPoint(dragPosition);
                if (RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(Input.mousePosition)) == false)
                {
                    if (_dragSelectChar.Count == 0)
                    {
                        CreateChar(_selectCardData, true);
                    }
                    OnDragSelectChar(_rangeSummonPos);
                    _rtSelectCard.gameObject.SetActive(false);
                }
                // 드래그후 바텀슬롯에 닿음 -> 소환끌
                else
                {
                    ClearSelectDraging();
                }
            }
        }
    }

    /// <summary>
    /// Tries to merge the dragged card into the card in the slot under the release point and
    /// returns true when it merges. It returns false at tutorial steps that expect a summon.
    /// </summary>
    public bool CheckMerge(PointerEventData data, UICard selectUiCard)
    {
        if (_tutorialStep2 == 3 || _tutorialStep == 0)
        {
            return false;
        }
        // 슬롯 영역을 드래그해서 끝남
        for (int i = 0; i < _slotList.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(_slotList[i]._rectTransform, Camera.main.ScreenToWorldPoint(data.position)))
            {
                if (_slotList[i]._uiCard != null)
                {
                    // The target must not be at 3 stars, must be a different card and must be off
                    // cooldown. When both cards are wild, nothing happens and the scan goes on.
                    if (_slotList[i]._uiCard._cardData._star != 3)
                    {
                        if (_slotList[i]._uiCard != selectUiCard)
                        {
                            if (_slotList[i]._uiCard._imgCoolTime.fillAmount <= 0f)
                            {
                                if (_slotList[i]._uiCard._cardData._eCard == eCard.WildCard && selectUiCard._cardData._eCard == eCard.WildCard)
                                {

                                }
                                else
                                {
                                    UICard towUiCard = _slotList[i]._uiCard;

                                    // The tutorials accept only one slot pair: slot 0 onto slot 2
                                    // in tutorial 1, and slot 2 onto slot 1 in tutorial 2. Any
                                    // other pair returns false.
                                    if (_tutorialStep == 1)
                                    {
                                        int sourceIdx = _slotList.IndexOf(selectUiCard._slot);
                                        if (sourceIdx != 0 || i != 2)
                                        {
                                            return false;
                                        }
                                    }

                                    if (_tutorialStep2 == 4)
                                    {
                                        int sourceIdx = _slotList.IndexOf(selectUiCard._slot);
                                        if (sourceIdx != 2 || i != 1)
                                        {
                                            return false;
                                        }
                                    }

                                    bool success = false;
                                    if (!success)
                                    {
                                        // 같은 기사에 같은 단계 이면 합성 성공
                                        if (selectUiCard._cardData._eCard == towUiCard._cardData._eCard && selectUiCard._cardData._star == towUiCard._cardData._star)
                                        {
                                            success = true;
                                        }
                                    }
                                    // A dragged wild card merges onto any target. A wild target
                                    // first takes the dragged card's type and stars, but only if
                                    // the dragged card has fewer than 3 stars. For example, a
                                    // 2-star Rogue dropped on a wild card becomes a 3-star Rogue.
                                    if (!success)
                                    {
                                        // WildCard 선택일때
                                        if (selectUiCard._cardData._eCard == eCard.WildCard)
                                        {
                                            success = true;
                                            GameUtils.IncreaseQuestProgress(eDQType.WSMerge);
                                            if (towUiCard._cardData._star == 2)
                                            {
                                                GameUtils.IncreaseQuestProgress(eDQType.WSMergeTier3);
                                            }
                                        }
                                        else if (towUiCard._cardData._eCard == eCard.WildCard)
                                        {
                                            if (selectUiCard._cardData._star < 3)
                                            {
                                                GameUtils.IncreaseQuestProgress(eDQType.WSMerge);
                                                if (selectUiCard._cardData._star == 2)
                                                {
                                                    GameUtils.IncreaseQuestProgress(eDQType.WSMergeTier3);
                                                }

                                                towUiCard._cardData._eCard = selectUiCard._cardData._eCard;
                                                towUiCard._cardData._type = selectUiCard._cardData._type;
                                                towUiCard._cardData._star = selectUiCard._cardData._star;
                                                success = true;
                                            }
                                        }
                                    }

                                    if (success)
                                    {
                                        if (_tutorialStep == 1 || _tutorialStep2 == 4)
                                        {
                                            Time.timeScale = 1f;
                                        }
                                        // After a merge, the target gains one star and plays that
                                        // star's sound. The dragged card is removed, the hand is
                                        // compacted, and the tutorial moves forward if it was
                                        // waiting for this merge.
                                        towUiCard._cardData._star++;
                                        MGSound.instance.playEff("tws_sfx_ingame_card_tierup_0" + towUiCard._cardData._star);
                                        if (Util.bHapticOnOff)
                                        {
                                            MMVibrationManager.Haptic(HapticTypes.Success);
                                        }
                                        towUiCard.RefreshUI();
                                        selectUiCard.RemoveCard();
                                        RefreshSlot();
                                        towUiCard.OnMergeEffec();
                                        if (_tutorialStep == 1)
                                        {
                                            Step2();
                                        }
                                        if (_tutorialStep2 == 4)
                                        {
                                            Stage2Step5();
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ends a drag. While touch is locked it returns without clearing the selection.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        _drag = false;
        if (_goTouchLock.activeSelf)
        {
            return;
        }

        if (_rtSelectCard != null)
        {
            UICard selectUiCard = _rtSelectCard.GetComponent<UICard>();
            eCard eCardType = _selectCardData._eCard;
            CardBasic card = MNSpecData.instance.GetCardData(eCardType);
            // A card is used only when released outside the bottom area. Ranged cards first store
            // the release point, which CreateChar2 then uses as the drop point.
            if (card != null && card.GetSummonRange(eTeamType.My) != 0f)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(data.position)) == false)
                {
                    _rangeSummonPos = _camInGame.ScreenToWorldPoint(data.position);
                    OnUseCard(selectUiCard);
                    MNBattle.instance._myArea.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(instance._rtBottomArea, Camera.main.ScreenToWorldPoint(data.position)))
                {
                    OnUseCard(selectUiCard);
                }
            }

            // CheckMerge runs before ClearSelectCard, and its result decides whether the card
            // snaps back. The summon range and previews are always cleared afterwards.
            ClearSelectCard(selectUiCard, CheckMerge(data, selectUiCard));
        }
        RefreshSummonRange();
        ClearSelectDraging();
    }

    public void OnClickHeroSkill()
    {
        // In PvP, the button is ignored while Time.timeScale equals MNPhoton._pvpTimeScale.
        if (MNUserData.instance.InGameType == eInGameType.PvP && Time.timeScale == MNPhoton.instance._pvpTimeScale)
        {
            return;
        }

        if (_heroSkillPoint >= MNSpecData.instance._heroSkillCool)
        {
            // When the base's OnHeroSkill succeeds, the skill is sent through Photon, the finish
            // effect for the base's card plays, the points reset and the button goes gray. It also
            // moves tutorial 2 forward and counts quest progress. In AITest a refused skill is
            // retried every second.
            if (MNBattle.instance._myBaseChar.OnHeroSkill())
            {
                MNPhoton.instance.Send_HeroSkill();
                ShowSkillFinish(MNBattle.instance._myBaseChar._eCard);
                _heroSkillPoint = 0;
                RefreshHeroPoint();
                if (_tutorialStep2 == 1)
                {
                    instance.Stage2Step2();
                }
                GameUtils.IncreaseQuestProgress(eDQType.UseHeroSkill);
            }
            else
            {
                if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
                {
                    DOTween.Sequence().InsertCallback(1f, () =>
                    {
                        OnClickHeroSkill();
                    });
                }
            }
        }
    }

    public override void OnClickBackKey()
    {

        // The exit popup is refused once either base has 0 HP or less, and always in PvP.
        if (MNBattle.instance != null)
        {
            if (MNBattle.instance._myBaseChar._myStats.hp <= 0 || MNBattle.instance._enemyBaseChar._myStats.hp <= 0)
            {
                return;
            }
        }
        if (MNUserData.instance != null)
        {
            if (MNUserData.instance.InGameType == eInGameType.PvP)
            {
                return;
            }
        }
        MNUI.instance.OnActiveCanvas(eCanavs.PopupGameExit, true);
    }

    /// <summary>
    /// Switches between speed 0 and 1; RefreshGameSpeedUI applies the result.
    /// </summary>
    public void OnClickGameSpeed()
    {
        if (_gameSpeed == 0)
        {
            _gameSpeed = 1;
        }
        else
        {
            _gameSpeed = 0;
        }
        RefreshGameSpeedUI();
    }

    /// <summary>
    /// Speed 0 sets Time.timeScale to 1 and speed 1 sets it to 1.5. Tweens using SetUpdate(true)
    /// are not affected by either value.
    /// </summary>
    public void RefreshGameSpeedUI()
    {
        if (_gameSpeed == 0)
        {
            Time.timeScale = 1f;
            _txtGameSpeed.text = "x1";
        }
        else
        {
            Time.timeScale = 1.5f;
            _txtGameSpeed.text = "x2";
        }
    }

    /// <summary>
    /// Forwards to the BattleRecord recorder; OnClickRecordSave below does the same for saving.
    /// </summary>
    public void OnClickRecordStart()
    {
        BattleRecord.instance.m_Recorder.Record();
    }

    public void OnClickRecordSave()
    {
        BattleRecord.instance.m_Recorder.Save();
    }

    public void Stage2Step5()
    {
        // Runs after the tutorial 2 merge. It locks touch for 0.75 s, then moves the tutorial on,
        // unlocks touch and starts the real battle through StartGame2(true).
        if (_tutorialStep2 != 4)
        {
            return;
        }
        _tutorialStep2++;
        _goTouchLock.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.InsertCallback(0.75f, () =>
        {
            CvsTutorial.instance.ForceGoNext();
            _goTouchLock.SetActive(false);

            MNBattle.instance.StartGame2(true);
            _goTextTutorial.SetActive(false);
        });
    }

    public void Stage2Step4()
    {
        // Runs after the first tutorial 2 summon. It adds 30 wild points, which draws a wild card
        // when WILD_MAX_POINT is 30 or less.
        if (_tutorialStep2 != 3)
        {
            return;
        }
        instance.WildPointUp(30);
        _tutorialStep2++;
        CvsTutorial.instance.ForceGoNext();
    }

    public void Stage2Step3()
    {
        // At step 2 it unlocks touch and shows the wild card slot.
        if (_tutorialStep2 != 2)
        {
            return;
        }
        _tutorialStep2++;
        CvsTutorial.instance.ForceGoNext();
        _goTouchLock.SetActive(false);
        _goWonderSlot.SetActive(true);
    }

    public void Stage2Step2()
    {
        // Runs after the hero skill is used in tutorial 2. It locks touch and empties the hero
        // gauge again.
        if (_tutorialStep2 != 1)
        {
            return;
        }
        _tutorialStep2++;
        CvsTutorial.instance.ForceGoNext();
        _goTouchLock.SetActive(true);
        _heroSkillPoint = 0;
        RefreshHeroSkillPoint();
    }

    public void Stage2Step1()
    {
        // At step 0 it unlocks touch and shows the next tutorial page.
        if (_tutorialStep2 != 0)
        {
            return;
        }
        _tutorialStep2++;
        _goTouchLock.SetActive(false);
        CvsTutorial.instance.ForceGoNext();
    }



    /// <summary>
    /// Sets up tutorial 2. Only the first entry, with tutorial_step 1, raises the stored step and
    /// sends it to the server, so a replay at step 2 skips that. Most buttons are hidden, touch is
    /// locked, and the tutorial pages are set now but start only after 2.5 s.
    /// </summary>
    public void OnTutorialStage2()
    {
        if (MNUserData.instance.tutorial_step == 1)
        {
            MNTutorial.instance.timerOn = false;
            MNUserData.instance.IncreaseTutorialStep();
            MNNetwork.instance.Protocol_game_set_tutorial_Req();
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }

        _goTextTutorial.SetActive(true);
        _btnZoom.gameObject.SetActive(false);
        _btnClose.gameObject.SetActive(false);
        _btnGameSpeed.gameObject.SetActive(false);
        _btnHeroSkill.gameObject.SetActive(true);
        _goWonderSlot.SetActive(false);
        _goTouchLock.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.InsertCallback(2.5f, () =>
        {
            MNTutorial.instance.StartTutorial(2);
        });
        MNTutorial.instance.SetDesc(2, 0, MNSpecData.instance.GetText(348));
        MNTutorial.instance.SetDesc(2, 1, string.Empty);
        MNTutorial.instance.SetDesc(2, 2, MNSpecData.instance.GetText(349));
        MNTutorial.instance.SetDesc(2, 3, MNSpecData.instance.GetText(350));
        MNTutorial.instance.SetArrowTargetObj(2, 3, _btnHeroSkill.gameObject, new Vector2(20f, -20f), new Vector2(), ArrowDirection.Down, ArrowOrientation.ToTop);
        MNTutorial.instance.SetTargetObj(2, 3, _btnHeroSkill.gameObject);
        MNTutorial.instance.SetDesc(2, 4, string.Empty);
        MNTutorial.instance.SetTargetObj(2, 8, _slotList[1].gameObject);
        MNTutorial.instance.SetDesc(2, 5, MNSpecData.instance.GetText(351));
        MNTutorial.instance.SetTargetObj(2, 5, _goWonderSlot);
        MNTutorial.instance.SetArrowTargetObj(2, 7, _slotList[2].gameObject, new Vector2(20f, -20f), new Vector2(-114f, 0f), ArrowDirection.UpLeft, ArrowOrientation.ToTop);
        MNTutorial.instance.SetTargetObj(2, 7, _slotList[2].gameObject);
        MNTutorial.instance.SetDesc(2, 6, MNSpecData.instance.GetText(352));
        MNTutorial.instance.SetTargetObj(2, 6, _slotList[0].gameObject);
        MNTutorial.instance.SetArrowTargetObj(2, 6, _slotList[0].gameObject, new Vector2(), new Vector2(0f, 200f), ArrowDirection.UpLeft, ArrowOrientation.ToTop);
        MNTutorial.instance.SetDesc(2, 7, MNSpecData.instance.GetText(353));
        MNTutorial.instance.SetDesc(2, 8, MNSpecData.instance.GetText(354));
        MNTutorial.instance.SetDesc(2, 9, MNSpecData.instance.GetText(355));

        _tutorialStep2 = 0;
        float baseDelay = 0f;
        eCard[] eCardList = new eCard[]
        {
            eCard.Guard,
            eCard.Rogue,
            eCard.Guard,
            eCard.Rogue
        };

        eCard[] eCardEnemyList = new eCard[]
        {
            eCard.OrcWarrior,
            eCard.OrcWarrior,
            eCard.OrcWarrior

        };

        // The loop length comes from the three-entry enemy list, so only the first three allied
        // cards are summoned: Guard at 2 stars, Rogue at 1 star, Guard at 2 stars, at 0, 0.3 and
        // 0.6 s, each paired with an OrcWarrior. Because _tutorialStep is -1, each summon also
        // adds its stars as wild points.
        for (int i = 0; i < eCardEnemyList.Length; i++)
        {
            int idx = i;
            Sequence seq2 = DOTween.Sequence();
            seq2.InsertCallback(baseDelay, () =>
            {
                if (idx != 4)
                {
                    CardData cardData = new CardData();
                    cardData._eCard = eCardList[idx];
                    cardData._lv = 1;
                    cardData._star = (eCardList[idx] != eCard.Guard) ? 1 : 2;
                    cardData._type = eUnitType.Unit;
                    CreateChar(cardData);
                }

                if (idx != 3)
                {
                    MNBattle.instance.CreateStageEnemy(1, 1, eCardEnemyList[idx]);
                }
            });

            baseDelay += 0.3f;
        }

        baseDelay = 0f;
        eCard[] drawCardList = new eCard[]
        {
            eCard.Guard,
            eCard.Rogue,
            eCard.Guard,
        };
        // The starting hand is Guard, Rogue, Guard, drawn 0.3 s apart with no cooldown and a
        // fly-in animation.
        for (int i = 0; i < drawCardList.Length; i++)
        {
            int idx = i;
            Sequence seq3 = DOTween.Sequence();
            seq3.InsertCallback(baseDelay, () =>
            {
                instance.OnDrawCard(true, true, false, drawCardList[idx]);
            });

            baseDelay += 0.3f;
        }

    }

    /// <summary>
    /// Sets up tutorial 1: hides the side buttons, locks touch and sets _tutorialStep to 0. Step1
    /// to Step3 then follow a summon, a merge from slot 0 onto slot 2, and a second summon.
    /// </summary>
    public void OnTutorialStage1()
    {
        _btnZoom.gameObject.SetActive(false);
        _btnClose.gameObject.SetActive(false);
        _btnGameSpeed.gameObject.SetActive(false);
        _btnHeroSkill.gameObject.SetActive(false);
        _goWonderSlot.SetActive(false);

        _goTextTutorial.SetActive(true);

        _tutorialStep = 0;

        _goTouchLock.SetActive(true);
        float baseDelay = 0f;
        eCard[] eCardList = new eCard[]
        {
            eCard.Guard,
            eCard.Guard,
            eCard.Rogue,
            eCard.Guard,
            eCard.Guard,
            eCard.Rogue,
            eCard.Guard,
            eCard.Rogue
        };

        eCard[] eCardEnemyList = new eCard[]
        {
            eCard.OrcWarrior,
            eCard.OrcWarrior,
        };

        // Eight forced draws are queued 0.3 s apart, but each one fills a card only while a slot
        // is free, and any draw beyond the number of slots adds nothing.
        for (int i = 0; i < eCardList.Length; i++)
        {
            int idx = i;
            Sequence seq2 = DOTween.Sequence();
            seq2.InsertCallback(baseDelay, () =>
            {
                instance.OnDrawCard(true, true, false, eCardList[idx]);
            });

            baseDelay += 0.3f;
        }

        baseDelay = 0f;
        for (int i = 0; i < eCardEnemyList.Length; i++)
        {
            int idx = i;
            Sequence seq2 = DOTween.Sequence();
            seq2.InsertCallback(baseDelay, () =>
            {
                MNBattle.instance.CreateStageEnemy(1, 1, eCardEnemyList[idx]);
            });

            baseDelay += 0.3f;
        }

        Sequence seq = DOTween.Sequence();
        // After 3 s touch unlocks and tutorial 0's pages are set up. The targets for pages 4 to 6
        // are assigned just after StartTutorial(0).
        seq.InsertCallback(3f, () =>
        {
            _goTouchLock.SetActive(false);
            MNTutorial.instance.SetDesc(0, 0, MNSpecData.instance.GetText(339));
            MNTutorial.instance.SetDesc(0, 1, MNSpecData.instance.GetText(340));
            MNTutorial.instance.SetTargetObj(0, 1, _slotList[0].gameObject);
            MNTutorial.instance.SetArrowTargetObj(0, 1, _slotList[0].gameObject, new Vector2(), new Vector2(0f, 200f), ArrowDirection.UpLeft, ArrowOrientation.ToTop);
            MNTutorial.instance.SetDesc(0, 3, MNSpecData.instance.GetText(341));
            MNTutorial.instance.SetDesc(0, 4, MNSpecData.instance.GetText(342));
            MNTutorial.instance.SetDesc(0, 5, MNSpecData.instance.GetText(343));
            MNTutorial.instance.SetDesc(0, 6, MNSpecData.instance.GetText(344));
            MNTutorial.instance.SetDesc(0, 7, MNSpecData.instance.GetText(345));
            MNTutorial.instance.StartTutorial(0);

            MNTutorial.instance.SetTargetObj(0, 5, _slotList[1].gameObject);
            MNTutorial.instance.SetTargetObj(0, 6, _slotList[1].gameObject);
            MNTutorial.instance.SetArrowTargetObj(0, 6, _slotList[1].gameObject, new Vector2(), new Vector2(0f, 200f), ArrowDirection.UpLeft, ArrowOrientation.ToTop);
            MNTutorial.instance.SetTargetObj(0, 4, _slotList[0].gameObject);
            MNTutorial.instance.SetArrowTargetObj(0, 4, _slotList[0].gameObject, new Vector2(), new Vector2(290f, 0f), ArrowDirection.UpLeft, ArrowOrientation.ToTop);
        });
    }

    // 튜토리얼 1 : 카드 소환 유도
    public void Step4()
    {
        // Only at step 3. It shows alert text 346 and does not move the step on.
        if (_tutorialStep != 3)
        {
            return;
        }
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(346));
    }

    public void Step3()
    {
        // Runs after the second tutorial 1 summon. It moves to step 3, unlocks touch and starts
        // the real battle.
        if (_tutorialStep != 2)
        {
            return;
        }
        _tutorialStep++;
        _goTouchLock.SetActive(false);
        CvsTutorial.instance.ForceGoNext();
        MNBattle.instance.StartGame2(true);
        _goTextTutorial.SetActive(false);
    }

    // 튜토리얼 1 : 카드 합성 유도
    public void Step2()
    {
        // Runs after the tutorial 1 merge. Touch stays locked for 0.75 s before the next page
        // shows.
        if (_tutorialStep != 1)
        {
            return;
        }
        _tutorialStep++;
        _goTouchLock.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.InsertCallback(0.75f, () =>
        {
            _goTouchLock.SetActive(false);
            CvsTutorial.instance.ForceGoNext();
        });
    }

    public void Step1()
    {
        // Runs after the first tutorial 1 summon. It turns one page at once and a second page
        // after 2 s, when touch also unlocks.
        if (_tutorialStep != 0)
        {
            return;
        }
        _tutorialStep++;

        CvsTutorial.instance.ForceGoNext();
        Sequence seq = DOTween.Sequence();
        seq.InsertCallback(2f, () =>
        {
            _goTouchLock.SetActive(false);
            CvsTutorial.instance.ForceGoNext();
        });
    }
}
