/*
 * Shows the week of daily bonus cells and asks the server for the bonus state at most once per day
 * while the popup object lives. Enabling on the same day as the last load returns early and keeps
 * the existing cells. Otherwise the cells are hidden, a loading indicator appears, and the check
 * request's callback fills the cells from the spec list. Filling also saves the day in player
 * prefs under a key that includes cauid, then lets the tutorial react.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyBonusWeek : Popup
{
    public static PopupDailyBonusWeek instance;
    [SerializeField]
    public List<UIDailyBonusCell> _cellList = new List<UIDailyBonusCell>();

    public UIDailyBonusCell _dailyBonusCellObj;
    public GameObject _cellParentObj;
    public Text _txtRefreshTime;
    public GameObject _goBackGround;
    public GameObject _loadingRoot;

    private int _lastDay = 0;

    public override void Awake()
    {
        base.Awake();
        instance = this;
    }


    public override void OnEnable()
    {
        base.OnEnable();

        // A _lastDay of 0 means nothing has been loaded yet, so the first enable always sends a
        // request.
        if (_lastDay != 0)
        {
            if (_lastDay == Util.GetDayIdValue())
            {
                return;
            }
        }
        // The day is recorded before the request is sent, so another enable on the same day
        // returns early even while that request is still pending.
        _lastDay = Util.GetDayIdValue();
        for (int i = 0; i < _cellList.Count; ++i)
        {
            _cellList[i].gameObject.SetActive(false);
        }

        _loadingRoot.SetActive(true);
        MNNetwork.instance.Protocol_reward_daily_bonus_check_Req(() =>
        {
            CreateCells();
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    void CreateCells()
    {
        int nowDate = Util.GetDayIdValue();
        PlayerPrefEx.setInt("LastDailBonusShowTime" + MNUserData.instance.cauid, nowDate);

        _loadingRoot.SetActive(false);
        for (int i = 0; i < MNSpecData.instance._specDailyBonusList.Count; ++i)
        {
            // Only spec entries that have a prepared cell are shown. Extra specs are skipped, and
            // extra cells stay hidden.
            if (_cellList.IsSafeRange(i))
            {
                _cellList[i].gameObject.SetActive(true);
                _cellList[i].Init(MNSpecData.instance._specDailyBonusList[i]);
            }
        }

        if (TutorialManager.instance != null)
        {
            TutorialManager.instance.DailyPopupForcing();
        }
    }
}
