/*
 * Runs a collapsible mode picker for the stage map. The header button toggles isSpread and redraws
 * without refreshing the map. While expanded, only the first two mode buttons show, locked or
 * checked from GetLastModeIndex and CvsStage.currentViewMode; while collapsed, the header takes
 * the current mode's sprite, icon and text. Picking an unlocked mode stores it through
 * GameUtils.SetCurrentViewAsMode, flips isSpread back to collapsed and refreshes CvsStage.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ModeSelectGroup : MonoBehaviour
{
    public Button _btnSelected;
    public Button[] _btnModeSelect;
    public GameObject _selectBtnArea;
    public Transform _arrowIcon;

    bool isSpread;

    public Image modeImage;

    void Awake()
    {
        // Buttons 0 to 3 are wired to modes 1 to 4, so _btnModeSelect needs at least four entries.
        _btnSelected.onClick.AddListener(OnClickSelected);
        _btnModeSelect[0].onClick.AddListener(OnClickModeSelectNormal);
        _btnModeSelect[1].onClick.AddListener(OnClickModeSelectHard);
        _btnModeSelect[2].onClick.AddListener(OnClickModeSelectExtreme);
        _btnModeSelect[3].onClick.AddListener(OnClickModeSelectMaster);
    }

    void OnEnable()
    {
        // Redrawn on every enable, including a map refresh, so the header reflects the mode stored
        // in CvsStage.
        RefreshAll();
    }
    public void GatherButtons()
    {
        // Forces the collapsed view whatever the previous toggle state was.
        isSpread = false;
        RefreshAll();
    }
    public void OnClickSelected()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");
        isSpread = !isSpread;

        // Passing false skips CvsStage.RefreshAll, since opening or closing the list does not
        // change the mode.
        RefreshAll(false);
    }

    void RefreshAll(bool updateMap = true)
    {
        if (_selectBtnArea != null)
        {
            _selectBtnArea.SetActive(isSpread);
        }

        if (isSpread == true)
        {
            for (int i = 0; i < _btnModeSelect.Length; ++i)
            {
                // Buttons from index 2 on stay hidden even when their modes are unlocked.
                if (i < 2)
                {
                    _btnModeSelect[i].gameObject.SetActive(true);
                }
                else
                {
                    _btnModeSelect[i].gameObject.SetActive(false);
                }
            }

            // Zeroing newClearedLevel stops level balls from replaying the star reveal on a later
            // refresh.
            CvsStage.newClearedLevel = 0;

            // 화살표가 있다면 표시
            if (_arrowIcon != null)
            {
                // Taking Abs before negating keeps the arrow flipped however often this runs; the
                // collapsed branch uses Abs alone to point it back.
                _arrowIcon.localScale = new Vector2(_arrowIcon.localScale.x, Mathf.Abs(_arrowIcon.localScale.y) * -1);
            }

            for (int i = 0; i < 2; ++i)
            {
                // A button is unlocked when its index is below min(2, GetLastModeIndex()); with a
                // last mode index of 1 only the first button unlocks, and with 2 or more both do.
                if (i < Mathf.Min(2, MNUserData.instance.GetLastModeIndex()))
                {
                    _btnModeSelect[i].transform.Find("icon_lock").gameObject.SetActive(false);
                    _btnModeSelect[i].GetComponent<Image>().color = Color.white;
                    _btnModeSelect[i].transform.Find("txt").GetComponent<Text>().color = Color.white;

                    // Buttons are 0-based and modes 1-based, so button i gets the check mark when
                    // currentViewMode is i + 1.
                    if (i + 1 == CvsStage.currentViewMode)
                    {
                        _btnModeSelect[i].transform.Find("icon_check").gameObject.SetActive(true);
                    }
                    else
                    {
                        _btnModeSelect[i].transform.Find("icon_check").gameObject.SetActive(false);
                    }
                }
                else
                {
                    _btnModeSelect[i].transform.Find("icon_lock").gameObject.SetActive(true);
                    _btnModeSelect[i].GetComponent<Image>().color = Color.gray;
                    _btnModeSelect[i].transform.Find("txt").GetComponent<Text>().color = Color.gray;
                    _btnModeSelect[i].transform.Find("icon_check").gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (_arrowIcon != null)
            {
                _arrowIcon.localScale = new Vector2(_arrowIcon.localScale.x, Mathf.Abs(_arrowIcon.localScale.y));
            }

            for (int i = 0; i < _btnModeSelect.Length; ++i)
            {
                _btnModeSelect[i].gameObject.SetActive(false);
            }

            // A mode outside 1 to 4 keeps this default sprite and leaves modeImage unchanged.
            Sprite selectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_yellow_s);
            switch (CvsStage.currentViewMode)
            {
                case 1:
                    selectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_basic_02_s);
                    Sprite modeOneSprite = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_00);
                    if (modeImage != null)
                        modeImage.sprite = modeOneSprite;
                    break;

                case 2:
                    selectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_blue_s);
                    if (modeImage != null)
                        modeImage.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_01);
                    break;

                case 3:
                    selectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_purple_s);
                    if (modeImage != null)
                        modeImage.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_02);
                    break;

                case 4:
                    selectedSprite = ResourceLoader.LoadSprite(SpriteName.img_btn_red_s);
                    if (modeImage != null)
                        modeImage.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_mode_03);
                    break;
            }

            _btnSelected.GetComponent<Image>().sprite = selectedSprite;

            // Text id 115 covers mode 1 and any mode outside 2 to 4.
            int selectedTextId = 115;
            if (CvsStage.currentViewMode == 2)
            {
                selectedTextId = 116;
            }
            else if (CvsStage.currentViewMode == 3)
            {
                selectedTextId = 117;
            }
            else if (CvsStage.currentViewMode == 4)
            {
                selectedTextId = 118;
            }

            _btnSelected.GetComponentInChildren<Text>().text = MNSpecData.instance.GetText(selectedTextId);
        }

        if (updateMap == true)
        {
            CvsStage.instance.RefreshAll();
        }
    }

    public void OnClickModeSelectNormal()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");

        GameUtils.SetCurrentViewAsMode(1);
        // The list is only visible while spread, so this toggle collapses it.
        isSpread = !isSpread;

        RefreshAll();
    }

    public void OnClickModeSelectHard()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");

        // A mode beyond GetLastModeIndex shows an alert and returns before the mode or isSpread
        // changes, leaving the list open.
        if (MNUserData.instance.GetLastModeIndex() < 2)
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(573));
            return;
        }

        GameUtils.SetCurrentViewAsMode(2);
        isSpread = !isSpread;

        RefreshAll();
    }

    public void OnClickModeSelectExtreme()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");

        if (MNUserData.instance.GetLastModeIndex() < 3)
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(574));
            return;
        }

        GameUtils.SetCurrentViewAsMode(3);
        isSpread = !isSpread;

        RefreshAll();
    }

    public void OnClickModeSelectMaster()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");

        // Same guard as Extreme, with the same alert text 574.
        if (MNUserData.instance.GetLastModeIndex() < 4)
        {
            MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(574));
            return;
        }

        GameUtils.SetCurrentViewAsMode(4);
        isSpread = !isSpread;

        RefreshAll();
    }
}
