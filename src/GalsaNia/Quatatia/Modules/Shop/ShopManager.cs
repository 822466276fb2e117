/*
 * Service that loads the shop item list from the server and starts purchases. InitializeSelf hooks
 * the service call's events and queues the request. The manager counts as initialized only after a
 * successful response stores the items. BuyItem shows a confirmation popup and sends a
 * BuyItemCommand to the payment manager only on confirmation.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Shop
{
    public class ShopManager: InitializableService, IShopManager
    {
        private List<VOShopItem> _items;

        private ShopService _service;

        private IPaymentManager _paymentManager;

        public ShopManager(IMessageBus bus, ShopService service, IPaymentManager paymentManager) : base(bus)
        {
            _service = service;
            _paymentManager = paymentManager;
        }

        /// <summary>
        /// Fixed priority value 9, reported to the service initialization base class.
        /// </summary>
        public override int PriorityNum { get { return 9; } }

        public IEnumerable<IShopItem> GetItems()
        {
            // _items is null until the server response arrives, and Cast on a null sequence
            // throws. Callers need the manager to be initialized first.
            return _items.Cast<IShopItem>();
        }

        public void BuyItem(IShopItem item)
        {
            var cmd = new BuyItemCommand(item);

            // The popup content fills its "amount" placeholder with the item's price amount. The
            // payment request runs only inside the confirm callback.
            cmd.ShowConfirmationPopup(
                Loca.Get("buy_shop_item_title"), 
                Loca.Get("buy_shop_item_content", "amount", item.Price.Amount.ToString()),
                _ => { _paymentManager.ExecuteRequest(cmd); },
                "berateradon", null, false);
        }

        protected override void InitializeSelf()
        {
            // Handlers are attached before the request is queued, so the response can't arrive
            // unobserved.
            _service.getShopItems.OnComplete += getShopItems_OnComplete;
            _service.getShopItems.OnError += getShopItems_OnError;
            _service.GetShopItems();
        }

        protected override void DeInitializeSelf()
        {
            // Detaches the same handlers attached in InitializeSelf.
            _service.getShopItems.OnComplete -= getShopItems_OnComplete;
            _service.getShopItems.OnError -= getShopItems_OnError;
        }

        private void getShopItems_OnComplete(List<VOShopItem> response)
        {
            _items = response;
            // Initialization is flagged only on success. After an error it stays unset and only a
            // log entry records the failure.
            IsInitializedSelf = true;
        }

        private void getShopItems_OnError(WebError error)
        {
            Logger.Log("[Shop]Error during getShopItems: " + error.message, LogLevel.Error);
        }
    }
}
