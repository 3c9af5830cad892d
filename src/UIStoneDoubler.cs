/*
 * Shows the doubler shop item's price and quantity and the player's remaining doubler count, with
 * dashes when the shop entry is missing. _doubleStoneCnt holds the count shown last, so a change
 * between refreshes is passed through DOTextInt instead of being set at once. OnClick records the
 * goods type before opening the shop.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class UIStoneDoubler : MonoBehaviour
{
    [SerializeField]
    private Text _txtRemainCount;

    [SerializeField]
    private Text _txtPrice;

    [SerializeField]
    private Text _txtDesc;

    private int _doubleStoneCnt;
    
    private void OnEnable()
    {
        Refresh();
    }
    
    public void Refresh()
    {
        // 가격
        ShopInfo shopInfo = MNSpecData.instance._stoneDoubler;
        
        if (shopInfo == null)
        {
            MNAppEvent.LogError("Can't find Doubler shop item information.");
            _txtRemainCount.text = "--";
            _txtPrice.text = "--";
            _txtDesc.text = string.Format(MNSpecData.instance.GetText("wstone_03"), "--");
        }
        else 
        {
            // Price is truncated to int before getting thousands separators.
            int price = (int)shopInfo.Price;
            _txtPrice.text = Util.GetThousandCommaText(price);

            int itemCnt = shopInfo.ItemCnt;
            _txtDesc.text = string.Format(MNSpecData.instance.GetText("wstone_03"), itemCnt);
        }
        
        // 잔여, 드레곤의 문장 뱃지
        if (_doubleStoneCnt - MNUserData.instance.w_stone_double != 0)
        {
            // Runs from the last shown count to the current one with linear ease. _doubleStoneCnt
            // starts at 0, so after a load the first refresh takes this path unless the count is
            // 0.
            _txtRemainCount.DOTextInt(_doubleStoneCnt, MNUserData.instance.w_stone_double, 1, (it) =>
            {
                return string.Format(MNSpecData.instance.GetText(1627) + " {0}", Util.GetThousandCommaText(it));
            }).SetEase(Ease.Linear);
        }
        else
        {
            _txtRemainCount.text = MNSpecData.instance.GetText(1627) + Util.GetThousandCommaText(MNUserData.instance.w_stone_double);
        }
        _doubleStoneCnt = MNUserData.instance.w_stone_double;
    }

    public void OnClick()
    {
        MNUserData.instance._eGoods = eGoodsType.WSDouble;
        MNUI.instance.StackFullScreen(eCanavs.CvsShop, null);
    }
}
