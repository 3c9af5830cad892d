/*
 * Displays one access-reward entry and handles claiming it. Init stores the spec entry, labels the
 * minutes, picks the icon and background by item type, and wires the icon button for box and card
 * rewards. It then calls CheckRefreshCellInfo to set the claimed or claimable marks from the
 * user's reward state. Update rechecks every frame, so a cell becomes claimable once accumulated
 * time reaches its Time. OnClick sends a claim only while the claimable flag is set. The network
 * callback DoAfterByConnectRewardReceive marks the cell claimed and shows the reward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAccessRewardCell : ButtonBase
{
    [SerializeField] private Image _imgIcon;
    [SerializeField] private Image _imgIconMiddleBG;
    [SerializeField] private Image _imgBG;
    [SerializeField] private Text _txtTime;
    [SerializeField] private Text _txtRewardCnt;

    /// <summary>
    /// True only while the claimable mark is shown. TodayEffOnOff sets both together, and OnClick
    /// sends a request only when this is true.
    /// </summary>
    private bool bAvailableReward = false;
    [SerializeField] private GameObject _claimableObj;
    [SerializeField] private GameObject _claimedObj;
    
    /// <summary>
    /// Built only by CreateCardBonus, so it stays null for non-card rewards; the card info popup
    /// receives it.
    /// </summary>
    private UserCardData _deckCard;

    [HideInInspector]
    public SpecAccessReward _accessRwdInfo;

    private void Update()
    {
        // Time is in seconds, because Init shows Time / 60 with an "m". Update only ever turns the
        // claimable mark on; it never turns it off.
        if (MNUserData.instance._connectAccumulateTime >= _accessRwdInfo.Time) //접속시간 도달
        {
            // Only the cell at the user's current acidx, while state is below Receive, becomes
            // claimable. Cells with later indices only lose the claimed mark.
            if (_accessRwdInfo.AcIdx == MNUserData.instance.userAccessRewardInfo.acidx
                && MNUserData.instance.userAccessRewardInfo.state < (int)eAccessRewardState.Receive) //다음 보상
            {
                _claimedObj.SetActive(false);
                TodayEffOnOff(true);
            }
            else if (_accessRwdInfo.AcIdx > MNUserData.instance.userAccessRewardInfo.acidx)
            {
                _claimedObj.SetActive(false);
            }
        }        
    }

    public void Init(SpecAccessReward accessRwdInfo)
    {
        _accessRwdInfo = accessRwdInfo;
        // Integer division truncates: 1800 gives 30, and 90 gives 1.
        int iTime = _accessRwdInfo.Time / 60;

        // Renames the object after its minutes, for example timeReward_30.
        name = string.Format("timeReward_{0}", iTime);
        _txtTime.text = string.Format("<color=white>{0}</color>m", iTime);        

        // Currency-like types get a "+N" label, and card or box get "xN". Any other type leaves
        // the icon and count as they are in the prefab.
        switch ((eGoodsType)_accessRwdInfo.ItemType)
        {
            case eGoodsType.Gold:
            case eGoodsType.Jewel:
            case eGoodsType.Energy:
            case eGoodsType.WSDouble:
            case eGoodsType.WS:
            case eGoodsType.StarWS:
            case eGoodsType.ArenaTicket:
                CreateCurrencyBonus();
                _txtRewardCnt.text = string.Format("+{0}", _accessRwdInfo.Cnt);
                break;

            case eGoodsType.Card:
                CreateCardBonus();
                _txtRewardCnt.text = string.Format("x{0}", _accessRwdInfo.Cnt);
                break;

            case eGoodsType.Box:
                CreateBoxBonus();
                _txtRewardCnt.text = string.Format("x{0}", _accessRwdInfo.Cnt);
                break;
        }

        Button btnIcon = _imgIcon.gameObject.GetComponent<Button>();

        // Only box and card icons respond to taps. Listeners are removed first, so calling Init
        // again does not register the handler twice.
        if (_accessRwdInfo.ItemType.Equals(((int)eGoodsType.Box)) || _accessRwdInfo.ItemType.Equals(((int)eGoodsType.Card)))
        {
            btnIcon.onClick.RemoveAllListeners();
            btnIcon.onClick.AddListener(() => OnClickIconImg());
            btnIcon.interactable = true;
        }
        else
        {
            btnIcon.interactable = false;
        }
        
        CheckRefreshCellInfo();
    }

    /// <summary>
    /// Clears both marks first. A cell before acidx is shown as claimed, and every cell is claimed
    /// once state equals Receive. The cell at acidx is claimable only if its time is reached and
    /// state equals Completed. Example: acidx 3, state Completed, 1000 s accumulated. Cell 2 is
    /// claimed, cell 3 with Time 900 is claimable, and cell 4 is neither.
    /// </summary>
    public void CheckRefreshCellInfo()
    {
        TodayEffOnOff(false);
        _claimedObj.SetActive(false);
        if (_accessRwdInfo.AcIdx < MNUserData.instance.userAccessRewardInfo.acidx // 이미 받은 보상
            || MNUserData.instance.userAccessRewardInfo.state == (int)eAccessRewardState.Receive) // 모든 보상을 다 받은 상태
        {
            _claimedObj.SetActive(true);
        }
        else if (_accessRwdInfo.AcIdx == MNUserData.instance.userAccessRewardInfo.acidx // 다음 받을 보상
            && MNUserData.instance._connectAccumulateTime >= _accessRwdInfo.Time // 경과시간 체크
            && MNUserData.instance.userAccessRewardInfo.state == (int)eAccessRewardState.Completed) // Validate
        {
            TodayEffOnOff(true);
        }
    }

    private void CreateCardBonus()
    {
        CardBasic card = MNSpecData.instance.GetCardData(_accessRwdInfo.Idx);
        _imgIcon.sprite = MNRes.instance.GetThumSprite(card.eCard + "_s");
        _imgIcon.SetNativeSize();

        _imgIconMiddleBG.gameObject.SetActive(true);
        // rank is one-based here: rank 1 picks the first small background and sprite-name suffix
        // 0.
        _imgIconMiddleBG.sprite = MNRes.instance.GetRateBgSmall(card.rank - 1);
        _imgBG.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_normalcard + (card.rank - 1));

        UserCardData userCardInfo = new UserCardData();
        userCardInfo.card_idx = card.index;
        userCardInfo.rank = card.rank;
        userCardInfo.piece = -1;
        userCardInfo.race = (int)card.race;
        _deckCard = userCardInfo;
    }

    private void CreateCurrencyBonus()
    {
        _imgIconMiddleBG.gameObject.SetActive(false);
        // The icon sprite depends on both the type and the count.
        _imgIcon.sprite = ResourceLoader.LoadCurrencySprite((eGoodsType)_accessRwdInfo.ItemType, _accessRwdInfo.Cnt);
        _imgIcon.SetNativeSize();

        // ArenaTicket reuses the gold background, and the three stone types share one background.
        switch ((eGoodsType)_accessRwdInfo.ItemType)
        {
            case eGoodsType.Gold:
                _imgBG.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_coin);
                break;
            case eGoodsType.Jewel:
                _imgBG.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_gem);
                break;
            case eGoodsType.Energy:
                _imgBG.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_energy);
                break;
            case eGoodsType.WSDouble:
            case eGoodsType.WS:
            case eGoodsType.StarWS:
                _imgBG.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_stone);
                break;
            case eGoodsType.ArenaTicket:
                _imgBG.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_coin);
                break;
        }
    }

    private void CreateBoxBonus()
    {        
        _imgIconMiddleBG.gameObject.SetActive(false);
        SpecBoxInfo boxInfo = MNSpecData.instance.GetSpecBoxInfo(_accessRwdInfo.Idx);

        // Box icons are drawn at half scale with a fixed offset. SetNativeSize comes after the
        // sprite is assigned, so the size matches the new sprite.
        _imgIcon.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
        _imgIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(boxInfo.BoxImg);
        _imgIcon.transform.localPosition = new Vector3(5f,10f,0f);
        _imgIcon.SetNativeSize();

        _imgBG.sprite = ResourceLoader.LoadSprite(SpriteName.UI_popup_reward_back_coin);
    }

    /// <summary>
    /// Box shows the box info popup only when its spec is found. Card opens the card popup with the
    /// _deckCard built in CreateCardBonus.
    /// </summary>
    private void OnClickIconImg()
    {
        if (_accessRwdInfo.ItemType.Equals(((int)eGoodsType.Box)))
        {
            SpecBoxInfo boxInfo = MNSpecData.instance.GetSpecBoxInfo(_accessRwdInfo.Idx);
            if (boxInfo != null)
            {
                PopupBoxInfo popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupBoxInfo, true).GetComponent<PopupBoxInfo>();
                popup.SetData(boxInfo);
            }
        }
        else if (_accessRwdInfo.ItemType.Equals(((int)eGoodsType.Card)))
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
            PopupCardInfo.instance.Init(_deckCard, eInGameType.Adventure);
        }
        else
        {
            OnClick();
        }
    }

    public override void OnClick()
    {
        // The icon position is recorded for gold, jewel and energy whatever the reward type,
        // before any request is sent.
        MNNetwork.instance.SetGoodsGoldPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsJewelPos(_imgIcon.transform.position);
        MNNetwork.instance.SetGoodsEnergyPos(_imgIcon.transform.position);

        if (bAvailableReward)
        {
            // Queues the claim with this cell's callback, then sends the first packet in the
            // protocol queue.
            MNNetwork.instance.Protocol_reward_access_bonus_Req(_accessRwdInfo.ItemType, _accessRwdInfo.Idx, DoAfterByConnectRewardReceive);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    private void TodayEffOnOff(bool bOnOff = false)
    {
        _claimableObj.SetActive(bOnOff);
        bAvailableReward = bOnOff;
    }

    /// <summary>
    /// Runs after the claim request completes. It marks the cell claimed and clears the flag, so
    /// further taps send nothing. Currency types and card go to the common reward popup, with card
    /// also passing ItemIdx. Box opens through the refresh goods data.
    /// </summary>
    public void DoAfterByConnectRewardReceive()
    {
        _claimedObj.SetActive(true);
        TodayEffOnOff(false);

        switch ((eGoodsType)_accessRwdInfo.ItemType)
        {
            case eGoodsType.Gold:
            case eGoodsType.Jewel:
            case eGoodsType.Energy:
            case eGoodsType.WSDouble:
            case eGoodsType.WS:
            case eGoodsType.StarWS:
            case eGoodsType.ArenaTicket:
                {
                    PopupRewardCommon popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon, true) as PopupRewardCommon;
                    if (popup != null)
                    {
                        RewardCommonData data = new RewardCommonData();
                        data.ItemTypeIdx = (eGoodsType)_accessRwdInfo.ItemType;
                        data.Count = _accessRwdInfo.Cnt;
                        popup.SetExplicitReward(new List<RewardCommonData> { data });
                    }
                }
                break;

            case eGoodsType.Box:
                MNNetwork.instance.OpenRewardBox(MNSpecData.instance._refreshGoodsCardInfo.goodsDt, MNSpecData.instance._refreshGoodsCardInfo.add_card, _accessRwdInfo.Idx);
                break;

            case eGoodsType.Card:
                {
                    PopupRewardCommon popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon, true) as PopupRewardCommon;
                    if (popup != null)
                    {
                        RewardCommonData data = new RewardCommonData();
                        data.ItemTypeIdx = (eGoodsType)_accessRwdInfo.ItemType;
                        data.ItemIdx = _accessRwdInfo.Idx;
                        data.Count = _accessRwdInfo.Cnt;
                        popup.SetExplicitReward(new List<RewardCommonData> { data });
                    }
                }
                break;
        }
    }
}
