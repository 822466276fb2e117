/*
 * Message sent when a pin provider is removed, with the sender exposed as the provider.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Pins.Messages
{
    public class PinProviderRemovedMessage : MessageBase
    {
        public PinProviderRemovedMessage(object sender)
            : base(sender)
        {
            // The as cast leaves Provider null when the sender is not an IPinProvider.
            this.Provider = sender as IPinProvider;
        }

        public IPinProvider Provider { get; set; }
    }
}
