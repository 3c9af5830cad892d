/*
 * Shows rewards after a box is opened or items are granted, and applies pending currency changes
 * when the player claims them. SetBoxReward starts the box-opening effect and a coroutine that
 * rebuilds the reward rows and passes the list to BoxEffectCommon. SetExplicitReward skips the box
 * effect and shows the rows at once, optionally with a timed jackpot banner. A full-screen button
 * drives the sequence through OnClickBoxEffect: it speeds up a running effect, then skips to the
 * results, then claims once every row has finished appearing. Claiming runs GoodsCheck, which
 * moves the add_* deltas in MNUserData into the totals or the top bar, and disabling the popup
 * opens a pending level-up popup.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain data for one explicitly granted reward, passed to RewardItem.SetData.
/// </summary>
public class RewardCommonData
{
    public eGoodsType ItemTypeIdx;
    public int ItemIdx;
    public int Count;
}


public class PopupRewardCommon : Popup
{
    /// <summary>
    /// Set in Awake, so the most recently awakened popup is the one referenced.
    /// </summary>
    public static PopupRewardCommon instance;

    /// <summary>
    /// Rows created for the current reward list; both coroutines destroy and rebuild them.
    /// </summary>
    private List<RewardItem> _rewardItems = new List<RewardItem>();

    [SerializeField]
    private GameObject _rewardResult;
    [SerializeField]
    private GameObject _rewardSlotRayout;
    [SerializeField]
    private RewardItem _rewardItemPrefab;

    /// <summary>
    /// Box spec id handed to BoxEffectCommon.boxIndex before each effect starts.
    /// </summary>
    public static int boxIndex = 1;

    [SerializeField]
    private BoxEffectCommon boxEffectCommon;

    [SerializeField]
    private Button boxEffectButton;

    private enum RewardType { Box, ExplicitItem };
    private RewardType _rewardType;

    public bool _dispJackpot;
    public GameObject _dispBigReward;
    public GameObject _goBigRwd;
    public GameObject _goBigRate;
    public Text _txtBigRewardRate;
    public GameObject _goContinue;
    public GameObject _goContinueTouch;

    /// <summary>
    /// Resets the jackpot state so the next showing starts plain, then checks for a level-up, so
    /// the level-up popup follows the reward popup.
    /// </summary>
    void OnDisable()
    {
        _dispJackpot = false;
        _dispBigReward.SetActive(false);

        LevelupCheck();
    }

    /// <summary>
    /// Fires at most once per level-up: it returns false unless level_up is "Y" in any letter case,
    /// and sets it to "N" before opening the level-up canvas.
    /// </summary>
    bool LevelupCheck()
    {
        if (false == MNUserData.instance.level_up.Equals("Y", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        MNUserData.instance.level_up = "N";

        //레벨업 정보를 팝업으로 보여준다.
        PlayerPrefEx.setBool(MNUserData.instance.cauid + "_levelup", true); // 현재 업로드 대기중인 유저 데이터에. 레벨업 여부를 쓰고 로컬에 저장해둔다.
        MNUI.instance.OnActiveCanvas(eCanavs.PopupLevelUp);
        return true;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _dispBigReward.SetActive(false);
        if (null != boxEffectCommon)
        {
            boxEffectCommon.ResetRateParticle();
        }
    }

    public override void Awake()
    {
        instance = this;
        base.Awake();
        Debug.Log("PopupBoxRewardCommon Awake");
        boxEffectButton.onClick.AddListener(OnClickBoxEffect);
    }

    public void ShowBoxWaitEffect()
    {
        BoxEffectCommon.boxIndex = boxIndex;

        // The touch button is hidden during the wait effect, so taps cannot reach OnClickBoxEffect
        // yet.
        boxEffectButton.gameObject.SetActive(false);
        boxEffectCommon.gameObject.SetActive(true);

        boxEffectCommon.ShowWaitEffect();
    }

    public void SetBoxReward(List<RewardBoxCommon> rewardBoxCommonList)
    {
        _rewardType = RewardType.Box;

        boxEffectCommon.gameObject.SetActive(true);
        BoxEffectCommon.boxIndex = boxIndex;
        boxEffectCommon.ShowOpenWaitEffect();
        boxEffectButton.gameObject.SetActive(true);

        // The result panel stays hidden until the effect is skipped or the coroutine's effect
        // continues.
        _rewardResult.SetActive(false);

        StartCoroutine(SetBoxRewardCoroutine(rewardBoxCommonList));
    }

    public void SetExplicitReward(List<RewardCommonData> rewardCommonList, bool dispJackpot)
    {
        _rewardType = RewardType.ExplicitItem;
        _dispJackpot = dispJackpot;

        boxEffectCommon.gameObject.SetActive(false);
        boxEffectButton.gameObject.SetActive(true);

        StartCoroutine(SetRewardCoroutine(rewardCommonList));

        // The jackpot banner reveals its parts on one DOTween sequence: the big reward at 0.4
        // seconds, the rate at 1.0 and both continue prompts at 1.3.
        if(_dispJackpot)
        {
            _goContinueTouch.SetActive(false);
            _goContinue.SetActive(false);
            _goBigRwd.SetActive(false);
            _goBigRate.SetActive(false);
            _dispBigReward.SetActive(true);

            Sequence effSeqence = DOTween.Sequence();

            effSeqence.InsertCallback(0.4f, () =>
            {
                _goBigRwd.SetActive(true);
            });

            effSeqence.InsertCallback(1.0f, () =>
            {
                _goBigRate.SetActive(true);
            });

            effSeqence.InsertCallback(1.3f, () =>
            {
                _goContinueTouch.SetActive(true);
                _goContinue.SetActive(true);
            });

            // Rate text is "x" followed by the option value, so a value of 2 shows "x2".
            _txtBigRewardRate.text = "x" + MNSpecData.instance.GetOption(eOptionType.DispatchBigRate).option_value;
        }
        else
        {
            _goContinueTouch.SetActive(true);
            _dispBigReward.SetActive(false);
            _goContinue.SetActive(true);
            _goBigRwd.SetActive(true);
            _goBigRate.SetActive(true);
        }
    }

    /// <summary>
    /// This overload leaves _dispJackpot and the banner and continue objects as the previous call
    /// set them.
    /// </summary>
    public void SetExplicitReward(List<RewardCommonData> rewardCommonList)
    {
        _rewardType = RewardType.ExplicitItem;

        boxEffectCommon.gameObject.SetActive(false);
        boxEffectButton.gameObject.SetActive(true);

        StartCoroutine(SetRewardCoroutine(rewardCommonList));
    }

    private IEnumerator SetBoxRewardCoroutine(List<RewardBoxCommon> rewardBoxCommonList)
    {
        // Waits for the end of the frame before touching rows; a null list stops here and keeps
        // the previous rows on screen.
        yield return new WaitForEndOfFrame();

        if (null == rewardBoxCommonList)
        {
            yield break;
        }

        for (int idx = 0; idx < _rewardItems.Count; ++idx)
        {
            DestroyImmediate(_rewardItems[idx].gameObject);
        }
        _rewardItems.Clear();

        Dictionary<eGoodsType, RewardBoxCommon> dicDispRewardBox = new Dictionary<eGoodsType, RewardBoxCommon>();
        List<RewardBoxCommon> dispRewardBoxCommonList = new List<RewardBoxCommon>();
        // Holds changed entries merged by item type, with their counts summed.
        Dictionary<int, RewardBoxCommon> dicChangeBoxCommon = new Dictionary<int, RewardBoxCommon>();

        for (int idx = 0; idx < rewardBoxCommonList.Count; ++idx)
        {
            if (rewardBoxCommonList[idx].isChanged)
            {
                if (false == dicChangeBoxCommon.ContainsKey(rewardBoxCommonList[idx].ItemTypeIdx))
                {
                    RewardBoxCommon temp = new RewardBoxCommon();
                    temp.ItemTypeIdx = rewardBoxCommonList[idx].ItemTypeIdx;
                    temp.Count = rewardBoxCommonList[idx].Count;
                    temp.isChanged = true;
                    dicChangeBoxCommon.Add(temp.ItemTypeIdx, temp);
                }
                else
                {
                    dicChangeBoxCommon[rewardBoxCommonList[idx].ItemTypeIdx].Count += rewardBoxCommonList[idx].Count;
                }
            }
            else
            {
                // Only these currency types can be netted against changed entries, and for each
                // type only the first unchanged entry is kept for that; every unchanged entry is
                // still shown as a row.
                if (  rewardBoxCommonList[idx].ItemTypeIdx == (int)eGoodsType.Gold
                   || rewardBoxCommonList[idx].ItemTypeIdx == (int)eGoodsType.Jewel
                   || rewardBoxCommonList[idx].ItemTypeIdx == (int)eGoodsType.ArenaTicket
                   || rewardBoxCommonList[idx].ItemTypeIdx == (int)eGoodsType.WS
                   || rewardBoxCommonList[idx].ItemTypeIdx == (int)eGoodsType.StarWS
                   || rewardBoxCommonList[idx].ItemTypeIdx == (int)eGoodsType.Charm)
                {
                    if (dicDispRewardBox.ContainsKey((eGoodsType)rewardBoxCommonList[idx].ItemTypeIdx) == false)
                    {
                        dicDispRewardBox.Add((eGoodsType)rewardBoxCommonList[idx].ItemTypeIdx, rewardBoxCommonList[idx]);
                    }
                }
                dispRewardBoxCommonList.Add(rewardBoxCommonList[idx]);
            }
        }

        //리스트에서 버린것들은, 표시할 항목에서 빼준다
        foreach (KeyValuePair<int, RewardBoxCommon> kvp in dicChangeBoxCommon)
        {
            // The merged changed count is subtracted from the first unchanged entry of the same
            // currency, then the merged entry is shown as its own row. For example, unchanged Gold
            // 500 with changed Gold 200 and 100 gives rows Gold 200 and Gold 300. RewardBoxCommon
            // is a reference type, since its Count is changed through a dictionary indexer, so the
            // subtraction also changes that object inside the caller's list.
            if (dicDispRewardBox.ContainsKey((eGoodsType)kvp.Value.ItemTypeIdx))
            {
                dicDispRewardBox[(eGoodsType)kvp.Value.ItemTypeIdx].Count -= kvp.Value.Count;
            }
            dispRewardBoxCommonList.Add(kvp.Value);
        }

        for (int idx = 0; idx < dispRewardBoxCommonList.Count; ++idx)
        {
            RewardItem rewardItem = Instantiate(_rewardItemPrefab);
            rewardItem.SetData(dispRewardBoxCommonList[idx], idx);
            rewardItem.gameObject.SetActive(true);
            rewardItem.transform.SetParent(_rewardSlotRayout.transform);
            _rewardItems.Add(rewardItem);
        }

        // The effect receives the caller's original list, including the raw changed entries and
        // the already reduced counts, and then continues the opening.
        boxEffectCommon.SetDataList(rewardBoxCommonList, this);
        boxEffectCommon.OpenContinue();
    }

    private IEnumerator SetRewardCoroutine(List<RewardCommonData> rewardCommonList)
    {
        // A null list stops here before any row is destroyed.
        yield return new WaitForEndOfFrame();

        if (null == rewardCommonList)
        {
            yield break;
        }

        List<ModuleItemSetterData> setterList = new List<ModuleItemSetterData>();

        for (int idx = 0; idx < _rewardItems.Count; ++idx)
        {
            DestroyImmediate(_rewardItems[idx].gameObject);
        }
        _rewardItems.Clear();

        for (int idx = 0; idx < rewardCommonList.Count; ++idx)
        {
            RewardItem rewardItem = Instantiate(_rewardItemPrefab);
            rewardItem.SetData(rewardCommonList[idx], idx);
            rewardItem.gameObject.SetActive(true);
            rewardItem.transform.SetParent(_rewardSlotRayout.transform);
            _rewardItems.Add(rewardItem);
        }
        // Unlike the box path, results are shown and their rows animated right away.
        _rewardSlotRayout.SetActive(true);
        _rewardResult.SetActive(true);

        for (int idx = 0; idx < _rewardItems.Count; ++idx)
        {
            _rewardItems[idx].CheckAndPlayAni();
        }
    }

    public void OnClickBoxEffect()
    {
        // While the effect runs, a tap sets the global time scale to 10 to fast-forward it; in
        // this class only the claim branch below sets it back to 1.
        if (boxEffectCommon.isProcess)
        {
            Time.timeScale = 10.0f;
            MGSound.instance.PauseSingleEff();
        }
        else
        {
            Debug.Log("OnClickBoxEffect ");
            if (_rewardResult.activeInHierarchy)
            {
                // A tap on the results closes only when every row has finished its appear
                // animation; with no rows it closes at once.
                bool canClose = true;

                for (int idx = 0; idx < _rewardItems.Count; ++idx)
                {
                    if (false == _rewardItems[idx].FinishedAppearAnimation())
                    {
                        canClose = false;
                        break;
                    }
                }

                if (canClose)
                {
                    Time.timeScale = 1.0f;
                    OnClickClaim();
                }
            }
            else if (boxEffectCommon.gameObject.activeInHierarchy && boxEffectCommon.IsShownEffect())
            {
                // 박스이펙트가 종료되지 않고 화면을 터치하였을 때
                boxEffectCommon.gameObject.SetActive(false);
                _rewardSlotRayout.gameObject.SetActive(true);
                _rewardResult.SetActive(true);

                // Rows start their appear animation here because the effect was cut short.
                for (int idx = 0; idx < _rewardItems.Count; ++idx)
                {
                    _rewardItems[idx].CheckAndPlayAni();
                }
                // 튜토리얼 유저 이벤트 보내기
                //튜토리얼에서는 microVC 로 체크하지 않고 FTUE 이벤트로 체크하므로 이렇게 처리함.
                if((int)eTutorialStep.GetReward == MNAppEvent.instance.GetFirstTimeStep())
                {
                    // Sent only when the first-time step is GetReward, reporting the
                    // ClosePopupReward step.
                    MNAppEvent.instance.FirstTimeUserExperiece_SendEvent(MNAppEvent.ftueEvent_06_2Tutorial4_2, (int)eTutorialStep.ClosePopupReward);
                }
            }
        }
    }

    public void OnClickClaim()
    {
        // Deltas are applied before the popup closes, so the shown totals include this reward.
        GoodsCheck();

        boxEffectCommon.gameObject.SetActive(false);
        _rewardResult.SetActive(false);

        base.OnClose();
    }

    public void GoodsCheck()
    {
        // Refreshes only when the canvas exists and is active.
        if (null != CvsWstone.instance && CvsWstone.instance.gameObject.activeSelf)
        {
            CvsWstone.instance.RefreshWstone(0);
        }

        if (MNUserData.instance.add_energy != 0)
        {
            // With no top bar the delta is added straight to the stored total. With a top bar the
            // bar applies it. In both cases the delta is cleared.
            if (null == CvsTopBar.instance) { MNUserData.instance.energy += MNUserData.instance.add_energy; MNUserData.instance.add_energy = 0; }
            else
            {
                CvsTopBar.instance.AddEnergy(MNUserData.instance.add_energy);
                MNUserData.instance.add_energy = 0;
            }
        }
        // Jewel, gold and arena tickets follow the same pattern as energy, and clearing the delta
        // either way means a second GoodsCheck adds nothing.
        if (MNUserData.instance.add_jewel != 0)
        {
            if (null == CvsTopBar.instance) { MNUserData.instance.jewel += MNUserData.instance.add_jewel; MNUserData.instance.add_jewel = 0; }
            else
            {
                CvsTopBar.instance.AddJewel(MNUserData.instance.add_jewel);
                MNUserData.instance.add_jewel = 0;
            }
        }
        if (MNUserData.instance.add_gold != 0)
        {
            if (null == CvsTopBar.instance) { MNUserData.instance.gold += MNUserData.instance.add_gold; MNUserData.instance.add_gold = 0; }
            else
            {
                CvsTopBar.instance.AddGold(MNUserData.instance.add_gold);
                MNUserData.instance.add_gold = 0;
            }
        }

        if (MNUserData.instance.add_arena_ticket != 0)
        {
            if (null == CvsTopBar.instance) { MNUserData.instance.arena_ticket += MNUserData.instance.add_arena_ticket; MNUserData.instance.add_arena_ticket = 0; }
            else
            {
                CvsTopBar.instance.AddArenaTicket(MNUserData.instance.add_arena_ticket);
                MNUserData.instance.add_arena_ticket = 0;
            }
        }
        // Star and normal stone deltas are not added to any total here; the bottom chest is
        // refreshed for each type and the delta cleared.
        if (MNUserData.instance.add_sw_stone != 0)
        {
            // 보상받기버튼을 눌렀을 때 서버로부터 응답받고 추가해주기 때문에
            CvsBottomChest.instance.RefreshWstone(eWstoneType.StarWstone);
            MNUserData.instance.add_sw_stone = 0;
        }
        if (MNUserData.instance.add_w_stone != 0)
        {
            // 보상받기버튼을 눌렀을 때 서버로부터 응답받고 추가해주기 때문에
            CvsBottomChest.instance.RefreshWstone(eWstoneType.Wstone);
            MNUserData.instance.add_w_stone = 0;
        }

        // 란타이의 경우는, 스톤둘러는 수정되는데, 일반 스톤이 증가되지 않는 경우가 있다.
        // 그런경우에는, 사이드 메뉴의 스톤드러갯수를 갱신해줘야한다.
        if (MNUserData.instance.add_sw_stone == 0 && MNUserData.instance.add_w_stone == 0 && MNUserData.instance.add_w_stone_double != 0)
        {
            // Both stone deltas are zero at this point, because the blocks above clear them, so
            // the doubler delta alone decides; the lobby count is refreshed only when the lobby is
            // active.
            if (null != CvsLobby.instance && CvsLobby.instance.gameObject.activeInHierarchy)
            {
                CvsLobby.instance.RefreshStoneDoubler();
            }
        }
    }
}
