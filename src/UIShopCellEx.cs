/*
 * Shows a compact product entry with a title, icon, count and tinted background. Init chooses the
 * title text from the item type and shop section, SetProduct fills in the icon and count, and the
 * background is then tinted for the section. There is no price, sold-out or purchase handling. A
 * click only opens the box details view of the item info popup, and only for box products.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIShopCellEx : MonoBehaviour
{

    private static StringBuilder _stringBuilder = new StringBuilder();

    public Text     	_txtTitle;	
    public Image    	_imageBackground;
    public Image    	_imgIconBg;
    public Image    	_imageIcon;
    /// <summary>
    /// Card-back frame chosen from the card's rank in SetProduct.
    /// </summary>
    public Image        _cardBackSpr;
    public Text     	_txtCnt;

    [HideInInspector]
    public ShopInfo _shopInfo;

    eShopType _eShopType;
    eGoodsType _eItemType;
    ePriceType _ePriceType;

    /// <summary>
    /// Looked up on this GameObject in Awake; the click handler is attached only if it exists.
    /// </summary>
    private Button _btnObj;

    private StringBuilder _sb;

    void Awake()
    {
        _sb = new StringBuilder();

        _btnObj = gameObject.GetComponent<Button>();
        if (_btnObj != null)
        {
            // Clears listeners added from code so that only this OnClickBtn handler is registered
            // by the script.
            _btnObj.onClick.RemoveAllListeners();
            _btnObj.onClick.AddListener(() =>
            {
                OnClickBtn();
            });
        }
    }


    /// <summary>
    /// _txtTitle is optional; when it is null, all title logic is skipped. In the special and hot
    /// sections, the currency types use fixed text-table ids. Elsewhere, and for other types, cards
    /// are titled by their card enum name and the rest by SName.
    /// </summary>
    public void Init(eShopType sType, ShopInfo sInfo)
    {
        gameObject.SetActive(true);
        _shopInfo = sInfo;
        _eItemType = (eGoodsType)_shopInfo.ItemType;
        _ePriceType = (ePriceType)_shopInfo.PriceType;

        if(_txtTitle != null)
        {
            if(sType == eShopType.SEC_SPECIAL || sType == eShopType.SEC_HOT)
            {
                if (_eItemType == eGoodsType.Gold) { _txtTitle.text = MNSpecData.instance.GetText(385); }
                else if (_eItemType == eGoodsType.Jewel) { _txtTitle.text = MNSpecData.instance.GetText(384); }
                else if (_eItemType == eGoodsType.Energy) { _txtTitle.text = MNSpecData.instance.GetText(386); }
                else if (_eItemType == eGoodsType.WSDouble) { _txtTitle.text = MNSpecData.instance.GetText(1044); }
                else if (_eItemType == eGoodsType.Card)
                {
                    var cData = MNSpecData.instance.GetCardData(sInfo.ItemIdx);
                    _txtTitle.text = MNSpecData.instance.GetText(cData.eCard.ToString());
                }
                else { _txtTitle.text = MNSpecData.instance.GetText(sInfo.SName); }
            }
            else
            {
                if (_eItemType == eGoodsType.Card)
                {
                    var cData = MNSpecData.instance.GetCardData(sInfo.ItemIdx);
                    _txtTitle.text = MNSpecData.instance.GetText(cData.eCard.ToString());
                }
                else { _txtTitle.text = MNSpecData.instance.GetText(sInfo.SName); }
            }
        }
        

        

        // Runs after the title is set, so a box product's name from SetProduct replaces the SName
        // title.
        SetProduct();

        if (sType == eShopType.SEC_SPECIAL)
        {
            _imageBackground.color = MNColor.instance.GetColor(ColorType.ShopSpecial);
        }
        else if (sType == eShopType.SEC_DAILY)
        {
            _imageBackground.color = MNColor.instance.GetColor(ColorType.ShopDaily);
        }
        else if(sType == eShopType.SEC_HOT)
        {
            _imageBackground.color = MNColor.instance.GetColor(ColorType.ShopHot);
        }
        else if (sType == eShopType.SEC_BOX)
        {
            int boxIdx = sInfo.ItemIdx;
            // Box indices 101 to 105 map to tier colors; other indices leave the background color
            // unchanged.
            switch (boxIdx)
            {
                case 101: _imageBackground.color = MNColor.instance.GetColor(ColorType.BoxIron); break;
                case 102: _imageBackground.color = MNColor.instance.GetColor(ColorType.Normal); break;
                case 103: _imageBackground.color = MNColor.instance.GetColor(ColorType.Rare); break;
                case 104: _imageBackground.color = MNColor.instance.GetColor(ColorType.Hero); break;
                case 105: _imageBackground.color = MNColor.instance.GetColor(ColorType.Legend); break;
            }
        }
        else if (sType == eShopType.SEC_JEWEL)
        {
            _imageBackground.color = MNColor.instance.GetColor(ColorType.ShopJewel);
        }
        else if (sType == eShopType.SEC_GOLD)
        {
            _imageBackground.color = MNColor.instance.GetColor(ColorType.ShopGold);
        }
        else if (sType == eShopType.SEC_ENERGY)
        {
            _imageBackground.color = MNColor.instance.GetColor(ColorType.ShopEnergy);
        }
        else if (sType == eShopType.SEC_ARENATICKET)
        {
            _imageBackground.color = MNColor.instance.GetColor(ColorType.ShopArenaTicket);
        }
    }

    void SetProduct()
    {
        _imageIcon.gameObject.SetActive(true);

        eGoodsType type = (eGoodsType)_shopInfo.ItemType;
        // Resets scale and position every call, so the half-size offset layout used for boxes does
        // not carry over when the cell shows another type.
        _imageIcon.transform.localScale = new Vector3(1f, 1f, 1f);
        _imageIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
        switch (type)
        {
            case eGoodsType.Gold:
            case eGoodsType.Jewel:
            case eGoodsType.Energy:
            case eGoodsType.WSDouble:
            case eGoodsType.WS:
            case eGoodsType.ArenaTicket:
            case eGoodsType.StarWS:                
                // Currency amounts get a "+" prefix, while cards and boxes use "x".
                _txtCnt.text = "+"+Util.GetThousandCommaText(System.Convert.ToInt32(_shopInfo.ItemCnt));
                _imageIcon.sprite = ResourceLoader.LoadCurrencySprite(type, _shopInfo.ItemCnt);
                _imageIcon.SetNativeSize();
                break;
            case eGoodsType.Card:
                _txtCnt.text = "x" + Util.GetThousandCommaText(System.Convert.ToInt32(_shopInfo.ItemCnt));
                _imgIconBg.gameObject.SetActive(true);
                var cardData = MNSpecData.instance.GetCardData(_shopInfo.ItemIdx);
                // Rank is 1-based, so rank 1 uses index 0. The card back is SpriteName 260 plus
                // rank minus 1, so rank 3 gives value 262.
                _imgIconBg.sprite = MNRes.instance.GetRateBgSmall(cardData.rank - 1);
                // The thumbnail is looked up by the card enum name with "_s" appended.
                _imageIcon.sprite = MNRes.instance.GetThumSprite(cardData.eCard.ToString()+"_s");
                _imageIcon.SetNativeSize();
                _cardBackSpr.sprite = ResourceLoader.LoadSprite((SpriteName)(260 +(cardData.rank - 1)));
                break;
            case eGoodsType.Box:
                _txtCnt.text = "x" + Util.GetThousandCommaText(System.Convert.ToInt32(_shopInfo.ItemCnt));
                SpecBoxInfo boxInfo = MNSpecData.instance.GetSpecBoxInfo(_shopInfo.ItemIdx);
                if (boxInfo != null)
                {
                    _imageIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(boxInfo.BoxImg);
                    _imageIcon.SetNativeSize();
                    // Applied after SetNativeSize, so the box shows at half its native size,
                    // shifted 6 right and 10 up.
                    _imageIcon.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
                    _imageIcon.transform.localPosition = new Vector3(6.0f, 10.0f, 0.0f);
                    if(_txtTitle != null)
                    {
                        _txtTitle.text = MNSpecData.instance.GetText($"newbox_{boxInfo.BoxIdx}");
                    }
                }
                else
                {
                    Debug.LogError("Can't find item information by id = " + _shopInfo.ItemIdx);
                }
                break;
        }
    }

    void OnClickBtn()
    {
        // Only box items respond. The popup's box info view gets that box's spec data and is then
        // shown; every other item type ignores the click.
        if (_eItemType == eGoodsType.Box)
        {
            var boxInfo = MNSpecData.instance.GetSpecBoxInfo(_shopInfo.ItemIdx);
            PopupShopItemInfo.instance._boxInfoViewObj.SetData(boxInfo);
            PopupShopItemInfo.instance._boxInfoViewObj.gameObject.SetActive(true);
        }
    }
}
