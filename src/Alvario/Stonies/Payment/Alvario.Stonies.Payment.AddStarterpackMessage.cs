/*
 * Message that pairs one payment package with a click callback; both are readonly fields, so they
 * are fixed once the constructor has run.
 */
using System;
using GalsaNia.Core.Messages;

namespace Alvario.Stonies.Payment
{
    public class AddStarterpackMessage : MessageBase
    {
        public readonly VOPaymentPackage PaymentItem;
        public readonly Action<VOPaymentPackage> OnClick;

        public AddStarterpackMessage(object sender, VOPaymentPackage item, Action<VOPaymentPackage> onClick) : base(sender)
        {
            this.PaymentItem = item;
            this.OnClick = onClick;
        }
    }
}
