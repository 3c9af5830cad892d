using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bottom tab bar of the earlier lobby (eCanavs.CvsBottomBar). Each button opens its screen
/// and closes the one of the tab before: 0 shop, 1 deck, 2 stage (the world map), 3 challenge, 4 daily quest
/// (_tabCanvas, set in the inspector). The selected tab's icon shows in the toggled colour.
/// </summary>
public class CvsBottomBar : CanvasR
{
    public static CvsBottomBar instance;

    private const int TAB_DECK = 1;

    public List<Button> _btnBottmList = new List<Button>();
    public eCanavs[] _tabCanvas = new eCanavs[] { eCanavs.CvsShop, eCanavs.CvsDeck, eCanavs.CvsWorldMap, eCanavs.CvsChallenge, eCanavs.CvsDailyQuest };

    public NotiIconBase challengeNotiIcon;

    // The tab open now; -1 before the first.
    public int _selectIdx = -1;

    public override void Awake()
    {
        instance = this;
        base.Awake();

        for (int i = 0; i < _btnBottmList.Count; i++)
        {
            int idx = i;
            _btnBottmList[i].onClick.AddListener(() => OnClickBottomBtn(idx));
        }
    }

    /// <summary>
    /// Opens the tab's screen. The tab already open is left as it is unless force is set, which
    /// opens it again (e.g. after its screen closed itself).
    /// </summary>
    public void OnClickBottomBtn(int idx, bool force = false)
    {
        if (idx == _selectIdx && !force)
            return;

        MGSound.instance.playEff("tws_sfx_lobby_click");

        if (_selectIdx >= 0 && _selectIdx != idx)
        {
            MNUI.instance.OnActiveCanvas(_tabCanvas[_selectIdx], false);
        }

        _selectIdx = idx;
        MNUI.instance.OnActiveCanvas(_tabCanvas[idx], true);

        RefreshButtons();
    }

    private void RefreshButtons()
    {
        for (int i = 0; i < _btnBottmList.Count; i++)
        {
            _btnBottmList[i].image.color = MNColor.instance.GetColor(i == _selectIdx ? ColorType.ToggledIcon : ColorType.UntoggledIcon);
        }
    }

    /// <summary>
    /// Tutorial 3 goes on to its deck step (3, 3): the step points at the deck tab.
    /// </summary>
    public void StartDeckSettingTutorial()
    {
        GameObject deckBtn = _btnBottmList[TAB_DECK].gameObject;
        MNTutorial.instance.SetTargetObj(3, 3, deckBtn);
        MNTutorial.instance.SetArrowTargetObj(3, 3, deckBtn, MNTutorial.ARROW_ADJUST_VEC_FROM_TOP);

        if (CvsTutorial.instance != null)
        {
            CvsTutorial.instance.ForceGoNext();
        }
    }
}
