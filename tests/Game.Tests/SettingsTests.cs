/*
 * Drives the lobby's settings popup and nearby screens through their own buttons, checking both
 * the client and the server's account. ToLobby boots each test to the lobby with the day's lobby
 * popups marked seen. The Press, OpenSettings and Off helpers find buttons and toggle states by
 * transform path, so a renamed child breaks them. Tests wait on GameBoot.RunUntil for steps to
 * pass or for replies to arrive. Some listen on Application.logMessageReceived to catch URL opens
 * and the quit call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Settings, profile image, nickname, sign-in from settings, support links, the synopsis and
/// moving around, from the lobby through the game's own buttons.
/// </summary>
public class SettingsTests
{
    // The lobby of a player past the tutorial who has seen today's lobby popups.
    static GameServer.Account ToLobby(GameBoot game)
    {
        // The callback gets the new account; each popup key is suffixed with its CaUid and set to
        // today's day id from Util.GetDayIdValue.
        return game.BootToLobby(a =>
        {
            foreach (string key in new[] { "LastGuestLoginShowTime", "LastNoticeShowTime", "LastDailBonusShowTime" })
                PlayerPrefEx.setInt(key + a.CaUid, Util.GetDayIdValue());
        });
    }

    static void Press(Component owner, string path)
    {
        // Invokes onClick directly, so it fires even when the button is not interactable; a wrong
        // path makes Find return null and the call throw.
        owner.transform.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    static PopupSetting OpenSettings(GameBoot game)
    {
        Press(CvsTopBar.instance, "BtnSetting");
        // Waits at most 5 RunUntil steps for the settings canvas to be open.
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupSetting) != null, 5));
        return PopupSetting.instance;
    }

    static bool Off(PopupSetting setting, string item)
    {
        // Each settings item has an Off child that is active while that option is switched off.
        return setting.transform.Find("Items/" + item + "/Off").gameObject.activeSelf;
    }

    // A music source playing above silence (the cross-fade leaves the previous one at volume 0).
    static bool BgmPlaying()
    {
        foreach (GameObject bgm in MGSound.instance._bgmObj)
            if (bgm.GetComponent<AudioSource>().isPlaying && bgm.GetComponent<AudioSource>().volume > 0f) return true;
        return false;
    }

    [Fact]
    public void SettingTogglesChangeSoundAndFrameRateAndStayAfterANewStart()
    {
        using (GameBoot game = new GameBoot())
        {
            // The lobby has music playing before any setting is touched.
            ToLobby(game);
            Assert.True(BgmPlaying());
            PopupSetting setting = OpenSettings(game);
            Assert.Equal(MNUserData.instance.nickname, setting._txtNickname.text);
            Assert.False(Off(setting, "Sound"));

            // One press each: from the starting state this turns Sound, Music, Vibrate and
            // LocalNotification off and Baterry on, as the checks below expect.
            foreach (string item in new[] { "Sound", "Music", "Baterry", "Vibrate", "LocalNotification" })
                Press(setting, "Items/" + item);

            // Sound off is seen as volume 0 on the first effect source.
            Assert.Equal(0f, MGSound.instance._effObj[0].GetComponent<AudioSource>().volume);
            Assert.False(BgmPlaying());
            // 45 is the frame rate the battery saver sets.
            Assert.Equal(45, Application.targetFrameRate);
            // Vibrate off shows in Util.bHapticOnOff.
            Assert.False(Util.bHapticOnOff);
            foreach (string item in new[] { "Sound", "Music", "Vibrate", "LocalNotification" })
                Assert.True(Off(setting, item), item);
            Assert.False(Off(setting, "Baterry"));   // on: the battery saver caps the frame rate

            // Boot starts the game again with no presses, so the same effects afterwards show the
            // settings were stored.
            game.Boot();
            Assert.True(game.BootPastPackageCheck());
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.CvsLobby) != null));
            // Five more steps pass before the restored settings are read.
            game.RunUntil(() => false, 5);
            Assert.Equal(0f, MGSound.instance._effObj[0].GetComponent<AudioSource>().volume);
            Assert.False(BgmPlaying());
            Assert.Equal(45, Application.targetFrameRate);
            Assert.False(Util.bHapticOnOff);
            setting = OpenSettings(game);
            // Only the popup's Off marks are checked here; vibration is checked through
            // bHapticOnOff above.
            Assert.True(Off(setting, "Sound") && Off(setting, "Music") && Off(setting, "LocalNotification"));
        }
    }

    [Fact]
    public void PickedProfileImageIsSentOnCloseAndShownInTheTopBar()
    {
        using (GameBoot game = new GameBoot())
        {
            // The server's account is read later to see what the game sent.
            GameServer.Account account = ToLobby(game);
            PopupSetting setting = OpenSettings(game);
            // Card 23's index is the image id expected on the account once the pick is sent.
            CardBasic guard = MNSpecData.instance.GetCardData(23);
            // The pick must differ from the starting image so that the change can be seen.
            Assert.NotEqual(guard.index, account.ProfileImg);
            Assert.Equal(6, setting._cellThumDic.Count);   // the owned unit and general cards
            // The tabs are a group: the pictures, the options (a second tap keeps them), the pictures.
            Toggle option = setting.transform.Find("Tabs/Option").GetComponent<Toggle>(), profile = setting.transform.Find("Tabs/Profile").GetComponent<Toggle>();
            foreach (Toggle tab in new[] { profile, option, option, profile })
            {
                // OnPointerClick goes through the toggle's own click handling, so the group
                // decides; each tab's isOn is paired with its panel's active state.
                tab.OnPointerClick(new PointerEventData(EventSystem.current));
                Assert.Equal(new[] { tab == option, tab == profile }, new[] { option.isOn, profile.isOn });
                Assert.Equal(new[] { tab == option, tab == profile }, new[] { setting._goOption.activeSelf, setting._goThumList.activeSelf });
            }

            // _cellThumDic is keyed by the card enum's name.
            setting._cellThumDic[guard.eCard.ToString()]._btn.onClick.Invoke();
            Assert.Equal(27, account.ProfileImg);          // nothing is sent before the popup closes
            setting._btnClose.onClick.Invoke();
            // Closing sends the pick; the account changes once the server has handled it, within
            // 300 steps.
            Assert.True(game.RunUntil(() => account.ProfileImg == guard.index, 300));

            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupSetting));
            // The reply updates the client's user data and the top bar's thumbnail.
            Assert.Equal(guard.index, MNUserData.instance.profile_img);
            Assert.Equal(guard.index, CvsTopBar.instance._profileThum._idx);
        }
    }

    // The player types the name and presses Confirm.
    static void Confirm(PopupEditName edit, string name)
    {
        // Setting text alone fires no event, so onEndEdit is invoked as the field would on leaving
        // it.
        edit.mainInputField.text = name;
        edit.mainInputField.onEndEdit.Invoke(name);
        edit._btnConfirm.onClick.Invoke();
    }

    static PopupEditName OpenEditName(GameBoot game)
    {
        PopupSetting setting = OpenSettings(game);
        setting._btnModify.onClick.Invoke();
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupEditName) != null, 5));
        // The cast gives the popup's own fields to Confirm and the checks.
        return (PopupEditName)GameBoot.OpenCanvas(eCanavs.PopupEditName);
    }

    [Fact]
    public void ConfirmedNicknameIsSavedAndShown()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = ToLobby(game);
            PopupEditName edit = OpenEditName(game);

            // The guest's name fits the field: Confirm without typing sends nothing and keeps the rename.
            int requests = game.Server.RequestCount;
            // The request count from before the press must not change over the next 30 steps.
            edit._btnConfirm.onClick.Invoke();
            game.RunUntil(() => false, 30);
            Assert.Equal(requests, game.Server.RequestCount);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupEditName));
            Assert.True(PopupSetting.instance._btnModify.gameObject.activeSelf);

            // Confirm below uses the earlier edit reference, so the reopened popup must be the
            // same object.
            PopupSetting.instance._btnModify.onClick.Invoke();
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupEditName) != null, 5));
            Confirm(edit, "Hero");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupEditName) == null, 300));

            // The new name reaches the server account, the top bar's _txtCaUid and the settings
            // popup.
            Assert.Equal("Hero", account.Nickname);
            Assert.Equal("Hero", CvsTopBar.instance._txtCaUid.text);
            Assert.Equal("Hero", PopupSetting.instance._txtNickname.text);
            Assert.False(PopupSetting.instance._btnModify.gameObject.activeSelf);   // one rename only
        }
    }

    [Fact]
    public void EmptyNicknameGetsTheServerErrorAndChangesNothing()
    {
        using (GameBoot game = new GameBoot())
        {
            GameServer.Account account = ToLobby(game);
            // The name before the attempt, compared after the refusal.
            string name = account.Nickname;
            PopupEditName edit = OpenEditName(game);

            // An empty name is sent, and the refusal opens PopupServerAlert as an ERROR carrying
            // code 10101.
            Confirm(edit, "");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupServerAlert) != null, 300));

            PopupServerAlert alert = (PopupServerAlert)GameBoot.OpenCanvas(eCanavs.PopupServerAlert);
            Assert.Equal(eServerAlertType.ERROR, PopupServerAlert.eAlertType);
            Assert.Contains("(ErrorCode:10101)", alert._txtDesc.text);
            Assert.Equal(name, account.Nickname);
            Assert.Equal(name, MNUserData.instance.nickname);
            Assert.Equal(name, CvsTopBar.instance._txtCaUid.text);
            // The local rename count stays 0 after a refused rename.
            Assert.Equal(0, MNLocalData.instance.setNicknameCount);
            // The edit popup stays open under the alert.
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.PopupEditName));
        }
    }

    [Fact]
    public void SignInFromSettingsTriesThePlatformAndStaysAGuest()
    {
        using (GameBoot game = new GameBoot())
        {
            ToLobby(game);
            PopupSetting setting = OpenSettings(game);
            // Checked afterwards to be the same object, so the sign-in attempt did not rebuild the
            // game.
            Manger manger = Manger.instance;

            // The sign-in item opens PopupLogoutCheck titled Sign in, and its restart button
            // starts the attempt.
            Press(setting, "Items/GoogleLogin");
            PopupLogoutCheck check = (PopupLogoutCheck)GameBoot.OpenCanvas(eCanavs.PopupLogoutCheck);
            Assert.Equal("Sign in", check._txtPopupTitle.text);
            check._btnRestart.onClick.Invoke();
            game.RunUntil(() => false, 10);

            // The sign-in stand-in never authenticates: the popup closes and the game goes on.
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupLogoutCheck));
            // The platform login is not passed, the scene is still NewLobby and the state label
            // reads Guest.
            Assert.False(NORNEVOPlatformService.instance.bLoginPass);
            Assert.Same(manger, Manger.instance);
            Assert.Equal(GameScenes.NewLobby, GameBoot.ActiveScene);
            Assert.Equal("Guest", setting.transform.Find("_gloginState").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void SupportLinksOpenTheOptionOrStoreUrls()
    {
        using (GameBoot game = new GameBoot())
        {
            ToLobby(game);
            List<string> opened = new List<string>();
            // URL opens show up only in the log; the prefix "Application.OpenURL: " is 21
            // characters, so Substring(21) keeps just the URL.
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (text.StartsWith("Application.OpenURL: ")) opened.Add(text.Substring(21));
            };
            PopupSetting setting = OpenSettings(game);

            Press(setting, "Items/Rate");
            PopupRateUs rate = PopupRateUs.instance;
            Press(rate, "BtnOk");                   // five stars: the store page
            Press(setting, "Items/Rate");
            Press(rate, "Stars/Star2");
            Press(rate, "BtnOk");                   // three or fewer: ask to contact support
            Assert.Equal("Contact us", rate._okButtonText.text);
            // The second OK, now reading Contact us, opens the support page.
            Press(rate, "BtnOk");
            // Inquiry opens the support page again; then come terms, privacy and the top bar's
            // community button, in that order.
            Press(setting, "Items/Inqury");
            Press(setting, "TermsBtn");
            Press(setting, "PPBtn");
            Press(CvsTopBar.instance, "BtnDiscord");

            // Compared in the order opened; the terms and privacy URLs come from the option spec.
            Assert.Equal(new[] { NetworkEntityData.AndroidStoreURL, NetworkEntityData.ZenDeskURL, NetworkEntityData.ZenDeskURL,
                MNSpecData.instance.GetOption(eOptionType.TSURL).option_value, MNSpecData.instance.GetOption(eOptionType.PPURL).option_value,
                "https://discord.gg/example" }, opened);
            // The rating flow leaves CheckRateUs at 1 and the rate popup closed.
            Assert.Equal(1, PlayerPrefEx.getInt("CheckRateUs"));
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupRateUs));
        }
    }

    [Fact]
    public void SynopsisStepsThroughItsLinesOnTaps()
    {
        using (GameBoot game = new GameBoot())
        {
            ToLobby(game);
            Press(CvsLobby.instance, "BtnSynopsis");
            DialogueManager dialogue = (DialogueManager)GameBoot.OpenCanvas(eCanavs.CvsSynario);
            string[] names = { "Narrator", "Randolf", "Narrator" };
            string[] lines = { "synopsis_1_1", "synopsis_1_2", "synopsis_1_3" };

            for (int i = 0; i < lines.Length; i++)
            {
                // Must differ from its key, so the wait below compares against real text and not
                // the key itself.
                string line = MNSpecData.instance.GetText(lines[i]);
                Assert.NotEqual(lines[i], line);
                // A line is done once _goNext is active and the full text matches, allowing up to
                // 200 steps per line.
                Assert.True(game.RunUntil(() => dialogue._goNext.activeSelf && dialogue.txtSentnece.text == line, 200), line);
                Assert.Equal(names[i], dialogue.txtName.text);
                // A click moves on; after the third line the synopsis canvas closes.
                Input.PressMouseButton(0);
                game.RunUntil(() => false, 1);
            }
            Assert.Null(GameBoot.OpenCanvas(eCanavs.CvsSynario));
        }
    }

    static void BackKey(GameBoot game)
    {
        // One step after the key so that an update reads it.
        Input.PressKey(KeyCode.Escape);
        game.RunUntil(() => false, 1);
    }

    [Fact]
    public void BackKeyClosesPopupsAndAsksToQuitOnTheRootScreen()
    {
        using (GameBoot game = new GameBoot())
        {
            ToLobby(game);
            Press(CvsTopBar.instance, "ProfileThum");
            Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupSetting) != null, 5));
            // From settings, the profile edit button opens PopupProfile on top.
            Press(PopupSetting.instance, "BtnProfileEdit");
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.PopupProfile));
            // Each back key closes only the topmost popup: first the profile, then settings.
            BackKey(game);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupProfile));
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.PopupSetting));
            BackKey(game);
            Assert.Null(GameBoot.OpenCanvas(eCanavs.PopupSetting));

            // Back and home on the root screen keep the lobby.
            Press(CvsTopBar.instance, "BtnBack");
            Press(CvsTopBar.instance, "BtnHome");
            // Back and home leave only the lobby on _viewStack.
            Assert.Equal(new[] { eCanavs.CvsLobby }, MNUI.instance._viewStack.ToArray());
            Assert.NotNull(GameBoot.OpenCanvas(eCanavs.CvsLobby));
            Assert.True(CvsTopBar.instance.transform.Find("BtnDiscord").gameObject.activeSelf);

            BackKey(game);
            // The quit prompt is the last entry of _layerList, the topmost layer.
            PopupCommon quit = (PopupCommon)MNUI.instance._layerList[MNUI.instance._layerList.Count - 1];
            Assert.Equal("Quit game", quit._txtTitle.text);
            Assert.Equal("Do you want to quit the game?", quit._txtDesc.text);
            Assert.Equal("Cancel", quit.buttons[0].GetComponentInChildren<Text>().text);
            // buttons[0] is Cancel; it hides the prompt without quitting.
            quit.buttons[0].onClick.Invoke();
            Assert.False(quit.gameObject.activeSelf);

            bool quitCalled = false;
            // The quit call shows only in the log, so the handler flags a message equal to
            // "Application.Quit()".
            Application.logMessageReceived += (text, stack, type) => quitCalled |= text == "Application.Quit()";
            BackKey(game);
            // The next back key shows the same prompt object again.
            Assert.True(quit.gameObject.activeSelf);
            // buttons[1] confirms and quits.
            quit.buttons[1].onClick.Invoke();
            Assert.True(quitCalled);
        }
    }
}
