/*
 * Lists every airship spec in a scroll view and reuses cells created on earlier enables. All cells
 * are hidden first. For each spec, the cell at the same position is reinitialised and shown, or a
 * new cell is created when the list is too short. Cells beyond the spec count stay hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupDispatchAirshipInfo : Popup
{
    [SerializeField] private CellAirshipInfo _cellPrefab;
    [SerializeField] private Transform _scrollViewContent;
    private List<CellAirshipInfo> _cellList = new List<CellAirshipInfo>();

    public override void OnEnable()
    {
        for (int i = 0; i < _cellList.Count; ++i)
        {
            _cellList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < MNSpecData.instance._specAirShipDataList.Count; ++i)
        {
            DspchAirshipData airShipData = MNSpecData.instance._specAirShipDataList[i];
            if (_cellList.Count <= i)
            {
                CellAirshipInfo cell = Instantiate(_cellPrefab);
                cell.transform.SetParent(_scrollViewContent);
                // Scale is reset after parenting so the content's scale is not carried into the
                // cell.
                cell.transform.localScale = Vector3.one;
                cell.Init(airShipData);
                cell.gameObject.SetActive(true);
                _cellList.Add(cell);
            }
            else
            {
                _cellList[i].Init(airShipData);
                _cellList[i].gameObject.SetActive(true);
            }
        }
    }
}
