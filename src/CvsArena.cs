using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arena lobby (opened as eCanavs.CvsMainArena from the lobby; eCanavs.CvsArena is the same
/// screen). It shows the player's tier and score, the win gauge toward the star-stone reward, and
/// the ranking in three tabs (_toggleArena): 0 the player's tier (made-up ranks from
/// SpecArenaDommyData below the master tier), 1 the master ranking, 2 the hall of fame, and the
/// tier list (score and season reward of each tier). The battle button is ArenaStart's. A season
/// that ended with a reward (pve_info.season_rwd_state 1) is taken with pve_season_reward on
/// entering: the server sends the reward to the mailbox, and PopupArenaReward shows it.
/// </summary>
public class CvsArena : FullScreen
{
    public static CvsArena instance;

    public CvsArenaScroll _scArenaScroll;
    public SpecArenaDommyData _scdommyTierData;
    public Toggle[] _toggleArena;

    public Image _imgTier;
    public Text _txtScore;
    // Wins toward the star-stone reward, out of ArenaWinCountMax.
    public Slider _sldStarStoneGauge;
    public Text _txtStarStoneGauge;
    public Button _btnBattle;
    public CvsTierDescriptionScroll _scTierDescription;

    // Set after a won arena battle: the gauge then fills from the wins before to the wins after.
    [HideInInspector]
    public bool _updateStarStoneGauge = false;

    private const int MASTER_TIER = 13;

    public override void Awake()
    {
        instance = this;
        base.Awake();

        _scArenaScroll.init();

        for (int i = 0; i < _toggleArena.Length; i++)
        {
            int tab = i;
            _toggleArena[i].onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                    RefreshRanking(tab);
            });
        }
    }

    void OnEnable()
    {
        _btnBattle.interactable = true;

        RefreshMyInfo();
        RefreshStarStoneGauge();

        // The master list is loaded every time: the master tier's opponents come from it.
        _scArenaScroll.dataList.Clear();
        _scArenaScroll.MasterLoadJsonArenaRank(MNUserData.instance._pve_rank_master_json);

        int tab = 0;
        for (int i = 0; i < _toggleArena.Length; i++)
        {
            if (_toggleArena[i].isOn)
                tab = i;
        }
        RefreshRanking(tab);
        _scTierDescription.SetTierData();
        TakeSeasonReward();
    }

    public void OnClickRuleInfo()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupArenaRuleInfo);
    }

    private void TakeSeasonReward()
    {
        ArenaUserInfoData pveInfo = MNUserData.instance._arenaMyInfo.result.pve_info;
        if (pveInfo.season_rwd_state != 1)
            return;

        MNNetwork.instance.Protocol_pve_season_reward_Req(() =>
        {
            RewardCommonData reward = new RewardCommonData();
            reward.ItemTypeIdx = (eGoodsType)pveInfo.season_rwd_type;
            reward.Count = pveInfo.season_rwd_count;
            ((PopupArenaReward)MNUI.instance.OnActiveCanvas(eCanavs.PopupArenaReward)).SetData(pveInfo.season_rwd_tier, pveInfo.season_rwd_rank, reward);
        });
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// The battle request is on its way: the battle button takes no second tap.
    /// </summary>
    public void SetClickBattle()
    {
        _btnBattle.interactable = false;
    }

    private void RefreshMyInfo()
    {
        ArenaUserInfoData pveInfo = MNUserData.instance._arenaMyInfo.result.pve_info;
        _imgTier.sprite = MNRes.instance.GetArenaTierIcon(pveInfo.tier);
        _txtScore.text = Util.GetThousandCommaText(pveInfo.season_score);
    }

    private void RefreshStarStoneGauge()
    {
        ArenaUserInfoResult result = MNUserData.instance._arenaMyInfo.result;
        int maxWin = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaWinCountMax).option_value);
        if (maxWin <= 0)
            return;

        int winAfter = result.pve_win_after;
        DOTween.Kill(this);

        if (_updateStarStoneGauge && result.pve_win_before >= 0)
        {
            _updateStarStoneGauge = false;
            _sldStarStoneGauge.value = (float)result.pve_win_before / maxWin;
            _sldStarStoneGauge.DOValue((float)winAfter / maxWin, 0.5f).SetId(this);
        }
        else
        {
            _updateStarStoneGauge = false;
            _sldStarStoneGauge.value = (float)winAfter / maxWin;
        }
        _txtStarStoneGauge.text = string.Format("{0}/{1}", winAfter, maxWin);
    }

    /// <summary>
    /// Fills the ranking list for the tab: 0 the player's tier, 1 masters, 2 hall of fame.
    /// </summary>
    private void RefreshRanking(int tab)
    {
        if (tab == 0)
        {
            if (MNUserData.instance._arenaMyInfo.result.pve_info.tier != MASTER_TIER)
            {
                // The made-up tier ranking is built once, then only its scores move.
                if (_scdommyTierData._rankDataList.Count == 0)
                    _scdommyTierData.SetDommyRankData();
                else
                    _scdommyTierData.SortDataList();
            }
            else
            {
                _scArenaScroll.dataList.Clear();
                _scArenaScroll.MasterLoadJsonArenaRank(MNUserData.instance._pve_rank_master_json);
            }
        }
        else if (tab == 1)
        {
            _scArenaScroll.dataList.Clear();
            _scArenaScroll.MasterLoadJsonArenaRank(MNUserData.instance._pve_rank_master_json);
        }
        else
        {
            _scArenaScroll.dataList.Clear();
            _scArenaScroll.HofLoadJsonArenaRank(MNUserData.instance._pve_rank_hof_json);
        }

        _scArenaScroll.NoRankText();
        _scArenaScroll.RefreshUI();
    }
}
