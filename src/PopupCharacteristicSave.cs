/*
 * Save prompt: its button calls CharacteristicManager.OnSave, and closing it drops the
 * unsaved-edits flag and pops the full screen when allowed.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopupCharacteristicSave : Popup
{
    public Button btn;
    private CharacteristicManager chSc;
    private static PopupCharacteristicSave PopupAttributeSave;

    // 싱글톤
    public static PopupCharacteristicSave instance
    {
        get
        {
            return PopupAttributeSave;
        }
    }
    void Start()
    {
        PopupAttributeSave = this;
        // CharacteristicManager.instance is null until that screen's init has run.
        chSc = CharacteristicManager.instance;
        btn.onClick.AddListener(() => { chSc.OnSave(); });
    }
    public override void OnClose()
    {
        chSc.IsPickOn = false;
        MNUI.instance.CheckAbleToDeactivateCurFullScreen(
                () => { MNUI.instance.PopFullScreen(); }
            );

        base.OnClose();
    }
}
