/*
 * Message that carries a list of payment items and passes its sender to the base; the list is kept
 * by reference, not copied.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace Alvario.Stonies.Payment
{
    public class AddFirstPaymentItemsMessage : MessageBase
    {
        public List<VOPaymentItem> Items { get; private set; }

        public AddFirstPaymentItemsMessage(object sender, List<VOPaymentItem> fpi) : base(sender)
        {
            Items = fpi;
        }
    }
}
