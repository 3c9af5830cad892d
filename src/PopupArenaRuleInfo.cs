/*
 * A three-tab rules popup. Each toggle handler shows its own content and label by index and hides
 * the other two, and every enable resets the popup to the first tab.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupArenaRuleInfo : Popup
{
    [SerializeField]
    private GameObject[] _tabContets;

    [SerializeField]
    private GameObject[] _tabLabels;

    [SerializeField]
    private Toggle[] _tglBtns;

    public override void OnEnable()
    {
        base.OnEnable();

        // init
        _tglBtns[0].isOn = true;
        // Setting isOn raises a toggle's value-changed event only when the value actually changes,
        // so contents and labels are also set directly below.
        _tglBtns[1].isOn = false;
        _tglBtns[2].isOn = false;

        _tabContets[0].SetActive(true);
        _tabContets[1].SetActive(false);
        _tabContets[2].SetActive(false);

        _tabLabels[0].SetActive(true);
        _tabLabels[1].SetActive(false);
        _tabLabels[2].SetActive(false);
    }

    /// <summary>
    /// Index 0 pairs with this handler, 1 with OnValueChangeTierRise and 2 with OnValueChangeHOF in
    /// all three arrays. Called with false, it shows both other tabs, so the visible tab is settled
    /// by whichever handler runs last.
    /// </summary>
    public void OnValueChangeSeason(bool active)
    {
        _tabContets[0].SetActive(active);
        _tabContets[1].SetActive(!active);
        _tabContets[2].SetActive(!active);

        _tabLabels[0].SetActive(active);
        _tabLabels[1].SetActive(!active);
        _tabLabels[2].SetActive(!active);
    }

    public void OnValueChangeTierRise(bool active)
    {
        _tabContets[0].SetActive(!active);
        _tabContets[1].SetActive(active);
        _tabContets[2].SetActive(!active);

        _tabLabels[0].SetActive(!active);
        _tabLabels[1].SetActive(active);
        _tabLabels[2].SetActive(!active);
    }

    public void OnValueChangeHOF(bool active)
    {
        _tabContets[0].SetActive(!active);
        _tabContets[1].SetActive(!active);
        _tabContets[2].SetActive(active);

        _tabLabels[0].SetActive(!active);
        _tabLabels[1].SetActive(!active);
        _tabLabels[2].SetActive(active);
    }
}
