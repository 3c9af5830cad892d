/*
 * Page purchase popup: it shows a price of (page count + 1) × 100, for example 300 with two pages,
 * and its button requests the purchase.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopupCharactristicPage : Popup
{
    public Button btn;
    
    public Text TxtCost;
    private CharacteristicManager chSc;

    void Start()
    {
        chSc = CharacteristicManager.instance;
        btn.onClick.AddListener(() => { chSc.OnPlusPopupBtn(); });
    }

    public override void OnEnable()
    {
        base.OnEnable();
        TxtCost.text = ((MNUserData.instance.attribute_page_cnt + 1) * 100).ToString();
    }
    public override void OnClose()
    {
        base.OnClose();
    }
}
