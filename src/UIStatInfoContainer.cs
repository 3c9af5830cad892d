/*
 * Binds the stat cells to one card: the unit type picks one of three serialized stat-type lists,
 * the first cells get those types and the rest are hidden. ShowAdditStatText clears any running
 * preview and then asks each active cell to show its upgrade delta, staggering them. Tab updates
 * re-run RefreshStat, which also merges pending deltas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIStatInfoContainer : MonoBehaviour, ITabChangeObserver
{
    [SerializeField] eStatType[] _generalStats;
    [SerializeField] eStatType[] _unitStats;
    [SerializeField] eStatType[] _magicStats;
    [SerializeField] UIStatInfoCell[] _statInfoCells;
    

    UserCardData _curUserCardData;
    CardBasic _curStatInfo;

    public void SetData(UserCardData userCardData, CardBasic statInfo)
    {
        _curUserCardData = userCardData;
        _curStatInfo = statInfo;

        ActivateStatCells();
    }

    /// <summary>
    /// Cells beyond the list's length are hidden; a list longer than _statInfoCells leaves its
    /// extra types without a cell.
    /// </summary>
    void ActivateStatCells()
    {
        eStatType[] currentStatType = GetCurrentStatType();

        for (var i = 0; i < _statInfoCells.Length; ++i)
        {
            if (i < currentStatType.Length)
            {
                _statInfoCells[i].gameObject.SetActive(true);
                _statInfoCells[i].SetCellType(_curUserCardData, _curStatInfo, currentStatType[i]);
                _statInfoCells[i].RefreshStat();
            }
            else
            {
                _statInfoCells[i].gameObject.SetActive(false);
            }
        }
    }

    void RefreshStatCells(int index)
    {
        eStatType[] currentStatType = GetCurrentStatType();

        for (var i = 0; i < currentStatType.Length; ++i)
        {
            _statInfoCells[i].RefreshStat();
        }
    }

    eStatType[] GetCurrentStatType()
    {
        // General and Strongpoint share one list; any other type returns null, and callers read
        // Length without a check.
        switch (_curStatInfo.type)
        {
            case eUnitType.General:
            case eUnitType.Strongpoint:
                return _generalStats;
            case eUnitType.Unit:
                return _unitStats;
            case eUnitType.Magic:
                return _magicStats;
            default:
                Debug.LogWarning("알 수 없는 스탯 타입");
                return null;
        }
    }

    public void HideAllAdditStatText()
    {
        // Passing true completes the sequences before killing them, so their completion callbacks
        // run first.
        DG.Tweening.DOTween.Kill(PopupCardInfo.ID_LVUP_SEQ, true);
        for (var i = 0; i < _statInfoCells.Length; ++i)
        {
            var cStat = GetCurrentStatType();
            if (i < cStat.Length)
                _statInfoCells[i].HideLvUpAddStat();
        }
    }

    public void ShowAdditStatText()
    {
        MovementEffects.Timing.KillCoroutines(PopupCardInfo.ID_LVUP_SEQ); // 레벨업추가스탯 연출 시작시 재정의
        HideAllAdditStatText();
        float refreshDelay = 0f;

        // 레벨업 후 추가 스탯을 연출
        foreach (var stat in _statInfoCells)
        {
            if (stat.gameObject.activeSelf == false)
                continue;

            // Only cells that scheduled a delta push the delay, e.g. deltas on the 2nd, 4th and
            // 5th active cells start at 0, 0.3 and 0.6 s.
            if (stat.ShowAdditStatWithDelay(refreshDelay))
                refreshDelay += .3f;
        }
    }

    public void OnDataUpdate(int index)
    {
        RefreshStatCells(index);
    }

    public void OnCardUpgrade()
    {
    }
}
