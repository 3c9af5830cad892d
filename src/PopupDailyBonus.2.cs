/*
 * Lists the daily bonus cells from spec data and counts down to the bonus reset. Cells are rebuilt
 * on every enable. Each frame, the remaining time is written into a format text. When it reaches
 * zero, the popup hides itself, requests the new bonus spec, then the bonus check, and reopens
 * only after the second response. DoAfterByBonusReceive takes a cell index and shows the received
 * reward by type: an add effect for gold, jewel and energy, the reward box, or an alert naming the
 * card.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyBonus : Popup
{
    #region Variable.

    /// <summary>
    /// Static handle assigned in Awake.
    /// </summary>
    public static PopupDailyBonus instance;

    [SerializeField] private UIDailyBonusCell _dailyBonusCellObj;       // BonusCell Prefab.
    [SerializeField] private GameObject _cellParentObj;                 // BonusCell을 담을 컨테이너.
    [SerializeField] private Button _btnBonusClaim;                     // 즉시 수령 버튼.
    [SerializeField] private GameObject _imgBtnGray;                    // 보상 수령 완료시 나오는 회색 픽쳐.
    [SerializeField] private Text _txtRefreshTime;                      // 갱신 시간 텍스트.

    private List<UIDailyBonusCell> _cellList = new List<UIDailyBonusCell>();

    #endregion

    public PopupDailyBonus()
    {
        // The field initializer already creates a list; this replaces it with another empty one.
        _cellList = new List<UIDailyBonusCell>();
    }

    #region Main.

    // 최초 생성
    public override void Awake()
    {
        base.Awake();
        instance = this;
    }

    // 매번 호출
    public override void OnEnable()
    {
        base.OnEnable();

        CreateCells();
    }

    private void Update()
    {
        // Remaining time is dailyBonusEndTick minus the current UTC timestamp; for example, an end
        // of 1000 and a now of 940 leave 60 to format.
        int now = GameUtils.ConvertToTimestamp(System.DateTime.UtcNow);
        _txtRefreshTime.text = string.Format(MNSpecData.instance.GetText(606), Util.GetReplaceTime(MNTimeControl.instance.dailyBonusEndTick - now));

        // At zero or below the reset runs. The popup is hidden first and stays hidden until both
        // requests have answered.
        if (MNTimeControl.instance.dailyBonusEndTick - now <= 0)
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupDailyBonus, false);
            MNNetwork.instance.Protocol_spec_daily_bonus_Req(() =>
            {
                // Nested so the check request is queued and sent only from the spec response,
                // which keeps the two in order.
                MNNetwork.instance.Protocol_reward_daily_bonus_check_Req(() =>
                {
                    MNUI.instance.OnActiveCanvas(eCanavs.PopupDailyBonus, true);
                });
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            });
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    // 윈도우 닫기
    public override void OnClose()
    {
        base.OnClose();
    }

    #endregion

    #region Main utils. 

    /// <summary>
    /// DailyBonus Prefab 생성.
    /// </summary>
    private void CreateCells()
    {
        // Old cells are destroyed and the list cleared before building, so repeated enables do not
        // stack duplicate cells.
        for (int i = 0; i < _cellList.Count; i++)
        {
            Destroy(_cellList[i].gameObject);
        }
        _cellList.Clear();

        for (int i = 0; i < MNSpecData.instance._specDailyBonusList.Count; i++)
        {
            var cell = Instantiate(_dailyBonusCellObj);
            var cellRect = cell.transform;
            // Clones are activated explicitly, whatever the prefab's own active state.
            cellRect.gameObject.SetActive(true);
            var spec = cell.GetComponent<UIDailyBonusCell>();

            cellRect.SetParent(_cellParentObj.transform);
            // Scale is reset after SetParent so the parent's scale does not distort the cell.
            cellRect.localScale = Vector3.one;

            spec.Init(MNSpecData.instance._specDailyBonusList[i]);

            // Cell order follows the spec list, so the idx given to DoAfterByBonusReceive is a
            // position in that list.
            _cellList.Add(cell);
        }
    }
    #endregion

    public void DoAfterByBonusReceive(int idx)
    {
        SpecDailyBonus bonusInfo = _cellList[idx]._bonusInfo;
        // The bonus Type is read as an eShopItmType; any type not listed here does nothing.
        switch ((eShopItmType)bonusInfo.Type)
        {
            case eShopItmType.Gold:
            case eShopItmType.Jewel:
            case eShopItmType.Energy:
                {
                    // Gold, jewel and energy start the add effect from the cell icon's position,
                    // passing the bonus type through.
                    StartCoroutine(Util.processAddEff(5, bonusInfo.Type, _cellList[idx]._imgIcon.transform.position, null));
                }
                break;
            case eShopItmType.Box:
                {
                    // The box case uses the amounts held in _refreshDailyBonusInfo, with the bonus
                    // Idx as the box index.
                    MNNetwork.instance.OpenRewardBox(
                        MNSpecData.instance._refreshDailyBonusInfo.add_gold,
                        MNSpecData.instance._refreshDailyBonusInfo.add_jewel,
                        MNSpecData.instance._refreshDailyBonusInfo.add_energy,
                        MNSpecData.instance._refreshDailyBonusInfo.add_card,
                        bonusInfo.Idx);
                }
                break;
            case eShopItmType.Card:
                {
                    CardBasic reward = null;
                    // An existing card takes priority over a new card, and only the first entry of
                    // either list is used.
                    if (MNSpecData.instance._refreshDailyBonusInfo.add_card.exist_card.Count > 0)
                    {
                        reward = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshDailyBonusInfo.add_card.exist_card[0].Idx);
                    }
                    else if (MNSpecData.instance._refreshDailyBonusInfo.add_card.new_card.Count > 0)
                    {
                        reward = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshDailyBonusInfo.add_card.new_card[0].Idx);
                    }

                    // A count above one uses the text with a count slot; for example, Cnt 3 fills
                    // in the card name and 3.
                    if (bonusInfo.Cnt > 1)
                    {
                        MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(600), MNSpecData.instance.GetText(reward.eCard.ToString()), bonusInfo.Cnt));
                    }
                    else
                    {
                        MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(599), MNSpecData.instance.GetText(reward.eCard.ToString())));
                    }
                }
                break;
            default:
                break;
        }
    }
}
