/*
 * Challenge-mode goblin shop popup. On its first enable it builds one cell per entry of
 * _challengeGShopDataList; later enables rebind the existing cells to the current data. The
 * refresh button shows its jewel price and used/maximum count and is gated by bRefreshOn once the
 * maximum is reached. A refresh sends a payment request whose callback rebinds the cells and
 * updates the button, and closing runs CvsChallenge's goblin shop callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupChallengeGoblinShop : Popup
{
    public static PopupChallengeGoblinShop instance;

    private List<UIGoblinShopCell> _cellList = new List<UIGoblinShopCell>();

    [SerializeField]
	private Text _txtGShopRefreshPrice;
	[SerializeField]
	private Text _txtGShopRefreshCount;
	[SerializeField]
	private Button _btnGShopRefresh;
	private Image _imgBtnGShop;
	/// <summary>
	/// Whether a refresh is still allowed; set by setGShopRefreshBtnInfo and checked on click.
	/// </summary>
	private bool bRefreshOn;

	public GameObject _scrollObj;
	public UIGoblinShopCell _gShopCell;

	public override void Awake() {
        instance = this;
        base.Awake();

		_btnGShopRefresh.onClick.AddListener( OnClickGShopRefresh );
		// Cached so the button can be greyed out by swapping its material.
		_imgBtnGShop = _btnGShopRefresh.transform.GetComponent<Image>();
	}

	public override void OnEnable() {
        base.OnEnable();

        makeGShopList();
        setGShopRefreshBtnInfo();
	}

    public override void OnClose()
    {
        base.OnClose();
        CvsChallenge.instance.runGoblinShopCallbackFunc();
    }

    #region === Normal GoblinShop 관련 함수 ========================

    private void makeGShopList() {
		// Cells are built only while the list is empty; after that the same cells are reused
		// through refreshGShopList.
		if( _cellList.Count == 0 ) {
            for(int i = 0; i < _cellList.Count; i++) {
                Destroy(_cellList[i].gameObject);
            }
            _cellList.Clear();

			for( int i = 0; i < MNSpecData.instance._challengeGShopDataList.Count; i++ ) {
				Component g = Instantiate( _gShopCell );
				Transform t = g.transform;
				UIGoblinShopCell p = g.GetComponent<UIGoblinShopCell>();
				
				t.SetParent( _scrollObj.transform );
				t.localScale = Vector3.one;
				p.gameObject.SetActive( true );

                SpecChallengeGShop gShopInfo = new SpecChallengeGShop();
                gShopInfo = MNSpecData.instance._challengeGShopDataList[i];
                p.Init( gShopInfo );

				_cellList.Add( p );
			}
		} else {
			refreshGShopList();
		}
	}

	private void setGShopRefreshBtnInfo() {
		SpecChallengePrice pInfo = MNUserData.instance.GetChallengePriceData( eChallengePrice.RefreshGShop, eChallPaymentType.Jewel );
		_txtGShopRefreshPrice.text = pInfo.Price.ToString();

		int currCnt 	= MNUserData.instance._challengeInfo.shop_refresh;
		// The maximum comes from an option string; int.Parse throws if it is not a number.
		int maxCnt      = int.Parse(MNSpecData.instance.GetOption(eOptionType.ChallGShopRefreshMaxCnt).option_value);
		_txtGShopRefreshCount.text = string.Format("{0}/{1}", currCnt, maxCnt );

		// At for example 3/3 the button is greyed and bRefreshOn is false, so clicks are ignored
		// although the button stays clickable.
		if( currCnt >= maxCnt ) {
			_imgBtnGShop.material = MNRes.instance._grayMaterial;
			bRefreshOn = false;
		} else {
			_imgBtnGShop.material = null;
			bRefreshOn = true;
		}
	}

	private void refreshGShopList() {
		// Rebinds cells by index, so the data list needs at least as many entries as there are
		// cells; an empty list leaves the cells unchanged.
		for( int i = 0; i < _cellList.Count; i++ ) {
            if( MNSpecData.instance._challengeGShopDataList.Count > 0 )
            {
                SpecChallengeGShop gShopInfo = new SpecChallengeGShop();
                gShopInfo = MNSpecData.instance._challengeGShopDataList[i];
                _cellList[i].Init( gShopInfo ); 
            }
		}
	}

	private void OnClickGShopRefresh() {
		if( bRefreshOn == true ) {
			// The cells and the count are updated only in the payment response callback, not at
			// click time.
			MNNetwork.instance.Protocol_challenge_make_payment_Req( eChallRefreshType.GShop, ()=> {
				refreshGShopList();
				setGShopRefreshBtnInfo();
			} );
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
		}
	}

    #endregion
}
