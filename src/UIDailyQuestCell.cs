/*
 * Shows one daily quest row and handles its two buttons. Init fills the title, progress bar,
 * count, description and reward icon from a GameDailyQuest, and picks which button to show from
 * ClearState. Init must run before any click, since both handlers read the stored quest. Claiming
 * queues a reward request whose callback, DoAfterByQuestReward, plays the currency effect and
 * refreshes the quest canvas. Quick move closes the daily quest canvas and switches the bottom bar
 * to a tab chosen by quest type.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIDailyQuestCell : MonoBehaviour
{
    public Text _txtTitle;
    public Text _txtClearCnt;
    public Text _txtSubTitle;
    public Text _txtRewardCnt;
    public Image _imgIcon;
    public Slider _sliderClearCnt;
    public Button _btnRevReward;
    public Button _btnQuickMove;

    public Text _txtRevReward;
    public Image _imgRevReward;
    public GameObject _questClearObj;
    private int questIdx;
    private int questRewardType;
    private GameDailyQuest _myDqInfo;
    private StringBuilder _sb;

    void Awake()
    {
        _sb = new StringBuilder();
        // Listeners are cleared before adding so each button calls its handler exactly once.
        _btnRevReward.onClick.RemoveAllListeners();
        _btnRevReward.onClick.AddListener(() => OnClickRevReward());

        _btnQuickMove.onClick.RemoveAllListeners();
        _btnQuickMove.onClick.AddListener(() => OnClickQuickMove());
    }

    public void Init(GameDailyQuest questInfo)
    {
        _myDqInfo = questInfo;
        _questClearObj.SetActive(false);
        _btnRevReward.gameObject.SetActive(false);
        _btnQuickMove.gameObject.SetActive(false);

        _txtTitle.text = MNSpecData.instance.GetText(questInfo.QName);
        // The bar is capped at 1 while the text shows raw counts, so 7 clears of a 5 target fill
        // the bar and read 7/5.
        float value = (float)questInfo.ClearCnt / (float)questInfo.Qval1;
        _sliderClearCnt.value = value > 1 ? 1 : value;
        _txtClearCnt.text = string.Format("{0}/{1}", questInfo.ClearCnt, questInfo.Qval1);
        // With a Qval2 of 0 the description gets only the target; otherwise Qval2 fills {0} and
        // Qval1 fills {1}.
        if (questInfo.Qval2 == 0)
        {
            _txtSubTitle.text = string.Format(MNSpecData.instance.GetText(questInfo.QDesc), questInfo.Qval1);
        }
        else
        {
            _txtSubTitle.text = string.Format(MNSpecData.instance.GetText(questInfo.QDesc), questInfo.Qval2, questInfo.Qval1);
        }
        _txtRewardCnt.text = questInfo.Cnt.ToString();
        // Item types other than gold, jewel and energy leave the icon sprite as it was.
        switch ((eGoodsType)questInfo.ItemType)
        {
            case eGoodsType.Gold:
                _imgIcon.sprite = ResourceLoader.LoadSprite((SpriteName)System.Enum.Parse(typeof(SpriteName), "shop_coin_01"));
                _imgIcon.SetNativeSize();
                break;
            case eGoodsType.Jewel:
                _imgIcon.sprite = ResourceLoader.LoadSprite((SpriteName)System.Enum.Parse(typeof(SpriteName), "shop_jewel_01"));
                _imgIcon.SetNativeSize();
                break;
            case eGoodsType.Energy:
                _imgIcon.sprite = ResourceLoader.LoadSprite((SpriteName)System.Enum.Parse(typeof(SpriteName), "shop_energy_01"));
                _imgIcon.SetNativeSize();
                break;
        }

        // ClearState 1 offers the claim button; 2 shows the cleared mark with the claim button in
        // its disabled look; any other value shows quick move instead.
        if (questInfo.ClearState == 1) // 완료
        {
            _btnQuickMove.gameObject.SetActive(false);
            _btnRevReward.gameObject.SetActive(true);
            _imgRevReward.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_green_s);
            _txtRevReward.text = MNSpecData.instance.GetText(174);
        }
        else if (questInfo.ClearState == 2) // 수령함
        {
            _questClearObj.SetActive(true);
            _btnQuickMove.gameObject.SetActive(false);
            _btnRevReward.gameObject.SetActive(true);
            _imgRevReward.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_disable_s);
            _txtRevReward.text = MNSpecData.instance.GetText(176);
        }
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
        // All three currency positions are set to this icon so the fly effect starts here whatever
        // the reward type.
        MNNetwork.instance.SetGoodsGoldPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsJewelPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsEnergyPos(_imgIcon.transform.position);
        // The request is queued with DoAfterByQuestReward as its callback, and the next line sends
        // the first queued packet.
        MNNetwork.instance.
            Protocol_reward_daily_quest_Req(_myDqInfo.Idx, _myDqInfo.ItemType, DoAfterByQuestReward);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }
    void OnClickQuickMove()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.CvsDailyQuest, false);
        // The quest's Idx is read as its eDQType; types not listed only close the canvas.
        switch ((eDQType)_myDqInfo.Idx)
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
                // Each group of quest types opens a different bottom bar tab: 2, 1 or 0.
                CvsBottomBar.instance.OnClickBottomBtn(2);
                break;
            case eDQType.ClearDeckHero:
            case eDQType.ClearDeckLegend:
            case eDQType.ClearDeckDefense:
            case eDQType.ClearDeckMelee:
            case eDQType.ClearDeckRange:
            case eDQType.ClearDeckFly:
            case eDQType.UseGold:
                CvsBottomBar.instance.OnClickBottomBtn(1);
                break;
            case eDQType.BuyShopItem:
            case eDQType.OpenBox:
            case eDQType.GetCardInBox:
                CvsBottomBar.instance.OnClickBottomBtn(0);
                break;

        }
    }

    public void DoAfterByQuestReward()
    {
        switch ((eGoodsType)_myDqInfo.ItemType)
        {
            case eGoodsType.Gold:
            case eGoodsType.Energy:
            case eGoodsType.Jewel:
                // Only currency rewards start the add effect, run as a coroutine on this cell with
                // a count of 3.
                StartCoroutine(Util.processAddEff(3, _myDqInfo.ItemType, _imgIcon.transform.position));
                break;
        }
        // The cell is marked cleared directly rather than through another Init call; the canvas
        // then refreshes its clear box and the overall clear reward is checked.
        _questClearObj.SetActive(true);
        _btnQuickMove.gameObject.SetActive(false);

        CvsDailyQuest.instance.RefreshAllClearBox();
        GameUtils.CheckDailyQuestClearReward();
    }
}
