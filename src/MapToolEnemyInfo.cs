/*
 * Popup of editable rows, one for each enemy spawn of a timeline slot. Init keeps the slot and
 * opens the popup, and Refresh rebuilds the rows from the slot's _enemyCellList. MapToolTimeLine
 * holds the spawns, so adding, editing or removing a spawn goes through it first. Then the rows
 * are rebuilt, or the single row is dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map tool's popup for one timeline slot: a row for each enemy spawn in the slot, where
/// spawns are edited, added (at the slot's start) or removed.
/// </summary>
public class MapToolEnemyInfo : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; rows call back through it to Refresh and RemoveCell.
    /// </summary>
    public static MapToolEnemyInfo instance;

    public GameObject _goPopup;
    public Text _txtTitle;
    public Transform _tsCellRoot;
    public GameObject _goCellClone;
    public Button _btnAdd;
    public Button _btnClose;

    private MapToolTimeInterval _interval;
    private List<MapToolEnemyInfoCell> _cellList = new List<MapToolEnemyInfoCell>();

    void Awake()
    {
        instance = this;

        _btnAdd.onClick.AddListener(OnClickAdd);
        _btnClose.onClick.AddListener(() => { _goPopup.SetActive(false); });
    }

    /// <summary>
    /// Opens the popup for the slot.
    /// </summary>
    public void Init(MapToolTimeInterval interval)
    {
        _interval = interval;
        _goPopup.SetActive(true);
        // Bounds are cut to whole seconds: minTime 12.5 and time 20 give "12 ~ 20".
        _txtTitle.text = string.Format("{0} ~ {1}", (int)interval.minTime, (int)interval.time);
        Refresh();
    }

    /// <summary>
    /// Rebuilds the rows from the slot's spawns.
    /// </summary>
    public void Refresh()
    {
        // Old rows are destroyed first, or every Refresh would stack another set.
        for (int i = 0; i < _cellList.Count; i++)
        {
            Destroy(_cellList[i].gameObject);
        }
        _cellList.Clear();

        // With no slot opened yet, Refresh leaves the list empty.
        if (_interval == null)
            return;

        for (int i = 0; i < _interval._enemyCellList.Count; i++)
        {
            CreateCell(_interval._enemyCellList[i].enemyData);
        }
    }

    public void OnClickAdd()
    {
        if (_interval == null)
            return;

        MapToolEnemyCellData data = new MapToolEnemyCellData();
        data.idx = 0;
        data.star = 1;
        data.time = _interval.minTime;

        MapToolTimeLine.instance.PushEnemyData(data: data);
        Refresh();
    }

    public void RemoveCell(MapToolEnemyInfoCell cell)
    {
        MapToolTimeLine.instance.RemoveEnemyCell(cell);
        // Only this row goes; the other rows stay without a rebuild.
        _cellList.Remove(cell);
        Destroy(cell.gameObject);
    }

    private void CreateCell(MapToolEnemyCellData data)
    {
        GameObject obj = Instantiate(_goCellClone);
        obj.transform.SetParent(_tsCellRoot);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(true);

        MapToolEnemyInfoCell cell = obj.GetComponent<MapToolEnemyInfoCell>();
        // False makes the row's edits and removal go to the timeline and this popup, not the wave
        // popup.
        cell.wave = false;
        cell.Init(data);
        _cellList.Add(cell);
    }
}
