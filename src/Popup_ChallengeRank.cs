/*
 * Shows the challenge hall-of-fame ranking for a chosen difficulty. SetDefaultModeType sets up the
 * mode buttons so that only Normal and Hard are usable. Picking a mode updates the title, redraws
 * from the cached leaderboard once data has arrived, and requests that mode's ranking. The
 * response marks the data as received and redraws the player's own row and the scroll list from
 * MNUserData.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain value holder for one ranking row, filled through its constructor.
/// </summary>
public struct RankData
{
    public int Rank;
    public string Nick;
    public string representImage;
    public int FinalRound;
    public string ClearTime;
    public int WinCount;
    public int LoseCount;

    public RankData(int rank, string nick, string image, int finalRound, string clearTime, int win, int lose)
    {
        Rank = rank;
        Nick = nick;
        representImage = image;
        FinalRound = finalRound;
        ClearTime = clearTime;
        WinCount = win;
        LoseCount = lose;
    }
}

public class PopupChallengeRank : Popup
{
    [SerializeField]
    private Text       _titleMode;

    [SerializeField]
    private ModeSelectionButtons _modeSelectButtons;

    [SerializeField]
    private ChallengeRankScrollView _rankScrollView;

    [SerializeField]
    private ChallengeScrollUserItem _myRankItem;

    private eDifficultyMode _currentMode;

    /// <summary>
    /// Stays false until the first ranking response and never returns to false, so a later mode
    /// switch first redraws with the previous leaderboard until the new response arrives.
    /// </summary>
    private bool _receivedRankData = false;

    public override void Awake()
    {
        base.Awake();

        // Subscribed here and removed in OnDestroy so the buttons keep no handler for a destroyed
        // popup.
        _modeSelectButtons.SelectModeDelegate += OnSelectMode;
        _myRankItem.gameObject.SetActive(false);
    }

    private void ResCompleteRankData() 
    {
        _receivedRankData = true;
        RefreshRank(_currentMode);
    }

    private void OnDestroy()
    {
        _modeSelectButtons.SelectModeDelegate -= OnSelectMode;
    }

    public void SetDefaultModeType(eDifficultyMode modeType)
    {
        _modeSelectButtons.LockMode(eDifficultyMode.Normal, false);
        _modeSelectButtons.LockMode(eDifficultyMode.Hard, false);
        // Extream and Master are both locked and hidden, leaving Normal and Hard selectable.
        _modeSelectButtons.LockMode(eDifficultyMode.Extream, true);
        _modeSelectButtons.LockMode(eDifficultyMode.Master, true);
        
        _modeSelectButtons.HideMode(eDifficultyMode.Normal, false);
        _modeSelectButtons.HideMode(eDifficultyMode.Hard, false);
        
        _modeSelectButtons.HideMode(eDifficultyMode.Extream, true);
        _modeSelectButtons.HideMode(eDifficultyMode.Master, true);
        _modeSelectButtons.SetDefaultMode(modeType);

        _currentMode = modeType;
    }

    private void OnSelectMode(eDifficultyMode modeType, bool isLock) 
    {
        // Locked modes change nothing and send no request.
        if (isLock)
            return;

        _currentMode = modeType;
        RefreshTitle(modeType);
        RefreshRank(modeType);

        UpdateData();
    }

    private void RefreshTitle(eDifficultyMode modeType)
    {
        if (eDifficultyMode.Normal == modeType)
        {
            // Each branch fills the challenge_070 template with the name text of that difficulty.
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_004"));
        }
        else if (eDifficultyMode.Hard == modeType)
        {
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_005"));
        }
        else if (eDifficultyMode.Extream == modeType)
        {
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_006"));
        }
        else if (eDifficultyMode.Master == modeType)
        {
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_007"));
        }
    }

    private void RefreshRank(eDifficultyMode modeType)
    {

        // Nothing is drawn, and the player's own row stays hidden, until a ranking response has
        // arrived.
        if (_receivedRankData == false)
            return;

        _myRankItem.gameObject.SetActive(true);
        _myRankItem.SetData(GetCalibratedMyInfo());

        _rankScrollView.SetDataSource(MNUserData.instance._challengeInfo.leaderboard._rankItems);
    }

    public void UpdateData()
    {
        // The mode is sent as its integer value; ResCompleteRankData runs when the response
        // arrives.
        MNNetwork.instance.Protocol_challenge_rank_hof_Req((int)_currentMode, ResCompleteRankData);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public ChallengeRankItem GetCalibratedMyInfo() 
    {
        ChallengeRankItem myRankInfo = MNUserData.instance._challengeInfo.leaderboard._myRankItem;
        // When the leaderboard entry has no nickname, the returned item uses the user's own
        // nickname.
        if (string.IsNullOrEmpty(myRankInfo.nickname))
        {
            myRankInfo.nickname = MNUserData.instance.nickname;
        }
        return myRankInfo;
    }
}
