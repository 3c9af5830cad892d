/*
 * Shows the challenge leaderboard for one difficulty mode: the player's own row sits above a
 * scroll view of ranked entries. Callers first set the default mode, which also unlocks Normal and
 * Hard and locks and hides Extream and Master. Picking an unlocked mode updates the title,
 * redraws, and requests that mode's ranking from the server. Drawing waits on _receivedRankData:
 * nothing is shown until the first response, after which each response redraws for the current
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChallengeRank : Popup
{
    #region Variable.

    [SerializeField] private Text _titleMode;
    [SerializeField] private ChallengeRankItem _myRankItem;
    [SerializeField] private ChallengeRankScrollView _rankScrollView;
    [SerializeField] private SelectModeButtons _modeSelectButtons;

    private eDifficultyMode _currentMode;
    /// <summary>
    /// Stays false until the first rank response; nothing in this class resets it, so later mode
    /// switches redraw the data already held until the new response lands.
    /// </summary>
    private bool _receivedRankData;

    #endregion

    #region Main.

    public override void Awake()
    {
        base.Awake();
        // Unsubscribed in OnDestroy so the buttons component keeps no handler pointing at a
        // destroyed popup.
        _modeSelectButtons.SelectModeDelegate += OnSelectMode;
        // Kept hidden until rank data exists; RefreshRank shows it.
        _myRankItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// 랭킹 데이터 수신완료.
    /// </summary>
    private void ResCompleteRankData()
    {
        _receivedRankData = true;
        // Draws for _currentMode as it is when the response arrives, which may differ from the
        // mode that was requested.
        RefreshRank(_currentMode);
    }

    #endregion

    #region Set.

    private void OnDestroy()
    {
        _modeSelectButtons.SelectModeDelegate -= OnSelectMode;
    }

    public void SetDefaultModeType(eDifficultyMode modeType)
    {
        _modeSelectButtons.LockMode(eDifficultyMode.Normal, false);
        _modeSelectButtons.LockMode(eDifficultyMode.Hard, false);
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
        // Clicks on locked modes are ignored completely: no mode change, no request.
        if (isLock)
        {
            return;
        }
        _currentMode = modeType;
        RefreshTitle(modeType);
        RefreshRank(modeType);
        UpdateData();
    }

    private void RefreshTitle(eDifficultyMode modeType)
    {
        if (modeType == eDifficultyMode.Normal)
        {
            // "challenge_070" is a format text whose slot is filled with the mode's name text; a
            // mode not listed here leaves the title unchanged.
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_004"));
        }
        else if (modeType == eDifficultyMode.Hard)
        {
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_005"));
        }
        else if (modeType == eDifficultyMode.Extream)
        {
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_006"));
        }
        else if (modeType == eDifficultyMode.Master)
        {
            _titleMode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_007"));
        }
    }
    private void RefreshRank(eDifficultyMode modeType)
    {
        if (!_receivedRankData)
        {
            return;
        }

        _myRankItem.gameObject.SetActive(true);
        // Both the own row and the list come from the shared leaderboard data in MNUserData;
        // modeType itself is not used for lookup.
        _myRankItem.SetData(GetCalibratedMyInfo());
        _rankScrollView.SetDataSource(MNUserData.instance._challengeInfo.leaderboard._rankItems);
    }

    public void UpdateData()
    {
        // Ready to update info(request to host)
        MNNetwork.instance.Protocol_challenge_rank_hof_Req((int)_currentMode, ResCompleteRankData);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    #endregion

    #region Get.

    /// <summary>
    /// 오류 교정
    /// </summary>
    /// <returns></returns>
    public ChallengeRankItem GetCalibratedMyInfo()
    {
        ChallengeRankItem originalMyrankItem = MNUserData.instance._challengeInfo.leaderboard._myRankItem;
        // ChallengeRankItem is a component and therefore a reference, so filling in a blank
        // nickname with the local one writes into the stored leaderboard entry itself.
        if (string.IsNullOrEmpty(originalMyrankItem.nickname))
        {
            originalMyrankItem.nickname = MNUserData.instance.nickname;
        }
        return originalMyrankItem;
    }

    #endregion
}
