/*
 * Runs the Android in-app purchase flow on the Prime31 GoogleIAB plugin, with the scene instance
 * reachable through the static Instance. When billing is reported as supported, the product table
 * is rebuilt from the start-up JSON and the store inventory is queried to attach SKU prices. A
 * purchase, whether just completed or found unconsumed in the inventory, is posted with its signed
 * data to the item_pay server API, and only a server status of "0" leads to consuming it. The
 * consume result applies the product's effect and fires PurchaseComplete. Failed inventory
 * queries, failed consumes and failed purchases other than an already-owned item fire
 * PurchaseFailed. One shared field carries the product id through these callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidPurchaseMng : MonoBehaviour {

    public static AndroidPurchaseMng Instance {
        get { return s_pInstance; }
    }

	static AndroidPurchaseMng s_pInstance = null;
    static bool s_bInit = false;

    bool IS_DEBUG = false;

	void Awake() {
		s_pInstance = this;

        // Created in Awake rather than at declaration, so ProductList is null until an instance
        // has awoken.
        s_pProductList = new Dictionary<string, ProductData>();

        // Billing must be set up with the app's public key before any query or purchase; the
        // plugin's answers arrive through the events subscribed in OnEnable.
        Prime31.GoogleIAB.init(WowSystemManager.Instance.PublicKey);

        if(IS_DEBUG) {
            Debug.Log(WowSystemManager.Instance.PublicKey);
        }
	}

	public static string[] ProductIds {
		get { return s_pProductIds; }
	}

    /// <summary>
    /// A product listed here but missing from the start-up JSON still gets store data back, but
    /// there is no ProductData entry to attach it to.
    /// </summary>
    static string[] s_pProductIds = new string[] {
        "energy_potion_small",
        "energy_potion_middle",
        "energy_potion_large",
        "energy_potion_extra_large",
        "good_feeling_potion",
    };

	public System.Action PurchaseComplete = null;
	public System.Action PurchaseFailed = null;

    static Dictionary<string, ProductData> s_pProductList = null;
	public static Dictionary<string, ProductData> ProductList {
		get { return s_pProductList; }
	}

    /// <summary>
    /// Shared by BuyItem and the inventory, server and consume handlers; a second BuyItem before
    /// the first completes overwrites it.
    /// </summary>
    string m_pProductId = null;

    /// <summary>
    /// Only starts the store flow; the result comes later through purchaseSucceededEvent or
    /// purchaseFailedEvent, and productId must be a key of ProductList because the success handler
    /// looks it up there.
    /// </summary>
    public void BuyItem(string productId) {
        m_pProductId = productId;
        Prime31.GoogleIAB.purchaseProduct(productId);

    }
    
    private void OnEnable()
	{
		Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		Prime31.GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	
	void OnDisable()
	{
		// Remove all event handlers
		Prime31.GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		Prime31.GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		Prime31.GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		Prime31.GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		Prime31.GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		Prime31.GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	
	void billingSupportedEvent()
	{
		if(IS_DEBUG) {
			Debug.Log( "billingSupportedEvent" );
		}

        // 商品情報の登録
        var jsonItems = GameDataManager.start_up_json["app"]["item"];
        // Cleared first so a repeated billing-supported event rebuilds the table; a product_id
        // repeated within one JSON list still makes Add throw.
        s_pProductList.Clear();
        ProductData pProductData = null;
        foreach(var item in jsonItems.list) {
            if(item["target"].str != "android") { continue; }
            pProductData = new ProductData( item );
            s_pProductList.Add(pProductData.product_id, pProductData);
        }
		// The inventory answer both fills each known product's SKU and returns purchases that are
		// still unconsumed.
		QueryInventory(s_pProductIds);
	}

    /// <summary>
    /// Consuming waits for status "0", so any other status or a null response leaves the purchase
    /// owned, and a later inventory query finds it again.
    /// </summary>
    void OnServerRequestCallback(ServerRequest.eApi api, JSONObject json)
	{
        switch(api) {
            case ServerRequest.eApi.item_pay:
                if(json != null) {
                    if(json["status"].str == "0") {
                        Prime31.GoogleIAB.consumeProduct(m_pProductId);
                    }
                }
                break;
        }
    }

    public void Consume() {
        Prime31.GoogleIAB.consumeProduct(m_pProductId);
    }
	
	void billingNotSupportedEvent( string error )
	{
		if(IS_DEBUG) {
			Debug.Log( "billingNotSupportedEvent: " + error );
		}
	}

	public void QueryInventory(string[] productIds )
	{
		Prime31.GoogleIAB.queryInventory( productIds );
	}
	
	void queryInventorySucceededEvent( List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus )
	{
		if(IS_DEBUG) {
			Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		}
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );

        // SKUs without a matching ProductData are ignored; a product with no returned SKU keeps
        // sku null, while the price fields below and GetPriceText read from it.
        foreach(var sku in skus) {
            if(s_pProductList.ContainsKey(sku.productId)) {
                s_pProductList[sku.productId].sku = sku;
            }
        }

        // Only the first unconsumed purchase is resubmitted per query; its id replaces
        // m_pProductId so that the later consume targets it.
        if(purchases.Count > 0 && skus.Count > 0) {
            m_pProductId = purchases[0].productId;

            var pWWW = new GameObject("pay_request");
            var pRequest = pWWW.AddComponent<ServerRequest>();
            pRequest.ApiCallback += OnServerRequestCallback;
            WWWForm pForm = new WWWForm();
            pForm.AddField("item_id", s_pProductList[m_pProductId].id);
            pForm.AddField("signedData", purchases[0].originalJson);
            pForm.AddField("signature", purchases[0].signature);
            pForm.AddField("route_id", GameDataManager.GameDatas.route_id);
            pForm.AddField("scenario_id", GameDataManager.GameDatas.scenario_index.ToString());
            // priceAmountMicros counts millionths of the currency unit: 1990000 gives 1.99.
            double price = s_pProductList[m_pProductId].sku.priceAmountMicros / 1000000.0f;
            pForm.AddField("price", price.ToString());
            pForm.AddField("currency_code", s_pProductList[m_pProductId].sku.priceCurrencyCode);
            pForm.AddField("device_lang", Application.systemLanguage.ToString());
            // The four true flags add common fields, unescape the response, show the connecting
            // popup and show error popups; the request starts on the component's Start.
            pRequest.SetParam(ServerRequest.eApi.item_pay, pForm, true, true, true, true);
        }
	}
	
	void queryInventoryFailedEvent( string error )
	{
        Debug.Log( "queryInventoryFailedEvent: " + error );

		if(PurchaseFailed != null) { PurchaseFailed(); }
	}

    void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		if(IS_DEBUG) {
			Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
		}
	}
	
	
	void purchaseSucceededEvent( Prime31.GooglePurchase purchase )
	{
		if(IS_DEBUG) {
			Debug.Log( "purchaseSucceededEvent: " + purchase );
			Debug.Log( purchase.originalJson );
		}

        // Looks up m_pProductId from BuyItem rather than purchase.productId, so that entry and its
        // SKU must already exist from billingSupportedEvent and the inventory query.
        var pWWW = new GameObject("pay_request");
        var pRequest = pWWW.AddComponent<ServerRequest>();
        pRequest.ApiCallback += OnServerRequestCallback;
        WWWForm pForm = new WWWForm();
        pForm.AddField("item_id", s_pProductList[m_pProductId].id);
        pForm.AddField("signedData", purchase.originalJson);
        pForm.AddField("signature", purchase.signature);
        pForm.AddField("route_id", GameDataManager.GameDatas.route_id);
        pForm.AddField("scenario_id", GameDataManager.GameDatas.scenario_index.ToString());
        double price = s_pProductList[m_pProductId].sku.priceAmountMicros / 1000000.0f;
        pForm.AddField("price", price.ToString());
        pForm.AddField("currency_code", s_pProductList[m_pProductId].sku.priceCurrencyCode);
        pForm.AddField("device_lang", Application.systemLanguage.ToString());
        pRequest.SetParam(ServerRequest.eApi.item_pay, pForm, true, true, true, true);
	}
	
	
	void purchaseFailedEvent( string result, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + result );

        // 二重課金の場合はconsumeして再決済
        if(result != string.Empty && result.IndexOf("Item Already Owned") != -1) {
            string[] items = new string[] {
                m_pProductId
            };

            Prime31.GoogleIAB.queryInventory(items);
        }
        else {
            if(PurchaseFailed != null) { PurchaseFailed(); }
        }
	}
	
	
	void consumePurchaseSucceededEvent( Prime31.GooglePurchase purchase )
	{
		if(IS_DEBUG) {
			Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
		}

        // Keyed by the consumed purchase's own product id; an id missing from ProductList throws
        // KeyNotFoundException.
        var pProductData = s_pProductList[purchase.productId];

        // Parsed before the type is checked, so good_feeling products also need a numeric value:
        // "30" gives 30, a non-numeric string throws FormatException.
        int value = int.Parse(pProductData.recovery_value);
        // Purchase tracking runs only for the Purchased state, but the effect below is applied for
        // any consumed purchase.
        if(purchase.purchaseState == Prime31.GooglePurchase.GooglePurchaseState.Purchased) {
            double price = pProductData.sku.priceAmountMicros / 1000000.0f;
            TapjoyUnity.Tapjoy.TrackPurchase(pProductData.product_id, pProductData.sku.priceCurrencyCode, price, null);

            if(WowSystemManager.Instance.FoxLtvPurchase_Android != -1) {
                FoxPlugin.addParameter("_currency", pProductData.sku.priceCurrencyCode);
                FoxPlugin.addParameter("_price", price.ToString());
                FoxPlugin.sendLtv(WowSystemManager.Instance.FoxLtvPurchase_Android);
            }
            FoxPlugin.sendEventPurchase("purchase", null, null, null, null,
                pProductData.sku.productId, price, 1, pProductData.sku.priceCurrencyCode);
        }

		// Energy products restore stamina by the parsed value before notifying; good_feeling
		// products only notify.
		switch(pProductData.product_type) {
            case ProductData.ProductType.energy:
                GameDataManager.RecoveryStamina(value, true);

			    if(PurchaseComplete != null) { PurchaseComplete(); }
                break;

            case ProductData.ProductType.good_feeling:
			    if(PurchaseComplete != null) { PurchaseComplete(); }
                break;
		}
	}
	
	
	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );

		if(PurchaseFailed != null) { PurchaseFailed(); }
	}
}

public class ProductData {
    public enum ProductType {
        energy,
        good_feeling,
    }

    public string id = null;
    public string product_id = null;
    public ProductType product_type;
    public string recovery_value = null;
    public Prime31.GoogleSkuInfo sku = null;

    public ProductData(JSONObject data) {
        id = data["id"].str;
        // The JSON may hold id as a string or a number; for {"id": 12} str is null and the number
        // yields "12".
        if(id == null) { id = data["id"].n.ToString(); }
        product_id = data["product_id"].str;
        // Enum.Parse is case-sensitive here and throws for a type other than "energy" or
        // "good_feeling".
        product_type = (ProductType)System.Enum.Parse(typeof(ProductType), data["type"].str);
        recovery_value = data["value"].str;
        if(recovery_value == null) { recovery_value = data["value"].n.ToString(); }
    }

    /// <summary>
    /// Only usable after the inventory query has set sku.
    /// </summary>
    public string GetPriceText() {
        return sku.price;
    }

    public override string ToString() {
        return string.Format("<product data> id={0} product_id={1} product_type={2} recovery_value={3}", id, product_id, product_type, recovery_value);
    }
}
