/*
 * Connects the game to a store payment module and to the backend payment configuration. The
 * constructor subscribes to bus messages and to the config call. InitializeSelf then finds or
 * creates the module, hooks its events and requests the config, and the config's completion fills
 * the module item list and config list before marking the service initialized. Once everything is
 * initialized, ids and items go to the module, which is initialized unless it already is.
 * Starter-pack offers depend on user data, PlayerPrefs and a statistic, and GetPaymentViewData
 * merges config entries with store metadata and the bonus rules active now.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;
using Alvario.Stonies.UI;
using Alvario.Stonies.UI.Starterpack;
using PaymentItem = Alvario.Modules.Payment.PaymentItem;

namespace Alvario.Stonies.Payment
{
    public class PaymentManager : InitializableService
    {
		/// <summary>
		/// PlayerPrefs flag set to 1 when the starter pack is bought on this device; it is deleted
		/// together with PaymentUserKey when the stored payment user differs from the current user.
		/// </summary>
		private const string HasStarterpackKey = "payment_has_starterpack";

	    /// <summary>
	    /// PlayerPrefs copy of the PaymentId of the user who last bought something here; OnGetUser
	    /// compares it to decide whether the starter-pack flag still belongs to the current user.
	    /// </summary>
	    private const string PaymentUserKey = "payment_last_payment_user";

        private readonly PaymentService _paymentService;
        private IUserManager _userManager;
        /// <summary>
        /// Filled together with _paymentValueObjects in GetPaymentConfigOnComplete, one entry per
        /// config entry and in the same order.
        /// </summary>
        private ICollection<PaymentItem> _paymentModuleItems;
        private ICollection<VOPaymentConfig> _paymentValueObjects;
        /// <summary>
        /// Raw payment items and bonus rules from the config response; GetPaymentViewData computes
        /// bonuses only when both are non-empty.
        /// </summary>
        private ICollection<VOPaymentItem> _paymentItems2;
        private ICollection<VOPaymentItemsConfig> _paymentItemsConfigs;
        private IPaymentModule _paymentModule;
        /// <summary>
        /// True only for the duration of a retry Initialize call, so an error raised inside that
        /// call is not retried again.
        /// </summary>
        private bool _retryingInitialize;

	    public PaymentManager(IMessageBus messageBus) : base(messageBus)
        {
            messageBus.Subscribe<AllInitializedMessage>(EverythingInitialized);
            messageBus.Subscribe<ShowPopupMessage>(OnPopupShown);
            messageBus.Subscribe<UserDataReceivedMessage>(OnGetUser);
            // The config call's events are hooked here, before InitializeSelf issues the request,
            // so its completion cannot be missed.
            _paymentService = ServiceLocator.Instance.GetService<PaymentService>();
            _paymentService.getPaymentConfig.OnComplete += GetPaymentConfigOnComplete;
            _paymentService.getPaymentConfig.OnError += GetPaymentConfigOnError;
        }
        protected override void InitializeSelf()
        {
            // A module already in the scene is reused rather than duplicated; a newly created one
            // is kept across scene loads.
            _paymentModule = UnityEngine.Object.FindObjectOfType<PaymentModule>();
            if (_paymentModule == null)
            {
                var gameObject = new GameObject("PaymentModule");

                _paymentModule = gameObject.AddComponent<PaymentModule>();
                UnityEngine.Object.DontDestroyOnLoad(gameObject);
            }

            _userManager = ServiceLocator.Instance.GetService<IUserManager>();

            _paymentModuleItems = new List<PaymentItem>();
            _paymentValueObjects = new List<VOPaymentConfig>();

            ModuleManager.RegisterModule(_paymentModule);

            // Removing before adding keeps each handler attached exactly once, even when
            // InitializeSelf runs again on a reused module.
            _paymentModule.OnPaymentInitialized -= PaymentModuleOnPaymentInitialized;
            _paymentModule.OnPaymentInitialized += PaymentModuleOnPaymentInitialized;

            _paymentModule.OnPaymentSuccessfully -= PaymentModuleOnPaymentSuccessfully;
            _paymentModule.OnPaymentSuccessfully += PaymentModuleOnPaymentSuccessfully;

            _paymentModule.OnPurchase -= PaymentModuleOnPurchase;
            _paymentModule.OnPurchase += PaymentModuleOnPurchase;

            _paymentModule.OnUserCanceled -= PaymentModuleOnUserCanceled;
            _paymentModule.OnUserCanceled += PaymentModuleOnUserCanceled;

            // A module already set up (the game restarted) gets back the error popup handler that unregistering it
            // took away; EverythingInitialized does not set it up again.
            if (_paymentModule.IsInitialized)
            {
                PaymentModuleOnPaymentInitialized();
            }

            // Only queues the request; initialization finishes in GetPaymentConfigOnComplete, so
            // the service is not yet initialized when this returns.
            _paymentService.GetPaymentItems();

            ServiceLocator.Instance.GetService<IBackendNotificationManager>().AddNotificationHandler(192, OnPaymentArrived);
        }

	    /// <summary>
	    /// Builds the popup for backend notifications of the type registered in InitializeSelf: one
	    /// OK button with a localized title and text; the notification's own content is not read.
	    /// </summary>
	    private NotificationConfig OnPaymentArrived(GalsaNia.Quatatia.Modules.Notifications.DataTransfer.VOBackendNotification notification)
	    {
		    return new NotificationConfig(typeof(StandardNotification),
			    new[]
			    {
				    new NotificationButton(Loca.Get("alert_button_ok")),
			    },
			    new StandardNotificationData
			    {
				    Content = Loca.Get("popup_payment_arrived_desc"),
				    Title = Loca.Get("popup_payment_arrived_title"),
			    });
	    }

        /// <summary>
        /// Only unregisters the module; the module object and its event handlers stay, which is why
        /// InitializeSelf detaches each handler before attaching it.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            ModuleManager.UnregisterModule<IPaymentModule>();
        }

        /// <summary>
        /// If the module is not initialized yet, the handlers are swapped so an init error retries
        /// instead of showing the error popup, and a successful init opens the bank window through
        /// OnEventPaymentSuccessfullyInitialized; otherwise the window opens at once.
        /// </summary>
        public void ShowPaymentWindow()
        {
            if (!_paymentModule.IsInitialized)
            {
                _paymentModule.OnError -= PaymentModuleOnError;
                _paymentModule.OnError -= OnEventPaymentInitializingFailed;
                _paymentModule.OnError += OnEventPaymentInitializingFailed;

                _paymentModule.OnPaymentInitialized -= PaymentModuleOnPaymentInitialized;
                _paymentModule.OnPaymentInitialized -= OnEventPaymentSuccessfullyInitialized;
                _paymentModule.OnPaymentInitialized += OnEventPaymentSuccessfullyInitialized;

                _paymentModule.Initialize();
            }
            else
                _bus.Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
        }

        /// <summary>
        /// Restores the error popup handler, then detaches itself and the plain init handler so a
        /// later initialization does not open the bank window again.
        /// </summary>
        private void OnEventPaymentSuccessfullyInitialized()
        {
            _paymentModule.OnError -= PaymentModuleOnError;
            _paymentModule.OnError += PaymentModuleOnError;

            _paymentModule.OnPaymentInitialized -= PaymentModuleOnPaymentInitialized;
            _paymentModule.OnPaymentInitialized -= OnEventPaymentSuccessfullyInitialized;

            _bus.Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
        }

        /// <summary>
        /// Retries initialization on every init error while the module is still uninitialized, so a
        /// persistent failure keeps retrying and never shows an error popup; an error reported within
        /// a retry (no payment config) is not retried again there.
        /// </summary>
        private void OnEventPaymentInitializingFailed(string msg)
        {
            if (!_paymentModule.IsInitialized && !_retryingInitialize)
            {
                _retryingInitialize = true;
                _paymentModule.Initialize();
                _retryingInitialize = false;
            }
        }

        /// <summary>
        /// The outcome is not returned; it arrives through the module events hooked in
        /// InitializeSelf.
        /// </summary>
        public void BuyPaymentItem(string identifier)
        {
             _paymentModule.Purchase(identifier);
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Normal; }
        }

        public override int PriorityNum
        {
            get { return 3; }
        }

        /// <summary>
        /// Both keys are cleared when the stored payment user differs from this user; e.g. stored
        /// id "17" and current PaymentId 42 remove the starter-pack flag, so another account's
        /// purchase cannot hide the offer.
        /// </summary>
        private void OnGetUser(UserDataReceivedMessage userDataReceivedMessage)
        {
            if (!string.Equals(PlayerPrefs.GetString(PaymentUserKey, string.Empty), userDataReceivedMessage.UserData.PaymentId.ToString()))
            {
                PlayerPrefs.DeleteKey(PaymentUserKey);
                PlayerPrefs.DeleteKey(HasStarterpackKey);
            }

            // The offer is published only if the user data has no starter-pack entry under its
            // underscore key, this device's flag is not 1 and the statistic is below 1;
            // OnShowStarterpack is passed as the callback that builds the popup.
            if (userDataReceivedMessage.UserData.BoughtItems == null ||
                !userDataReceivedMessage.UserData.BoughtItems.ContainsKey("com_alvario_stonies_pstarter"))
            {
                if (PlayerPrefs.GetInt(HasStarterpackKey, 0) != 1)
                {
                    if(ServiceLocator.Instance.GetService<IStatistics>().GetStatValue("webgl_starter_pack_fetched") < 1)
                        _bus.Publish(new AddStarterpackMessage(this, new VOPaymentPackage
                        {
                            RemainingTime = null,
                            ProductIdentifier = "com.alvario.stonies.pstarter"
                        }, OnShowStarterpack));
                }
            }
        }

        private void OnPopupShown(ShowPopupMessage showPopupMessage)
        {
            if (showPopupMessage.PopupType == typeof(PaymentSuccessMessage))
            {
            }
        }

        /// <summary>
        /// The ids are set every time, but the method returns before SetPaymentUrl and Initialize
        /// when the module is already initialized, so a reused module is not initialized twice.
        /// </summary>
        private void EverythingInitialized(AllInitializedMessage allInitializedMessage)
        {
            _paymentModule.SetGameId(92);
            _paymentModule.SetPlayerId(ServiceLocator.Instance.GetService<IUserManager>().User.PaymentId);
            _paymentModule.SetServerId(1);

            _paymentModule.SetPaymentItems(_paymentModuleItems);

            if (_paymentModule.IsInitialized)
            {
                return;
            }

            _paymentModule.SetPaymentUrl("https://www.mobile-payments.example/mobile/mobilepay.php");
            _paymentModule.Initialize();
        }

        /// <summary>
        /// Only logs; IsInitializedSelf is not set, so the service stays uninitialized after a
        /// failed config request.
        /// </summary>
        private void GetPaymentConfigOnError(GalsaNia.Core.WebServices.WebError webError)
        {
            GalsaNia.Core.Utils.Logger.Log(webError);
        }

        private void GetPaymentConfigOnComplete(GetPaymentConfigResponse getPaymentConfigResponse)
        {
            // Kept for GetPaymentViewData, which resolves bonus rules against these items.
            _paymentItems2 = getPaymentConfigResponse.PaymentItems;
            _paymentItemsConfigs = getPaymentConfigResponse.PaymentItemsConfigs;

            // First-payment items are offered only to users with no bought payment items; the
            // message carries every item flagged as a first payment, which may be an empty list.
            if (_userManager.User.BoughtPaymentItems == null || _userManager.User.BoughtPaymentItems.Count == 0)
            {
                var firstPaymentItemRefs = new List<VOPaymentItem>();
                foreach (var paymentItem in _paymentItems2)
                {
                    if (!paymentItem.IsFirstPaymentItem)
                        continue;
                    
                    firstPaymentItemRefs.Add(paymentItem);
                }

                _bus.Publish(new AddFirstPaymentItemsMessage(this, firstPaymentItemRefs));
            }

            // Each config entry becomes a consumable module item whose Value is its coin amount;
            // both lists are appended in step, so index i of each refers to the same package.
            foreach (var paymentValueObject in getPaymentConfigResponse.PaymentConfigs)
            {
                var paymentItem = new PaymentItem
                {
                    PackageId = paymentValueObject.ProductIdentifier,
                    BonusItems = null,
                    BonusValue = 0,
                    IngameCurrency = 0,
                    IsBonusOffer = false,
                    Tier = string.Empty,
                    Type = ProductType.Consumable,
                    Value = paymentValueObject.Coins
                };

                _paymentModuleItems.Add(paymentItem);
                _paymentValueObjects.Add(paymentValueObject);
            }

            ServiceLocator.Instance.GetService<global::Quatatia.Alvario.PrimeDay.IPrimeDayManager>().SetPrimeDayOffers(getPaymentConfigResponse.PrimeDayOffers);

            // Set last, after the lists and prime-day offers are in place, so anything waiting on
            // initialization sees complete data.
            IsInitializedSelf = true;
        }

        /// <summary>
        /// Callback of AddStarterpackMessage: looks up the store product and the config entry with
        /// the package's identifier and shows the starter-pack popup.
        /// </summary>
        private void OnShowStarterpack(VOPaymentPackage package)
        {
            var product = _paymentModule.GetProduct(package.ProductIdentifier);

            var paymentValueObject = _paymentValueObjects.ToList().Find(i => string.Equals(i.ProductIdentifier, package.ProductIdentifier));

            // PriceOf rounds up the price per coin times PriceInCoins; e.g. 0.0125 × 250 = 3.125
            // becomes 4.
            var config = new NotificationConfig(typeof(StarterpackNotification), new NotificationButton[0],
                new StarterpackNotificationData
                {
                    PaymentItem = paymentValueObject,
                    PaymentPackage = package,
                    PriceOf = Mathf.CeilToInt(_paymentModule.GetPricePerCoin() * paymentValueObject.PriceInCoins),
                    CurrencySymbol = CurrencyList.GetSymbol(product.metadata.isoCurrencyCode),
                    OnClicked = OnClickBuyPackage,
                    LocalizedPriceString = product.metadata.localizedPriceString,
                });

            _bus.Publish(new ShowPopupMessage(this, config));
        }

        /// <summary>
        /// Notifications of other types are ignored; a starter-pack notification with other data
        /// throws; otherwise the product of the config entry attached in OnShowStarterpack is
        /// bought.
        /// </summary>
        private void OnClickBuyPackage(INotification notification)
        {
            var starterpackNotification = notification as StarterpackNotification;

            if (starterpackNotification != null)
            {
                var data = starterpackNotification.GetData() as StarterpackNotificationData;

                if (data == null)
                {
                    throw new System.InvalidCastException("NotificationData is not type of StarterpackNotificationData");
                }

                BuyPaymentItem(data.PaymentItem.ProductIdentifier);
            }
        }

        private void PaymentModuleOnUserCanceled()
        {
        }

        private void PaymentModuleOnPurchase(Product product)
        {
        }

        /// <summary>
        /// Shows a thank-you popup for every successful purchase, then records the buyer and
        /// updates starter-pack and first-payment state.
        /// </summary>
        private void PaymentModuleOnPaymentSuccessfully(Product product)
        {
            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {new NotificationButton(Loca.Get("alert_button_ok"))}, new StandardNotificationData()
            { Content = Loca.Get("popup_thank_you_for_your_purchase_desc"), Title = Loca.Get("popup_thank_you_for_your_purchase_title"), ShowInForeignPark = true})));

            // Stored so OnGetUser keeps the starter-pack flag when this same user logs in again.
            PlayerPrefs.SetString(PaymentUserKey, _userManager.User.PaymentId.ToString());

            // For the starter pack, the button is removed and the purchase is recorded both in the
            // user's BoughtItems (under the underscore key OnGetUser checks) and in the device
            // flag, so the offer is not published again.
            if (string.Equals(product.definition.id, "com.alvario.stonies.pstarter"))
            {
                _bus.Publish(new DestroyButtonMessage(this, DestroyButtonMessage.Button.Starterpack));

                if (_userManager.User.BoughtItems == null)
                {
                    _userManager.User.BoughtItems = new Dictionary<string, PaymentStoreItemInfo>(); 
                }

                _userManager.User.BoughtItems.Add("com_alvario_stonies_pstarter", new PaymentStoreItemInfo());

                PlayerPrefs.SetInt(HasStarterpackKey, 1);
            }

            // Any successful purchase removes the first-payment button.
            _bus.Publish(new DestroyButtonMessage(this, DestroyButtonMessage.Button.FirstPayment));
            ServiceLocator.Instance.GetService<ErrorLogger>().LogError(LogType.Log,
                "Purchase Success | Product:" + product.definition.id + " | TransactionId:" + product + "\n Receipt: " + product.receipt);
        }

        /// <summary>
        /// Shows an error popup with the message placed where "{0}" appears in the localized text;
        /// its OK button opens the support page. The message is also logged as an error.
        /// </summary>
        private void PaymentModuleOnError(string msg)
        {
            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(GalsaNia.Quatatia.Modules.Error.ErrorNotification), new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok"), (notification) => Application.OpenURL("https://support.game-help.example/")) }, new GalsaNia.Quatatia.Modules.Error.ErrorNotificationData()
            {
                Content = Loca.Get("popup_payment_error_description").Replace("{0}", msg),
                Title = Loca.Get("popup_payment_something_went_wrong")
            })));

            ServiceLocator.Instance.GetService<ErrorLogger>().LogError(LogType.Error, msg);
        }

        /// <summary>
        /// Attaches the error popup handler once, then detaches itself so it reacts to a single
        /// initialization.
        /// </summary>
        private void PaymentModuleOnPaymentInitialized()
        {
            _paymentModule.OnError -= PaymentModuleOnError;
            _paymentModule.OnError += PaymentModuleOnError;

            _paymentModule.OnPaymentInitialized -= PaymentModuleOnPaymentInitialized;
        }

        /// <summary>
        /// Builds one view entry per config package except the starter pack, using store metadata
        /// for the price and the first matching active bonus rule for bonus items.
        /// </summary>
        public ICollection<PaymentItemViewData> GetPaymentViewData()
        {
            var viewData = new List<PaymentItemViewData>();

            List<VOPaymentItemsConfig> currentPaymentItemConfigs = null;

            // Active rules are computed only when both rules and payment items exist; otherwise no
            // package gets bonus items.
            if (_paymentItemsConfigs != null && _paymentItemsConfigs.Count > 0)
            {
                if (_paymentItems2 != null && _paymentItems2.Count > 0)
                {
                    // A rule is active while the current UTC time is strictly after StartDate and
                    // before EndDate.
                    currentPaymentItemConfigs = _paymentItemsConfigs.Where(c => c.StartDate < System.DateTime.UtcNow && c.EndDate > System.DateTime.UtcNow).ToList();
                }
            }

            foreach (var paymentValueObject in _paymentValueObjects)
            {
                var product = _paymentModule.GetProduct(paymentValueObject.ProductIdentifier);

                // The starter pack is left out here; it is offered through its own popup.
                if (string.Equals(product.definition.id, "com.alvario.stonies.pstarter"))
                    continue;

                // CoinsWithoutDiscount treats Bonus as a percentage on top of the base amount:
                // Coins 1200 with Bonus 20 gives 1200 × 100 / 120 = 1000.
                var itemData = new PaymentItemViewData
                {
                    Identifier = paymentValueObject.ProductIdentifier,
                    LocalizedName = GalsaNia.Quatatia.Services.Loca.Get("payment_package_" + paymentValueObject.ProductIdentifier + "_title"),
                    LocalizedPrice = product.metadata.localizedPriceString,
                    LocalizedDescription = GalsaNia.Quatatia.Services.Loca.Get("payment_package_" + paymentValueObject.ProductIdentifier + "_description"),
                    BonusItems = null,
                    ImageName = paymentValueObject.Icon,
                    Coins = paymentValueObject.Coins,
                    RemainingTime = null,
                    Discount = paymentValueObject.Bonus,
                    CoinsWithoutDiscount = Mathf.RoundToInt(paymentValueObject.Coins * (100.0f / (100 + paymentValueObject.Bonus)))
                };

                if (currentPaymentItemConfigs != null)
                {
                    // The first active rule whose coin range covers the package is used; MaxCoins
                    // 0 means no upper limit, so MinCoins 500 with MaxCoins 0 matches both 500 and
                    // 5000.
                    var paymentConfig = currentPaymentItemConfigs.FirstOrDefault(c => 
                    (c.MinCoins <= paymentValueObject.Coins && (c.MaxCoins >= paymentValueObject.Coins || c.MaxCoins == 0)));

                    if (paymentConfig != null)
                    {
                        itemData.BonusItems = new List<BonusItemData>();

                        foreach (var itemRef in paymentConfig.PaymentItems)
                        {
                            // Each referenced item adds all of its rewards Amount times; e.g.
                            // Amount 2 with one reward whose "amount" is "5" yields two entries of
                            // count 5. First requires an item with the referenced id, and a reward
                            // without "amount" counts as 1.
                            for (int i = 0; i < itemRef.Amount; i++)
                            {
                                List<GalsaNia.Quatatia.Modules.Rewards.VOReward> bonusRewards = _paymentItems2.First(pi => pi.Id.Value.Equals(itemRef.PaymentItemId)).Rewards;

                                foreach (var bonusReward in bonusRewards)
                                {
                                    itemData.BonusItems.Add(new BonusItemData
                                    {
                                        IconSprite = bonusReward.IconSprite,
                                        Count = bonusReward.Params.ContainsKey("amount") ? int.Parse(bonusReward.Params["amount"]) : 1
                                    });
                                }
                            }
                        }
                    }
                }

                viewData.Add(itemData);
            }

            return viewData;
        }
    }
}
