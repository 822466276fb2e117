/*
 * Drives in-app purchases through Unity IAP and confirms each one with a remote payment server
 * before finishing it. OnRegister creates the nested StoreListener, which forwards Unity IAP
 * callbacks to this module. Initialize registers the configured product ids and starts a 10-second
 * watchdog that reports failure if OnInitialized never arrives. Purchase starts a store purchase
 * and marks it in progress. ProcessPurchase then POSTs the receipt, an MD5 token and the player,
 * game and server ids; on an OK reply SetTransactionAsFinished confirms the purchase with the
 * store and clears the in-progress marker. The store controller, extension provider and item list
 * are static, so every instance shares one initialized state, and results reach callers only
 * through the events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alvario.Crypto;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Debug = UnityEngine.Debug;

namespace Alvario.Modules.Payment
{
    /// <summary>
    ///     The client side payment module.
    /// </summary>
    public class PaymentModule : MonoBehaviour, IPaymentModule, IModule
    {
        /// <summary>
        /// Static, so initialization done by one instance is visible to all; it is set in
        /// OnInitialized and Dispose does not clear it.
        /// </summary>
        protected static IStoreController MyStoreController;
        protected static IExtensionProvider MyStoreExtensionProvider;
        /// <summary>
        /// Shared catalogue, replaced as a whole by SetPaymentItems; index 0 is the reference item
        /// for the price per coin and the currency symbol.
        /// </summary>
        protected static List<PaymentItem> PaymentItems;
        /// <summary>
        /// Watchdog coroutine from CheckIfInitializingFailed; Initialize, OnInitialized and
        /// OnInitializeFailed stop it and null this field so it cannot report a late failure.
        /// </summary>
        protected IEnumerator CheckInitializedCoroutine;
        /// <summary>
        /// Read only in the Android branch of PaymentMethod, and changed only through
        /// SetAndroidStore.
        /// </summary>
        protected AndroidStore CurrentAndroidStore;
        protected IEnumerator CurrentPaymentCoroutine;
        protected int GameId;
        protected StoreListener Listener;
        /// <summary>
        /// Must be non-zero before Purchase or ServerPaymentRequest; zero is treated as not set.
        /// </summary>
        protected long PlayerId;

        /// <summary>
        /// Guards against parallel purchases: Purchase sets it, and SetTransactionAsFinished or
        /// OnPurchaseFailed clears it. ProcessPurchase also uses it to tell purchases started
        /// through Purchase from ones the store delivers on its own.
        /// </summary>
        protected Product ProductPurchaseInProgress;
        /// <summary>
        /// Last transaction delivered while no purchase was in progress, kept so that a repeated
        /// delivery with the same transaction id is dropped.
        /// </summary>
        protected Product ProductPendingInProgress;

        protected string ServerUrl;
        /// <summary>
        /// Sent as the server field and mixed into the hash; it stays 1 unless SetServerId changes
        /// it.
        /// </summary>
        protected int ServerId = 1;

        /// <summary>
        /// Filled lazily in Initialize from StandardPurchasingModule when nothing has been assigned
        /// yet.
        /// </summary>
        protected IPurchasingModule PurchasingModule;

        /// <summary>
        /// Shared key mixed into the token string in BuildParams; it is never sent as a field of
        /// its own.
        /// </summary>
        protected string SecretKey => "<SECRET_KEY>";

        /// <summary>
        /// Maps the running platform, and on Android the chosen store, to the numeric payment
        /// method code that BuildParams sends and mixes into the hash.
        /// </summary>
        protected int PaymentMethod
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:
                        return 64;
                    case RuntimePlatform.WindowsEditor:
                        return 71;
                    case RuntimePlatform.IPhonePlayer:
                        return 64;
                    case RuntimePlatform.Android:
                        // The Android code depends on SetAndroidStore. NotSpecified gets the same
                        // code as GooglePlay, and the two unsupported stores throw wherever
                        // BuildParams reads this property.
                        switch (CurrentAndroidStore)
                        {
                            case AndroidStore.GooglePlay:
                                return 71;
                            case AndroidStore.AmazonAppStore:
                                return 88;
                            case AndroidStore.TizenStore:
                                throw new NotImplementedException("Store not yet supported!");
                            case AndroidStore.XiaomiMiPay:
                                throw new NotImplementedException("Store not yet supported!");
                            case AndroidStore.NotSpecified:
                                return 71;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    case RuntimePlatform.LinuxPlayer:
                        return 71;
                    case RuntimePlatform.WebGLPlayer:
                        return 71;
                    case RuntimePlatform.WindowsPlayer:
                        return 64;
                    case RuntimePlatform.OSXPlayer:
                        return 64;
                    default:
                        // Any platform not listed yields -1 rather than throwing.
                        return -1;
                }
            }
        }

        public event PaymentPurchaseCallback OnPaymentSuccessfully;
        public event PaymentPurchaseCallback OnProductRestored;
        public event PaymentCallback OnUserCanceled;

        private static Action<bool> avg;
        /// <summary>
        /// Reports whether ProcessPurchase has assigned a server payment coroutine.
        /// </summary>
        public virtual bool RequestIsPending => CurrentPaymentCoroutine != null;


        public void OnRegister()
        {
            // Initialize passes this listener to UnityPurchasing, so OnRegister has to run before
            // Initialize.
            Listener = new StoreListener(this);
        }

        public void OnGameInitialized()
        {
        }

        /// <summary>
        /// Detaches the listener and every event handler. The static controller and item list stay
        /// set, so IsInitialized remains true afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            Listener = null;
            OnError = null;
            OnPaymentInitialized = null;
            OnPaymentSuccessfully = null;
            OnProductRestored = null;
            OnPurchase = null;
            OnUserCanceled = null;
        }

        /// <summary>
        ///     Purchasing is ready
        /// </summary>
        public virtual bool IsInitialized => MyStoreController != null && MyStoreExtensionProvider != null;

        /// <summary>
        ///     Initiate purchasing module
        /// </summary>
        /// <returns></returns>
        public virtual void Initialize()
        {
            Debug.Log("Initializing..");

            // Stops a watchdog left over from an earlier call so that only one timeout can fire.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            // When already initialized, possibly by another instance since the state is static,
            // readiness is simply announced again.
            if (IsInitialized)
            {
                if (OnPaymentInitialized != null)
                {
                    OnPaymentInitialized();
                }
                return;
            }

            // With no items there is nothing to register, so initialization is refused and
            // reported through OnError.
            if (PaymentItems == null || PaymentItems.Count <= 0)
            {
                Debug.LogWarning("No payment config!");
                if (OnError != null)
                    OnError("No payment config!");
                return;
            }

            if (PurchasingModule == null)
            {
                PurchasingModule = StandardPurchasingModule.Instance();
            }

            var builder = ConfigurationBuilder.Instance(PurchasingModule);
            foreach (var item in PaymentItems)
            {
                // Items with an empty package id are skipped instead of being registered with the
                // store.
                if (string.IsNullOrEmpty(item.PackageId))
                {
                    continue;
                }
                builder.AddProduct(item.PackageId, item.Type);
            }

            // The watchdog starts before the store call, so a store that never answers still
            // produces OnError after about 10 seconds.
            CheckInitializedCoroutine = CheckIfInitializingFailed();
            StartCoroutine(CheckInitializedCoroutine);

            try
            {
                // Only exceptions thrown synchronously are caught here; asynchronous failures
                // arrive through StoreListener.OnInitializeFailed.
                UnityPurchasing.Initialize(Listener, builder);
            }
            catch (Exception ex)
            {
                if (OnError != null)
                {
                    OnError(ex.Message);
                }
            }
        }

        /// <summary>
        ///     Set payment items
        /// </summary>
        /// <param name="items"></param>
        public virtual void SetPaymentItems(ICollection<PaymentItem> items)
        {
            // Copies the items into a new list, so later changes to the caller's collection are
            // not seen; a null argument makes ToList throw. Must run before Initialize.
            PaymentItems = items.ToList();
        }


        /// <summary>
        /// Get all related payment items
        /// </summary>
        /// <returns></returns>
        public virtual List<PaymentItem> GetPaymentItems()
        {
            // Returns the list even when the store is not initialized, only logging a warning;
            // callers receive the shared static list itself.
            if (!IsInitialized)
            {
                Debug.LogWarning("Payment not yet initialized");
            }
            return PaymentItems;
        }

        /// <summary>
        /// Retrieve a product for a given PackageID
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public virtual Product GetProduct(string packageId)
        {
            // Needs a completed initialization because the static controller is used directly;
            // ProductCollection.WithID returns null for an unknown id.
            return MyStoreController.products.WithID(packageId);
        }

        /// <summary>
        ///     Get the price per coin
        /// </summary>
        public virtual float GetPricePerCoin()
        {
            // Divides the localized price of the first configured item by that item's Value and
            // rounds to two decimals. For example, 4.99 over a Value of 500 gives 0.00998,
            // returned as 0.01. Returns 0 when not initialized or when the first product is
            // unknown.
            var productFirstPaymentItem = GetFirstPaymentItem();
            if (productFirstPaymentItem == null)
                return 0f;

            var price = productFirstPaymentItem.metadata.localizedPrice / PaymentItems[0].Value;
            // Rounding is done before the cast to float.
            return (float)Math.Round(price, 2);
        }
        /// <summary>
        /// Get the price per 1 of ingame units
        /// </summary>
        public decimal GetPricePerIngameUnit(PaymentItem refItem)
        {
            // Unrounded localized price divided by the item's in-game amount, so 4.99 for 500
            // units gives 0.00998; an unknown product gives 0.
            var product = GetProduct(refItem.PackageId);
            if (product == null)
                return new decimal(0);
            var price = product.metadata.localizedPrice / refItem.IngameCurrency;
            return price;
        }
        /// <summary>
        /// Get the price per 100 of ingame units
        /// </summary>
        public decimal GetPricePer100IngameUnit(PaymentItem refItem)
        {
            var product = GetProduct(refItem.PackageId);
            if (product == null)
                return new decimal(0);
            // Dividing by one hundredth of the amount equals price times 100 over the amount: 4.99
            // for 500 units gives 4.99 / 5 = 0.998.
            var price = product.metadata.localizedPrice / (refItem.IngameCurrency * 0.01m);
            return price;
        }


        /// <summary>
        ///     Purchase an item by it's identifier
        /// </summary>
        /// <param name="packageId"></param>
        public virtual void Purchase(string packageId)
        {
            // Every failure is logged and none is thrown to the caller, including the
            // missing-player-id exception raised below.
            try
            {
                if (!IsInitialized)
                {
                    Debug.LogError($"Purchasing item '{packageId}' failed! Purchasing not yet initialized!");
                    return;
                }

                if (PlayerId == 0)
                {
                    throw new InvalidOperationException("Player ID was not set! Check the module documentation for further informations!");
                }

                // Only one purchase may run at a time; the marker is cleared by
                // SetTransactionAsFinished or OnPurchaseFailed.
                if (ProductPurchaseInProgress != null)
                {
                    Debug.LogError("A purchase is already in process!");
                    return;
                }

                var product = MyStoreController.products.WithID(packageId);
                if (product != null && product.availableToPurchase)
                {
                    // Marked before InitiatePurchase so that ProcessPurchase treats the delivery
                    // as user-initiated and raises OnPurchase.
                    ProductPurchaseInProgress = product;
                    Debug.Log($"Purchasing product asynchronously: '{product.definition.id}'");

                    MyStoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.LogError($"Purchasing item '{packageId}' failed! Product not available!");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Purchasing item '" + packageId + "' failed! Error: " + ex);
            }
        }



        /// <summary>
        /// Starts Apple's transaction restore on iOS and macOS players only; other platforms just
        /// log. Restored transactions take the normal ProcessPurchase path with no purchase marked
        /// in progress, so OnPurchase is not raised for them.
        /// </summary>
        public virtual void RestorePurchases()
        {
            if (!IsInitialized)
            {
                // ... we are not yet initialized
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Only say we are restoring if we're on iOS or OSX.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = MyStoreExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of restoring purchases. 
                // The Action is to receive notice of restore progress as each transaction is processed.
                apple.RestoreTransactions((result) =>
                {
                    // Indicates whether any restorable purchases were found.
                    // Each is passed to ProcessPurchase and can be validated.

                    // As a callback, only final status. We don't have to specify "no further messages":
                    Debug.Log(
                        "RestorePurchases continuing: " + result +
                        ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                // Otherwise ...
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " +
                            Application.platform);
            }
        }

        /// <summary>
        ///     Set the playerId.
        /// </summary>
        /// <param name="playerId"></param>
        public virtual void SetPlayerId(long playerId)
        {
            // Kept in memory for requests and also persisted as a string under Payment_PlayerId in
            // PlayerPrefs.
            PlayerId = playerId;
            PlayerPrefs.SetString("Payment_PlayerId", PlayerId.ToString());
        }

        /// <summary>
        /// The URL also decides the field names in BuildParams: a URL containing mobilepay.php gets
        /// the land, packid and payart names.
        /// </summary>
        public void SetPaymentUrl(string url)
        {
            ServerUrl = url;
        }

        public void SetAndroidStore(AndroidStore store)
        {
            CurrentAndroidStore = store;
        }

        public virtual void SetGameId(int id)
        {
            GameId = id;
        }

        public virtual void SetServerId(int id)
        {
            ServerId = id;
        }

        /// <summary>
        /// Return the currencysymbol for the region that the product catalog is assigned to.
        /// </summary>
        /// <returns></returns>
        public virtual string GetLocalizedCurrencySymbol()
        {
            // Currency symbol of the first configured product, looked up by its ISO code; empty
            // when that product is not available.
            var productFirstPaymentItem = GetFirstPaymentItem();
            if (productFirstPaymentItem == null)
                return string.Empty;

            return CurrencyList.GetSymbol(productFirstPaymentItem.metadata.isoCurrencyCode);
        }

        /// <summary>
        /// Confirms the purchase with the store and reports it to Unity Analytics with the
        /// localized price and ISO currency. It then clears the in-progress marker so Purchase
        /// accepts a new request. Called on server success and when the server reports the item as
        /// already bought.
        /// </summary>
        public void SetTransactionAsFinished(Product product)
        {
            MyStoreController.ConfirmPendingPurchase(product);
            UnityEngine.Analytics.Analytics.SetUserId(PlayerId.ToString());
            UnityEngine.Analytics.Analytics.Transaction(product.definition.id, product.metadata.localizedPrice,
                        product.metadata.isoCurrencyCode);
            ProductPurchaseInProgress = null;
        }

        public event PaymentErrorCallback OnError;
        public event PaymentPurchaseCallback OnPurchase;
        public event PaymentCallback OnPaymentInitialized;

        /// <summary>
        /// Reached from the store or from the watchdog timeout; it stops the watchdog and reports
        /// the reason's enum name through OnError.
        /// </summary>
        protected virtual void OnInitializeFailed(InitializationFailureReason error)
        {
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            Debug.LogWarning(Enum.GetName(typeof(InitializationFailureReason), error));

            if (OnError != null)
            {
                OnError(Enum.GetName(typeof(InitializationFailureReason), error));
            }
        }

        /// <summary>
        /// Clears the in-progress marker whatever the reason. A user cancel raises OnUserCanceled;
        /// every other reason raises OnError with the reason name and the product id.
        /// </summary>
        private void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase failed. Reason " + reason.ToString("g"));
            ProductPurchaseInProgress = null;

            if (reason == PurchaseFailureReason.UserCancelled)
            {
                if (OnUserCanceled != null)
                    OnUserCanceled();
            }
            else
            {
                if (OnError != null)
                    OnError(reason.ToString("g") + " \nProductID was: " + product.definition.id);
            }
        }

        /// <summary>
        /// Store callback for each delivered transaction, which hands the receipt to a server
        /// request coroutine. It always returns Complete, even on errors; the pending purchase is
        /// confirmed later in SetTransactionAsFinished.
        /// </summary>
        private PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            try
            {
                // No purchase in progress means the store delivered this transaction on its own,
                // such as a restore. Its transaction id is compared, ignoring case, with the last
                // such delivery to drop duplicates.
                if (ProductPurchaseInProgress == null)
                {
                    if (ProductPendingInProgress != null &&
                        string.Equals(
                            ProductPendingInProgress.transactionID, e.purchasedProduct.transactionID,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        Debug.LogWarning("Duplicate pendings");
                        // Return a flag indicating whether this product has completely been received, or if the application needs 
                        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
                        // saving purchased products to the cloud, and when that save is delayed. 
                        return PurchaseProcessingResult.Complete;

                    }

                    ProductPendingInProgress = e.purchasedProduct;
                }

                Debug.Log("Purchase in progress " + e.purchasedProduct.transactionID);

                if (e.purchasedProduct == null)
                {
                    if (OnError != null)
                        OnError("Product purchase failed! Please contact our support team.");
                    return PurchaseProcessingResult.Complete;
                }

                // The server request is built only when the product has a non-empty id and
                // receipt.
                if (e.purchasedProduct != null && e.purchasedProduct.definition != null &&
                    e.purchasedProduct.definition.id.Length > 0 && e.purchasedProduct.receipt.Length > 0)
                    CurrentPaymentCoroutine = ServerPaymentRequest(e.purchasedProduct, e.purchasedProduct.receipt);

                if (CurrentPaymentCoroutine == null)
                {
                    if (OnError != null)
                        OnError("Product purchase failed! Please contact our support team.");
                    return PurchaseProcessingResult.Complete;
                }

                // Starting the coroutine runs it synchronously up to its first yield.
                StartCoroutine(CurrentPaymentCoroutine);
                // OnPurchase fires only for purchases started through Purchase, not for restored
                // or store-initiated deliveries.
                if (OnPurchase != null && ProductPurchaseInProgress != null)
                    OnPurchase(e.purchasedProduct);

                // Return a flag indicating whether this product has completely been received, or if the application needs 
                // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
                // saving purchased products to the cloud, and when that save is delayed. 
                return PurchaseProcessingResult.Complete;
            }
            catch (Exception ex)
            {
                // Return a flag indicating whether this product has completely been received, or if the application needs 
                // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
                // saving purchased products to the cloud, and when that save is delayed. 
                Debug.LogWarning(ex);
                return PurchaseProcessingResult.Complete;
            }
        }

        /// <summary>
        ///     Purchasing module successfully initialized
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="extensions"></param>
        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Overall Purchasing system, configured with products for this application.
            if (IsInitialized)
            {
                // A repeated initialization callback is ignored, so the first controller is kept.
                return;
            }

            MyStoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            MyStoreExtensionProvider = extensions;

            // Stopping the watchdog here keeps it from reporting a timeout after success.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            Debug.Log("Payment successfully initialized. Controller: " + controller + ", Extensions: " + extensions);

            if (OnPaymentInitialized != null)
            {
                OnPaymentInitialized();
            }
        }

        /// <summary>
        /// Shared lookup for GetPricePerCoin and GetLocalizedCurrencySymbol. Returns the store
        /// product of the first configured item, or null with a warning when not initialized, when
        /// the list is empty or when the id is unknown.
        /// </summary>
        protected virtual Product GetFirstPaymentItem()
        {
            if (!IsInitialized)
            {
                Debug.LogWarning("Payment not initialzed yet! Cannot return price per coin");
                return null;
            }

            if (PaymentItems == null || PaymentItems.Count == 0)
                return null;

            var product = GetProduct(PaymentItems[0].PackageId);
            if (product == null)
            {
                Debug.LogWarning("Product with id " + PaymentItems[0].PackageId + " not found! Cannot return price per coin");
                return null;
            }

            return product;
        }

        /// <summary>
        /// Stops the watchdog while paused. The field is not nulled and nothing restarts the
        /// watchdog, so the timeout will not fire after resuming.
        /// </summary>
        protected virtual void OnApplicationPause()
        {
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
            }
        }

        /// <summary>
        /// Adds up Time.deltaTime, which follows Time.timeScale, and checks once per frame. If 10
        /// seconds pass without initialization, it reports AppNotKnown as the failure reason.
        /// </summary>
        protected virtual IEnumerator CheckIfInitializingFailed()
        {
            var timer = 0F;

            while (timer < 10f)
            {
                if (IsInitialized)
                {
                    yield break;
                }

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            OnInitializeFailed(InitializationFailureReason.AppNotKnown);
        }

        /// <summary>
        /// Decodes the form body as ASCII; it is used only for log messages.
        /// </summary>
        protected string FormToString(WWWForm form)
        {
            return System.Text.Encoding.ASCII.GetString(form.data);
        }
        protected WWWForm BuildParams(Product product, string shopReceipt)
        {
            //Mask other untrusted inputs with the receipt ID. 
            //This should force a middle person implementing his own client and contacting the server directly 
            //to produce a valid receipt with apple to be able to pay coins from our server.
            var receiptId = CryptoHelper.GetRandomString(16);

            // Concatenates fixed text, the secret key and the ids as decimal text without
            // separators; for example, PlayerId 42 and GameId 7 appear as 427. The random receipt
            // id almost always makes repeated requests for the same product hash differently. Only
            // the MD5 of this string is sent.
            var rawToken = "Ole9r" + SecretKey + PlayerId + GameId + "de" + ServerId + PaymentMethod +
                            product.definition.id + receiptId;

            var hash = CryptoHelper.CreateMD5(rawToken);

            var param = new WWWForm();
            param.AddField("user", PlayerId.ToString());
            param.AddField("game", GameId);
            param.AddField("server", ServerId);
            param.AddField("hash", hash);
            param.AddField("receipt_id", receiptId);
            param.AddField("request", shopReceipt);

            // The field names depend on the endpoint: URLs containing mobilepay.php get land,
            // packid and payart, and all others get country, packageId and payMethod. The values
            // are the same in both cases.
            if (ServerUrl.Contains("mobilepay.php"))
            {
                param.AddField("land", "de");
                param.AddField("packid", product.definition.id);
                param.AddField("payart", PaymentMethod);
            }
            else
            {
                param.AddField("country", "de");
                param.AddField("packageId", product.definition.id);
                param.AddField("payMethod", PaymentMethod);
            }

            return param;
        }
        /// <summary>
        ///     Contact Alvario payment server and verify receipt and deliver the product!
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator ServerPaymentRequest(Product product, string shopReceipt)
        {
            // Because this is an iterator, this check first runs when StartCoroutine advances it
            // inside ProcessPurchase's try block, where the exception is caught and logged.
            if (PlayerId == 0)
            {
                throw new Exception("Player Id may not be 0!");
            }

            var packageId = product.definition.id;
            // The form is built once and reused for each attempt, so every attempt carries the
            // same receipt id and hash.
            var param = BuildParams(product, shopReceipt);

            var currentTry = 1;
            UnityWebRequest www;
            // Makes at most two POST attempts. Success breaks out at once; a failure logs the
            // form, waits 5 seconds and loops again while the counter is below 3.
            do
            {
                www = UnityWebRequest.Post(ServerUrl, param);
                // Disables the Expect: 100-continue header and chunked upload so the form goes out
                // as one plain request.
                www.useHttpContinue = false;
                www.chunkedTransfer = false;
                Debug.Log(string.Format("Contacting Alvario payment server because of purchase with id {1}...try #{0}", currentTry, product.transactionID));

                yield return www.Send();

                if (www.error == null && !www.isHttpError && !www.isNetworkError)
                {
                    break;
                }

                Debug.LogError("Got a WWW error (" + www.error + ") when contacting Alvario payment server. Params: " +
                                FormToString(param));
                currentTry++;
                yield return new WaitForSeconds(5f);

                if (!string.IsNullOrEmpty(www.downloadHandler.text) && www.error == null && !www.isHttpError && !www.isNetworkError)
                {
                    break;
                }

            } while (currentTry < 3);

            Debug.Log("Alvario payment server response was: " + www.downloadHandler.text);

            // www holds the last attempt's request, so its state decides the outcome.
            if (www.error != null || www.isHttpError || www.isNetworkError)
            {
                Debug.LogError("Giving up. Got a WWW error (" + www.error +
                                ") when contacting Alvario payment server. Package for player " + PlayerId + " was " +
                                packageId + ". Tried it " + currentTry + " times.");
                if (OnError != null)
                    OnError("Giving up. Got a WWW error (" + www.error +
                            ") when contacting Alvario payment server. Package for player " + PlayerId + " was " +
                            packageId + ". Tried it " + currentTry + " times.");
            }
            else
            {
                try
                {
                    // JSON replies are checked first. A Result of OK in any letter case means
                    // success, and an ErrorCode of P-M-1 means the transaction was already
                    // credited. Anything else is an error carrying Message.
                    var serverResponse = JsonUtility.FromJson<ServerResponse>(www.downloadHandler.text);

                    if (serverResponse == null)
                    {
                        // A null parse is turned into an exception so that it takes the plain-text
                        // fallback below.
                        throw new NullReferenceException();
                    }

                    if (string.Equals(serverResponse.Result, "OK", StringComparison.OrdinalIgnoreCase))
                    {
                        OnServerOk(product);
                    }
                    else if (string.Equals("P-M-1", serverResponse.ErrorCode, StringComparison.OrdinalIgnoreCase))
                    {
                        Debug.LogWarning(
                                string.Format("User already purchased item with transactionId {0}",
                                    product.transactionID));
                        // Already credited: the store purchase is still confirmed and the marker
                        // cleared, but OnPaymentSuccessfully is not raised.
                        SetTransactionAsFinished(product);

                        // Only non-consumables count as restored; a repeated consumable just
                        // finishes without an event.
                        if (product.definition.type != ProductType.Consumable)
                            if (OnProductRestored != null)
                                OnProductRestored(product);
                    }
                    else
                    {
                        OnServerError(product, serverResponse.Message);
                    }
                }
                catch (Exception e)
                {
                    //Just continue with old behaviour since we did not introduce format for error pages, but checking for unknown will make problems
                    Debug.LogWarning("Exception was thrown " + e);
                    // The plain-text fallback compares exactly, so only lowercase ok succeeds,
                    // unlike the case-insensitive JSON check.
                    if (string.Equals(www.downloadHandler.text, "ok"))
                    {
                        OnServerOk(product);
                    }
                    else
                    {
                        OnServerError(product, www.downloadHandler.text);
                    }
                }
            }
        }

        /// <summary>
        /// The transaction is finished before listeners are notified of success.
        /// </summary>
        protected void OnServerOk(Product product)
        {
            Debug.Log("Payment server says that the purchase was successful.");
            SetTransactionAsFinished(product);

            if (OnPaymentSuccessfully != null)
                OnPaymentSuccessfully(product);
        }

        /// <summary>
        /// Only reports the error; it neither confirms the store purchase nor clears
        /// ProductPurchaseInProgress.
        /// </summary>
        protected void OnServerError(Product product, string message)
        {
            Debug.LogError("Payment server responded with an error mesage: " + message);
            if (OnError != null)
                OnError("Payment server responded with an error mesage: " + message);
        }
        /// <summary>
        /// Littlehelper class to create the StoreListener interface. 
        /// </summary>
        protected class StoreListener : IStoreListener
        {
            /// <summary>
            /// Owning module; each IStoreListener callback is forwarded to its matching method,
            /// which lets those methods stay non-public.
            /// </summary>
            private readonly PaymentModule _paymentModule;

            public StoreListener(PaymentModule pm)
            {
                _paymentModule = pm;
            }

            /// <summary>
            ///     Purchasing module failed to initialize
            /// </summary>
            /// <param name="error"></param>
            public virtual void OnInitializeFailed(InitializationFailureReason error)
            {
                _paymentModule.OnInitializeFailed(error);
            }

            /// <summary>
            ///     Called when a product has been purchased.
            /// </summary>
            public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
            {
                return _paymentModule.ProcessPurchase(e);
            }

            public virtual void OnPurchaseFailed(Product i, PurchaseFailureReason p)
            {
                _paymentModule.OnPurchaseFailed(i, p);
            }

            /// <summary>
            ///     Purchasing module successfully initialized
            /// </summary>
            /// <param name="controller"></param>
            /// <param name="extensions"></param>
            public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
            {
                _paymentModule.OnInitialized(controller, extensions);
            }
        }
    }
}
