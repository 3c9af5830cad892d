/*
 * Drives one reward-box slot. Awake wires the buttons and reads the stored lock state for extra
 * slots 5 and 6, looks up their price, and shows either the lock or the box. Update polls user
 * data every frame to pick counting down, ready, or empty. Normal slots use per-slot time and
 * box-index lists; other types use the free refresh-box timer. OnClickReceive either opens an info
 * popup while time remains or sends an open request, and DoAfterProtocol then empties the slot.
 * OnClickSlotBuy buys an extra slot, or opens the charge popup when jewels are short.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIBox : MonoBehaviour
{
    public int idx;

    /// <summary>
    /// RefreshBox treats any value other than 1 as locked; SetState leaves it at -1 for slots other
    /// than 5 and 6.
    /// </summary>
    public int _state;
    // 0 : Normal
    // 1 : Open

    public GameObject _goLock;
    public GameObject _goBox;
    public Button _btnReceive;
    public Button _btnJewelOpen;
    public Button _btnSlotBuy;
    private float _time;
    public Text _txtTime;
    public Text _txtGem;
    public Image _imgBox;

    public GameObject _goGroup;
    public GameObject _goOutGlow;
    public GameObject _goSlotTxt;

    public GameObject _txtSlot;
    public GameObject _txtLock;

    public UIBoxType type;

    //추가슬롯
    public Text _slotPrice;
    /// <summary>
    /// Set by SetPrice. It stays null when no shop entry matches or _slotPrice is unassigned, and
    /// OnClickSlotBuy reads its Price and Idx.
    /// </summary>
    ShopInfo _shopInfo;

    void SetPrice()
    {
        if (_slotPrice == null)
            return;

        for (int i = 0; i < MNSpecData.instance._shopInfoList.Count; i++)
        {
            // Slot 5 looks up shop entry 27, and any other idx looks up 28; SetPrice is only
            // called for 5 and 6.
            if (MNSpecData.instance._shopInfoList[i].Idx == (idx == 5 ? 27 : 28))
            {
                _shopInfo = MNSpecData.instance._shopInfoList[i];
                _slotPrice.text = _shopInfo.Price.ToString();
                return;
            }
        }
    }

    void SetState()
    {
        _state = -1;
        if (idx == 5)
        {
            _state = MNUserData.instance._userBox6State;
        }

        if (idx == 6)
        {
            _state = MNUserData.instance._userBox7State;
            // The seventh slot's buy button appears only once the sixth slot is unlocked, so slots
            // unlock in order.
            _btnSlotBuy.gameObject.SetActive(MNUserData.instance._userBox6State == 1);
        }
    }

    public void OnClickSlotBuy()
    {
        if (MNUserData.instance.jewel < _shopInfo.Price)
        {
            PopupGoldJewelCharge p = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge, true) as PopupGoldJewelCharge;
            p.Init(10501);
            return;
        }


        // On success, the stored slot state is updated so that Update and later Awake calls see
        // the slot unlocked, then the lock and box objects are refreshed.
        MNNetwork.instance.Protocol_game_buy_product_Req(_shopInfo.Idx, _shopInfo.PdtType, _shopInfo.ItemType, _shopInfo.ItemIdx, () =>
        {
            if (idx == 5)
            {
                MNUserData.instance._userBox6State = 1;
            }

            if (idx == 6)
            {
                MNUserData.instance._userBox7State = 1;
            }

            _state = 1;
            RefreshBox();
        });

        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }


    void Awake()
    {
        _btnReceive.onClick.AddListener(OnClickReceive);
        _btnJewelOpen.onClick.AddListener(OnClickReceive);

        if (_btnSlotBuy != null)
            _btnSlotBuy.onClick.AddListener(OnClickSlotBuy);

        // SetState must run before RefreshBox, because RefreshBox reads _state.
        SetState();

        if (idx == 5 || idx == 6)
            SetPrice();

        RefreshBox();
    }


    public void OnClickJewelOpen()
    {
    }


    public void OnClickReceive()
    {
        if (type == UIBoxType.Normal)
        {
            // Nothing happens when the slot's box index is -1. Remaining time above zero opens the
            // info popup for this box and slot; zero sends an open request with mode 0.
            if (MNUserData.instance._userBoxIdxList[idx] != -1)
            {
                //젬으로 오픈

                if (GameUtils.GetRemainTimeBoxOpen(idx) > 0)
                {
                    PopupRewardBoxInfo.boxIndex = MNUserData.instance._userBoxIdxList[idx];
                    PopupRewardBoxInfo.idx = idx;
                    MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardBoxInfo, true);
                }
                else
                {
                    //보상
                    PopupRewardCommon.boxIndex = MNUserData.instance._userBoxIdxList[idx];
                    MNNetwork.instance.Protocol_reward_open_box_slot_Req(idx, 0, DoAfterProtocol); //0 개방

                    MNNetwork.instance.SendFirstPacketInProtocolQueue();
                }
            }
        }
        else
        {
            // The refresh box opens only when its timer is exactly zero, using mode 1.
            if (GameUtils.GetRemainTimeRefreshBoxOpen() == 0)
            {
                PopupRewardCommon.boxIndex = MNUserData.instance._userRefreshIdx;
                MNNetwork.instance.Protocol_reward_open_box_slot_Req(idx, 1, DoAfterProtocol);  //1 무료

                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }
    }

    /// <summary>
    /// Setting the box index to 0 and the time to -1 sends Update into its empty-slot branch,
    /// because time is neither above nor equal to zero.
    /// </summary>
    private void DoAfterProtocol()
    {
        if (type == UIBoxType.Normal)
        {
            MNUserData.instance._userBoxIdxList[idx] = 0;
            MNUserData.instance._userBoxTimeList[idx] = -1;
        }
    }

    /// <summary>
    /// Leaves the current sprite unchanged when the spec or the sprite cannot be found.
    /// </summary>
    public void RefreshBoxImage()
    {
        if (type == UIBoxType.Normal)
        {
            SpecRewardBoxInfo info = MNSpecData.instance.GetSpecRewardBoxInfo(MNUserData.instance._userBoxIdxList[idx]);
            if (info != null)
            {
                Sprite boxImg = ResourceLoader.LoadBoxSpriteByIndex(info.BoxImg);
                if (boxImg != null)
                {
                    _imgBox.sprite = boxImg;
                }
            }
        }
    }
	
	
    private void RefreshBox()
    {
        if (_goLock != null)
            _goLock.SetActive(_state != 1);

        if (_goBox != null)
            _goBox.SetActive(_state == 1);

    }

    private void Update()
    {
        if (_txtSlot != null)
        {
            _txtSlot.SetActive(!_goGroup.activeSelf);
        }

        if (_txtLock != null)
            _txtLock.SetActive(MNUserData.instance._userBox6State != 1);

        if (idx == 6)
        {
            if (_btnSlotBuy != null)
                _btnSlotBuy.gameObject.SetActive(MNUserData.instance._userBox6State == 1);
        }

        // Locked slots skip all the state display below.
        if (_goLock != null && _goLock.activeSelf)
            return;

        // While the top bar's effect is showing this slot, the slot is drawn as empty.
        if (CvsTopBar.effectShowingIndex == idx && type == UIBoxType.Normal)
        {
            _goGroup.SetActive(false);
            _goSlotTxt.SetActive(true);
            _txtTime.text = "";
            _time = 0;
            _btnReceive.gameObject.SetActive(false);
            _goOutGlow.SetActive(false);
            return;
        }

        if (type == UIBoxType.Normal)
        {
            // Three cases: time above 0 shows the countdown and gem cost; time 0 with a nonzero
            // box index shows the glow and receive button; anything else shows the empty slot.
            if (MNUserData.instance._userBoxTimeList[idx] > 0)
            {
                _goOutGlow.SetActive(false);
                _txtTime.text = Util.GetReplaceTime3(MNUserData.instance._userBoxTimeList[idx]);
                _goGroup.SetActive(true);
                _goSlotTxt.SetActive(false);
                _btnReceive.gameObject.SetActive(false);
                _txtGem.text = GameUtils.GetJewelCostForBoxOpen(MNUserData.instance._userBoxTimeList[idx]).ToString();
                RefreshBoxImage();
            }

            else if (MNUserData.instance._userBoxTimeList[idx] == 0 && MNUserData.instance._userBoxIdxList[idx] != 0)
            {
                _goOutGlow.SetActive(true);
                _goSlotTxt.SetActive(false);
                _goGroup.SetActive(true);
                _txtTime.text = "";
                _time = 0;
                _btnReceive.gameObject.SetActive(true);
                RefreshBoxImage();
            }
            else
            {
                _goGroup.SetActive(false);
                _goSlotTxt.SetActive(true);
                _txtTime.text = "";
                _time = 0;
                _btnReceive.gameObject.SetActive(false);
                _goOutGlow.SetActive(false);
            }
        }
        else
        {
            // When the timer is zero and the refresh index is 0, no branch matches and the objects
            // keep their previous state.
            if (MNUserData.instance._userFreeBoxTime > 0)
            {
                _goOutGlow.SetActive(false);
                _txtTime.text = Util.GetReplaceTime3(MNUserData.instance._userFreeBoxTime);
                _goGroup.SetActive(true);
                _goSlotTxt.SetActive(false);
                _btnReceive.gameObject.SetActive(false);
            }
            else if (MNUserData.instance._userFreeBoxTime == 0 && MNUserData.instance._userRefreshIdx != 0)
            {
                _goOutGlow.SetActive(true);
                _goSlotTxt.SetActive(false);
                _goGroup.SetActive(true);
                _txtTime.text = "";
                _time = 0;
                _btnReceive.gameObject.SetActive(true);
            }
        }

    }
}
