/*
 * One row in the wave list, showing its wave number and holding that wave's enemy data. Clicks are
 * forwarded to the MapToolWaveInfo singleton by idx, which must equal the row's position in its
 * _cellList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;

public class MapToolWaveCell : MonoBehaviour 
{
    public int idx;

    public Text _txtIdx;
    public Button _btnRemove;

    public List<MapToolEnemyCellData> enemyCellDataList = new List<MapToolEnemyCellData>(); //순수 데이터 

    private void Awake() {
        _btnRemove.onClick.AddListener(OnClickRemove);
    }

    public void OnClickRemove()
    {
        MapToolWaveInfo.instance.RemoveCell(idx);
    }

    public void Init(int idx, List<MapToolEnemyCellData> cellDataList = null)
    {
        this.idx = idx;

        if(cellDataList != null)
        {
            // The list is kept by reference, so popup edits change the caller's list. A null
            // argument keeps the current list, which is how renumbering preserves it.
            enemyCellDataList = cellDataList;
        }

        _txtIdx.text = string.Format("{0} 번 웨이브", idx);
        gameObject.SetActive(true);
    }


    public void OnClickCell()
    {
        MapToolWaveInfo.instance.OnClickCell(idx);
    }
}
