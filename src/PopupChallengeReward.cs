/*
 * Previews the reward boxes for challenge difficulty modes and lets the player switch between
 * them. SetDefaultModeType leaves only Normal and Hard unlocked and visible, then selects the
 * given mode. Later selections arrive through the ModeSelectionButtons delegate. An unlocked
 * selection reloads every reward button's box sprite from consecutive reward box specs and
 * rewrites the mode title.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChallengeReward : Popup
{
    [SerializeField] private Text _mode;
    [SerializeField] private ModeSelectionButtons _modeSelectButtons;
    [SerializeField] private Button[] _rewardItems;
    [SerializeField] private Text[] _rewardItemTitles;

    eDifficultyMode _currentMode = eDifficultyMode.Normal;

    public override void Awake()
    {
        base.Awake();
        _modeSelectButtons.SelectModeDelegate += OnSelectMode;

        for (int i = 0; i < _rewardItems.Length; ++i)
        {
            // The loop counter is copied so each lambda captures its own index. Capturing i
            // directly would hand every button the value it has after the loop ends.
            int index = i;
            _rewardItems[i].onClick.AddListener(() => OnClickRewardItem(index));
        }

        for (int i = 0; i < _rewardItemTitles.Length; ++i)
        {
            // Titles are numbered from 1, so the first title formats challenge_020 with 1.
            _rewardItemTitles[i].text = string.Format(MNSpecData.instance.GetText("challenge_020"), i + 1);
        }
        
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        // Unsubscribes so the selection buttons keep no delegate pointing into a destroyed popup.
        _modeSelectButtons.SelectModeDelegate -= OnSelectMode;
    }

    public void SetDefaultModeType(eDifficultyMode modeType)
    {
        _modeSelectButtons.LockMode(eDifficultyMode.Normal, false);
        _modeSelectButtons.LockMode(eDifficultyMode.Hard, false);
        _modeSelectButtons.LockMode(eDifficultyMode.Extream, true);
        _modeSelectButtons.LockMode(eDifficultyMode.Master, true);

        _modeSelectButtons.HideMode(eDifficultyMode.Normal, false);
        _modeSelectButtons.HideMode(eDifficultyMode.Hard, false);
        _modeSelectButtons.HideMode(eDifficultyMode.Extream, true);
        _modeSelectButtons.HideMode(eDifficultyMode.Master, true);

        _modeSelectButtons.SetDefaultMode(modeType);

        // _currentMode is set directly here. RefreshRewardItem and RefreshTitle run only from
        // OnSelectMode.
        _currentMode = modeType;
    }

    void OnSelectMode(eDifficultyMode modeType, bool isLock)
    {
        // A locked mode returns before _currentMode changes, so the last unlocked choice stays
        // current.
        if (isLock)
        {
            return;
        }
        _currentMode = modeType;
        RefreshRewardItem(modeType);
        RefreshTitle(modeType);
    }

    void RefreshRewardItem(eDifficultyMode modeType)
    {
        // Normal, and any mode other than Hard, starts at spec 80, while Hard starts at 90. With
        // three buttons in Hard, for example, specs 90, 91 and 92 are shown.
        int startRewardIndex = 80;
        if (eDifficultyMode.Hard == modeType)
        {
            startRewardIndex = 90;
        }

        for (int i = 0; i < _rewardItems.Length; ++i)
        {
            SpecRewardBoxInfo info = MNSpecData.instance.GetSpecRewardBoxInfo(startRewardIndex + i);
            _rewardItems[i].image.sprite = ResourceLoader.LoadBoxPartSprite(info.BoxImg, 3);
        }
    }

    void RefreshTitle(eDifficultyMode modeType)
    {
        if (eDifficultyMode.Normal == modeType)
        {
            // Each branch formats challenge_070 with one mode-name text. A mode outside the four
            // leaves the title unchanged.
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_004"));
        }
        else if (eDifficultyMode.Hard == modeType)
        {
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_005"));
        }
        else if (eDifficultyMode.Extream == modeType)
        {
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_006"));

        }
        else if (eDifficultyMode.Master == modeType)
        {
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_007"));
        }
    }

    void OnClickRewardItem(int index)
    {
        // A click only logs the index and plays the click sound, and only when a sound instance
        // exists.
        Debug.Log("Clieck reward item index : " + index);

        if (null != MGSound.instance)
        {
            MGSound.instance.playEff("tws_sfx_lobby_click", 1, false, -1);
        }
    }
}
