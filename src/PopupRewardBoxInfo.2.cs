/*
 * Info popup for one reward box slot (idx) and its box type (boxIndex). On enable it shows the
 * chest image, name and item list, and it can set up tutorial step 3 to point at the Open button.
 * Update redraws the remaining time and jewel cost every frame. Open sends a jewel open while the
 * timer is running and a free open after it ends; on success the slot is cleared locally and the
 * tutorial may advance. Remove asks for confirmation, sends a slot-remove request, then shows an
 * alert and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class PopupRewardBoxInfo : Popup
{
    public override void Awake()
    {
        base.Awake();

        Debug.Log("PopupRewardBoxInfo Awake");

        module = GetComponent<ModuleItemSetter>();

        _btnOpen.onClick.AddListener(OnClickOpen);
        _btnRemove.onClick.AddListener(OnClickRemove);
    }

    public void OnClickRemove()
    {
        Debug.Log("*** OnClickRemove");

        // The confirm button sends the remove request only when pressed; DoAfterRemoveProtocol
        // runs once the request completes.
        PopupCommonButtonData btn1 = new PopupCommonButtonData(MNSpecData.instance.GetText(514), delegate
        {
            MNNetwork.instance.Protocol_user_slot_remove_Req(idx, new Action(this.DoAfterRemoveProtocol));
            MNNetwork.instance.SendFirstPacketInProtocolQueue();

        }, true, "green");
        btn1.color = "yellow";
        btn1.isClose = true;

        // Shows the confirmation popup with title 512, body 513 and the button above.
        MNUI.instance.OnActiveCommonPopup(MNSpecData.instance.GetText(512), MNSpecData.instance.GetText(513), btn1);
    }

    void DoAfterRemoveProtocol()
    {
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(511));

        OnClickClose();
    }

    public void OnClickClose()
    {
        OnClose();
    }

    public void OnClickOpen()
    {
        Debug.Log("*** OnClickOpen");

        // boxIndex is stored for the shared reward popup before the request is sent.
        PopupBoxRewardCommon.boxIndex = boxIndex;

        // While time remains, the box is opened with jewels. At zero or less, the free slot open
        // is sent with a 0 argument. Both share the same completion handler.
        if (GameUtils.GetRemainTimeBoxOpen(idx) > 0)
        {
            MNNetwork.instance.Protocol_reward_open_box_slot_jewel_Req(idx, new Action(this.DoAfterProtocol));
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else
        {
            MNNetwork.instance.Protocol_reward_open_box_slot_Req(idx, 0, new Action(this.DoAfterProtocol));
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    void DoAfterProtocol()
    {
        // After a successful open the slot's local entries are reset to 0 and -1.
        MNUserData.instance._userBoxIdxList[idx] = 0;
        MNUserData.instance._userBoxTimeList[idx] = -1;

        // If the tutorial is at step 3/2, its timer stops, the step is increased and the tutorial
        // moves on, before the popup closes.
        if (MNTutorial.instance.CheckTutorialCondition(3, 2))
        {
            MNTutorial.instance.timerOn = false;
            MNUserData.instance.IncreaseTutorialStep();
            CvsTutorial.instance.ForceGoNext();
        }

        OnClickClose();
    }

    private void Update()
    {
        // Recomputed every frame, so the timer and jewel cost text follow the remaining time.
        int remainTimeBoxOpen = GameUtils.GetRemainTimeBoxOpen(idx);
        _txtTime.text = Util.GetReplaceTime3(remainTimeBoxOpen);

        // During the tutorial, text 516 replaces the jewel cost.
        if (!showFreeTextForTutorial)
        {
            _txtJewelCost.text = Util.GetThousandCommaText(GameUtils.GetJewelCostForBoxOpen(remainTimeBoxOpen));
        }
        else
        {
            _txtJewelCost.text = MNSpecData.instance.GetText(516);
        }
    }

    void OnDisable()
    {
        // The tutorial free-text flag lasts only for one showing of the popup.
        if (showFreeTextForTutorial) { showFreeTextForTutorial = false; }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // At tutorial step 3/0, sets the description, highlight mask, target and down arrow on the
        // Open button, then moves the tutorial forward.
        if (MNTutorial.instance.CheckTutorialCondition(3, 0))
        {
            MNTutorial.instance.SetDesc(3, 1, MNSpecData.instance.GetText(357));
            MNTutorial.instance.SetTargetObj(3, 2, _btnOpen.gameObject, new Vector2(), false);
            MNTutorial.instance.SetMaskSizeAndAdjustVec(3, 2, new Vector2(245f, 82f), new Vector2());
            MNTutorial.instance.SetArrowTargetObj(3, 2, _btnOpen.gameObject, MNTutorial.ARROW_ADJUST_VEC_FROM_TOP, MNTutorial.ARROW_SMALL_MOVE_FROM_TOP, ArrowDirection.Down, ArrowOrientation.ToTop);

            CvsTutorial.instance.ForceGoNext();
        }

        SpecBoxInfo specBoxInfo = MNSpecData.instance.GetSpecBoxInfo(boxIndex);
        _imgChest.sprite = ResourceLoader.LoadBoxSpriteByIndex(specBoxInfo.BoxImg);

        _txtChestName.text = MNSpecData.instance.GetText("box_" + boxIndex);
      
        List<ModuleItemSetterData> dataList = new List<ModuleItemSetterData>();

        // Builds one entry per box item. Type 1 is gold, 2 jewel, 3 energy (with an energy scale)
        // and 4 cards; other types get no icon.
        for (int i = 0; i < specBoxInfo.items.Count; i++)
        {
            ModuleItemSetterData data = new ModuleItemSetterData();
            data.index = i;

            string tempMinStr = Util.GetThousandCommaText(specBoxInfo.items[i].Min);
            string tempMaxStr = Util.GetThousandCommaText(specBoxInfo.items[i].Max);

            switch (specBoxInfo.items[i].ItemType)
            {
                case 1:
                    data.imageFrontSpr = MNRes.instance._sprRewardGold;
                    data.descStr = string.Empty;
                    break;
                case 2:
                    data.imageFrontSpr = MNRes.instance._sprRewardJewel;
                    data.descStr = string.Empty;
                    break;
                case 3:
                    data.imageFrontSpr = MNRes.instance._sprRewardEnergy;
                    data.descStr = string.Empty;
                    data.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.Energy);
                    break;
                case 4:
                    // When the tier range is a single tier, a tier-specific sprite is chosen by
                    // adding TierMin to a fixed SpriteName offset; otherwise the generic cards
                    // icon is used.
                    if (specBoxInfo.items[i].TierMin == specBoxInfo.items[i].TierMax)
                    {
                        data.imageFrontSpr = ResourceLoader.LoadSprite((SpriteName)(37 + specBoxInfo.items[i].TierMin));
                    }
                    else
                    {
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_cards);
                    }
                    data.imageFrontScale = GameUtils.GetItemSprScale(ItemSprType.RandomCard);
                    break;
                default:
                    break;
            }

            // Equal bounds show one value (Min 1000 gives "1,000"); otherwise a range such as "100
            // ~ 500".
            if (specBoxInfo.items[i].Min == specBoxInfo.items[i].Max)
            {
                data.valueStr = Util.GetThousandCommaText(specBoxInfo.items[i].Min);
            }
            else
            {
                data.valueStr = Util.GetThousandCommaText(specBoxInfo.items[i].Min) + " ~ " + Util.GetThousandCommaText(specBoxInfo.items[i].Max);
            }

            // data is declared inside the loop, so each entry's click log sees its own descStr.
            data.action = delegate ()
            {
                Debug.Log("OnClick" + data.descStr);
            };

            dataList.Add(data);
        }

        module.SetDataList(dataList);
    }

    public void OnClickClaim()
    {
        base.OnClose();
    }

    /// <summary>
    /// The back key closes through base.OnClose, like the claim action.
    /// </summary>
    public override void OnClickBackKey()
    {
        OnClickClaim();
    }
}
