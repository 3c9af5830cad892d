/*
 * Shows the final outcome of a challenge entry, all read from the user data's final result on
 * enable: result subtitle, difficulty level and icon, round reached, rank and reward box. The OK
 * button claims the reward. With no reward box, it queues the claim without a callback plus a
 * challenge info request. With a box, the reward box opens from the claim's response, and only
 * then is the info request queued. In both paths the challenge canvas receives the fresh info
 * through its completion callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 도전 모드 : 최종 참가 결과 팝업
/// </summary>
public class PopupChallengeResult : Popup
{
    public PopupChallengeResult()
    {
    }

    #region Variable.

    [SerializeField] Text _subTitle;
    [SerializeField] Text _level;
    [SerializeField] Text _roundNumber;
    [SerializeField] Text _rank;
    [SerializeField] GameObject _noRewardIcon;
    [SerializeField] Image _rewardBoxIcon;
    [SerializeField] Image _modeIcon;

    [SerializeField] Button _btnOk;
    #endregion

    public override void Awake()
    {
        base.Awake();
        _btnOk.onClick.AddListener(RequestReward);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Refresh();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public void Refresh()
    {
        SetSubTitle();
        SetLevelInfo();
        SetRoundNumber();
        SetMyRankInfo();
        SetRewardInfo();
    }

    private void RequestReward()
    {
        Debug.Log("Request reward");

        // rwd_idx at or below zero means no box. The claim is still sent, and the info request is
        // queued right behind it before the first packet goes out.
        if (MNUserData.instance._challengeInfo.finalResult.rwd_idx <= 0)
        {
            MNNetwork.instance.Protocol_challenge_result_reward_Req(null);
            MNNetwork.instance.Protocol_challenge_info_Req(CvsChallenge.instance.OnCompleteRcvChallengeInfo);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else
        {
            MNNetwork.instance.Protocol_challenge_result_reward_Req(responseReward);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    private void responseReward()
    {
        // Opens the box using the gold, jewel, energy and card amounts and box index from the
        // final result, then requests fresh challenge info.
        MNNetwork.instance.OpenRewardBox(
            MNUserData.instance._challengeInfo.finalResult.add_gold,
            MNUserData.instance._challengeInfo.finalResult.add_jewel,
            MNUserData.instance._challengeInfo.finalResult.add_energy,
            MNUserData.instance._challengeInfo.finalResult.add_card,
            MNUserData.instance._challengeInfo.finalResult.rwd_idx
            );
        MNNetwork.instance.Protocol_challenge_info_Req(CvsChallenge.instance.OnCompleteRcvChallengeInfo);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    private void SetSubTitle()
    {
        // state_result values 0 to 3 each pick a subtitle text; any other value leaves the
        // previous text in place.
        if (MNUserData.instance._challengeInfo.state_result == 0)
            _subTitle.text = MNSpecData.instance.GetText("challenge_071");
        else if (MNUserData.instance._challengeInfo.state_result == 1)
            _subTitle.text = MNSpecData.instance.GetText("challenge_072");
        else if (MNUserData.instance._challengeInfo.state_result == 2)
            _subTitle.text = MNSpecData.instance.GetText("challenge_073");
        else if (MNUserData.instance._challengeInfo.state_result == 3)
            _subTitle.text = MNSpecData.instance.GetText("challenge_074");
    }

    private void SetLevelInfo()
    {
        eDifficultyMode mode = MNUserData.instance._challSelectedMode;

        // Normal, and any mode missing from the switch, uses text 115; Hard, Extream and Master
        // use 116, 117 and 118.
        int specTxtIdx = 115;
        switch (mode)
        {
            case eDifficultyMode.Hard:
                specTxtIdx = 116;
                break;
            case eDifficultyMode.Extream:
                specTxtIdx = 117;
                break;
            case eDifficultyMode.Master:
                specTxtIdx = 118;
                break;
        }

        _level.text = MNSpecData.instance.GetText(specTxtIdx);

        // The sprite name is "img_icon_mode_0" followed by the mode's integer value minus one; for
        // example, a value of 3 gives "img_icon_mode_02".
        string spriteName = "img_icon_mode_0" + ((int)mode - 1);
        Sprite spr = ResourceLoader.LoadSprite(spriteName);
        // The mode icon field is optional; the sprite is loaded either way.
        if (_modeIcon != null)
            _modeIcon.sprite = spr;
    }

    private void SetRoundNumber()
    {
        int round = MNUserData.instance._challengeInfo.finalResult.rank_info.round;
        // A round of 0 is displayed as "-".
        if (round == 0)
            _roundNumber.text = "-";
        else
            _roundNumber.text = round.ToString();
    }

    private void SetMyRankInfo()
    {
        int rankNum = MNUserData.instance._challengeInfo.finalResult.rank_info.rank;
        if (rankNum != 0)
        {
            _rank.text = rankNum.ToString();
        }
        else
        {
            _rank.text = "-";
        }
    }

    private void SetRewardInfo()
    {
        // Uses the same no-reward test as RequestReward: zero or negative shows the no-reward
        // icon.
        int boxIdx = MNUserData.instance._challengeInfo.finalResult.rwd_idx; ;
        
        // No Reward
        if (boxIdx <= 0)
        {
            _noRewardIcon.SetActive(true);
            _rewardBoxIcon.gameObject.SetActive(false);
        }
        // Get Reward
        else
        {
            _noRewardIcon.SetActive(false);
            _rewardBoxIcon.gameObject.SetActive(true);

            eDifficultyMode mode = MNUserData.instance._challSelectedMode;

            SpecBoxInfo boxInfo = MNSpecData.instance.GetSpecBoxInfo(MNUserData.instance._challengeInfo.finalResult.rwd_idx);
            // The box sprite is loaded from the spec's BoxImg with part argument 3, the same call
            // the reward preview popup uses.
            _rewardBoxIcon.sprite = ResourceLoader.LoadBoxPartSprite(boxInfo.BoxImg, 3);
        }
    }
}
