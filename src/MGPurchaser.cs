/*
 * Runs in-app purchases through Unity IAP and forwards each completed purchase to the game server.
 * InitializePurchasing registers every MNSpecData product name as a consumable under the same ID
 * for Apple and Google, and OnInitialized then keeps the controller and extension provider and
 * caches localized prices. BuyProduct stores the product type, item index and callback, which
 * OnPurchaseSuccess later reads when building the payment request. BuyProduct and RestorePurchase
 * act only after OnInitialized has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using UnityEngine.Purchasing;

/// <summary>
/// Shape used to pull the Payload string out of an iOS receipt's JSON wrapper.
/// </summary>
[Serializable]
public class c_Iap
{
	public string Payload;
}

public class MGPurchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Maps each product ID to its store-formatted price string, rebuilt on every OnInitialized.
	/// </summary>
	public Dictionary<string, string> localizedPriceNameDic = new Dictionary<string, string>();

    private static IStoreController storeController;
	private static IExtensionProvider extensionProvider;
	private static MGPurchaser _instance;
	public bool bBuyProductClick = false;
	/// <summary>
	/// pdtType, itemIdx and onCallBuyEnd carry the pending purchase from BuyProduct to
	/// OnPurchaseSuccess; a later BuyProduct overwrites them.
	/// </summary>
	private int pdtType = 0;
	private int itemIdx = 0;

	private Action onCallBuyEnd;
	
	/// <summary>
	/// Returns the scene's MGPurchaser, or creates one on a hidden GameObject; AddComponent runs
	/// Awake before _instance is assigned, so Awake registers the new component.
	/// </summary>
	public static MGPurchaser instance
	{
		get
		{
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType (typeof(MGPurchaser)) as MGPurchaser;
				if (_instance == null) {
					GameObject go = new GameObject ();
					go.hideFlags = HideFlags.HideAndDontSave;
					_instance = go.AddComponent<MGPurchaser> ();
				}
			}
			return _instance;
		}
	}
	
	public void generate ()
	{
	}
	
	/// <summary>
	/// The first instance survives scene loads; any later copy destroys its own GameObject.
	/// </summary>
	void Awake ()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

    private bool IsInitialized ()
	{
		return storeController != null && extensionProvider != null;
	}

	bool isLoaded = false;
	/// <summary>
	/// isLoaded is set before the store answers, so after a failed initialization later calls still
	/// return early and never retry.
	/// </summary>
	public void InitializePurchasing ()
	{
		if (isLoaded == true)
		{
			return;
		}
		isLoaded = true;

		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

		for (int i = 0; i < MNSpecData.instance._inappPdtNameList.Count; i++)
		{
            builder.AddProduct (MNSpecData.instance._inappPdtNameList [i],
				ProductType.Consumable,
				new IDs () {
					{ MNSpecData.instance._inappPdtNameList [i], AppleAppStore.Name },
					{ MNSpecData.instance._inappPdtNameList [i], GooglePlay.Name },
			});

			Debug.LogWarning ("===== 인앱 상품 목록 : " + MNSpecData.instance._inappPdtNameList [i]);
		}

		UnityPurchasing.Initialize (this, builder);
	}

	public void BuyProduct (string productId, int productType, int productIdx, Action onCallEnd = null)
	{
		try
		{
			if (IsInitialized ())
			{
				Product product = storeController.products.WithID (productId);
				if (product != null && product.availableToPurchase)
				{
					bBuyProductClick = true;
					pdtType = productType;
					itemIdx = productIdx;

					if (onCallEnd != null)
					{
						// A null callback leaves any previously stored callback in place.
						onCallBuyEnd = onCallEnd;
					}
					
					Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));

                    storeController.InitiatePurchase (storeController.products.WithID (product.definition.id), "aDemoDeveloperPayload");
				}
				else
				{
					Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			else
			{
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}
		catch (Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
		}
	}

    public void OnPurchaseSuccess (PurchaseEventArgs e = null)
	{
		Debug.LogWarning ("$$$$$$$ 구매 성공 $$$$$$$$, 자사 프로토콜 영수증 검증 시작...");

		Debug.LogWarning ("Purchase OK: " + e.purchasedProduct.definition.id);
		Debug.LogWarning ("Receipt: " + e.purchasedProduct.receipt);
		Debug.LogWarning ("구매한 상품 아이디 : " + e.purchasedProduct.definition.id);

		string productId = e.purchasedProduct.definition.id;
		string receipt = e.purchasedProduct.receipt;
		string signature = "";
		string jsonReceipt = "";
		bool sendProtocol = false;

		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
			sendProtocol = true;

			signature = productId;
			
			// A receipt containing Payload is treated as a JSON wrapper whose Payload field holds
			// the actual receipt.
			if (receipt.Contains ("Payload") == true)
			{
				jsonReceipt = JsonReader.Deserialize<c_Iap> (receipt).Payload;
			}
			else
			{
			jsonReceipt = receipt;
			}

			// A receipt with both braces is taken as raw JSON and Base64-encoded from its UTF-8
			// bytes, e.g. {"a":1} becomes eyJhIjoxfQ==; text without braces passes through
			// unchanged.
			if (jsonReceipt.IndexOf ("{") > -1 && jsonReceipt.IndexOf ("}") > -1)
			{
				var plainTextBytes = System.Text.Encoding.UTF8.GetBytes (jsonReceipt);
				jsonReceipt = System.Convert.ToBase64String (plainTextBytes);
			}

			break;
			
			case RuntimePlatform.Android:
			{
				sendProtocol = true;

				// Android receipts are parsed twice: the outer Payload is itself a JSON string
				// holding signature and json; a missing key or non-string value throws.
				Dictionary<string, object> facebookRandomResult1 = (Dictionary<string, object>)JsonReader.Deserialize (receipt);
				Dictionary<string, object> facebookRandomResult2 = (Dictionary<string, object>)JsonReader.Deserialize ((string)facebookRandomResult1 ["Payload"]);

				signature = (string)facebookRandomResult2 ["signature"];
				jsonReceipt = (string)facebookRandomResult2 ["json"];

				break;
			}

			default:
			// Other platforms send the request with empty signature and receipt and do not record
			// the purchase event.
			MNNetwork.instance.Protocol_game_buy_payment_Req (pdtType, itemIdx, "", "", onCallBuyEnd);
			MNNetwork.instance.SendFirstPacketInProtocolQueue ();
			break;
		}

		if (sendProtocol == true)
		{
			MNNetwork.instance.Protocol_game_buy_payment_Req (pdtType, itemIdx, signature, jsonReceipt, onCallBuyEnd);
			MNNetwork.instance.SendFirstPacketInProtocolQueue ();
			// Only the iOS and Android paths keep the purchase event on MNNetwork.
			MNNetwork.instance._PurchasedData = e;
		}
    }
	
    /// <summary>
    /// Restore runs only on iOS and macOS players through the Apple extension; the callback just
    /// logs the result.
    /// </summary>
    public void RestorePurchase ()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
            Debug.Log("RestorePurchases started ...");

            var apple = extensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
    }

    public void OnInitialized (IStoreController sc, IExtensionProvider ep)
	{
        Debug.LogWarning("OnInitialized : PASS");
        storeController = sc;
		extensionProvider = ep;

		LogProductDefinitions ();
    }

	public void OnInitializeFailed (InitializationFailureReason reason)
	{
		Debug.Log ("OnInitializeFailed InitializationFailureReason:" + reason);
    }
	
    /// <summary>
    /// Returning Complete tells Unity IAP the transaction is finished; with no shop popup instance,
    /// it returns without reaching OnPurchaseSuccess or the server.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		bool validPurchase = true;

		if (PopupShopItemInfo.instance == null)
		{
			return PurchaseProcessingResult.Complete;
		}

		Debug.Log (string.Format("ProcessPurchase: PASS={0} Product: '{1}'", validPurchase, args.purchasedProduct.definition.id));

		if (validPurchase)
		{
            OnPurchaseSuccess (args);
        }
		else
		{
			Debug.Log (string.Format ("!!! 구매 실패 : {0}'", validPurchase));

			PopupServerAlert.eAlertType = eServerAlertType.ERROR;
			MNNetwork.instance._errorCode = 10902;
			if (MNUI.instance != null)
			{
				MNUI.instance.OnActiveCanvas (eCanavs.PopupServerAlert, true, null);
			}
		}

		// Releases the popup's buy block once the purchase has been handed off.
		if (PopupShopItemInfo.instance != null)
		{
			PopupShopItemInfo.instance.SetBuyProcessingBlock (false);
		}

        return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		PopupShopItemInfo.instance.SetBuyProcessingBlock (false);
	}
	
	private void OnDeferred (Product item)
	{
		Debug.Log ("Purchase deferred: " + item.definition.id);
    }
	
	private void LogProductDefinitions ()
	{
		// Clearing first keeps Add from meeting keys left by an earlier initialization.
		localizedPriceNameDic.Clear ();
		var products = storeController.products.all;
		foreach (var product in products)
		{
			Debug.LogWarning (string.Format ("id: {0}\nstore-specific id: {1}\ntype: {2}\nenabled: {3}\n", product.definition.id, product.definition.storeSpecificId, product.definition.type.ToString (), product.definition.enabled ? "enabled" : "disabled"));

			localizedPriceNameDic.Add (product.definition.id, product.metadata.localizedPriceString);
		}
	}

	public void DestroyMe ()
	{
		DestroyImmediate (gameObject, true);
	}
}
