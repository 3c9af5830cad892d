/*
 * Shows one card's details in a popup. Init fills the title, frame, backgrounds, stats, level-up
 * gauge and a pooled Spine preview from the card's spec data and the user's card data. The rank
 * toggles then re-skin the preview and rescale the shown stats. Add and Remove buttons appear only
 * when the caller passes the matching callback, which runs before the popup closes. Level-up sends
 * a network request, and RefreshCardInfo plays an effect and sound, reruns Init with the stored
 * settings and updates the deck view. Stronghold tutorial steps are set up and advanced from Init,
 * OnClickAdd and OnClickLevelUp when their conditions hold.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class PopupCardInfo : Popup
{
    /// <summary>
    /// Defaults: gauge on and Adventure display type. Each Init call replaces both.
    /// </summary>
    public PopupCardInfo()
    {
        _bGaugeActive = true;
        _sb = new StringBuilder();
        _disyplayDataType = eInGameType.Adventure;
    }

    /// <summary>
    /// Destroys any level-up effect left by RefreshCardInfo, so it is gone when the popup is next
    /// shown.
    /// </summary>
    private void OnDisable()
    {
        RemoveLvUpEffect();
    }

    /// <summary>
    /// Drops the caller's callbacks so the destroyed popup no longer holds references to them.
    /// </summary>
    private void OnDestroy()
    {
        if (_useCardCallback != null)
        {
            _useCardCallback = null;
        }
        if (_removeCardCallback != null)
        {
            _removeCardCallback = null;
        }
    }
    /// <summary>
    /// Does nothing when no effect exists, so it can be called before every create and on every
    /// disable.
    /// </summary>
    public void RemoveLvUpEffect()
    {
        if (lvUpEffect != null)
        {
            GameObject.Destroy(lvUpEffect);
            lvUpEffect = null;
        }
    }
    /// <summary>
    /// Removes first, so at most one effect instance exists at a time.
    /// </summary>
    public void CreateLvUpEffect()
    {
        RemoveLvUpEffect();
        lvUpEffect = GameObject.Instantiate<GameObject>(lvUpEffectPrefab);
        lvUpEffect.SetActive(true);
        lvUpEffect.transform.SetParent(lvUpEffectRoot.transform);
        // These values are set after SetParent, so they are local to lvUpEffectRoot.
        lvUpEffect.transform.localScale = new Vector3(30, 30, 30);
        lvUpEffect.transform.localPosition = Vector3.zero;
    }
    public override void Awake()
    {
        base.Awake();

        // The static instance always points to the popup that ran Awake most recently.
        instance = this;

        _btnLevelUp.onClick.AddListener(OnClickLevelUp);
        // The fill Image is cached so Init can recolor it green or white from the piece ratio.
        _imgSliderFill = _sliderCardCnt.fillRect.GetComponent<Image>();

        // The slider only displays progress; the user cannot drag it.
        _sliderCardCnt.interactable = false;

        // Each of the first three toggles gets its own handler, which maps it to rank index 0, 1
        // or 2.
        rankToggles[0].onValueChanged.AddListener(OnValueChangedRankToggle1);
        rankToggles[1].onValueChanged.AddListener(OnValueChangedRankToggle2);
        rankToggles[2].onValueChanged.AddListener(OnValueChangedRankToggle3);
        _btnAdd.onClick.AddListener(OnClickAdd);
        _btnRemove.onClick.AddListener(OnClickRemove);

        _btnUnitAttackSpine.onClick.AddListener(OnClickUnitAttackSpine);
    }
    public void OnClickAdd()
    {
        // When the tutorial is at the add step, this sets up the next step, which points at the
        // third bottom-bar button, and forces the tutorial forward before the callback runs.
        if (MNTutorial.instance.CheckTutorialCondition((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_ADD))
        {
            MNTutorial.instance.SetDesc((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_CHOICE_CAN_CARD, this_tutorial_desc: MNSpecData.instance.GetText(362));
            MNTutorial.instance.SetTargetObj((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_CHOICE_CAN_CARD, target: CvsBottomBar.instance._btnBottmList[2], isUITarget: TutorialTargetType.UI);
            MNTutorial.instance.SetMaskSizeAndAdjustVec((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_CHOICE_CAN_CARD, size: MNTutorial.SQUARE_220_100, maskAdjustVec: new Vector2(0.0f, 0.0f));
            MNTutorial.instance.SetArrowTargetObj((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_CHOICE_CAN_CARD, target: CvsBottomBar.instance._btnBottmList[2], arrowAdjustVec: MNTutorial.ARROW_ADJUST_VEC_FROM_TOP, arrowAdjustVec_angle45up: MNTutorial.ARROW_SMALL_MOVE_FROM_TOP, eArrowDirection: ArrowDirection.Down, eArrowOrientation: ArrowOrientation.ToTop);
            CvsTutorial.instance.ForceGoNext();
        }
        // The caller's callback runs first and the popup always closes afterwards, with or without
        // a callback.
        if (_useCardCallback != null)
        {
            _useCardCallback();
            Debug.LogWarning("_useCardCallback.Method.Name : " + _useCardCallback.Method.Name);
        }
        OnClose();
    }
    /// <summary>
    /// Runs the remove callback if one was given, then always closes.
    /// </summary>
    public void OnClickRemove()
    {
        if (_removeCardCallback != null)
        {
            _removeCardCallback();
        }
        OnClose();
    }
    /// <summary>
    /// Only a switch to on acts; the off calls made when Init sets isOn false, or when another
    /// toggle takes over, are ignored.
    /// </summary>
    public void OnValueChangedRankToggle1(bool value)
    {
        if (value)
            OnClickRankToggle(0);
    }
    public void OnValueChangedRankToggle2(bool value)
    {
        if (value)
            OnClickRankToggle(1);
    }
    public void OnValueChangedRankToggle3(bool value)
    {
        if (value)
            OnClickRankToggle(2);
    }

    /// <summary>
    /// Selecting the current index again does nothing. Any other index re-skins the preview and
    /// recomputes the stats; for example, index 1 uses skin "02" and mergeStatPer2.
    /// </summary>
    public void OnClickRankToggle(int index)
    {
        if (_rankToggleIndex == index)
            return;

        _rankToggleIndex = index;
        RefreshCharacterSkin();
        RefreshStatText();
    }
    /// <summary>
    /// This must run before the refresh methods, because it sets _cardData, _userCardData and the
    /// preview objects they use. The two callbacks decide which action buttons are shown.
    /// </summary>
    public void Init(UserCardData userCardData, eInGameType displayDataType, bool isGaugeActive = true, System.Action useCardCallback = null, System.Action removeCardCallback = null)
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");

        _disyplayDataType = displayDataType;

        _useCardCallback = useCardCallback;
        _removeCardCallback = removeCardCallback;

        // Each action button is visible only when its callback was given.
        _btnAdd.gameObject.SetActive(_useCardCallback != null);
        _btnRemove.gameObject.SetActive(_removeCardCallback != null);

        // The small background is used only when there is no gauge and no action button; any of
        // these needs the large one.
        if (!isGaugeActive && _useCardCallback == null && _removeCardCallback == null)
        {
            smallBg.SetActive(true);
            largeBg.SetActive(false);
        }
        else
        {
            smallBg.SetActive(false);
            largeBg.SetActive(true);
        }

        this._userCardData = userCardData;
        _bGaugeActive = isGaugeActive;

        // Rank resets to 0 and all toggles are hidden. Only non-General cards show them again
        // below.
        _rankToggleIndex = 0;
        for (int i = 0; i < rankToggles.Length; i++)
        {
            rankToggles[i].gameObject.SetActive(false);
        }


        var data = MNSpecData.instance.GetCardData(userCardData.card_idx);
        _cardData = data;

        // Level 0 is displayed as 1.
        _txtTitle.text = string.Format("LV <color=white>{0}</color> {1}", userCardData.level == 0 ? 1 : userCardData.level, MNSpecData.instance.GetText(data.eCard.ToString()));
        _imgFrame.sprite = GameUtils.GetCardFrameSprite(data.rank, (CardType)data.type);
        var bgs = MNRes.instance.GetRateBgSprite(data.rank);
        // This background is replaced below by the race-based choice, which uses rank - 1 as its
        // index.
        _imgBg.sprite = bgs;


        _imgIconHero.gameObject.SetActive(true);
        _imgIconHero.sprite = MNRes.instance.GetTraitIcon((int)data.trait - 1);
        // A General shows the hero panel. Its skill icon is the sprite named "Skill_" plus the
        // card enum name; the last match wins, and the icon is null if no name matches.
        if (_cardData.type == eUnitType.General)
        {
            _goInfoHero.SetActive(true);
            _goInfoCommon.SetActive(false);
            Sprite herosprite = null;

            for (int i = 0; i < _sprSkillIconList.Length; i++)
            {
                if (_sprSkillIconList[i].name == "Skill_" + data.eCard.ToString())
                {
                    herosprite = _sprSkillIconList[i];
                }
            }
            _imgSkillIcon.sprite = herosprite;
        }
        else
        {
            for (int i = 0; i < rankToggles.Length; i++)
            {
                rankToggles[i].gameObject.SetActive(true);
            }

            _goInfoHero.SetActive(false);
            _goInfoCommon.SetActive(true);
        }
        // Turning toggle 0 on fires OnValueChangedRankToggle1. _rankToggleIndex is already 0, so
        // OnClickRankToggle returns early and does not refresh twice.
        for (int i = 0; i < rankToggles.Length; i++)
        {
            if (_rankToggleIndex == i)
            {
                rankToggles[i].isOn = true;
            }
            else
            {
                rankToggles[i].isOn = false;
            }
        }
        _imgIconHero.gameObject.SetActive(true);
        _imgIconHero.sprite = MNRes.instance.GetTraitIcon((int)data.trait - 1);
        // The pattern and background depend on race and on whether the card is a General. Both use
        // rank - 1 as their index.
        if (_cardData.type == eUnitType.General)
        {
            _imgPattern.sprite = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(data.race, true));
            _imgBg.sprite = MNRes.instance.GetRateHeroBgSprite(data.rank - 1);
        }
        else
        {
            _imgPattern.sprite = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(data.race, false));
            _imgBg.sprite = MNRes.instance.GetRateBgSprite(data.rank - 1);
        }

        // The gauge compares the pieces held with the pieces needed for the next level and decides
        // whether the level-up button is usable.
        if (_bGaugeActive)
        {
            isLevelUpButtonActive = true;
            _sliderCardCnt.gameObject.SetActive(true);
            _btnLevelUp.gameObject.SetActive(true);

            int cost = GameUtils.GetGoldCostForUpgrade(userCardData.level, userCardData.rank);

            _txtCardCnt.text = string.Format("{0} <color=white>/ {1}</color>", userCardData.piece, GameUtils.GetNeedCardCountForUpgrade(userCardData.level));
            // For example, 6 of 10 pieces gives 0.6: a white fill and a grayed, inactive button.
            // 12 of 10 gives 1.2, which is clamped to 1 for the slider: a green fill and an active
            // button, unless gold is below the cost.
            float value = (float)userCardData.piece / (float)GameUtils.GetNeedCardCountForUpgrade(userCardData.level);
            _sliderCardCnt.value = (value > 1) ? 1 : value;
            if (value >= 1)
            {
                _imgSliderFill.color = Color.green;
                // The gray material is cleared first, then applied again only when gold is short.
                _btnLevelUp.image.material = null;

                if (cost > MNUserData.instance.gold)
                {
                    _btnLevelUp.image.material = MNRes.instance._grayMaterial;
                    isLevelUpButtonActive = false;
                }
            }
            else
            {
                _imgSliderFill.color = Color.white;

                _btnLevelUp.image.material = MNRes.instance._grayMaterial;
                isLevelUpButtonActive = false;
            }
            _txtBtnDesc.text = Util.GetThousandCommaText(cost);
        }
        else
        {
            // Without a gauge the flag is false, so OnClickLevelUp returns before sending
            // anything.
            isLevelUpButtonActive = false;
            _sliderCardCnt.gameObject.SetActive(false);
            _btnLevelUp.gameObject.SetActive(false);
        }

        // This must run before RefreshCharacterSkin, because it places the preview under heroRoot
        // and sets spineRoot and _trmUnitSpine.
        CreateETCSpine();

        // At the upgrade step of the tutorial, this sets up the buy step to point at the level-up
        // button and forces the tutorial forward.
        if (MNTutorial.instance.CheckTutorialCondition((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_UPGRADE))
        {
            MNTutorial.instance.SetDesc((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_BUY, this_tutorial_desc: MNSpecData.instance.GetText(360));
            MNTutorial.instance.SetTargetObj((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_BUY, target: _btnLevelUp.gameObject, isUITarget: TutorialTargetType.UI);
            MNTutorial.instance.SetMaskSizeAndAdjustVec((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_BUY, size: MNTutorial.SIZE_LARGE_BUTTON, maskAdjustVec: new Vector2(0.0f, 0.0f));
            MNTutorial.instance.SetArrowTargetObj((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_BUY, target: _btnLevelUp.gameObject, arrowAdjustVec: MNTutorial.ARROW_ADJUST_VEC_FROM_TOP, arrowAdjustVec_angle45up: MNTutorial.ARROW_SMALL_MOVE_FROM_TOP, eArrowDirection: ArrowDirection.Down, eArrowOrientation: ArrowOrientation.ToTop);
            CvsTutorial.instance.ForceGoNext();
        }

        RefreshCharacterSkin();
        RefreshStatText();
    }

    /// <summary>
    /// For non-General cards, every SkeletonGraphic under heroRoot is reinitialized to loop Idle
    /// with skin "0" + (rank index + 1); index 0 gives "01". The Transmuter receives the 1-based
    /// rank. Magic cards pass the 0-based index to UIMagic on the preview.
    /// </summary>
    private void RefreshCharacterSkin()
    {
        if (_cardData.type != eUnitType.General)
        {
            var boss = heroRoot.GetComponentsInChildren<SkeletonGraphic>();
            for (int i = 0; i < boss.Length; i++)
            {
                boss[i].enabled = true;
                boss[i].startingAnimation = eState.Idle.ToString();
                boss[i].startingLoop = true;
                boss[i].initialSkinName = "0" + (_rankToggleIndex + 1);
                boss[i].Initialize(true);
                boss[i].timeScale = 1;

                if (_cardData.eCard == eCard.Transmuter)
                {
                    spineRoot.GetComponent<UI_Transmuter>().Init(_rankToggleIndex + 1);
                }
            }
        }

        if (_cardData.type == eUnitType.Magic)
        {
            _trmUnitSpine.GetComponent<UIMagic>().Init(_rankToggleIndex);
        }
    }

    /// <summary>
    /// Only Unit cards react. The last SkeletonGraphic under the preview plays Attack once, and
    /// EndAttackSpine is subscribed to its Complete event.
    /// </summary>
    private void OnClickUnitAttackSpine()
    {
        if (_cardData.type == eUnitType.Unit)
        {
            unitSpineGraphic = _trmUnitSpine.GetComponentsInChildren<SkeletonGraphic>();
            for (int i = 0; i < unitSpineGraphic.Length; i++)
            {
                unitSpineGraphic[unitSpineGraphic.Length - 1].AnimationState.SetAnimation(0, "Attack", false);
                unitSpineGraphic[unitSpineGraphic.Length - 1].AnimationState.Complete += EndAttackSpine;
            }
        }
    }

    /// <summary>
    /// When the animation completes, this returns track 0 of the same graphic, stored by the last
    /// click, to a looping Idle.
    /// </summary>
    private void EndAttackSpine(TrackEntry trackEntry)
    {
        unitSpineGraphic[unitSpineGraphic.Length - 1].AnimationState.SetAnimation(0, "Idle", loop: true);
    }

    /// <summary>
    /// The rank index picks the multipliers: 0 keeps 1, 1 uses mergeStatPer2 and 2 uses
    /// mergeStatPer3. Element 0 is HP and element 1 is attack. The increase icons appear only for
    /// indexes 1 and 2.
    /// </summary>
    private void RefreshStatText()
    {
        increaseHPIcon.SetActive(false);
        increaseAttackIcon.SetActive(false);

        float hpMultiple = 1f;
        float attackMultiple = 1f;

        switch (_rankToggleIndex)
        {
            case 0:
                break;
            case 1:
                hpMultiple = _cardData.mergeStatPer2[0]; 
                attackMultiple = _cardData.mergeStatPer2[1];

                increaseHPIcon.SetActive(true);
                increaseAttackIcon.SetActive(true);
                break;
            case 2:
                hpMultiple = _cardData.mergeStatPer3[0];
                attackMultiple = _cardData.mergeStatPer3[1];

                increaseHPIcon.SetActive(true);
                increaseAttackIcon.SetActive(true);
                break;
        }
        // The base texts use level -1. The non-General branch below overwrites both. The
        // description gets the scaled attack: for example, attack 100 with multiplier 1.5 gives
        // 150.
        _txtDamage.text = Util.GetAttackLvUI(_cardData.index, -1, _disyplayDataType).ToString();
        _txtHp.text = Util.GetHpLv(_cardData.index, -1, false, _disyplayDataType).ToString();
        _txtCardDesc.text = Util.GetCardDesc(_cardData, (int)(Util.GetAttackLvUI(_cardData.index, -1, _disyplayDataType) * attackMultiple));

        if (_cardData.type == eUnitType.General)
        {
            _goInfoHero.SetActive(true);
            _goInfoCommon.SetActive(false);

            // SkPer3 is shown with a "sec" suffix.
            _txtSkillHeroSub.text = _cardData.SkPer3 + "sec";
            var watchtower = MNSpecData.instance.GetCardData(33);
            // Level 0 counts as level 1 in the skill formulas below.
            int tempLv = _userCardData.level;
            if (tempLv == 0)
                tempLv = 1;

            if (_cardData.eCard == eCard.Randolf)
            {
                // For Randolf the value is IptTime + (level - 1) * SkPer1; for example, IptTime 5,
                // SkPer1 0.5 and level 3 give 6.
                _txtSkillHero.text = string.Format(MNSpecData.instance.GetText(_cardData.eCard.ToString() + "_SkillDesc"), _cardData.IptTime + ((tempLv - 1) * _cardData.SkPer1));
            }
            else if (_cardData.eCard == eCard.Garon)
            {
                // Garon's text is used as-is, with no format arguments.
                _txtSkillHero.text = MNSpecData.instance.GetText(_cardData.eCard.ToString() + "_SkillDesc");
            }
            else
            {
                // Other heroes get IptTime and SkPer2 - (level - 1) * SkPer4; for example, SkPer2
                // 10, SkPer4 1 and level 4 give 7.
                _txtSkillHero.text = string.Format(MNSpecData.instance.GetText(_cardData.eCard.ToString() + "_SkillDesc"), _cardData.IptTime, _cardData.SkPer2 - ((tempLv - 1) * _cardData.SkPer4));
            }

            // Enemy cards use their own level; other cards pass -1. Attack speed comes from the
            // spec card fetched above.
            _txtHpTower.text = Util.GetHpLv(_cardData.index, _userCardData.isEnemy ? _userCardData.level : -1, false, _disyplayDataType).ToString();
            _txtAttackSpeedTower.text = watchtower.attackSpeed.ToString();
            _txtDamageTower.text = Util.GetAttackLvUI(_cardData.index, _userCardData.isEnemy ? _userCardData.level : -1, _disyplayDataType).ToString();

            Sprite herosprite = null;

            for (int i = 0; i < _sprSkillIconList.Length; i++)
            {
                if (_sprSkillIconList[i].name == "Skill_" + _cardData.eCard.ToString())
                {
                    herosprite = _sprSkillIconList[i];
                }
            }
            _imgSkillIcon.sprite = herosprite;

            // The tower talent text comes from the race's tower card: Orc uses OrcWatchtower,
            // Human uses CannonTower and Undead uses DarkPortal. Any other race uses the card
            // itself. Two nonzero skills are joined with ", "; a single one stands alone; when
            // both are zero the lookup key is "Skill_0".
            if (_cardData.race == eRace.Orc)
            {
                var card = MNSpecData.instance.GetCardData(eCard.OrcWatchtower);
                if (card.SkIdx1 != 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx1);
                }
                if (card.SkIdx2 != 0)
                {
                    if (card.SkIdx1 != 0)
                    {
                        _txtTowerTalent.text += ", " + MNSpecData.instance.GetText("Skill_" + card.SkIdx2);
                    }
                    else
                    {
                        _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx2);
                    }
                }
                if (card.SkIdx2 == 0 && card.SkIdx1 == 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx1);
                }
            }
            else if (_cardData.race == eRace.Human)
            {
                var card = MNSpecData.instance.GetCardData(eCard.CannonTower);
                if (card.SkIdx1 != 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx1);
                }
                if (card.SkIdx2 != 0)
                {
                    if (card.SkIdx1 != 0)
                    {
                        _txtTowerTalent.text += ", " + MNSpecData.instance.GetText("Skill_" + card.SkIdx2);
                    }
                    else
                    {
                        _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx2);
                    }
                }
                if (card.SkIdx2 == 0 && card.SkIdx1 == 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx1);
                }
            }
            else if(_cardData.race == eRace.Undead)
            {
                var card = MNSpecData.instance.GetCardData(eCard.DarkPortal);
                if (card.SkIdx1 != 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx1);
                }
                if (card.SkIdx2 != 0)
                {
                    if (card.SkIdx1 != 0)
                    {
                        _txtTowerTalent.text += ", " + MNSpecData.instance.GetText("Skill_" + card.SkIdx2);
                    }
                    else
                    {
                        _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx2);
                    }
                }
                if (card.SkIdx2 == 0 && card.SkIdx1 == 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + card.SkIdx1);
                }
            }
            else
            {
                if (_cardData.SkIdx1 != 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx1);
                }
                if (_cardData.SkIdx2 != 0)
                {
                    if (_cardData.SkIdx1 != 0)
                    {
                        _txtTowerTalent.text += ", " + MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx2);
                    }
                    else
                    {
                        _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx2);
                    }
                }
                if (_cardData.SkIdx2 == 0 && _cardData.SkIdx1 == 0)
                {
                    _txtTowerTalent.text = MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx1);
                }
            }
        }
        else
        {
            _goInfoHero.SetActive(false);
            _goInfoCommon.SetActive(true);

            // A rank above 0 on a non-Magic card wraps the value in the highlight color tag;
            // otherwise the tag is white. The scaled value is truncated to int.
            if (_rankToggleIndex > 0 && _cardData.type != eUnitType.Magic)
            {
                _txtHp.text = ("<color=#91F937>" + (int)(Util.GetHpLv(_cardData.index, _userCardData.isEnemy ? _userCardData.level : -1, false, _disyplayDataType) * hpMultiple) + ("</color>")).ToString();
            }
            else
            {
                _txtHp.text = ("<color=white>" + (int)(Util.GetHpLv(_cardData.index, _userCardData.isEnemy ? _userCardData.level : -1, false, _disyplayDataType) * hpMultiple) + ("</color>")).ToString();
            }

            if (_rankToggleIndex > 0 && _cardData.type != eUnitType.Magic)
                _txtDamage.text = ("<color=#91F937>" + (int)(Util.GetAttackLvUI(_cardData.index, _userCardData.isEnemy ? _userCardData.level : -1, _disyplayDataType) * attackMultiple) + ("</color>")).ToString();
            else
                _txtDamage.text = ("<color=white>" + (int)(Util.GetAttackLvUI(_cardData.index, _userCardData.isEnemy ? _userCardData.level : -1, _disyplayDataType) * attackMultiple) + ("</color>")).ToString();

            // The talent text is built the same way as the tower talent: "A, B", a single skill,
            // or "Skill_0" when both are zero.
            if (_cardData.SkIdx1 != 0)
            {
                _txtTalent.text = MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx1);
            }
            if (_cardData.SkIdx2 != 0)
            {
                if (_cardData.SkIdx1 != 0)
                {
                    _txtTalent.text += ", " + MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx2);
                }
                else
                {
                    _txtTalent.text = MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx2);
                }
            }
            if (_cardData.SkIdx2 == 0 && _cardData.SkIdx1 == 0)
            {
                _txtTalent.text = MNSpecData.instance.GetText("Skill_" + _cardData.SkIdx1);
            }

            _txtTargets.text = MNSpecData.instance.GetText(_cardData.targetPos.ToString());
            // An attackMaxCount of exactly 100 shows a text entry instead of the number.
            if (_cardData.attackMaxCount == 100)
            {
                _txtHitCount.text = MNSpecData.instance.GetText(509);
            }
            else
            {
                _txtHitCount.text = _cardData.attackMaxCount.ToString();
            }
            _txtRange.text = _cardData.attackRange.ToString();

            // Non-Magic cards show their speeds and the HP icon. Magic cards swap in the
            // base-attack icon and show dashes for speeds.
            if (_cardData.type != eUnitType.Magic)
            {
                _txtHitSpeed.text = _cardData.attackSpeed.ToString();
                _txtMoveSpeed.text = _cardData.moveSpeed.ToString();

                iconBaseAttack.SetActive(false);
                iconHp.SetActive(true);
            }
            else
            {
                iconBaseAttack.SetActive(true);
                iconHp.SetActive(false);

                // The option value is read as a percentage; for example, "150" becomes 1.5.
                float castleDmgMagical = float.Parse(MNSpecData.instance.GetOption(eOptionType.CastleDamMagic).option_value) * 0.01f;

                // Haste and Heal show dashes for both stats.
                if (_cardData.eCard == eCard.Haste || _cardData.eCard == eCard.Heal)
                {
                    _txtHp.text = "--";
                    _txtDamage.text = "--";
                }
                else
                {
                    // This always uses the Adventure type, whatever the display type. It computes
                    // attack * rank multiplier * castle ratio, rounds to 2 decimals, then
                    // truncates to int; for example, 200 * 1 * 1.5 gives 300. The value goes into
                    // _txtHp, whose row now shows the base-attack icon.
                    int copyAttack = (int)System.Math.Round(Util.GetAttackLvUI(_cardData.index, _userCardData.isEnemy ? _userCardData.level : -1, eInGameType.Adventure) * attackMultiple * castleDmgMagical, 2);
                    _txtHp.text = copyAttack.ToString();
                }


                _txtHitSpeed.text = "--";
                _txtMoveSpeed.text = "--";
            }
        }
    }

    /// <summary>
    /// heroRoot holds one preview, named "UI_" plus the card enum name. A child with a different
    /// name goes back to the pool, and a new one is popped under that key. A child with the same
    /// name is kept as it is. With no card data, any child is returned to the pool.
    /// </summary>
    private void CreateETCSpine()
    {
        Transform trn = heroRoot.transform;

        if (_cardData != null)
        {
            string spineFileName = _cardData.eCard.ToString();

            if (trn.childCount != 0
                && trn.GetChild(0).name != "UI_" + spineFileName)
            {
                MNObjectPool.Instance.PushToPool(trn.GetChild(0).name, trn.GetChild(0).gameObject, MNObjectPool.Instance.transform);
            }

            if (trn.childCount == 0)
            {
                GameObject etcObj = MNObjectPool.Instance.PopFromPool("UI_" + spineFileName);
                spineRoot = etcObj;
                if (_cardData.eCard == eCard.Transmuter)
                {
                    // The Transmuter preview gets the 1-based rank.
                    etcObj.GetComponent<UI_Transmuter>().Init(_rankToggleIndex + 1);
                }

                if (etcObj != null)
                {
                    Transform etcTrn = etcObj.transform;
                    // The object is renamed to the pool key, so the name check and the push back
                    // to the pool match next time.
                    etcTrn.name = "UI_" + spineFileName;
                    etcTrn.SetParent(trn);
                    // Placement depends on type: Generals are offset at full scale, Magic is
                    // lowered at half scale, and units are centered and start looping Idle.
                    if (_cardData.type == eUnitType.General)
                    {
                        etcTrn.localScale = new Vector3(1f, 1f, 1f);
                        etcTrn.localPosition = new Vector3(150f, -150f, 0f);
                    }
                    else if (_cardData.type == eUnitType.Magic)
                    {
                        etcTrn.localPosition = new Vector3(0, -40, 0);
                        etcTrn.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    }
                    else
                    {
                        etcTrn.localPosition = new Vector3(0, 0, 0);
                        etcTrn.localScale = new Vector3(1f, 1f, 1f);
                        var boss = etcTrn.GetComponentsInChildren<SkeletonGraphic>();
                        for (int i = 0; i < boss.Length; i++)
                        {
                            boss[i].enabled = true;
                            boss[i].startingAnimation = eState.Idle.ToString();
                            boss[i].startingLoop = true;
                            boss[i].Initialize(true);
                            boss[i].timeScale = 1;
                        }
                    }
                    // _trmUnitSpine changes only when a new preview is popped. A reused preview
                    // keeps the previous reference.
                    _trmUnitSpine = etcTrn;
                }
            }
        }
        else if (trn.childCount != 0)
        {
            if (trn.childCount != 0)
            {
                MNObjectPool.Instance.PushToPool(trn.GetChild(0).name, trn.GetChild(0).gameObject, MNObjectPool.Instance.transform);
            }
        }
    }

    public void OnClickLevelUp()
    {
        // The tutorial advances to the add step before the active check, so it moves on even when
        // the button is grayed.
        if (MNTutorial.instance.CheckTutorialCondition((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_BUY))
        {
            MNTutorial.instance.SetDesc((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_ADD, this_tutorial_desc: MNSpecData.instance.GetText(361));
            MNTutorial.instance.SetTargetObj((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_ADD, target: _btnAdd.gameObject, isUITarget: TutorialTargetType.UI);
            MNTutorial.instance.SetMaskSizeAndAdjustVec((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_ADD, size: MNTutorial.SIZE_LARGE_BUTTON, maskAdjustVec: new Vector2(0.0f, 0.0f));
            MNTutorial.instance.SetArrowTargetObj((int)TUTORIAL_TYPE.STRONGHOLD, (int)STRONGHOLD_STEP.STEP_SELECT_ADD, target: _btnAdd.gameObject, arrowAdjustVec: MNTutorial.ARROW_ADJUST_VEC_FROM_TOP, arrowAdjustVec_angle45up: MNTutorial.ARROW_SMALL_MOVE_FROM_TOP, eArrowDirection: ArrowDirection.Down, eArrowOrientation: ArrowOrientation.ToTop);
            CvsTutorial.instance.ForceGoNext();
        }
        // The flag comes from Init's gauge check: enough pieces and enough gold.
        if (!isLevelUpButtonActive)
            return;

        // The request gets an empty callback, and the queued packet is sent right away.
        MNNetwork.instance.Protocol_game_card_levelUp_Req(_userCardData, () => { });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// Shows the level-up effect and sound, then reruns Init with the stored type, gauge flag and
    /// callbacks. Init resets the rank toggle to 0. The deck canvas is updated only if one exists.
    /// </summary>
    public void RefreshCardInfo(UserCardData userCardData)
    {
        CreateLvUpEffect();
        MGSound.instance.playEff("tws_sfx_lobby_card_levelup");

        Init(userCardData, _disyplayDataType, _bGaugeActive, _useCardCallback, _removeCardCallback);

        if (CvsDeck.instance != null)
            CvsDeck.instance.RefreshCardInfo(userCardData);
    }
}
