/*
 * Shows a not-enough-resource popup for one of three error codes and sends the player to the
 * matching shop section. Init stores the code and sets the title, button text and image for it;
 * OnClickGoToShop reads the stored code to choose the shop type.
 */
using ClientData;
using UnityEngine;
using static ClientEnums;
using UnityEngine.Events;
using static ClientUrls;

public partial class PopupGoldJewelCharge : Popup
{
	public void Init(int errorCode) 
	{
		_errorCode = errorCode;
		// The title text key is the code itself as a string; a code outside these three cases is
		// still stored but leaves the texts and image unchanged.
		switch (errorCode)
		{
			// 골드
			case 10502:
				_txtTitle.text = MNSpecData.instance.GetText(errorCode.ToString());
				_txtButton.text = MNSpecData.instance.GetText(562);
				_imgContent.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_notenoughgold);
				break;
			// 캐시
			case 10501:
				_txtTitle.text = MNSpecData.instance.GetText(errorCode.ToString());
				_imgContent.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_notenoughjewel);
				_txtButton.text = MNSpecData.instance.GetText(563);
				break;
			// 에너지
			case 10503:
				_txtTitle.text = MNSpecData.instance.GetText(errorCode.ToString());
				_imgContent.sprite = ResourceLoader.LoadSprite(SpriteName.img_bg_notenoughenergy);
				_txtButton.text = MNSpecData.instance.GetText(564);
				break;
		}
	}

	public override void Awake()
    {
		base.Awake();
		_btnGoToShop.onClick.AddListener(OnClickGoToShop);
    }

	public void OnClickGoToShop() 
	{
        // Does nothing while PopupRewardBoxInfo is the top layer.
        if (MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
            Debug.Log("RETURN");
            return;
        }

        if (PopupCardInfo.instance != null && PopupCardInfo.instance.gameObject.activeSelf)
        {
            PopupCardInfo.instance.gameObject.SetActive(false);
        }

        switch (_errorCode)
        {
			// 골드
			case 10502:
				MNUserData.instance._eShopType = eShopItmType.Gold;
				// When the bottom bar's selected index is 0, the shop toggle for this type is
				// invoked directly and the popup closes without going through the bottom bar.
				if (CvsBottomBar.instance._selectIdx == 0)
				{
					CvsShop.instance.shopTypeToggles[2].onValueChanged.Invoke(true);
					OnClose();
					return;
				}
				break;
			// 캐시
			case 10501:
				MNUserData.instance._eShopType = eShopItmType.Jewel;
				if (CvsBottomBar.instance._selectIdx == 0)
				{
					CvsShop.instance.shopTypeToggles[1].onValueChanged.Invoke(true);
					OnClose();
                    return;
				}
				break;
			// 에너지
			case 10503:
				MNUserData.instance._eShopType = eShopItmType.Energy;
				if (CvsBottomBar.instance._selectIdx == 0)
				{
					CvsShop.instance.shopTypeToggles[3].onValueChanged.Invoke(true);
					OnClose();
					return;
				}
				break;
		}

		// Reached for any other selected index or an unknown code; an unknown code opens the shop
		// without setting _eShopType.
		CvsBottomBar.instance.OnClickBottomBtn((int)eBottomMenu.Shop, true);
		OnClose();
	}
}
