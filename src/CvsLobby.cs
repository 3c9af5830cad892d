/*
 * Drives the lobby screen. It binds the menu buttons to screen navigation, shows the selected deck
 * as card models in showcase holders, and locks menus while the user's level is below option spec
 * values. On the first enable after tutorial step 6 it runs a popup chain (guest login, then
 * notice, then daily bonus), where closing each popup opens the next and purchasing is initialized
 * at the end. Screen stack callbacks toggle the bottom chest canvas and subscribe
 * OnUpdateBottomChest so the stone doubler banner refreshes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class CvsLobby : FullScreen
{
    public static CvsLobby instance;

    [SerializeField]
    private GameObject[] _showcaseHolder;

    [SerializeField]
    private Text _txtDeckName;

    [SerializeField]
    private Button[] _btns;

    [SerializeField]
    private Button _btnPrevDeck;

    [SerializeField]
    private Button _btnNextDeck;

    [SerializeField]
    private GameObject[] _notiIcons;

    [SerializeField]
    private GameObject _deckSelectIcon;

    [SerializeField]
    private GameObject[] _deckDotIcon;

    [SerializeField]
    private GameObject[] _deckLockIcon;

    [SerializeField]
    private UIStoneDoubler _bannerStoneDoubler;

    [SerializeField]
    private GameObject _talentMenuLock;

    [SerializeField]
    private GameObject _goDispatchLock;

    [SerializeField]
    private GameObject _arenaLock;

    [SerializeField]
    private Text _txtTalentUnlockLv;

    [SerializeField]    
    private Text _txtDispatchUnlockLv;

    [SerializeField]
    private Text _txtArenaUnlockLv;

    [SerializeField]
    private SpeechBubbleController _talentUnlockDes;

    [SerializeField]
    private SpeechBubbleController _dispatchBubble;

    [SerializeField]
    private SpeechBubbleController _arenaUnlockDes;

    [SerializeField]
    private Transform _btnGroupBottomLeft;

    [SerializeField]
    private Transform _btnGroupBottomRight;


    /// <summary>
    /// One entry per showcase holder: index 0 holds the main card and higher indexes hold slot
    /// cards. An entry is null while its holder is empty.
    /// </summary>
    private UILobbyCard[] _showcaseCards;
    /// <summary>
    /// Changed only by LoadDeck after its range check, so it always names an existing user deck.
    /// </summary>
    private int _deckIndex;
    /// <summary>
    /// Makes the popup chain run only on the first OnEnable of this instance.
    /// </summary>
    private bool _isFirstLoading = true;

    public override void Awake()
    {
        base.Awake();
        instance = this;

        if (Util.IsSafeRange(_btns, 3))
        {
            #region Left Menu
            // Buttons are bound by array position: 0 shop, 1 talent, 2 deck, 3 battle, 4 dispatch,
            // 5 arena. The inspector order must match this.
            _btns[0].onClick.AddListener(OnClickShop);
            _btns[1].onClick.AddListener(OnClickTalent);
            #endregion
            #region Right Menu
            _btns[2].onClick.AddListener(OnClickDeck);
            _btns[3].onClick.AddListener(OnClickBattle);
            _btns[4].onClick.AddListener(OnClickDispatch);
            _btns[5].onClick.AddListener(OnClickArena);
            #endregion
        }

        _btnPrevDeck.onClick.AddListener(OnClickPrevDeck);
        _btnNextDeck.onClick.AddListener(OnClickNextDeck);

        // Sized to match the holders, so showcase index i always refers to holder i.
        _showcaseCards = new UILobbyCard[_showcaseHolder.Length];
    }

    private void OnEnable()
    {
        // The lobby uses a drag threshold of 2.0. Leaving it by pop or down restores 0.3.
        UISetDragHold.instance.SetDragThreshold(2.0f);
        MNUI.instance.OnActiveCanvas(eCanavs.CvsTopBar, true);
        // The saved index is loaded before LoadDeck runs. If that index is out of range, LoadDeck
        // returns without change and the previous _deckIndex stays.
        MNUserData.instance.LoadLocalSelectDeckIndex();
        LoadDeck(MNUserData.instance.deck_idx);

        if(_isFirstLoading)
        {
            _isFirstLoading = false;
            // Each Try method returns true when it shows or requests a popup, and that popup's
            // close callback continues the chain. For example, for an unauthenticated user not yet
            // shown anything today, the chain goes guest popup, then notice, then daily bonus,
            // then purchasing initialization.
            if(MNUserData.instance.tutorial_step > 6)
            {
                if (!TryShowGuestLoginPopup())
                {
                    if (!TryShowNoticePopup())
                    {
                        if(!TryShowDailyBonusPopup())
                        {
                            // No popup was due, so purchasing is initialized right away instead of
                            // after a popup closes.
                            MGPurchaser.instance.InitializePurchasing();
                        }
                    }
                }
            }
        }
        
        // 디스패치 잠김 해제
        int unlockConditionLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.DispatchUnLockLv).option_value);
        _txtDispatchUnlockLv.text = string.Format("Lv.<color=#FCBB01>{0}</color>", unlockConditionLv);
        // For example, with an unlock level of 10, a level 9 user sees the lock and the bubble
        // below is enabled. At level 10 both are off.
        _goDispatchLock.SetActive(MNUserData.instance.level < unlockConditionLv);

        if (MNUserData.instance.level >= unlockConditionLv)
        {
            _dispatchBubble.enabled = false;
        }
        else
        {
            _dispatchBubble.enabled = true;
            // The bubble asks NeedShowDispatchLockBubble each time it decides whether to appear.
            _dispatchBubble.SetCondition(NeedShowDispatchLockBubble);
            _dispatchBubble.useLocalizeData = false;
        }
        
        // 재능 잠김 여부 확인
        int talentUnLockLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.TalentMenuOpenLv).option_value);
        if (MNUserData.instance.level >= talentUnLockLv)
        {
            _talentMenuLock.SetActive(false);
            _talentUnlockDes.enabled = false;
        }
        else
        {
            _talentMenuLock.SetActive(true);
            _talentUnlockDes.enabled = true;
            _talentUnlockDes.SetCondition(NeedShowTalentLockBubble);
            _talentUnlockDes.useLocalizeData = false;
            // The unlock level text is written only in the locked branch. The dispatch text above
            // is written every time.
            _txtTalentUnlockLv.text = string.Format("Lv.<color=#FCBB01>{0}</color>", talentUnLockLv);
        }

        // 아레나 잠김 여부 확인
        int arenaUnlockLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaOpenLv).option_value);
        if (MNUserData.instance.level >= arenaUnlockLv)
        {
            _arenaLock.SetActive(false);
            _arenaUnlockDes.enabled = false;
        }
        else
        {
            _arenaLock.SetActive(true);
            _arenaUnlockDes.enabled = true;
            _arenaUnlockDes.SetCondition(NeedShowArenaLockBubble);
            _arenaUnlockDes.useLocalizeData = false;
            _txtArenaUnlockLv.text = string.Format("Lv.<color=#FCBB01>{0}</color>", arenaUnlockLv);
        }       

        // 버튼 위치 조절(태블릿)        
        if (Util.IsTablet())
        {
            // Tablets shift the two bottom button groups by fixed offsets. Other devices reset
            // them to the origin.
            _btnGroupBottomLeft.localPosition = new Vector3(178.0f, 0f, 0f);
            _btnGroupBottomRight.localPosition = new Vector3(0f, 116.0f, 0f);
        }
        else
        {
            _btnGroupBottomLeft.localPosition = Vector3.zero;
            _btnGroupBottomRight.localPosition = Vector3.zero;
        }
    }

    public override void SetActive(bool active)
    {
        base.SetActive(active);

        // During tutorial steps below 1, deactivating also drops the bottom chest subscription.
        if (MNUserData.instance.tutorial_step < 1 && !active)
        {
            CvsBottomChest.instance.UpdateStoneCallback -= OnUpdateBottomChest;
        }
    }

    public override void OnStackScreen()
    {
        base.OnStackScreen();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomChest);

        // Subscribed on every stack and removed on pop. OnDownScreen keeps it, so the banner still
        // refreshes while another screen covers the lobby.
        CvsBottomChest.instance.UpdateStoneCallback += OnUpdateBottomChest;
    }

    public override void OnPopScreen()
    {
        UISetDragHold.instance.SetDragThreshold(0.3f);
        base.OnPopScreen();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomChest, false);

        CvsBottomChest.instance.UpdateStoneCallback -= OnUpdateBottomChest;
    }

    public override void OnDownScreen()
    {
        UISetDragHold.instance.SetDragThreshold(0.3f);
        base.OnDownScreen();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomChest, false);
    }

    public override void OnUpScreen()
    {
        base.OnUpScreen();
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomChest, true);
    }

    public void OnClickShop()
    {
        // Shop spec is refetched when the cached refresh time has run out or nothing is cached
        // yet; the cell caches are cleared first so stale cells are not reused (a shop not yet
        // opened has none).
        if(MNUserData.instance._expireRefreshTime <= 0 || MNSpecData.instance._shopInfoDic.Count == 0)
        {
            if (CvsShop.instance != null) CvsShop.instance.ClearCellDics();
            MNNetwork.instance.Protocol_spec_shop_Req(OpenShop);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else
        {
            OpenShop();
        }
    }

    private void OpenShop()
    {
        MNUserData.instance._eGoods = eGoodsType.Empty4;
        MNUI.instance.StackFullScreen(eCanavs.CvsShop);
    }

    public void OnClickTalent()
    {
        // The click is ignored while the lock object is active in the hierarchy, which is the same
        // state the bubble condition checks.
        if (_talentMenuLock.activeInHierarchy)
        {
            return;
        }

        MNUI.instance.StackFullScreen(eCanavs.CvsCharacteristic);
    }

    public void OnClickDeck()
    {
        LinkParams param = new LinkParams();
        param.Add("mode", DeckMode.BattleDeck.ToString());
        MNUI.instance.StackFullScreen(eCanavs.CvsDeck, param);
    }

    public void OnClickBattle()
    {
        MNUI.instance.StackFullScreen(eCanavs.CvsWorldMap);
    }

    public void OnClickArena()
    {
        if (_arenaLock.activeInHierarchy)
        {
            return;
        }

        MNUI.instance.StackFullScreen(eCanavs.CvsMainArena);
    }

    public void OnClickDispatch()
    {
        // Dispatch rechecks the level against the spec at click time instead of reading the lock
        // object.
        int unlockDispatchLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.DispatchUnLockLv).option_value);
        if (unlockDispatchLv > MNUserData.instance.level)
        {
            return;
        }

        MNUI.instance.StackFullScreen(eCanavs.CvsDispatch);
    }

    public void OnClickNextDeck()
    {
        // LoadDeck ignores out-of-range indexes, so pressing next on the last deck leaves
        // _deckIndex unchanged and saves the same value again.
        LoadDeck(_deckIndex + 1);
        MNUserData.instance.deck_idx = _deckIndex;
        MNUserData.instance.SaveLocalSelectDeckIndex();
    }

    public void OnClickPrevDeck()
    {
        LoadDeck(_deckIndex - 1);
        MNUserData.instance.deck_idx = _deckIndex;
        MNUserData.instance.SaveLocalSelectDeckIndex();
    }

    public void OnClickShowcaseBox(int index)
    {
        // Out-of-range indexes and empty holders are ignored, so the click does nothing there.
        if (Util.IsSafeRange(_showcaseCards, index))
        {
            if (null != _showcaseCards[index])
            {
                 _showcaseCards[index].OnClickCard();
            }
        }
    }

    public void CheckNotiIcons()
    {
    }

    public void LoadDeck(int deckIndex)
    {
        // The valid range comes from GetUserDeckCount. The arrow buttons in RefreshDeckUI are
        // driven by GetMaxDeckCount.
        if (deckIndex < 0 || deckIndex >= MNUserData.instance.GetUserDeckCount())
        {
            return;
        }

        _deckIndex = deckIndex;
        RefreshDeckUI(deckIndex);

        UserDeckData userDeck = MNUserData.instance.GetUserDeckData(deckIndex);

        for (int i = 0; i < _showcaseHolder.Length; ++i)
        {
            // Set showcase index 0 => main_card
            // Set showcase index more than 0 =>  slot_cards
            if (i != 0 && !Util.IsSafeRange(userDeck.slotList, i - 1))
            {
                // This holder has no matching slot in the deck, so any card left there from a
                // previous deck is destroyed.
                if (null != _showcaseCards[i])
                {
                    DestroyImmediate(_showcaseCards[i].gameObject);
                    _showcaseCards[i] = null;
                }
                continue;
            }

            // Holder 0 shows the general card. Holder i shows slot i-1; for example, holder 2
            // shows slotList[1].
            int cardIndex = i == 0 ? userDeck.general_idx : userDeck.slotList[i - 1];
            CardBasic tableData = MNSpecData.instance.GetCardData(cardIndex);
            // If the spec has no card for this index, the holder keeps whatever it already shows.
            if (tableData != null)
            {
                // The pool key and the expected GameObject name are the same string. A card is
                // reused only when its object name equals it exactly.
                string cardResourceName = "UI_Lobby_" + tableData.eCard.ToString();

                // 현재 인스턴스롸 동일하지 않으면 파괴 후 재부착
                if (null != _showcaseCards[i] && !_showcaseCards[i].gameObject.name.Equals(cardResourceName))
                {
                    _showcaseCards[i].transform.parent = null;
                    DestroyImmediate(_showcaseCards[i].gameObject);
                    _showcaseCards[i] = null;
                }
                if (null == _showcaseCards[i])
                {
                    print(cardResourceName);

                    // 신규 인스턴스
                    GameObject newCard = MNObjectPool.Instance.PopFromPool(cardResourceName, null);

                    // SetParent keeps world scale by default and so changes localScale. The
                    // prefab's local scale is saved first, so non-magic cards get it back, while
                    // magic cards are set to one.
                    Vector3 prefab_reset_scale = newCard.transform.localScale;
                    newCard.transform.SetParent(_showcaseHolder[i].transform);
                    newCard.transform.localPosition = Vector3.zero;
                    newCard.SetActive(true);

                    if (eUnitType.Magic == tableData.type)
                    {
                        newCard.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        newCard.transform.localScale = prefab_reset_scale;
                    }

                    // Cached so later deck loads can compare names and forward showcase clicks.
                    _showcaseCards[i] = newCard.GetComponent<UILobbyCard>();
                }
            }
        }
    }

    private void RefreshDeckUI(int deckIndex)
    {
        int maxDeckCount = GameUtils.GetMaxDeckCount();

        // For example, with maxDeckCount 3 and deckIndex 2, prev is enabled and next is disabled.
        // With a single deck both are disabled.
        if (maxDeckCount == 1)
        {
            _btnPrevDeck.interactable = false;
            _btnNextDeck.interactable = false;
        }
        else if (deckIndex == 0)
        {
            _btnPrevDeck.interactable = false;
            _btnNextDeck.interactable = true;
        }
        else if (deckIndex == maxDeckCount - 1)
        {
            _btnPrevDeck.interactable = true;
            _btnNextDeck.interactable = false;
        }
        else
        {
            _btnPrevDeck.interactable = true;
            _btnNextDeck.interactable = true;
        }

        // Moves the selection marker onto the dot of the selected deck.
        _deckSelectIcon.transform.localPosition = _deckDotIcon[deckIndex].transform.localPosition;
        // Exactly three dots and three lock icons are walked, so both arrays need at least three
        // entries. With maxDeckCount 2, dots 0 and 1 show and slot 2 shows a lock.
        for (int i = 0; i < 3; i++)
        {
            _deckDotIcon[i].SetActive(i < maxDeckCount);
            _deckLockIcon[i].SetActive(i >= maxDeckCount);
        }

        // Label text plus a 1-based number, so deckIndex 0 shows as 1.
        _txtDeckName.text = MNSpecData.instance.GetText(6) + " " + (deckIndex + 1).ToString();
    }

    public void OnUpdateBottomChest(eWstoneType type)
    {
        _bannerStoneDoubler.Refresh();
    }

    public void RefreshStoneDoubler()
    {
        _bannerStoneDoubler.Refresh();
    }

    public bool TryShowDailyBonusPopup()
    {
        var dayId = Util.GetDayIdValue();
        // The popup is shown when the stored day id for this user is older than today's. Nothing
        // in this method writes that key.
        if (PlayerPrefEx.getInt("LastDailBonusShowTime" + MNUserData.instance.cauid, 0) < dayId)
        {
            var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupDailyBonusWeek, true) as Popup;
            if (null != popup)
            {
                popup.CloseCallback += (eCanavs _) =>
                {
                    // 상점정보 초기화는 팝업이 닫힌 뒤에 한다
                    MGPurchaser.instance.InitializePurchasing();
                };
            }
            // Returns true even when the cast to Popup fails. In that case no close callback
            // initializes purchasing.
            return true;
        }

        return false;
    }

    public bool TryShowNoticePopup()
    {
        var dayId = Util.GetDayIdValue();
        if (PlayerPrefEx.getInt("LastNoticeShowTime" + MNUserData.instance.cauid, 0) < dayId)
        {
            // The popup opens only when the server replies. The method returns true at once, so
            // the caller does not initialize purchasing itself.
            MNNetwork.instance.Protocol_check_notice_Req(() =>
            {
                var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupNotice, true) as Popup;
                if (null != popup)
                {
                    popup.CloseCallback += (eCanavs _) =>
                    {
                        TryShowDailyBonusPopup();
                    };
                }
            });
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
            return true;
        }

        return false;
    }

    public bool NeedShowDispatchLockBubble()
    {
        // goDispatchLock 이 켜지는 timming 과 스크립트 실행 순서 차이 때문에
        // 함수 콜에 goDispatchLock 의 활성화 여부를 체크해야 한다.
        if (_goDispatchLock.activeInHierarchy)
        {
            int dispatch_open_lv = int.Parse(MNSpecData.instance.GetOption(eOptionType.DispatchUnLockLv).option_value);
            string strContent = string.Format(MNSpecData.instance.GetText(70), dispatch_open_lv);
            _dispatchBubble.SetBubbleText(strContent);
        }
        // Each call rebuilds the bubble text from the spec level before returning the lock state.
        return _goDispatchLock.activeInHierarchy;
    }
    public bool NeedShowTalentLockBubble()
    {
        if(_talentMenuLock.activeInHierarchy)
        {
            int talent_unlock_lv = int.Parse(MNSpecData.instance.GetOption(eOptionType.TalentMenuOpenLv).option_value);
            string strContent = string.Format(MNSpecData.instance.GetText(70), talent_unlock_lv);
            _talentUnlockDes.SetBubbleText(strContent);
        }
        // Same pattern as the dispatch check, using the talent lock and its own unlock level.
        return _talentMenuLock.activeInHierarchy;
    }
    public bool NeedShowArenaLockBubble()
    {
        if(_arenaLock.activeInHierarchy)
        {
            int arena_unlock_lv = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaOpenLv).option_value);
            string strContent = string.Format(MNSpecData.instance.GetText(70), arena_unlock_lv);
            _arenaUnlockDes.SetBubbleText(strContent);
        }

        // Same pattern again, for the arena lock.
        return _arenaLock.activeInHierarchy;
    }

    public bool TryShowGuestLoginPopup()
    {
        // 로그인을 못해서 게스트모드로 진행중이면
        if(!UnityEngine.Social.localUser.authenticated)
        {
            var dayID = Util.GetDayIdValue();
            if(PlayerPrefEx.getInt("LastGuestLoginShowTime" + MNUserData.instance.cauid, 0) < dayID)
            {
                var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupGuestMode, true) as Popup;
                if(null != popup)
                {
                    popup.CloseCallback += (eCanavs _) =>
                    {
                        // Closing the guest popup continues the chain with the notice check.
                        TryShowNoticePopup();
                    };
                }
                return true;
            }
        }
        return false;
    }
}
