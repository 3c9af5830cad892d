/*
 * Shows one row of the card stat panel: a title and icon from keys built from the stat type and
 * unit type, and a number from the matching CardBasic field. For an upgrade preview,
 * ShowAdditStatWithDelay compares that field with PopupCardInfo.instance._upgradedStatInfo and,
 * after a delay, counts a separate delta text up from 0. LevelUpSequence, reached directly or
 * through RefreshStat, counts the delta back down while the main number climbs by the same amount,
 * then hides it. _bIsShowingAddStat and the delta text's active state mark a pending delta; every
 * sequence is tagged PopupCardInfo.ID_LVUP_SEQ so they can be killed together.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIStatInfoCell : MonoBehaviour
{
    [SerializeField] Text _txtTitle;
    [SerializeField] Text _txtStatNum;
    [SerializeField] Text _txtAddStatNum;
    [SerializeField] Image _iconImage;

    eStatType _statType;
    CardBasic _statInfo;
    UserCardData _userCardInfo;
    /// <summary>
    /// Length in seconds of every count-up and count-down tween.
    /// </summary>
    static readonly float _tweeningDuration = 0.3f;
    bool _bIsShowingAddStat;
    /// <summary>
    /// Delay stored by ShowAdditStatWithDelay; it postpones the count-up tweens and, through
    /// RefreshStat, the merge into the main number.
    /// </summary>
    float _refreshDelay;

    /// <summary>
    /// Re-enabling always starts with no delta shown, dropping any pending one.
    /// </summary>
    void OnEnable()
    {
        _bIsShowingAddStat = false;
        _txtAddStatNum.gameObject.SetActive(false);
    }

    public void SetCellType(UserCardData userCardInfo, CardBasic statInfo, eStatType statType)
    {
        // A shown delta survives rebinding only when the same card index is set again; any other
        // card, or the first binding, hides it.
        bool bContinueLvUpSeq = false;
        if (_userCardInfo != null && _bIsShowingAddStat == true && _userCardInfo.card_idx == userCardInfo.card_idx)
            bContinueLvUpSeq = true;

        _userCardInfo = userCardInfo;
        _statInfo = statInfo;
        _statType = statType;

        // 스탯 이름
        var statusTextIdStr = $"statuspopup_{_statType.ToString()}{GetUnitTypeSuffix()}";
        // Keys combine stat type and suffix, e.g. HP on a General card gives statuspopup_HP_tower;
        // the icon key takes the suffix only for General cards, so a Magic card's HP icon key is
        // icon_status_HP.
        var _iconSpriteStr = $"icon_status_{_statType.ToString()}{(_statInfo.type == eUnitType.General ? GetUnitTypeSuffix() : "")}";
        _iconImage.sprite = MNRes.instance.GetUiSprite(_iconSpriteStr);
        _txtTitle.text = MNSpecData.instance.GetText(statusTextIdStr);

        _txtAddStatNum.gameObject.SetActive(bContinueLvUpSeq);
    }

    private string GetUnitTypeSuffix()
    {
        // Critical stats share one key for every unit type.
        if (_statType == eStatType.CriticalDamage ||
            _statType == eStatType.CriticalRate)
        {
            return "";
        }

        // Strongpoint and any other type fall to the default and get no suffix.
        switch (_statInfo.type)
        {
            case eUnitType.Unit:
                return "";
            case eUnitType.General:
                return "_tower";
            case eUnitType.Magic:
                return "_magic";
            default:
                return "";
        }
    }

    public void RefreshStat()
    {
        // While a delta is visible the number is not rewritten here; LevelUpSequence merges it in
        // with the stored delay instead.
        if (_txtAddStatNum.IsActive())
        {
            LevelUpSequence(_refreshDelay); // 강화모드에서 최종 스탯을 호출했을때..
            return;
        }

        switch (_statType)
        {
            case eStatType.HP:
            // AttackToTower shows the same hp field as HP.
            case eStatType.AttackToTower:
                _txtStatNum.text = _statInfo.hp.ToString();
                break;
            case eStatType.AttackDamage:
            case eStatType.AttackHeal:
                // The Haste card always shows 0 attack.
                if (_statInfo.eCard == eCard.Haste)
                    _txtStatNum.text = 0.ToString();
                else
                    _txtStatNum.text = _statInfo.attack.ToString();
                break;
            case eStatType.AttackSpeed:
                _txtStatNum.text = _statInfo.attackSpeed.ToString();
                break;
            case eStatType.MoveSpeed:
                _txtStatNum.text = _statInfo.moveSpeed.ToString();
                break;
            case eStatType.Target:
                _txtStatNum.text = MNSpecData.instance.GetText(_statInfo.targetPos.ToString());
                break;
            case eStatType.AttackRange:
                _txtStatNum.text = _statInfo.detectRange.ToString();
                break;
            case eStatType.SummonTime:
                // Shows a constant 1 whatever the card, followed by a looked-up text in smaller
                // type.
                _txtStatNum.text = $"{1} <size=17>{MNSpecData.instance.GetText(381)}</size>";
                break;
            case eStatType.SummonRange:
                _txtStatNum.text = _statInfo.summonRange.ToString();
                break;
            case eStatType.TargetCount:
                // Magic cards read TgtCnt, other types attackMaxCount; a count of exactly 100 is
                // shown as a looked-up text instead of the number.
                if (_statInfo.type != eUnitType.Magic)
                    _txtStatNum.text = _statInfo.attackMaxCount == 100 ? MNSpecData.instance.GetText(509) : _statInfo.attackMaxCount.ToString();
                else
                    _txtStatNum.text = _statInfo.TgtCnt == 100 ? MNSpecData.instance.GetText(509) : _statInfo.TgtCnt.ToString();
                break;
            case eStatType.UnitCount:
                _txtStatNum.text = _statInfo.summonCount.ToString();
                break;

            case eStatType.CriticalDamage:
                // The size-17 percent suffix is markup that LevelUpSequence cuts at the first '<'
                // before parsing.
                _txtStatNum.text = $"{_statInfo.criticalDamage.ToString()}<size=17> {"%"}</size>";
                break;
            case eStatType.CriticalRate:
                _txtStatNum.text = $"{_statInfo.criticalRate.ToString()}<size=17> {"%"}</size>";
                break;
            case eStatType.CastingSpeed:
                _txtStatNum.text = "1";
                break;
            case eStatType.CastingDuration:
                // A zero duration is shown as a dash.
                _txtStatNum.text = _statInfo.IptTime != 0 ? _statInfo.IptTime.ToString() : "-";
                break;
            case eStatType.EffectiveArea:
                _txtStatNum.text = _statInfo.IptZone.ToString();
                break;
        }
    }

    /// <summary>
    /// Computes the delta as upgraded value minus current value, e.g. hp 120 upgraded to 150 gives
    /// 30, and hands it to ShowAdditStat. Returns true only when a nonzero delta was scheduled;
    /// Target, SummonTime, CastingSpeed and TargetCount on a General card always return false.
    /// </summary>
    public bool ShowAdditStatWithDelay(float refreshDelay)
    {
        // Stored for the tweens built by IncreaseAddStatText and for a later RefreshStat.
        _refreshDelay = refreshDelay;
        PopupCardInfo cardInfo = PopupCardInfo.instance;
        int addStat = 0;
        float fAddStat = 0;

        switch (_statType)
        {
            case eStatType.HP:
            case eStatType.AttackToTower:
                addStat = cardInfo._upgradedStatInfo.hp - _statInfo.hp;
                return ShowAdditStat(addStat);

            case eStatType.AttackDamage:
            case eStatType.AttackHeal:
                addStat = cardInfo._upgradedStatInfo.attack - _statInfo.attack;
                return ShowAdditStat(addStat);

            case eStatType.AttackSpeed:
                // The difference is held in a float, so overload resolution picks the float
                // ShowAdditStat and its one-decimal tween.
                fAddStat = cardInfo._upgradedStatInfo.attackSpeed - _statInfo.attackSpeed;
                return ShowAdditStat(fAddStat);

            case eStatType.MoveSpeed:
                fAddStat = cardInfo._upgradedStatInfo.moveSpeed - _statInfo.moveSpeed;
                return ShowAdditStat(fAddStat);

            case eStatType.AttackRange:
                fAddStat = cardInfo._upgradedStatInfo.detectRange - _statInfo.detectRange;
                return ShowAdditStat(fAddStat);

            case eStatType.SummonRange:
                fAddStat = cardInfo._upgradedStatInfo.summonRange - _statInfo.summonRange;
                return ShowAdditStat(fAddStat);

            case eStatType.TargetCount:
                // Only Unit and Magic cards have a delta for target count.
                if (_statInfo.type == eUnitType.Unit)
                {
                    addStat = cardInfo._upgradedStatInfo.attackMaxCount - _statInfo.attackMaxCount;
                    return ShowAdditStat(addStat);
                }
                if (_statInfo.type == eUnitType.Magic)
                {
                    addStat = cardInfo._upgradedStatInfo.TgtCnt - _statInfo.TgtCnt;
                    return ShowAdditStat(addStat);
                }
                return false;
            case eStatType.UnitCount:
                addStat = cardInfo._upgradedStatInfo.summonCount - _statInfo.summonCount;
                return ShowAdditStat(addStat);

            case eStatType.CriticalDamage:
                fAddStat = cardInfo._upgradedStatInfo.criticalDamage - _statInfo.criticalDamage;
                return ShowAdditStat(fAddStat);
            case eStatType.CriticalRate:
                fAddStat = cardInfo._upgradedStatInfo.criticalRate - _statInfo.criticalRate;
                return ShowAdditStat(fAddStat);

            case eStatType.CastingDuration:
                fAddStat = cardInfo._upgradedStatInfo.IptTime - _statInfo.IptTime;
                return ShowAdditStat(fAddStat);

            case eStatType.EffectiveArea:
                fAddStat = cardInfo._upgradedStatInfo.IptZone - _statInfo.IptZone;
                return ShowAdditStat(fAddStat);
        }
        return false;
    }

    bool ShowAdditStat(float addStat)
    {
        // A zero delta hides the text and clears the flag, and the false result keeps the
        // container from adding a stagger step for this cell.
        if (addStat == 0)
        {
            _bIsShowingAddStat = false;
            _txtAddStatNum.gameObject.SetActive(_bIsShowingAddStat);
            return false;
        }
        else
        {
            _bIsShowingAddStat = true;
            // The delta is passed through Util.Round with 2 before tweening, while the tween's
            // label formatter rounds with 1.
            IncreaseAddStatText(Util.Round(addStat, 2));
            return true;
        }
    }

    bool ShowAdditStat(int addStat)
    {
        if (addStat == 0)
        {
            _bIsShowingAddStat = false;
            _txtAddStatNum.gameObject.SetActive(_bIsShowingAddStat);
            return false;
        }
        else
        {
            _bIsShowingAddStat = true;
            IncreaseAddStatText(addStat);
            return true;
        }
    }

    // 시작시 초기화
    public void HideLvUpAddStat()
    {
        _bIsShowingAddStat = false;
        _txtAddStatNum.gameObject.SetActive(_bIsShowingAddStat);
    }

    /// <summary>
    /// Builds a sequence that waits _refreshDelay, shows the delta text if the flag is still set,
    /// then punches its scale by 1.35 for 0.2 s while counting 0 up to the delta over 0.3 s.
    /// </summary>
    void IncreaseAddStatText(int addStat)
    {
        float coinSoundTimer = 0f;
        Sequence showAddStatSeq = DOTween.Sequence().SetDelay(_refreshDelay).SetId(PopupCardInfo.ID_LVUP_SEQ);
        showAddStatSeq.AppendCallback(() => { _txtAddStatNum.gameObject.SetActive(_bIsShowingAddStat); });
        showAddStatSeq.Append(_txtAddStatNum.transform.DOPunchScale(Vector3.one * 1.35f, 0.2f, 1, 1).SetId(ButtonLevelup.ID_CONFIRM_MODE));
        // Join starts the count together with the punch rather than after it.
        showAddStatSeq.Join(_txtAddStatNum.DOTextInt(0, addStat, _tweeningDuration).SetEase(Ease.Linear).SetId(PopupCardInfo.ID_LVUP_SEQ)
            .OnUpdate(() =>
            {
                // Sound is throttled by accumulated frame time: at 60 fps (about 0.0167 s a frame)
                // the check first passes on the 4th update, then on every 3rd.
                if (coinSoundTimer > 0.035f)
                {
                    MGSound.instance.playEff("tws_sfx_lobby_all_count", 0.5f);
                    coinSoundTimer = 0f;
                }

                coinSoundTimer += Time.deltaTime;
            })
        );
    }

    void IncreaseAddStatText(float addStat)
    {
        float coinSoundTimer = 0f;
        Sequence showAddStatSeq = DOTween.Sequence().SetDelay(_refreshDelay).SetId(PopupCardInfo.ID_LVUP_SEQ);
        showAddStatSeq.AppendCallback(() => { _txtAddStatNum.gameObject.SetActive(_bIsShowingAddStat); });
        showAddStatSeq.Append(_txtAddStatNum.transform.DOPunchScale(Vector3.one * 1.35f, 0.2f, 1, 1).SetId(ButtonLevelup.ID_CONFIRM_MODE));
        // Same sequence as the int overload; each update shows the value through Util.Round(it,
        // 1).
        showAddStatSeq.Join(_txtAddStatNum.DOTextFloat(0, addStat, _tweeningDuration, (it => Util.Round(it, 1).ToString())).SetEase(Ease.Linear).SetId(PopupCardInfo.ID_LVUP_SEQ)
            .OnUpdate(() => {
                if (coinSoundTimer > 0.035f)
                {
                    MGSound.instance.playEff("tws_sfx_lobby_all_count", 0.5f);
                    coinSoundTimer = 0f;
                }

                coinSoundTimer += Time.deltaTime;
            })
        );
    }

    /// <summary>
    /// Moves a pending delta into the main number: both texts are parsed back, then over 0.3 s the
    /// delta counts to 0 while the stat counts up by it, e.g. delta 30 and stat 120 end as 0 and
    /// 150. On completion the delta text is hidden and the flag cleared.
    /// </summary>
    public void LevelUpSequence(float startDelay)
    {
        // Nothing to merge unless a delta was shown and its text is active in the hierarchy.
        if (_bIsShowingAddStat == false)
            return;

        if (_txtAddStatNum.gameObject.activeInHierarchy == false)
            return;

        float coinSoundTimer = 0f;
        switch (_statType)
        {
            case eStatType.HP:
            case eStatType.AttackDamage:
            case eStatType.AttackToTower:
            case eStatType.AttackHeal:
            case eStatType.TargetCount:
            case eStatType.UnitCount:
                {
                    // TryParse leaves 0 in either value when its text is not a plain integer.
                    int.TryParse(_txtAddStatNum.text, out int nStartAddStat);
                    int.TryParse(_txtStatNum.text, out int nStartStat);

                    Sequence seq = DOTween.Sequence().SetDelay(startDelay).SetId(PopupCardInfo.ID_LVUP_SEQ);
                    seq.Append(_txtAddStatNum.DOTextInt(nStartAddStat, 0, _tweeningDuration).SetEase(Ease.Linear));
                    seq.Join(_txtStatNum.DOTextInt(nStartStat, nStartStat + nStartAddStat, _tweeningDuration));
                    seq.OnUpdate(() =>
                    {
                        if (coinSoundTimer > 0.035f)
                        {
                            MGSound.instance.playEff("tws_sfx_lobby_all_count", 0.5f);
                            coinSoundTimer = 0f;
                        }

                        coinSoundTimer += Time.deltaTime;
                    });
                    seq.SetEase(Ease.Linear);
                    seq.OnComplete(() =>
                    {
                        _txtAddStatNum.gameObject.SetActive(false);
                        _bIsShowingAddStat = false;
                    });
                    break;
                }

            case eStatType.AttackSpeed:
            case eStatType.MoveSpeed:
            case eStatType.AttackRange:
            case eStatType.SummonRange:
            case eStatType.CriticalDamage:
            case eStatType.CriticalRate:
            case eStatType.CastingDuration:
            case eStatType.EffectiveArea:
            // The int path above covers exactly the stats whose deltas ShowAdditStatWithDelay
            // computes as int; the rest, and any other type, count with floats.
            default:
                {
                    float.TryParse(_txtAddStatNum.text, out float fStartAddStat);
                    // Percent stats carry a trailing markup suffix, which is cut off before parsing
                    // and added back while the number runs.
                    bool bIsPercent = _statType == eStatType.CriticalDamage || _statType == eStatType.CriticalRate;
                    string statText = _txtStatNum.text;
                    int markupIdx = statText.IndexOf('<');
                    if (bIsPercent && markupIdx >= 0)
                        statText = statText.Substring(0, markupIdx);
                    float.TryParse(statText, out float fStartStat);

                    // e.g. a stat text of 12.5 with the percent suffix and a delta of 2.5: the
                    // suffix is cut, 12.5 parses, and the stat counts to 15 with the suffix
                    // restored on each update.
                    Sequence seq = DOTween.Sequence().SetDelay(startDelay).SetId(PopupCardInfo.ID_LVUP_SEQ);
                    seq.Append(_txtAddStatNum.DOTextFloat(fStartAddStat, 0f, _tweeningDuration, (it => Util.Round(it, 1).ToString())).SetEase(Ease.Linear));
                    seq.Join(_txtStatNum.DOTextFloat(fStartStat, fStartStat + fStartAddStat, _tweeningDuration, (it => Util.Round(it, 1).ToString() + (bIsPercent ? $"<size=17> {"%"}</size>" : ""))));
                    seq.OnUpdate(() =>
                    {
                        if (coinSoundTimer > 0.035f)
                        {
                            MGSound.instance.playEff("tws_sfx_lobby_all_count", 0.5f);
                            coinSoundTimer = 0f;
                        }

                        coinSoundTimer += Time.deltaTime;
                    });
                    seq.SetEase(Ease.Linear);
                    seq.OnComplete(() =>
                    {
                        _txtAddStatNum.gameObject.SetActive(false);
                        _bIsShowingAddStat = false;
                    });
                    break;
                }
        }
    }
}
