/*
 * Defines the message-bus requests that ask the pin renderer to show or hide one pin described by
 * a PinConfig, or to hide every pin of one provider or of all providers.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public abstract class PinMessage : MessageBase
    {
        public PinConfig Config;

        protected PinMessage(object sender, PinConfig config) : base(sender)
        {
            Config = config;
        }
    }

    public class ShowPinMessage : PinMessage
    {
        public ShowPinMessage(object sender, PinConfig config) : base(sender, config){}
    }

    public class HidePinMessage : PinMessage
    {
        public readonly EffectConfig EffectConfig;

        public HidePinMessage(object sender, PinConfig config) : base(sender, config)
        {
        }
    }

    public class HideAllPinsMessage : MessageBase
    {
        public readonly IPinProvider Provider;

        /// <summary>
        /// A null provider, which is the default, makes PinUIRenderManager hide the pins of every
        /// registered provider.
        /// </summary>
        public HideAllPinsMessage(object sender, IPinProvider provider = null) : base(sender)
        {
            Provider = provider;
        }
    }
}
