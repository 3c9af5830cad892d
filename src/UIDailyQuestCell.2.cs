/*
 * Shows one daily quest row. Init fills the title, description, a progress slider and count, and
 * the reward icon, and uses the quest's ClearState to choose which button is visible. The reward
 * button requests the reward with the quest Idx and item type, then sends the first queued packet.
 * Its callback, DoAfterByQuestReward, plays the currency effect, marks the row cleared and
 * refreshes the daily quest canvas. The quick move button closes the daily quest canvas and opens
 * a bottom bar tab chosen by the quest Idx read as an eDQType.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class UIDailyQuestCell : MonoBehaviour
{
    // Unity Event
    private void Awake()
    {
        // Each button's listeners are cleared before adding, so each button holds exactly one
        // handler from this cell.
        _sb = new StringBuilder();

        _btnRevReward.onClick.RemoveAllListeners();
        _btnRevReward.onClick.AddListener(() => { OnClickRevReward(); });

        _btnQuickMove.onClick.RemoveAllListeners();
        _btnQuickMove.onClick.AddListener(() => { OnClickQuickMove(); });
    }

    public void Init(GameDailyQuest questInfo)
    {
        _myDqInfo = questInfo;

        // The cleared mark and both buttons are hidden first, so a repeated Init never carries
        // over the previous quest's state before the ClearState branch turns parts back on.
        _questClearObj.SetActive(false);
        _btnRevReward.gameObject.SetActive(false);
        _btnQuickMove.gameObject.SetActive(false);

        _txtTitle.text = MNSpecData.instance.GetText(questInfo.QName);

        // Progress is ClearCnt divided by the goal Qval1 in floating point, capped at 1. For
        // example, 3 of 5 gives 0.6, and 7 of 5 gives 1.4, so the slider shows 1 while the text
        // still reads 7/5.
        var goalClearPercent = (float)questInfo.ClearCnt / (float)questInfo.Qval1;
        _sliderClearCnt.value = goalClearPercent > 1.0f ? 1 : goalClearPercent;
        _txtClearCnt.text = $"{questInfo.ClearCnt}/{questInfo.Qval1}";

        // When Qval2 is zero, the format gets only Qval1 as {0}. Otherwise Qval2 fills {0} and
        // Qval1 fills {1}, so the QDesc text must use the placeholders of its case.
        if (questInfo.Qval2 == 0)
        {
            _txtSubTitle.text = string.Format(MNSpecData.instance.GetText(questInfo.QDesc), questInfo.Qval1); 
        }
        else
        {
            _txtSubTitle.text = string.Format(MNSpecData.instance.GetText(questInfo.QDesc), questInfo.Qval2, questInfo.Qval1);
        }

        _txtRewardCnt.text = questInfo.Cnt.ToString();
        // Only gold, jewel and energy set an icon; any other item type keeps the sprite the image
        // already had.
        switch ((eShopItmType)questInfo.ItemType)
        {
            case eShopItmType.Gold:
                _imgIcon.sprite = ResourceLoader.LoadSprite((SpriteName) Enum.Parse(typeof(SpriteName), "shop_coin_01"));
                _imgIcon.SetNativeSize();
                break;

            case eShopItmType.Jewel:
                _imgIcon.sprite = ResourceLoader.LoadSprite((SpriteName)Enum.Parse(typeof(SpriteName), "shop_jewel_01"));
                _imgIcon.SetNativeSize();
                break;

            case eShopItmType.Energy:
                _imgIcon.sprite = ResourceLoader.LoadSprite((SpriteName)Enum.Parse(typeof(SpriteName), "shop_energy_01"));
                _imgIcon.SetNativeSize();
                break;
        }

        // 보상가능한 퀘스트
        if (questInfo.ClearState == 1)
        {
            // ClearState 1 shows the reward button in green. ClearState 2 shows the cleared mark
            // and the reward button with the disable sprite. Any other value shows only quick
            // move. The button texts come from spec text IDs.
            _btnQuickMove.gameObject.SetActive(false);
            _btnRevReward.gameObject.SetActive(true);
            _imgRevReward.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_green_s);
            _txtRevReward.text = MNSpecData.instance.GetText(174);
        }
        // 보상받은 퀘스트, 버튼은 비활성화
        else if (questInfo.ClearState == 2)
        {
            _questClearObj.SetActive(true);
            _btnQuickMove.gameObject.SetActive(false);
            _btnRevReward.gameObject.SetActive(true);
            _imgRevReward.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_disable_s);
            _txtRevReward.text = MNSpecData.instance.GetText(176);
        }
        // 도전해야 하는 퀘스트
        else
        {
            _btnRevReward.gameObject.SetActive(false);
            _btnQuickMove.gameObject.SetActive(true);
        }
    }

    public GameDailyQuest GetMyDqInfo()
    {
        return _myDqInfo;
    }

    public void OnClickRevReward()
    {
        MNNetwork.instance.SetGoodsGoldPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsJewelPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsEnergyPos(_imgIcon.transform.position);
        // DoAfterByQuestReward is passed as the callback, and the row changes nothing on screen
        // before it runs.
        MNNetwork.instance.Protocol_reward_daily_quest_Req(_myDqInfo.Idx, _myDqInfo.ItemType, DoAfterByQuestReward);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    private void OnClickQuickMove()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.CvsDailyQuest, false);

        // The quest Idx is cast directly to eDQType, so quest indexes must match the enum values.
        // An Idx not listed here closes the canvas without opening any tab.
        switch ((eDQType) _myDqInfo.Idx)
        {
            case eDQType.StageClear:
            case eDQType.BossStageClear:
            case eDQType.KillMonster:
            case eDQType.QuickClear:
            case eDQType.SummonTier1:
            case eDQType.SummonTier2:
            case eDQType.SummonTier3:
            case eDQType.ClearTier1:
            case eDQType.ClearTier2:
            case eDQType.ClearTier3:
            case eDQType.MagicMaster:
            case eDQType.WSCreate:
            case eDQType.WSMerge:
            case eDQType.WSMergeTier3:
            case eDQType.UseHeroSkill:
            case eDQType.PutBoxSlot:
                CvsBottomBar.instance.OnClickBottomBtn(2, true);
                // 모험 이동
                break;

            case eDQType.ClearDeckHero:
            case eDQType.ClearDeckLegend:
            case eDQType.ClearDeckDefense:
            case eDQType.ClearDeckMelee:
            case eDQType.ClearDeckRange:
            case eDQType.ClearDeckFly:
            case eDQType.UseGold:
                CvsBottomBar.instance.OnClickBottomBtn(1, true);
                // 컬렉션 이동
                break;

            case eDQType.BuyShopItem:
            case eDQType.OpenBox:
            case eDQType.GetCardInBox:
                CvsBottomBar.instance.OnClickBottomBtn(0, true);
                break;
        }
    }

    public void DoAfterByQuestReward()
    {
        switch ((eShopItmType)_myDqInfo.ItemType)
        {
            case eShopItmType.Gold:
            case eShopItmType.Jewel:
            case eShopItmType.Energy:
                // Only currency rewards start the effect coroutine, which runs on this cell and so
                // needs the cell's GameObject to be active. The 3 passed first is forwarded as is.
                StartCoroutine(Util.processAddEff(3, _myDqInfo.ItemType, _imgIcon.transform.position, null));
                break;
        }

        _questClearObj.SetActive(true);
        _btnQuickMove.gameObject.SetActive(false);
        // After the row is marked cleared, the canvas refreshes all its clear boxes and the
        // overall daily quest clear reward check runs.
        CvsDailyQuest.instance.RefreshAllClearBox();
        GameUtils.CheckDailyQuestClearReward();
    }
}
