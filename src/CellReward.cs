/*
 * Shows one reward: it activates the goods icon whose array index equals the goods type's integer
 * value and shows the count with a "+" prefix.
 */
using UnityEngine;
using UnityEngine.UI;



public class CellReward : MonoBehaviour
{
    public Text _txtCnt;
    public GameObject[] _goGoodsList; 

    public void Init( eGoodsType goodsType, int cnt)
    {
        for( int i = 0; i < _goGoodsList.Length; i++)
        {
            if( _goGoodsList[ i ] == null)
                continue;

            // Null slots are skipped, and a type value outside the array leaves every icon hidden.
            if( i == ( int )goodsType)
                _goGoodsList[ i ].SetActive( true );
            else
                _goGoodsList[ i ].SetActive(false);
        }
        gameObject.SetActive(true);

        _txtCnt.text = "+" + cnt.ToString();
    }
}
