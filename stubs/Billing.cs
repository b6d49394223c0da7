// Stand-ins for the two billing plugins, Google Play's (GoogleIAB) and Amazon's (AmazonIAP). There
// is no store here: both answer on a later frame from one small catalogue (catalogue.txt), and every
// purchase is answered unpaid. Only a test's own call sets nextAnswer or purchases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class BillingStore {
  public const string Approved = "approved";
  // What the next purchase answers: Approved, or a failure message; left null, it is unpaid.
  public static string nextAnswer;
  // What went through before: product id, and false once it is refunded or revoked.
  public static readonly Dictionary<string, bool> purchases = new Dictionary<string, bool>();
  internal static readonly Dictionary<string, string> catalogue = new StreamReader(typeof(BillingStore).Assembly.GetManifestResourceStream("catalogue.txt"))
    .ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]);

  internal static void Purchase(string sku, Action onDone, Action<string> onFailed) {
    string answer = catalogue.ContainsKey(sku) ? nextAnswer ?? "Payment declined: the purchase was not paid" : "Item unavailable: " + sku;
    nextAnswer = null;
    if (answer == Approved) purchases[sku] = true;
    Engine.Invoke(null, 0, () => { if (answer == Approved) onDone(); else onFailed(answer); });
  }
}

public class GoogleSkuInfo {
  public string productId;
  public string price;
}

public class GooglePurchase {
  public enum GooglePurchaseState { Purchased, Canceled, Refunded }
  public string productId;
  public GooglePurchaseState purchaseState;
}

public static class GoogleIABManager {
  public static Action billingSupportedEvent;
  public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
  public static Action<string> queryInventoryFailedEvent;
  public static Action<GooglePurchase> purchaseSucceededEvent;
  public static Action<string> purchaseFailedEvent;
}

public static class GoogleIAB {
  /// <summary>
  /// The key is ignored and billing is always reported supported; the plugin can report it
  /// unsupported.
  /// </summary>
  public static void init(string publicKey) { Engine.Invoke(null, 0, () => GoogleIABManager.billingSupportedEvent()); }

  /// <summary>
  /// Never fires queryInventoryFailedEvent, which the plugin raises when a query fails.
  /// </summary>
  public static void queryInventory(string[] skus) {
    List<GooglePurchase> purchases = skus.Where(BillingStore.purchases.ContainsKey).Select(s => new GooglePurchase {
      productId = s,
      purchaseState = BillingStore.purchases[s] ? GooglePurchase.GooglePurchaseState.Purchased : GooglePurchase.GooglePurchaseState.Refunded
    }).ToList();
    List<GoogleSkuInfo> items = skus.Where(BillingStore.catalogue.ContainsKey).Select(s => new GoogleSkuInfo { productId = s, price = BillingStore.catalogue[s] }).ToList();
    Engine.Invoke(null, 0, () => GoogleIABManager.queryInventorySucceededEvent(purchases, items));
  }

  public static void purchaseProduct(string sku) {
    BillingStore.Purchase(sku, () => GoogleIABManager.purchaseSucceededEvent(new GooglePurchase { productId = sku }), e => GoogleIABManager.purchaseFailedEvent(e));
  }
}

public class AmazonItem {
  public string sku;
  public string price;
}

public class AmazonReceipt {
  public string sku;
}

public static class AmazonIAPManager {
  public static Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
  public static Action itemDataRequestFailedEvent;
  public static Action<AmazonReceipt> purchaseSuccessfulEvent;
  public static Action<string> purchaseFailedEvent;
  public static Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
  public static Action purchaseUpdatesRequestFailedEvent;
}

public static class AmazonIAP {
  public static void initiateItemDataRequest(string[] skus) {
    List<string> unavailable = skus.Where(s => !BillingStore.catalogue.ContainsKey(s)).ToList();
    List<AmazonItem> items = skus.Except(unavailable).Select(s => new AmazonItem { sku = s, price = BillingStore.catalogue[s] }).ToList();
    Engine.Invoke(null, 0, () => AmazonIAPManager.itemDataRequestFinishedEvent(unavailable, items));
  }

  public static void initiatePurchaseRequest(string sku) {
    BillingStore.Purchase(sku, () => AmazonIAPManager.purchaseSuccessfulEvent(new AmazonReceipt { sku = sku }), e => AmazonIAPManager.purchaseFailedEvent(e));
  }

  public static void initiatePurchaseUpdatesRequest() {
    List<string> revoked = BillingStore.purchases.Where(p => !p.Value).Select(p => p.Key).ToList();
    List<AmazonReceipt> receipts = BillingStore.purchases.Where(p => p.Value).Select(p => new AmazonReceipt { sku = p.Key }).ToList();
    Engine.Invoke(null, 0, () => AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent(revoked, receipts));
  }
}
