/*
 * Connects the shop interface to the GoogleIAB billing calls and turns billing events into the
 * shop's callbacks and events. Start initialises billing and subscribes the handlers.
 * updateAvailableProducts and restorePurchases send an inventory query. A successful answer fires
 * the restore event for any purchases it returns, caches the SKU list in _items for
 * productAvailable and productLocalizedPrice, and then calls the stored update callback.
 * purchaseProduct stores its callback, and the purchase handlers answer it. Lookups return nothing
 * until one inventory query has succeeded, because _items stays null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AndroidShop: AbstractShop {
	/// <summary>
	/// SKU details from the latest successful inventory query; null until the first success, then
	/// replaced as a whole by each later success.
	/// </summary>
	private List<GoogleSkuInfo> _items;
	private bool _isRestoringTransactions;
	private int _totalItemsRestored;

	protected void Start() {
		base.Start();
		logMessage("Start");
		
		isDebug = true;
		
		// You should insert your public License Key below.  It is best if you encrypt this public 
		// license key in some fashion so it is not easily readable within the compiled code.
		const string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		GoogleIAB.init(key);
		
		// On the macOS editor the method returns before subscribing, so none of the handlers below
		// run there and stored callbacks are never answered.
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		
		GoogleIABManager.billingSupportedEvent += onBillingSupported;
		GoogleIABManager.queryInventorySucceededEvent += onQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += onQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent += onPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += onPurchaseFailed;
	}
	
	public override void updateAvailableProducts(List<string> itemsId, System.Action<bool> callback) {
		// Builds a log text such as "a, b, " for ids [a, b], with the trailing separator kept.
		string list = string.Empty;
		foreach (string item in itemsId) {
			list += string.Format("{0}, ", item);
		}
		
		logMessage("updateAvailableProducts items:" + list);
		// Only one update callback is held; a second call before the first answer replaces it, and
		// the answer goes to the newer callback.
		_downloadAvailableProductsAction = callback;
		GoogleIAB.queryInventory(itemsId.ToArray());
	}
	
	public override void purchaseProduct(string itemId, System.Action<PurchaseState, string> callback) {
		logMessage("purchaseProduct " + itemId);
		// As with updates, a new purchase request replaces any pending purchase callback.
		_purchaseProductAction = callback;
		GoogleIAB.purchaseProduct(itemId);
	}
	
	public override void restorePurchases() {
		// The inventory's answer fires the restore event for the products it knows.
		GoogleIAB.queryInventory(_items.Select(item => item.productId).ToArray());
	}
	
	public override bool productAvailable(string itemId) {
		// False for a null id, before any inventory has loaded, or when the last query returned no
		// SKUs.
		if (itemId == null || _items == null || _items.Count == 0) {
			return false;
		}
		return productByItemId(itemId) != null;
	}
	
	public override string productLocalizedPrice(string itemId) {
		// Gives the price text as the store supplied it, or null when the id is unknown or no
		// inventory has loaded yet.
		GoogleSkuInfo item = productByItemId(itemId);
		if (item == null) {
			return null;
		}
		return item.price;
	}
	
	private GoogleSkuInfo productByItemId(string itemId) {
		if (_items == null) {
			return null;
		}
		// Linear search on exact, case-sensitive productId; the first match wins.
		foreach (GoogleSkuInfo item in _items) {
			if (item.productId == itemId) {
				return item;
			}
		}
		return null;
	}
	
	
	private void onBillingSupported() {
		logMessage("onBillingSupported");
		FireShopAvailableEvent ();
	}
	
	private void onQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> items) {
		string list = string.Empty;
		foreach (GoogleSkuInfo item in items) {
			list += string.Format("{0}, ", item.productId);
		}
		
		logMessage("onQueryInventorySucceeded: purchases="+purchases.Count+" items="+items.Count + " items:" + list);
		
		List<string> cancelledPurchases = new List<string>();
		List<string> approvedPurchases = new List<string>();
		
		// Each returned purchase goes to approved if its state is Purchased and to cancelled
		// otherwise; e.g. [A Purchased, B Refunded] gives approved [A], cancelled [B]. The restore
		// event fires only when at least one purchase came back.
		if (purchases.Count > 0) {
			logMessage("We have something to restore or revoke");
			
			foreach (GooglePurchase g in purchases) {
				if(g.purchaseState == GooglePurchase.GooglePurchaseState.Purchased){
					logMessage("Already purchased: " + g.productId);
					approvedPurchases.Add(g.productId);
				} else {
					logMessage("Cancelled or refunded: " + g.productId);
					cancelledPurchases.Add(g.productId);
				}
			}
			
			FireRestorePurchasesEvent(approvedPurchases, cancelledPurchases);
		}
		
		// Cached before the callback, so code reacting to success can already look up products and
		// prices.
		_items = items;
		_downloadAvailableProductsAction(true);
	}
	
	private void onQueryInventoryFailed(string error) {
		logMessage("onQueryInventoryFailed: " + error);
		_downloadAvailableProductsAction(false);
	}
	
	private void onPurchaseSucceeded(GooglePurchase purchase) {
		logMessage("purchase done: " + purchase.productId);
		_purchaseProductAction(PurchaseState.Done, purchase.productId);
	}
	
	private void onPurchaseFailed(string error) {
		// Failures are told apart only by their text: any message containing "user canceled" in
		// any letter case, e.g. "User Canceled", reports Cancelled, and anything else reports
		// Error; both pass a null product id.
		if(error.ToLower().Contains("user canceled")) {
			logMessage("purchaseCancelled: " + error);
			
			_purchaseProductAction(PurchaseState.Cancelled, null);
		} else {
			logMessage("purchaseFailed: " + error);
			_purchaseProductAction(PurchaseState.Error, null);
		}
	}
}
