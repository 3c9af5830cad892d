/*
 * Drives a settings popup with two panels: a list of profile thumbnails built from the user's
 * cards, and a grid of eight option buttons (sound, music, rate, inquiry, battery saving,
 * vibration, notifications, login). OnEnable redraws the option grid, reads the stored profile
 * card, builds any missing thumbnails and puts the selection check on the matching one. A
 * thumbnail click moves the check and updates the top bar at once, but the server is told only in
 * OnClose, and only if the choice changed. Each option action flips a PlayerPrefEx value and calls
 * Refresh, which rebuilds the whole grid from those values. A minimal shop popup at the end only
 * forwards its lifecycle calls to Popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MiniJSON;
using JsonFx.Json;
using UnityEngine.Purchasing;

using DG.Tweening;

public partial class PopupSetting : Popup {
    /// <summary>
    /// Thumbnails are keyed by the card's eCard name, so one card kind maps to at most one
    /// thumbnail. _baseScale is the rest size that ScaleUp bounces around.
    /// </summary>
    public PopupSetting() {
        _cellThumDic = new Dictionary<string, UIProfileThum>();
        _baseScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// 프로필 체크마크 위치 조정
    /// </summary>
    private void RefreshCheckPos() {
        // Stops at the first thumbnail whose _idx equals the selected card. If none matches, the
        // check keeps its old parent and position; in OnEnable that is the off-screen spot set
        // just before.
        foreach (var item in _cellThumDic) {
            if (item.Value._idx == _selectCardIdx) {
                // Reparenting and then zeroing local position and resetting local scale centres
                // the check on the thumbnail at normal size, whatever the previous parent's
                // transform was.
                _selectCheck.SetParent(item.Value._transform);
                _selectCheck.localPosition = new Vector3(0, 0, 0);
                _selectCheck.localScale = new Vector3(1, 1, 1);
                break;
            }
        }
    }

    public void CreateThumList() {
        // Several cards of the same kind share one key, so they produce a single thumbnail.
        // Because existing keys are skipped, calling this on every OnEnable only adds thumbnails
        // for newly owned kinds.
        foreach (var card in MNUserData.instance._userCardDataDic) {
            CardBasic cardData = MNSpecData.instance.GetCardData(card.Value.card_idx);
            var key = cardData.eCard.ToString();

            // Only Unit and General card types get a thumbnail; every other type is skipped.
            if (cardData.type != eUnitType.Unit && cardData.type != eUnitType.General)
                continue;

            if (_cellThumDic.ContainsKey(key))
                continue;

            CreateThum(cardData);
        }
    }

    public void CreateThum(CardBasic data) {
        // Clones the _cell template under _thumRoot, activates the clone and resets its scale
        // after reparenting.
        GameObject go = GameObject.Instantiate(_cell);
        Transform goTransform = go.transform;
        goTransform.SetParent(_thumRoot);
        go.SetActive(true);
        goTransform.localScale = new Vector3(1f, 1f, 1f);

        var cell = goTransform.GetComponent<UIProfileThum>();

        // The lambda captures this cell, so each thumbnail reports itself to OnClickThum when
        // clicked.
        cell.Init(data, () => {
            OnClickThum(cell);
        });

        // Dictionary.Add throws on an existing key. CreateThumList checks for the key first; any
        // other caller must do the same.
        _cellThumDic.Add(data.eCard.ToString(), cell);
    }

    /// <summary>
    /// Moves and animates the check and records the choice. The top bar preview changes now, but
    /// profile_img and the server change only when the popup closes.
    /// </summary>
    public void OnClickThum(UIProfileThum cell)
    {
        print(cell._idx);
        _selectCheck.SetParent(cell._transform);
        _selectCheck.localPosition = new Vector3(0, 0, 0);
        _selectCheck.localScale = new Vector3(1, 1, 1);

        ScaleUp(_selectCheck);

        _selectCardIdx = cell._idx;
        if (CvsTopBar.instance != null)
            CvsTopBar.instance._profileThum.Init(MNSpecData.instance.GetCardData(cell._idx));
    }

    /// <summary>
    /// Compares the chosen card with the stored profile_img. Only when they differ does it store
    /// the new value, queue the set-profile request and send the first packet in the protocol
    /// queue, so reopening and closing without a change sends nothing.
    /// </summary>
    public override void OnClose()
    {
        if (MNUserData.instance.profile_img != _selectCardIdx)
        {
            MNUserData.instance.profile_img = _selectCardIdx;
            MNNetwork.instance.Protocol_user_set_profile_img_Req(_selectCardIdx);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
            print("통신");
        }

        base.OnClose();
    }

    /// <summary>
    /// DOKill stops any tween still running on the transform, so rapid clicks restart the bounce
    /// instead of stacking it. SetUpdate(true) lets the sequence run regardless of Time.timeScale.
    /// With base scale 1 it goes 1.15, then 0.9, then 1, each step 0.1 s, for 0.3 s in all.
    /// </summary>
    public void ScaleUp(Transform ts)
    {
        ts.DOKill();

        var sequence = DOTween.Sequence();
        sequence.SetUpdate(true);
        sequence.Append(ts.DOScale(new Vector3(_baseScale.x + 0.15f, _baseScale.y + 0.15f, _baseScale.z + 0.15f), 0.1f));
        sequence.Append(ts.DOScale(new Vector3(_baseScale.x - 0.1f, _baseScale.y - 0.1f, _baseScale.z - 0.1f), 0.1f));
        sequence.Append(ts.DOScale(new Vector3(_baseScale.x, _baseScale.y, _baseScale.z), 0.1f));
    }
    
    /// <summary>
    /// Sets the static instance and caches the ModuleItemSetter that Refresh fills. Unity calls
    /// Awake before the first OnEnable, so module is set before Refresh first uses it.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        instance = this;
        Debug.Log("PopupSetting Awake");
        module = GetComponent<ModuleItemSetter>();
        _btnModify.onClick.AddListener(() => OnClickModify());

    }

    /// <summary>
    /// Clearing isUpdate stops Update's per-frame sync until the name edit button is used again.
    /// The check is moved far off-screen first, so it stays hidden if no thumbnail matches the
    /// stored card. CreateThumList must run before RefreshCheckPos so that newly added cards can
    /// receive the check.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        isUpdate = false;
        Refresh();
        _selectCardIdx = MNUserData.instance.profile_img;
        _selectCheck.position = new Vector2(-9999, 9999);
        CreateThumList();
        RefreshCheckPos();
        _txtGameVer.text = BundleVersion.bundleversion;
    }
    public void OnClickProfileEdit()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupProfile, true);
    }

    /// <summary>
    /// 수정버튼 클릭
    /// </summary>
    private void OnClickModify() {
        // The nickname can be edited only while setNicknameCount is below 1; after that the button
        // does nothing and Refresh shows it grey.
        if (MNLocalData.instance.setNicknameCount >= 1)
            return;
        
        // Enables Update's polling so the nickname text and button colour follow changes made in
        // the edit popup.
        isUpdate = true;
        MNUI.instance.OnActiveCanvas(eCanavs.PopupEditName, true);
    }

    /// <summary>
    /// Ignores its argument. It shows the option panel, hides the thumbnail list, whitens the
    /// option icon and dims the profile icon with _disableColor.
    /// </summary>
    public void OnToggleProfileThum( bool b )
    {
        _optionIcon.color = Color.white;
        _profileIcon.color = _disableColor;
        _goThumList.SetActive(false);
        _goOption.SetActive(true);
    }

    /// <summary>
    /// Ignores its argument and does the mirror of OnToggleProfileThum: it shows the thumbnail list
    /// and dims the option icon.
    /// </summary>
    public void OnToggleOption( bool b )
    {
        _optionIcon.color = _disableColor;
        _profileIcon.color = Color.white;
        _goThumList.SetActive(true);
        _goOption.SetActive(false);
    }

    /// <summary>
    /// Runs only while isUpdate is set and repeats the nickname and button-colour part of Refresh
    /// every frame.
    /// </summary>
    private void Update() {
        if (isUpdate) {
            _txtNickname.text = MNUserData.instance.nickname;
            if (MNLocalData.instance.setNicknameCount >= 1) {
                _btnModify.GetComponent<Image>().color = Color.gray;
                _btnModify.GetComponentInChildren<Image>().color = Color.gray;
            }
            else {
                _btnModify.GetComponent<Image>().color = Color.white;
                _btnModify.GetComponentInChildren<Image>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Returns the localized label for an item type. The login label depends on bLoginPass, and a
    /// type not listed gives an empty string.
    /// </summary>
    private string GetBtnName( PopupSettingItemType type )
    {
        string str = string.Empty;

        switch( type )
        {
            case PopupSettingItemType.Sound:
                str = MNSpecData.instance.GetText( 136 );
                break;
            case PopupSettingItemType.Music:
                str = MNSpecData.instance.GetText( 135 );
                break;
            case PopupSettingItemType.Rate:
                str = MNSpecData.instance.GetText( 92 );
                break;
            case PopupSettingItemType.Inqury:
                str = MNSpecData.instance.GetText( 93 );
                break;
            case PopupSettingItemType.Baterry:
                str = MNSpecData.instance.GetText( 94 );
                break;
            case PopupSettingItemType.Vibrate:
                str = MNSpecData.instance.GetText( 95 );
                break;
            case PopupSettingItemType.LocalNotification:
                str = MNSpecData.instance.GetText("SETTING_ALARM");
                break;
            case PopupSettingItemType.GoogleLogin:
                if (NORNEVOPlatformService.instance.bLoginPass)
                    str = MNSpecData.instance.GetText(620);
                else
                    str = MNSpecData.instance.GetText(621);
                break;
        }

        return str;
    }

    /// <summary>
    /// Redraws the nickname and the edit button, then rebuilds all eight option entries from the
    /// current PlayerPrefEx values.
    /// </summary>
    public void Refresh()
    {
        _txtNickname.text = MNUserData.instance.nickname;
        if (MNLocalData.instance.setNicknameCount >= 1) {
            _btnModify.GetComponent<Image>().color = Color.gray;
            _btnModify.GetComponentInChildren<Image>().color = Color.gray;
        }
        else {
            _btnModify.GetComponent<Image>().color = Color.white;
            _btnModify.GetComponentInChildren<Image>().color = Color.white;
        }


        List<ModuleItemSetterData> dataList = new List<ModuleItemSetterData>();

        // Each index is cast to PopupSettingItemType. The background checks use raw indices whose
        // keys match the switch below: 0 sound, 1 music, 4 battery, 5 vibrate, 6 notification, 7
        // login. Indices 2 and 3 fall through to the basic background.
        for( int i = 0; i < 8; ++i )
        {
            ModuleItemSetterData data = new ModuleItemSetterData();

            data.index = i;
            data.valueStr = GetBtnName( ( PopupSettingItemType )i );

            // backImg
            if( ( i == 0 && PlayerPrefEx.getInt( eLocalData.OptionSound.ToString(), 1 ) == 1 ) || 
                ( i == 1 && PlayerPrefEx.getInt( eLocalData.OptionBgm.ToString(), 1 ) == 1 ) || 
                ( i == 4 && PlayerPrefEx.getInt( eLocalData.OptionBaterry.ToString(), 1 ) == 1 ) ||
                ( i == 5 && PlayerPrefEx.getInt( eLocalData.OptionVibrate.ToString(), 1 ) == 1 ) ||
                (i == 6 && PlayerPrefEx.getInt(eLocalData.OptionLocalNotification.ToString(), 1) == 1))
            {
                // Toggle keys default to 1, so a missing value shows as on with the yellow
                // background; a stored 0 gives the disabled background.
                data.imageBackSpr = ResourceLoader.LoadSprite( SpriteName.img_btn_yellow );
            }
            else if( ( i == 0 && PlayerPrefEx.getInt( eLocalData.OptionSound.ToString(), 1 ) == 0 ) ||
                     ( i == 1 && PlayerPrefEx.getInt( eLocalData.OptionBgm.ToString(), 1 ) == 0 ) ||
                     ( i == 4 && PlayerPrefEx.getInt( eLocalData.OptionBaterry.ToString(), 1 ) == 0 ) ||
                     ( i == 5 && PlayerPrefEx.getInt( eLocalData.OptionVibrate.ToString(), 1 ) == 0 ) ||
                     (i == 6 && PlayerPrefEx.getInt(eLocalData.OptionLocalNotification.ToString(), 1) == 0))
            {
                data.imageBackSpr = ResourceLoader.LoadSprite( SpriteName.img_btn_disable );
            }

            else if( i == 7 && NORNEVOPlatformService.instance.bLoginPass )
            {
                data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_btn_yellow);
                _imgGoogleIcon.SetActive(true);
                // The id label joins the first three characters of the social user id with the
                // stored cauid, for example "abc" and 42 give "abc42". When logged out, it shows
                // only the cauid.
                _txtUserId.text = Social.localUser.id.Substring(0, 3) + PlayerPrefEx.getInt("cauid", 0);
            }
            else if (i == 7 && !NORNEVOPlatformService.instance.bLoginPass)
            {
                data.imageBackSpr = ResourceLoader.LoadSprite(SpriteName.img_btn_disable);
                _imgGoogleIcon.SetActive(false);
                _txtUserId.text = PlayerPrefEx.getInt("cauid", 0).ToString();
            }
            else
            {   
                data.imageBackSpr = ResourceLoader.LoadSprite( SpriteName.img_btn_basic_01 );
            }

            // Every option button uses the same 105 by 119 background.
            data.imageBackSize = new Vector2( 105, 119 );

            switch( ( PopupSettingItemType )i )
            {
                case PopupSettingItemType.Sound:
                    if( PlayerPrefEx.getInt( eLocalData.OptionSound.ToString(), 1 ) == 1)
                        data.imageFrontSpr = ResourceLoader.LoadSprite( SpriteName.img_icon_sound_on );
                    else
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_sound_off);

                    // Each action reads the value at click time rather than the value at build
                    // time, flips it, applies it, and calls Refresh so the icon and background
                    // redraw from the new value.
                    data.action = delegate()
                    {
                        Debug.Log( "OnClick 0 Sound" + data.valueStr );

                        if( PlayerPrefEx.getInt( eLocalData.OptionSound.ToString(), 1 ) == 0 )
                        {
                            PlayerPrefEx.setInt( eLocalData.OptionSound.ToString(), 1 );
                            MGSound.instance.EffActive( true );
                        }
                        else {
                            MGSound.instance.EffActive(false);
                            PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 0);
                        }

                        Refresh();
                    };
                    break;

                case PopupSettingItemType.Music:
                    if( PlayerPrefEx.getInt( eLocalData.OptionBgm.ToString(), 1 ) == 1)
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_music_on);
                    else
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_music_off);

                     // Same flip pattern as sound, applied to background music through BgmActive.
                     data.action = delegate()
                     {
                         Debug.Log( "OnClick 1 Music" + data.valueStr );

                         if( PlayerPrefEx.getInt( eLocalData.OptionBgm.ToString(), 1 ) == 0 )
                         {
                                
                             PlayerPrefEx.setInt( eLocalData.OptionBgm.ToString(), 1 );
                             MGSound.instance.BgmActive( true );

                         }
                         else
                         {
                             PlayerPrefEx.setInt( eLocalData.OptionBgm.ToString(), 0 );
                             MGSound.instance.BgmActive( false );
                         }

                         Refresh();
                     };
                    break;

                case PopupSettingItemType.Rate:
                    data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_rate);

                    data.action = delegate()
                    {
                        MNUI.instance.OnActiveCanvas(eCanavs.PopupRateUs, true);
                    };
                    break;

                case PopupSettingItemType.Inqury:
                    data.imageFrontSpr = ResourceLoader.LoadSprite( SpriteName.img_icon_inquiry);

                    data.action = delegate()
                    {
                        Debug.Log( "OnClick 3 Inqury" + data.valueStr );

                        // Opens the inquiry address from NetworkEntityData in the external
                        // handler.
                        Application.OpenURL(NetworkEntityData.ZenDeskURL);
                    };
                    break;

                case PopupSettingItemType.Baterry:
                    data.imageFrontSpr = ResourceLoader.LoadSprite( SpriteName.img_icon_baterrysave );

                    // A stored 1 means battery saving is on. Turning it on caps the frame rate at
                    // 45; turning it off sets 60.
                    data.action = delegate()
                    {
                        if( PlayerPrefEx.getInt( eLocalData.OptionBaterry.ToString(), 1 ) == 0 )
                        {
                            Application.targetFrameRate = 45;
                            PlayerPrefEx.setInt( eLocalData.OptionBaterry.ToString(), 1 );
                        }
                        else
                        {
                            Application.targetFrameRate = 60;
                            PlayerPrefEx.setInt( eLocalData.OptionBaterry.ToString(), 0 );
                        }

                        Refresh();
                    };
                    break;

                case PopupSettingItemType.Vibrate:
                    // Any value other than 0, including the default 1, shows the vibration-on
                    // icon.
                    if (PlayerPrefEx.getInt(eLocalData.OptionVibrate.ToString(), 1) == 0)
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_vibrate_off);
                    else
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_vibrate);

                    // Keeps Util.bHapticOnOff in step with the stored vibration value.
                    data.action = delegate()
                    {
                        if( PlayerPrefEx.getInt( eLocalData.OptionVibrate.ToString(), 1 ) == 0 )
                        {
                            Util.bHapticOnOff = true;
                            PlayerPrefEx.setInt( eLocalData.OptionVibrate.ToString(), 1 );
                        }
                        else
                        {
                            Util.bHapticOnOff = false;
                            PlayerPrefEx.setInt( eLocalData.OptionVibrate.ToString(), 0 );
                        }

                        Refresh();
                    };
                    break;

                case PopupSettingItemType.LocalNotification:
                    if (PlayerPrefEx.getInt(eLocalData.OptionLocalNotification.ToString(), 1) == 1)
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_push_on);
                    else
                        data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_push_off);

                    // Only the stored value changes here; nothing else reacts to it in this code.
                    data.action = delegate ()
                    {
                        if (PlayerPrefEx.getInt(eLocalData.OptionLocalNotification.ToString(), 1) == 0)
                        {
                            PlayerPrefEx.setInt(eLocalData.OptionLocalNotification.ToString(), 1);
                        }
                        else
                        {
                            PlayerPrefEx.setInt(eLocalData.OptionLocalNotification.ToString(), 0);
                        }

                        Refresh();
                    };
                    break;

                case PopupSettingItemType.GoogleLogin:
                    data.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName. img_icon_Glogin );
                    // Opens the logout confirmation and calls Refresh straight away, before that
                    // popup has any result.
                    data.action = delegate()
                    {
                        MNUI.instance.OnActiveCanvas(eCanavs.PopupLogoutCheck, true);

                        Refresh();
                    };
                    break;
            }

            dataList.Add( data );
        }

        module.SetDataList( dataList, 0.05f );
    }
}
/// <summary>
/// 상점
/// </summary>
public class PopupShop : Popup {
    /// <summary>
    /// Adds nothing to Popup; its constructor and overrides only forward to the base behaviour.
    /// </summary>
    public PopupShop() {
    }
    public override void OnEnable() {
        base.OnEnable();
    }
    public override void OnClose() {
        base.OnClose();
    }
}
