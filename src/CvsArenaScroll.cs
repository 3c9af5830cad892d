/*
 * Vertical rank list built on DynamicVScrollView. Rows reach the public dataList either by parsing
 * a JSON response or by SpecArenaDommyData clearing and refilling the list directly. RefreshUI
 * then sets the item count, finds the local player's row and scrolls so that row is in view. init
 * must run before use, because Awake only records the static instance.
 */
using Mosframe;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CvsArenaScroll : DynamicVScrollView
{
    [SerializeField]
    public ScrollRect _scrollRect;
    [SerializeField]
    Text _txtNoRank;
    public static CvsArenaScroll instance = null;

    /// <summary>
    /// 마스터 리스트 
    /// </summary>
    public List<CopyArenaPveRankinfo> dataList = new List<CopyArenaPveRankinfo>();
    int _myRank = -1;
    /// <summary>
    /// Only stores the instance; base.Awake waits for init, which first resets totalItemCount and
    /// fetches the ScrollRect.
    /// </summary>
    protected override void Awake()
    {      
        instance = this;
    }
    public void init()
    {
        totalItemCount = 0;
        _scrollRect = this.GetComponent<ScrollRect>();
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
    }
    /// <summary>
    /// Json 데이터 파싱
    /// </summary>
    public void MasterLoadJsonArenaRank(string name)
    {
        CvsArena.instance._scdommyTierData._masterDataList.Clear();//티어를 올라갈 때 또 들어온 경우라서 클리어 시켜줌

        // Parsing runs only while dataList is empty, so a caller must clear it to load a new
        // response. Both lists receive the same row objects, so an edit through one shows in the
        // other.
        if (dataList.Count == 0)
        {
            CopyArenaPveRankMasterInfo rInfo = JsonUtility.FromJson<CopyArenaPveRankMasterInfo>(name);

            foreach (CopyArenaPveRankinfo r in rInfo.result.master_rank)
            {
                dataList.Add(r);
                CvsArena.instance._scdommyTierData._masterDataList.Add(r);
            }
        }
    }
    public void HofLoadJsonArenaRank(string name)
    {
        if (dataList.Count == 0)
        {
            CopyArenaPveRankMasterInfo rInfo = JsonUtility.FromJson<CopyArenaPveRankMasterInfo>(name);
            foreach (CopyArenaPveRankinfo r in rInfo.result.hof_rank)
                dataList.Add(r);
        }
    }

    public void NoRankText()
    {
        if (dataList.Count == 0)
        {
            _txtNoRank.gameObject.SetActive(true);
            _txtNoRank.text = "No Rank";
        }
        else
        {
            _txtNoRank.gameObject.SetActive(false);
        }
    }
    public void RefreshUI()
    {
        totalItemCount = dataList.Count;
        _myRank = -1;
        // The loop does not stop at a match, so with duplicate nicknames _myRank is the 1-based
        // position of the last match; it stays -1 when the player is absent.
        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].nickname.Equals(MNUserData.instance.nickname, System.StringComparison.CurrentCultureIgnoreCase))
                _myRank = i + 1;
        }
        refresh();
       
        // Coroutines cannot start on an inactive GameObject, so a hidden list keeps its current
        // scroll position.
        if (gameObject.activeSelf)
        {
            StartCoroutine(SetScrollVertical());
        }
    }
    IEnumerator SetScrollVertical()
    {
        // Waiting for end of frame lets refresh lay out the rows before the position is set.
        yield return new WaitForEndOfFrame();

        // Ranks 1 to 7 keep the list at the top (1 is the top). Deeper ranks scroll in proportion:
        // rank 40 of 100 rows gives 1 - 0.4 = 0.6.
        if (_myRank > 7)
        {
            float totalCount = (float)dataList.Count;
            float numberValue = (float)_myRank / totalCount;
            _scrollRect.verticalNormalizedPosition = 1 - numberValue;
        }
        else
        {
            _scrollRect.verticalNormalizedPosition = 1f;
        }
    }

}
