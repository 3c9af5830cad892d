/*
 * Daily quest popup: Awake fetches the attached ModuleItemSetter and wires the all-clear box
 * button to a handler that logs the click, and each enable calls Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyQuest : Popup
{

    public PopupDailyQuest()
    {

    }
    #region Variable.

    [SerializeField] private Button _btnAllClearBox;

    private ModuleItemSetter module;

    #endregion

    #region Main.

    public override void Awake()
    {
        base.Awake();

        Debug.Log("PopupDailyQuest Awake");
        module = GetComponent<ModuleItemSetter>();

        _btnAllClearBox.onClick.AddListener(OnClickAllClearBox);
    }

    private void OnClickAllClearBox()
    {
        Debug.Log("OnClickAllClearBox");
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Refresh();
    }

    private void Refresh()
    {

    }

    #endregion

    #region Api Callback.

    public override void OnClose()
    {
        base.OnClose();
    }

    public void OnClick()
    {

    }

    #endregion
}
