/*
 * Builds the map-tool timeline and routes enemy data into the right time interval, with other
 * classes reaching it through the static instance set in Awake. On Start it lays out one
 * MapToolTimeInterval per step of _timeInterval across the stage length, and later placements,
 * removals and copies look up their interval by time. _enemyDataList holds the placed enemies, and
 * a snapshot copy of it is consumed during recorded playback. Each frame a time icon is placed
 * from the battle's current time; while not in play mode, clicking or dragging the icon writes the
 * time back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class MapToolTimeLine : MonoBehaviour
{
    public static MapToolTimeLine instance;

    /// <summary>
    /// Length of each interval in stage time. Interval layout, user cost and copy offsets all
    /// derive from it.
    /// </summary>
    public float _timeInterval = 10f;
    public Transform _tsCurTimeIcon;
    public RectTransform _rtTimeLineMap;
    public GameObject _goTimeInterval;
        
    public List<MapToolTimeInterval> timeIntervalList = new List<MapToolTimeInterval>();
    /// <summary>
    /// Enemies placed on the timeline. Entries added through PushEnemyData are also shown by a cell
    /// in the interval covering their time.
    /// </summary>
    public List<MapToolEnemyCellData> _enemyDataList = new List<MapToolEnemyCellData>();

    /// <summary>
    /// Working copy filled by OnRecodingPlay. Playback removes entries from it as they spawn,
    /// leaving _enemyDataList unchanged.
    /// </summary>
    public List<MapToolEnemyCellData> _tempEnemyDataList = new List<MapToolEnemyCellData>();

    private bool play = false;
    private Vector2 tempMousePos;
    public Text _txtCurTime;

    private MapToolTimeInterval curInterVal;

    public void RefreshCostUI()
    {
        for (int i = 0; i < timeIntervalList.Count; i++)
        {
            timeIntervalList[i].RefreshCost();
        }

    }

    public void ResetData()
    {
        for (int i = 0; i < timeIntervalList.Count; i++)
        {
            timeIntervalList[i].RemoveAll();
        }

        // Each RemoveAll already drops its own cells' data from this list, and clearing afterwards
        // empties it completely.
        _enemyDataList.Clear();
    }

    public void PointerDown (BaseEventData data)
    {
        if(MNMapTool.instance._eTestMode == eTestMode.Stop)
        {
            print(_rtTimeLineMap.InverseTransformPoint(Input.mousePosition));
            // The pressed point's world x is stored so PointMove can move the icon by the
            // difference from it.
            tempMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _tsCurTimeIcon.position = new Vector2(tempMousePos.x, _tsCurTimeIcon.position.y);
            UpdateCurTimeIconPs();
        }
    }
    public void PointMove(BaseEventData data)
    {
        if (MNMapTool.instance._eTestMode == eTestMode.Stop)
        {
            Vector3 currentMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // The icon moves by the change in world x since the last event rather than jumping to
            // the pointer, and then the reference point is updated.
            _tsCurTimeIcon.position = new Vector2(_tsCurTimeIcon.position.x + ((currentMousePos.x - tempMousePos.x)*1f), _tsCurTimeIcon.position.y);
            tempMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            UpdateCurTimeIconPs();
        }
    }

    public void RemoveEnemyCell(MapToolEnemyInfoCell infoCell)
    {
        // The interval is looked up from the enemy's time. If none covers it, the data stays in
        // both lists.
        MapToolTimeInterval interval = GetCurMapToolTimeInterval(infoCell._enemyData.time);

        if(interval != null)
        {
            interval.RemoveEnemyCell(infoCell._enemyData);
            _enemyDataList.Remove(infoCell._enemyData);
        }
    }

    MapToolTimeInterval GetCurMapToolTimeInterval(double time)
    {
        MapToolTimeInterval interval = null;

        // Returns the first interval whose end time is greater than the given time. With a
        // 10-second step, time 15 returns the interval ending at 20 (index 1), and time 20 goes to
        // the interval ending at 30 because ends are exclusive. A time at or past the last end
        // gives null.
        for (int i = 0; i < timeIntervalList.Count; i++)
        {
            var temp = timeIntervalList[i];
            if (interval == null)
            {
                if (temp.time > time)
                {
                    interval = temp;
                    break;
                }

                continue;
            }
            else
            {
                if(interval.time <= time && temp.time > time)
                {
                    interval = temp;
                    break;
                }
            }
        }

        return interval;
    }

    public void PushEnemyData(int idx = 0, int star = 0, float time = 0f, MapToolEnemyCellData data = null)
    {
        MapToolEnemyCellData cellData = new MapToolEnemyCellData();
        cellData.idx = idx;
        cellData.star = star;
        // Times are rounded to two decimals for the lookup.
        cellData.time = System.Math.Round(time, 2);

        // Passed data overrides the other parameters, but the passed object itself, with its
        // unrounded time, is what gets stored.
        if(data != null)
        {
            cellData.idx = data.idx;
            cellData.star = data.star;
            cellData.time = System.Math.Round(data.time, 2);
        }

        MapToolTimeInterval interval = GetCurMapToolTimeInterval(cellData.time);

        // Data whose time lies at or beyond the last interval's end is not added anywhere.
        if (interval != null)
        {
            if (data != null)
            {
                interval.PushEnemyCell(data);
                _enemyDataList.Add(data);
            }
            else
            {
                interval.PushEnemyCell(cellData);
                _enemyDataList.Add(cellData);
            }
        }

    }

    void CreateTimeIntervalLine()
    {
        float cur = 0f;
        // Width of one interval on the map, as its share of the stage length.
        var rectSize = _rtTimeLineMap.sizeDelta.x * (_timeInterval / MNBattle.instance._stageTime);

        int idx = 0;

        while (true)
        {
            cur += _timeInterval;

            float limit = cur / MNBattle.instance._stageTime;

            // Intervals are added until their end reaches 105% of the stage. Stage 60 with step 10
            // gives six intervals ending at 10 to 60, while stage 96 gets a tenth one ending at
            // 100, since 100/96 is below 1.05.
            if (limit >= 1.05f)
                break;

            float imgPos = _rtTimeLineMap.sizeDelta.x * limit;

            GameObject go = Instantiate(_goTimeInterval);

            var goTs = go.transform;
            goTs.SetParent(_goTimeInterval.transform.parent);
            goTs.GetComponent<RectTransform>().sizeDelta = new Vector2(rectSize, goTs.GetComponent<RectTransform>().sizeDelta.y);
            goTs.localScale = new Vector3(1, 1, 1);

            goTs.localPosition = new Vector2(imgPos, 0f);
            // Moving each interval to first sibling draws it behind elements created earlier under
            // the same parent.
            goTs.SetAsFirstSibling();

            var interval = goTs.GetComponent<MapToolTimeInterval>();
            interval.Init(cur,rectSize, idx);

            timeIntervalList.Add(interval);
            go.SetActive(true);
            idx++;
        }
    }


    public void CopyInterval(MapToolTimeInterval timeInterval, int targetIdx)
    {
        // Valid indices run from 0 to the interval count minus one.
        if(targetIdx < 0 || targetIdx > timeIntervalList.Count-1) {
            MNRes.instance.ShowSimpleAlert("인덱스를 잘못 입력하셨습니다.", 1180f);
            return;
        }
        timeIntervalList[targetIdx].RemoveAll();
        for (int j = 0; j < timeInterval._enemyCellList.Count; j++)
        {   
            var cell = timeInterval._enemyCellList[j];
            // Each enemy keeps its offset from its interval's start. Copying from an interval
            // starting at 10 to one starting at 30 moves an enemy at 14.5 to 34.5, and
            // PushEnemyData then places it in the target interval.
            PushEnemyData(cell.enemyData.idx,cell.enemyData.star,
                (float)(cell.enemyData.time - timeInterval.minTime + timeIntervalList[targetIdx].minTime));
        }
    }


    private void Awake()
    {
        // Set in Awake so intervals created in Start and other objects' Start methods can reach
        // it.
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        CreateTimeIntervalLine();
    }

    void UpdateCurTimePos()
    {
        float limit = MNBattle.instance._curTime / MNBattle.instance._stageTime;
        // Inverse of UpdateCurTimeIconPs: time 15 of 60 on a 1000-wide map puts the icon at 250.
        _tsCurTimeIcon.localPosition = new Vector3(_rtTimeLineMap.sizeDelta.x * limit, _tsCurTimeIcon.localPosition.y);
    }

    void UpdateCurTimeIconPs()
    {
        if(MNMapTool.instance._eTestMode != eTestMode.PlayMode) //재생중이 아닐때만 체크
        {
            // Icon x 250 on a 1000-wide map in a 60-second stage gives current time 15.
            MNBattle.instance._curTime = MNBattle.instance._stageTime * (_tsCurTimeIcon.localPosition.x / _rtTimeLineMap.sizeDelta.x);
            CvsBattle.instance.OnTimeUiUpdate(MNBattle.instance._curTime);
        }
    }

    public void OnRecodingPlay()
    {
        _tempEnemyDataList.Clear();
        // References are copied, so later edits to an entry's fields show in both lists, but
        // removals from the snapshot do not affect the original.
        _tempEnemyDataList.AddRange(_enemyDataList);
    }

    void UpdateRecodingPlay()
    {
        var tempCur = GetCurMapToolTimeInterval(MNBattle.instance._curTime);

        if (MNMapTool.instance._eTestMode == eTestMode.RecodingPlay)
        {

            for (int i = 0; i < _tempEnemyDataList.Count; i++)
            {
                var cell = _tempEnemyDataList[i];

                // Only entries at or after the current interval's start are spawned. Entries
                // before it stay in the snapshot instead of all spawning at once after a jump.
                if (tempCur.minTime <= cell.time)
                {
                    if (MNBattle.instance._curTime >= cell.time)
                    {
                        CvsBattleMapTool.instance._enemyTool.CreateEnemy(cell.idx, cell.star, true);
                        // Stepping i back after RemoveAt keeps the next entry, which shifted into
                        // slot i, from being skipped.
                        _tempEnemyDataList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Update runs every frame, so the icon follows _curTime whether playback advanced it or a
        // drag set it.
        UpdateCurTimePos();

        _txtCurTime.text = MNBattle.instance._curTime.ToString("N1");
    }
}
