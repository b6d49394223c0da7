/*
 * Defines the shape of an in-app shop. Subclasses fetch products, buy items and restore purchases,
 * and they report results in two ways: through the single callback stored for each request, or
 * through static events that every listener shares. PurchaseState gives the outcome passed to
 * purchase callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public enum PurchaseState
{
		Cancelled,
		Done,
		Error}
;

public abstract class AbstractShop : MonoBehaviour
{
		public delegate void ShopAvailable ();

		public delegate void RestorePurchases (List<string> purchasedItems, List<string> revokedItems);

		/// <summary>
		/// These events are static, so all listeners hear them no matter which shop instance fires
		/// them.
		/// </summary>
		public static event ShopAvailable ShopAvailableEvent;
		public static event RestorePurchases RestorePurchasesEvent;

		/// <summary>
		/// Only one callback is stored for each kind of request, so a new request replaces the
		/// callback of any request still pending.
		/// </summary>
		protected System.Action<bool> _downloadAvailableProductsAction;

		protected System.Action<PurchaseState,string> _purchaseProductAction;

		protected bool isDebug;

		public abstract void updateAvailableProducts (List<string> itemsId, System.Action<bool> callback);

		public abstract void purchaseProduct (string itemId, System.Action<PurchaseState, string> callback);

		public abstract void restorePurchases ();

		public abstract bool productAvailable(string itemId);

		public abstract string productLocalizedPrice(string itemId);

		protected void Start ()
		{
				logMessage ("Start");

				// Debug logging starts off here, so a subclass must set isDebug after base.Start
				// to turn it on.
				isDebug = false;
		}

		protected void logMessage (string msg)
		{
				if (this.isDebug)
						Debug.Log ("AbstractShop: " + msg);
		}

		protected void FireShopAvailableEvent ()
		{
				logMessage ("FireShopAvailableEvent ShopAvailableEvent=" + ShopAvailableEvent);
				ShopAvailableEvent ();
		}

		protected void FireRestorePurchasesEvent (List<string> purchasedItems, List<string> revokedItems)
		{
				logMessage ("FireRestorePurchasesEvent");
				RestorePurchasesEvent (purchasedItems, revokedItems);
		}
}
