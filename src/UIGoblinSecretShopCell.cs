/*
 * Sets up a secret-shop cell whose buy button is wired to OnClickBuy in Awake; clearing the
 * listeners first keeps only that one. The cell holds title, count, icon and price objects, a
 * price-type enum and a StringBuilder.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Mosframe;

public class UIGoblinSecretShopCell : MonoBehaviour
{
	public Text _txtTitle;
	public Text _txtCnt;
	public Image _imageIcon;

	public GameObject _itemCntObj;

	public GameObject _goldTypeObj;
	public GameObject jewelTypeObj;
	public GameObject adsTypeObj;

	public Button _btnBuy;
	public Text _txtPrice;

	enum ePriceType
	{
		GOLD = 1,
		JEWEL = 2,
		ADS = 3,
		CASH = 4



	}

	ePriceType _ePriceType;

	StringBuilder _sb;

	void Awake()
	{
		_sb = new StringBuilder();

		_btnBuy.onClick.RemoveAllListeners();
		_btnBuy.onClick.AddListener(() => { OnClickBuy(); });

	}

	void SetProduct()
	{
	}

	public void OnClickBuy()
	{
	}
}
