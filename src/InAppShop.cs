/*
 * Maps each SpellType to a store product id and wraps the platform shop that the scene puts in
 * shop. Awake registers the instance that shared() returns and hooks the static shop events. When
 * the shop raises ShopAvailableEvent, this asks for the ids of every spell. Restored or revoked
 * ids set each spell's saved purchase flag through SpellsBrain. A purchase that ends Done marks
 * the spell bought before the caller's callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class InAppShop : MonoBehaviour {
	// The platform's shop: AndroidShop for Google Play, AmazonShop for Amazon.
	public AbstractShop shop = null;
	
	private static InAppShop _shop = null;
	
	public static InAppShop shared() {
		return _shop;
	}
	
	public static string productId(SpellType spellType) {
		// For example, HorusAura gives "spell.horusaura".
		return "spell." + spellType.ToString().ToLower();
	}
	
	// Runs before any shop's Start, so both listeners are there before a shop fires.
	void Awake () {
		_shop = this;
		AbstractShop.ShopAvailableEvent += onShopAvailable;
		AbstractShop.RestorePurchasesEvent += onRestorePurchases;
	}
	
	private void onShopAvailable() {
		List<string> itemsId = new List<string>();
		foreach (SpellType spellType in System.Enum.GetValues(typeof(SpellType))) {
			itemsId.Add(productId(spellType));
		}
		shop.updateAvailableProducts(itemsId, delegate(bool updated) {
			Debug.Log("InAppShop: products updated=" + updated);
		});
	}
	
	private void onRestorePurchases(List<string> purchasedItems, List<string> revokedItems) {
		foreach (SpellType spellType in System.Enum.GetValues(typeof(SpellType))) {
			if (purchasedItems.Contains(productId(spellType))) {
				SpellsBrain.shared().setSpellPurchaseStatus(spellType, true);
			}
			// An id found in both lists ends up revoked, because this check runs second.
			if (revokedItems.Contains(productId(spellType))) {
				SpellsBrain.shared().setSpellPurchaseStatus(spellType, false);
			}
		}
	}
	
	public bool itemAvailable(SpellType spellType) {
		return shop.productAvailable(productId(spellType));
	}
	
	public string itemPrice(SpellType spellType) {
		return shop.productLocalizedPrice(productId(spellType));
	}
	
	public void purchaseSpell(SpellType spellType, System.Action<PurchaseState, SpellType> callback) {
		shop.purchaseProduct(productId(spellType), delegate(PurchaseState purchaseState, string itemId) {
			if (purchaseState == PurchaseState.Done) {
				SpellsBrain.shared().setSpellPurchaseStatus(spellType, true);
			}
			callback(purchaseState, spellType);
		});
	}
	
	public void restorePurchases() {
		shop.restorePurchases();
	}
}
