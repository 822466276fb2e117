/*
 * Published when potion targeting starts; PotionEffectOverlay then plays its particle systems.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    public class PotionEffectInputModeStartedMessage : MessageBase
    {
        public PotionEffectInputModeStartedMessage(object sender) : base(sender) {}
    }
}
