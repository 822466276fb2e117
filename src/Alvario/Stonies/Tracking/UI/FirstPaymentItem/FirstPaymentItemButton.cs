/*
 * Shows a button for a first-payment item. Clicking it raises OnClick and then publishes a popup
 * showing FirstPaymentItemNotification, with a single button that opens the shop window.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using Alvario.Stonies.Payment;
using Alvario.Stonies.UI;

namespace Alvario.Stonies.Tracking.UI.FirstPaymentItem
{
    public class FirstPaymentItemButton : DataButton<VOPaymentItem>
    {
        protected override int Priority { get { return 90; } }

        public override event Action<ActionButton> OnDestroy;
        public override event Action<VOPaymentItem> OnClick;

        public override void Click()
        {
            // Subscribers are notified before the popup is requested.
            if (OnClick != null)
                OnClick(Data);

            var notificationData = new FirstPaymentItemNotificationData {PaymentItem = Data};

            // One button, labelled with the localized shop text, whose callback is OnOpenShop.
            var config = new NotificationConfig(typeof(FirstPaymentItemNotification), new[] {new NotificationButton(Loca.Get("alert_button_goto_shop"), OnOpenShop)}, notificationData);

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        private void OnOpenShop(INotification notification)
        {
            ServiceLocator.Instance.GetService<PaymentManager>().ShowPaymentWindow();
        }
    }
}
