/*
 * Represents one episode reward box on the stage canvas: an all clear box, the bonus stage box or
 * one of three star boxes. Refresh stores the type and runs SetBoxData, which reads the current
 * user and spec episodes to fill star counts, the box index and a Disable, Enable or Rewarded
 * state. The text, image and button steps then use those values. OnClickOpen ignores rewarded
 * boxes, shows box info for a disabled all clear box, and stops an enabled all clear box when no
 * blank slot exists. Otherwise it requests the episode reward and sends it. The reward callback
 * either starts a box effect and refreshes this box, or refreshes the whole stage canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIEpisodeRewardBox : MonoBehaviour
{
    /// <summary>
    /// The reward image is set to this size of 90 by 81 before the star types may replace it with
    /// the sprite's native size.
    /// </summary>
    private static readonly Vector2 SIZE_DEFAULT_BOX;

    [SerializeField] private EpisodeRewardType _rewardType;
    [SerializeField] private Image _rewardImg;
    [SerializeField] private Button _btnOpen;
    [SerializeField] private GameObject _checkImgObj;
    [SerializeField] private GameObject _glowImgObj;

    /// <summary>
    /// The state starts at None, which RefreshImage does not handle and OnClickOpen sends down its
    /// request path, until SetBoxData replaces it.
    /// </summary>
    private RewardState _rewardState = RewardState.None;

    // Filled by SetBoxData from the user and spec episode.
    public int boxIndex;
    /// <summary>
    /// curStar and needStar decide between Disable and Enable through curStar &gt;= needStar, and
    /// both are also sent to the stage canvas text.
    /// </summary>
    public int curStar;
    public int needStar;
    public int starRewardIndex;
    public int starRewardType;

    static UIEpisodeRewardBox()
    {
        SIZE_DEFAULT_BOX = new Vector2(90.0f, 81.0f);
    }

    // Event Handler
    void Awake()
    {
        _btnOpen.onClick.AddListener(OnClickOpen);
    }

    public void Refresh(EpisodeRewardType rewardType)
    {
        _rewardType = rewardType;

        // SetBoxData must run first, because RefreshText and RefreshImage read the fields and
        // state it sets.
        SetBoxData();
        RefreshText();
        RefreshImage();
        RefreshButton();
    }

    // 버튼 조작
    private void RefreshButton()
    {
    }

    // 이미지
    private void RefreshImage()
    {
        // Box art is loaded first. A star box may overwrite it with the coin or jewel icon, and a
        // star type that is neither 1 nor 2 keeps the box art but at native size. All clear and
        // bonus boxes stay at 90 by 81.
        SpecBoxInfo sbInfo = MNSpecData.instance.GetSpecBoxInfo(boxIndex);

        if (sbInfo != null)
            _rewardImg.sprite = ResourceLoader.LoadBoxSpriteForEffect(sbInfo.BoxImg, false);

        // Default size
        _rewardImg.rectTransform.sizeDelta = SIZE_DEFAULT_BOX;

        // Only the star branches read se, so star boxes need a current spec episode.
        SpecEpisode se = MNSpecData.instance.GetCurrentSpecEpisode();

        // Coin
        if (_rewardType == EpisodeRewardType.Star1)
        {
            if (se.Star1Type == 1)
            {
                _rewardImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_coin);
            }

            // 보석
            else if (se.Star1Type == 2)
            {
                _rewardImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_jewel);
            }
            _rewardImg.SetNativeSize();
        }
        else if (_rewardType == EpisodeRewardType.Star2)
        {
            if (se.Star2Type == 1)
            {
                _rewardImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_coin);
            }

            // 보석
            else if (se.Star2Type == 2)
            {
                _rewardImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_jewel);
            }
            _rewardImg.SetNativeSize();
        }
        else if (_rewardType == EpisodeRewardType.Star3)
        {
            if (se.Star3Type == 1)
            {
                _rewardImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_coin);
            }

            // 보석
            else if (se.Star3Type == 2)
            {
                _rewardImg.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_jewel);
            }
            _rewardImg.SetNativeSize();
        }

        // Rewarded boxes show the check and are dimmed to half brightness. Enable shows the glow.
        // None changes neither object nor the color.
        if (_rewardState == RewardState.Disable)
        {
            _glowImgObj.SetActive(false);
            _checkImgObj.SetActive(false);
            _rewardImg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else if (_rewardState == RewardState.Enable)
        {
            _glowImgObj.SetActive(true);
            _checkImgObj.SetActive(false);
            _rewardImg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else if (_rewardState == RewardState.Rewarded)
        {
            _glowImgObj.SetActive(false);
            _checkImgObj.SetActive(true);
            _rewardImg.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        }
    }

    // 텍스트
    private void RefreshText()
    {
        // A rewarded star box sends -1 instead of its reward index. All clear boxes send text such
        // as 4 / 6, and the bonus box sends no text.
        int starRewardIdx = this.starRewardIndex;
        if (_rewardState == RewardState.Rewarded)
        {
            starRewardIdx = -1;
        }

        switch (_rewardType)
        {
            case EpisodeRewardType.AllClear1:
            case EpisodeRewardType.AllClear2:
            case EpisodeRewardType.AllClear3:
            case EpisodeRewardType.AllClear4:
                CvsStage.instance.RefreshAllClearText(curStar + " / " + needStar);
                break;

            case EpisodeRewardType.Star1:
                CvsStage.instance.RefreshEpisodeText(0, curStar, needStar, starRewardIdx);
                break;

            case EpisodeRewardType.Star2:
                CvsStage.instance.RefreshEpisodeText(1, curStar, needStar, starRewardIdx);
                break;

            case EpisodeRewardType.Star3:
                CvsStage.instance.RefreshEpisodeText(2, curStar, needStar, starRewardIdx);
                break;
        }
    }

    public void SetBoxData()
    {
        // curStar is reset on each call, so a missing user episode or stage leaves 0 and not the
        // previous value.
        curStar = 0;
        UserEpisode ue = MNUserData.instance.GetCurrentUserEpisode();

        // All Clear
        if (_rewardType >= EpisodeRewardType.AllClear1 && _rewardType <= EpisodeRewardType.AllClear4)
        {
            if (ue != null)
            {
                curStar = ue.stage_total;
            }

            // All clear boxes always need 6, counted from stage_total. Example: stage_total 6
            // gives Enable, and allclear == 1 turns that into Rewarded.
            needStar = 6;

            SpecEpisode se = MNSpecData.instance.GetCurrentSpecEpisode();
            if (se != null)
                boxIndex = se.AllCIndex;

            _rewardState = RewardState.Disable;

            if (curStar >= needStar)
                _rewardState = RewardState.Enable;

            if (ue != null && ue.allclear == 1 && _rewardType >= EpisodeRewardType.AllClear1 && _rewardType <= EpisodeRewardType.AllClear4)
            {
                _rewardState = RewardState.Rewarded;
            }
        }
        // Bonus stage
        else if (_rewardType == EpisodeRewardType.Bonus)
        {
            // The bonus box uses box index 0 when a spec episode exists and compares the bonus
            // stage's clear value with 1. A clear of 1 gives Enable, and ue.bonus == 1 turns that
            // into Rewarded.
            _rewardState = RewardState.Disable;

            SpecEpisode se = MNSpecData.instance.GetCurrentSpecEpisode();
            if (se != null)
                boxIndex = 0;

            needStar = 1;
            UserStage us = MNUserData.instance.GetUserStageInfo(GameUtils.GetCurrentBonusLevelIndex());

            if (us != null)
            {
                curStar = us.clear;
            }

            if (curStar >= needStar)
                _rewardState = RewardState.Enable;

            int bonusIdx = 0;
            if (ue != null)
            {
                bonusIdx = ue.bonus;
            }

            if (bonusIdx == 1)
            {
                _rewardState = RewardState.Rewarded;
            }
        }
        else
        {
            // Star boxes compare star_total with the StarN threshold, and both boxIndex and
            // starRewardIndex come from the same StarNIndex field. Example: star_total 7 against
            // Star2 of 6 gives Enable unless ue.star2 is 1. Without a spec episode, needStar, the
            // indexes and the state keep their previous values.
            if (ue != null)
            {
                curStar = ue.star_total;
            }

            // 주어지는 box index
            SpecEpisode se = MNSpecData.instance.GetCurrentSpecEpisode();
            if (se != null)
            {
                switch (_rewardType)
                {
                    case EpisodeRewardType.Star1:
                        {
                            needStar = se.Star1;
                            boxIndex = se.Star1Index;
                            starRewardType = se.Star1Type;
                            starRewardIndex = se.Star1Index;
                        }
                        break;

                    case EpisodeRewardType.Star2:
                        {
                            needStar = se.Star2;
                            boxIndex = se.Star2Index;
                            starRewardType = se.Star2Type;
                            starRewardIndex = se.Star2Index;
                        }
                        break;

                    case EpisodeRewardType.Star3:
                        {
                            needStar = se.Star3;
                            boxIndex = se.Star3Index;
                            starRewardType = se.Star3Type;
                            starRewardIndex = se.Star3Index;
                        }
                        break;
                }

                _rewardState = RewardState.Disable;

                if (curStar >= needStar)
                    _rewardState = RewardState.Enable;

                if (ue != null)
                {
                    // star1
                    if (ue.star1 == 1 && _rewardType == EpisodeRewardType.Star1)
                        _rewardState = RewardState.Rewarded;

                    // star2
                    if (ue.star2 == 1 && _rewardType == EpisodeRewardType.Star2)
                        _rewardState = RewardState.Rewarded;

                    // star3
                    if (ue.star3 == 1 && _rewardType == EpisodeRewardType.Star3)
                        _rewardState = RewardState.Rewarded;
                }
            }
        }
    }

    // 서버에 보상 정보 요청
    public void OnClickOpen()
    {
        // Rewarded boxes return at once. Disabled boxes never send a request; of those, only all
        // clear boxes open the box info popup with this box's index and type.
        Debug.Log("OnClickOpen");
        if (_rewardState == RewardState.Rewarded)
        {
            Debug.Log("Rewarded");
            return;
        }
        else if (_rewardState == RewardState.Disable)
        {
            Debug.Log("disable");
            if (_rewardType >= EpisodeRewardType.AllClear1 && _rewardType <= EpisodeRewardType.AllClear4)
            {
                DoAfterProtocol();
            }
            return;
        }
        else
        {
            // 모험의 강화상자 레벨보상(슬롯풀)이 슬롯의 ALLCLEAR보상만 받을 수 있음.
            int index = MNUserData.instance.GetBlankSlotIdx();

            // For all clear boxes, a blank slot index of -1 shows an alert and stops. Star and
            // bonus boxes skip this check.
            if (_rewardType >= EpisodeRewardType.AllClear1 && _rewardType <= EpisodeRewardType.AllClear4
                && index == -1)
            {
                MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(518));
                return;
            }
        }

        // Only the gold and jewel positions are set before the episode reward request, with
        // DoAfterProtocolEpisodeReward as its callback, and the send of the first queued packet.
        MNNetwork.instance.SetGoodsGoldPos(_rewardImg.transform.position);
        MNNetwork.instance.SetGoodsJewelPos(_rewardImg.transform.position);
        MNNetwork.instance.Protocol_reward_episode_Req(_rewardType, DoAfterProtocolEpisodeReward);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    private void DoAfterProtocol()
    {
        PopupEpisodeRewardBoxInfo.boxIndex = boxIndex;
        PopupEpisodeRewardBoxInfo.episodeRewardType = _rewardType;
        MNUI.instance.OnActiveCanvas(eCanavs.PopupEpisodeRewardBoxInfo, true);
    }

    // 보상 상자 오픈 시나리오 처리
    private void DoAfterProtocolEpisodeReward()
    {
        Debug.Log(">> DoAfterProtocolEpisodeReward");
        // newClearedLevel is zeroed on every reward result, before the branch.
        CvsStage.newClearedLevel = 0;

        // 모험의 강화상자 레벨보상(슬롯풀)
        if (_rewardType >= EpisodeRewardType.AllClear1 && _rewardType <= EpisodeRewardType.AllClear4)
        {
            // The popup statics get this box's index and type before any effect starts.
            PopupEpisodeReward.boxIndex = boxIndex;
            PopupEpisodeReward.episodeRewardType = _rewardType;
            // 보상상자 > effect box > open
            if (MNUserData.instance.addSlotForEpisodeReward > 0)
            {
                SpecBoxInfo sbInfo = MNSpecData.instance.GetSpecBoxInfo(boxIndex);
                // The effect runs only when addSlotForEpisodeReward is positive. It gets that
                // count minus one, floored at 0, so 1 gives 0 and 3 gives 2. It also needs box
                // info for boxIndex, and this box then refreshes itself.
                CvsTopBar.instance.CreateBoxEffect(CvsStage.instance.allClearRewardBox.transform.position, Mathf.Max(0, MNUserData.instance.addSlotForEpisodeReward - 1), sbInfo.BoxImg, false);
                this.Refresh(_rewardType);
            }
        }
        else
        {
            CvsStage.instance.RefreshAll();
        }
    }
}
