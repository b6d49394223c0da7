/*
 * Connects the Amazon IAP plugin to AbstractShop. Start subscribes handlers to the plugin's events
 * and then fires ShopAvailable. Each request method stores its callback and starts a plugin call.
 * The matching handler later passes the result to that stored callback or, for restores, fires the
 * shared restore event. The product list from the last successful data request answers
 * availability and price queries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmazonShop : AbstractShop
{

		private List<AmazonItem> _items;

		private bool _isRestoringTransactions;

		private int _totalItemsRestored;

		new void Start ()
		{
				base.Start ();
				logMessage ("Start");

				// This is set after base.Start because the base method resets it to false, so
				// neither Start message above is logged.
				this.isDebug = true;

				// In the macOS editor no handlers are subscribed and ShopAvailable is not fired,
				// so requests get no replies.
				if (Application.platform == RuntimePlatform.OSXEditor)
						return;

				AmazonIAPManager.itemDataRequestFinishedEvent += onItemDataRequestFinished;
				AmazonIAPManager.itemDataRequestFailedEvent += onItemDataRequestFailed;

				AmazonIAPManager.purchaseSuccessfulEvent += onPurchaseSuccessful;
				AmazonIAPManager.purchaseFailedEvent += onPurchaseFailed;

				AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += onPurchaseUpdatesRequestSuccessful;
				AmazonIAPManager.purchaseUpdatesRequestFailedEvent += onPurchaseUpdatesRequestFailed;

				FireShopAvailableEvent ();
		}

		public override void restorePurchases ()
		{
				AmazonIAP.initiatePurchaseUpdatesRequest ();
		}

		public override bool productAvailable (string itemId)
		{
				// Returns false before the first successful data request, and also when that
				// request returned no items.
				if (itemId == null || _items == null || _items.Count == 0)
						return false;
				return productByItemId (itemId) != null;
		}

		public override string productLocalizedPrice (string itemId)
		{
				AmazonItem product = productByItemId (itemId);
				if (product == null)
						return null;

				return product.price;
		}

		private AmazonItem productByItemId (string itemId)
		{
				if (_items == null)
						return null;
		
				// Linear search that returns the first item whose sku matches exactly, or null.
				foreach (AmazonItem item in _items) {
						if (item.sku == itemId)
								return item;
				}

				return null;
		}

		public override void updateAvailableProducts (List<string> itemsId, System.Action<bool> callback)
		{

				string logItems = string.Empty;
				foreach (string item in itemsId) {
						// For ids "a" and "b" the log text becomes "a, b, ", with a trailing
						// separator.
						logItems += string.Format ("{0}, ", item);
				}
				logMessage ("updateAvailableProducts items:" + logItems);

				_downloadAvailableProductsAction = callback;
				AmazonIAP.initiateItemDataRequest (itemsId.ToArray ());
		}

		public override void purchaseProduct (string itemId, System.Action<PurchaseState,string> callback)
		{
				logMessage ("purchaseProduct " + itemId);

				_purchaseProductAction = callback;

				AmazonIAP.initiatePurchaseRequest (itemId);
		}

		private void onItemDataRequestFinished (List<string> unavailableSkus, List<AmazonItem> items)
		{

				string logItems = string.Empty;
				foreach (AmazonItem item in items) {
						logItems += string.Format ("{0}, ", item.sku);
				}

				logMessage ("onItemDataRequestFinished: availableItems=" + items.Count + " unavailableSkus=" + unavailableSkus.Count + " items:" + logItems);

				// Replaces the whole cached list; skus reported as unavailable are only counted in
				// the log.
				_items = items;
				_downloadAvailableProductsAction (true);
		}

		private void onItemDataRequestFailed ()
		{
				logMessage ("onItemDataRequestFailed");
				_downloadAvailableProductsAction (false);
		}

		private void onPurchaseSuccessful (AmazonReceipt receipt)
		{
				logMessage ("purchase done: " + receipt.sku);
				_purchaseProductAction (PurchaseState.Done, receipt.sku);
		}

		private void onPurchaseFailed (string error)
		{
				logMessage ("onPurchaseFailed error=" + error);

				// An error text containing "unknown reason", in any letter case, counts as a user
				// cancellation. Any other text is an error, and both cases pass a null sku.
				if(error.ToLower().Contains("unknown reason")){

						// purchase has been cancelled
						_purchaseProductAction (PurchaseState.Cancelled, null);
				}else{

						_purchaseProductAction (PurchaseState.Error, null);
				}
		}

		private void onPurchaseUpdatesRequestSuccessful (List<string> revoked, List<AmazonReceipt> receipts)
		{
				logMessage ("onPurchaseUpdatesRequestSuccessful revoked=" + revoked.Count + " receipts=" + receipts.Count);

				List<string> purchasedItems=new List<string> ();

				// Only skus are kept from the receipts, and revoked skus are passed on unchanged.
				foreach(AmazonReceipt r in receipts){
						purchasedItems.Add(r.sku);
				}

				FireRestorePurchasesEvent (purchasedItems, revoked);
		}

		private void onPurchaseUpdatesRequestFailed ()
		{
				logMessage ("onPurchaseUpdatesRequestFailed");
		}
}
