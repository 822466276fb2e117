/*
 * Asks the UI to show a prime day offer button. The message carries the offer template and the
 * callback to run with it when the button is clicked; PrimeDayManager passes OnShowPrimeDayOffer.
 */
using System;
using GalsaNia.Core.Messages;

namespace Quatatia.Alvario.PrimeDay
{
    public class ShowPrimeDayOfferButtonMessage : MessageBase
    {
        public readonly VOPrimeDayOfferTemplate Template;
        public readonly Action<VOPrimeDayOfferTemplate> OnClick;

        public ShowPrimeDayOfferButtonMessage(object sender, VOPrimeDayOfferTemplate template, Action<VOPrimeDayOfferTemplate> onClick) : base(sender)
        {
            Template = template;
            OnClick = onClick;
        }
    }
}
