using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;


using UnityEngine.Purchasing;
using JsonFx.Json;
using UnityEngine.Purchasing.Security;
using System.Security.Cryptography.X509Certificates;

public partial class MGPurchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Lazy singleton. It reuses an existing component in the scene or creates a hidden object that
    /// is neither saved nor shown in the hierarchy.
    /// </summary>
    public static MGPurchaser instance
    {
        get
        {
            if (_instance == null)
            {
                // Search
                _instance = FindObjectOfType(typeof(MGPurchaser)) as MGPurchaser;
                if (_instance == null)
                {
                    // Create
                    GameObject go = new GameObject();
                    go.hideFlags = HideFlags.HideAndDontSave;
                    _instance = go.AddComponent<MGPurchaser>();
                }
            }

            return _instance;
        }
    }
    public void generate()
    {

    }
    void Awake()
    {
        // The first instance survives scene loads, and any later copy removes itself.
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

    void Start()
    {
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return storeController != null && extensionProvider != null;
    }

    public void InitializePurchasing()
    {
        Debug.Log("InitializePurchasing0");
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        Debug.Log("InitializePurchasing3");
        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        for (int ii = 0; ii < MNSpecData.instance._inappPdtNameList.Count; ii++)
        {
            // The general id is also registered as the store-specific id for both the App Store
            // and Google Play, so the same names must exist in both stores.
            builder.AddProduct(MNSpecData.instance._inappPdtNameList[ii], ProductType.Consumable, new IDs() { { MNSpecData.instance._inappPdtNameList[ii], AppleAppStore.Name }, { MNSpecData.instance._inappPdtNameList[ii], GooglePlay.Name } });
            Debug.LogWarning("===== 인앱 상품 목록 : " + MNSpecData.instance._inappPdtNameList[ii]);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProduct(string productId, int productType, int productIdx, System.Action onCallEnd = null)
    {
        // Failures here are logged only and never rethrown, so the caller gets no signal that no
        // purchase started.
        try
        {
            // If Purchasing has been initialized ...            
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = storeController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // The product type, index and callback are kept on the instance for
                    // OnPurchaseSuccess. A second purchase started before the store answers
                    // overwrites them.
                    bBuyProductClick = true;
                    this.pdtType = productType;
                    this.itemIdx = productIdx;
                    // A null callback leaves the one from an earlier purchase in place.
                    if (onCallEnd != null)
                    {
                        onCallBuyEnd = onCallEnd;
                    }

                    Debug.Log(
               string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    storeController.InitiatePurchase(storeController.products.WithID(product.definition.id), "aDemoDeveloperPayload");
                }
                //  ... report the product look-up failure situation  
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            //  ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        // Complete the unexpected exception handling ...
        catch (Exception e)
        {
            // ... by reporting any unexpected exception for later diagnosis.
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    /// <summary>
    /// Sends the store receipt to the game server together with the product type and index stored
    /// by BuyProduct.
    /// </summary>
    public void OnPurchaseSuccess(PurchaseEventArgs e = null)
    {
        Debug.LogWarning("$$$$$$$ 구매 성공 $$$$$$$$, 자사 프로토콜 영수증 검증 시작...");

        //-- Unity ( IAP )
        Debug.LogWarning("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.LogWarning("Receipt: " + e.purchasedProduct.receipt);
        Debug.LogWarning("구매한 상품 아이디 : " + e.purchasedProduct.definition.id);

        string productID = e.purchasedProduct.definition.id;
        string productReceipt = e.purchasedProduct.receipt;
        string _signature = string.Empty;
        string _json = string.Empty;
        bool bOnNotProtocol = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            bOnNotProtocol = true;

            #region 국룰 적용
            // The Android receipt is JSON whose "Payload" is itself a JSON string holding
            // "signature" and "json". A missing key or non-string value throws here, and nothing
            // in this method catches it.
            Dictionary<string, object> json = (Dictionary<string, object>)JsonReader.Deserialize(productReceipt);
            Dictionary<string, object> _PayloadJson = (Dictionary<string, object>)JsonReader.Deserialize((string)json["Payload"]);

            _signature = (string)_PayloadJson["signature"];
            _json = (string)_PayloadJson["json"];
            #endregion
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            bOnNotProtocol = true;
            // On iOS the product id is sent in the signature slot.
            _signature = productID;

            // The receipt may arrive wrapped in JSON with a Payload field, or as the bare payload.
            if (productReceipt.Contains("Payload"))
            {
                c_Iap payloadIap = JsonReader.Deserialize<c_Iap>(productReceipt);
                _json = payloadIap.Payload;
            }
            else
            {
                _json = productReceipt;
            }

            // A payload that still contains braces is re-encoded as UTF-8 Base64. One without
            // braces is sent as it is.
            if (_json.IndexOf("{") > -1 && _json.IndexOf("}") > -1)
            {
                var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(_json);
                _json = System.Convert.ToBase64String(plainTextBytes);
            }
        }
        else
        {
            // Other platforms, such as the editor, send the request with empty signature and
            // receipt.
            MNNetwork.instance.Protocol_game_buy_payment_Req(this.pdtType, this.itemIdx, string.Empty, string.Empty, onCallBuyEnd);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }

        // Only Android and iOS reach this branch, and only they keep the purchase args on the
        // network instance.
        if (bOnNotProtocol == true)
        {
            MNNetwork.instance.Protocol_game_buy_payment_Req(this.pdtType, this.itemIdx, _signature, _json, onCallBuyEnd);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
            MNNetwork.instance._PurchasedData = e;
        }
    }

    public void RestorePurchase()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var appleMgr = extensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            appleMgr.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        //  Otherwise ...
        else
        {
            // ... report the fact the platform does not support this option.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized : PASS");

        // Overall Purchasing system, configured with products for this application.
        this.storeController = sc;
        // Store specific subsystem, for accessing device-specific store features.
        this.extensionProvider = ep;

        // Besides logging, this fills localizedPriceNameDic with each product's localized price.
        LogProductDefinitions();
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        // Purchasing set-up has not succeeded. Check InitializationFailureReason for more information.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + reason);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // No local receipt validation is done, so every purchase is passed on to
        // OnPurchaseSuccess.
        bool validPurchase = true; // Presume valid for platforms with no R.V.

        Debug.Log(string.Format("ProcessPurchase: PASS={0} Product: '{1}'", validPurchase, args.purchasedProduct.definition.id));

        if (validPurchase)
        {
            OnPurchaseSuccess(args);
        }
        else
        {
            Debug.Log(string.Format("!!! 구매 실패 : {0}'", validPurchase));
            PopupServerAlert.eAlertType = eServerAlertType.ERROR;
            MNNetwork.instance._errorCode = 10902;
            MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert);
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// Called when a purchase is deferred. Sample code from unity
    /// https://docs.unity3d.com/Manual/UnityIAPAlternativeDistributionStores.html
    /// </summary>
    /// <param name="item"></param>
    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    private void LogProductDefinitions()
    {
        var products = storeController.products.all;
        foreach (var product in products)
        {
            Debug.Log(string.Format(
                "id: {0}\nstore-specific id: {1}\ntype: {2}\nenabled: {3}\n",
                product.definition.id,
                product.definition.storeSpecificId,
                product.definition.type.ToString(),
                product.definition.enabled ? "enabled" : "disabled"
            ));
            // Add throws if the id is already present, so this expects to run once per fresh
            // dictionary.
            localizedPriceNameDic.Add(product.definition.id, product.metadata.localizedPriceString);
        }
    }

    public void DestroyMe()
    {
        // DestroyImmediate with true also allows destroying assets.
        DestroyImmediate(gameObject, true);
    }
}
