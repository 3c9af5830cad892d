/*
 * Represents one slice of the map-tool timeline. It holds the enemy cell views whose times fall in
 * that slice, positions them on the shared timeline map, and shows the enemy cost and the expected
 * user cost for the slice. Its range ends at time and starts at minTime, one timeline interval
 * earlier. Adds, edits and removals arrive through the MapToolTimeLine singleton, which also owns
 * the global enemy data list that RemoveAll keeps in step. Each change to the cell list ends with
 * RefreshCost so the labels stay current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapToolTimeInterval : MonoBehaviour
{
    public int _idx;
    public float time;
    public float size;
    /// <summary>
    /// Start of this interval's range, set by Init to time minus the timeline interval.
    /// CopyInterval uses the difference of two minTime values to shift copied enemies.
    /// </summary>
    public float minTime;
    public Text _txtUserCost;
    public Text _txtEnemyCost;
    public Text _txtTime;
    public Text _txtIdx;

    public GameObject enemyCell;

    /// <summary>
    /// Cell views currently placed in this interval. Their enemyData objects are also held in
    /// MapToolTimeLine._enemyDataList.
    /// </summary>
    public List<MapToolEnemyCell> _enemyCellList = new List<MapToolEnemyCell>();

    public void OnClickRemove()
    {
        RemoveAll();
    }

    public void CopyData(string str)
    {
        // Empty input is ignored, and any other non-numeric text makes int.Parse throw.
        if (str.Length == 0)
            return;

        int targetIdx = int.Parse(str);
        // Copying onto itself is refused because CopyInterval first clears the target with
        // RemoveAll, which would empty this list before it is read.
        if (_idx == targetIdx)
        {
            MNRes.instance.ShowSimpleAlert("같은 인덱스 입니다..", 1180f);
            return;
        }

        CopyToData(targetIdx);
    }

    public void CopyToData(int targetIdx)
    {
        MapToolTimeLine.instance.CopyInterval(this, targetIdx);
    }

    public void OnClickBtn()
    {
        MapToolEnemyInfo.instance.Init(this);
    }

    public void OnClickTimeMove()
    {
        // The pending-enemy snapshot is taken before the current time is rewound to this
        // interval's start, so replay from here can spawn the stored enemies again.
        MapToolTimeLine.instance.OnRecodingPlay();
        MNBattle.instance._curTime = minTime;
        MNBattle.instance.StopUpdate();
        MNBattle.instance.TestModeEnd();
    }

    public void Init(float time, float size, int idx)
    {
        _idx = idx;
        this.time = time;
        this.size = size;
        // With an interval of 10 and time 30 the range is 20 up to 30. MapToolTimeLine.instance
        // must already be set, which its Awake does before its Start creates intervals.
        minTime = time - MapToolTimeLine.instance._timeInterval;
        _txtTime.text = ((int)time).ToString();
        _txtIdx.text = "인덱스 : "+ idx.ToString();
    }

    public void RefreshEnemyCost()
    {
        int cost = 0;
        for (int i = 0; i < _enemyCellList.Count; i++)
        {
            // Three-star enemies count as 4 and all others as their star value, so stars 1, 2 and
            // 3 give 1 + 2 + 4 = 7.
            if (_enemyCellList[i].enemyData.star != 3)
            {
                cost += _enemyCellList[i].enemyData.star;
            }
            else
            {
                cost += 4;
            }

            
        }

        _txtEnemyCost.text = "적 코스트 : " + cost;
    }


    public void RefreshUserCost()
    {
        // Expected user cost is the number of draws that fit in one interval, and the first
        // interval also adds the starting hand.
        float originDrawDelay = Util.GetDrawDelay(MNUserData.instance.GetUserDeckData().slotList.Count);

        //초기 유저 덱 코스트 
        if (_idx == 0)
        {
            int originCardCount = MNUserData.instance.GetUserDeckData().slotList.Count;

            // An editor config draw count above zero replaces the deck size as the starting hand,
            // but only while a battle canvas exists.
            if (CvsBattle.instance != null && EditorGameConfig.Instance != null
                && EditorGameConfig.Instance._cardDrawCnt > 0)
            {
                originCardCount = EditorGameConfig.Instance._cardDrawCnt;
            }

            // For example, an interval of 10, a draw delay of 2.5 and 8 starting cards show 12.00.
            _txtUserCost.text = "유저 코스트 : " + (((MapToolTimeLine.instance._timeInterval / originDrawDelay) + originCardCount).ToString("N2"));
        }
        else
        {
            _txtUserCost.text = "유저 코스트 : " + ((MapToolTimeLine.instance._timeInterval / originDrawDelay).ToString("N2"));
        }
    }

    public void RefreshCost()
    {
        RefreshEnemyCost();
        RefreshUserCost();
    }


    public void RemoveAll()
    {
        for (int i = 0; i < _enemyCellList.Count; i++)
        {
            // Unity defers Destroy to the end of the frame, so the enemyData read on the next line
            // is still reachable. Removing it from the timeline list keeps both collections in
            // step.
            Destroy(_enemyCellList[i].gameObject);
            MapToolTimeLine.instance._enemyDataList.Remove(_enemyCellList[i].enemyData);
        }
            
        _enemyCellList.Clear();
        RefreshCost();
    }

    public void RemoveEnemyCell(MapToolEnemyCellData cellData)
    {
        // Find yields null for unknown data, so Remove does nothing and the Destroy is skipped.
        // The global data list is left to the caller.
        MapToolEnemyCell enemyCell = _enemyCellList.Find(x => x.enemyData == cellData);

        _enemyCellList.Remove(enemyCell);

        if(enemyCell != null)
            Destroy(enemyCell.gameObject);

        RefreshCost();
    }

    public void PushEnemyCell(MapToolEnemyCellData cellData)
    {
        GameObject cell = Instantiate(enemyCell);
        var cs = cell.GetComponent<MapToolEnemyCell>();

        var ts = cell.transform;
        ts.SetParent(MapToolTimeLine.instance._rtTimeLineMap);
        ts.localScale = new Vector3(1, 1, 1);
        cs.Init(cellData);

        // The x position is the time's share of the stage length across the map width: time 15 of
        // 60 on a 1000-wide map gives 250.
        float posX = (float)(cellData.time / MNBattle.instance._stageTime) * MapToolTimeLine.instance._rtTimeLineMap.sizeDelta.x;

        // Cells cycle through four rows before repeating. With a 30-high cell the rows sit at 70,
        // 40, 10 and -20, and the fifth cell goes back to 70.
        int multiIdx = _enemyCellList.Count % 4;
        ts.localPosition = new Vector2(posX,70f - (multiIdx*cs.rtCell.sizeDelta.y));

        cell.SetActive(true);
        _enemyCellList.Add(cs);

        RefreshCost();
    }

    public void RefreshEnemyCell(MapToolEnemyCellData cellData)
    {
        MapToolEnemyCell enemyCell = _enemyCellList.Find(x => x.enemyData == cellData);

        if (enemyCell == null)
            return;

        // Only x is recomputed. The cell keeps its row and stays in this interval's list even if
        // the new time falls in another interval.
        enemyCell.Init(cellData);

        float posX = (float)(cellData.time / MNBattle.instance._stageTime) * MapToolTimeLine.instance._rtTimeLineMap.sizeDelta.x;

        enemyCell.transform.localPosition = new Vector2(posX,enemyCell.transform.localPosition.y);
        RefreshCost();
    }
}
