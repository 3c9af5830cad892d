/*
 * Shows the final outcome of a challenge and claims its reward when OK is pressed. Each time the
 * popup is enabled, Refresh fills the subtitle, difficulty label and icon, round, rank and reward
 * box from MNUserData. The popup therefore shows whatever challenge result is stored there at that
 * moment. Pressing OK queues a reward request and a fresh challenge info request, then sends the
 * first queued packet. When a reward exists, the info request is queued only from the reward
 * callback, after the reward box has been opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChallengeResult : Popup
{
    [SerializeField] private Text _subTitle;
    [SerializeField] private Text _level;
    [SerializeField] private Image _levelIcon;
    [SerializeField] private Text _roundNumber;
    [SerializeField] private Text _rank;
    [SerializeField] private Image _rewardBoxIcon;
    [SerializeField] private GameObject _noRewardIcon;
    [SerializeField] private Button _btnOk;

    public override void Awake()
    {
        base.Awake();
        // The listener is added once in Awake, so repeated enable cycles do not stack extra reward
        // requests on a single click.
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
        // Each setter reads MNUserData directly, so Refresh must run after the challenge result
        // has been stored there.
        SetSubTitle();

        SetLevelInfo();

        SetRoundNumber();

        SetMyRankInfo();

        SetRewardInfo();

    }

    void RequestReward()
    {
        Debug.Log("Request reward");
        // A reward index of zero or less means there is no box to open. The result request is
        // queued with no callback, and the info request is queued straight after it.
        if (MNUserData.instance._challengeInfo.finalResult.rwd_idx <= 0)
        {
            MNNetwork.instance.Protocol_challenge_result_reward_Req(null);
            MNNetwork.instance.Protocol_challenge_info_Req(CvsChallenge.instance.OnCompleteRcvChallengeInfo);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else
        {
            // With a reward, the info request waits for responseReward, so the box opens before
            // the challenge info is reloaded.
            MNNetwork.instance.Protocol_challenge_result_reward_Req(responseReward);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    void responseReward()
    {
        // Reads finalResult again after the reward response, using the same rwd_idx that chose
        // this branch.
        MNNetwork.instance.OpenRewardBox(MNUserData.instance._challengeInfo.finalResult.common_goods, MNUserData.instance._challengeInfo.finalResult.add_card, MNUserData.instance._challengeInfo.finalResult.rwd_idx);
        MNNetwork.instance.Protocol_challenge_info_Req(CvsChallenge.instance.OnCompleteRcvChallengeInfo);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    void SetSubTitle()
    {
        // Values 0 to 3 each pick one subtitle text. Any other value leaves the text from the
        // previous showing in place.
        if (MNUserData.instance._challengeInfo.state_result == 0)
        {
            _subTitle.text = MNSpecData.instance.GetText("challenge_071");
        }
        else if (MNUserData.instance._challengeInfo.state_result == 1)
        {
            _subTitle.text = MNSpecData.instance.GetText("challenge_072");
        }
        else if (MNUserData.instance._challengeInfo.state_result == 2)
        {
            _subTitle.text = MNSpecData.instance.GetText("challenge_073");
        }
        else if (MNUserData.instance._challengeInfo.state_result == 3)
        {
            _subTitle.text = MNSpecData.instance.GetText("challenge_074");
        }
    }

    void SetLevelInfo()
    {
        eDifficultyMode mode = MNUserData.instance._challSelectedMode;
        // Normal and any unlisted mode fall back to 115. For example, Hard sets 116, which GetText
        // then resolves.
        int textIndex = 115;
        switch (mode)
        {
            case eDifficultyMode.Hard:      textIndex = 116; break;
            case eDifficultyMode.Extream:   textIndex = 117; break;
            case eDifficultyMode.Master:    textIndex = 118; break;
        }
        _level.text = MNSpecData.instance.GetText(textIndex);

        // Mode minus one is appended as a number to form the sprite name.
        string txt = "img_icon_mode_0" + (int)(mode - 1);
        _levelIcon.sprite = ResourceLoader.LoadSprite(txt);
    }

    void SetRoundNumber()
    {
        int round = MNUserData.instance._challengeInfo.finalResult.rank_info.round;
        // A round of 0 is shown as a dash instead of "0". SetMyRankInfo applies the same rule to
        // the rank.
        if (round == 0)
        {
            _roundNumber.text = "-";
        }
        else
        {
            _roundNumber.text = round.ToString();
        }
    }

    void SetMyRankInfo()
    {
        int rank = MNUserData.instance._challengeInfo.finalResult.rank_info.rank;
        if (rank != 0)
        {
            _rank.text = rank.ToString();
        }
        else
        {
            _rank.text = "-";
        }
    }

    void SetRewardInfo()
    {
        int rewardIndex = MNUserData.instance._challengeInfo.finalResult.rwd_idx;
        // Uses the same threshold as RequestReward: an index of zero or below shows the no-reward
        // icon and hides the box.
        if (0 >= rewardIndex)
        {
            _noRewardIcon.SetActive(true);
            _rewardBoxIcon.gameObject.SetActive(false);
        }
        else
        {
            _noRewardIcon.SetActive(false);
            _rewardBoxIcon.gameObject.SetActive(true);

            eDifficultyMode mode = MNUserData.instance._challSelectedMode;

            SpecRewardBoxInfo info = MNSpecData.instance.GetSpecRewardBoxInfo(MNUserData.instance._challengeInfo.finalResult.rwd_idx);
            // The box sprite comes from the spec for rwd_idx, with the same second argument 3 that
            // the reward preview popup passes.
            _rewardBoxIcon.sprite = ResourceLoader.LoadBoxPartSprite(info.BoxImg, 3);
        }
    }
}
