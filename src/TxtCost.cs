/*
 * Shows a price: it hides every goods icon, shows the one for gold or jewel, and writes the amount
 * through Util's thousands-comma formatter.
 */
using UnityEngine;
using UnityEngine.UI;

public class TxtCost : MonoBehaviour
{
    public Text _txtCostCnt;
    public GameObject[] _goGoodsIcon;

    /// <summary>
    /// 골드,보석
    /// </summary>
    public void Init( eGoodsType goodsTypem, int cnt )
    {
        for (int i = 0; i < _goGoodsIcon.Length; i++)
        {
            _goGoodsIcon[i].SetActive(false);
        }

        // Gold uses slot 1 and Jewel uses slot 0; any other type leaves all icons hidden.
        switch (goodsTypem)
        {
            case eGoodsType.Gold:
                _goGoodsIcon[1].SetActive(true);
                break;
            case eGoodsType.Jewel:
                _goGoodsIcon[0].SetActive(true);
                break;
        }

        _txtCostCnt.text = Util.GetThousandCommaText(cnt);
    }
}
