using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The episode screen of the earlier stage flow (eCanavs.CvsStage): the level balls of the
/// episode and mode on view with the gauges between them, and the episode's three star reward
/// boxes and its all-clear box. A stage id is mode * 100000 + episode * 1000 + ball number
/// (the same layout as MNUserData.last_stage); the last ball is the bonus stage.
/// </summary>
public class CvsStage : FullScreen
{
    public static CvsStage instance;

    // The mode (1 normal .. 4 master) and the episode on view.
    public static int currentViewMode = 1;
    public static int currentViewEpisode = 1;

    // The stage just cleared, whose stars animate on the next refresh (0: none). The Temp copy is
    // the one whose gauge fills in.
    public static int newClearedLevel = 0;
    public static int newClearedLevelTemp = 0;

    public LevelBall[] levelBalls;
    // _rtGauge[n - 1] is the gauge from ball n to ball n + 1.
    public RectTransform[] _rtGauge;

    // The Star1, Star2 and Star3 boxes, in that order.
    public UIEpisodeRewardBox[] _starRewardBoxes;
    public UIEpisodeRewardBox allClearRewardBox;
    // Star count over the stars needed, one text per star box.
    public Text[] _txtStarReward;
    public Text _txtAllClear;

    // The steps run when the screen opens; a step that opens a popup, an effect or a tutorial
    // waits for it to call ContinueInitFlow.
    private const int INIT_FLOW_STEP_COUNT = 2;
    private int _initFlowStep = INIT_FLOW_STEP_COUNT;

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    void OnEnable()
    {
        _initFlowStep = 0;
        ContinueInitFlow();
    }

    /// <summary>
    /// Runs the opening steps that are still to come, up to the next one that has to wait.
    /// </summary>
    public void ContinueInitFlow()
    {
        while (_initFlowStep < INIT_FLOW_STEP_COUNT)
        {
            int step = _initFlowStep;
            _initFlowStep++;

            if (RunInitFlowStep(step))
            {
                return;
            }
        }
    }

    /// <summary>
    /// Returns true when the step has to wait for a popup.
    /// </summary>
    private bool RunInitFlowStep(int step)
    {
        switch (step)
        {
            case 0:
                // The level just cleared fills its gauge and shows its stars.
                newClearedLevelTemp = newClearedLevel;
                RefreshAll();
                return false;

            case 1:
                // The first clear of every stage of the mode opens the episode-open popup, which
                // goes on with the flow when it closes.
                if (MNUserData.instance.first_allclear == 1)
                {
                    MNUserData.instance.first_allclear = 0;
                    MNUI.instance.OnActiveCanvas(eCanavs.PopupEpisodeOpen, true);
                    return true;
                }
                return false;
        }

        return false;
    }

    public int GetStageId(int ballNumber)
    {
        return currentViewMode * 100000 + currentViewEpisode * 1000 + ballNumber;
    }

    public void RefreshAll()
    {
        for (int i = 0; i < levelBalls.Length; i++)
        {
            int stageId = GetStageId(i + 1);
            levelBalls[i].Refresh(stageId, () => OnClickLevelBall(stageId));
        }

        EpisodeRewardType[] starTypes = { EpisodeRewardType.Star1, EpisodeRewardType.Star2, EpisodeRewardType.Star3 };
        for (int i = 0; i < _starRewardBoxes.Length && i < starTypes.Length; i++)
        {
            _starRewardBoxes[i].Refresh(starTypes[i]);
        }

        allClearRewardBox.Refresh(GetAllClearRewardType());
    }

    /// <summary>
    /// The all-clear box of the mode on view.
    /// </summary>
    private EpisodeRewardType GetAllClearRewardType()
    {
        switch (currentViewMode)
        {
            case 2: return EpisodeRewardType.AllClear2;
            case 3: return EpisodeRewardType.AllClear3;
            case 4: return EpisodeRewardType.AllClear4;
        }
        return EpisodeRewardType.AllClear1;
    }

    /// <summary>
    /// Star box starIndex (0..2): stars gained over stars needed. starRewardIndex is the box's
    /// reward index, -1 once the box has been opened; the box itself shows that state.
    /// </summary>
    public void RefreshEpisodeText(int starIndex, int curStar, int needStar, int starRewardIndex)
    {
        _txtStarReward[starIndex].text = curStar + " / " + needStar;
    }

    public void RefreshAllClearText(string text)
    {
        _txtAllClear.text = text;
    }

    private void OnClickLevelBall(int stageId)
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");

        MNUserData.instance.OnClickStage(stageId);
        MNUI.instance.OnActiveCanvas(eCanavs.PopupGameStart, true);
    }
}
