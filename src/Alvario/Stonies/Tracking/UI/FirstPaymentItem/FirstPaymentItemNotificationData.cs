/*
 * Carries the standard notification fields plus the payment item that FirstPaymentItemNotification
 * reads its first reward from.
 */
using System;
using GalsaNia.Quatatia.Modules.Notifications;
using Alvario.Stonies.Payment;

namespace Alvario.Stonies.Tracking.UI.FirstPaymentItem
{
    public class FirstPaymentItemNotificationData : INotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public Boolean ShowInForeignPark { get; set; }

        public VOPaymentItem PaymentItem { get; set; }
    }
}
