/*
 * Drives the settings popup. It shows the player's nickname, a profile thumbnail picker and on/off
 * option buttons, and writes option changes through PlayerPrefEx. On enable it repaints everything
 * through Refresh, builds one thumbnail per owned Unit or General card, and puts a check mark on
 * the card that matches the stored profile image. Picking a thumbnail only changes _selectCardIdx
 * and the images on screen; the server request for the new profile image is sent in OnClose, and
 * only if the choice differs. Each option handler flips its stored 0/1 value, applies its side
 * effect, then calls Refresh so the sprites match the stored values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Facebook.Unity;
using UnityEngine.SocialPlatforms;

public class PopupSetting : Popup
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static PopupSetting instance;

    /// <summary>
    /// The nickname button stays usable only while the locally stored change count is below this,
    /// so with 1 a single change is allowed.
    /// </summary>
    public const int MAX_SET_NICKNAME_COUNT = 1;

    public static int boxIndex;

    public Text _txtNickname;
    public Button _btnModify;
    public GameObject _btnGoogleLogin;
    public GameObject _btnGameCenter;


    public GameObject _goOption;

    /// <summary>
    /// Holds the thumbnail picker; it is shown or hidden against _goOption by the two tab toggle
    /// handlers.
    /// </summary>
    public GameObject _goThumList;

    // Text colour of the tab not shown (the shown tab's text is white).
    public Color _disableTabColor = Color.gray;

    /// <summary>
    /// Template for one thumbnail. CreateThum instantiates it and activates each copy, so the
    /// template itself can stay inactive.
    /// </summary>
    public GameObject _cell;
    public Transform _thumRoot;
    /// <summary>
    /// Check mark that is moved under whichever thumbnail is selected.
    /// </summary>
    public Transform _selectCheck;
    /// <summary>
    /// Working selection. It starts as the stored profile image on enable and is committed to user
    /// data and the server only in OnClose.
    /// </summary>
    public int _selectCardIdx;
    /// <summary>
    /// Keyed by the card's eCard name, so several owned cards with the same eCard share one
    /// thumbnail and re-enabling the popup does not duplicate thumbnails.
    /// </summary>
    public Dictionary<string, UIProfileThum> _cellThumDic = new Dictionary<string, UIProfileThum>();

    /// <summary>
    /// Rest scale that ScaleUp bounces around and settles back to.
    /// </summary>
    Vector3 _baseScale = new Vector3(1f, 1f, 1f);

    public Text _txtGameVer;
    public Text _txtUserId;
    public Text _txtDeviceId;

    public GameObject _imgGoogleIcon;


    #region Inspector

    [SerializeField] public Text _optionTxt;
    [SerializeField] public Text _profileTxt;
    /// <summary>
    /// Indexed by the integer value of PopupSettingItemType, so element order must follow that
    /// enum, including the GoogleLogin slot; _offIcons uses the same indexing.
    /// </summary>
    [SerializeField] Image[] _settingButtonss;
    [SerializeField] Image[] _offIcons;
    [SerializeField] Text _gloginState;

    [SerializeField] UIProfileThum _thumbnailImage;
    #endregion

    /// <summary>
    /// Option item types that have a stored on/off value, mapped to their PlayerPrefEx key. Refresh
    /// skips any item type that is missing here.
    /// </summary>
    private Dictionary<PopupSettingItemType, eLocalData> _settingKey = new Dictionary<PopupSettingItemType, eLocalData>()
    {
        { PopupSettingItemType.Sound              , eLocalData.OptionSound },    // 효과음
        { PopupSettingItemType.Music              , eLocalData.OptionBgm },      // 배경음
        { PopupSettingItemType.Baterry            , eLocalData.OptionBaterry },  // 배터리 절약
        { PopupSettingItemType.Vibrate            , eLocalData.OptionVibrate },  // 진동
        { PopupSettingItemType.LocalNotification  , eLocalData.OptionLocalNotification } // 앱 호출
};

    /// <summary>
    /// Finds the first thumbnail whose card index equals _selectCardIdx and moves the check mark
    /// onto it. If none matches, the check mark stays wherever OnEnable left it.
    /// </summary>
    void RefreshCheckPos()
    {
        foreach (var cell in _cellThumDic)
        {
            if (cell.Value._idx == _selectCardIdx)
            {
                _selectCheck.gameObject.SetActive(true);

                // SetParent keeps the world position by default, so local position and scale are
                // reset afterwards to centre the mark on the thumbnail at unit scale.
                _selectCheck.SetParent(cell.Value._imgThum.transform);
                _selectCheck.localPosition = new Vector3(0, 0, 0);
                _selectCheck.localScale = new Vector3(1, 1, 1);
                
                // Also shows the selected card in the large thumbnail at the top of the popup.
                _thumbnailImage.Init(MNSpecData.instance.GetCardData(_selectCardIdx), false);

                return;
            }
        }


    }

    public void CreateThumList()
    {
        // Runs on every enable; thumbnails that already exist are skipped, so only newly owned
        // cards add cells.
        foreach (KeyValuePair<int,UserCardData> items in MNUserData.instance._userCardDataDic)
        {
            CardBasic cardData = MNSpecData.instance.GetCardData(items.Value.card_idx);

            // Only Unit and General cards can be used as profile images; other card types are
            // ignored.
            if (cardData.type == eUnitType.Unit || cardData.type == eUnitType.General)
            {
                string key = cardData.eCard.ToString();

                if (_cellThumDic.ContainsKey(key) == false)
                {
                    CreateThum(cardData);
                }
            }
        }
    }

    public void CreateThum(CardBasic data)
    {
        // The new cell is parented under _thumRoot, and its scale is reset to 1 because
        // reparenting can leave it scaled.
        GameObject obj = Instantiate(_cell);
        Transform trans = obj.transform;
        trans.SetParent(_thumRoot);
        obj.SetActive(true);

        trans.localScale = new Vector3(1, 1, 1);

        UIProfileThum cell = trans.GetComponent<UIProfileThum>();

        // The click callback captures this cell, so a tap hands its own card index to OnClickThum.
        cell.Init(data, () =>
        {
            OnClickThum(cell);
        });

        // Dictionary.Add throws on an existing key, which is why CreateThumList checks ContainsKey
        // before calling here.
        _cellThumDic.Add(data.eCard.ToString(), cell);
    }

    /// <summary>
    /// Moves the check mark to the tapped cell and makes it the working selection. The top bar and
    /// the large thumbnail update at once, but nothing is saved or sent until OnClose.
    /// </summary>
    public void OnClickThum(UIProfileThum cell)
    {
        _selectCheck.gameObject.SetActive(true);

        _selectCheck.SetParent(cell._imgThum.transform);
        _selectCheck.localPosition = new Vector3(0, 0, 0);
        _selectCheck.localScale = new Vector3(1, 1, 1);

        _selectCardIdx = cell._idx;

        // Temp 임시로 적용
        if (CvsTopBar.instance != null)
        {
            CvsTopBar.instance._profileThum.Init(MNSpecData.instance.GetCardData(cell._idx));
        }

        _thumbnailImage.Init(MNSpecData.instance.GetCardData(cell._idx), false);
    }

    /// <summary>
    /// Commits the picked profile image: local user data is updated first, then the request is
    /// queued and the first packet in the queue is sent. If the choice did not change, no request
    /// is made.
    /// </summary>
    public override void OnClose()
    {
        if (MNUserData.instance.profile_img != _selectCardIdx)
        {
            MNUserData.instance.profile_img = _selectCardIdx;

            MNNetwork.instance.Protocol_user_set_profile_img_Req(_selectCardIdx);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }

        base.OnClose();
    }

    // Event 적용용
    public void ScaleUp(Transform ts)
    {
        // Kills tweens already running on the transform, so repeated taps restart the bounce from
        // its current scale instead of stacking animations.
        ts.DOKill();

        Sequence sequence = DOTween.Sequence();
        // Runs the sequence on unscaled time, so it still plays when Time.timeScale is 0.
        sequence.SetUpdate(true);
        
        // Three 0.1 s steps, 0.3 s in all: with a base scale of 1 the transform goes to 1.15, then
        // 0.9, then back to 1.
        sequence.Append(ts.DOScale(new Vector3(_baseScale.x + 0.15f, _baseScale.y + 0.15f, _baseScale.z + 0.15f), 0.1f));
        sequence.Append(ts.DOScale(new Vector3(_baseScale.x - 0.1f, _baseScale.y - 0.1f, _baseScale.z - 0.1f), 0.1f));
        sequence.Append(ts.DOScale(new Vector3(_baseScale.x, _baseScale.y, _baseScale.z), 0.1f));
    }


    #region Override

    public override void Awake()
    {
        base.Awake();

        instance = this;

        _btnModify.onClick.AddListener(OnClickModify);

        // Loads the stored nickname change count that Refresh and OnClickModify compare against
        // MAX_SET_NICKNAME_COUNT.
        MNLocalData.instance.LoadFile(MNLocalData.instance.setNicknameCountKey);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Refresh runs before the selection is reloaded; it only repaints nickname, options and
        // login state, so it does not depend on _selectCardIdx.
        Refresh();
        _selectCardIdx = MNUserData.instance.profile_img;

        // Parks the check mark far off screen, so a stale position is not visible when
        // RefreshCheckPos finds no matching thumbnail.
        _selectCheck.position = new Vector2(-9999, 9999);
        // Thumbnails must exist before RefreshCheckPos, because that method only searches
        // _cellThumDic.
        CreateThumList();
        RefreshCheckPos();

        _txtGameVer.text = BundleVersion.bundleversion;

        _btnGoogleLogin.SetActive(true);
        _btnGameCenter.SetActive(false);
    }
    #endregion

    public void OnClickProfileEdit()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupProfile);
    }

    // Btn on Enable에서 활성 처리 해줌
    void OnClickModify()
    {
        // Does nothing once the change limit is reached. Refresh and OnCloseEditNamePopup also
        // hide the button in that case.
        if (MNLocalData.instance.setNicknameCount >= MAX_SET_NICKNAME_COUNT)
        {
            return;
        }

        Popup targetPopup = MNUI.instance.OnActiveCanvas(eCanavs.PopupEditName).GetComponent<Popup>();
        if (null != targetPopup)
        {
            // When the name editor closes, the nickname text and the button visibility are
            // refreshed from the new count.
            targetPopup.CloseCallback += OnCloseEditNamePopup;
        }
    }

    /// <summary>
    /// The bool argument is ignored; each call sets one fixed tab state.
    /// </summary>
    public void OnToggleProfileThum(bool b)
    {
        _optionTxt.color = Color.white;
        _profileTxt.color = _disableTabColor;

        _goThumList.SetActive(true);
        _goOption.SetActive(false);
    }

    public void OnToggleOption(bool b)
    {
        _optionTxt.color = _disableTabColor;
        _profileTxt.color = Color.white;

        _goThumList.SetActive(false);
        _goOption.SetActive(true);
    }


    public void OnCloseEditNamePopup(eCanavs closedCanvas)
    {
        _txtNickname.text = MNUserData.instance.nickname;

        if (MNLocalData.instance.setNicknameCount >= MAX_SET_NICKNAME_COUNT)
        {
            _btnModify.gameObject.SetActive(false);
        }
        else
        {
            _btnModify.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Repaints the nickname, the modify button, every stored option and the login block from
    /// current data. Every option click handler calls it after writing its new value.
    /// </summary>
    public void Refresh()
    {
        _thumbnailImage.Init();

        _txtNickname.text = MNUserData.instance.nickname;

        if (MNLocalData.instance.setNicknameCount >= MAX_SET_NICKNAME_COUNT)
        {
            _btnModify.gameObject.SetActive(false);
        }
        else
        {
            _btnModify.gameObject.SetActive(true);
        }

        // 설정 버튼들 색 변경
        for (int i = 0; i < (int)PopupSettingItemType.MAX; i++)
        {
            // A stored value of 1 means on and gives a yellow background with the off icon hidden;
            // any other value gives blue with the off icon shown. A missing key reads as 1, so
            // options start on.
            if (_settingKey.ContainsKey((PopupSettingItemType)i))
            {
                if (PlayerPrefEx.getInt(_settingKey[(PopupSettingItemType)i].ToString(), 1) == 1)
                {
                    _settingButtonss[i].sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_popup_inner_yellow);
                    _offIcons[i].gameObject.SetActive(false);
                }
                else
                {
                    _settingButtonss[i].sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_popup_inner_blue);
                    _offIcons[i].gameObject.SetActive(true);
                }
            }
        }



        // The GoogleLogin slot is painted from the platform authentication state rather than from
        // a stored value.
        if (UnityEngine.Social.localUser.authenticated == true)
        {
            _settingButtonss[(int)PopupSettingItemType.GoogleLogin].sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_popup_inner_yellow);
            _offIcons[(int)PopupSettingItemType.GoogleLogin].gameObject.SetActive(false);

            _imgGoogleIcon.SetActive(true);

            // User id text is the first three characters of the platform id followed by the stored
            // "cauid" number. For example, id "G12345" with cauid 77 shows "G1277". An id of three
            // or fewer characters shows only the number, and a missing cauid reads as 0.
            if (UnityEngine.Social.localUser.id.Length > 3)
            {
                _txtUserId.text = UnityEngine.Social.localUser.id.Substring(0, 3) + PlayerPrefEx.getInt("cauid", 0).ToString();
            }
            else
            {
                _txtUserId.text = PlayerPrefEx.getInt("cauid", 0).ToString();
            }


            _gloginState.text = MNSpecData.instance.GetText(620);
        }
        else
        {
            _settingButtonss[(int)PopupSettingItemType.GoogleLogin].sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_popup_inner_blue);
            _offIcons[(int)PopupSettingItemType.GoogleLogin].gameObject.SetActive(true);

            _imgGoogleIcon.SetActive(false);
            _txtUserId.text = PlayerPrefEx.getInt("cauid", 0).ToString();
            _gloginState.text = MNSpecData.instance.GetText(621);

        }
    }


    #region OnClickBtns
    public void OnClickSFX()
    {

        Debug.Log("OnClick 0 Sound");

        // A missing key reads as 1, so the first click on a fresh install turns sound effects off.
        if (PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1) == 0)
        {
            PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 1);
            MGSound.instance.EffActive(true);
        }
        else
        {
            MGSound.instance.EffActive(false);
            PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 0);
        }
        Refresh();
    }

    public void OnClickBGM()
    {
        Debug.Log("OnClick 1 Music");

        // Same toggle pattern as OnClickSFX, applied to background music.
        if (PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 1) == 0)
        {
            PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), 1);
            MGSound.instance.BgmActive(true);
        }
        else
        {
            PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), 0);
            MGSound.instance.BgmActive(false);
        }
        Refresh();
    }

    public void OnClickRate()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupRateUs);
    }

    public void OnClickQnA()
    {
        Debug.Log("OnClick 3 Inqury");
        Application.OpenURL(NetworkEntityData.ZenDeskURL);
    }

    public void OnClickBattery()
    {
        // Stored value 1 caps the target frame rate at 45; value 0 sets it to 60.
        if (PlayerPrefEx.getInt(eLocalData.OptionBaterry.ToString(), 1) == 0)
        {
            Application.targetFrameRate = 45;
            PlayerPrefEx.setInt(eLocalData.OptionBaterry.ToString(), 1);
        }
        else
        {
            Application.targetFrameRate = 60;
            PlayerPrefEx.setInt(eLocalData.OptionBaterry.ToString(), 0);
        }

        Refresh();
    }

    public void OnClickVibration()
    {
        if (PlayerPrefEx.getInt(eLocalData.OptionVibrate.ToString(), 1) == 0)
        {
            // Util.bHapticOnOff is the runtime flag; the stored value keeps the choice for later
            // sessions.
            Util.bHapticOnOff = true;
            PlayerPrefEx.setInt(eLocalData.OptionVibrate.ToString(), 1);
        }
        else
        {
            Util.bHapticOnOff = false;
            PlayerPrefEx.setInt(eLocalData.OptionVibrate.ToString(), 0);
        }

        Refresh();
    }
    public void OnClickAlarm()
    {
        // Only the stored value flips here; nothing else is changed by this handler.
        if (PlayerPrefEx.getInt(eLocalData.OptionLocalNotification.ToString(), 1) == 0)
        {
            PlayerPrefEx.setInt(eLocalData.OptionLocalNotification.ToString(), 1);
        }
        else
        {
            PlayerPrefEx.setInt(eLocalData.OptionLocalNotification.ToString(), 0);
        }

        Refresh();
    }



    public void OnClickGoogleLogin()
    {
        // Refresh runs right after the confirmation popup opens, not after it closes, so it
        // repaints the state as it was before that popup acts.
        MNUI.instance.OnActiveCanvas(eCanavs.PopupLogoutCheck);

        Refresh();
    }

    public void OnClickGameCenter()
    {
        // Not authenticated opens the same confirmation popup as OnClickGoogleLogin; authenticated
        // shows text 1731 as an alert.
        if (UnityEngine.Social.localUser.authenticated == false)
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupLogoutCheck);
        }
        else
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(1731), MNUI.AlertMessageColorTypeNormal);

        }
    }

    public void OnClickTermsBtn()
    {
        // Opens the terms URL from spec options, or the built-in address when that option is
        // absent.
        SpecOption _option = MNSpecData.instance.GetOption(eOptionType.TSURL);
        if (_option != null)
        {
            Application.OpenURL(_option.option_value);
        }
        else
        {
            Application.OpenURL("http://policy.example/ts.html/");
        }
    }

    public void OnClickPPBtn()
    {
        // Same lookup and fallback as OnClickTermsBtn, for the privacy policy option.
        SpecOption _option = MNSpecData.instance.GetOption(eOptionType.PPURL);
        if (_option != null)
        {
            Application.OpenURL(_option.option_value);
        }
        else
        {
            Application.OpenURL("http://policy.example/pp.html/");
        }
    }
    #endregion
}
