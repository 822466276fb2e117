/*
 * Declares three callback delegates and the payment module contract, which is built on the Product
 * type from Unity Purchasing. Implementers report errors, purchases, initialization, successful
 * payments, restored products and user cancellation through the events. The methods cover payment
 * item lists, product lookup by package id, price-per-unit queries, purchasing, restoring, and
 * setters for the player, URL, store, game and server ids.
 */
namespace Alvario.Modules.Payment {
  using System.Collections.Generic;

  using Core;

  using UnityEngine.Purchasing;

  public delegate void PaymentErrorCallback(string msg);

  public delegate void PaymentPurchaseCallback(Product product);

  public delegate void PaymentCallback();

  public interface IPaymentModule : IModule {
    event PaymentErrorCallback OnError;
    event PaymentPurchaseCallback OnPurchase;
    event PaymentCallback OnPaymentInitialized;
    event PaymentPurchaseCallback OnPaymentSuccessfully;
    event PaymentPurchaseCallback OnProductRestored;
    event PaymentCallback OnUserCanceled;
    

    bool IsInitialized { get; }
    void Initialize();

    void SetPaymentItems(ICollection<PaymentItem> items);
    List<PaymentItem> GetPaymentItems();

    Product GetProduct(string packageId);

    /// <summary>
    /// The per-coin price is a float, while the per-unit queries return decimal, so comparing or
    /// combining them needs an explicit conversion.
    /// </summary>
    float GetPricePerCoin();
    decimal GetPricePerIngameUnit(PaymentItem refItem);
    decimal GetPricePer100IngameUnit(PaymentItem refItem);
    void Purchase(string packageId);
    void RestorePurchases();
    void SetPlayerId(long playerId);
    void SetPaymentUrl(string url);
    void SetAndroidStore(AndroidStore store);
    void SetGameId(int id);
    void SetServerId(int id);
    string GetLocalizedCurrencySymbol();
    void SetTransactionAsFinished(Product e);

  }
}
