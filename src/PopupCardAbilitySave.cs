/*
 * Confirmation popup for saving card ability points: its button calls
 * PopupCardInfo.instance.SaveAbility, and the title shows its first word in blue. Closing clears
 * the pending-change flag and fires a one-shot close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupCardAbilitySave : Popup
{
    /// <summary>
    /// Assigned in Start, so it is null until this popup's first Start has run.
    /// </summary>
    private static PopupCardAbilitySave _instance;
    public static PopupCardAbilitySave instance
    {
        get 
        {
            return _instance;
        }
    }

    public Button btn;
    public Action onCloseDelegate;
    void Start () {
        _instance = this;
        btn.onClick.AddListener(PopupCardInfo.instance.SaveAbility);

        string text = MNSpecData.instance.GetText(1667);
        int idx = text.IndexOf(" ");
        if(idx != -1) {
            // Colours the text before the first space, for example "Save ability?" becomes
            // "<color=#008cff>Save</color> ability?".
            string resultText = "<color=#008cff>" + text.Insert(idx, "</color>");
            _title.text = resultText;
        } else {
            _title.text = text;
        }
    }

    [SerializeField]
    private Text _title;

    public override void OnClose()
    {
        PopupCardInfo.instance._bAbilityPointChanged = false;
        base.OnClose();
        if(onCloseDelegate != null)
            onCloseDelegate();

        // Cleared after firing so that a callback runs for one close only.
        onCloseDelegate = null;
    }
}
