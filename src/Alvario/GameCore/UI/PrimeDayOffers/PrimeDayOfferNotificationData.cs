/*
 * Carries the standard notification fields plus the prime day offer template that
 * PrimeDayOfferNotification reads its prices, end time and level rewards from.
 */
using System;
using GalsaNia.Quatatia.Modules.Notifications;
using Quatatia.Alvario.PrimeDay;

namespace Alvario.GameCore.UI.PrimeDayOffers
{
    public class PrimeDayOfferNotificationData : INotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public Boolean ShowInForeignPark { get; set; }

        public VOPrimeDayOfferTemplate Template { get; set; }
    }
}
