/*
 * Shows a reward amount as text with a plus sign, so Init(3) writes "+3" to the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellStageReward : MonoBehaviour
{
    public Text _txtCnt;
    public GameObject[] _iconList;

    public Sprite[] _sprBgList;

    public Sprite[] _sprIconList;

    public void Init(eGoodsType goodsType, int cnt)
    { 
    }
    public void Init(int cnt)
    {
        _txtCnt.text = "+" + cnt.ToString();
    }
}
