/*
 * Runs the ability growth panel for one card. It holds the unspent point count and the points
 * allocated to each of two abilities in this session, drives two UICardGrowCell rows, and sends
 * save or full-reset requests over the network. SetData loads texts and icons into the cells, then
 * ResetContainer restores the saved state. Every write to PointLeft runs OnPointLeftChange, which
 * refreshes both cells and the glow effects. PointUsed switches between the save/undo buttons and
 * the reset-all button with its gold cost, and allocations change only local state until
 * OnClickSave sends them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class UICardGrowContainer : MonoBehaviour, ITabChangeObserver
{
    static readonly string LV_GROWTH = "LvGrowth_";

    [SerializeField]
    Text _txtPoint;

    [SerializeField]
    Text _txtResetcoin;

    [SerializeField]
    UICardGrowCell [] _cell;

    [SerializeField]
    Button _saveButton;

    [SerializeField]
    Button _resetButton;

    [SerializeField]
    Button _resetAllButton;

    [SerializeField]
    GameObject _borderGlowEffect;

    [SerializeField]
    GameObject[] _textGlowGO;

    [SerializeField]
    Animator _textGlowAnimator;

    // The point text's colour from the prefab, restored when points are left.
    Color _originalPointTxtColor;

    public CardBasic _statData;
    public UserCardData _userCardInfo;
    /// <summary>
    /// Points added to abilities 0 and 1 since the last reset; Save sends these increments, not
    /// total levels.
    /// </summary>
    private int [] abilLvArray = new int[2];
    int _pointLeft;
    /// <summary>
    /// Gold needed for a full reset, as last computed in Set_ResetCoin.
    /// </summary>
    int _resetCost;

    public int PointLeft
    {
        get
        {
            return _pointLeft;
        }

        // Private, so every change goes through the refresh in OnPointLeftChange.
        private set
        {
            _pointLeft = value;
            OnPointLeftChange();
        }
    }

    /// <summary>
    /// Receives the pending counts for both abilities after each accepted point.
    /// </summary>
    public Action<int, int> EventOnClickAbilPoint = null;

    public Action EventOnClickUndo = null;

    void Awake()
    {
        // Each cell gets its index, which selects ability_lv1 or ability_lv2 and LvAy1V or LvAy2V.
        _cell[0].SetParentContainter(this, 0);
        _cell[1].SetParentContainter(this, 1);
        _saveButton.onClick.AddListener(OnClickSave);
        _resetButton.onClick.AddListener(OnClickReset);
        _resetAllButton.onClick.AddListener(OnClickResetAll);
        _originalPointTxtColor = _txtPoint.color;
    }

    void OnEnable()
    {
        // Every enable switches to reset-all mode; with no card data yet, only the buttons are
        // switched.
        Set_ResetCoin(true);
    }

    public void SetData(UserCardData userCardData, CardBasic StatData)
    {
        // An inactive panel ignores the data entirely, so SetData must be called again once the
        // panel is shown.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        _userCardInfo = userCardData;
        _statData = StatData;
        PointLeft = _userCardInfo.point - _userCardInfo.point_use;

        abilLvArray[0] = 0;
        abilLvArray[1] = 0;

        string card = _statData.eCard.ToString();
        string LV_AY_LV_GROWTH = LV_GROWTH + card;

        // Texts LvGrowth_<card>1 to 4 hold the name and description format for ability 0, then for
        // ability 1.
        string[] bufferArray = new string[4];

        for (int i = 0; i < bufferArray.Length; i++)
        {
            bufferArray[i] = MNSpecData.instance.GetText(LV_AY_LV_GROWTH + (i + 1).ToString());
        }

        SkillInfo skillInfo = new SkillInfo(false);

        for (int i = 0; i < 2; i++)
        {
            // SkeletonWarrior's first description takes "1" as {0} and the value as {1}, the same
            // argument layout UICardGrowCell uses for it.
            if (i == 0 && _statData.eCard == eCard.SkeletonWarrior)
            {
                skillInfo.Ecard = _statData.eCard;
                skillInfo.Name = bufferArray[0];
                skillInfo.Description = string.Format(bufferArray[1], 1.ToString(), _statData.LvAy1V);
                skillInfo.DescriptionFormat = bufferArray[1];
                skillInfo.MergeLv = _statData.GetLvAbilMgIcon(0);
                skillInfo.IconIdx = _statData.LvAy1 - 1;
                _cell[0].SetInfo(skillInfo);
            }
            else
            {
                skillInfo.Ecard = _statData.eCard;
                skillInfo.Name = bufferArray[i * 2];
                skillInfo.Description = string.Format(bufferArray[i * 2 + 1], i == 0 ? _statData.LvAy1V : _statData.LvAy2V);
                skillInfo.DescriptionFormat = bufferArray[i * 2 + 1];
                skillInfo.MergeLv = _statData.GetLvAbilMgIcon(i);
                // Icon indexes are one-based in the card data.
                skillInfo.IconIdx = i == 0 ? _statData.LvAy1 - 1 : _statData.LvAy2 - 1;
                _cell[i].SetInfo(skillInfo);
            }
        }

        // Runs after the cells receive their info, so their levels and buttons show the saved
        // state.
        ResetContainer();
    }
   
    void PointTxtDoScaleEff(bool active)
    {
        if(active)
        {
            DOTween.Kill("POINT_TEXT_SCALE" + GetInstanceID());
            _txtPoint.transform.localScale = new Vector3(1f, 1f, 1f);
            Sequence seq = DOTween.Sequence();
            seq.SetId("POINT_TEXT_SCALE" + GetInstanceID()).SetLoops(-1, LoopType.Yoyo)
               .Append
               (
                   _txtPoint.transform.DOScale(1.2f, 0.5f)
               )
               .Append
               (
                   _txtPoint.transform.DOScale(1f, 0.5f)
               );
        }
        else
        {
            DOTween.Kill("POINT_TEXT_SCALE" + GetInstanceID());
            _txtPoint.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public bool OnClickAbil(int idx)
    {
        // The pulse is restarted on each click, replacing the running one.
        PointTxtDoScaleEff(PointLeft > 0);
        // With no points left nothing changes and the cell keeps its level. Trace with 1 point:
        // the pulse restarts, PointLeft drops to 0, and OnPointLeftChange then kills the pulse and
        // turns the text white.
        if (PointLeft <= 0)
        {
            return false;
        }
        _txtPoint.text = (--PointLeft).ToString();
        abilLvArray[idx] += 1;
        // Switches to save/undo mode and marks the card popup as having unsaved changes.
        PointUsed(true);
        if (EventOnClickAbilPoint != null) EventOnClickAbilPoint(abilLvArray[0], abilLvArray[1]);

        return true;
    }

    public void OnClickResetAll()
    {
        if (_userCardInfo == null)
        {
            return;
        }

        // The sound plays even when the gold check that follows fails.
        MGSound.instance.playEff("tws_sfx_lobby_card_skill_reset", 1f, false, -1f);

        if (_resetCost > MNUserData.instance.gold)
        {
            (MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge).Init(10502);
            return;
        }

        // 패킷 초기화작업은 무조건 서버 데이터센터에서 작업하는걸로 기획됨
        MNNetwork.instance.Protocol_game_card_abilityInit_Req(_userCardInfo.card_idx);
        // Sends the queued request; the server performs the reset.
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnClickSave()
    {
        if (_userCardInfo == null)
        {
            return;
        }

        MGSound.instance.playEff("tws_sfx_lobby_card_skill_save", 1f, false, -1f);

        // 패킷으로 저장
        MNNetwork.instance.Protocol_game_card_abilityUp_Req(_userCardInfo.card_idx, abilLvArray[0], abilLvArray[1], () =>
        {
        });
        // The request carries only the pending increments held in abilLvArray.
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnClickReset()
    {
        // The undo event fires before ResetContainer, which sets the same count again and clears
        // the pending allocations.
        PointLeft = _userCardInfo.point - _userCardInfo.point_use;

        if (EventOnClickUndo != null) EventOnClickUndo();

        ResetContainer();
    }

    public void OnClickContainerInfo()
    {
        MNUI.instance.OnActiveCommonPopup ( PopupIconType.Scroll,
                                            MNSpecData.instance.GetText( 1667 ),
                                            MNSpecData.instance.GetText( 1557 ),
                                            false,
                                            null
                                          );
    }

    public void RefreshContainer()
    {
        _txtPoint.text = PointLeft.ToString();
        PointTxtDoScaleEff(PointLeft > 0);
        _cell[0].RefreshInfo();
        _cell[1].RefreshInfo();
    }

    public void ResetContainer()
    {
        PointLeft = _userCardInfo.point - _userCardInfo.point_use;
        abilLvArray[0] = 0;
        abilLvArray[1] = 0;
        _cell[0].ResetInfo();
        _cell[1].ResetInfo();
        PointUsed(false);
        RefreshContainer();
    }

    public int GetCurrentAbilLv(int abilityIndex)
    {
        switch (abilityIndex)
        {
            case 0:
                return _userCardInfo.ability_lv1;
            case 1:
                return _userCardInfo.ability_lv2;
            default:
                Debug.LogWarning("Ability Upgrade Cell index Error");
                // Any other index returns -1, which a cell would then show as its level.
                return -1;
        }
    }

    public void OnPointLeftChange()
    {
        for (int i = 0; i < _cell.Length; i++)
        {
            _cell[i].RefreshInfo();
        }

        // Glow objects are switched on only when the border glow is off, so the animator is not
        // restarted on every point change.
        if (_pointLeft >= 1)
        {
            if (!_borderGlowEffect.activeSelf)
            {
                _borderGlowEffect.SetActive(true);
                _textGlowAnimator.enabled = true;

                foreach (GameObject go in _textGlowGO)
                {
                    go.SetActive(true);
                }
            }

            _txtPoint.color = _originalPointTxtColor;
        }
        else
        {
            _borderGlowEffect.SetActive(false);
            _textGlowAnimator.enabled = false;

            foreach (GameObject go in _textGlowGO)
            {
                go.SetActive(false);
            }

            _txtPoint.color = Color.white;

            if (DOTween.IsTweening("POINT_TEXT_SCALE" + GetInstanceID()))
            {
                DOTween.Kill("POINT_TEXT_SCALE" + GetInstanceID());
                _txtPoint.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        // Always hides reset-all. Callers that need it show it again afterwards, as ResetContainer
        // does through PointUsed(false).
        _resetAllButton.gameObject.SetActive(false);
    }

    public void PointUsed(bool isUsed)
    {
        // Writes a flag on the card popup singleton, so that popup must exist when this runs.
        PopupCardInfo.instance._bAbilityPointChanged = isUsed;
        _saveButton.interactable = isUsed;
        Set_ResetCoin(!isUsed);
    }

    public void Set_ResetCoin(bool active)
    {
        // Reset-all and the save/undo pair are never shown together.
        _resetAllButton.gameObject.SetActive(active);
        _saveButton.gameObject.SetActive(!active);
        _resetButton.gameObject.SetActive(!active);
        
        if (active)
        {
            // The cost is the points already spent times the option value; for example, 4 used
            // points at 500 gives 2000. A zero cost disables the button, and a cost above the
            // player's gold grays it.
            int reset_option = int.Parse(MNSpecData.instance.GetOption(eOptionType.CardAbilityResetCost).option_value);

            if (_userCardInfo != null)
            {
                _resetCost = _userCardInfo.point_use * reset_option;
                _resetAllButton.enabled = _resetCost == 0 ? false : true;
                _txtResetcoin.text = Util.GetThousandCommaText( _resetCost );
                _resetAllButton.image.material = _resetCost > MNUserData.instance.gold ? MNRes.instance._grayMaterial : null;
            }
        }
    }

    public void OnDataUpdate(int index)
    {
    }

    public void OnCardUpgrade()
    {
    }
}
