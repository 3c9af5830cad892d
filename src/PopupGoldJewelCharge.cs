/*
 * Explains a shortage of a currency or resource and offers a trip to the shop. Init takes a server
 * error code and fills the title, picture and body text for one of four codes from spec data. The
 * shop button later maps the same stored code to a goods type, asks the UI manager to open the
 * shop screen, and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGoldJewelCharge : Popup
{
	[SerializeField]
	private Text _txtTitle;
	
	[SerializeField]
	private Image _imgContent;
	
	[SerializeField]
	private Text _txtContent;
	
	[SerializeField]
	private Text _txtButton;
	
	[SerializeField]
	private Button _btnGoToShop;
	
	/// <summary>
	/// Set by Init and read again in OnClickGoToShop, so Init must run before the shop button is
	/// used.
	/// </summary>
	private int _errorCode;
	
	public void Init(int errorCode)
	{
		_errorCode = errorCode;

		// The common reward popup canvas is passed false before the content is filled in.
		MNUI.instance.OnActiveCanvas(eCanavs.PopupRewardCommon, false, null);

		// A code outside 10501, 10502, 10503 and 10506 leaves the texts and image from the
		// previous use, though SetNativeSize still runs.
		switch(errorCode)
		{
		case 10501:
			_txtTitle.text = MNSpecData.instance.GetText(errorCode.ToString());
			_imgContent.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_notenoughjewel);
			_txtContent.text = MNSpecData.instance.GetText(563);
			break;
		case 10502:
			_txtTitle.text = MNSpecData.instance.GetText(errorCode.ToString());
			_imgContent.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_notenoughgold);
			_txtContent.text = MNSpecData.instance.GetText(562);
			break;
		case 10503:
			_txtTitle.text = MNSpecData.instance.GetText(errorCode.ToString());
			_imgContent.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_notenoughenergy);
			_txtContent.text = MNSpecData.instance.GetText(564);
			break;
		case 10506:
			_txtTitle.text = MNSpecData.instance.GetText(errorCode.ToString());
			_imgContent.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_notenoughticket);
			_txtContent.text = MNSpecData.instance.GetText(1890);
			break;
		}
		
		_imgContent.SetNativeSize();
	}
	
	public override void Awake()
	{
		base.Awake ();
		
		this._btnGoToShop.onClick.AddListener (this.OnClickGoToShop);
	}

	public void OnClickGoToShop()
	{
		// While the reward box info layer is on top, the tap does nothing and this popup stays
		// open.
		if (MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
		{
			Debug.Log ("RETURN");
			return;
		}

		if (null != PopupCardInfo.instance)
		{
			if (PopupCardInfo.instance.gameObject.activeSelf || PopupCardInfo.instance.GetCanvasActive())
			{
				PopupCardInfo.instance.SetActive (false);
			}
		}

		// For an unmatched code, _eGoods keeps whatever value it already had.
		switch(this._errorCode)
		{
		case 10502:
			MNUserData.instance._eGoods = eGoodsType.Gold;
			break;
		case 10501:
			MNUserData.instance._eGoods = eGoodsType.Jewel;
			break;
		case 10503:
			MNUserData.instance._eGoods = eGoodsType.Energy;
			break;
		case 10506:
			MNUserData.instance._eGoods = eGoodsType.ArenaTicket;
			break;
		}

		// The shop is stacked only inside the callback of the full-screen check, whereas OnClose
		// below runs straight away either way.
		MNUI.instance.CheckAbleToDeactivateCurFullScreen(() => 
		{
			MNUI.instance.StackFullScreen(eCanavs.CvsShop, null);
		});

		this.OnClose();
	}
}
