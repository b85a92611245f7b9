// Stand-in for Prime31's Google In-App Billing plug-in (namespace Prime31): a pretend store that answers on the next frame.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

#pragma warning disable 0067 // billingNotSupported and purchaseCompleteAwaitingVerification are never raised

namespace Prime31 {
	/// <summary>
	/// Billing calls. The store lists the game's five products, sells only when Pays is set, and keeps
	/// what it sold until it is consumed. Every answer comes through GoogleIABManager on the next frame.
	/// </summary>
	public static class GoogleIAB {
		/// <summary>
		/// Whether a purchase is paid. Set only by tests; otherwise every purchase fails unpaid.
		/// </summary>
		public static bool Pays = false;

		/// <summary>the store's listing: product id, price text, price in micros, currency</summary>
		static readonly GoogleSkuInfo[] s_pListing = new GoogleSkuInfo[] {
			new GoogleSkuInfo("energy_potion_small", "$0.99", 990000, "USD"),
			new GoogleSkuInfo("energy_potion_middle", "$2.99", 2990000, "USD"),
			new GoogleSkuInfo("energy_potion_large", "$4.99", 4990000, "USD"),
			new GoogleSkuInfo("energy_potion_extra_large", "$9.99", 9990000, "USD"),
			new GoogleSkuInfo("good_feeling_potion", "$1.99", 1990000, "USD"),
		};

		/// <summary>purchases sold and not yet consumed</summary>
		static readonly List<GooglePurchase> s_pOwned = new List<GooglePurchase>();

		static int s_sOrderCnt = 0;

		/// <summary>
		/// Starts billing: billingSupportedEvent on the next frame
		/// </summary>
		public static void init(string publicKey) {
			Runtime.OnNextFrame(() => GoogleIABManager.raiseBillingSupported());
		}

		/// <summary>
		/// Asks for the listing of those products and the purchases owned: queryInventorySucceededEvent on the next frame,
		/// queryInventoryFailedEvent when a product is not in the store's listing
		/// </summary>
		public static void queryInventory(string[] skus) {
			Runtime.OnNextFrame(() => {
				List<GoogleSkuInfo> listing = new List<GoogleSkuInfo>();
				foreach(string id in skus) {
					GoogleSkuInfo sku = Array.Find(s_pListing, s => s.productId == id);
					if(sku == null) {
						GoogleIABManager.raiseQueryInventoryFailed("Error refreshing inventory (querying prices of items): unknown product " + id);
						return;
					}
					listing.Add(sku);
				}
				GoogleIABManager.raiseQueryInventorySucceeded(new List<GooglePurchase>(s_pOwned), listing);
			});
		}

		/// <summary>
		/// Buys a product: purchaseSucceededEvent with the new purchase (then owned) when Pays is set,
		/// else purchaseFailedEvent; "Item Already Owned" (paid or not) while an earlier purchase of it is not consumed
		/// </summary>
		public static void purchaseProduct(string sku) {
			Runtime.OnNextFrame(() => {
				if(findOwned(sku) != null) {
					GoogleIABManager.raisePurchaseFailed("Item Already Owned", 7);
					return;
				}
				if(!Pays) {
					GoogleIABManager.raisePurchaseFailed("User canceled: unpaid", 1);
					return;
				}
				GooglePurchase purchase = new GooglePurchase(sku, ++s_sOrderCnt);
				s_pOwned.Add(purchase);
				GoogleIABManager.raisePurchaseSucceeded(purchase);
			});
		}

		/// <summary>
		/// Consumes an owned purchase: consumePurchaseSucceededEvent and it is dropped, else consumePurchaseFailedEvent (next frame)
		/// </summary>
		public static void consumeProduct(string sku) {
			Runtime.OnNextFrame(() => {
				GooglePurchase purchase = findOwned(sku);
				if(purchase == null) {
					GoogleIABManager.raiseConsumePurchaseFailed("Item not owned: " + sku);
					return;
				}
				s_pOwned.Remove(purchase);
				GoogleIABManager.raiseConsumePurchaseSucceeded(purchase);
			});
		}

		static GooglePurchase findOwned(string sku) {
			return s_pOwned.Find(p => p.productId == sku);
		}

		/// <summary>
		/// Whether originalJson is the record of a purchase of sku that the store sold and that is not yet consumed (the server stand-in's check)
		/// </summary>
		internal static bool IsOwned(string originalJson, string sku) {
			GooglePurchase purchase = findOwned(sku);
			return purchase != null && purchase.originalJson == originalJson;
		}
	}

	/// <summary>
	/// Billing answers
	/// </summary>
	public static class GoogleIABManager {
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void raiseBillingSupported() {
			billingSupportedEvent?.Invoke();
		}

		internal static void raiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
			queryInventorySucceededEvent?.Invoke(purchases, skus);
		}

		internal static void raiseQueryInventoryFailed(string error) {
			queryInventoryFailedEvent?.Invoke(error);
		}

		internal static void raisePurchaseSucceeded(GooglePurchase purchase) {
			purchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void raisePurchaseFailed(string result, int response) {
			purchaseFailedEvent?.Invoke(result, response);
		}

		internal static void raiseConsumePurchaseSucceeded(GooglePurchase purchase) {
			consumePurchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void raiseConsumePurchaseFailed(string error) {
			consumePurchaseFailedEvent?.Invoke(error);
		}
	}

	/// <summary>
	/// A purchase: its product, the store's JSON for it and the signature
	/// </summary>
	public class GooglePurchase {
		public enum GooglePurchaseState { Purchased }

		public string productId;
		/// <summary>the purchase as JSON (orderId, productId, purchaseTime, purchaseState, purchaseToken)</summary>
		public string originalJson;
		/// <summary>signature of originalJson (nothing is signed here)</summary>
		public string signature;
		public GooglePurchaseState purchaseState = GooglePurchaseState.Purchased;

		internal GooglePurchase(string sku, int orderNo) {
			productId = sku;
			originalJson = JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "orderId", "GPA.0000-" + orderNo.ToString("D4") },
				{ "productId", sku },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "purchaseToken", Guid.NewGuid().ToString("N") },
			});
			signature = "unsigned";
		}

		public override string ToString() {
			return originalJson;
		}
	}

	/// <summary>
	/// A product of the store's listing
	/// </summary>
	public class GoogleSkuInfo {
		public string productId;
		/// <summary>price text with its currency sign</summary>
		public string price;
		/// <summary>price in millionths of the currency unit</summary>
		public long priceAmountMicros;
		/// <summary>ISO 4217 currency code</summary>
		public string priceCurrencyCode;

		internal GoogleSkuInfo(string productId, string price, long micros, string currency) {
			this.productId = productId;
			this.price = price;
			priceAmountMicros = micros;
			priceCurrencyCode = currency;
		}

		public override string ToString() {
			return productId + " " + price;
		}
	}

	/// <summary>
	/// Plug-in helpers
	/// </summary>
	public static class Utils {
		/// <summary>
		/// Logs an object (a list as its items in brackets)
		/// </summary>
		public static void logObject(object obj) {
			System.Collections.IEnumerable list = obj as System.Collections.IEnumerable;
			if(list == null || obj is string) {
				Debug.Log(string.Format("{0}", obj));
				return;
			}
			List<string> items = new List<string>();
			foreach(object item in list) {
				items.Add(string.Format("{0}", item));
			}
			Debug.Log("[" + string.Join(", ", items) + "]");
		}
	}
}
