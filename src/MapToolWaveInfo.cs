/*
 * Manages the wave list and its edit popup. CreateWaveCell appends rows, RemoveCell deletes one
 * and renumbers the rest so each row's idx stays its list index, and OnClickCell opens the popup
 * for a row. The popup rebuilds one enemy info cell per data entry of the selected wave and edits
 * that wave's list directly. Wave time and HP are single fields fed by the input handlers and
 * shown again whenever the panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapToolWaveInfo : MonoBehaviour
{
    public static MapToolWaveInfo instance;

    public GameObject _goCellClone;
    public Transform tsCellRoot;

    public float waveTime = 0f;
    public float waveHp;
    public GameObject _popupWaveInfo;
    public Text _txtIdx;
    public Button _btnPopupClose;
    public Button _btnPopupAddUnit;

    public List<MapToolWaveCell> _cellList = new List<MapToolWaveCell>();

    public MapToolWaveCell _selectWaveCell;

    public GameObject enemyInfoCellClone;

    public List<MapToolEnemyInfoCell> _enemyInfoCellList = new List<MapToolEnemyInfoCell>();

    public Transform _popupCellRoot;

    public InputField _inputTime;
    public InputField _inputHp;


    private void OnEnable()
    {
        // The inputs are refilled from the stored values each time the panel is shown.
        _inputTime.text = waveTime.ToString();
        _inputHp.text = waveHp.ToString();

    }

    void RefreshPopupUI()
    {
        for (int i = 0; i < _enemyInfoCellList.Count; i++)
        {
            // Old popup cells are destroyed before rebuilding so the popup shows exactly the
            // selected wave's data.
            Destroy(_enemyInfoCellList[i].gameObject);
        }

        _enemyInfoCellList.Clear();
        CreatePopup();

        _txtIdx.text = string.Format("{0} 번 인덱스", _selectWaveCell.idx);
        _inputTime.text = waveTime.ToString();
        _inputHp.text = waveHp.ToString();
    }

    void CreateEnemyInfoCell(MapToolEnemyCellData data = null)
    {
        bool beDefaultData = true;

        // Without data, a default entry (idx 1, star 1, time 0) is made and added to the selected
        // wave. Existing data already belongs to that list and is not added again.
        if (data == null)
        {
            beDefaultData = false;
            data = new MapToolEnemyCellData();
            data.idx = 1;
            data.star = 1;
            data.time = 0;
        }

        GameObject obj = Instantiate(enemyInfoCellClone);
        obj.transform.SetParent(_popupCellRoot);

        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        obj.transform.localPosition = new Vector3(0, 0, 0);


        MapToolEnemyInfoCell cell = obj.GetComponent<MapToolEnemyInfoCell>();
        cell.wave = true;

        cell.Init(data);

        if (!beDefaultData)
        {
            _selectWaveCell.enemyCellDataList.Add(data);
        }
        _enemyInfoCellList.Add(cell);
    }

    public void RemovePopupCell(MapToolEnemyInfoCell cell)
    {
        // Removing the data from the wave and the cell from the popup together keeps the two in
        // step.
        _selectWaveCell.enemyCellDataList.Remove(cell._enemyData);
        _enemyInfoCellList.Remove(cell);
        Destroy(cell.gameObject);
    }

    void CreatePopup()
    {
        for (int i = 0; i < _selectWaveCell.enemyCellDataList.Count; i++)
        {
            CreateEnemyInfoCell(_selectWaveCell.enemyCellDataList[i]);
        }
    }

    void Awake()
    {
        instance = this;

        _btnPopupClose.onClick.AddListener(() => { _popupWaveInfo.SetActive(false); });
        _btnPopupAddUnit.onClick.AddListener(() => { CreateEnemyInfoCell(); });

        // The panel starts hidden once its buttons are wired, and OnEnable fills the inputs when
        // it is shown.
        gameObject.SetActive(false);
    }

    public void OnValueWaveTimeChange(string str)
    {
        // Empty text leaves the previous value, and non-numeric text makes float.Parse throw.
        if (str.Length == 0)
            return;

        waveTime = float.Parse(str);
    }

    public void OnValueWaveHpChange(string str)
    {
        if (str.Length == 0)
            return;

        waveHp = float.Parse(str);
    }

    public void OnClickCreateCell()
    {
        CreateWaveCell();
    }

    public void CreateWaveCell(int idx = -1, List<MapToolEnemyCellData> cellDataList = null )
    {
        if(idx == -1)
        {
            // The default index is the current count, so new rows are numbered 0, 1, 2 in order.
            idx = _cellList.Count;
        }

        Transform ts = Instantiate(_goCellClone).transform;
        ts.SetParent(tsCellRoot);
        ts.localScale = new Vector3(1, 1, 1);
        var mapToolWaveCell = ts.GetComponent<MapToolWaveCell>() ;
        mapToolWaveCell.Init(idx,cellDataList);

        _cellList.Add(mapToolWaveCell);
    }

    public void OnClickCell(int idx)
    {
        // idx is used as a list index, which holds because RefreshCell renumbers rows after every
        // removal.
        _selectWaveCell = _cellList[idx];
        _popupWaveInfo.SetActive(true);

        RefreshPopupUI();
    }

    public void RemoveAll()
    {
        // The counter is decremented and incremented each pass, so i stays 0 and the first row is
        // removed until the list is empty.
        for (int i = 0; i < _cellList.Count; i--,i++)
        {
            RemoveCell(i);
        }
    }

    public void RemoveCell(int idx)
    {
        var data = _cellList[idx];
        _cellList.Remove(data);
        Destroy(data.gameObject);
        // Renumbering keeps idx equal to list position: removing row 1 of rows 0, 1, 2 turns the
        // old row 2 into row 1.
        RefreshCell();
    }

    void RefreshCell()
    {
        for (int i = 0; i < _cellList.Count; i++)
        {
            // Init without a list keeps each row's enemy data and only updates its number and
            // label.
            _cellList[i].Init(i);
        }
    }

}
