/*
 * Shows the contents of one reward box slot and lets the player open it or remove it. The static
 * idx selects the slot and the static boxIndex selects the box spec. Both must be set before the
 * popup is enabled, because OnEnable reads boxIndex to fill the chest image, name and item rows.
 * Open and remove each queue a network request and send it. The request's callback then updates
 * the stored slot data or shows an alert and closes the popup, while Update refreshes the
 * countdown and jewel price every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupRewardBoxInfo : Popup
{
    
    /// <summary>
    /// Slot position: it indexes _userBoxIdxList and _userBoxTimeList and is sent with every slot
    /// request in this class.
    /// </summary>
    public static int idx = 18;

    
    /// <summary>
    /// Spec id of the box shown; OnClickOpen also copies it to PopupRewardCommon.
    /// </summary>
    public static int boxIndex = 1;

    
    public ModuleItemSetter module;

    
    public Text _txtChestName;
    
    public Image _imgChest;
    
    public Text _txtTime;
    
    public Button _btnOpen;
    
    public Button _btnRemove;
    
    public Text _txtJewelCost;

    
    /// <summary>
    /// When true, the price label shows a fixed text instead of the jewel cost; OnDisable clears
    /// it, so it lasts for one showing only.
    /// </summary>
    public static bool showFreeTextForTutorial = false;


    public override void Awake()
    {
        base.Awake();
        Debug.Log("PopupRewardBoxInfo Awake");
        // Replaces any inspector value with the component on this same object; OnEnable depends on
        // it being present.
        module = GetComponent<ModuleItemSetter>();

        _btnOpen.onClick.AddListener(OnClickOpen);
        _btnRemove.onClick.AddListener(OnClickRemove);
    }

    public void OnClickRemove()
    {
        Debug.Log("*** OnClickRemove");
        
        // The confirm button only queues the remove request and sends it; DoAfterRemoveProtocol
        // runs when the reply arrives, so nothing is cleared locally at this point.
        PopupCommonButtonData button1Data = new PopupCommonButtonData(MNSpecData.instance.GetText(514),
            () =>
            {
                MNNetwork.instance.Protocol_user_slot_remove_Req(idx,DoAfterRemoveProtocol);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }, Color.yellow);

        List<PopupCommonButtonData> buttonList = new List<PopupCommonButtonData>();
        buttonList.Add(button1Data);
        MNUI.instance.OnActiveCommonPopup(PopupIconType.Scroll,
            MNSpecData.instance.GetText(512),
            MNSpecData.instance.GetText(513), false, buttonList.ToArray());
    }

    void DoAfterRemoveProtocol()
    {
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(511), 1180.0f);
        OnClickClose();
    }
    
    public void OnClickClose()
    {
        OnClose();
    }

    public void OnClickOpen()
    {
        Debug.Log("*** OnClickOpen");
        // Copied before the request so the reward popup that shows the result uses this box's
        // spec.
        PopupRewardCommon.boxIndex = boxIndex;
        // A positive remaining time means the box is still counting down, so it is opened with the
        // jewel request; at zero the plain open request is sent with a second argument of 0.
        if (GameUtils.GetRemainTimeBoxOpen(idx) > 0)
        {
            MNNetwork.instance.Protocol_reward_open_box_slot_jewel_Req(idx, DoAfterProtocol);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else
        {
            MNNetwork.instance.Protocol_reward_open_box_slot_Req(idx, 0, DoAfterProtocol);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    void DoAfterProtocol()
    {
        // Marks the slot empty with box id 0 and time -1; both lists are indexed by the static
        // idx, so it must still hold this slot's position when the reply arrives.
        MNUserData.instance._userBoxIdxList[idx] = 0;
        MNUserData.instance._userBoxTimeList[idx] = -1;
        OnClickClose();
    }

    void Update()
    {
        // Recomputed each frame so the countdown and the jewel cost, which is derived from the
        // remaining seconds, stay in step.
        int remainTime = GameUtils.GetRemainTimeBoxOpen(idx);

        _txtTime.text = Util.GetReplaceTime3(remainTime);

        if (false == showFreeTextForTutorial)
        {
            _txtJewelCost.text = Util.GetThousandCommaText(GameUtils.GetJewelCostForBoxOpen(remainTime));
        }
        else
        {
            _txtJewelCost.text = MNSpecData.instance.GetText(516);
        }
    }

    void OnDisable()
    {
        showFreeTextForTutorial = false;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        SpecRewardBoxInfo specBoxInfo = MNSpecData.instance.GetSpecRewardBoxInfo(boxIndex);
        _imgChest.sprite = ResourceLoader.LoadBoxSpriteByIndex(specBoxInfo.BoxImg);

        _txtChestName.text = MNSpecData.instance.GetText("box_" + boxIndex);

        List<ModuleItemSetterData> setterList = new List<ModuleItemSetterData>();
        // This loop variable hides the static idx; inside the loop idx is the row position, not
        // the slot.
        for (int idx = 0; idx < specBoxInfo.items.Count; ++idx)
        {
            ModuleItemSetterData setterData = new ModuleItemSetterData();
            setterData.index = idx;

            string minStr = Util.GetThousandCommaText(specBoxInfo.items[idx].Min);
            string maxStr = Util.GetThousandCommaText(specBoxInfo.items[idx].Max);

            // Types 1 to 3 use fixed currency sprites with an empty description, and type 4 picks
            // a card sprite; any other type leaves the row's sprite and description at their
            // defaults.
            switch (specBoxInfo.items[idx].ItemType)
            {
                case 1:
                    setterData.imageFrontSpr = MNRes.instance._sprRewardGold;
                    setterData.descStr = string.Empty;
                    break;
                case 2:
                    setterData.imageFrontSpr = MNRes.instance._sprRewardJewel;
                    setterData.descStr = string.Empty;
                    break;
                case 3:
                    setterData.imageFrontSpr = MNRes.instance._sprRewardEnergy;
                    setterData.descStr = string.Empty;
                    setterData.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.Energy);
                    break;
                case 4:
                    // A card reward with a single tier shows the sprite found by offsetting the
                    // tier into SpriteName; a tier range shows the generic cards icon.
                    if (specBoxInfo.items[idx].TierMin == specBoxInfo.items[idx].TierMax)
                    {
                        setterData.imageFrontSpr = ResourceLoader.LoadSprite((SpriteName)(31 + specBoxInfo.items[idx].TierMin));
                    }
                    else
                    {
                        setterData.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_cards);
                    }

                    setterData.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.RandomCard);
                    break;
                default:
                    break;
            }

            // Equal bounds show one number, so Min 5 and Max 5 give just the formatted 5; Min 100
            // and Max 1500 give both formatted values joined by " ~ ".
            if(specBoxInfo.items[idx].Min == specBoxInfo.items[idx].Max)
            {
                setterData.valueStr = minStr;
            }
            else
            {
                setterData.valueStr = minStr + " ~ " + maxStr;
            }
            
            // Tapping a row only logs its description.
            setterData.action = delegate ()
            {
                Debug.Log("OnClick" + setterData.descStr);
            };
            setterList.Add(setterData);
        }

        module.SetDataList(setterList, 0.3f);
    }

    /// <summary>
    /// Calls the base close directly; the back key also lands here.
    /// </summary>
    public void OnClickClaim()
    {
        base.OnClose();
    }

    public override void OnClickBackKey()
    {
        OnClickClaim();
    }
}
