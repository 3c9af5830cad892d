/*
 * Previews the reward boxes for a challenge difficulty mode. Awake wires each reward button to
 * open a box info popup and numbers the item titles through a format text. A caller sets the
 * default mode, which locks and hides Extream and Master. Selecting an unlocked mode then swaps
 * the box sprites and the title. Box spec indices start at 80 for Normal (and any mode other than
 * Hard) and at 90 for Hard, offset by the button's position; the click handler repeats this rule.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupChallengeReward : Popup
{
    public PopupChallengeReward()
    {
        // Starting value only; SetDefaultModeType and mode clicks overwrite it.
        _currentMode = eDifficultyMode.Normal;
    }

    #region Variable.

    [SerializeField] private Text _mode;
    [SerializeField] Text[] _rewardItemTitles;
    [SerializeField] private Button[] _rewardItems;
    [SerializeField] SelectModeButtons _modeSelectButtons;

    private eDifficultyMode _currentMode;
    #endregion

    #region Main.

    public override void Awake()
    {
        base.Awake();
        _modeSelectButtons.SelectModeDelegate += OnSelectMode;

        for (var i = 0; i < _rewardItems.Length; i++)
        {
            // Copies i so each lambda captures its own index; capturing the loop variable directly
            // would hand every button the final value.
            int index = i;
            _rewardItems[i].onClick.AddListener(() => OnClickRewardItem(index));
        }

        for (var i = 0; i < _rewardItemTitles.Length; i++)
        {
            // Titles are numbered from 1, so the first title is formatted with 1.
            _rewardItemTitles[i].text = string.Format(MNSpecData.instance.GetText("challenge_020"), i + 1);
        }
    }

    private void Start()
    {
    }

    #endregion
    #region Set.

    private void OnDestroy()
    {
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
        _currentMode = modeType;
    }

    private void OnSelectMode(eDifficultyMode modeType, bool isLock)
    {
        if (isLock)
        {
            return;
        }
        _currentMode = modeType;
        RefreshRewardItem(modeType);
        RefreshTitle(modeType);
    }

    private void RefreshRewardItem(eDifficultyMode modeType)
    {
        // Example: Hard with three buttons reads box specs 90, 91 and 92; Normal reads 80, 81 and
        // 82.
        int startIndex = 80;

        if (modeType == eDifficultyMode.Hard)
        {
            startIndex = 90;
        }

        for (int i = 0; i < _rewardItems.Length; i++)
        {
            SpecBoxInfo boxInfo = MNSpecData.instance.GetSpecBoxInfo(startIndex + i);
            // The sprite replaces the button's own image.
            _rewardItems[i].image.sprite = ResourceLoader.LoadBoxPartSprite(boxInfo.BoxImg, 3);
        }
    }

    private void RefreshTitle(eDifficultyMode modeType)
    {
        if (modeType == eDifficultyMode.Normal)
        {
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_004"));
        }
        else if (modeType == eDifficultyMode.Hard)
        {
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_005"));
        }
        else if (modeType == eDifficultyMode.Extream)
        {
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_006"));
        }
        else if (modeType == eDifficultyMode.Master)
        {
            _mode.text = string.Format(MNSpecData.instance.GetText("challenge_070"), MNSpecData.instance.GetText("challenge_007"));
        }
    }

    #endregion
    #region Callback.

    private void OnClickRewardItem(int index)
    {
        int _boxidx = 80;

        if(_currentMode == eDifficultyMode.Hard)
        {
            _boxidx = 90;
        }

        Debug.Log($"Clieck reward item index : {index}");
        // Stored in the box info popup's static field before that canvas is activated; for
        // example, button 2 in Normal gives 82.
        PopupEpisodeRewardBoxInfo.boxIndex = (_boxidx) + index;
        CanvasR canvas = MNUI.instance.OnActiveCanvas(eCanavs.PopupEpisodeRewardBoxInfo, true);
        // Places the info canvas one sorting order above this popup so it draws on top.
        canvas.GetComponent<Canvas>().sortingOrder = base.GetComponent<Canvas>().sortingOrder + 1;

        // The click sound plays only when a sound manager instance exists.
        if (null != MGSound.instance)
        {
            MGSound.instance.playEff(AudioName.tws_sfx_lobby_click, 1f, false);
        }
    }

    #endregion
}
